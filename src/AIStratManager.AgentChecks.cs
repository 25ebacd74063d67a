/*
 * Runs periodic checks that reshape the AI's agents and move groups between them. Offensive
 * consolidation pulls spearhead and reserve groups back into frontline agents for a few days and
 * then rebuilds the offensive script. Defensive consolidation pulls defensive agents back to the
 * defending side's objectives. Reserve checks hand following groups to spearheads, and frontline
 * checks push agents forward or spread out crowded areas. All of them edit the shared Script agent
 * lists and side-keyed attributes, with UpdateAgentList keeping list membership in line with agent
 * types and TransferGroup_FrontlineExisting rebuilding transitions and state for every moved
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class AIStratManager
{
    /// <summary>
    /// Works as a two-phase switch on the side's OffensiveConsolidationUntil attribute. With no
    /// date stored, it may surrender or start a consolidation. With a date stored, it ends the
    /// consolidation once game time reaches that date and rebuilds the offensive agents. Returns
    /// false only after a surrender and true in every other case.
    /// </summary>
    private static bool CheckOffensiveConsolidation()
    {
        string consolidationTrigger = Script.GetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationTrigger");
        string consolidationUntil = Script.GetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationUntil");
        // Holds the number of objectives the offensive side held when the last consolidation
        // began, written at the start of consolidation and read by the first surrender rule.
        string consolidationObjectives = Script.GetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationCapturedObjectives");

        // Not currently consolidating
        if (consolidationUntil == null)
        {
            int mobileGroupsReady = 0;
            int mobileGroupsTotal = 0;
            foreach (AIAgent agent in Script.AgentsOffensiveSpearhead)
            {
                foreach (Group group in agent.Groups)
                {
                    // The && short-circuits, so the trigger is parsed only for agents with
                    // objectives left. Groups of agents that captured every objective still add to
                    // the total but are never ready, so a single such group blocks the all-ready
                    // tests below. For example, 3 groups with 2 ready gives 2 != 3. With no
                    // spearhead groups at all, 0 == 0 counts as all ready.
                    if (!agent.AllObjectivesCaptured() && group.AIConsolidationCounter >= int.Parse(consolidationTrigger))
                    {
                        mobileGroupsReady++;
                    }
                    mobileGroupsTotal++;
                }
            }

            int axisStartStrength; int axisEndStrength;
            // Only the fourth and ninth outputs are kept, the side's start and end strength, and
            // their difference is the side's losses.
            DialogVictory.CalculateStrengthLosses(ScenarioData.AxisOffensive, out _, out _, out _, out axisStartStrength, out _, out _, out _, out _, out axisEndStrength, out _);

            int alliedStartStrength; int alliedEndStrength;
            DialogVictory.CalculateStrengthLosses(!ScenarioData.AxisOffensive, out _, out _, out _, out alliedStartStrength, out _, out _, out _, out _, out alliedEndStrength, out _);

            int axisLosses = axisStartStrength - axisEndStrength;
            int alliedLosses = alliedStartStrength - alliedEndStrength;

            // Surrender
            bool shouldSurrender = false;
            // First surrender rule: every group ready, a count saved from an earlier
            // consolidation, no more objectives held now than then, and fewer losses than the
            // other side. For example, a saved "3", 3 objectives held, and losses of 100 against
            // 150 give a surrender.
            if (mobileGroupsReady == mobileGroupsTotal && consolidationObjectives != null && consolidationObjectives != "")
            {
                if (ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Count() <= int.Parse(consolidationObjectives) && axisLosses < alliedLosses)
                {
                    shouldSurrender = true;
                }
            }
            // Second surrender rule: every group ready, no objectives held, and losses under 65%
            // of the other side's. For example, allied losses of 200 set the limit at 130, so axis
            // losses of 120 surrender.
            if (mobileGroupsReady == mobileGroupsTotal && ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Count() == 0 && axisLosses < alliedLosses * 0.65f)
            {
                shouldSurrender = true;
            }
            if (shouldSurrender)
            {
                // The false return tells the caller that the side surrendered.
                GameManager.MenuSurrender(ScenarioData.AxisOffensive, false);
                return false;
            }

            // Consolidating
            if (mobileGroupsReady == mobileGroupsTotal && (ScenarioData.GameEndTime.Date - ScenarioData.GameTime.Date).Days > 5)
            {
                // Consolidation starts only when every group is ready and the end date is more
                // than five calendar days after the current date. For example, day 10 against an
                // end on day 16 gives 6 and starts it, while an end on day 15 gives 5 and does
                // not.
                List<Group> groupList = new List<Group>();
                // Save offensive groups
                foreach (AIAgent agent in Script.AgentsOffensiveSpearhead.Union(Script.AgentsOffensiveReserve))
                {
                    foreach (Group group in agent.Groups)
                    {
                        groupList.Add(group);
                    }
                }
                // Delete offensive agents
                Script.AgentsOffensiveSpearhead.Clear();
                // Both offensive lists are emptied after their groups are copied out, so the
                // groups survive only through groupList. The siege entrance is dropped so a new
                // one can be chosen when consolidation ends.
                Script.AgentsOffensiveReserve.Clear();
                Script.DeleteAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance");
                // Reset saved agents as frontline agents (starting location is target location)
                foreach (Group group in groupList)
                {
                    // Resetting the counter keeps the group from counting as ready again right
                    // after consolidation.
                    group.AIConsolidationCounter = 0;
                    Dictionary<AIArea, int> totalUnitsPerArea = GetCurrentUnitsPerArea(group.Stacks);
                    // Each group is sent to the area holding most of its units. If the group has
                    // no stacks, this is null and the group is skipped.
                    AIArea targetArea = totalUnitsPerArea.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault();
                    if (targetArea == null)
                    {
                        continue;
                    }
                    // The area is rejected when it is not friendly or when the group's side has
                    // less BC there than the enemy. The first link, in Links order, to a friendly
                    // area where the side at least matches enemy BC replaces it. If no link
                    // qualifies, the original area is kept.
                    if (!IsFriendly(group.IsAxis, targetArea) || AIData.GetBC(group.IsAxis, targetArea) < AIData.GetBC(!group.IsAxis, targetArea))
                    {
                        // If the core area doesn't support this group, move to an adjacent area
                        foreach (AILink link in targetArea.Links)
                        {
                            if (IsFriendly(group.IsAxis, link.AdjacentArea) && AIData.GetBC(group.IsAxis, link.AdjacentArea) >= AIData.GetBC(!group.IsAxis, link.AdjacentArea))
                            {
                                targetArea = link.AdjacentArea;
                                break;
                            }
                        }
                    }
                    // Send them to the target area
                    AIAgent selectedTargetAgent = Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas[0] == targetArea).FirstOrDefault();
                    // Groups that pick the same area share one frontline agent. The first one
                    // creates it through TransferGroup_FrontlineNew, which adds it to
                    // AgentsOffensiveFrontline, so later groups find it here.
                    if (selectedTargetAgent != null)
                    {
                        // If a frontline agent already exists, dispatch to that agent
                        TransferGroup_FrontlineExisting(group, selectedTargetAgent, true);
                    }
                    else
                    {
                        // Otherwise, create a new frontline agent
                        TransferGroup_FrontlineNew(group, targetArea, true);
                    }
                    // Update AI state
                    if (!group.AICurrentState.Contains("Retreat"))
                    {
                        // The transfer above set a DefendAttack state, so this overrides it with
                        // Retreat unless the state already contains Retreat.
                        group.SetAICurrentState("Retreat", "");
                    }
                }
                UpdateGroupPriority();
                // Active consolidation
                Script.SetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationUntil", ScenarioData.GameTime.AddDays(2).ToString("yyyy-MM-dd"));
                // Together with the end date set just above (game time plus two days, written as
                // yyyy-MM-dd and read back with DateTime.Parse on later calls), this stores the
                // count of objectives the side now holds for the first surrender rule.
                Script.SetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationCapturedObjectives", ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Count().ToString());
            }
        }
        else
        {
            // Currently consolidating
            DateTime consolidationEnd = DateTime.Parse(consolidationUntil);
            // The parsed date is midnight of the end day, so consolidation ends at the first check
            // at or after that midnight.
            if (ScenarioData.GameTime >= consolidationEnd)
            {
                // End consolidation
                Script.DeleteAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationUntil");
                // Delete existing frontline agents
                Script.AgentsOffensiveFrontline.Clear();
                // Delete existing state, group wayoints, groupwaypoints, transitions, hex statuses, hex routes
                // Also resets current states and builds new pathfinding
                foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == ScenarioData.AxisOffensive).ToList())
                {
                    // Every group of the offensive side is cleared, not only the former frontline
                    // groups, so the rebuild starts from no AI data.
                    ClearGroupAIData(group);
                }
                // Tobruk
                if (TobrukIsObjective())
                {
                    // UnityEngine.Random.Range with int arguments excludes the upper bound, so the
                    // index runs from 0 to Count - 1.
                    Script.SetAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance", AIData.SiegeEntrances[UnityEngine.Random.Range(0, AIData.SiegeEntrances.Count)].Name);
                }
                else
                {
                    Script.DeleteAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance");
                }
                // Build new script, including agents and resets current states
                CreateOffensiveAgents(true, true);
                GenerateScriptOffensive();
                UpdateGroupPriority();
            }
        }

        return true;
    }
    /// <summary>
    /// Pulls defensive agents back once the offensive side has held an objective near them for long
    /// enough. An objective counts as triggered only if it is held by the offensive side and its
    /// last control change is at least the trigger in whole days ago. For example, with a trigger
    /// of "3", a change 4 days ago triggers and one 2 days ago does not. Objectives with no
    /// recorded change never trigger.
    /// </summary>
    private static void CheckDefensiveConsolidation()
    {
        // Get trigger time for each Allied target location
        string defensiveConsolidationTrigger = Script.GetAttribute(!ScenarioData.AxisOffensive, "DefensiveConsolidationTrigger");
        List<Objective> triggeredObjectives = ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive && x.LastControlChange.HasValue && (ScenarioData.GameTime - x.LastControlChange.Value).Days >= int.Parse(defensiveConsolidationTrigger)).ToList();

        if (triggeredObjectives.Count == 0)
        {
            return;
        }

        // Check all existing defensive agents to determine if the Axis have captured an Allied objective after the consolidation is triggered
        // If true, convert the entire agent of Allied defense to the next logical Allied objective/position
        List<AIAgent> defenseAgents = Script.AgentsDefensiveObjective.Union(Script.AgentsDefensivePosition).Union(Script.AgentsDefensiveMobile).ToList();
        // defenseAgents is a separate list, and Union drops duplicates, so FallbackDefensiveAgent
        // can move agents between Script lists without changing what this loop visits.
        for (int i = defenseAgents.Count - 1; i >= 0; i--)
        {
            AIAgent agent = defenseAgents[i];

            // Any links from target that lead to enemy areas
            if (agent.TargetAreas[0].Links.Where(x => x.AdjacentArea.Objectives.Count > 0 && x.AdjacentArea.Objectives[0].IsAxis == !ScenarioData.AxisOffensive).Any())
            {
                // Agents whose first target area links to an area whose first objective belongs to
                // the defending side stay where they are.
                continue;
            }

            // Any links from target area excluded areas that lead to enemy link areas
            if (IsKeyAreaList(agent.TargetAreas))
            {
                // Agents targeting a key area (one with objectives or a non-entry supply source)
                // also stay.
                continue;
            }

            // Has triggered objective
            AIArea closestArea;
            int linkCount;
            AIArea closestAreaEnemy;
            // The agent falls back only if the nearest objective area found from its target areas
            // holds one of the triggered objectives.
            AIData.GetClosest_Area2AreaList(agent.TargetAreas, ObjectiveAreas, AIData.DijkstraStandard, out linkCount, out closestArea, out closestAreaEnemy);
            if (!triggeredObjectives.Intersect(closestAreaEnemy.Objectives).Any())
            {
                continue;
            }

            FallbackDefensiveAgent(agent);
        }

        // Cleanup runs once after the loop, whether or not any agent fell back.
        AgentsCleanup();
    }
    /// <summary>
    /// Retargets an agent, in place, to the area of the defending side's objective closest to its
    /// first target area by standard Dijkstra. If objective and position agents already have more
    /// than MaxUnitsPerArea units there, a random adjacent area (links shuffled by new Guids) is
    /// used instead. Returns without changes if the defending side holds no objectives.
    /// </summary>
    private static void FallbackDefensiveAgent(AIAgent agent)
    {
        // Find new target
        List<Objective> alliedObjs = ScenarioData.Objectives.Where(x => x.IsAxis != ScenarioData.AxisOffensive).ToList();
        if (alliedObjs.Count == 0)
        {
            return;
        }
        List<AIArea> targetAreas = new List<AIArea>();
        foreach (Objective obj in alliedObjs)
        {
            targetAreas.Add(AIData.GetAreaForHex(obj.Hex));
        }
        AIArea targetArea; int linkCount;
        AIData.GetClosest_Area2Area(agent.TargetAreas[0], targetAreas, AIData.DijkstraStandard, out targetArea, out linkCount);

        Dictionary<AIArea, int> totalUnitsPerArea = GetAgentUnitsPerArea(Script.AgentsDefensiveObjective.Union(Script.AgentsDefensivePosition).ToList());
        // Only objective and position agents are counted here; mobile agents' units do not fill an
        // area.
        if (totalUnitsPerArea.ContainsKey(targetArea) && totalUnitsPerArea[targetArea] > MaxUnitsPerArea)
        {
            // If max units in this area, target adjacent area
            targetArea = targetArea.Links.OrderBy(x => Guid.NewGuid()).FirstOrDefault().AdjacentArea;
        }

        // A null area leaves the agent unchanged.
        if (targetArea == null)
        {
            return;
        }
        // Convert the agent to an Allied position
        if (targetArea.Objectives.Count > 0 && (agent.AgentType == AIAgentType.DefensiveObjective || agent.AgentType == AIAgentType.DefensivePosition))
        {
            // Convert to boss agent
            agent.Name = GetAgentName(AIAgentType.DefensiveObjective, targetArea.Objectives[0].ObjectiveName, agent);
            // Only objective or position agents become objective agents, and only when the new
            // area has objectives. Mobile agents take the else branch and stay mobile even on
            // objective areas.
            agent.AgentType = AIAgentType.DefensiveObjective;
            agent.TargetObjectives = targetArea.Objectives.ToList();
            agent.TargetAreas = new List<AIArea> { targetArea };
            agent.TargetAgent = null;
            agent.StartingAreaList = new List<AIArea> { targetArea };
            foreach (Group group in agent.Groups)
            {
                group.AIConsolidationCounter = 0;
                // reset transitions
                group.AIGroup.Transitions.Clear();
                // invalidHoldCondition starts as "Hold" and is passed by ref; its value afterwards
                // is not used here.
                string invalidHoldCondition = "Hold";
                group.AIGroup.Transitions.AddRange(MainTransitions_DefensiveObjectivePosition(agent, group, ref invalidHoldCondition));
                group.AIGroup.StartingAreaList = new List<AIArea> { targetArea };
                // set current state
                group.SetAICurrentState("Hold", "");
            }
        }
        else
        {
            // Convert to guard agent
            if (agent.AgentType == AIAgentType.DefensiveObjective || agent.AgentType == AIAgentType.DefensivePosition) // Convert from Objective
            {
                // An objective or position agent sent to an area without objectives becomes a
                // position agent with no target objectives.
                agent.Name = GetAgentName(AIAgentType.DefensivePosition, targetArea.Name, agent);
                agent.AgentType = AIAgentType.DefensivePosition;
                agent.TargetObjectives = null;
                agent.TargetAreas = new List<AIArea> { targetArea };
                agent.TargetAgent = null;
                agent.StartingAreaList = new List<AIArea> { targetArea };
                foreach (Group group in agent.Groups)
                {
                    group.AIConsolidationCounter = 0;
                    // reset transitions
                    group.AIGroup.Transitions.Clear();
                    string invalidHoldCondition = "Hold";
                    group.AIGroup.Transitions.AddRange(MainTransitions_DefensiveObjectivePosition(agent, group, ref invalidHoldCondition));
                    group.AIGroup.StartingAreaList = new List<AIArea> { targetArea };
                    // set current state
                    group.SetAICurrentState("Hold", "");
                }
            }
            else if (agent.AgentType == AIAgentType.DefensiveMobile) // Convert from Defensive Mobile
            {
                // Mobile agents keep their type and get transitions from
                // MainTransitions_DefensiveMobile instead of the objective and position set.
                agent.Name = GetAgentName(AIAgentType.DefensiveMobile, targetArea.Name, agent);
                agent.AgentType = AIAgentType.DefensiveMobile;
                agent.TargetObjectives = null;
                agent.TargetAreas = new List<AIArea> { targetArea };
                agent.TargetAgent = null;
                agent.StartingAreaList = new List<AIArea> { targetArea };
                foreach (Group group in agent.Groups)
                {
                    group.AIConsolidationCounter = 0;
                    // reset transitions
                    group.AIGroup.Transitions.Clear();
                    string invalidHoldCondition = "Hold";
                    group.AIGroup.Transitions.AddRange(MainTransitions_DefensiveMobile(agent, group, ref invalidHoldCondition));
                    group.AIGroup.StartingAreaList = new List<AIArea> { targetArea };
                    // set current state
                    group.SetAICurrentState("Hold", "");
                }
            }
        }
        // update agent list
        UpdateAgentList(agent);
    }
    /// <summary>
    /// Removes the agent from each of the six Script lists that does not match its type and adds it
    /// to the matching list if it is not already there. Afterwards the agent is in exactly one list
    /// if its type is one of the six, and in none otherwise.
    /// </summary>
    private static void UpdateAgentList(AIAgent agent)
    {
        // Update offensive agent list to match agent
        if (agent.AgentType != AIAgentType.OffensiveSpearhead)
        {
            Script.AgentsOffensiveSpearhead.Remove(agent);
        }
        if (agent.AgentType != AIAgentType.OffensiveReserve)
        {
            Script.AgentsOffensiveReserve.Remove(agent);
        }
        if (agent.AgentType != AIAgentType.OffensiveFrontline)
        {
            Script.AgentsOffensiveFrontline.Remove(agent);
        }
        if (agent.AgentType == AIAgentType.OffensiveSpearhead && !Script.AgentsOffensiveSpearhead.Contains(agent))
        {
            Script.AgentsOffensiveSpearhead.Add(agent);
        }
        if (agent.AgentType == AIAgentType.OffensiveReserve && !Script.AgentsOffensiveReserve.Contains(agent))
        {
            Script.AgentsOffensiveReserve.Add(agent);
        }
        if (agent.AgentType == AIAgentType.OffensiveFrontline && !Script.AgentsOffensiveFrontline.Contains(agent))
        {
            Script.AgentsOffensiveFrontline.Add(agent);
        }
        // Update defensive agent list to match agent
        if (agent.AgentType != AIAgentType.DefensiveObjective)
        {
            Script.AgentsDefensiveObjective.Remove(agent);
        }
        if (agent.AgentType != AIAgentType.DefensivePosition)
        {
            Script.AgentsDefensivePosition.Remove(agent);
        }
        if (agent.AgentType != AIAgentType.DefensiveMobile)
        {
            Script.AgentsDefensiveMobile.Remove(agent);
        }
        if (agent.AgentType == AIAgentType.DefensiveObjective && !Script.AgentsDefensiveObjective.Contains(agent))
        {
            Script.AgentsDefensiveObjective.Add(agent);
        }
        if (agent.AgentType == AIAgentType.DefensivePosition && !Script.AgentsDefensivePosition.Contains(agent))
        {
            Script.AgentsDefensivePosition.Add(agent);
        }
        if (agent.AgentType == AIAgentType.DefensiveMobile && !Script.AgentsDefensiveMobile.Contains(agent))
        {
            Script.AgentsDefensiveMobile.Add(agent);
        }
    }

    /// <summary>
    /// Tobruk areas are judged as a block, so if any Tobruk area is key, every Tobruk area counts
    /// as key.
    /// </summary>
    public static bool IsKeyArea(AIArea area)
    {
        if (TobrukAreas.Contains(area))
        {
            return IsKeyAreaList(TobrukAreas);
        }
        return IsKeyAreaList(new List<AIArea> { area });
    }
    public static bool IsKeyAreaList(List<AIArea> areaList)
    {
        foreach (AIArea area in areaList)
        {
            // An area is key if it has any objective or any supply source not flagged IsEntry. An
            // empty list returns false.
            if (area.Objectives.Count > 0 || area.SupplySources.Where(x => !x.IsEntry).Any())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true only when every objective, supply source and airfield in every target area
    /// belongs to the agent's side, and the side's BC in each area at least equals the enemy's, so
    /// a tie counts as control. An agent with no target areas returns true.
    /// </summary>
    public static bool ControlsTargetArea(AIAgent agent)
    {
        foreach (AIArea area in agent.TargetAreas)
        {
            // Check objectives
            foreach (Objective objective in area.Objectives)
            {
                if (objective.IsAxis != agent.IsAxis)
                {
                    return false;
                }
            }
            // Check supply
            foreach (SupplySource source in area.SupplySources)
            {
                if (source.IsAxis != agent.IsAxis)
                {
                    return false;
                }
            }
            // Check airfields
            foreach (Airfield airfield in area.Airfields)
            {
                if (airfield.IsAxis != agent.IsAxis)
                {
                    return false;
                }
            }
            if (AIData.GetBC(agent.IsAxis, area) < AIData.GetBC(!agent.IsAxis, area))
            {
                return false;
            }
        }
        return true;
    }



    /// <summary>
    /// Works in two passes. First, each spearhead group that is retreating or has zero strength
    /// releases the reserve group following it, and the followers of the spearhead group are
    /// switched to the released group. Second, any reserve group still following with a stack in
    /// combat is released without switching followers.
    /// </summary>
    private static void CheckReserve()
    {
        foreach (AIAgent spearheadAgent in Script.AgentsOffensiveSpearhead)
        {
            // Reserve agents are matched to a spearhead by comparing the name of their
            // TargetAgent.
            AIAgent reserveAgent = Script.AgentsOffensiveReserve.Where(x => x.TargetAgent.Name == spearheadAgent.Name).FirstOrDefault();
            if (reserveAgent != null)
            {
                // ActivateReserve moves the reserve group into the agent of the group it follows,
                // which can be this spearhead agent, so the retreating groups are copied with
                // ToList first.
                List<Group> retreatGroupList = spearheadAgent.Groups.Where(x => x.AICurrentState.Contains("Retreat") || AIOpsManager.TotalStrength(x.Stacks) == 0).ToList();
                foreach (Group spearheadGroup in retreatGroupList)
                {
                    Group reserveGroup = reserveAgent.Groups.Where(x => x.AIGroup.TargetGroupName == spearheadGroup.Name && x.AICurrentState.Contains("Follow")).FirstOrDefault();
                    if (reserveGroup != null)
                    {
                        ActivateReserve(reserveGroup, true);
                    }
                }
            }
        }
        // Both loops count down because ActivateReserve removes the group from its agent and drops
        // an emptied agent from AgentsOffensiveReserve, which would shift the indices above.
        for (int cagent = Script.AgentsOffensiveReserve.Count - 1; cagent >= 0; cagent--)
        {
            AIAgent agent = Script.AgentsOffensiveReserve[cagent];
            for (int cgroup = agent.Groups.Count - 1; cgroup >= 0; cgroup--)
            {
                Group group = agent.Groups[cgroup];
                if (group.AICurrentState.Contains("Follow"))
                {
                    if (group.Stacks.Where(x => x.InCombat).Any())
                    {
                        ActivateReserve(group, false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Moves a reserve group into the agent of the group it follows, sets it to Hold and gives it
    /// new spearhead transitions. With switchTarget, the groups left in the reserve agent that
    /// followed the same group now follow this one. For example, if R1 and R2 both follow S,
    /// releasing R1 makes R2 follow R1.
    /// </summary>
    private static void ActivateReserve(Group group, bool switchTarget)
    {
        AIAgent reserveFromAgent = GetAIAgent(group);
        // The followed group is found by name, and the released group's own TargetGroupName is
        // left unchanged.
        Group targetGroup = ScenarioData.Groups.FindName(group.AIGroup.TargetGroupName);
        AIAgent reserveToAgent = GetAIAgent(targetGroup);

        // null is passed by ref to the spearhead transition builder.
        List<int> invalidHoldConditions = null;

        // Update agents
        reserveFromAgent.Groups.Remove(group);
        reserveToAgent.Groups.Add(group);
        if (reserveFromAgent.Groups.Count == 0)
        {
            // An emptied reserve agent leaves the list; the follower loop below then has no groups
            // to visit.
            Script.AgentsOffensiveReserve.Remove(reserveFromAgent);
        }

        // Update state
        group.SetAICurrentState("Hold", "");
        group.AIConsolidationCounter = 0;

        // Update transitions
        group.AIGroup.Transitions.Clear();
        string invalidHoldCondition = "Hold";
        group.AIGroup.Transitions.AddRange(MainTransitions_OffensiveSpearhead(reserveToAgent, group, ref invalidHoldCondition, AIData.DijkstraStandard, ref invalidHoldConditions, null));

        // Update other reserve follow groups
        if (switchTarget)
        {
            // Update serve bidirectional relationships
            foreach (Group followFromGroup in reserveFromAgent.Groups)
            {
                // Update state
                if (followFromGroup.AICurrentState == string.Format("Follow '{0}'", targetGroup.Name))
                {
                    // Only states that exactly match the "Follow 'name'" format are rewritten.
                    followFromGroup.SetAICurrentState(string.Format("Follow '{0}'", group.Name), "");
                }
                // Update group waypoints
                if (followFromGroup.AIGroup.TargetGroupName == targetGroup.Name)
                {
                    followFromGroup.AIGroup.TargetGroupName = group.Name;
                }
                // Update transitions
                foreach (AITransition transition in followFromGroup.AIGroup.Transitions)
                {
                    if (transition.AfterState == string.Format("Follow '{0}'", targetGroup.Name))
                    {
                        transition.AfterState = string.Format("Follow '{0}'", group.Name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each frontline agent, except one-group agents on key areas, this looks at the strongest
    /// group by BC. If that group holds its target area with no enemy BC there and no strong enemy
    /// next to it, the agent moves one area closer to the objectives. A one-group agent retargets
    /// itself, while a larger agent splits the strongest group off into a new frontline agent.
    /// </summary>
    private static void CheckFrontlineAdvance()
    {
        // Count is read on every pass, so agents added by TransferGroup_FrontlineNew during the
        // loop are also checked in the same call.
        for (int cfa = 0; cfa < Script.AgentsOffensiveFrontline.Count; cfa++)
        {
            AIAgent agent = Script.AgentsOffensiveFrontline[cfa];
            if (!(agent.Groups.Count == 1 && IsKeyAreaList(agent.TargetAreas)))
            {
                Group strongestGroup = agent.Groups.OrderByDescending(x => x.GetBC()).FirstOrDefault();
                if (strongestGroup != null)
                {
                    // The state must be exactly Hold or contain "Defend " with its trailing space,
                    // which DefendAttack does not match. The next test then requires the group to
                    // be in the first target area, with zero enemy BC over its current areas and
                    // no adjacent area with enemy BC of at least half its BC. For example, a group
                    // with BC 10 is blocked by any neighbour holding 5 or more.
                    if (strongestGroup.AICurrentState == "Hold" || strongestGroup.AICurrentState.Contains("Defend "))
                    {
                        // Frontline group is on target, only takes one turn to capture ajacent areas
                        if (strongestGroup.CurrentAreas.Contains(agent.TargetAreas[0]) && strongestGroup.CurrentAreas.Sum(x => strongestGroup.IsAxis ? x.AlliedBC : x.AxisBC) <= 0 && !agent.TargetAreas[0].Links.Where(x => AIData.GetBC(!agent.IsAxis, x.AdjacentArea) >= strongestGroup.GetBC() / 2f).Any())
                        {
                            // Target links
                            foreach (AILink link in agent.TargetAreas[0].Links)
                            {
                                AIArea linkedArea = link.AdjacentArea;
                                // Crossing-repair and standard links always qualify, and any other
                                // link qualifies when the enemy has no BC beyond it.
                                if (link.LinkType == AILinkType.CrossingRepair || link.LinkType == AILinkType.Standard || AIData.GetBC(!agent.IsAxis, link.AdjacentArea) == 0)
                                {
                                    // Closer means a lower closest-objective distance, or an equal
                                    // one with a lower total. For example, from 3/10, an area at
                                    // 3/8 qualifies and one at 4/5 does not.
                                    if (linkedArea.ObjectiveDistanceClosest < agent.TargetAreas[0].ObjectiveDistanceClosest || (linkedArea.ObjectiveDistanceClosest == agent.TargetAreas[0].ObjectiveDistanceClosest && linkedArea.ObjectiveDistanceTotal < agent.TargetAreas[0].ObjectiveDistanceTotal))
                                    {
                                        // The area must not be targeted by any frontline agent or
                                        // by a spearhead with two or more groups.
                                        if (!Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas.Contains(linkedArea)).Any() && !Script.AgentsOffensiveSpearhead.Where(x => x.TargetAreas.Contains(linkedArea) && x.Groups.Count >= 2).Any())
                                        {
                                            if (agent.Groups.Count == 1)
                                            {
                                                UpdateFrontlineArea(agent, linkedArea);
                                            }
                                            else
                                            {
                                                TransferGroup_FrontlineNew(strongestGroup, linkedArea, false);
                                            }
                                            // Only one advance per agent happens in each call.
                                            break;
                                        }
                                    }
                                }
                            } // End foreach
                        } // End strongest group on target
                    }
                }
            }
        } // End foreach
    }
    /// <summary>
    /// Spreads out frontline agents whose first target area holds more than MaxUnitsPerArea units.
    /// Groups are taken from last to first and moved into the frontline agent of an adjacent area.
    /// The unit counts are taken once and updated after each move, so later choices see earlier
    /// moves.
    /// </summary>
    private static void CheckFrontlineOversized()
    {
        // Get units per area
        Dictionary<AIArea, int> totalUnitsPerArea = GetAgentUnitsPerArea(Script.AgentsOffensiveFrontline);
        // Foreach agent, check for big stacks and add them to lowest BC link
        for (int cagent = Script.AgentsOffensiveFrontline.Count - 1; cagent >= 0; cagent--)
        {
            AIAgent agent = Script.AgentsOffensiveFrontline[cagent];
            if (agent.Groups.Count <= 1)
            {
                continue;
            }
            // Agents with a single group are never split, even when over the limit.
            if (totalUnitsPerArea[agent.TargetAreas[0]] > MaxUnitsPerArea)
            {
                for (int cgroup = agent.Groups.Count - 1; cgroup >= 0; cgroup--)
                {
                    Group group = agent.Groups[cgroup];
                    // Links are tried from the highest enemy BC down.
                    foreach (AILink link in agent.TargetAreas[0].Links.OrderByDescending(x =>  AIData.GetBC(!agent.IsAxis, x.AdjacentArea)).ToList())
                    {
                        if (totalUnitsPerArea.ContainsKey(link.AdjacentArea))
                        {
                            // Adjacent areas with no units are skipped, so groups only join areas
                            // that already hold units.
                            if (totalUnitsPerArea[link.AdjacentArea] > 0)
                            {
                                // For example, with a limit of 6 and a neighbour holding 4, a
                                // group of 2 may move, but a group of 3 may not.
                                if (totalUnitsPerArea[link.AdjacentArea] + group.GetUnitCount() <= MaxUnitsPerArea)
                                {
                                    // A move needs a frontline agent whose first target is that
                                    // area; without one the link is skipped.
                                    AIAgent targetAgent = Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas[0] == link.AdjacentArea).FirstOrDefault();
                                    if (targetAgent != null)
                                    {
                                        TransferGroup_FrontlineExisting(group, targetAgent, false);
                                        totalUnitsPerArea[agent.TargetAreas[0]] -= group.GetUnitCount();
                                        totalUnitsPerArea[link.AdjacentArea] += group.GetUnitCount();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // The check runs after each group, so only as many groups move as needed.
                    // Groups that find no link stay, and the next group is tried.
                    if (totalUnitsPerArea[agent.TargetAreas[0]] <= MaxUnitsPerArea)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wraps a single group in a list for the list overload.
    /// </summary>
    private static void TransferGroup_FrontlineExisting(Group group, AIAgent targetAgent, bool isConsolidating)
    {
        List<Group> groupList = new List<Group>();
        groupList.Add(group);
        TransferGroup_FrontlineExisting(groupList, targetAgent, isConsolidating);
    }
    /// <summary>
    /// For each group, from last to first, removes it from its current agent (if any), adds it to
    /// the target agent, resets its counter and start area, builds new frontline transitions and
    /// sets a DefendAttack state over the target areas. The source agent is looked up from the
    /// first group of the list; every caller here passes one group, so that is the group itself.
    /// </summary>
    private static void TransferGroup_FrontlineExisting(List<Group> groupList, AIAgent targetAgent, bool isConsolidating)
    {
        for (int cgroup = groupList.Count - 1; cgroup >= 0; cgroup--)
        {
            Group group = groupList[cgroup];
            AIAgent agent = GetAIAgent(groupList[0]);
            if (agent != null)
            {
                agent.Groups.Remove(group);
            }
            targetAgent.Groups.Add(group);
            group.AIConsolidationCounter = 0;

            group.AIGroup.StartingAreaList.Clear();
            // The group starts from the target agent's first starting area, which for new agents
            // is the target area itself.
            group.AIGroup.StartingAreaList.Add(targetAgent.StartingAreaList[0]);
            
            group.AIGroup.Transitions.Clear();
            string invalidHoldCondition = "Hold";
            group.AIGroup.Transitions.AddRange(MainTransitions_OffensiveFrontline(targetAgent, group, isConsolidating, ref invalidHoldCondition));
            // set current state
            group.SetAICurrentState(CheckTobrukOrder("DefendAttack " + AreasToString(targetAgent.TargetAreas)), "");
        }
    }
    private static AIAgent TransferGroup_FrontlineNew(Group group, AIArea targetArea, bool isConsolidating)
    {
        List<Group> groupList = new List<Group>();
        groupList.Add(group);
        return TransferGroup_FrontlineNew(groupList, targetArea, isConsolidating);
    }
    /// <summary>
    /// Creates a frontline agent for the offensive side whose target and starting area are both the
    /// given area. It is added to AgentsOffensiveFrontline before the transfer, so other checks can
    /// find it right away.
    /// </summary>
    private static AIAgent TransferGroup_FrontlineNew(List<Group> groupList, AIArea targetArea, bool isConsolidating)
    {
        string agentName = GetAgentName(AIAgentType.OffensiveFrontline, targetArea.Name, null);
        AIAgent targetAgent = new AIAgent(agentName, null, ScenarioData.AxisOffensive, AIAgentType.OffensiveFrontline, null, new List<AIArea> { targetArea }, null, new List<AIArea> { targetArea }, new List<Group>());
        Script.AgentsOffensiveFrontline.Add(targetAgent);
        TransferGroup_FrontlineExisting(groupList, targetAgent, isConsolidating);
        return targetAgent;
    }
}
