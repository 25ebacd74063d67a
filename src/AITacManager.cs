/*
 * Runs the tactical layer of the computer opponent for one side, chosen by IsAxis. Each Execute
 * call first handles routing stacks for that side. For a non-human side it then applies per-stack
 * corrections for minefields, bridges, artillery exposure and blocked paths, and gives every
 * eligible group an Engage or Move order. Finally it drives that side's formations. Groups that
 * share a mission state, an order and at least one current area are batched as partners, so their
 * engagements or moves are handled in one pass. Working state sits on shared scenario objects,
 * such as stack AI flags (InBypass, DelayExecuteRout) and group orders, mission paths and
 * traffic-jam timers, which later calls read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dijkstra;
using HexMap;

// ####################################################### AI TACTICAL MANAGER ############################################################################################################
public class AITacManager
{
    /// <summary>
    /// Selects the side whose stacks, groups and formations this instance handles; every query
    /// compares an object's IsAxis with it.
    /// </summary>
    public bool IsAxis;
    /// <summary>
    /// When true, Execute still runs rout handling, InBypass cleanup and formation upkeep for the
    /// side but issues none of the automatic orders.
    /// </summary>
    public bool IsHuman;
    /// <summary>
    /// Radius handed to GameGlobal.IsInsideZOCActive_Radius both when deciding that a stationary
    /// routing stack must keep fleeing and when rejecting candidate rout hexes.
    /// </summary>
    private static int _routDistance = 3;

    #region Tac
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------

    public AITacManager(bool isAxis, bool isHuman)
    {
        this.IsAxis = isAxis;
        this.IsHuman = isHuman;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static void Initialize()
    {
        // Two passes over stationary stacks: the first merges stacks sharing a hex through
        // Stack.JoinStacks, the second pushes any stack that still shares its hex with another
        // stationary stack into a neighbouring hex. The list is rebuilt between passes because
        // joining may change which stacks exist.
        var splitStacks = ScenarioData.Stacks.Where(x => !x.IsMoving).ToList();
        // Walks a ToList snapshot backwards, so changes to the live ScenarioData.Stacks collection
        // do not disturb the iteration.
        for (int s = splitStacks.Count - 1; s >= 0; s--)
        {
            Stack.JoinStacks(splitStacks[s].HexCoord);
        }

        splitStacks = ScenarioData.Stacks.Where(x => !x.IsMoving).ToList();
        for (int s = splitStacks.Count - 1; s >= 0; s--)
        {
            Stack stack = splitStacks[s];
            // Looks up another stack in the same hex for this stack's side; the extra tests skip
            // the stack itself and stacks already moving, so only stationary doubles are spread
            // out.
            Stack otherStack = Util.NextStackInHex(stack.IsAxis, stack.HexCoord, false, stack);
            if (otherStack != null && otherStack != stack && !otherStack.IsMoving)
            {
                stack.MoveToAdjacentHex(true);
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public void Execute(bool endDay)
    {
        // Rout handling runs first and for human and computer sides alike, so morale changes and
        // flight orders are applied before any new orders this cycle.
        CheckRout();
        List<Stack> stackList = ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis).ToList();
        foreach (Stack x in stackList)
        {
            // A stack sent sideways by CheckGroupBlock keeps the InBypass flag until its move path
            // is used up; ExecuteEngageOrder skips its move orders for flagged stacks so the
            // detour is not overwritten.
            if (x.AIFlag_Exists("InBypass") && x.MovePath.Count == 0)
            {
                x.AIFlag_Remove("InBypass");
            }
        }

        // At end of day only rout handling and flag cleanup happen; no orders are issued and
        // formations are not executed.
        if (endDay)
        {
            return;
        }

        if (!this.IsHuman)
        {
            // The AI acts only while ScenarioData.WeGoTurnActive is false or
            // GameManager._startWeGoOrdered is above zero.
            if (!ScenarioData.WeGoTurnActive || GameGlobal.GameManager._startWeGoOrdered > 0)
            {
                // These stack-level checks run in this fixed sequence before any group order is
                // set for this call.
                CheckClearMinefield();
                CheckBuildBridge();
                CheckArtyInDanger();
                CheckGroupBlock();
                CheckInMinefield();

                GroupList groupList = new GroupList();
                // Only unlocked groups of this side with at least one stack and a mission take
                // part; SetGroupOrder and GetNextMoveArea dereference Mission and rely on this
                // filter.
                groupList.AddRange(ScenarioData.Groups.Where(x => x.IsAxis == this.IsAxis && x.Stacks.Count > 0 && x.Mission != null && !x.IsLocked).ToList());
                foreach (Group group in groupList)
                {
                    SetGroupOrder(group);
                }

                // Each pass pops the first group and removes all its partners from the list, so a
                // group is handled at most once per call; the counter stops the loop after 101
                // passes at most.
                int loopCounter = 0;
                while (groupList.Count > 0)
                {
                    Group group = PopGroup(groupList);
                    // The partner list always includes the popped group itself, so partnerStacks
                    // covers it even when no other group matches.
                    GroupList partnerGroups = this.GetPartnerGroups(group, groupList);
                    StackList partnerStacks = partnerGroups.GetStacks();
                    foreach (Group otherGroup in partnerGroups)
                    {
                        if (groupList.Contains(otherGroup))
                        {
                            groupList.Remove(otherGroup);
                        }
                    }

                    // Engage and Disengage batches leave their formations and get their
                    // engagements computed jointly; the resulting movement is ordered later by
                    // ExecuteEngageOrder.
                    if (group.AIGroupOrder == AIGroupOrderType.Engage || group.AIGroupOrder == AIGroupOrderType.Disengage)
                    {
                        AIFormation.DropFromFormation(partnerStacks);
                        AITacEngagements.CalculateEngagements(partnerGroups);
                    }
                    else if (group.AIGroupOrder == AIGroupOrderType.Move)
                    {
                        // Move batches discard stale engagements, then each group plans its own
                        // move; being partners only means they are handled in the same pass.
                        foreach (Group otherGroup in partnerGroups)
                        {
                            otherGroup.AIEngagements.Clear();
                            MoveGroup(otherGroup);
                        }
                    }

                    loopCounter++;
                    if (loopCounter > 100)
                    {
                        break;
                    }
                }

                // A fresh query, since groupList has been consumed; every unlocked Engage or
                // Disengage group of this side now carries out its engagements.
                foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == this.IsAxis && (x.AIGroupOrder == AIGroupOrderType.Engage || x.AIGroupOrder == AIGroupOrderType.Disengage) && !x.IsLocked).ToList())
                {
                    ExecuteEngageOrder(group);
                }
            }
        }

        // Runs for human and computer sides alike. Iterates backwards because empty formations are
        // removed in place; each delete is also queued through GameGlobal.AddMultiplayerCycle with
        // the formation id.
        for (int i = ScenarioData.Formations.Count - 1; i >= 0; i--)
        {
            AIFormation formation = ScenarioData.Formations[i];
            if (formation.IsAxis == this.IsAxis)
            {
                if (formation.FormationPositions.Count == 0)
                {
                    GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_FormationDelete, formation.FormationId, null, 0);
                    ScenarioData.Formations.RemoveAt(i);
                }
                else
                {
                    formation.Execute();
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private GroupList GetPartnerGroups(Group originalGroup, GroupList groupList)
    {
        // Starts with the original group, which PopGroup has already taken out of groupList.
        GroupList partnerGroups = new GroupList { originalGroup };
        foreach (Group otherGroup in groupList)
        {
            // A partner needs the same mission GroupState, the same AI order and at least one
            // shared current area; e.g. groups in areas {3,5} and {5,8} overlap on 5 and qualify
            // if the other two tests match.
            if (otherGroup != originalGroup && otherGroup.Mission != null && originalGroup.Mission != null
                    && otherGroup.Mission.GroupState == originalGroup.Mission.GroupState
                    && otherGroup.CurrentAreas.Intersect(originalGroup.CurrentAreas).Count() > 0
                    && otherGroup.AIGroupOrder == originalGroup.AIGroupOrder)
            {
                partnerGroups.Add(otherGroup);
            }
        }

        return partnerGroups;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private Group PopGroup(GroupList groupList)
    {
        // Takes from the front, so groups are processed in the order the scenario query returned
        // them; returns null on an empty list, which Execute never reaches because its loop checks
        // the count first.
        Group group = null;

        if (groupList.Count > 0)
        {
            group = groupList[0];
            groupList.RemoveAt(0);
        }

        return group;
    }

    #endregion

    #region Minefield

    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckClearMinefield()
    {
        // Nothing to do unless ScenarioData.CurrentMineRemovals reports a non-zero value for this
        // side.
        if (ScenarioData.CurrentMineRemovals(this.IsAxis) == 0)
        {
            return;
        }

        // First pass: stacks that are not routing, fighting, artillery, or already removing a
        // minefield or building a bridge look for an enemy minefield on a road, first in their own
        // hex and then in the six neighbours.
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis && !x.InRout && !x.InCombat).ToList())
        {
            if (stack.HasArtillery() || stack.IsRemovingMinefield() || stack.IsRemovingBuildingBridge())
            {
                continue;
            }

            StackList stackList = GameGlobal.GetStacksInHex(stack.HexCoord, stack, false);
            Minefield minefield = null;

            bool clearMinefield = false;
            // The stack acts only when the lookup for its hex, given the stack itself, returns
            // null, an empty list or a single moving stack.
            if (stackList == null || stackList.Count == 0 || (stackList.Count == 1 && stackList[0].IsMoving))
            {
                minefield = ScenarioData.Minefields.InHex(stack.HexCoord);
                if (minefield != null && minefield.IsAxis != stack.IsAxis && MapManager.IsRoad(stack.HexCoord))
                {
                    clearMinefield = true;
                }

                if (!clearMinefield)
                {
                    // The break leaves minefield holding the matched neighbour's minefield; if
                    // none matches, clearMinefield stays false and whatever the last neighbour
                    // returned is ignored.
                    for (int v = 1; v <= 6; v++)
                    {
                        HexCoordinates vHexCoord = Util.GetAdjacentHex(stack.HexCoord, v);
                        minefield = ScenarioData.Minefields.InHex(vHexCoord);
                        if (minefield != null && minefield.IsAxis != stack.IsAxis && MapManager.IsRoad(vHexCoord))
                        {
                            clearMinefield = true;
                            break;
                        }
                    }
                }

                if (clearMinefield && minefield != null)
                {
                    // Halts first; removal starts only if the halt left the stack stationary,
                    // otherwise nothing starts on this call.
                    stack.OrderHalt(false, true, true, true, false, false);
                    if (!stack.IsMoving)
                    {
                        MinefieldManager.StartRemoval(stack, minefield.Hex);
                    }
                }
            }
        }

        // Second pass: stacks with a path of at least two hexes check the next step on that path,
        // and here any enemy minefield counts, road or not, so the stack stops before entering it.
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis && !x.InRout && !x.InCombat && !x.HasArtillery() && !x.IsRemovingMinefield() && !x.IsRemovingBuildingBridge() && x.MovePathHex != null && x.MovePathHex.Count > 1).ToList())
        {
            StackList stackList = GameGlobal.GetStacksInHex(stack.HexCoord, stack, false);
            Minefield minefield = null;

            bool clearMinefield = false;
            if (stackList == null || stackList.Count == 0 || (stackList.Count == 1 && stackList[0].IsMoving))
            {
                if (!clearMinefield)
                {
                    // Index 1 is treated as the next step, as in the other path checks in this
                    // class.
                    minefield = ScenarioData.Minefields.InHex(stack.MovePathHex[1]);
                    if (minefield != null && minefield.IsAxis != stack.IsAxis)
                    {
                        clearMinefield = true;
                    }
                }

                if (clearMinefield && minefield != null)
                {
                    stack.OrderHalt(false, true, true, true, false, false);
                    if (!stack.IsMoving)
                    {
                        MinefieldManager.StartRemoval(stack, minefield.Hex);
                    }
                }
            }
        }
    }

    #endregion

    #region Trucks
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckBuildBridge()
    {
        // Requires both a non-zero bridge action count and an available bridge for this side.
        if (ScenarioData.CurrentBridgeActions(this.IsAxis) == 0 || ScenarioData.AvailableBridge(this.IsAxis) == 0)
        {
            return;
        }

        // Only stacks in groups of the script's offensive spearhead agents are considered, and
        // only those free to act with a path of two or more hexes.
        foreach (AIAgent agent in AIStratManager.Script.AgentsOffensiveSpearhead)
        {
            foreach (Group group in agent.Groups)
            {
                foreach (Stack stack in group.Stacks)
                {
                    if (stack.HasArtillery() || stack.InRout || stack.InCombat || stack.IsRemovingMinefield() || stack.IsRemovingBuildingBridge()
                            || stack.MovePathHex == null || stack.MovePathHex.Count <= 1)
                    {
                        continue;
                    }

                    bool bridgeCrossing = false;
                    // Only path indices 1 to 3 can set the flag, so just the next three steps
                    // matter; e.g. a crossing at index 5 is ignored on this call.
                    for (int m = 1; m < stack.MovePathHex.Count; m++)
                    {
                        if (m <= 3 && MapManager.IsBridgeCrossing(stack.MovePathHex[m], true))
                        {
                            bridgeCrossing = true;
                            break;
                        }
                    }

                    if (!bridgeCrossing)
                    {
                        continue;
                    }

                    // Picks the first neighbour that is river and not a crossing according to
                    // MapManager.IsBridgeCrossing with false, provided no stationary stack shares
                    // the stack's hex.
                    for (int v = 1; v <= 6; v++)
                    {
                        HexCoordinates vHexCoord = Util.GetAdjacentHex(stack.HexCoord, v);

                        StackList stackList = GameGlobal.GetStacksInHex(stack.HexCoord, stack, false);
                        if (MapManager.IsRiver(vHexCoord) && !MapManager.IsBridgeCrossing(vHexCoord, false)
                                && (stackList == null || stackList.Count == 0 || (stackList.Count == 1 && stackList[0].IsMoving)))
                        {
                            // As with minefields, the action starts only if the halt left the
                            // stack stationary; the break ends the neighbour scan either way, so
                            // one stack starts at most one bridge action per call.
                            stack.OrderHalt(false, true, true, true, false, false);
                            if (stack.IsMoving)
                            {
                                break;
                            }

                            BridgeManager.StartAction(stack, vHexCoord);
                            break;
                        }
                    }
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------

    #endregion


    #region Group
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckGroupBlock()
    {
        // Any own stack with a path of two or more hexes whose next step is blocked tries a
        // sidestep before falling back to a halt.
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis && x.MovePathHex.Count > 1).ToList())
        {
            if (IsGroupBlock(stack))
            {
                // Direction of the next step; the loop tries only direction-1 and direction+1, the
                // two neighbours flanking it, e.g. direction 3 gives 2 and 4. Values outside 1 to
                // 6 are passed to Util.GetAdjacentHex as they are.
                int direction = Util.GetHexDirectionAdjacent(stack.HexCoord, stack.MovePathHex[1]);
                bool blockDetour = false;
                for (int v = direction - 1; v <= direction + 1; v += 2)
                {
                    HexCoordinates vHexCoord = Util.GetAdjacentHex(stack.HexCoord, v);
                    if (!IsGroupBlock(stack, vHexCoord))
                    {
                        // The first unblocked flank gets a one-hex move and the InBypass flag,
                        // which Execute clears once the path runs out.
                        stack.OrderMove(vHexCoord, null, true, true, false, true, true, false);
                        stack.AddAIFlag("InBypass");
                        blockDetour = true;
                        break;
                    }
                }

                if (!blockDetour)
                {
                    // With both flanks blocked the stack stops rather than pushing into another
                    // group's stationary stack.
                    stack.OrderHalt(false, false, true, true, false, false);
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static bool IsGroupBlock(Stack stack, HexCoordinates? adjacentHex = null)
    {
        // Without adjacentHex the test uses the stack's next path point, converted with Util.Hex,
        // and needs a path of at least two points; with adjacentHex it tests that hex and needs no
        // path at all.
        if (adjacentHex == null)
        {
            if (stack.MovePath == null || stack.MovePath.Count < 2)
            {
                return false;
            }
        }

        HexCoordinates checkMoveHex = adjacentHex == null ? Util.Hex(stack.MovePath[1]) : (HexCoordinates)adjacentHex;

        StackList stackList = GameGlobal.GetStacksInHex(checkMoveHex, stack, false);
        // A hex outside the enemy's active zone of control never counts as blocked, even when
        // occupied.
        if (!GameGlobal.IsInsideZOCActive(!stack.IsAxis, checkMoveHex.Col, checkMoveHex.Row))
        {
            return false;
        }

        if (stackList != null)
        {
            foreach (Stack otherStack in stackList)
            {
                // Blocked only by a stationary, non-routing stack of a different group; both
                // stacks must belong to a group, so ungrouped stacks never block or get blocked.
                if (!otherStack.IsMoving && !otherStack.InRout && stack.Grp != null && otherStack.Grp != null && otherStack.Grp != stack.Grp)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Enemy Stuff
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckInMinefield()
    {
        // Stationary stacks standing in a minefield hex, free to act, outside the enemy's active
        // zone of control and not held in a formation step off to a neighbour; the minefield's
        // side is not checked here.
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis && !x.IsMoving && !x.InRout && !x.InCombat && !GameGlobal.IsInsideZOCActive(!x.IsAxis, x.HexCoord.Col, x.HexCoord.Row)
                && !x.HasFiringArtillery() && !x.IsRemovingMinefield() && !x.IsRemovingBuildingBridge() && MapManager.IsMinefield(x.HexCoord) && !AIFormation.InFormation(x)).ToList())
        {
            stack.MoveToAdjacentHex(true);
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckArtyInDanger()
    {
        // Artillery stacks with any planned path are halted when IsArtyInDanger finds enemy
        // control on their next steps.
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == this.IsAxis && x.HasArtillery() && x.MovePathHex.Count > 0).ToList())
        {
            if (IsArtyInDanger(stack))
            {
                stack.OrderHalt(false, false, true, true, false, false);
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static bool IsArtyInDanger(Stack stack, List<Vector3> entryMovePath = null)
    {
        // Routing stacks are exempt, so fleeing guns are never stopped by this test.
        if (stack.InRout)
        {
            return false;
        }

        // A stack of two or more units counts only if its first two units are artillery; a
        // one-unit stack passes this gate whatever its type, so the caller's own artillery filter
        // matters.
        if (stack.UnitCount >= 2)
        {
            if (stack.Units[0].TypeOfUnit != UnitType.Artillery || stack.Units[1].TypeOfUnit != UnitType.Artillery)
            {
                return false;
            }
        }

        // entryMovePath lets a caller test a proposed path before ordering it; otherwise the
        // stack's current path is used.
        List<Vector3> movePath = entryMovePath ?? stack.MovePath;
        if (movePath == null)
        {
            return false;
        }

        // Only points 1 to 3, the next three steps, are examined; e.g. a six-point path that
        // touches enemy active control only at point 4 returns false.
        for (int m = 1; m < movePath.Count; m++)
        {
            if (m <= 3)
            {
                HexCoordinates vHexCoord = Util.Hex(movePath[m]);
                if (GameGlobal.IsInsideZOCActive(!stack.IsAxis, vHexCoord.Col, vHexCoord.Row))
                {
                    return true;
                }

            }
        }

        return false;
    }
    #endregion

    #region Rout
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void CheckRout()
    {
        // An indexed loop that reads the count on each pass, so entries appended to
        // ScenarioData.Stacks during the loop are visited too.
        for (int s = 0; s < ScenarioData.Stacks.Count; s++)
        {
            Stack stack = ScenarioData.Stacks[s];
            if (stack.IsAxis == this.IsAxis)
            {
                if (!stack.InRout && stack.HasLowMorale())
                {
                    // If every unit is in the low-morale list the whole stack routs; otherwise the
                    // stack is split and only the resulting stack holding the first low-morale
                    // unit routs. The code takes HasLowMorale to mean that list has at least one
                    // entry.
                    List<Unit> lowMoraleUnits = stack.GetLowMoraleUnits();
                    if (lowMoraleUnits.Count == stack.UnitCount)
                    {
                        RoutStack(stack);
                    }
                    else
                    {
                        foreach (Stack list2Stack in stack.SplitStack())
                        {
                            if (list2Stack.Units.Contains(lowMoraleUnits[0]))
                            {
                                RoutStack(list2Stack);
                                break;
                            }
                        }
                    }
                }
                else if (stack.InRout && stack.GetMaxMoraleUnits().Count == stack.Units.Count)
                {
                    // Recovery needs every unit to be returned by GetMaxMoraleUnits; partial
                    // recovery leaves the whole stack routing.
                    UnroutStack(stack);
                }

                // A stationary routing stack sharing its hex with a stationary stack (only the
                // first two list entries are checked) first tries to step aside, and ExecuteRout
                // runs only when that step fails.
                StackList stackList = GameGlobal.GetStacksInHex(stack.HexCoord, stack, false);
                if (stackList != null && stack.InRout && !stack.IsMoving
                        && !((stackList.Count < 1 || stackList[0].IsMoving) && (stackList.Count < 2 || stackList[1].IsMoving))
                        && !stack.MoveToAdjacentHex(true))
                {
                    ExecuteRout(stack);
                }

                // A stationary routing stack with enemy active control within _routDistance keeps
                // fleeing; both rules can fire for the same stack in one pass.
                if (stack.InRout && !stack.IsMoving && GameGlobal.IsInsideZOCActive_Radius(!stack.IsAxis, stack.HexCoord, AITacManager._routDistance))
                {
                    ExecuteRout(stack);
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static bool ExecuteRout(Stack stack)
    {
        // Returns false only for an empty stack; every other path returns true, whether a move was
        // ordered, delayed or forwarded.
        if (stack.Units.Count == 0)
        {
            return false;
        }

        // A multiplayer client does not plan the rout locally; it sends the request to the
        // opponent id and stops.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ExecuteRout(GameGlobal.Multiplayer_OpponentID, stack);
            return true;
        }

        // While the delay timer runs the call does nothing; once it expires the flag is removed
        // and a new attempt is made.
        if (stack.AIFlag_Exists("DelayExecuteRout"))
        {
            if (!stack.AIFlag_TimerReached("DelayExecuteRout"))
            {
                return true;
            }

            stack.AIFlag_Remove("DelayExecuteRout");
        }

        HexCoordinates fromHex = stack.HexCoord;
        HexCoordinates toHex = GetRoutHex(stack);

        // Fallback chain for the route: a path avoiding enemy zones of control; if that fails
        // while the stack is inside enemy control, a path with BypassType.Enemy; then short
        // escapes to single neighbours.
        List<Vector3> retreatPath = MovementManager.GetBypassPath(stack, fromHex, toHex, BypassType.EnemyZOC);
        if (retreatPath.Count == 0 && GameGlobal.IsInsideZOCActive(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row))
        {
            retreatPath = MovementManager.GetBypassPath(stack, fromHex, toHex, BypassType.Enemy);
        }

        if (retreatPath.Count == 0 && GameGlobal.IsInsideZOCActive(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row))
        {
            // Random.Range with int bounds excludes the upper bound, so startHex is 1 to 6; the
            // loops try seven direction values from there, e.g. 4 to 10, and leave the handling of
            // values above 6 to Util.GetAdjacentHex.
            int startHex = UnityEngine.Random.Range(1, 7);
            for (int h = startHex; h <= startHex + 6; h++)
            {
                // Neighbours outside enemy control are tried first with a ZOC-avoiding path,
                // stopping at the first path longer than one point.
                HexCoordinates? vHexCoord = Util.GetAdjacentHex(stack.HexCoord, h, stack.IsAxis);
                if (vHexCoord != null && !GameGlobal.IsInsideZOCActive(!stack.IsAxis, ((HexCoordinates)vHexCoord).Col, ((HexCoordinates)vHexCoord).Row))
                {
                    retreatPath = MovementManager.GetBypassPath(stack, fromHex, (HexCoordinates)vHexCoord, BypassType.EnemyZOC);
                    if (retreatPath.Count > 1)
                    {
                        break;
                    }
                }
            }

            // Only if the first scan left the path empty are neighbours inside enemy control
            // tried, with the less strict bypass type.
            if (retreatPath.Count == 0)
            {
                for (int h = startHex; h <= startHex + 6; h++)
                {
                    HexCoordinates? vHexCoord = Util.GetAdjacentHex(stack.HexCoord, h, stack.IsAxis);
                    if (vHexCoord != null && GameGlobal.IsInsideZOCActive(!stack.IsAxis, ((HexCoordinates)vHexCoord).Col, ((HexCoordinates)vHexCoord).Row))
                    {
                        retreatPath = MovementManager.GetBypassPath(stack, fromHex, (HexCoordinates)vHexCoord, BypassType.Enemy);
                        if (retreatPath.Count > 1)
                        {
                            break;
                        }
                    }
                }
            }
        }

        // Keeps the first four points, so one order moves the stack only a short way and later
        // rout checks choose again from its new position; e.g. a nine-point path becomes points 0
        // to 3.
        if (retreatPath.Count > 4)
        {
            retreatPath.RemoveRange(4, retreatPath.Count - 4);
        }

        if (retreatPath.Count > 1)
        {
            stack.OrderMovePath(retreatPath, true, true);
        }
        else
        {
            // No usable path: the next attempt waits a random 15 to 29 times 60, i.e. 900 to 1740
            // in the flag timer's units.
            stack.AIFlag_Add("DelayExecuteRout", UnityEngine.Random.Range(15, 30) * 60);
        }

        return true;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static HexCoordinates GetRoutHex(Stack stack)
    {
        AIArea routArea = GetRoutArea(stack);
        // Candidates are the hexes returned by Util.GetHexCircle around the rout area's central
        // hex with radius 5.
        List<HexCoordinates> candidateHexList = Util.GetHexCircle(routArea.CentralHex, 5);
        List<HexCoordinates> distanceHexList = new List<HexCoordinates>();

        for (int h = 0; h < candidateHexList.Count; h++)
        {
            HexCoordinates candidateHex = candidateHexList[h];
            // Strict pass: the hex must belong to the rout area in AIData.AreaGrid, lie outside
            // GameGlobal.IsInsideZOCUnit for the stack's own side, and have no enemy active
            // control within _routDistance.
            if (AIData.AreaGrid[candidateHex.Col, candidateHex.Row] == routArea.Id
                    && !GameGlobal.IsInsideZOCUnit(stack.IsAxis, candidateHex.Col, candidateHex.Row)
                    && !GameGlobal.IsInsideZOCActive_Radius(!stack.IsAxis, candidateHex, AITacManager._routDistance))
            {
                distanceHexList.Add(candidateHex);
            }
        }

        // The relaxed pass drops the own-side unit test but still demands the area match and the
        // distance from enemy control.
        if (distanceHexList.Count == 0)
        {
            for (int h = 0; h < candidateHexList.Count; h++)
            {
                HexCoordinates candidateHex = candidateHexList[h];
                if (AIData.AreaGrid[candidateHex.Col, candidateHex.Row] == routArea.Id
                        && !GameGlobal.IsInsideZOCActive_Radius(!stack.IsAxis, candidateHex, AITacManager._routDistance))
                {
                    distanceHexList.Add(candidateHex);
                }
            }
        }

        if (distanceHexList.Count > 0)
        {
            // Group-mates are checked in group order and the first candidate adjacent to any of
            // them wins; a random candidate is drawn only when no such match exists.
            foreach (Stack groupStack in (stack.Grp != null ? stack.Grp.Stacks.Where(x => x != stack).ToList() : new List<Stack>()))
            {
                List<HexCoordinates> adjcacentDistanceHexList = distanceHexList.Where(x => Util.IsHexAdjacent(groupStack.HexCoord, x, false)).ToList();
                if (adjcacentDistanceHexList.Count > 0) // move group together
                {
                    return adjcacentDistanceHexList[0];
                }
            }

            // Random.Range with int bounds yields an index from 0 to Count-1.
            return distanceHexList[UnityEngine.Random.Range(0, distanceHexList.Count)];
        }

        // With no candidate the stack's own hex is returned, and the bypass
        // path then has no real destination.
        return stack.HexCoord;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static AIArea GetRoutArea(Stack stack)
    {
        AIArea supplyArea = null;
        // Reference area: for the offensive side, the group's first starting area unless the stack
        // is already in it; otherwise the area of the first unit's last supply source if it
        // belongs to the same side; otherwise the side's entry supply area.
        if (stack.IsAxis == ScenarioData.AxisOffensive && stack.Grp != null && stack.Grp.AIGroup != null && stack.Grp.AIGroup.StartingAreaList.Count > 0 && stack.CurrentArea != stack.Grp.AIGroup.StartingAreaList[0])
        {
            supplyArea = stack.Grp.AIGroup.StartingAreaList[0];
        }
        else if (stack.Units.Count > 0 && stack.Units[0].SupplySourceLast != null && stack.Units[0].SupplySourceLast.IsAxis == stack.IsAxis)
        {
            supplyArea = AIData.GetAreaForHex(stack.Units[0].SupplySourceLast.Hex);
        }
        else
        {
            supplyArea = AIData.GetEntrySupplyArea(stack.IsAxis);
        }

        // Neighbouring areas are shuffled by sorting on fresh GUIDs, so their order in the
        // candidate lists varies between calls.
        List<AIArea> adjacentAreaList = stack.CurrentArea.Links.OrderBy(x => Guid.NewGuid()).Select(x => x.AdjacentArea).ToList();
        // Distances are taken over AIData.DijkstraStandard to the reference area; a neighbour
        // counts as not farther when its distance is at most the current one, e.g. current 4 with
        // neighbours at 3, 4 and 5 keeps the first two.
        int currentAreaDistance = DijkstraCalculator.GetDistance(AIData.DijkstraStandard, stack.CurrentArea.Id, supplyArea.Id);

        Dictionary<AIArea, int> distanceMap = new Dictionary<AIArea, int>();

        foreach (AIArea adjacentArea in adjacentAreaList)
        {
            int distance = DijkstraCalculator.GetDistance(AIData.DijkstraStandard, adjacentArea.Id, supplyArea.Id);
            distanceMap.Add(adjacentArea, distance);
        }

        List<AIArea> closerAreaList = new List<AIArea>();

        // Preference chain, first non-empty wins: current area if free of enemy BC and holding a
        // group-mate; not-farther neighbours free of enemy BC with a group-mate; current area free
        // of enemy BC; not-farther neighbours free of enemy BC; any not-farther neighbour; the
        // current area.
        if (closerAreaList.Count == 0 && !AIData.HasBC(!stack.IsAxis, stack.CurrentArea) && stack.Grp != null && GroupInArea(stack.CurrentArea, stack.Grp, stack))
        {
            closerAreaList = new List<AIArea> { stack.CurrentArea };
        }
        
        if (closerAreaList.Count == 0 && stack.Grp != null)
        {
            closerAreaList = distanceMap.Where(x => x.Value <= currentAreaDistance && !AIData.HasBC(!stack.IsAxis, x.Key) && GroupInArea(x.Key, stack.Grp, stack)).Select(x => x.Key).ToList();
        }

        if (closerAreaList.Count == 0 && !AIData.HasBC(!stack.IsAxis, stack.CurrentArea))
        {
            closerAreaList = new List<AIArea> { stack.CurrentArea };
        }

        if (closerAreaList.Count == 0)
        {
            closerAreaList = distanceMap.Where(x => x.Value <= currentAreaDistance && !AIData.HasBC(!stack.IsAxis, x.Key)).Select(x => x.Key).ToList();
        }

        if (closerAreaList.Count == 0)
        {
            closerAreaList = distanceMap.Where(x => x.Value <= currentAreaDistance).Select(x => x.Key).ToList();
        }

        if (closerAreaList.Count == 0)
        {
            closerAreaList = new List<AIArea> { stack.CurrentArea };
        }

        AIArea routArea;
        float routDistance;
        // From the remaining list, the area AIData.GetClosest_Area2Hex reports as closest to the
        // stack's hex is returned.
        AIData.GetClosest_Area2Hex(stack.HexCoord, closerAreaList, out routArea, out routDistance);

        return routArea;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private static bool GroupInArea(AIArea area, Group group, Stack excludeStack)
    {
        // True if any group stack other than excludeStack stands in the area, so the routing stack
        // alone never makes its own area count as occupied by its group.
        foreach (Stack stack in group.Stacks)
        {
            if (stack != excludeStack && stack.CurrentArea == area)
            {
                return true;
            }
        }

        return false;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static void RoutStack(Stack stack)
    {
        // Artillery units end any running strike before being marked as routing; each unit also
        // raises a routed notification, queued for the multiplayer cycle and added to the local
        // panel.
        foreach (Unit unit in stack.Units)
        {
            if (unit.TypeOfUnit == UnitType.Artillery)
            {
                ArtilleryManager.EndStrike(unit);
            }

            unit.InRout = true;
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(NotificationType.UnitRouted, null, true, (unit.IsAxis != ScenarioData.IsPlayerAxis ? "UNIT ROUTED: " : "ENEMY ROUTED: ") + unit.UnitName + " (" + unit.GroupName + ")", unit.Hex)), 0);
            PanelNotification.AddNotification(NotificationType.UnitRouted, null, true, (unit.IsAxis == ScenarioData.IsPlayerAxis ? "UNIT ROUTED: " : "ENEMY ROUTED: ") + unit.UnitName + " (" + unit.GroupName + ")", unit.Hex);
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static void UnroutStack(Stack stack)
    {
        // Every unit in the stack recovers at once; CheckRout calls this only when all units are
        // at maximum morale.
        foreach (Unit unit in stack.Units)
        {
            unit.InRout = false;
            unit.SurrenderCounter = 0.0f; // otherwise there is auto surrendering
        }
    }
    #endregion

    #region Group Order
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static bool IsEnemyAdjacent(Group group)
    {
        // True as soon as one stack of the group is inside the enemy's zone of control per
        // GameGlobal.IsInsideZOC, the non-Active variant of the check used elsewhere in this
        // class.
        foreach (Stack stack in group.Stacks)
        {
            if (GameGlobal.IsInsideZOC(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row))
            {
                return true;
            }
        }

        return false;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void SetGroupOrder(Group group)
    {
        // Only Engage or Move is ever assigned. Hold missions always engage, and adjacency to the
        // enemy forces Engage before any movement logic; Mission is dereferenced first, relying on
        // Execute's filter.
        if (group.Mission.TypeOfMission == AIMissionType.Hold)
        {
            group.AIGroupOrder = AIGroupOrderType.Engage;

            return;
        }

        if (group.Mission != null && IsEnemyAdjacent(group))
        {
            group.AIGroupOrder = AIGroupOrderType.Engage;

            return;
        }

        // Once in a target area the group keeps engaging while close to target areas (3 is passed
        // to StacksCloseToArea), fully inside them on a non-attack mission, or facing a visible
        // enemy there; otherwise it moves on.
        if (group.Mission != null && AIOpsManager.InCurrentArea(group, group.Mission.TargetAreas))
        {
            if (AIData.StacksCloseToArea(group.Stacks, group.Mission.TargetAreas, 3))
            {
                group.AIGroupOrder = AIGroupOrderType.Engage; // get next order when reaching target area

                return;
            }

            if (group.Mission.TypeOfMission != AIMissionType.Attack && Util.IsSubset(group.CurrentAreas, group.Mission.TargetAreas))
            {
                group.AIGroupOrder = AIGroupOrderType.Engage; // reset order to engage

                return;
            }

            if (ScenarioData.Stacks.Where(x => x.IsAxis != this.IsAxis && x.VisibleToEnemy && group.Mission.TargetAreas.Contains(x.CurrentArea)).Any())
            {
                group.AIGroupOrder = AIGroupOrderType.Engage; // let group stay in defensive position in target area until enemy arrives

                return;
            }

            group.AIGroupOrder = AIGroupOrderType.Move;

            return;
        }

        // Groups not yet in a target area move.
        group.AIGroupOrder = AIGroupOrderType.Move;
    }

    #endregion

    #region Engage Order

    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void ExecuteEngageOrder(Group group)
    {
        for (int e = 0; e < group.AIEngagements.Count; e++)
        {
            AIEngagement engage = group.AIEngagements[e];
            // The wait marker is stripped first and added back only if a stack is held again, so
            // Info never collects repeated markers.
            engage.Info = engage.Info.Replace("(WAIT) ", "");

            // Paired attacks are synchronised: Response1 halts when it is more than 2 hexes nearer
            // its target than Response2 is to its own; e.g. distances 2 and 5 give 2 + 2 < 5, so
            // Response1 waits. The mirrored test below cannot hold at the same time, since a + 2 <
            // b and b + 2 < a exclude each other.
            if (engage.Response1 != null && engage.Response2 != null
                    && (engage.TypeOfEngagement == AIEngagementType.Enemy || engage.TypeOfEngagement == AIEngagementType.EnemySiege)
                    && Util.HexOffsetDistance(engage.Response1.HexCoord, engage.Hex1) + 2.0f < Util.HexOffsetDistance(engage.Response2.HexCoord, engage.Hex2))
            {
                engage.Response1.OrderHalt(false, true, true, false, false, false);
                engage.Info = "(WAIT) " + engage.Info;
            }
            else if (engage.Response1 != null && engage.TypeOfEngagement == AIEngagementType.EnemyZOC && !engage.Response1.AIFlag_Exists("InBypass")
                    && (engage.Response1.MovePath.Count == 0 || !engage.Response1.MovePathHex[engage.Response1.MovePath.Count - 1].Equals(engage.Hex1)))
            {
                // For EnemyZOC engagements Response1 gets a path avoiding enemy control to Hex1,
                // unless it is on a bypass or its path already ends at Hex1, so the same order is
                // not issued again each call.
                List<UnityEngine.Vector3> movePath = MovementManager.GetBypassPath(engage.Response1, engage.Response1.HexCoord, engage.Hex1, BypassType.EnemyZOC);
                engage.Response1.OrderMovePath(movePath, true, true);
            }
            else if (engage.Response1 != null && engage.TypeOfEngagement != AIEngagementType.EnemyZOC && !engage.Response1.AIFlag_Exists("InBypass"))
            {
                // Other engagement types use a plain move with road use taken from the mission;
                // the target may be replaced by an intermediate area centre.
                engage.Response1.OrderMove(ExecuteEngageOrder_DestinationHex(engage.Response1, engage.Hex1), null, true, true, group.Mission.ByRoad, true, false, false);
            }

            if (engage.Response1 != null && engage.Response2 != null
                    && (engage.TypeOfEngagement == AIEngagementType.Enemy || engage.TypeOfEngagement == AIEngagementType.EnemySiege)
                    && Util.HexOffsetDistance(engage.Response2.HexCoord, engage.Hex2) + 2.0f < Util.HexOffsetDistance(engage.Response1.HexCoord, engage.Hex1))
            {
                engage.Response2.OrderHalt(false, true, true, false, false, false);
                engage.Info = "(WAIT) " + engage.Info;
            }
            else if (engage.Response2 != null && engage.TypeOfEngagement != AIEngagementType.EnemyZOC && !engage.Response2.AIFlag_Exists("InBypass"))
            {
                // Response2 has no EnemyZOC branch, so in such engagements it receives no order
                // here.
                engage.Response2.OrderMove(ExecuteEngageOrder_DestinationHex(engage.Response2, engage.Hex2), null, true, true, group.Mission.ByRoad, true, false, false);
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private HexCoordinates ExecuteEngageOrder_DestinationHex(Stack stack, HexCoordinates hex)
    {
        // The real target is used when it lies in the stack's area or a linked neighbouring area,
        // when the stack has no group, or when the group's next move area is the target's area;
        // otherwise the stack heads for the centre of the group's next area, advancing one area at
        // a time.
        AIArea destinationArea = AIData.GetAreaForHex(hex);
        if (stack.CurrentArea == destinationArea)
        {
            return hex;
        }

        if (stack.CurrentArea.Links.Where(x => x.AdjacentArea == destinationArea).Any())
        {
            return hex;
        }

        if (stack.Grp == null)
        {
            return hex;
        }

        // GetNextMoveArea can also write the group's stored mission path.
        AIArea nextArea = AITacManager.GetNextMoveArea(stack.Grp);
        if (nextArea == destinationArea)
        {
            return hex;
        }

        return nextArea.CentralHex;
    }
    #endregion

    #region General
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static StackList GetStacksWithinDistance(HexCoordinates fromHex, bool isAxis, int minDistance, int maxDistance, bool visibleOnly)
    {
        // Both bounds are inclusive on Util.HexOffsetDistance, e.g. min 2 and max 4 keep stacks at
        // 2, 3 and 4; with visibleOnly only stacks flagged VisibleToEnemy are kept.
        StackList stacklist = new StackList();
        foreach (Stack stack in ScenarioData.Stacks)
        {
            if (stack.IsAxis == isAxis)
            {
                if (!visibleOnly || stack.VisibleToEnemy)
                {
                    float distance = Util.HexOffsetDistance(fromHex, stack.HexCoord);
                    if (minDistance <= distance && distance <= maxDistance)
                    {
                        stacklist.Add(stack);
                    }
                }
            }
        }

        return stacklist;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static void HaltGroup(Group group)
    {
        // Halts every stack of the group with the same halt arguments used for engagement waits.
        for (int s = group.Stacks.Count - 1; s >= 0; s--)
        {
            group.Stacks[s].OrderHalt(false, true, true, false, false, false);
        }
    }

    #endregion

    #region Move
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void MoveGroup(Group group)
    {
        // The destination starts as the centre of the next area; inside a target area the
        // mission's AreaBounds centre is used instead when present.
        AIArea nextArea = AITacManager.GetNextMoveArea(group);
        HexCoordinates destinationHex = nextArea.CentralHex;
        if (group.Mission.TargetAreas.Contains(nextArea) && group.Mission.AreaBounds != null)
        {
            destinationHex = group.Mission.AreaBounds.CentralHex;
        }

        // Engineering missions take their target hex from the first element of MissionAttributes;
        // PopElement works on a local copy of the string, so the mission's attribute text keeps
        // its value.
        if (group.Mission.TypeOfMission == AIMissionType.ClearMinefield || group.Mission.TypeOfMission == AIMissionType.BuildBridge || group.Mission.TypeOfMission == AIMissionType.RemoveBridge)
        {
            string missionAttribute = group.Mission.MissionAttributes;
            destinationHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref missionAttribute));
        }

        // A false result means the group is held as a static group or was just given traffic-jam
        // orders, so the normal move is skipped.
        if (!CheckTrafficJam(group, destinationHex))
        {
            return;
        }

        AIFormation formation = AIFormation.GetFormation(group);
        // Skipped when the group's formation, holding all its stacks, already has a position
        // within 1 hex of the destination and the group has not yet entered the next area, i.e.
        // the formation is already under way.
        if (formation != null && formation.FormationPositions.Count > 0 && formation.FormationPositions.Where(x => Util.HexOffsetDistance(x.Hex, destinationHex) <= 1).Any() && !AIOpsManager.InCurrentArea(group, nextArea.Id) && formation.ContainsStackListAll(group.Stacks))
        {
            return;
        }

        Stack closestStack;
        float distance;
        // The stack closest to the destination is the starting point for the river and path
        // checks.
        AIData.GetClosest_Stack2Hex(destinationHex, group.Stacks, null, null, true, out closestStack, out distance);

        if (closestStack == null)
        {
            return;
        }

        StackList cleanStackList = new StackList(group.Stacks.Where(x => !x.InRout).ToList());
        // Across a river no formation is built: if fewer than half the non-routing stacks (rounded
        // up) already have paths ending in the next area, all are sent straight to the
        // destination; e.g. 5 stacks need 3, so with 2 already bound all 5 are ordered again.
        if (Util.PathIntersectsRiver(closestStack.HexCoord, destinationHex))
        {
            int nextAreaCounter = 0;
            foreach (Stack stack in cleanStackList)
            {
                if (stack.MovePathHex != null && stack.MovePathHex.Count > 0 && AIData.GetAreaForHex(stack.MovePathHex[stack.MovePathHex.Count - 1]) == nextArea)
                {
                    nextAreaCounter++;
                }
            }

            if (nextAreaCounter < Mathf.CeilToInt(cleanStackList.Count / 2f))
            {
                foreach (Stack stack in cleanStackList)
                {
                    stack.OrderMove(destinationHex, null, true, true, false, true, false, false);
                }
            }

            return;
        }

        // A road path and a cross-country path from the closest stack must both have at least two
        // points, or nothing is ordered on this call.
        List<Vector3> roadPath = Util.FinderPathToPositionList(GameGlobal.GetPathFinderRoad(group.IsAxis).FindPath(closestStack.HexCoord, destinationHex), GameGlobal.LandMap);
        if (roadPath.Count < 2)
        {
            return;
        }

        List<Vector3> clearPath = Util.FinderPathToPositionList(GameGlobal.GetPathFinderClear(group.IsAxis).FindPath(closestStack.HexCoord, destinationHex), GameGlobal.LandMap);
        if (clearPath.Count < 2)
        {
            return;
        }

        // Formation type precedence: mission flags, then the group's PreferMove setting, then the
        // side's script attributes, then a road heuristic; Line is the default.
        AIFormationType formationType = AIFormationType.Line;
        if (group.Mission.ByRoad)
        {
            formationType = AIFormationType.Road;
        }
        else if (group.Mission.ByLand)
        {
            formationType = AIFormationType.Line;
        }
        else if (group.Mission.NoFormation)
        {
            formationType = AIFormationType.NoFormation;
        }
        else if (group.AIGroup != null && group.AIGroup.PreferMove == "ByRoad")
        {
            formationType = AIFormationType.Road;
        }
        else if (group.AIGroup != null && group.AIGroup.PreferMove == "ByLand")
        {
            formationType = AIFormationType.Line;
        }
        else if (group.AIGroup != null && group.AIGroup.PreferMove == "NoFormation")
        {
            formationType = AIFormationType.NoFormation;
        }
        else if (AIStratManager.Script.GetAttributesList(this.IsAxis).Contains("PreferMove ByRoad"))
        {
            formationType = AIFormationType.Road;
        }
        else if (AIStratManager.Script.GetAttributesList(this.IsAxis).Contains("PreferMove ByLand"))
        {
            formationType = AIFormationType.Line;
        }
        else if (AIStratManager.Script.GetAttributesList(this.IsAxis).Contains("PreferMove NoFormation"))
        {
            formationType = AIFormationType.NoFormation;
        }
        else if (roadPath.Count > 6 && roadPath.Count < clearPath.Count * 2)
        {
            // The road heuristic runs only when the road path is longer than 6 points but under
            // twice the clear path, e.g. 10 road points against 6 clear points (10 < 12).
            bool railroadFound = false;
            List<AIArea> checkAreas = new List<AIArea>();
            bool hasEnemyDepot = false;
            for (int i = 0; i < roadPath.Count; i++)
            {
                HexCoordinates hex = Util.Hex(roadPath[i]);
                if (!railroadFound && (i < 4 || i >= roadPath.Count - 3) && MapManager.IsRoadTrackRailroad(hex)) // only check start and end
                {
                    railroadFound = true;
                }

                AIArea checkArea = AIData.GetAreaForHex(hex);

                // Collects at most two areas along the road that are neither the next area nor a
                // current area, and only when the next area borders the group's current areas;
                // reaching two rules out the road choice.
                if (checkAreas.Count < 2 && AIData.IsAreaAdjacent(nextArea, group.CurrentAreas) && checkArea != nextArea && !group.CurrentAreas.Contains(checkArea) && !checkAreas.Contains(checkArea))
                {
                    checkAreas.Add(checkArea);
                }

                // A road through an area whose name contains this text and which holds enemy BC
                // also rules out the road choice.
                if (checkArea.Name.Contains("Tobruk"))
                {
                    if (group.IsAxis && checkArea.AlliedBC > 0 || !group.IsAxis && checkArea.AxisBC > 0)
                    {
                        hasEnemyDepot = true;
                    }
                }
            }

            if (railroadFound && checkAreas.Count < 2 && !hasEnemyDepot)
            {
                formationType = AIFormationType.Road;
            }
        }

        // Multi-stack groups get a default formation once AIFormationCreateAfter has passed; if
        // none exists afterwards, each stack is ordered on its own, retrying off-road when the
        // road order produced no path.
        if (cleanStackList.Count > 1 && formationType != AIFormationType.NoFormation)
        {
            if (group.AIFormationCreateAfter <= GameGlobal.GameTimeElapsed)
            {
                AIFormation.CreateDefaultFormation(group.IsAxis, formationType, cleanStackList, destinationHex);
            }

            if (AIFormation.GetFormation(group) == null)
            {
                for (int o = 0; o < cleanStackList.Count; o++)
                {
                    cleanStackList[o].OrderMove(destinationHex, null, true, true, (formationType == AIFormationType.Road), true, false, false);
                    if (cleanStackList[o].MovePath.Count == 0 && formationType == AIFormationType.Road)
                    {
                        cleanStackList[o].OrderMove(destinationHex, null, true, true, false, true, false, false);
                    }
                }

                return;
            }
        }
        else
        {
            // Single stacks and NoFormation groups get the same per-stack orders, with the third
            // OrderMove argument false instead of true.
            for (int o = 0; o < cleanStackList.Count; o++)
            {
                cleanStackList[o].OrderMove(destinationHex, null, false, true, (formationType == AIFormationType.Road), true, false, false);
                if (cleanStackList[o].MovePath.Count == 0 && formationType == AIFormationType.Road)
                {
                    cleanStackList[o].OrderMove(destinationHex, null, false, true, false, true, false, false);
                }
            }
        }
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    public static AIArea GetNextMoveArea(Group group)
    {
        // Without a mission the first current area is returned, so the group targets where it
        // already is.
        if (group.Mission == null)
        {
            return group.CurrentAreas[0];
        }

        // Engineering missions go straight to their first target area and ignore the stored path.
        if (group.Mission.TypeOfMission == AIMissionType.ClearMinefield || group.Mission.TypeOfMission == AIMissionType.BuildBridge || group.Mission.TypeOfMission == AIMissionType.RemoveBridge)
        {
            return group.Mission.TargetAreas[0];
        }

        // A group already in any target area stays with that area.
        foreach (AIArea targetArea in group.Mission.TargetAreas)
        {
            if (AIOpsManager.InCurrentArea(group, targetArea.Id))
            {
                return targetArea;
            }
        }

        List<int> shortestPath = group.Mission.Path;
        // With no usable stored path, every current area is paired with every target area and the
        // shortest result kept; groups described as direct-path or feint attacks use the graph
        // that avoids narrows.
        if (shortestPath == null || shortestPath.Count < 2)
        {
            foreach (AIArea groupArea in group.CurrentAreas)
            {
                foreach (AIArea candidateTargetArea in group.Mission.TargetAreas)
                {
                    Graph type = AIData.DijkstraStandard;
                    if (group.AIGroup != null && group.AIGroup.Description != null && group.AIGroup.Description.Contains("Path: Direct")
                            || group.AICurrentDescription != null && group.AICurrentDescription.Contains("Feint attack"))
                    {
                        type = AIData.DijkstraAvoidNarrows;
                    }

                    List<int> checkPath = AIOpsManager.CalculateMissionPath(group, groupArea.Id, candidateTargetArea.Id, type);

                    // The first computed path is taken while none is usable yet, even if null;
                    // later ones replace it only when non-null and shorter.
                    if (shortestPath == null || shortestPath.Count < 2 || (checkPath != null && checkPath.Count < shortestPath.Count))
                    {
                        shortestPath = checkPath;
                    }
                }
            }
        }
        else
        {
            // With a stored path, scanning from the end finds the furthest path area the group
            // occupies and hands that index to AIOpsManager.ShortenPath; e.g. path [4,7,9,12] with
            // the group in 7 and 9 picks index 2, not 1. Index 0 is never matched.
            for (int i = shortestPath.Count - 1; i >= 1; i--)
            {
                bool found = false;
                foreach (AIArea groupArea in group.CurrentAreas)
                {
                    if (groupArea.Id == shortestPath[i])
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    shortestPath = AIOpsManager.ShortenPath(shortestPath, i);
                    break;
                }
            }
        }

        // The path is written back to the mission for reuse by later calls, and element 1 is the
        // next area; with no usable path the first target area is returned.
        if (shortestPath != null && shortestPath.Count >= 2)
        {
            group.Mission.Path = shortestPath;
            return AIData.GetArea(shortestPath[1]);
        }
        else
        {
            return group.Mission.TargetAreas[0];
        }
    }

    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private bool CheckTrafficJam(Group group, HexCoordinates destinationHex)
    {
        // one time check
        if (GameGlobal.GameTimeElapsed < group.AITrafficJamCheck && !ScenarioData.WeGoTurnActive)
        {
            // Between checks the cached state decides: only NoAvoiding lets MoveGroup proceed, so
            // Static and Moving groups skip normal moves until the timer expires. During an active
            // simultaneous turn the cache is bypassed.
            return group.AITrafficJamAvoiding == AITrafficJamAvoidingType.NoAvoiding;
        }

        group.AITrafficJamAvoiding = AITrafficJamAvoidingType.NoAvoiding;
        // The next check comes Random.Range(30, 60) * 60 later, i.e. 1800 to 3540 added to
        // GameTimeElapsed.
        group.AITrafficJamCheck = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(30, 60) * 60;

        // Other same-side groups currently ordered to Move, compared with this group stack by
        // stack.
        List<Group> movingGroupsList = ScenarioData.Groups.Where(x => x.IsAxis == group.IsAxis && x != group && x.AIGroupOrder == AIGroupOrderType.Move).ToList();

        List<Group> movingGroupsAdjacent = new List<Group>();
        foreach (Stack currStack in group.Stacks)
        {
            foreach (Group currGroup in movingGroupsList)
            {
                foreach (Stack currOtherStack in currGroup.Stacks)
                {
                    // A group is collected when one of its non-routing stacks is adjacent to a
                    // non-routing stack of this group and this group's AIPriority is the lower
                    // value; each group is added once.
                    if (!currStack.InRout && !currOtherStack.InRout && Util.IsHexAdjacent(currStack.HexCoord, currOtherStack.HexCoord, true) && group.AIPriority < currGroup.AIPriority && group.AITrafficJamAvoiding != AITrafficJamAvoidingType.Static)
                    {
                        if (movingGroupsAdjacent.Contains(currGroup))
                        {
                            break;
                        }

                        movingGroupsAdjacent.Add(currGroup);
                        break;
                    }
                }
            }
        }

        // If any were found, those groups are stopped and this one moves, and MoveGroup returns
        // without its usual orders.
        if (movingGroupsAdjacent.Count > 0)
        {
            AvoidTrafficJam(group, movingGroupsAdjacent, destinationHex);

            return false;
        }

        return true;
    }
    // ----------------------------------------------------------------------------------------------------------------------------------------------------------------------
    private void AvoidTrafficJam(Group movingGroup, List<Group> staticGroupList, HexCoordinates destinationHex)
    {
        // Each blocking group halts in place; stacks of several units split, and the second part
        // moves into the first empty neighbouring hex to open space.
        foreach (Group staticGroup in staticGroupList)
        {
            for (int s = 0; s < staticGroup.Stacks.Count; s++)
            {
                Stack staticStack = staticGroup.Stacks[s];
                staticStack.OrderHalt(false, true, true, true, true, false);

                if (staticStack.Units.Count > 1)
                {
                    StackList splitList = staticStack.SplitStack();
                    for (int v = 1; v <= 6; v++)
                    {
                        HexCoordinates vHexCoord = Util.GetAdjacentHex(staticStack.HexCoord, v);
                        if (GameGlobal.IsHexEmpty(vHexCoord))
                        {
                            splitList[1].OrderMove(vHexCoord, null, true, true, false, true, true, false);
                            break;
                        }
                    }
                }
            }

            // Blocking groups are marked Static and share the moving group's next check time, so
            // CheckTrafficJam keeps MoveGroup from ordering them until that moment and all are
            // evaluated again together.
            staticGroup.AITrafficJamAvoiding = AITrafficJamAvoidingType.Static;
            staticGroup.AITrafficJamCheck = movingGroup.AITrafficJamCheck;
        }

        for (int m = 0; m < movingGroup.Stacks.Count; m++)
        {
            // The moving group splits every stack and sends each non-routing part on its own along
            // a freshly planned path capped at seven points.
            foreach (Stack stack in movingGroup.Stacks[m].SplitStack().Where(x => !x.InRout).ToList())
            {
                List<Vector3> movePath = MovementManager.GetMovePath(stack, destinationHex, false, false);
                if (movePath.Count > 7)
                {
                    movePath = movePath.GetRange(0, 7); // force check again after seven hex, the path might be smarter now
                }

                stack.OrderMove(destinationHex, movePath, true, true, false, true, false, false);
            }
        }

        movingGroup.AITrafficJamAvoiding = AITrafficJamAvoidingType.Moving; // try to move / to avoid moving block, update has to wait until moving is done
    }

    #endregion
}
