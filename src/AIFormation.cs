/*
 * Builds and runs AI movement formations: groups of stacks that each get a target hex, either in a
 * front line of up to three rows facing a destination (Default) or strung out along a road path
 * (Road). CreateDefaultFormation filters the stacks and rejects a repeat of an existing order. It
 * then computes positions through CalculateFormationLine or CalculateFormationRoad and hands them
 * to CreateFormation. A multiplayer client only forwards the request; the host or a single player
 * halts the stacks and constructs the formation, which adds itself to the shared
 * ScenarioData.Formations list. Execute is then called on each formation to issue the halt and
 * move orders that bring stacks onto their positions. Static helpers search and prune that shared
 * list, recording a multiplayer cycle with the formation id whenever a formation is created,
 * changed or deleted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using HexMap;
using UnityEngine;


/// <summary>
/// One formation: its stacks with their assigned hexes plus the destination data used to compare it
/// with other formations. The parameterless constructor sets nothing and does not add the object to
/// ScenarioData.Formations.
/// </summary>
public class AIFormation
{
    // these variables need to keep the same shape once the object is created, indefinite robustification by abstraction
    public int FormationId; // this is unique for every formation
    public bool IsAxis;
    public AIFormationType TypeOfFormation;
    /// <summary>
    /// Copied from the first entry of the positions passed to the constructor; DestinationHex is
    /// the hex of that point, and Road execution steers the first stack toward it.
    /// </summary>
    public Vector3 DestinationPoint;

    // these are optionally set for comparison with other possibly existing formations
    public HexCoordinates DestinationHex;
    /// <summary>
    /// Hex spacing kept between consecutive stacks of a Road formation; Default formations keep the
    /// value they are given, which CreateDefaultFormation sets to 1.
    /// </summary>
    public int FormationHexDistance;
    /// <summary>
    /// The hex the order was requested for; CreateDefaultFormation compares it, together with the
    /// stack set, to reject an identical order.
    /// </summary>
    public HexCoordinates OriginalDestinationHex;

    /// <summary>
    /// One entry per stack. For Road formations the order matters, because in Execute each entry
    /// follows the entry before it.
    /// </summary>
    public List<AIFormationPosition> FormationPositions = new List<AIFormationPosition>();

    /// <summary>
    /// Leaves every field at its default and does not register the formation.
    /// </summary>
    public AIFormation() { }

    /// <summary>
    /// formationPositions must not be empty, because element 0 supplies DestinationPoint.
    /// </summary>
    public AIFormation(int formationId, bool isAxis, AIFormationType formationType, List<AIFormationPosition> formationPositions, int formationHexDistance, HexCoordinates originalDestinationHex)
    {
        // Records the formation id for the create/update multiplayer message before any field is
        // set.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_FormationCreateUpdate, formationId);

        FormationId = formationId;
        IsAxis = isAxis;
        TypeOfFormation = formationType;
        // Only Default formations swap stacks between same-type slots; Road formations keep the
        // order set in CalculateFormationRoad. The swap changes Stk on the caller's own position
        // objects before they are copied.
        if (formationType == AIFormationType.Default)
        {
            OptimizeFormation(formationPositions);
        }
        // Each entry is rebuilt as a new AIFormationPosition. Distance is not passed on, so it is
        // 0 in the stored copies.
        foreach (var pos in formationPositions)
        {
            FormationPositions.Add(new AIFormationPosition(pos.Stk, pos.TypeOfUnit, pos.Hex, pos.Position));
        }
        DestinationPoint = formationPositions[0].Position;
        DestinationHex = Util.Hex(DestinationPoint);
        FormationHexDistance = formationHexDistance;
        OriginalDestinationHex = originalDestinationHex;

        // Adding itself here is what lets InFormation, GetFormation, DropFromFormation and the
        // duplicate check in CreateDefaultFormation find this formation.
        ScenarioData.Formations.Add(this);
    }

    /// <summary>
    /// Does nothing for an empty list. A multiplayer client sends the request to the opponent and
    /// creates nothing locally; otherwise the stacks are halted, an id is taken and the formation
    /// is built.
    /// </summary>
    public static void CreateFormation(bool isAxis, List<AIFormationPosition> formationPositions, int formationHexDistance, AIFormationType formationType, HexCoordinates originalDestinationHex)
    {
        if (formationPositions.Count == 0) { return; }

        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_CreateFormation(GameGlobal.Multiplayer_OpponentID, isAxis, formationPositions, formationHexDistance, formationType, originalDestinationHex);
        }
        else
        {
            // Halts every stack without joining or moving on. It then removes entries whose stack
            // is null or has no units, so the formation is built only from the entries that
            // remain.
            HaltStacks(formationPositions, false, false);
            // Post-increment: this formation takes the current counter value and the counter moves
            // on for the next one.
            int formationId = ScenarioData.NextFormationId++;
            var formation = new AIFormation(formationId, isAxis, formationType, formationPositions, formationHexDistance, originalDestinationHex);
        }
    }

    /// <summary>
    /// Works out positions for stackList heading to destinationHex and passes them to
    /// CreateFormation. A multiplayer client sends the unfiltered request instead. Nothing is
    /// created if no stack passes the filter or an existing formation already has the same
    /// destination and exactly the same stacks.
    /// </summary>
    public static void CreateDefaultFormation(bool isAxis, AIFormationType formationType, StackList stackList, HexCoordinates destinationHex)
    {

        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_CreateDefaultFormation(GameGlobal.Multiplayer_OpponentID, isAxis, formationType, stackList, destinationHex);
            return;
        }

        // Filter
        stackList = new StackList(stackList
        .Where(x => !x.InRout
                && !x.HasFiringArtillery()
                && !x.IsRemovingMinefield()
                && !x.IsRemovingBuildingBridge()
                && x.HasFuel)
        .ToList());

        // Stacks that are routing, firing artillery, clearing minefields, building bridges or out
        // of fuel are left out; if none remain, no formation is made.
        if (stackList.Count == 0) { return; }

        // Check for identical existing orders
        var alreadyExistingFormation = ScenarioData.Formations
        .Where(x => x.OriginalDestinationHex.Equals(destinationHex)
                 && x.GetStacks().OrderBy(y => y.StackId).SequenceEqual(stackList
                 .OrderBy(z => z.StackId))).FirstOrDefault();

        // Both stack sets are ordered by StackId before SequenceEqual, so the same stacks listed
        // in a different order still count as a duplicate.
        if (alreadyExistingFormation != null) { return; }

        // if formation is successful
        List<AIFormationPosition> formationPositions = new List<AIFormationPosition>();
        // Stays 1 for Default formations; the Road branch overwrites it with the spacing it
        // computes.
        int formationHexDistance = 1;

        if (formationType == AIFormationType.Default)
        {
            // Number of hexes in the front line. For example, 7 stacks give ceil(7/2) = 4.
            int lineLength = GetLineLength(stackList);

            Vector3 destinationPoint = Util.Position(destinationHex);
            HexPosition centroid = Util.GetCentroid(stackList);
            // Rotates the direction from the stacks' centroid to the destination by 90 degrees
            // about Z. The result points along the front line, across the direction of approach.
            Vector3 translation = Quaternion.Euler(0, 0, 90) * (destinationPoint - centroid.Position).normalized;

            // destinationHex takes one slot and the rest are split to its two sides. For
            // lineLength 4 the first side gets ceil(2) - 1 = 1 hex and the other side 4 - 1 - 1 =
            // 2; for 5 it is 2 and 2.
            int firstRowElementN = Mathf.CeilToInt(lineLength / 2f) - 1;
            int secondRowElementN = lineLength - firstRowElementN - 1;

            // hex1 and hex2 are the two ends of the line, on opposite sides of destinationHex.
            HexCoordinates hex1 = TranslateHex(destinationHex, translation, firstRowElementN);
            HexCoordinates hex2 = TranslateHex(destinationHex, -translation, secondRowElementN);

            // If row building fails, formationPositions stays empty and CreateFormation returns at
            // its empty check.
            CalculateFormationLine(isAxis, stackList, hex1, hex2, Util.Position(hex1), Util.Position(hex2), formationPositions);
        }
        else if (formationType == AIFormationType.Road)
        {
            // Test pathfinders for first usable path
            Dictionary<Stack, int> stackDistances = stackList.GetStackDistances(destinationHex);
            // A usable road path needs one node per stack, so it must have more than Count - 1
            // nodes.
            var formationSize = stackList.Count - 1;
            List<AStar.PathFinderFast.PathFinderNode> pathResult = null;

            // Stacks are tried nearest first. The first one whose road path to the destination is
            // long enough supplies the segment; if none does, formationPositions stays empty.
            foreach (var stk in stackDistances.OrderBy(x => x.Value).Select(x => x.Key).ToList()) 
            {
                pathResult = GameGlobal.GetPathFinderRoad(isAxis).FindPath(stk.HexCoord, destinationHex, false);
                
                if (pathResult != null && pathResult.Count > formationSize)
                {
                    // The segment runs from path node 0 to node formationSize; for 3 stacks, that
                    // is nodes 0 and 2.
                    HexCoordinates hex1 = HexCoordinates.FromOffsetCoordinates(pathResult[0].X,   pathResult[0].Y);
                    HexCoordinates hex2 = HexCoordinates.FromOffsetCoordinates(pathResult[formationSize].X, pathResult[formationSize].Y);

                    // CalculateFormationRoad searches its own road path between these two hexes
                    // and sets the spacing through the out parameter.
                    CalculateFormationRoad(stackList, hex1, hex2, Util.Position(hex1), Util.Position(hex2), formationPositions, out formationHexDistance);
                    break;
                }
            }
        }

        CreateFormation(isAxis, formationPositions, formationHexDistance, formationType, destinationHex);
    }

    /// <summary>
    /// Fills formationPositions for the stacks between two points without creating a formation.
    /// Unlike CreateDefaultFormation, this filter does not check fuel. The result is an empty list
    /// and spacing 0 when fewer than two stacks remain, both points fall on the same hex, or either
    /// hex is impassable.
    /// </summary>
    public static void CalculateFormation(bool isAxis, AIFormationType formationType, StackList originalStackList, Vector3 point1, Vector3 point2, List<AIFormationPosition> formationPositions, out int formationHexDistance)
    {
        StackList stackList = new StackList(originalStackList
            .Where(x => !x.InRout && !x.HasFiringArtillery() && !x.IsRemovingMinefield() && !x.IsRemovingBuildingBridge())
            .ToList());

        // The output is cleared and zeroed first, so every early return leaves an empty result.
        formationPositions.Clear();
        formationHexDistance = 0;

        if (stackList.Count <= 1) { return; }

        HexCoordinates hex1;
        // Replaces the local point1 with the point CenterToHex returns for hex1; point2 is handled
        // the same way below.
        Util.CenterToHex(point1, out hex1, out point1);

        HexCoordinates hex2;
        Util.CenterToHex(point2, out hex2, out point2);

        if (hex1.Equals(hex2)
            || !Util.IsPassable(isAxis, hex1)
            || !Util.IsPassable(isAxis, hex2))
        {
            return;
        }

        if (formationType == AIFormationType.Default)
        {
            CalculateFormationLine(isAxis, stackList, hex1, hex2, point1, point2, formationPositions);
        }
        else if (formationType == AIFormationType.Road)
        {
            CalculateFormationRoad(stackList, hex1, hex2, point1, point2, formationPositions, out formationHexDistance);
        }
    }

    /// <summary>
    /// World-space length used as one hex step when walking along a line. Half of it is the nudge
    /// used to skip a hex that is already taken. It is a mutable static shared by every caller.
    /// </summary>
    public static float HexWidth = 0.8f;
    /// <summary>
    /// Builds up to three rows of hexes: the front row spans hex1 to hex2 and each rear row sits
    /// one neighbouring hex behind the row in front. If any row hits an impassable hex, nothing is
    /// added to formationPositions.
    /// </summary>
    public static void CalculateFormationLine(bool isAxis, StackList stackList, HexCoordinates hex1, HexCoordinates hex2, Vector3 point1, Vector3 point2, List<AIFormationPosition> formationPositions)
    {
        List<HexCoordinates> firstRow = new List<HexCoordinates>();
        List<HexCoordinates> secondRow = new List<HexCoordinates>();
        List<HexCoordinates> thirdRow = new List<HexCoordinates>();

        // Row generation
        if (!CalculateFormationLine_FirstRow(firstRow, hex1, hex2, stackList.Count, true, isAxis))
        {
            return;
        }

        // If the front row cannot hold a third of the stacks, it is rebuilt with ceil(Count/3)
        // slots and no length limit, so three rows fit everyone. Example: 10 stacks but only 3
        // hexes fit, and 9 < 10, so the row is redone with 4 slots.
        if (firstRow.Count * 3 < stackList.Count)
        {
            firstRow.Clear();
            int elementCount2 = Mathf.CeilToInt(stackList.Count / 3f);
            if (!CalculateFormationLine_FirstRow(firstRow, hex1, hex2, elementCount2, false, isAxis))
            {
                return;
            }
        }

        int firstRowElementCount = firstRow.Count;
        int secondRowElementCount = stackList.Count - firstRowElementCount;
        int thirdRowElementCount = 0;

        // The second row is capped at the front row's length and any remainder goes to a third
        // row. Example: 10 stacks with 4 in front gives a second row of 6, capped to 4, and a
        // third row of 2.
        if (secondRowElementCount > firstRowElementCount)
        {
            secondRowElementCount = firstRowElementCount;
            thirdRowElementCount = stackList.Count - firstRowElementCount - secondRowElementCount;
        }

        // The line direction is turned by -85 degrees and converted to a hex direction. That same
        // direction places both rear rows behind the row in front of them.
        int direction = Util.GetDirectionFromVector(Quaternion.Euler(0, 0, -85) * (point2 - point1).normalized);
        if (secondRowElementCount > 0 && !CalculateFormationLine_SecondRow(secondRow, firstRow, direction, secondRowElementCount, isAxis))
        {
            return;
        }

        if (thirdRowElementCount > 0 && !CalculateFormationLine_SecondRow(thirdRow, secondRow, direction, thirdRowElementCount, isAxis))
        {
            return;
        }

        // Position generation
        StackList stackListCopy = new StackList(stackList);
        // Stacks are taken from a copy because PopClosestStack removes them, which leaves the
        // caller's list intact. Rows are filled front to back, so the front row picks first.
        CalculateFormationLine_Positions(firstRow, stackListCopy, true, formationPositions);
        CalculateFormationLine_Positions(secondRow, stackListCopy, false, formationPositions);
        CalculateFormationLine_Positions(thirdRow, stackListCopy, false, formationPositions);
    }

    // FIRST ROW HEX GENERATION ----------------------------
    private static bool CalculateFormationLine_FirstRow(List<HexCoordinates> positions, HexCoordinates hex1, HexCoordinates hex2, int elementCount, bool limitLineLength, bool isAxis)
    {
        // The hex distance from hex1 to hex2 caps the row when limitLineLength is set.
        float hexDistance = Util.HexOffsetDistance(hex1, hex2);
        Vector3 startingPoint = Util.Position(hex1);
        Vector3 translation   = Util.Position(hex2) - startingPoint;

        // A single element goes to the midpoint. While that hex is already in the row it moves
        // half a hex further along the line, at most 20 times.
        if (elementCount == 1)
        {
            Vector3 currentPoint = startingPoint + (translation / 2f);
            HexCoordinates currentHex = Util.Hex(currentPoint);
            for (int n = 0; n < 20 && positions.Contains(currentHex); n++)
            {
                currentPoint += translation.normalized * (HexWidth / 2f);
                currentHex = Util.Hex(currentPoint);
            }
            positions.Add(currentHex);
        }
        else if (elementCount > 1)
        {
            // Spaces the elements evenly from hex1 to hex2, but never less than one HexWidth
            // apart. With many elements on a short span the row runs past hex2 and is then cut by
            // the length limit. Example: span 2.4 with 5 elements gives 0.6, which is raised to
            // 0.8.
            Vector3 actualTranslation = translation / (elementCount - 1);
            if (actualTranslation.magnitude < HexWidth)
            {
                actualTranslation = translation.normalized * HexWidth;
            }

            Vector3 currentPoint = startingPoint;
            HexCoordinates currentHex = GameGlobal.NullHex;
            for (int n = 0; n < elementCount; n++)
            {
                if (n > 0)
                {
                    currentPoint += actualTranslation;
                }
                currentHex = Util.Hex(currentPoint);

                // Formation can move diagonally, so widden canvas just in case a unit is already in the spot
                for (int i = 0; i < 20 && positions.Contains(currentHex); i++)
                {
                    currentPoint += translation.normalized * (HexWidth / 2f);
                    currentHex = Util.Hex(currentPoint);
                }

                // With the limit on, the row ends at the first hex farther from hex1 than hex2 is.
                // That still counts as success, with fewer hexes.
                if (limitLineLength 
                    && Util.HexOffsetDistance(hex1, currentHex) > hexDistance) { return true; }

                // Any impassable hex aborts the row, and with it the whole formation.
                if (!Util.IsPassable(isAxis, currentHex)) { return false; }

                positions.Add(currentHex);
            }
        }
        // Also reached when elementCount is 0 or less, with nothing added.
        return true;
    }

    // SECOND ROW HEX GENERATION ----------------------------
    private static bool CalculateFormationLine_SecondRow(List<HexCoordinates> positions, List<HexCoordinates> basePositions, int direction, int rowCount, bool isAxis)
    {
        HexCoordinates resultHex;

        // Centres a shorter rear row on its base row. Example: a base of 5 with rowCount 2 gives a
        // difference of 3, start ceil(1.5) - 1 = 1 and end 5 - (3 - 1) = 3, so base indices 1 and
        // 2 are used.
        int topBottomDifference = basePositions.Count - rowCount;

        int startingIndex = Mathf.CeilToInt(topBottomDifference / 2f) - 1;
        if (startingIndex < 0)
        {
            startingIndex = 0;
        }

        int endingIndex = basePositions.Count - (topBottomDifference - startingIndex);
        for (int i = startingIndex; i < endingIndex; i++)
        {
            // Each rear hex is the neighbour of its base hex in the shared direction; one
            // impassable neighbour fails the whole row.
            resultHex = Util.GetAdjacentHex(basePositions[i], direction);
            if (!Util.IsPassable(isAxis, resultHex))
            {
                return false;
            }
            positions.Add(resultHex);
        }

        return true;
    }

    // POSITION GENERATION ----------------------------
    private static void CalculateFormationLine_Positions(List<HexCoordinates> positions, StackList stackList, bool isFirstRow, List<AIFormationPosition> formationPositions)
    {
        HexCoordinates hex;
        Stack          stack;

        // offset runs 0, -1, 1, -2, 2 and so on. A front row of 4 is therefore filled at indices
        // 2, 1, 3, 0, and a rear row of 4 at indices 0, 3, 1, 2.
        int firstRowStartingIndex = Mathf.FloorToInt(positions.Count / 2f);
        int offset = 0;
        for (int i = 0; i < positions.Count; i++)
        {
            // First row generates from positive middle to the outsides, others - from negative middle to the outsides
            if(isFirstRow)
            {
                hex = positions[firstRowStartingIndex + offset];
            }
            else
            {
                if (offset >= 0)
                {
                    hex = positions[offset];
                }
                else
                {
                    hex = positions[positions.Count + offset];
                }
            }

            // priorities:
            // 1. TANKS
            // 2. ANYTHING BUT ARTILLERY
            // 3. ARTILLERY
            stack = stackList.PopClosestStack(hex, UnitType.Tank);
            if(stack == null)
                stack = stackList.PopClosestStack(hex, default, UnitType.Artillery);
            if(stack == null)
                stack = stackList.PopClosestStack(hex, UnitType.Artillery);

            // When no stack is left, the row stops and its remaining hexes stay unassigned.
            if (stack != null)
            {
                formationPositions.Add(new AIFormationPosition(stack, stack.GetUnitType(), hex, Util.Position(hex)));
            }
            else
            {
                return;
            }

            // Switches offset between the two sides, moving one step further out after each
            // negative value.
            if (offset >= 0)
            {
                offset = -(offset + 1);
            }
            else if (offset < 0)
            {
                offset = -offset;
            }
        }
    }

    // UTIL -------------------------------------------------
    public static HexCoordinates TranslateHex(HexCoordinates hex, Vector3 translationNormalized, int distance)
    {
        // Aims for a point |distance| hexes away along the direction; a negative distance walks
        // the opposite way. It starts half a hex short and adds a quarter hex, up to 20 times,
        // until the hex offset distance reaches |distance|. For distance 2 the tries are 1.2, 1.4,
        // 1.6 and so on.
        float sign = Mathf.Sign(distance);
        float gap = -sign * 0.5f;
        Vector3 startingPoint = Util.Position(hex);
        Vector3 realTranslation = translationNormalized * (distance + gap) * HexWidth;

        for (int i = 0; i < 20 && Util.HexOffsetDistance(Util.Hex(startingPoint), Util.Hex(startingPoint + realTranslation)) < Mathf.Abs(distance); i++)
        {
            gap += sign * 0.25f;
            realTranslation = translationNormalized * (distance + gap) * HexWidth;
        }

        startingPoint += realTranslation;

        HexCoordinates resultHex;
        Vector3 resultPoint;
        Util.CenterToHex(startingPoint, out resultHex, out resultPoint);

        return resultHex;
    }

    private static void CalculateFormationRoad(StackList originalStackList, HexCoordinates hex1, HexCoordinates hex2, Vector3 point1, Vector3 point2, List<AIFormationPosition> formationPositions, out int formationHexDistance)
    {
        // Set first so that every early return reports a spacing of 0.
        formationHexDistance = 0;

        StackList stackList = originalStackList.Copy();

        // 1. Path generation
        List<AStar.PathFinderFast.PathFinderNode> pathResult = GameGlobal.GetPathFinderRoad(stackList[0].IsAxis).FindPath(hex2, hex1, false);

        // The road path runs from hex2 to hex1 and uses the side of the first stack; a path with
        // fewer than two nodes yields no positions.
        if (pathResult == null || pathResult.Count <= 1) { return; }

        // Spacing is the number of path steps divided by the gaps between stacks, rounded down.
        // Example: 9 nodes and 3 stacks give 8/2 = 4; 3 nodes and 4 stacks give 0, and the method
        // stops.
        formationHexDistance = Mathf.FloorToInt((float)(pathResult.Count - 1) / (float)(stackList.Count - 1));

        if(formationHexDistance < 1) { return; }

        List<AIFormationPosition> formationPositionsTemp = new List<AIFormationPosition>();

        foreach (Stack stk in stackList)
        {
            // Each stack's road step count to hex1 is stored in Distance. Sorting ascending puts
            // the stack closest to hex1 first.
            formationPositionsTemp.Add(new AIFormationPosition(stk, stk.GetUnitType(), hex1, Util.Position(hex1), RoadPathDistance(stk.IsAxis, stk.HexCoord, hex1)));
        }

        foreach (AIFormationPosition pos in formationPositionsTemp.OrderBy(x => x.Distance).ToList())
        {
            formationPositions.Add(pos);
        }

        // Swap first unit if artillery is first
        if (formationPositions.Count >= 2 
            && formationPositions[0].Stk.HasArtillery() 
            && !formationPositions[1].Stk.HasArtillery()) 
        {
            formationPositions.Swap(0, 1);
        } 
        else if (formationPositions.Count >= 3
            && formationPositions[0].Stk.HasArtillery()
            && !formationPositions[2].Stk.HasArtillery()) 
        {
            formationPositions.Swap(0, 2);
        }

        // Entry i takes path node i. Since the spacing is at least 1, the path has at least as
        // many nodes as there are stacks.
        int i = 0;
        for (; i < formationPositions.Count; i++)
        {
            formationPositions[i].Hex = HexCoordinates.FromOffsetCoordinates(pathResult[i].X, pathResult[i].Y);
            formationPositions[i].Position = Util.Position(formationPositions[i].Hex);
        }
    }

    /// <summary>
    /// Returns the number of road steps between the hexes: nodes minus one, or 0 when no path is
    /// found.
    /// </summary>
    private static int RoadPathDistance(bool isAxis, HexCoordinates hex1, HexCoordinates hex2)
    {
        List<AStar.PathFinderFast.PathFinderNode> pathResult = GameGlobal.GetPathFinderRoad(isAxis).FindPath(hex1, hex2, false);
        if (pathResult != null && pathResult.Count > 0)
        {
            return pathResult.Count - 1;
        }
        return 0;
    }

    // Swaps incorrectly assigned stacks (arty <-> arty, tank <-> tank)
    // Swap methods assume these conditions
    // 1) TypeOfUnit are the same
    // 2) !Equal(p1.Stk, p2.Stk)
    // 3) !p1.Hex.Equal(p2.Hex)
    private static void OptimizeFormation(List<AIFormationPosition> formationPositions)
    {
        for (int i = 0; i < formationPositions.Count; i++)
        {
            for (int j = 0; j < formationPositions.Count; j++)
            {
                if (i == j || formationPositions[j].TypeOfUnit != formationPositions[i].TypeOfUnit) { continue; }

                HexCoordinates stack1Hex = formationPositions[i].Stk.HexCoord;
                HexCoordinates stack2Hex = formationPositions[j].Stk.HexCoord;
                HexCoordinates pos1Hex = formationPositions[i].Hex;
                HexCoordinates pos2Hex = formationPositions[j].Hex;

                int pairingCur1 = (int)Util.HexOffsetDistance(stack1Hex, pos1Hex);
                int pairingCur2 = (int)Util.HexOffsetDistance(stack2Hex, pos2Hex);
                int pairingCurTotal = pairingCur1 + pairingCur2;

                int pairingNew1 = (int)Util.HexOffsetDistance(stack1Hex, pos2Hex);
                int pairingNew2 = (int)Util.HexOffsetDistance(stack2Hex, pos1Hex);
                int pairingNewTotal = pairingNew1 + pairingNew2;

                if (pairingNewTotal < pairingCurTotal)
                {
                    Stack tempStk = formationPositions[i].Stk;
                    formationPositions[i].Stk = formationPositions[j].Stk;
                    formationPositions[j].Stk = tempStk;
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
    /// </summary>
    private static void CleanPositions(List<AIFormationPosition> formationPositions)
    {
        for (int i = formationPositions.Count - 1; i >= 0; i--)
        {
            if (formationPositions[i].Stk == null || formationPositions[i].Stk.UnitCount == 0)
            {
                formationPositions.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Each call removes dead entries and then issues orders toward the positions. Default
    /// formations hold back stacks that are ahead; Road formations move the lead stack and keep
    /// each follower within FormationHexDistance of the stack before it.
    /// </summary>
    public void Execute()
    {
        // Clean formation by removing empty positions
        CleanPositions(FormationPositions);
        
        if (FormationPositions.Count == 0) { return; }

        if (TypeOfFormation == AIFormationType.Default)
        {
            // Add Waiting orders to stacks for easier identification
            if (AllStacksStatic())
            {
                // When nothing is moving and every stack already sits on its own hex, the stacks
                // are halted with join and move flags set.
                bool equalFormationAndPositions = true;
                foreach (var position in FormationPositions)
                {
                    if (!position.Stk.HexCoord.Equals(position.Hex))
                    {
                        equalFormationAndPositions = false;
                        break;
                    }
                }
                if (equalFormationAndPositions)
                {
                    // put wait or waiting orders
                    HaltStacks(FormationPositions, true, true);
                }
            }

            // Align average
            float avgDistance = 0f;
            foreach (var position in FormationPositions)
            {
                avgDistance += Util.HexOffsetDistance(position.Stk.HexCoord, position.Hex);
            }
            avgDistance /= FormationPositions.Count;

            // A stack at least 2 hexes closer than the average is halted if it is moving, so that
            // the others catch up. Any other idle stack not on its hex is ordered to move.
            // Example: distances 1, 4 and 7 give a mean of 4, so only the stack at 1 qualifies for
            // a halt.
            for (int i = 0; i < FormationPositions.Count; i++)
            {
                AIFormationPosition position = FormationPositions[i];
                if (Util.HexOffsetDistance(position.Stk.HexCoord, position.Hex) <= avgDistance - 2) // this -2 helps converge better
                {
                    if (position.Stk.MovePath.Count > 0)
                    {
                        position.Stk.OrderHalt(false, true, true, false, false, false);
                    }
                }
                else
                {
                    if (position.Stk.MovePath.Count == 0)
                    {
                        if (!position.Stk.HexCoord.Equals(position.Hex))
                        {
                            position.Stk.OrderMove(position.Hex, null, false, true, false, true, false, false);
                        }
                    }
                }
            }
        }
        else if (TypeOfFormation == AIFormationType.Road)
        {
            if (AllStacksStatic())
            {
                // Once all stacks are idle, the order ends when the lead stack stands on
                // DestinationHex or no path to it exists. Otherwise the lead is ordered toward the
                // hex of the second point of its path.
                if (FormationPositions[0].Stk.HexCoord.Equals(DestinationHex))
                {
                    HaltStacks(FormationPositions, true, true);
                }
                else
                {
                    List<Vector3> movePath = MovementManager.GetMovePath(FormationPositions[0].Stk, DestinationHex, true);
                    if (movePath.Count == 0)
                    {
                        HaltStacks(FormationPositions, true, true);
                    }
                    else if (FormationPositions[0].Stk.OrderMove(Util.Hex(movePath[1]), null, false, true, true, true, false, false) == MovementCheck.BlockingFriend)
                    {
                        // Random.Range with integers excludes 60, so 1800 to 3540 is added to
                        // GameTimeElapsed for every group in the formation before the stacks are
                        // halted.
                        float delay = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(30, 60) * 60;
                        for (int i = 0; i < FormationPositions.Count; i++)
                        {
                            if (FormationPositions[i].Stk != null && FormationPositions[i].Stk.Grp != null)
                            {
                                FormationPositions[i].Stk.Grp.AIFormationCreateAfter = delay;
                            }
                        }
                        HaltStacks(FormationPositions, true, true);
                    }
                }
            }

            // Each follower tracks the stack before it. If it is idle and more than
            // FormationHexDistance away, it takes a road path from that stack's target hex to its
            // own hex and moves to the node FormationHexDistance before the last one; with 8 nodes
            // and spacing 2 that is index 5.
            for (int i = 1; i < FormationPositions.Count; i++)
            {
                AIFormationPosition position = FormationPositions[i];
                HexCoordinates previousStkHex = Execute_GetStackDestination(i - 1);
                if (position.Stk.MovePath.Count == 0 
                    && Util.HexOffsetDistance(position.Stk.HexCoord, previousStkHex) > FormationHexDistance)
                {
                    List<AStar.PathFinderFast.PathFinderNode> pathResult = GameGlobal.GetPathFinderRoad(position.Stk.IsAxis).FindPath(previousStkHex, position.Stk.HexCoord, false);
                    if(pathResult != null
                        && (pathResult.Count - FormationHexDistance - 1) >= 0)
                    {
                        HexCoordinates hexCoordinates = HexCoordinates.FromOffsetCoordinates(pathResult[pathResult.Count - FormationHexDistance - 1].X, pathResult[pathResult.Count - FormationHexDistance - 1].Y);
                        position.Stk.OrderMove(hexCoordinates, null, false, true, true, true, false, false);
                        if (position.Stk.MovePath.Count == 0)
                        {
                            // If the move order left no path, the stack falls back to stepping to
                            // an adjacent hex.
                            position.Stk.MoveToAdjacentHex(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the hex of the second point of the stack's move path when the path has at least two
    /// points, otherwise its current hex.
    /// </summary>
    private HexCoordinates Execute_GetStackDestination(int index)
    {
        HexCoordinates resultHex = FormationPositions[index].Stk.HexCoord;
        if (FormationPositions[index].Stk.MovePath.Count >= 2)
        {
            resultHex = Util.Hex(FormationPositions[index].Stk.MovePath[1]);
        }
        return resultHex;
    }

    /// <summary>
    /// Halts in reverse order, then drops entries whose stack is null or has no units, which
    /// changes the caller's list.
    /// </summary>
    public static void HaltStacks(List<AIFormationPosition> formationPositions, bool joinStacks, bool moveNonJoined)
    {
        for (int i = formationPositions.Count - 1; i >= 0; i--)
        {
            formationPositions[i].Stk.OrderHalt(false, joinStacks, moveNonJoined, true, true, false);
        }
        CleanPositions(formationPositions);
    }

    /// <summary>
    /// The first stack must be idle. Scanning stops, returning true, at the first follower whose
    /// path has more than 6 points, so only stacks before it must be idle. Example: idle lead,
    /// follower 1 with 8 points: true.
    /// </summary>
    private bool AllStacksStatic()
    {
        for (int i = 0; i < FormationPositions.Count; i++)
        {
            AIFormationPosition position = FormationPositions[i];
            if(i > 0 && position.Stk.MovePath.Count > 6)
            {
                break;
            }
            if (position.Stk.MovePath.Count > 0) { return false; }
        }
        return true;
    }

    private static void GetAdjacentHex(HexCoordinates hex, Vector3 point, Vector3 translation, out HexCoordinates resultHex, out Vector3 resultPoint)
    {
        // Steps half a hex at a time from point until the hex changes, for at most 22 steps. If it
        // never changes, resultHex stays equal to hex.
        translation = translation.normalized * (HexWidth / 2f);
        resultHex = hex;
        resultPoint = point;
        Vector3 currentPoint = point;
        int i = 0;
        do
        {
            currentPoint += translation;
            Util.CenterToHex(currentPoint, out resultHex, out resultPoint);
        } while (i++ <= 20 && hex.Equals(resultHex));
    }

    /// <summary>
    /// True when the counts match and each entry of the first list has an entry in the second with
    /// the same stack reference, unit type and hex. The matching is not one-to-one.
    /// </summary>
    public static bool IsEqual(List<AIFormationPosition> formationPositionList1, List<AIFormationPosition> formationPositionList2)
    {
        if (formationPositionList1.Count != formationPositionList2.Count)
        {
            return false;
        }

        foreach (AIFormationPosition fp1 in formationPositionList1)
        {
            bool found = false;
            foreach (AIFormationPosition fp2 in formationPositionList2)
            {
                if (fp1.Stk == fp2.Stk && fp1.TypeOfUnit.Equals(fp2.TypeOfUnit) && fp1.Hex.Equals(fp2.Hex))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return false;
            }
        }

        return true;
    }

    public bool ContainsStack(Stack stack)
    {
        // GetStacks builds a new list on every call.
        return GetStacks().Contains(stack);
    }

    /// <summary>
    /// True when at least one stack in stackList belongs to this formation.
    /// </summary>
    public bool ContainsStackList(StackList stackList)
    {
        foreach (Stack stack in stackList)
        {
            if (ContainsStack(stack))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when each stack is either in the formation or excluded by the routing, artillery,
    /// minefield and bridge filters; fuel is not checked. An empty list gives true.
    /// </summary>
    public bool ContainsStackListAll(StackList stackList)
    {
        foreach (Stack stack in stackList)
        {
            if (!ContainsStack(stack) && !stack.InRout && !stack.HasFiringArtillery() && !stack.IsRemovingMinefield() && !stack.IsRemovingBuildingBridge())
            {
                return false;
            }
        }

        return true;
    }

    public StackList GetStacks()
    {
        StackList stackList = new StackList();
        foreach (AIFormationPosition position in FormationPositions)
        {
            stackList.Add(position.Stk);
        }
        return stackList;
    }

    /// <summary>
    /// Acts only on the first formation that contains the stack. A formation left with one position
    /// or none is deleted, and a delete cycle is recorded for it.
    /// </summary>
    public static void DropFromFormation(Stack stack)
    {
        for (int i = 0; i < ScenarioData.Formations.Count; i++)
        {
            AIFormation formation = ScenarioData.Formations[i];
            if (formation.ContainsStack(stack))
            {
                // this expects only one instance of a stack within a formation
                for (int j = 0; j < formation.FormationPositions.Count; j++)
                {
                    if (formation.FormationPositions[j].Stk == stack)
                    {
                        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_FormationCreateUpdate, formation.FormationId);
                        formation.FormationPositions.RemoveAt(j);
                    }
                }

                if (formation.FormationPositions.Count <= 1)
                {
                    GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_FormationDelete, formation.FormationId);
                    ScenarioData.Formations.RemoveAt(i);
                }

                break;
            }
        }
    }

    public static void DropFromFormation(StackList stackList)
    {
        foreach (Stack stack in stackList)
        {
            DropFromFormation(stack);
        }
    }

    /// <summary>
    /// Returns a new list of the stacks in the first formation that holds the stack, or an empty
    /// list.
    /// </summary>
    public static StackList GetFormationStacks(Stack stack)
    {
        foreach (AIFormation f in ScenarioData.Formations)
        {
            if (f.ContainsStack(stack))
            {
                return f.GetStacks();
            }
        }
        return new StackList();
    }

    /// <summary>
    /// Returns the first formation that shares any stack with the group, or null.
    /// </summary>
    public static AIFormation GetFormation(Group group)
    {
        foreach (AIFormation f in ScenarioData.Formations)
        {
            if (f.ContainsStackList(group.Stacks))
            {
                return f;
            }
        }
        return null;
    }

    public static bool InFormation(Stack stack)
    {
        foreach (AIFormation f in ScenarioData.Formations)
        {
            if (f.ContainsStack(stack))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Front-line length: 2 stacks give 2, 7 give 4, 12 give 6 and 20 give ceil(20/3) = 7.
    /// </summary>
    public static int GetLineLength(StackList stackList)
    {
        if (stackList.Count < 3)
        {
            return stackList.Count;
        }
        else if (stackList.Count <= 9)
        {
            return Mathf.CeilToInt(stackList.Count / 2f);
        }
        else if (9 < stackList.Count && stackList.Count <= 18)
        {
            return 6;
        }
        else
        {
            return Mathf.CeilToInt(stackList.Count / 3f);
        }
    }

    /// <summary>
    /// Returns the stack's own assigned hex, or the formation's DestinationHex when the stack has
    /// no entry.
    /// </summary>
    public HexCoordinates GetStackDestinationHex(Stack stack)
    {
        for (int i = 0; i < FormationPositions.Count; i++)
        {
            AIFormationPosition position = FormationPositions[i];
            if (position.Stk == stack)
            {
                return position.Hex;
            }
        }
        return DestinationHex;
    }
}


/// <summary>
/// One stack's slot: target hex, world position, the unit type OptimizeFormation uses to pair
/// slots, and a road distance.
/// </summary>
[Serializable()]
public class AIFormationPosition
{
    public Stack Stk;
    public UnitType TypeOfUnit;
    public HexCoordinates Hex;
    public Vector3 Position;
    /// <summary>
    /// Road step count to the segment start; it orders Road slots and is 0 otherwise.
    /// </summary>
    public int Distance;
    public bool OnDestination => Stk.HexCoord.Equals(Hex);

    public AIFormationPosition(Stack stk, UnitType unitType, HexCoordinates hex, Vector3 position, int distance = 0)
    {
        Stk = stk;
        TypeOfUnit = unitType;
        Hex = hex;
        Position = position;
        Distance = distance;
    }
}
