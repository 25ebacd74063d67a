/*
 * Builds the attacking side's plan: merges split groups into one area, chooses minefields to clear
 * along spearhead routes, creates air and artillery strike triggers, and turns the attacker's
 * unassigned groups into spearhead, reserve and frontline agents. The steps share state held in
 * Script (agent lists, initial actions, strike triggers), ScenarioData and AIData.
 * CreateOffensiveAgents sets the order: frontline agents on key areas at game start, then
 * spearheads when a new script is made, then reserves, then frontline agents for what is left. The
 * group list and free-area list are passed by ref, so every step removes the groups and areas it
 * claims before the next step runs.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public static partial class AIStratManager
{
    /// <summary>
    /// Handles groups spread over several areas that cannot reposition and are not inside Tobruk.
    /// For each one it picks the area holding the most units, then pulls in stacks from other areas
    /// that touch a stack already gathered there. Stacks on an area's central hex, an objective, a
    /// supply source or an airfield are never moved. Moved stacks have their hex retiled to the
    /// target area.
    /// </summary>
    private static void InitAreas_GroupInOneArea()
    {
        var groupList = Util.Shuffle(ScenarioData.Groups.Where(x => x.CurrentAreas.Count > 1 && !GroupCanReposition(x) && !IsInsideTobruk(x)).ToList());

        var groupInOneArea = false;
        foreach (var group in groupList)
        {
            var currentUnitsPerArea = GetCurrentUnitsPerArea(group.Stacks);
            // Ties go to whichever area the dictionary enumerates first, because OrderByDescending
            // is stable.
            var targetArea = currentUnitsPerArea.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault();

            var stacksInTargetArea = group.Stacks.Where(x => x.CurrentArea == targetArea).ToList();
            var stacksInOtherArea = group.Stacks.Except(stacksInTargetArea).ToList();
            var i = 0;
            // Once a stack joins, a stack that touched nothing before may now touch it, so the
            // scan restarts from the front. It ends only after a full pass adds nothing.
            while (i < stacksInOtherArea.Count)
            {
                var stack = stacksInOtherArea[i];
                if (!stack.HexCoord.Equals(stack.CurrentArea.CentralHex)
                    && !MapManager.IsObjective(stack.HexCoord)
                    && !MapManager.IsSupplySource(stack.HexCoord)
                    && !MapManager.IsAirfield(stack.HexCoord)
                    && Util.AdjacentToStackList(stack, stacksInTargetArea))
                {
                    stacksInTargetArea.Add(stack);
                    stacksInOtherArea.Remove(stack);
                    groupInOneArea = true;

                    // Reset loop since stack added/removed to/from target area
                    i = 0;
                }
                else
                {
                    i++;
                }
            }

            // The list also holds the stacks that were in the target area from the start; the
            // CurrentArea check retiles only the newly joined ones.
            foreach (var stackToMove in stacksInTargetArea)
            {
                if (stackToMove.CurrentArea != targetArea)
                {
                    SetAreaTile(GameGlobal.AreaMap, targetArea, stackToMove.HexCoord);
                    // Each retile is also recorded as a script attribute, so the same area change
                    // can be replayed from the script.
                    Script.SetAttribute(true, "SetAreaTile " + targetArea.Name + " " + Util.HexToString(stackToMove.HexCoord));
                }
            }
        }

        // The area grid, area hexes and AI data are rebuilt once after all groups are done, and
        // only if some stack changed area. InitAreas then runs again on the rebuilt data.
        if (groupInOneArea)
        {
            AIData.InitializeAreaGrid();
            AIData.InitializeAreaHexes();
            AIData.UpdateAIData();
            InitAreas();
        }
    }

    /// <summary>
    /// Returns the smallest offset distance from the hex to any hex of the area. For example, area
    /// hexes at distances 3, 1 and 4 give 1. An area with no hexes gives float.MaxValue.
    /// </summary>
    private static float GetAreaDistance(HexCoordinates hex, AIArea area)
    {
        var distance = 0f;
        var minDistance = float.MaxValue;
        foreach (var areaHex in area.HexesAll)
        {
            distance = Util.HexOffsetDistance(hex, areaHex.Hex);
            if (distance < minDistance)
            {
                minDistance = distance;
            }
        }
        return minDistance;
    }

    private static void GenerateScriptRemoveMinefield()
    {
        var removeMinefieldList = new List<HexCoordinates>();

        // The budget is the number of removals the scenario allows for the offensive side; zero or
        // less skips the search.
        var removeMinefieldCount = ScenarioData.InitialMinefieldRemovals(ScenarioData.AxisOffensive);
        var loopDelay = true;
        // Works in rounds. In each round every spearhead agent claims at most one minefield, so
        // removals are spread across agents. For example, a budget of 3 with two agents gives A
        // and B one each in round one, and A the last one in round two. Rounds stop when the
        // budget runs out or a round claims nothing.
        while (loopDelay && removeMinefieldCount > 0)
        {
            loopDelay = false;
            foreach (var agent in Script.AgentsOffensiveSpearhead)
            {
                // Each spearhead agent must already hold a group whose AIGroup carries a spearhead
                // path of area ids.
                var spearheadPath = agent.Groups[0].AIGroup.SpearheadPath;
                // Checks consecutive pairs of path areas, so a path of N areas has N-1 legs. A
                // path with fewer than two areas is skipped.
                for (var j = 0; j < spearheadPath.Count - 1; j++)
                {
                    var areaFrom = AIData.GetArea(spearheadPath[j]);
                    var areaTo = AIData.GetArea(spearheadPath[j + 1]);
                    // A null result means the straight line between the two central hexes crosses
                    // no minefield.
                    var minefieldHex = Util.PathMinefieldIntersection(areaFrom.CentralHex, areaTo.CentralHex);
                    if (minefieldHex != null)
                    {
                        var distanceList = new Dictionary<HexCoordinates, float>();
                        // Only minefields lying in the leg's start or end area are candidates,
                        // ranked by distance to the crossing point.
                        foreach (var minefield in ScenarioData.Minefields)
                        {
                            var minefieldArea = AIData.GetAreaForHex(minefield.Hex);
                            if (minefieldArea == areaFrom || minefieldArea == areaTo)
                            {
                                var distance = Util.HexOffsetDistance(minefield.Hex, minefieldHex.Value);
                                distanceList.Add(minefield.Hex, distance);
                            }
                        }
                        var removeMinefieldCandidates = distanceList.Where(x => !removeMinefieldList.Contains(x.Key)).ToList();
                        if (removeMinefieldCandidates.Count == 0)
                        {
                            // If every candidate on this leg was already chosen, the search moves
                            // on to the agent's next leg.
                            continue;
                        }
                        var removeMinefieldHex = removeMinefieldCandidates.OrderBy(x => x.Value).Select(x => x.Key).First();
                        removeMinefieldList.Add(removeMinefieldHex);
                        removeMinefieldCount--;
                        // The break stops this agent after one pick. Setting the flag makes
                        // another round run.
                        loopDelay = true;
                        break;
                    }
                }

                if (removeMinefieldCount <= 0)
                {
                    break;
                }
            }
        }

        // Each chosen hex becomes a "RemoveMinefield col,row" initial action for the attacking
        // side.
        foreach (var removeHex in removeMinefieldList)
        {
            var initialActions = ScenarioData.AxisOffensive ? Script.InitialActionsAX : Script.InitialActionsAL;
            initialActions.Add(string.Format("RemoveMinefield {0},{1}", removeHex.Col, removeHex.Row));
        }
    }

    /// <summary>
    /// Both sides get a general adjacent-to-friendly trigger with no hex, then one hex-bound
    /// trigger for each passable hex on or next to an objective, supply source, airfield,
    /// minefield, fort, small fort or bridge crossing. The defender also gets area triggers for
    /// Tobruk and Bardia when those are objectives.
    /// </summary>
    private static void GenerateScriptAir()
    {
        Script.AirAX.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, false, GameGlobal.NullHex, null));
        Script.AirAL.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, false, GameGlobal.NullHex, null));
        
        var hexList = new List<HexCoordinates>();
        foreach (var objective in ScenarioData.Objectives)
        {
            AddBombingHexes(objective.Hex, hexList, true);
        }
        foreach (var supplySource in ScenarioData.SupplySources)
        {
            AddBombingHexes(supplySource.Hex, hexList, true);
        }
        foreach (var airfield in ScenarioData.Airfields)
        {
            AddBombingHexes(airfield.Hex, hexList, true);
        }
        foreach (var minefield in ScenarioData.Minefields)
        {
            AddBombingHexes(minefield.Hex, hexList, true);
        }
        // Scans every map hex, because forts and bridge crossings are looked up on the map, not
        // read from a scenario list.
        for (var col = 0; col < MapManager.MapCols; col++)
        {
            for (var row = 0; row < MapManager.MapRows; row++)
            {
                if (MapManager.IsFort(HexCoordinates.FromOffsetCoordinates(col, row))
                    || MapManager.IsSmallFort(HexCoordinates.FromOffsetCoordinates(col, row))
                    || MapManager.IsBridgeCrossing(HexCoordinates.FromOffsetCoordinates(col, row), false))
                {
                    AddBombingHexes(HexCoordinates.FromOffsetCoordinates(col, row), hexList, true);
                }
            }
        }

        foreach (var hex in hexList)
        {
            Script.AirAX.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, true, hex, null));
            Script.AirAL.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, true, hex, null));
        }

        if (TobrukIsObjective())
        {
            foreach (var area in TobrukAreas)
            {
                (ScenarioData.AxisOffensive ? Script.AirAL : Script.AirAX).Add(new AIStrikeTrigger(AIStrikeTriggerType.InArea, false, GameGlobal.NullHex, area));
            }
        }

        if (BardiaArea != null && BardiaIsObjective())
        {
            (ScenarioData.AxisOffensive ? Script.AirAL : Script.AirAX).Add(new AIStrikeTrigger(AIStrikeTriggerType.InArea, false, GameGlobal.NullHex, BardiaArea));
        }
    }

    /// <summary>
    /// Adds the hex and, if asked, its six neighbours. A hex is added only if IsPassable holds for
    /// both flag values and the hex is not already in the list, so the list never holds duplicates.
    /// </summary>
    public static void AddBombingHexes(HexCoordinates hex, List<HexCoordinates> hexList, bool includeAdjacent)
    {
        if (!hexList.Contains(hex) && Util.IsPassable(true, hex) && Util.IsPassable(false, hex))
        {
            hexList.Add(hex);
        }
        if (includeAdjacent)
        {
            // Neighbour directions are numbered 1 to 6.
            for (var j = 1; j <= 6; j++)
            {
                var adjacentHex = Util.GetAdjacentHex(hex, j);
                if (!hexList.Contains(adjacentHex) && Util.IsPassable(true, adjacentHex) && Util.IsPassable(false, adjacentHex))
                {
                    hexList.Add(adjacentHex);
                }
            }
        }
    }

    private static void GenerateScriptArtillery()
    {
        // Artillery gets only the general adjacency trigger for each side, with no hex- or
        // area-specific targets.
        Script.ArtilleryAX.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, false, GameGlobal.NullHex, null));
        Script.ArtilleryAL.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, false, GameGlobal.NullHex, null));
    }

    private static void CreateOffensiveAgents(bool newScript, bool consolidatedSpearhead)
    {
        var attackerCanReposition = AttackerCanReposition();
        // The list holds only the attacker's groups that have no AIGroup yet, strongest first.
        // Later steps that take groupList[0] rely on this order.
        var groupList = ScenarioData.Groups.Where(x => x.IsAxis == ScenarioData.AxisOffensive && x.AIGroup == null).OrderByDescending(x => GroupStrength(x, true)).ToList();
        var attackerAreas = GetAttackerAreas();
        // When the scenario defines starting areas, only attacker areas among them count as free.
        // Otherwise every attacker area is free.
        var freeAreas = StartingAreas.Count > 0 ? attackerAreas.Where(x => StartingAreas.Contains(x)).ToList() : attackerAreas.ToList();

        // Friendly key areas, sorted by name in descending order. At game start they get frontline
        // agents before any spearhead is formed.
        var keyAreasToStopAT = attackerAreas.Where(x => IsKeyArea(x) && IsFriendly(ScenarioData.AxisOffensive, x)).OrderByDescending(x => x.Name).ToList();
        if (ScenarioData.IsGameStart())
        {
            CreateOffensiveAgents_Frontline(attackerCanReposition, keyAreasToStopAT, ref groupList, ref freeAreas, true);
        }

        if (newScript)
        {
            CreateOffensiveAgents_Spearhead(consolidatedSpearhead, attackerCanReposition, attackerAreas, ref groupList, ref freeAreas);
        }

        // Frontline areas farthest from the objectives come first, and the random Guid breaks
        // ties. At game start only free areas count. If that leaves none, the list falls back to
        // all frontline areas.
        var frontlineAreaList = GetFrontlineAreas().Where(x => !ScenarioData.IsGameStart() || freeAreas.Contains(x)).OrderByDescending(x => x.ObjectiveDistanceTotal).ThenBy(x => Guid.NewGuid()).ToList();
        if (frontlineAreaList.Count == 0)
        {
            frontlineAreaList = GetFrontlineAreas().OrderByDescending(x => x.ObjectiveDistanceTotal).ThenBy(x => Guid.NewGuid()).ToList();
        }
        CreateOffensiveAgents_Reserve(attackerCanReposition, frontlineAreaList, ref groupList, ref freeAreas);
        CreateOffensiveAgents_Frontline(attackerCanReposition, frontlineAreaList, ref groupList, ref freeAreas, false);

        AgentsCleanup();
    }

    /// <summary>
    /// Forms spearhead agents, fills them with mobile groups, then picks each agent's starting area
    /// and route.
    /// </summary>
    private static void CreateOffensiveAgents_Spearhead(bool consolidatedSpearhead, bool attackerCanReposition, List<AIArea> attackerAreas, ref List<Group> groupList, ref List<AIArea> freeAreas)
    {
        // The indirect mode is chosen at random and only when the scenario has minefields. It is
        // set before the early return, so it changes even when no spearhead is formed.
        OffensiveIndirect = ScenarioData.Minefields.Count > 0 && Util.RandomBool();

        // Foot and locked groups never join a spearhead; with no other groups left, nothing is
        // created.
        var footGroupList = groupList.Where(x => IsFoot(x) || x.IsLocked).ToList();
        var mobileGroupList = groupList.Except(footGroupList).ToList();
        if (mobileGroupList.Count == 0)
        {
            return;
        }

        /* Create Spearhead Agents */
        if (!consolidatedSpearhead)
        {
            // Set area locs of up to 2 random objectives
            var numAgents = 2;
            // At most two shuffled enemy objectives are examined. The counter drops even when an
            // objective already has an agent, so fewer than two new agents can result.
            foreach (var objective in Util.Shuffle(ScenarioData.Objectives.Where(x => x.IsAxis != ScenarioData.AxisOffensive).ToList()))
            {
                if (!Script.AgentsOffensiveSpearhead.Where(x => x.TargetObjectives.Contains(objective)).Any())
                {
                    Script.AgentsOffensiveSpearhead.Add(new AIAgent(GetAgentName(AIAgentType.OffensiveSpearhead, objective.ObjectiveName), null, ScenarioData.AxisOffensive, AIAgentType.OffensiveSpearhead, new List<Objective>() { objective }, new List<AIArea>() { AIData.GetAreaForHex(objective.Hex) }));
                }

                numAgents--;
                if (numAgents <= 0)
                {
                    break;
                }
            }
        }
        else
        {
            // Get primary objectives
            var primaryObjective = ScenarioData.Objectives.Where(x => x.IsConsolidated).FirstOrDefault();
            Objective objectiveCheck = null;
            if (primaryObjective != null)
            {
                objectiveCheck = primaryObjective;
            }
            else
            {
                // With no consolidated objective, each enemy objective is scored by the summed
                // standard-graph distance from every mobile group's first area, and the lowest
                // total wins.
                var objDistances = new Dictionary<Objective, int>();
                foreach (var objective in Util.Shuffle(ScenarioData.Objectives.Where(x => x.IsAxis != ScenarioData.AxisOffensive).ToList()))
                {
                    foreach (var group in mobileGroupList)
                    {
                        var distance = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraStandard, group.CurrentAreas[0].Id, AIData.GetAreaForHex(objective.Hex).Id);
                        if (objDistances.ContainsKey(objective))
                        {
                            objDistances[objective] += distance;
                        }
                        else
                        {
                            objDistances.Add(objective, distance);
                        }
                    }
                }
                objectiveCheck = objDistances.OrderBy(x => x.Value).Select(x => x.Key).FirstOrDefault();
            }

            // Assign the 1st agent to the nearest random objective (to be consolidated)
            Script.AgentsOffensiveSpearhead.Add(new AIAgent(GetAgentName(AIAgentType.OffensiveSpearhead, objectiveCheck.ObjectiveName), null, ScenarioData.AxisOffensive, AIAgentType.OffensiveSpearhead, new List<Objective>() { objectiveCheck }, new List<AIArea>() { AIData.GetAreaForHex(objectiveCheck.Hex) }));
        }

        /* Add groups to spearhead agents */
        var maxPerSpearheadAgent = consolidatedSpearhead ? 6 : 2;
        // Capacity is two groups per agent, or six when consolidated, capped by the number of
        // mobile groups.
        var maxSpearheadGroups = Mathf.Min(Script.AgentsOffensiveSpearhead.Count * maxPerSpearheadAgent, mobileGroupList.Count);

        // Allow 3 groups per spearhead agent if the extra groups would not be fewer than the spearhead groups.
        var maxExtraSpearheadGroups = mobileGroupList.Count - maxSpearheadGroups;
        // A third slot is allowed when the groups left over would be at least as many as those
        // placed. For example, two agents and 8 mobile groups give 4 placed and 4 left over, so
        // capacity becomes min(6, 8) = 6. With 7 groups, 4 is more than 3, so the limit stays at 2
        // per agent.
        if (!consolidatedSpearhead && maxSpearheadGroups <= maxExtraSpearheadGroups)
        {
            maxPerSpearheadAgent = 3;
            maxSpearheadGroups = Mathf.Min(Script.AgentsOffensiveSpearhead.Count * maxPerSpearheadAgent, mobileGroupList.Count);
            maxExtraSpearheadGroups = mobileGroupList.Count - maxSpearheadGroups;
        }

        // Assign groups to spearhead agents (loops through agents before adding more)
        var spearheadGroupsCount = 0;
        // Pass j gives one group to each agent holding fewer than j groups, so agents are filled
        // evenly instead of one at a time.
        for (var j = 1; j <= maxPerSpearheadAgent; j++)
        {
            foreach (var agent in Script.AgentsOffensiveSpearhead)
            {
                if (mobileGroupList.Count == 0)
                {
                    break;
                }
                if (spearheadGroupsCount >= maxSpearheadGroups)
                {
                    break;
                }

                if (agent.Groups.Count < j)
                {
                    Group closestGroup;
                    // Repositioning armies take the strongest remaining group, since the list is
                    // still strongest-first. Otherwise the group nearest the agent's target area
                    // on the standard graph is taken.
                    if (attackerCanReposition)
                    {
                        closestGroup = mobileGroupList[0];
                    }
                    else
                    {
                        AIData.GetClosest_Group2Area(agent.TargetAreas[0], mobileGroupList, AIData.DijkstraStandard, out closestGroup, out var closestDistance);
                    }
                    agent.Groups.Add(closestGroup);
                    mobileGroupList.Remove(closestGroup);
                    // Removing the group from groupList as well keeps the reserve and frontline
                    // steps from reusing it.
                    groupList.Remove(closestGroup);
                    spearheadGroupsCount++;
                }
            }

            if (mobileGroupList.Count == 0 || spearheadGroupsCount >= maxSpearheadGroups)
            {
                break;
            }
        }

        foreach (var agent in Script.AgentsOffensiveSpearhead)
        {
            // TempDistance is the avoid-narrows distance from the side's entry supply area to the
            // target. It is used only to order the route building below.
            agent.TempDistance = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraAvoidNarrows, agent.IsAxis ? AIData.EntrySupplyAreaAX.Id : AIData.EntrySupplyAreaAL.Id, agent.TargetAreas[0].Id);
        }

        /* Create Spearhead Paths */
        var spearheadFreeAreas = freeAreas.ToList();
        var lockedIds = new List<int>();
        // Direct mode routes the nearest targets first; indirect mode routes the farthest first.
        // Order matters because every route locks its areas against later routes. In indirect
        // mode, only the first agent uses the standard graph instead of the avoid-narrows graph.
        var spearheadList = !OffensiveIndirect ? Script.AgentsOffensiveSpearhead.OrderBy(x => x.TempDistance).ThenBy(x => Guid.NewGuid()).ToList() : Script.AgentsOffensiveSpearhead.OrderByDescending(x => x.TempDistance).ThenBy(x => Guid.NewGuid()).ToList();
        for (var j = 0; j < spearheadList.Count; j++)
        {
            var agent = spearheadList[j];
            var targetOffensive = agent.TargetAreas[0];
            var distanceGraph = OffensiveIndirect && j == 0 ? AIData.DijkstraStandard : AIData.DijkstraAvoidNarrows;

            // Change targetOffensive to entry if its in Tobruk & attackerAreas doesn't contain area requiring travel through Tobruk By-Pass
            if (TobrukAreas.Contains(targetOffensive) && !attackerAreas.Contains(GetSelectedEntrance().EntryArea))
            {
                targetOffensive = GetSelectedEntrance().EntryArea;
            }

            // Get closest free starting area to the target area that's in the same starting path as the group that's in the target area.
            if (attackerCanReposition)
            {
                // The start area is chosen through fallbacks: the Tobruk entrance when the
                // attacker holds it, then the closest area among the narrowed spearhead
                // candidates, then any free area, then any attacker area.
                AIArea targetSpearhead = null;
                if (TobrukAreas.Contains(targetOffensive) && attackerAreas.Contains(GetSelectedEntrance().EntryArea))
                {
                    targetSpearhead = GetSelectedEntrance().EntryArea;
                }
                if (targetSpearhead == null)
                {
                    AIData.GetClosest_Area2Area(targetOffensive, spearheadFreeAreas, distanceGraph, out targetSpearhead, out var closestDistance);
                }
                if (targetSpearhead == null)
                {
                    AIData.GetClosest_Area2Area(targetOffensive, freeAreas, distanceGraph, out targetSpearhead, out var closestDistance);
                }
                if (targetSpearhead == null)
                {
                    AIData.GetClosest_Area2Area(targetOffensive, attackerAreas, distanceGraph, out targetSpearhead, out var closestDistance);
                }

                agent.TempSpearheadPath = AIOpsManager.CalculateMissionPath(null, targetSpearhead.Id, targetOffensive.Id, distanceGraph, lockedIds);
                // The path and start area are both passed by ref, so the start area used below is
                // the one left after shortening.
                ShortenSpearheadPath(ref agent.TempSpearheadPath, ref targetSpearhead, attackerAreas);
                if (CrossesFortifiedArea(agent.TempSpearheadPath))
                {
                    // Runs backwards because the swap removes the group at k and appends its
                    // replacement. Lower indexes stay valid, and the non-tank replacement at the
                    // end is never rechecked.
                    for (var k = agent.Groups.Count - 1; k >= 0; k--)
                    {
                        var group = agent.Groups[k];
                        if (IsTankGroup(group))
                        {
                            SwitchSpearheadGroup(agent, group, ref mobileGroupList, ref groupList);
                        }
                    }
                }

                agent.SetStartingArea(targetSpearhead);
                freeAreas.Remove(targetSpearhead);
                // The claimed start area is removed from freeAreas. The candidates for the next
                // agent are recomputed from the current ones and this start.
                spearheadFreeAreas = GetAdjacentAreas(spearheadFreeAreas, targetSpearhead);
            }
            // Randomize targetSpearhead from areas already occupied by groups
            else
            {
                // Without repositioning, the route starts from a random area that the agent's
                // groups already occupy. Shortening stays within those areas.
                var groupAreas = new List<AIArea>();
                foreach (var group in agent.Groups)
                {
                    foreach (var area in group.CurrentAreas)
                    {
                        if (!groupAreas.Contains(area))
                        {
                            groupAreas.Add(area);
                        }
                    }
                }
                // Random.Range with integer bounds excludes the upper bound, so every index is
                // valid; an agent holding no group picks from the attacker areas instead.
                if (groupAreas.Count == 0)
                {
                    groupAreas = attackerAreas.ToList();
                }
                var targetSpearhead = groupAreas[Random.Range(0, groupAreas.Count)];
                agent.TempSpearheadPath = AIOpsManager.CalculateMissionPath(null, targetSpearhead.Id, targetOffensive.Id, distanceGraph, lockedIds);
                ShortenSpearheadPath(ref agent.TempSpearheadPath, ref targetSpearhead, groupAreas);
                agent.SetStartingArea(targetSpearhead);
                freeAreas.Remove(targetSpearhead);
            }

            // Add path area ids to locked ids so future static routes do not intersect spearhead routes
            if (agent.TempSpearheadPath != null)
            {
                lockedIds.AddRange(agent.TempSpearheadPath);
            }
        }
    }

    /// <summary>
    /// True when any area on the path has both a minefield and at least one fort or box hex. A null
    /// path counts as not fortified.
    /// </summary>
    private static bool CrossesFortifiedArea(List<int> path)
    {
        if (path != null)
        {
            foreach (var areaId in path)
            {
                var area = AIData.GetArea(areaId);
                if (area.MinefieldCount > 0)
                {
                    if (area.HexesFort.Count > 0 || area.HexesBox.Count > 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the group's units by type. It is a tank group with more than one tank, or with one
    /// tank when the group has at most four units in total. For example, one tank among three units
    /// is true, and one tank among six units is false.
    /// </summary>
    private static bool IsTankGroup(Group group)
    {
        var unitTypes = new Dictionary<UnitType, int>();
        foreach (var stack in group.Stacks)
        {
            foreach (var unit in stack.Units)
            {
                if (unitTypes.ContainsKey(unit.TypeOfUnit))
                {
                    unitTypes[unit.TypeOfUnit]++;
                }
                else
                {
                    unitTypes.Add(unit.TypeOfUnit, 1);
                }
            }
        }

        // Consider a group of armor units
        if (unitTypes.ContainsKey(UnitType.Tank) && unitTypes[UnitType.Tank] > 1)
        {
            return true;
        }

        // Consider a group with 1 armor unit
        if (unitTypes.ContainsKey(UnitType.Tank) && unitTypes[UnitType.Tank] > 0 && group.GetUnitCount() <= 4)
        {
            return true;
        }
        return false;
    }

    private static void SwitchSpearheadGroup(AIAgent agent, Group group, ref List<Group> mobileGroupList, ref List<Group> groupList)
    {
        // The replacement is the strongest non-tank mobile group by GroupStrength(x, false). If
        // there is none, the agent keeps its tank group.
        var replacementGroup = mobileGroupList.Where(x => !IsTankGroup(x)).OrderByDescending(x => GroupStrength(x, false)).FirstOrDefault();
        if (replacementGroup == null)
        {
            return;
        }
        agent.Groups.Remove(group);
        // The tank group returns to both pools, so a later agent or the reserve step can still use
        // it.
        mobileGroupList.Add(group);
        groupList.Add(group);
        agent.Groups.Add(replacementGroup);
        mobileGroupList.Remove(replacementGroup);
        groupList.Remove(replacementGroup);

        // Both lists are re-sorted strongest-first, and the ref parameters hand the new lists back
        // to the caller. This keeps the order that the [0] picks depend on.
        groupList = groupList.OrderByDescending(x => GroupStrength(x, true)).ToList();
        mobileGroupList = mobileGroupList.OrderByDescending(x => GroupStrength(x, true)).ToList();
    }

    private static void CreateOffensiveAgents_Reserve(bool attackerCanReposition, List<AIArea> frontlineAreaList, ref List<Group> groupList, ref List<AIArea> freeAreas)
    {
        // Create reserve agents
        var agentName = "";
        // Each spearhead agent, in random order, gets a matching reserve agent named by swapping
        // its "Spearhead_" prefix for "Reserve_", unless one with that name already exists.
        foreach (var spearheadAgent in Util.Shuffle(Script.AgentsOffensiveSpearhead))
        {
            agentName = spearheadAgent.Name.Replace("Spearhead_", "Reserve_");
            if (!Script.AgentsOffensiveReserve.Where(x => x.Name == agentName).Any())
            {
                // The reserve starts in the spearhead's starting area, which the spearhead step
                // must have set. It moves to the first linked area that is friendly, free and not
                // on the frontline list, and claims that area.
                var startingArea = spearheadAgent.StartingAreaList[0];
                foreach (var link in startingArea.Links)
                {
                    if (IsFriendly(spearheadAgent.IsAxis, link.AdjacentArea) && freeAreas.Contains(link.AdjacentArea) && !frontlineAreaList.Contains(link.AdjacentArea))
                    {
                        startingArea = link.AdjacentArea;
                        freeAreas.Remove(link.AdjacentArea);
                        break;
                    }
                }

                Script.AgentsOffensiveReserve.Add(new AIAgent(agentName, null, ScenarioData.AxisOffensive, AIAgentType.OffensiveReserve, null, null, spearheadAgent, new List<AIArea>() { startingArea }));
            }
        }

        // Reserves get two groups per spearhead agent, or three when any spearhead holds more than
        // two. For example, two spearheads with one holding three groups allow six reserve groups.
        var numRemainingSpearheadAgents = 2;
        if (Script.AgentsOffensiveSpearhead.Where(x => x.Groups.Count > 2).Any())
        {
            numRemainingSpearheadAgents = 3;
        }
        var reserveSpearheadGroupsFinal = Script.AgentsOffensiveSpearhead.Count * numRemainingSpearheadAgents;

        // Add groups to reserve agents
        var reserveSpearheadGroupsCount = 0;
        var i = 0;
        while (Script.AgentsOffensiveReserve.Count > 0 && groupList.Count > 0 && i < reserveSpearheadGroupsFinal)
        {
            var reservePath = groupList[0];
            // groupList is strongest-first, so a foot or locked group at the head ends all reserve
            // filling, even if mobile groups remain further down.
            if (IsFoot(reservePath) || reservePath.IsLocked)
            {
                break;
            }

            // The index cycles through every reserve agent, including any created earlier, so
            // groups are dealt out round-robin.
            var agent = Script.AgentsOffensiveReserve[reserveSpearheadGroupsCount];
            Group targetGroupClosest;
            if (attackerCanReposition)
            {
                targetGroupClosest = groupList[0];
            }
            else
            {
                // Without repositioning, the reserve takes the unlocked, non-foot group nearest
                // the first area of its spearhead's first group. That spearhead must hold at least
                // one group.
                AIData.GetClosest_Group2Area(agent.TargetAgent.Groups[0].CurrentAreas[0], groupList.Where(x => !IsFoot(x) && !x.IsLocked).ToList(), AIData.DijkstraStandard, out targetGroupClosest, out var closestDistance);
            }
            if (targetGroupClosest == null)
            {
                break;
            }
            agent.Groups.Add(targetGroupClosest);
            groupList.Remove(targetGroupClosest);
            reserveSpearheadGroupsCount++;

            if (reserveSpearheadGroupsCount >= Script.AgentsOffensiveReserve.Count)
            {
                reserveSpearheadGroupsCount = 0;
            }

            // Counts groups placed, capped by the reserve total worked out above.
            i++;
        }
    }
}
