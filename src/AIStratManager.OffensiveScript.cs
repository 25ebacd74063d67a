/*
 * Builds the offensive side's AI script by turning each spearhead, reserve and frontline agent's
 * groups into AIGroup state machines and adding them to the Axis or Allied group list, depending
 * on ScenarioData.AxisOffensive. Every builder chains states through a ref string lastState: each
 * new transition starts from the state the previous one ended in, and that order is what links one
 * step to the next. Spearhead groups advance along a Dijkstra path area by area and then hold
 * their target. Reserves follow a group of their target agent. Frontline groups defend with
 * counterattack, feint and Tobruk-check branches. Each group also gets shared retreat transitions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class AIStratManager
{
    private static void GenerateScriptOffensive()
    {
        // Never read before it is set, because each AIGroup constructor call assigns "Hold" to it
        // inline before the transition builders receive it by ref.
        string lastState;
        // In indirect mode only the first spearhead agent takes the standard graph and the "Path:
        // Indirect" label. Every later agent uses the graph that avoids narrows. No bypass list is
        // passed in this mode.
        if (OffensiveIndirect)
        {
            for (int i = 0; i < Script.AgentsOffensiveSpearhead.Count; i++)
            {
                AIAgent agent = Script.AgentsOffensiveSpearhead[i];
                if (i == 0)
                {
                    // Shared by all groups of this agent through ref. The first group computes the
                    // path, and later groups reuse it as long as it is not null. So the whole
                    // agent follows one path.
                    List<int> spearheadPath = null;
                    // Only groups without an AIGroup are scripted. ToList takes a snapshot before
                    // the loop.
                    foreach (Group group in agent.Groups.Where(x => x.AIGroup == null).ToList())
                    {
                        AIGroup aiGroup = new AIGroup(agent, group, lastState = "Hold", "Path: Indirect", null, null);
                        aiGroup.Transitions.AddRange(MainTransitions_OffensiveSpearhead(agent, group, ref lastState, AIData.DijkstraStandard, ref spearheadPath));
                        aiGroup.SpearheadPath = spearheadPath;
                        (ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(aiGroup);
                    }
                    // The suffix is appended once, and the Contains check stops it from growing if
                    // the script is generated again.
                    if (!agent.Name.Contains("_Indirect"))
                    {
                        agent.Name += "_Indirect";
                    }
                }
                else
                {
                    List<int> spearheadPath = null;
                    foreach (Group group in agent.Groups.Where(x => x.AIGroup == null).ToList())
                    {
                        AIGroup aiGroup = new AIGroup(agent, group, lastState = "Hold", "Path: Direct", null, null);
                        aiGroup.Transitions.AddRange(MainTransitions_OffensiveSpearhead(agent, group, ref lastState, AIData.DijkstraAvoidNarrows, ref spearheadPath));
                        aiGroup.SpearheadPath = spearheadPath;
                        (ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(aiGroup);
                    }
                }
            }
        }
        else
        {
            // Accumulates the path areas of earlier spearhead agents. It is passed as bypassAreas
            // so each later agent's path is computed with those areas in the list.
            List<int> allBypasses = new List<int>();
            foreach (AIAgent agent in Script.AgentsOffensiveSpearhead)
            {
                // Collected separately and merged only after the agent's groups are done, so an
                // agent's own path never becomes a bypass for its own groups.
                List<int> newBypasses = new List<int>();
                List<int> spearheadPath = null;
                foreach (Group group in agent.Groups.Where(x => x.AIGroup == null).ToList())
                {
                    AIGroup aiGroup = new AIGroup(agent, group, lastState = "Hold", "Path: Direct", null, null);
                    aiGroup.Transitions.AddRange(MainTransitions_OffensiveSpearhead(agent, group, ref lastState, AIData.DijkstraAvoidNarrows, ref spearheadPath, allBypasses));
                    aiGroup.SpearheadPath = spearheadPath;
                    if (spearheadPath != null)
                    {
                        // Each group adds the same shared path again. The Distinct call below
                        // removes the repeats.
                        newBypasses.AddRange(spearheadPath);
                    }
                    (ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(aiGroup);
                }
                allBypasses.AddRange(newBypasses);
                // Reassigned to a new list, so the next agent receives the merged, duplicate-free
                // set.
                allBypasses = allBypasses.Distinct().ToList();
            }
        }

        foreach (AIAgent agent in Script.AgentsOffensiveReserve)
        {
            // Assigns reserve groups to the target agent's groups in round-robin order. For
            // example, 5 reserve groups against 2 target groups map to target indices 0,1,0,1,0.
            int index = 0;
            foreach (Group group in agent.Groups.Where(x => x.AIGroup == null).ToList())
            {
                Group targetGroup = agent.TargetAgent.Groups[index];
                AIGroup aiGroup = new AIGroup(agent, group, lastState = "Hold", null, null, targetGroup.Name);
                aiGroup.Transitions.AddRange(MainTransitions_OffensiveReserve(group, targetGroup, ref lastState));
                (ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(aiGroup);
                index++;
                if (index >= agent.TargetAgent.Groups.Count)
                {
                    index = 0;
                }
            }
        }

        foreach (AIAgent agent in Script.AgentsOffensiveFrontline)
        {
            foreach (Group group in agent.Groups.Where(x => x.AIGroup == null).ToList())
            {
                AIGroup aiGroup = new AIGroup(agent, group, lastState = "Hold", null, null, null);
                aiGroup.Transitions.AddRange(MainTransitions_OffensiveFrontline(agent, group, false, ref lastState));
                (ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(aiGroup);
                // After the game has started, a frontline group is put straight into DefendAttack
                // on its first target area, without waiting for the script to move it out of
                // "Hold".
                if (!ScenarioData.IsGameStart())
                {
                    group.SetAICurrentState("DefendAttack " + agent.TargetAreas[0].Name, "");
                }
            }
        }
    }

    /// <summary>
    /// Builds a spearhead script. The first path entry is the starting area and is skipped. Each
    /// later area adds an "Attack" step. The first step has no trigger, and each further step waits
    /// for the exit trigger of the area before it. For the path [A,B,C]: Hold→Attack B at once,
    /// then Attack B→Attack C once B's exit trigger is met, then Attack C→Defend target once the
    /// target's exit trigger is met. Objective counterattack and retreat transitions are added
    /// after that.
    /// </summary>
    private static List<AITransition> MainTransitions_OffensiveSpearhead(AIAgent agent, Group group, ref string lastState, Dijkstra.Graph preferGraph, ref List<int> spearheadPath, List<int> bypassAreas = null)
    {
        List<AITransition> transitions = new List<AITransition>();
        AIArea area;
        AIArea altArea = null;

        // Computed only for the first group of an agent. At game start the agent's precomputed
        // TempSpearheadPath is used, and no search is run.
        if (spearheadPath == null)
        {
            spearheadPath = ScenarioData.IsGameStart() ? agent.TempSpearheadPath : GetSpearheadPath(agent, group, preferGraph, bypassAreas);
        }

        AIArea targetArea = agent.TargetAreas[0];

        // For a Tobruk target the path ends at the siege entrance's entry area, as
        // GetSpearheadPath sets it. The walk also stops before any Tobruk area so the siege steps
        // can take over.
        if (TobrukAreas.Contains(targetArea))
        {
            if (spearheadPath != null)
            {
                for (int i = 1; i < spearheadPath.Count; i++)
                {
                    area = AIData.GetArea(spearheadPath[i]);
                    if (TobrukAreas.Contains(area))
                    {
                        break;
                    }
                    // The assignment inside the initializer updates lastState, so the next
                    // transition starts from this Attack state.
                    transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = "Attack " + area.Name, Trigger = i > 1 ? GetExitTrigger(altArea) : null });
                    altArea = area;
                }
            }
            // nullTrigger is true when no Attack step was added, so the siege starts straight from
            // the current state without waiting on an area's exit.
            transitions.AddRange(Transitions_Siege(targetArea, ref lastState, ref altArea, transitions.Count == 0));
        }
        else
        {
            if (spearheadPath != null)
            {
                for (int i = 1; i < spearheadPath.Count; i++)
                {
                    area = AIData.GetArea(spearheadPath[i]);
                    transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = "Attack " + area.Name, Trigger = i > 1 ? GetExitTrigger(altArea) : null });
                    altArea = area;
                }
            }
        }

        // With a null path there are no Attack steps, so this Defend transition leaves "Hold"
        // directly once the target area's exit trigger is met.
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = CheckTobrukOrder("Defend " + targetArea.Name), Trigger = GetExitTrigger(targetArea) });
        transitions.AddRange(Transitions_ObjectiveCounterattack(targetArea, ref lastState));
        // excludeArea is the target, so a group already in its "Defend" state for the target is
        // not sent into a low-morale retreat.
        transitions.AddRange(Transitions_Retreat(group, targetArea, true, false));

        return transitions;
    }

    private static List<int> GetSpearheadPath(AIAgent agent, Group group, Dijkstra.Graph preferGraph, List<int> bypassAreas = null)
    {
        // Before the game starts, groups have no current area yet, so the agent's first starting
        // area is used as the origin.
        int fromArea = ScenarioData.IsGameStart() ? agent.StartingAreaList[0].Id : group.CurrentAreas[0].Id;
        int toArea = agent.TargetAreas[0].Id;
        if (TobrukAreas.Contains(agent.TargetAreas[0]))
        {
            // A group already on the entry area keeps the real Tobruk target as its destination.
            // Otherwise the destination becomes the entry area.
            if (GetSelectedEntrance().EntryArea.Id != fromArea)
            {
                toArea = GetSelectedEntrance().EntryArea.Id;
            }
        }
        return AIOpsManager.CalculateMissionPath(group, fromArea, toArea, preferGraph, bypassAreas);
    }

    /// <summary>
    /// Adds three siege transitions. The first enters the SiegeAttack state. The second moves to
    /// Attack target once the group is in the target area and every fort hex of the entrance is
    /// friendly. The third falls back to SiegeAttack when the group is outside all Tobruk areas and
    /// the forts are not friendly. The third leaves lastState at "Attack target", so later builders
    /// chain from that state.
    /// </summary>
    private static List<AITransition> Transitions_Siege(AIArea targetArea, ref string lastState, ref AIArea lastArea, bool nullTrigger)
    {
        List<AITransition> transitions = new List<AITransition>();
        AISiegeEntrance siegeEntrance = GetSelectedEntrance();

        string siegeState = string.Format("SiegeAttack '{0}' {1} {2}",
            siegeEntrance.Name,
            siegeEntrance.EntryArea.Name,
            AreasToString(siegeEntrance.TargetAreas));
        // lastArea is the last area attacked on the path, so the siege begins once that area is
        // cleared.
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = siegeState, Trigger = nullTrigger ? null : GetExitTrigger(lastArea) });

        List<string> siegeEntranceTrigger = new List<string> { "Group InArea " + targetArea.Name };
        foreach (HexMap.HexCoordinates fortHex in siegeEntrance.FortHexes)
        {
            siegeEntranceTrigger.Add("Fort IsFriendly " + Util.HexToString(fortHex));
        }
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = "Attack " + targetArea.Name, Trigger = siegeEntranceTrigger });

        List<string> siegeExitTrigger = new List<string> { "Group NotInArea " + AreasToString(TobrukAreas) };
        foreach (HexMap.HexCoordinates fortHex in siegeEntrance.FortHexes)
        {
            siegeExitTrigger.Add("Fort NotFriendly " + Util.HexToString(fortHex));
        }
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = siegeState, Description = "SiegeAttack exit", Trigger = siegeExitTrigger });

        return transitions;
    }

    /// <summary>
    /// Wraps a single area so both overloads build the same kind of condition list.
    /// </summary>
    private static List<string> GetExitTrigger(AIArea area)
    {
        return GetExitTrigger(new List<AIArea> { area });
    }

    /// <summary>
    /// Builds the condition list for leaving an area step. It starts with one group-position
    /// condition: InCenterArea for a single area, or InArea over the joined names for several.
    /// Then, for each area, it adds that no enemy is present and that every objective is friendly,
    /// together with every supply source and airfield not flagged IsEntry.
    /// </summary>
    private static List<string> GetExitTrigger(List<AIArea> areaList)
    {
        List<string> exitTriggerList = new List<string>();

        if (areaList.Count == 1)
        {
            exitTriggerList.Add(string.Format("Group InCenterArea {0}", areaList[0].Name));
        }
        else
        {
            exitTriggerList.Add(string.Format("Group InArea {0}", AreasToString(areaList)));
        }

        foreach (AIArea area in areaList)
        {
            exitTriggerList.Add(string.Format("Enemy NotInArea {0}", area.Name));

            foreach (Objective objective in area.Objectives)
            {
                exitTriggerList.Add(string.Format("Objective IsFriendly '{0}'", objective.ObjectiveName));
            }
            foreach (SupplySource supplySource in area.SupplySources.Where(x => x.IsEntry == false).ToList())
            {
                exitTriggerList.Add(string.Format("SupplySource IsFriendly '{0}'", supplySource.SupplySourceName));
            }
            foreach (Airfield airfield in area.Airfields.Where(x => x.IsEntry == false).ToList())
            {
                exitTriggerList.Add(string.Format("Airfield IsFriendly '{0}'", airfield.AirfieldName));
            }
        }
        return exitTriggerList;
    }

    private static List<AITransition> MainTransitions_OffensiveReserve(Group group, Group targetGroup, ref string lastState)
    {
        List<AITransition> transitions = new List<AITransition>();

        // A reserve has only one main step: it follows its assigned group by name from "Hold",
        // with no trigger.
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = string.Format("Follow '{0}'", targetGroup.Name) });
        // No area is excluded, so the low-morale retreat also gets no NotState condition.
        transitions.AddRange(Transitions_Retreat(group, null, true, false));

        return transitions;
    }

    private static List<AITransition> MainTransitions_OffensiveFrontline(AIAgent agent, Group group, bool isConsolidating, ref string lastState)
    {
        List<AITransition> transitions = new List<AITransition>();

        // Kept separate from lastState because the feint and Tobruk-check branches both start from
        // this defend state, not from wherever lastState ends.
        string defendState = CheckTobrukOrder("Defend " + AreasToString(agent.TargetAreas));
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = defendState });
        transitions.AddRange(Transitions_Counterattack(agent.TargetAreas, ref lastState, false, true));

        // Feints are added only when no target area is an objective or Tobruk area and none is
        // Bardia. The null check lets scenarios without a Bardia area pass.
        if (!agent.TargetAreas.Intersect(ObjectiveAreas).Any() && !agent.TargetAreas.Intersect(TobrukAreas).Any())
        {
            if (BardiaArea == null || !agent.TargetAreas.Contains(BardiaArea))
            {
                transitions.AddRange(Transitions_FeintAttack(agent, defendState, ref lastState));
            }
        }

        // Runs after the feint builder, so "Tobruk check 2" may start from the state the feint
        // steps left in lastState.
        transitions.AddRange(Transitions_TobrukCheck(agent, defendState, ref lastState));
        transitions.AddRange(Transitions_Retreat(group, null, true, isConsolidating));

        return transitions;
    }

    private static List<AITransition> Transitions_Counterattack(AIArea targetArea, ref string lastState, bool addDelay = false, bool defendAttack = false)
    {
        return Transitions_Counterattack(new List<AIArea> { targetArea }, ref lastState, addDelay, defendAttack);
    }

    /// <summary>
    /// Adds an attack-out-and-return pair. The first transition fires on visible enemies in the
    /// areas and carries the counterattack trigger slots. The second returns to the state saved in
    /// prevState once the areas' exit trigger is met. An empty area list adds nothing and leaves
    /// lastState unchanged.
    /// </summary>
    private static List<AITransition> Transitions_Counterattack(List<AIArea> targetAreas, ref string lastState, bool addDelay = false, bool defendAttack = false)
    {
        List<AITransition> transitions = new List<AITransition>();

        if (targetAreas.Count == 0) { return transitions; }

        // Saved before the first transition changes lastState, so the exit transition can restore
        // the defend state it came from.
        string prevState = lastState;

        GetCounterattackTriggers(targetAreas, out List<string> triggerA, out List<string> triggerB, out List<string> triggerC, out List<string> triggerD, out List<string> triggerE);

        transitions.Add(new AITransition()
        {
            BeforeState = lastState,
            AfterState = lastState = CheckTobrukOrder((defendAttack ? "DefendAttack " : "Attack ") + AreasToString(targetAreas)),
            Delay = addDelay ? "60 180" : null,
            Description = "Counterattack",
            Trigger = new List<string> { "Enemy InAreaVisible " + AreasToString(targetAreas) },
            Trigger2 = triggerA,
            Trigger3 = triggerB,
            Trigger4 = triggerC,
            Trigger5 = triggerD,
            Trigger6 = triggerE
        });
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = prevState, Description = "Counterattack exit", Trigger = GetExitTrigger(targetAreas) });
        return transitions;
    }

    /// <summary>
    /// Fills up to five single-condition trigger slots in a fixed order: objectives first, then
    /// non-entry supply sources, then non-entry airfields. Each condition takes the first empty
    /// slot, and any beyond five are dropped. For example, 2 objectives and 4 supply sources fill A
    /// and B with objectives and C to E with the first three supply sources, and the fourth supply
    /// source is ignored. Unused slots stay null.
    /// </summary>
    private static void GetCounterattackTriggers(List<AIArea> targetAreas, out List<string> triggerA, out List<string> triggerB, out List<string> triggerC, out List<string> triggerD, out List<string> triggerE, bool includeObjectives = true, bool includeSupplySources = true, bool includeAirfields = true)
    {
        triggerA = null;
        triggerB = null;
        triggerC = null;
        triggerD = null;
        triggerE = null;

        // The flags let callers limit the slots to certain kinds. The objective counterattack
        // passes only objectives.
        if (includeObjectives)
        {
            foreach (AIArea targetArea in targetAreas)
            {
                foreach (Objective objective in targetArea.Objectives)
                {
                    if (triggerA == null)
                    {
                        triggerA = new List<string> { string.Format("Objective IsEnemy '{0}'", objective.ObjectiveName) };
                    }
                    else if (triggerB == null)
                    {
                        triggerB = new List<string> { string.Format("Objective IsEnemy '{0}'", objective.ObjectiveName) };
                    }
                    else if (triggerC == null)
                    {
                        triggerC = new List<string> { string.Format("Objective IsEnemy '{0}'", objective.ObjectiveName) };
                    }
                    else if (triggerD == null)
                    {
                        triggerD = new List<string> { string.Format("Objective IsEnemy '{0}'", objective.ObjectiveName) };
                    }
                    else if (triggerE == null)
                    {
                        triggerE = new List<string> { string.Format("Objective IsEnemy '{0}'", objective.ObjectiveName) };
                    }
                }
            }
        }

        if (includeSupplySources)
        {
            foreach (AIArea targetArea in targetAreas)
            {
                foreach (SupplySource supplySource in targetArea.SupplySources.Where(x => x.IsEntry == false).ToList())
                {
                    if (triggerA == null)
                    {
                        triggerA = new List<string> { string.Format("SupplySource IsEnemy '{0}'", supplySource.SupplySourceName) };
                    }
                    else if (triggerB == null)
                    {
                        triggerB = new List<string> { string.Format("SupplySource IsEnemy '{0}'", supplySource.SupplySourceName) };
                    }
                    else if (triggerC == null)
                    {
                        triggerC = new List<string> { string.Format("SupplySource IsEnemy '{0}'", supplySource.SupplySourceName) };
                    }
                    else if (triggerD == null)
                    {
                        triggerD = new List<string> { string.Format("SupplySource IsEnemy '{0}'", supplySource.SupplySourceName) };
                    }
                    else if (triggerE == null)
                    {
                        triggerE = new List<string> { string.Format("SupplySource IsEnemy '{0}'", supplySource.SupplySourceName) };
                    }
                }
            }
        }

        if (includeAirfields)
        {
            foreach (AIArea targetArea in targetAreas)
            {
                foreach (Airfield airfield in targetArea.Airfields.Where(x => x.IsEntry == false).ToList())
                {
                    if (triggerA == null)
                    {
                        triggerA = new List<string> { string.Format("Airfield IsEnemy '{0}'", airfield.AirfieldName) };
                    }
                    else if (triggerB == null)
                    {
                        triggerB = new List<string> { string.Format("Airfield IsEnemy '{0}'", airfield.AirfieldName) };
                    }
                    else if (triggerC == null)
                    {
                        triggerC = new List<string> { string.Format("Airfield IsEnemy '{0}'", airfield.AirfieldName) };
                    }
                    else if (triggerD == null)
                    {
                        triggerD = new List<string> { string.Format("Airfield IsEnemy '{0}'", airfield.AirfieldName) };
                    }
                    else if (triggerE == null)
                    {
                        triggerE = new List<string> { string.Format("Airfield IsEnemy '{0}'", airfield.AirfieldName) };
                    }
                }
            }
        }
    }

    private static List<AITransition> Transitions_ObjectiveCounterattack(AIArea objectiveArea, ref string lastState, bool addDelay = false)
    {
        return Transitions_ObjectiveCounterattack(new List<AIArea> { objectiveArea }, ref lastState, addDelay);
    }

    /// <summary>
    /// Unlike Transitions_Counterattack, this has no enemy-visible condition. The first transition
    /// is triggered only by objective slots set to IsEnemy. An area list with no objectives gives a
    /// transition whose trigger slots are all null.
    /// </summary>
    private static List<AITransition> Transitions_ObjectiveCounterattack(List<AIArea> objectiveAreas, ref string lastState, bool addDelay = false)
    {
        List<AITransition> transitions = new List<AITransition>();

        if (objectiveAreas.Count == 0) { return transitions; }

        string prevState = lastState;

        GetCounterattackTriggers(objectiveAreas, out List<string> triggerA, out List<string> triggerB, out List<string> triggerC, out List<string> triggerD, out List<string> triggerE, true, false, false);

        transitions.Add(new AITransition()
        {
            BeforeState = lastState,
            AfterState = lastState = CheckTobrukOrder("DefendAttack " + AreasToString(objectiveAreas)),
            Delay = addDelay ? "60 180" : null,
            Description = "ObjectiveCounterattack",
            Trigger = triggerA,
            Trigger2 = triggerB,
            Trigger3 = triggerC,
            Trigger4 = triggerD,
            Trigger5 = triggerE
        });
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = prevState, Description = "ObjectiveCounterattack exit", Trigger = GetExitTrigger(objectiveAreas) });
        return transitions;
    }

    /// <summary>
    /// Picks the first adjacent area, found by scanning the target areas and their links in order,
    /// for which AIData.HasBC holds for the side that is not on the offensive. If none is found, it
    /// returns no transitions.
    /// </summary>
    private static List<AITransition> Transitions_FeintAttack(AIAgent agent, string initialState, ref string lastState)
    {
        List<AITransition> transitions = new List<AITransition>();
        AIArea bcArea = null;

        foreach (AIArea targetArea in agent.TargetAreas)
        {
            foreach (AILink link in targetArea.Links)
            {
                if (AIData.HasBC(!ScenarioData.AxisOffensive, link.AdjacentArea))
                {
                    bcArea = link.AdjacentArea;
                    // This break only leaves the link loop. The check below also ends the outer
                    // loop on the first match.
                    break;
                }
            }
            if (bcArea != null)
            {
                break;
            }
        }

        if (bcArea == null)
        {
            return transitions;
        }

        // Schedules feints on random days from the game start date through the end date. Unity's
        // integer Random.Range excludes its upper bound, so each gap is 2, 3 or 4 days. For
        // example, start day 0 with gaps 3 and 2 gives feints on days 0, 3 and 5.
        for (DateTime day = ScenarioData.GameStartTime; day.Date <= ScenarioData.GameEndTime.Date; day = day.AddDays(UnityEngine.Random.Range(2, 5)))
        {
            // Every feint starts from the defend state, not the chained state, and needs morale
            // losses below 10 on that date.
            transitions.Add(new AITransition() { BeforeState = initialState, AfterState = lastState = "Attack " + bcArea.Name, Description = "Feint attack", Trigger = new List<string> { "Date Equals " + day.ToString("yyyy-MM-dd"), "Group MoraleLossesBelow 10" } });
        }

        // A single exit serves all the feint dates. It leads to DefendAttack on the target areas
        // once morale losses exceed 25.
        transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = CheckTobrukOrder("DefendAttack " + AreasToString(agent.TargetAreas)), Description = "Feint attack exit", Trigger = new List<string> { "Group MoraleLossesAbove 25" } });

        return transitions;
    }

    /// <summary>
    /// Looks for an adjacent area whose name contains "Tobruk" and for which HasBC holds for the
    /// defending side. If none is found, it adds nothing.
    /// </summary>
    private static List<AITransition> Transitions_TobrukCheck(AIAgent agent, string initialState, ref string lastState)
    {
        List<AITransition> transitions = new List<AITransition>();

        AIArea bcArea = null;

        foreach (AIArea targetArea in agent.TargetAreas)
        {
            foreach (AILink link in targetArea.Links)
            {
                if (link.AdjacentArea.Name.Contains("Tobruk") && AIData.HasBC(!ScenarioData.AxisOffensive, link.AdjacentArea))
                {
                    bcArea = link.AdjacentArea;
                    break;
                }
            }
            if (bcArea != null)
            {
                break;
            }
        }

        if (bcArea == null)
        {
            return transitions;
        }

        string trigger = null;

        // Only these four first-target names get a rectangle trigger. For any other name the first
        // Tobruk check transition is skipped.
        if (agent.TargetAreas[0].Name == "Amud")
        {
            trigger = "Enemy InsideRectBelow 3 41,55 43,52";
        }
        else if (agent.TargetAreas[0].Name == "Adem")
        {
            trigger = "Enemy InsideRectBelow 3 38,54 40,52";
        }
        else if (agent.TargetAreas[0].Name == "Acroma")
        {
            trigger = "Enemy InsideRectBelow 3 33,57 35,55";
        }
        else if (agent.TargetAreas[0].Name == "Mrassas")
        {
            trigger = "Enemy InsideRectBelow 3 33,61 36,59";
        }

        if (trigger != null)
        {
            // Starts from the defend state and combines the morale-loss condition with the
            // rectangle condition chosen above.
            transitions.Add(new AITransition() { BeforeState = initialState, AfterState = lastState = "Attack " + bcArea.Name, Description = "Tobruk check", Trigger = new List<string> { "Group MoraleLossesBelow 0", trigger } });
        }

        // When the adjacent area is not exactly "Tobruk", a second step leads on to "Attack
        // Tobruk" once that area's exit trigger is met. Its BeforeState is whatever lastState
        // holds at this point.
        if (bcArea.Name != "Tobruk")
        {
            transitions.Add(new AITransition() { BeforeState = lastState, AfterState = lastState = "Attack Tobruk", Description = "Tobruk check 2", Trigger = GetExitTrigger(bcArea) });
        }

        return transitions;
    }

    /// <summary>
    /// Adds a retreat from an empty BeforeState and a return to "OldState". Retreat fires when the
    /// non-routed count falls below the number of stacks with artillery, or, as a second trigger,
    /// on the low-morale conditions. For example, with 2 artillery stacks the condition is "Group
    /// NonRoutedBelow 2".
    /// </summary>
    private static List<AITransition> Transitions_Retreat(Group group, AIArea excludeArea, bool lowMoraleRetreat, bool isConsolidating)
    {
        List<AITransition> transitions = new List<AITransition>();

        int numArtillery = group.Stacks.Where(x => x.HasArtillery()).Count();

        List<string> lowMoraleTrigger = null;
        if (lowMoraleRetreat)
        {
            lowMoraleTrigger = new List<string>
            {
                "Timer Before " + ScenarioData.GameEndTime.AddDays(-1).ToString("yyyy-MM-dd") + " 23:59:59",
                "Group MoraleBelow 25",
                "Enemy BCAboveOwn"
            };
            if (excludeArea != null)
            {
                lowMoraleTrigger.Add("Group NotState 'Defend " + excludeArea.Name + "'");
            }
        }

        transitions.Add(new AITransition() { BeforeState = "", AfterState = "Retreat", Trigger = new List<string> { "Group NonRoutedBelow " + numArtillery.ToString() }, Trigger2 = lowMoraleTrigger });

        List<string> retreatTrigger = new List<string>
        {
            "Group RoutedBelow 0"
        };
        if (isConsolidating)
        {
            // A consolidating group also waits until one day after the current game time before it
            // leaves the retreat.
            retreatTrigger.Add("Timer After " + ScenarioData.GameTime.AddDays(1).ToString("yyyy-MM-dd"));
        }

        transitions.Add(new AITransition() { BeforeState = "Retreat", AfterState = "OldState", Trigger = retreatTrigger });


        return transitions;
    }
}
