using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using HexMap;
using System.Linq;

// Static Script object that contains all the agent and area information a scenario AI needs
public static partial class AIStratManager
{
    // generic function to fill up offensive frontline agents
    private static void CreateOffensiveAgents_Frontline(bool attackerCanReposition, List<AIArea> areaList, ref List<Group> groupList, ref List<AIArea> freeAreas, bool keyFrontline)
    {
        List<Group> mobileGroups;
        List<AIAgent> agents;
        int agentIndex;

        // step 1: create frontline agents for all areas
        foreach (var area in areaList)
        {
            // An area already listed as a target of an existing frontline agent is skipped.
            // Because every Tobruk area goes into one agent's target list, the first Tobruk area
            // met creates that agent and the other Tobruk areas are skipped.
            if (Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas.Contains(area)).Any())
            {
                continue;
            }

            var targetAreas = new List<AIArea>();
            if (TobrukAreas.Contains(area))
            {
                targetAreas.AddRange(TobrukAreas);
            }
            else
            {
                targetAreas.Add(area);
            }

            Script.AgentsOffensiveFrontline.Add(new AIAgent(
                name: GetAgentName(AIAgentType.OffensiveFrontline, area.Name),
                attributes: null,
                isAxis: ScenarioData.AxisOffensive,
                agentType: AIAgentType.OffensiveFrontline,
                targetObjectives: null,
                targetAreas: targetAreas,
                targetAgent: null,
                startingAreaList: new List<AIArea>(),
                groups: null
            ));
        }

        // step 2: assign mobile groups first
        mobileGroups = groupList.Where(x => x.IsLocked || !GroupCanReposition(x) || !attackerCanReposition)
            .OrderBy(x => GroupStrength(x, false)).ToList();

        while (mobileGroups.Count > 0 && Script.AgentsOffensiveFrontline.Count > 0)
        {
            var group = mobileGroups[0];

            AIArea currentArea;
            int smallestDistance;

            // The group is located by the area that holds the most of its stacks.
            currentArea = GetCurrentUnitsPerArea(group.Stacks).OrderByDescending(x => x.Value).FirstOrDefault().Key;
            smallestDistance = int.MaxValue;

            AIAgent closestAgent = null;
            foreach (var agent in Script.AgentsOffensiveFrontline)
            {
                // Distance is measured only to the agent's first target area. For the Tobruk agent
                // this is the first Tobruk area.
                int distance = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraStandard, currentArea.Id, agent.TargetAreas[0].Id);
                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    closestAgent = agent;
                }
            }

            // try to assign a mobile group as a frontline agent
            closestAgent.Groups.Add(group);
            foreach (var area in closestAgent.TargetAreas)
            {
                if (!closestAgent.StartingAreaList.Contains(area))
                {
                    closestAgent.StartingAreaList.Add(area);
                }
                freeAreas.Remove(area);
            }
            // ToList gives the group its own copy, so later additions to the agent's list do not
            // change the group's list. A group new to the script has no AIGroup yet:
            // GenerateScriptOffensive makes it from the agent's list.
            if (group.AIGroup != null)
            {
                group.AIGroup.StartingAreaList = closestAgent.StartingAreaList.ToList();
            }

            // The group is removed from both lists so that the loop shrinks and ends, and so that
            // step 3 does not assign it again.
            groupList.Remove(group);
            mobileGroups.Remove(group);
        }

        // step 3: create spread out units
        mobileGroups = groupList.OrderBy(x => GroupStrength(x, false)).ToList();
        // Agents with the fewest groups come first, so agents left empty by step 2 get groups
        // first.
        agents = Script.AgentsOffensiveFrontline.OrderBy(x => x.Groups.Count).ToList();
        agentIndex = 0;
        while (agentIndex < agents.Count && mobileGroups.Count > 0)
        {
            var agent = agents[agentIndex];
            agentIndex++;

            // With keyFrontline, only agents that have no group yet get one, and there is a single
            // pass over the agents.
            if (keyFrontline && agent.Groups.Count > 0)
            {
                continue;
            }

            // try to assign a mobile group as a frontline agent
            var group = mobileGroups[0];
            agent.Groups.Add(group);
            foreach (var area in agent.TargetAreas)
            {
                if (!agent.StartingAreaList.Contains(area))
                {
                    agent.StartingAreaList.Add(area);
                }
                freeAreas.Remove(area);
            }
            if (group.AIGroup != null)
            {
                group.AIGroup.StartingAreaList = agent.StartingAreaList.ToList();
            }

            groupList.Remove(group);
            mobileGroups.Remove(group);
            // Without keyFrontline the index wraps around. Groups are dealt round-robin, weakest
            // first, until none are left.
            if (!keyFrontline && agentIndex >= agents.Count)
            {
                agentIndex = 0;
            } 
        }
    }

    private static void ShortenSpearheadPath(ref List<int> spearheadPath, ref AIArea closestArea, List<AIArea> ownAreas)
    {
        if (spearheadPath == null)
        {
            return;
        }
        // The loop stops at index 1, so index 0 is never tested. The last own area on the path
        // becomes the new start, and every entry before it is removed. For example, with path
        // [a,b,c,d] and c owned, the path becomes [c,d] and closestArea becomes c. If no own area
        // is found past index 0, the path and closestArea are left unchanged.
        for (int i = spearheadPath.Count - 1; i >= 1; i--)
        {
            var currArea = AIData.GetArea(spearheadPath[i]);
            if (ownAreas.Contains(currArea))
            {
                spearheadPath.RemoveRange(0, i);
                closestArea = currArea;
                break;
            }
        }
    }

    // get adjacent areas of an area that are present in a provided area list
    private static List<AIArea> GetAdjacentAreas(List<AIArea> areaList, AIArea fromArea)
    {
        var adjAreas = new List<AIArea>();
        foreach(var link in fromArea.Links)
        {
            if(areaList.Contains(link.AdjacentArea) && !adjAreas.Contains(link.AdjacentArea))
            {
                adjAreas.Add(link.AdjacentArea);
            }
        }
        return adjAreas;
    }

    private static bool IsFoot(Group group)
    {
        if (group.Stacks.Where(x => x.Movement == MovementType.Foot).Any())
        {
            return true;
        }
        return false;
    }

    // calculate all areas held by the attacker
    // areas containing attacking units always count
    private static List<AIArea> GetAttackerAreas()
    {
        List<AIArea> attackingAreas = new List<AIArea>();
        if (ScenarioData.IsGameStart() && StartingAreas.Count > 0)
        {
            // at game start, apply no influence requirement, only the connected start area requirement
            attackingAreas = AIData.AreaList.Where(x => (StartingAreas.Contains(x) && IsConnectedArea(x)) || AIData.HasBC(ScenarioData.AxisOffensive, x)).ToList();
        }
        else
        {
            // apply influence requirement
            attackingAreas = AIData.AreaList.Where(x => x.InfluenceAxis == ScenarioData.AxisOffensive || AIData.HasBC(ScenarioData.AxisOffensive, x)).ToList();
        }
        return attackingAreas;
    }

    private static List<AIArea> GetFrontlineAreas()
    {
        List<AIArea> attackerAreas = GetAttackerAreas();
        List<AIArea> frontlineAreas = new List<AIArea>();

        // treat each attacking area as follows:
        // 1) add all areas where there are no valid adjacent areas in the attacker area list or having an opposing influence
        //      ^ these are the frontline exterior areas
        // 2) add all the attacker areas that are enemy influenced
        //      ^ these are the frontline enemy areas
        foreach (var area in attackerAreas)
        {
            if (IsKeyArea(area))
            {
                frontlineAreas.Add(area);
                continue;
            }
            else if(AIData.HasBC(ScenarioData.AxisOffensive, area) && AIData.HasBC(!ScenarioData.AxisOffensive, area))
            {
                frontlineAreas.Add(area);
                continue;
            }

            foreach(var link in area.Links)
            {
                if(!attackerAreas.Contains(link.AdjacentArea))
                {
                    // A neighbour outside the attacker list that has the same influence as this
                    // area does not make this area a frontline area.
                    if (link.AdjacentArea.InfluenceAxis.HasValue && link.AdjacentArea.InfluenceAxis == area.InfluenceAxis) continue;
                    frontlineAreas.Add(area);
                    break;
                }
            }
        }

        frontlineAreas = frontlineAreas.Distinct().ToList();
        // If no frontline area was found, every attacker area counts as frontline, so callers
        // never get an empty list while attacker areas exist.
        if(frontlineAreas.Count == 0)
        {
            frontlineAreas.AddRange(attackerAreas);
        }

        return frontlineAreas;
    }

    private static double PrimarySupplyDistance(bool isAxis, AIArea area)
    {
        return (isAxis) ? area.PrimarySupplyDistanceAX : area.PrimarySupplyDistanceAL;
    }

    /// <summary>
    /// BC of routed stacks is ignored. The total is doubled for German groups and doubled again
    /// with mobileBonus for mobile groups. Foot or locked groups lose 1000. For example, a German
    /// mobile group with stacks of BC 3 and 4 and a routed stack of 5 gives 7, then 14, then 28
    /// with the bonus. If it had a foot stack it would give 28 - 1000 = -972. Ascending sorts
    /// therefore put foot and locked groups first.
    /// </summary>
    private static int GroupStrength(Group group, bool mobileBonus)
    {
        int totalBC = 0;
        foreach(var stack in group.Stacks)
        {
            if (stack.InRout)
            {
                continue;
            }
            totalBC += stack.BC;
        }

        if(group.GetCountry() == UnitCountry.Germany)
        {
            totalBC *= 2;
        }

        if(mobileBonus && group.IsMobile)
        {
            totalBC *= 2;
        }

        if(IsFoot(group) || group.IsLocked)
        {
            totalBC -= 1000;
        }

        return totalBC;
    }

    private static bool IsConnectedArea(AIArea area)
    {
        foreach(var link in area.Links)
        {
            // A road or track link also counts as connected.
            if(link.LinkType == AILinkType.Standard || link.LinkType == AILinkType.RoadTrack || link.LinkType == AILinkType.River)
            {
                return true;
            }
        }
        return false;
    }

    public static void InitOffensivePositions()
    {
        // step 1: position all units in their original hexes
        foreach(var stack in ScenarioData.Stacks.Where(x => x.IsAxis == ScenarioData.AxisOffensive && x.Grp != null && !x.Grp.IsLocked && IsInsideStartingArea(x)).ToList())
        {
            stack.SetPosition(0, 0, true);
        }

        // Union keeps this order: spearhead agents, then reserve agents, then frontline agents. It
        // drops duplicate agents, so earlier agents pick hexes first.
        var agentsInOrder = Script.AgentsOffensiveSpearhead.Union(Script.AgentsOffensiveReserve).Union(Script.AgentsOffensiveFrontline).ToList();
        // All starting hexes begin as free. Each placed stack removes its hex from this list, so
        // later groups cannot take it.
        List<AIRepositionHex> freeHexes = StartingHexes.Select(x => new AIRepositionHex(x, 0, 0f)).ToList();

        foreach(var agent in agentsInOrder)
        {
            foreach(var group in agent.Groups.Where(x => !x.IsLocked).ToList())
            {
                bool positionsFound = false;

                // step 3.5: assign all groups first to a line formation
                positionsFound = InitOffensivePositions_Line(freeHexes, agent, group);

                // step 3.8: assign the rest of the units an unclustered formation
                if (!positionsFound)
                {
                    positionsFound = InitOffensivePositions_Cluster(freeHexes, agent, group);
                }
            }
        }

        // run one final update before exiting this function
        AIData.UpdateAIData();

        // make feint attack decisions
        foreach(var agent in Script.AgentsOffensiveFrontline)
        {
            // for each frontline agent, choose one group to feign an attack on the enemy at the destination and call all other groups to it
            var feignTransitions = agent.Groups[0].AIGroup.Transitions.Where(x => x.Description != null && x.Description.Contains("Feint attack")).ToList();
            if(feignTransitions.Count == 0)
            {
                continue;
            }
            // The target area name is taken from the after-state text with "Attack " removed.
            var enemyArea = AIData.GetAreaByName(feignTransitions[0].AfterState.Replace("Attack ", ""));


            // find out if another agent is already planning on attacking or feigning an attack in the area
            bool feintExists = false;
            foreach (var feintAgent in Script.AgentsOffensiveSpearhead)
            {
                // Any spearhead agent whose first group already has an attack on the same area
                // cancels this agent's feint.
                if(feintAgent.Groups[0].AIGroup.Transitions.Where(x => x.AfterState.Contains("Attack " + enemyArea.Name)).Any())
                {
                    feintExists = true;
                    break;
                }
            }

            if(feintExists)
            {
                DeleteTransitions(agent.Groups, "Feint attack");
            }
            else
            {
                // find the closest group to the objective and configure that group as the one doing the attack. delete the fake attack from all other groups
                Group closestGroup;
                float closestDistance;
                // Only the group closest to the enemy area keeps its feint transition. If no
                // closest group is found, all groups keep it.
                AIData.GetClosest_GroupCentroid2Area(enemyArea, agent.Groups, out closestGroup, out closestDistance);
                if(closestGroup != null)
                {
                    var otherGroups = agent.Groups.Where(x => x != closestGroup).ToList();
                    DeleteTransitions(otherGroups, "Feint attack");
                }
            }
        }
    }

    private static void DeleteTransitions(List<Group> groupList, string description)
    {
        foreach(var group in groupList)
        {
            // Iterating backwards keeps the remaining indices valid while RemoveAt runs.
            for(int i = group.AIGroup.Transitions.Count - 1; i >= 0; i--)
            {
                if(group.AIGroup.Transitions[i].Description != null && 
                    group.AIGroup.Transitions[i].Description.Contains(description))
                {
                    group.AIGroup.Transitions.RemoveAt(i);
                }
            }
        }
    }

    private static bool InitOffensivePositions_Line(List<AIRepositionHex> freeHexes, AIAgent agent, Group group)
    {
        // calc vector of starting position from objective point
        var targetArea = GetTargetArea(agent, group);
        // Angles are measured from the direction pointing from the target towards the agent's
        // first starting area. Among hexes at equal distance, the ordering prefers the smaller
        // signed angle.
        var startDirectionVector = agent.StartingAreaList[0].CentralPosition - targetArea.CentralPosition;
        foreach (var hex in freeHexes)
        {
            hex.Distance = (int)Util.HexOffsetDistance(hex.Hex, targetArea.CentralHex);
            var hexDirectionVector = Util.Position(hex.Hex) - targetArea.CentralPosition;
            hex.CenterAngle = Vector3.SignedAngle(startDirectionVector, hexDirectionVector, Vector3.forward);
        }

        int lineLength = AIFormation.GetLineLength(group.Stacks);

        // try it with a line formation limited to target areas
        bool ret = InitOffensivePositions_Line2(freeHexes, agent, group, lineLength, true);
        if (!ret)
        {
            // try againin a line formation with no hex limitation
            ret = InitOffensivePositions_Line2(freeHexes, agent, group, lineLength, false);
        }

        return ret;
    }

    private static bool InitOffensivePositions_Line2(List<AIRepositionHex> freeHexes, AIAgent agent, Group group, int lineLength, bool limitAreas)
    {
        List<AIFormationPosition> formationPositions = new List<AIFormationPosition>();
        var orderedHexes = freeHexes.OrderBy(x => x.Distance).ThenBy(x => x.CenterAngle).ToList();
        for (int i = 0; i < orderedHexes.Count; i++)
        {
            for (int j = i; j < orderedHexes.Count; j++)
            {
                // two hexes among the desired area, check if they are within the distance of a line
                var hex1 = orderedHexes[i];
                var hex2 = orderedHexes[j];

                // The endpoints of a line of n stacks lie n - 1 hexes apart. For example, a line
                // length of 4 needs endpoints 3 hexes apart.
                if(Util.HexOffsetDistance(hex1.Hex, hex2.Hex) == lineLength - 1)
                {
                    // generate a formation and check if it positions are within other allowable hex list
                    formationPositions.Clear();
                    AIFormation.CalculateFormationLine(group.IsAxis, group.Stacks, hex1.Hex, hex2.Hex, Util.Position(hex1.Hex), Util.Position(hex2.Hex), formationPositions);
                    if (formationPositions.Count <= 0)
                    {
                        continue;
                    }

                    // With limitAreas false a null list is passed, so any free hex is allowed.
                    if (FormationPositionsValid(formationPositions, freeHexes, limitAreas ? agent.StartingAreaList : null))
                    {
                        foreach (var fp in formationPositions)
                        {
                            // Placement is committed on the first valid pair, and the hexes used
                            // are removed from freeHexes.
                            GameManager.TranslateStackPosition(fp.Stk, fp.Hex, false);
                            var matching = freeHexes.Where(x => x.Hex.Equals(fp.Hex)).FirstOrDefault();
                            if(matching != null)
                            {
                                freeHexes.Remove(matching);
                            }
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    // for Cluster formations - place the group's stacks as close as possible to its objective
    private static bool InitOffensivePositions_Cluster(List<AIRepositionHex> freeHexes, AIAgent agent, Group group)
    {
        var targetArea = GetTargetArea(agent, group);
        var startDirectionVector = agent.StartingAreaList[0].CentralPosition - targetArea.CentralPosition;
        foreach (var hex in freeHexes)
        {
            hex.Distance = (int)Util.HexOffsetDistance(hex.Hex, targetArea.CentralHex);
            var hexDirectionVector = Util.Position(hex.Hex) - targetArea.CentralPosition;
            hex.CenterAngle = Vector3.SignedAngle(startDirectionVector, hexDirectionVector, Vector3.forward);
        }

        int lineLength = AIFormation.GetLineLength(group.Stacks);

        // try it with a completely clustered formation limited to the starting areas
        var clusteringHexes = freeHexes.ToList();
        bool ret = InitOffensivePositions_Cluster2(clusteringHexes, agent, group, lineLength, true, true);
        int attempts = 0;
        // The loop is capped at 100 retries; after that an unclustered placement is accepted.
        while (ret && !IsGroupClustered(group) && attempts++ < 100)
        {
            ret = InitOffensivePositions_Cluster2(clusteringHexes, agent, group, lineLength, true, true);
        }

        if (!ret)
        {
            // try it with a clustered formation with no hex limitation
            clusteringHexes = freeHexes.ToList();
            ret = InitOffensivePositions_Cluster2(clusteringHexes, agent, group, lineLength, false, true);
            attempts = 0;
            while (ret && !IsGroupClustered(group) && attempts++ < 100)
            {
                ret = InitOffensivePositions_Cluster2(clusteringHexes, agent, group, lineLength, false, true);
            }
        }

        if (!ret)
        {
            // try it with no limitations
            clusteringHexes = freeHexes.ToList();
            ret = InitOffensivePositions_Cluster2(clusteringHexes, agent, group, lineLength, false, false);
        }

        if(ret)
        {
            foreach (var stack in group.Stacks)
            {
                // Free hexes are released based on where the stacks actually ended up.
                var matching = freeHexes.Where(x => x.Hex.Equals(stack.HexCoord)).FirstOrDefault();
                if (matching != null)
                {
                    freeHexes.Remove(matching);
                }
            }
        }

        return ret;
    }

    private static bool InitOffensivePositions_Cluster2(List<AIRepositionHex> clusteringHexes, AIAgent agent, Group group, int lineLength, bool limitToStartingArea, bool avoidOtherGroups)
    {
        // The strongest stacks are placed first. The Guid tie-break randomises equal-strength
        // stacks, so each retry can give a different arrangement.
        var stacksInOrder = group.Stacks.OrderByDescending(x => StackStrength(x)).ThenBy(x => Guid.NewGuid()).ToList();
        int hexesInStartingDistance = 0;
        int currMinDistance = 0;

        for (int i = 0; i < stacksInOrder.Count; i++)
        {
            AIRepositionHex bestRepositionHex = null;
            int closestDistance = int.MaxValue;

            // get the closest, then the lowest angle
            foreach (var repositionHex in clusteringHexes.OrderBy(x => x.Distance).ThenBy(x => x.CenterAngle).ToList())
            {
                // check if this one is if too far away
                if (hexesInStartingDistance >= lineLength && repositionHex.Distance == currMinDistance)
                {
                    continue;
                }

                if(limitToStartingArea && !agent.StartingAreaList.Contains(AIData.GetAreaForHex(repositionHex.Hex)))
                {
                    continue;
                }

                // don't allow moving towards other groups
                var enemyGroups = ScenarioData.Stacks.Where(x => x.IsAxis == group.IsAxis && x.Grp != null && x.Grp != group &&
                    Util.HexOffsetDistance(x.HexCoord, repositionHex.Hex) <= 1f).ToList();
                if (avoidOtherGroups && enemyGroups.Count() > 0)
                {
                    continue;
                }

                // this hex might be a potential candidate for a spot to move to
                if (repositionHex.Distance < closestDistance)
                {
                    bestRepositionHex = repositionHex;
                    closestDistance = repositionHex.Distance;
                }
            }
            if (bestRepositionHex == null)
            {
                return false;
            }

            // A value of 0 means unset. The first placed stack fixes the nearest ring distance.
            if (currMinDistance == 0)
            {
                currMinDistance = closestDistance;
            }

            if (bestRepositionHex.Distance == currMinDistance)
            {
                hexesInStartingDistance++;
            }

            // move the stack to the hex
            var stack = stacksInOrder[i];
            GameManager.TranslateStackPosition(stack, bestRepositionHex.Hex, false);
            // Each hex is used by one stack per attempt.
            clusteringHexes.Remove(bestRepositionHex);
        }

        return true;
    }

    // check that units are in towns or adjacent to other units
    private static bool IsGroupClustered(Group group)
    {
        // The group counts as clustered when all of its stacks form one chain of adjacent hexes.
        if(group.Stacks.Count <= 1)
        {
            return true;
        }

        List<List<Stack>> stackGroups = new List<List<Stack>>();
        foreach(var stack in group.Stacks)
        {
            // make it its own cluster group
            var newStack = new List<Stack>();
            newStack.Add(stack);
            stackGroups.Add(newStack);
        }

        bool merged = true;
        while(merged)
        {
            // merge adjacent cluster groups until none are left to merge
            merged = false;
            // Each pass merges one pair of clusters, then restarts, until no two clusters touch.
            for (int i = stackGroups.Count - 1; i >= 0 && !merged; i--)
            {
                for (int j = stackGroups.Count - 1; j >= 0 && !merged; j--)
                {
                    if(i == j) 
                    { 
                        continue; 
                    }
                    var groupA = stackGroups[i];
                    var groupB = stackGroups[j];
                    if (groupA.Any(stack1 => groupB.Any(stack2 => Util.HexOffsetDistance(stack1.HexCoord, stack2.HexCoord) == 1f)))
                    {
                        stackGroups[i] = groupA.Union(groupB).ToList();
                        stackGroups.Remove(groupB);
                        merged = true;
                    }
                }
            }
        }

        if(stackGroups.Count > 1)
        {
            return false;
        }
        return true;
    }

    private static AIArea GetTargetArea(AIAgent agent, Group group)
    {
        AIArea targetArea = null;
        // This requires at least one transition. Its after-state text is parsed from the front.
        string restString = group.AIGroup.Transitions[0].AfterState;
        string orderType = AIOpsManager.PopOrderType(1, ref restString); // skip the hex rect of the objective
        if (orderType == "SiegeAttack")
        {
            AIOpsManager.PopHexRect(ref restString);
            AIOpsManager.PopString(ref restString);
            var targetAreas = AIOpsManager.AreasFromString(group, restString);
            if(targetAreas.Count > 0)
            {
                // For a siege attack the last area listed is the target. For a plain attack it is
                // the first area listed.
                targetArea = targetAreas[targetAreas.Count - 1];
            }
        }
        else if (orderType == "Attack")
        {
            AIOpsManager.PopHexRect(ref restString);
            var targetAreas = AIOpsManager.AreasFromString(group, restString);
            if (targetAreas.Count > 0)
            {
                targetArea = targetAreas[0];
            }
        }
        else if (orderType == "Follow")
        {
            var followGroup = ScenarioData.Groups.FindName(AIOpsManager.PopString(ref restString));
            // A follow order takes the target of the followed group.
            targetArea = GetTargetArea(agent, followGroup);
        }

        // If no target was found, or the target lies in the agent's own starting areas, the
        // nearest enemy-held area from the first starting area is used instead.
        if (targetArea == null || agent.StartingAreaList.Contains(targetArea))
        {
            var enemyAreas = AIData.AreaList.Where(x => AIData.HasBC(!group.IsAxis, x)).ToList();
            AIData.GetClosest_Area2Area(agent.StartingAreaList[0], enemyAreas, AIData.DijkstraClear, out targetArea, out _);
        }

        return targetArea;
    }

    private static bool FormationPositionsValid(List<AIFormationPosition> formationPositions, List<AIRepositionHex> freeHexes, List<AIArea> limitToAreas)
    {
        foreach (var fp in formationPositions)
        {
            // Every position must fall on a hex that is still free.
            if (freeHexes.Where(x => x.Hex.Equals(fp.Hex)).Count() == 0)
            {
                return false;
            }
            if (limitToAreas != null && limitToAreas.Count > 0 && !limitToAreas.Contains(AIData.GetAreaForHex(fp.Hex)))
            {
                return false;
            }
        }

        return true;
    }

    private static int StackStrength(Stack stack)
    {
        // A stack with a tank scores 3, a stack without artillery scores 2, and a stack with
        // artillery but no tank scores 1.
        if (stack.HasTank())
        {
            return 3;
        }
        if (!stack.HasArtillery())
        {
            return 2;
        }
        return 1;
    }
}
