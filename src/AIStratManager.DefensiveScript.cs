/*
 * Builds the defending side's AI agents from groups that have no AIGroup yet, then turns each
 * agent's groups into AIGroup state machines made of chained transitions. CreateDefensiveAgents
 * fills the Script agent lists and ends with AgentsCleanup; GenerateScriptDefensive then reads
 * those lists, threading a state string by ref through the MainTransitions helpers so each
 * transition starts where the previous one ended. Everything shares the static Script,
 * ScenarioData, AIData, ObjectiveAreas and TobrukAreas. LoadScript rebuilds a saved script by
 * resolving stored names back to live areas and agents, and ApplyScriptAttributes edits the area
 * map and area links from text commands.
 */
using System.Collections.Generic;
using System.Linq;
using HexMap;
using UnityEngine;

public static partial class AIStratManager
{
    /// <summary>
    /// The defender is whichever side's IsAxis differs from AxisOffensive. Shuffling the static and
    /// mobile groups makes the order in which groups claim agents, and later objectives, vary
    /// between runs.
    /// </summary>
    private static void CreateDefensiveAgents()
    {
        // Initialize useful lists
        var defObjectiveGroups = ScenarioData.Groups
            .Where(x => x.IsAxis != ScenarioData.AxisOffensive && !x.IsMobile && x.AIGroup == null).ToList().Shuffle();
        var defMobileGroups = ScenarioData.Groups
            .Where(x => x.IsAxis != ScenarioData.AxisOffensive && x.IsMobile && x.AIGroup == null).ToList().Shuffle();
        var defPositionGroups = new List<Group>();
        var defPositionGroups2 = new List<Group>();

        // Create defensive agents, which are: Objective, Position, and Mobile
        foreach (var group in defObjectiveGroups)
        {
            // A group whose current areas match an existing objective or position agent's target
            // areas, as judged by IsListEqual, joins that agent instead of creating a new one.
            var sameAgent = Script.AgentsDefensiveObjective.Union(Script.AgentsDefensivePosition).Where(x =>
                Util.IsListEqual(x.TargetAreas, group.CurrentAreas)).FirstOrDefault();
            if (sameAgent != null)
            {
                sameAgent.Groups.Add(group);
                continue;
            }

            var objectives = new List<Objective>();
            foreach (var area in group.CurrentAreas) objectives.AddRange(area.Objectives);

            // A group standing on any objective becomes an objective agent named after the first
            // objective found; otherwise it becomes a position agent named after its first current
            // area, so CurrentAreas must not be empty.
            if (objectives.Count > 0)
            {
                Script.AgentsDefensiveObjective.Add(new AIAgent(
                    GetAgentName(AIAgentType.DefensiveObjective, objectives[0].ObjectiveName), null,
                    isAxis: !ScenarioData.AxisOffensive,
                    agentType: AIAgentType.DefensiveObjective,
                    targetObjectives: objectives,
                    targetAreas: group.CurrentAreas,
                    startingAreaList: group.CurrentAreas,
                    groups: new List<Group> { group }));
                defPositionGroups.Add(group);
            }
            else
            {
                Script.AgentsDefensivePosition.Add(new AIAgent(
                    GetAgentName(AIAgentType.DefensivePosition, group.CurrentAreas[0].Name), null,
                    isAxis: !ScenarioData.AxisOffensive,
                    agentType: AIAgentType.DefensivePosition,
                    targetAreas: group.CurrentAreas,
                    startingAreaList: group.CurrentAreas,
                    groups: new List<Group> { group }));
                // Groups sitting on no objective form the pool that the objective-coverage pass
                // below draws from.
                defPositionGroups2.Add(group);
            }
        }

        foreach (var group in defMobileGroups)
        {
            var sameAgent = Script.AgentsDefensiveMobile.Where(x => Util.IsListEqual(x.TargetAreas, group.CurrentAreas))
                .FirstOrDefault();
            if (sameAgent != null)
            {
                sameAgent.Groups.Add(group);
                continue;
            }

            // Mobile groups with matching target areas were merged above, so each new mobile agent
            // starts with exactly one group.
            Script.AgentsDefensiveMobile.Add(new AIAgent(
                GetAgentName(AIAgentType.DefensiveMobile, group.CurrentAreas[0].Name), null,
                isAxis: !ScenarioData.AxisOffensive,
                agentType: AIAgentType.DefensiveMobile,
                targetAreas: group.CurrentAreas,
                startingAreaList: group.CurrentAreas,
                groups: new List<Group> { group }));
        }

        // Each defending objective that no objective agent targets yet gets the nearest unlocked
        // pooled group, measured with DijkstraStandard. That group then guards the single area
        // holding the objective's hex.
        foreach (var objective in ScenarioData.Objectives.Where(x => x.IsAxis != ScenarioData.AxisOffensive).ToList()
                     .Shuffle())
        {
            if (Script.AgentsDefensiveObjective.Where(x => x.TargetObjectives.Contains(objective)).FirstOrDefault() !=
                null)
                continue;

            var objectiveArea = AIData.GetAreaForHex(objective.Hex);
            AIData.GetClosest_Group2Area(objectiveArea, defPositionGroups2.Where(x => !x.IsLocked).ToList(),
                AIData.DijkstraStandard, out var closestGroup, out var distance);
            // With no unlocked group left in the pool, the objective stays uncovered.
            if (closestGroup == null) continue;

            var agent = Script.AgentsDefensivePosition.Where(x => x.Groups.Contains(closestGroup)).FirstOrDefault();
            if (agent != null)
            {
                // The group leaves its position agent and the pool, so each pooled group is
                // reassigned at most once; a position agent left with no groups is deleted by
                // AgentsCleanup.
                agent.Groups.Remove(closestGroup);
                defPositionGroups2.Remove(closestGroup);
                Script.AgentsDefensiveObjective.Add(new AIAgent(
                    GetAgentName(AIAgentType.DefensiveObjective, objective.ObjectiveName), null,
                    isAxis: !ScenarioData.AxisOffensive,
                    agentType: AIAgentType.DefensiveObjective,
                    targetObjectives: new List<Objective> { objective },
                    targetAreas: new List<AIArea> { objectiveArea },
                    startingAreaList: new List<AIArea> { objectiveArea },
                    groups: new List<Group> { closestGroup }));
            }
        }

        // Cleanup deletes agents emptied by the reassignment above, merges duplicates and
        // refreshes group priorities.
        AgentsCleanup();
    }

    /// <summary>
    /// Only groups still lacking an AIGroup get one, so repeated calls do not duplicate groups.
    /// Each new AIGroup goes to GroupsAX when the defender is Axis and to GroupsAL otherwise.
    /// </summary>
    private static void GenerateScriptDefensive()
    {
        string lastState;

        foreach (var agent in Script.AgentsDefensiveObjective.Union(Script.AgentsDefensivePosition))
        foreach (var group in agent.Groups.Where(x => x.AIGroup == null).ToList())
        {
            // The assignment inside the call resets lastState to "Hold" for every group, so each
            // group's chain starts from Hold.
            var groupAI = new AIGroup(agent, group, lastState = "Hold");
            groupAI.Transitions.AddRange(MainTransitions_DefensiveObjectivePosition(agent, group, ref lastState));
            (!ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(groupAI);
        }

        foreach (var agent in Script.AgentsDefensiveMobile)
        foreach (var group in agent.Groups.Where(x => x.AIGroup == null).ToList())
        {
            var groupAI = new AIGroup(agent, group, lastState = "Hold");
            groupAI.Transitions.AddRange(MainTransitions_DefensiveMobile(agent, group, ref lastState));
            (!ScenarioData.AxisOffensive ? Script.GroupsAX : Script.GroupsAL).Add(groupAI);
        }
    }

    // This script lets the AI decide what to do
    private static List<AITransition> MainTransitions_DefensiveObjectivePosition(AIAgent agent, Group group,
        ref string lastState)
    {
        var transitions = new List<AITransition>();
        // Assigning lastState inside the initializer makes the Defend order the BeforeState of the
        // next transitions. Example: target areas B and A give "Defend A B", unless a Tobruk area
        // is involved.
        transitions.Add(new AITransition
        {
            BeforeState = lastState, AfterState = lastState = CheckTobrukOrder("Defend " + AreasToString(agent.TargetAreas))
        });
        // Only target areas that are also objective areas get counterattack transitions, so a
        // position agent guarding no objective only defends and retreats.
        var objectiveAreas = ObjectiveAreas.Intersect(agent.TargetAreas).ToList();
        transitions.AddRange(Transitions_ObjectiveCounterattack(objectiveAreas, ref lastState, false));
        transitions.AddRange(Transitions_Retreat(group, null, false, false));
        return transitions;
    }

    /// <summary>
    /// A mobile group counterattacks its own target areas, then every friendly area linked to its
    /// first target area, then nearby objective areas not already covered. It ends with a retreat
    /// transition.
    /// </summary>
    private static List<AITransition> MainTransitions_DefensiveMobile(AIAgent agent, Group group, ref string lastState)
    {
        var transitions = new List<AITransition>();
        transitions.Add(new AITransition
        {
            BeforeState = lastState, AfterState = lastState = CheckTobrukOrder("Defend " + AreasToString(agent.TargetAreas))
        });

        var counterattackedAreas = new List<AIArea>();
        transitions.AddRange(Transitions_Counterattack(agent.TargetAreas, ref lastState, false, false));
        counterattackedAreas.AddRange(agent.TargetAreas);
        foreach (var link in agent.TargetAreas[0].Links)
            if (IsFriendly(agent.IsAxis, link.AdjacentArea))
            {
                transitions.AddRange(Transitions_Counterattack(link.AdjacentArea, ref lastState, false, false));
                counterattackedAreas.Add(link.AdjacentArea);
            }

        // At game start only friendly objective areas qualify; later every objective area within
        // range does, whoever holds it.
        var allObjectives = !ScenarioData.IsGameStart();
        var objectiveAreas = ObjectiveAreas.Where(x =>
        {
            if (!allObjectives && !IsFriendly(agent.IsAxis, x)) return false;
            if (counterattackedAreas.Contains(x)) return false;
            // Range is the DijkstraClear distance between area ids, with 3 steps or fewer counting
            // as near the group's first current area.
            return Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraClear, x.Id,
                group.CurrentAreas[0].Id) <= 3;
        }).ToList();

        // When nothing nearby qualifies and none of the counterattacked areas is an objective,
        // every objective area is used, so the group always gets some objective to counterattack.
        if (objectiveAreas.Count == 0 &&
            !counterattackedAreas.Intersect(ObjectiveAreas).Any()) objectiveAreas = ObjectiveAreas.ToList();

        foreach (var area in objectiveAreas)
            transitions.AddRange(Transitions_ObjectiveCounterattack(area, ref lastState, false));

        transitions.AddRange(Transitions_Retreat(group, null, true, false));
        return transitions;
    }

    /// <summary>
    /// An area is unfriendly as soon as any objective, airfield or supply source in it belongs to
    /// the other side. Otherwise HasBC for the given side makes it friendly even if the enemy also
    /// qualifies. An area where neither side qualifies counts as friendly.
    /// </summary>
    private static bool IsFriendly(bool isAxis, AIArea area)
    {
        if (area.Objectives.Count > 0 && area.Objectives.Where(x => x.IsAxis != isAxis).Any()) return false;
        if (area.Airfields.Count > 0 && area.Airfields.Where(x => x.IsAxis != isAxis).Any()) return false;
        if (area.SupplySources.Count > 0 && area.SupplySources.Where(x => x.IsAxis != isAxis).Any()) return false;
        if (AIData.HasBC(isAxis, area)) return true;
        if (AIData.HasBC(!isAxis, area)) return false;
        return true;
    }

    /// <summary>
    /// Any Defend order that names a Tobruk area is rewritten to name every Tobruk area, so all
    /// groups defending there share one order. Example: "Defend A T1 B" with Tobruk areas T1 and T2
    /// becomes "Defend A B", then "Defend A B T1 T2".
    /// </summary>
    private static string CheckTobrukOrder(string entryOrder)
    {
        if (!entryOrder.Contains("Defend") && !entryOrder.Contains("DefendAttack")) return entryOrder;

        var changeOrder = false;
        foreach (var areaT in TobrukAreas)
            if (entryOrder.Contains(areaT.Name))
            {
                changeOrder = true;
                // Removing the name together with its trailing space keeps single spaces between
                // the names that remain; the second replace catches a name at the end of the
                // string.
                entryOrder = entryOrder.Replace(areaT.Name + " ", "");
                entryOrder = entryOrder.Replace(areaT.Name, "");
            }

        // TrimEnd drops a space left behind when the removed name was the last one.
        if (changeOrder) entryOrder = entryOrder.TrimEnd() + " " + AreasToString(TobrukAreas);
        return entryOrder;
    }

    /// <summary>
    /// Names are sorted, so the same set of areas always yields the same string. The list must hold
    /// at least one area, because the Substring drops the final character, which is the trailing
    /// space.
    /// </summary>
    private static string AreasToString(List<AIArea> areaList)
    {
        var order = "";
        foreach (var area in areaList.OrderBy(x => x.Name).ToList()) order += area.Name + " ";
        order = order.Substring(0, order.Length - 1);
        return order;
    }

    private static bool TobrukIsObjective()
    {
        // True when at least one Tobruk area is also an objective area.
        return ObjectiveAreas.Intersect(TobrukAreas).Count() > 0;
    }

    private static bool BardiaIsObjective()
    {
        return BardiaArea != null && ObjectiveAreas.Contains(BardiaArea);
    }

    private static bool AttackerCanReposition()
    {
        // Repositioning is allowed only at game start and only when the attacking side has at
        // least one starting area.
        return ScenarioData.StartingAreas.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Any() &&
               ScenarioData.IsGameStart();
    }

    /// <summary>
    /// A group may reposition only if it is unlocked and every stack stands on a starting hex; a
    /// group with no stacks passes.
    /// </summary>
    private static bool GroupCanReposition(Group group)
    {
        if (group.IsLocked) return false;
        foreach (var stack in group.Stacks)
            if (!IsInsideStartingArea(stack))
                return false;

        return true;
    }

    public static bool IsInsideStartingArea(Stack stack)
    {
        // Compares stack positions against the StartingHexes collection by value equality.
        return StartingHexes.Where(x => x.Equals(stack.HexCoord)).Any();
    }

    private static bool IsInsideTobruk(Group group)
    {
        var total = 0;
        var inside = 0;
        foreach (var stack in group.Stacks)
        {
            total++;
            if (TobrukAreas.Contains(stack.CurrentArea)) inside++;
        }

        // Integer division rounds the threshold down, so 2 of 5 stacks inside counts as inside
        // Tobruk. A group with no stacks gives 0 >= 0, which is true.
        return inside >= total / 2;
    }

    // Loads the script and re-assign accordingly any complex values, such as areas, agents, etc.
    public static void LoadScript()
    {
        // Agent links to areas and to other agents are stored in the save as names and resolved
        // below against the live AIData areas.
        Script = new AIScript(ScenarioData.SaveData.Script);

        var agentSaves = ScenarioData.SaveData.Script.AgentsOffensiveSpearhead
            .Union(ScenarioData.SaveData.Script.AgentsOffensiveReserve)
            .Union(ScenarioData.SaveData.Script.AgentsOffensiveFrontline)
            .Union(ScenarioData.SaveData.Script.AgentsDefensiveObjective)
            .Union(ScenarioData.SaveData.Script.AgentsDefensivePosition)
            .Union(ScenarioData.SaveData.Script.AgentsDefensiveMobile).ToList();
        var agents = Script.AgentsOffensiveSpearhead
            .Union(Script.AgentsOffensiveReserve)
            .Union(Script.AgentsOffensiveFrontline)
            .Union(Script.AgentsDefensiveObjective)
            .Union(Script.AgentsDefensivePosition)
            .Union(Script.AgentsDefensiveMobile).ToList();

        foreach (var agentSave in agentSaves)
        {
            // Agents are matched by Name across all six lists, so names must be unique. An
            // unmatched save entry leaves agent null and the next line throws.
            var agent = agents.Where(x => x.Name == agentSave.Name).FirstOrDefault();
            // The restored area lists follow AIData.AreaList order, not the order in the save.
            agent.TargetAreas = AIData.AreaList.Where(x => agentSave.TargetAreas.Contains(x.Name)).ToList();
            // The target agent is the first live agent whose name occurs inside the saved
            // TargetAgent string.
            agent.TargetAgent = agentSave.TargetAgent != null
                ? agents.Where(x => agentSave.TargetAgent.Contains(x.Name)).FirstOrDefault()
                : null;
            agent.StartingAreaList = AIData.AreaList.Where(x => agentSave.StartingAreaList.Contains(x.Name)).ToList();
        }

        // CheckScript runs only after every agent reference has been restored.
        Script.CheckScript();
    }

    private static AISiegeEntrance GetSelectedEntrance()
    {
        // Returns null when the attacking side has no selected-entrance attribute or no siege
        // entrance carries that name.
        var selected = Script.GetAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance");
        return selected != null ? AIData.SiegeEntrances.Where(x => x.Name == selected).FirstOrDefault() : null;
    }

    /// <summary>
    /// Each attribute of both sides is a command word followed by space-separated arguments that
    /// PopElement takes in order. Commands are tested with Contains in the order shown, and the
    /// first match wins.
    /// </summary>
    public static void ApplyScriptAttributes()
    {
        foreach (var att in Script.AttributesAX.Union(Script.AttributesAL))
            if (att.Contains("SetAreaTile"))
            {
                var args = AIOpsManager.CleanSpaces(att.Replace("SetAreaTile", ""));
                var area = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                var hex1 = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref args));
                // A third argument turns the command into a rectangle fill between the two hexes
                // instead of a single tile.
                var args2 = AIOpsManager.PopElement(ref args);

                if (args2 != null && args2 != "")
                {
                    var hex2 = AIOpsManager.HexFromString(args2);
                    SetAreaRect(GameGlobal.AreaMap, area, hex1, hex2);
                }
                else
                {
                    SetAreaTile(GameGlobal.AreaMap, area, hex1);
                }
            }
            else if (att.Contains("SetAreaCenter"))
            {
                var args = AIOpsManager.CleanSpaces(att.Replace("SetAreaCenter", ""));
                var area = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                var hex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref args));
                area.CentralHex = hex;
                area.CentralPosition = Util.Position(hex);
            }
            else if (att.Contains("SetAreaLink"))
            {
                var args = AIOpsManager.CleanSpaces(att.Replace("SetAreaLink", ""));
                var area1 = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                var area2 = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                // The link type is parsed by enum member name; Enum.Parse throws ArgumentException
                // for an unknown name.
                var type = (AILinkType)System.Enum.Parse(typeof(AILinkType), AIOpsManager.PopElement(ref args));

                // Links are stored per area, so each direction is updated on its own, and a
                // missing one is added. Setting LinkTypeOriginal as well makes the edited type the
                // new original.
                var link = area1.Links.Where(x => x.AdjacentArea == area2).FirstOrDefault();
                if (link != null)
                {
                    link.LinkType = type;
                    link.LinkTypeOriginal = type;
                }
                else
                {
                    area1.AddLink(type, area2);
                }

                link = area2.Links.Where(x => x.AdjacentArea == area1).FirstOrDefault();
                if (link != null)
                {
                    link.LinkType = type;
                    link.LinkTypeOriginal = type;
                }
                else
                {
                    area2.AddLink(type, area1);
                }
            }
            else if (att.Contains("DeleteAreaLink"))
            {
                // Removes the link in both directions; a direction that is already missing is
                // skipped.
                var args = AIOpsManager.CleanSpaces(att.Replace("DeleteAreaLink", ""));
                var area1 = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                var area2 = AIData.GetAreaByName(AIOpsManager.PopElement(ref args));
                var link = area1.Links.Where(x => x.AdjacentArea == area2).FirstOrDefault();
                if (link != null)
                    area1.Links.Remove(link);
                link = area2.Links.Where(x => x.AdjacentArea == area1).FirstOrDefault();
                if (link != null)
                    area2.Links.Remove(link);
            }
    }

    /// <summary>
    /// Searches the defensive lists, then the offensive ones, and returns the first agent holding
    /// the group, or null when none does.
    /// </summary>
    public static AIAgent GetAIAgent(Group group)
    {
        AIAgent agent = null;
        if (agent == null) agent = Script.AgentsDefensiveObjective.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        if (agent == null) agent = Script.AgentsDefensivePosition.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        if (agent == null) agent = Script.AgentsDefensiveMobile.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        if (agent == null)
            agent = Script.AgentsOffensiveSpearhead.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        if (agent == null)
            agent = Script.AgentsOffensiveReserve.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        if (agent == null)
            agent = Script.AgentsOffensiveFrontline.Where(x => x.Groups.Contains(group)).FirstOrDefault();
        return agent;
    }

    private static void SetAreaRect(HexMap.HexMap hexMap, AIArea area, HexCoordinates hex1, HexCoordinates hex2)
    {
        // Bounds are inclusive offset columns and rows, and the corners may come in any order.
        // Example: (2,5) and (4,3) fill columns 2 to 4 and rows 3 to 5, which is 9 tiles.
        for (var col = Mathf.Min(hex1.Col, hex2.Col); col <= Mathf.Max(hex1.Col, hex2.Col); col++)
        for (var row = Mathf.Min(hex1.Row, hex2.Row); row <= Mathf.Max(hex1.Row, hex2.Row); row++)
            SetAreaTile(hexMap, area, HexCoordinates.FromOffsetCoordinates(col, row));
    }

    /// <summary>
    /// Paints the hex with the tile already used by the area's central hex. If that hex has no
    /// tile, it scans the area map for a tile whose name is "Area" followed by the area's Id. If no
    /// tile is found, nothing changes.
    /// </summary>
    private static void SetAreaTile(HexMap.HexMap hexMap, AIArea area, HexCoordinates hex)
    {
        var areaTile = hexMap.GetTileAt(area.CentralHex);

        if (areaTile == null)
            for (var col = 0; col < MapManager.MapCols; col++)
            {
                for (var row = 0; row < MapManager.MapRows; row++)
                {
                    var tile = GameGlobal.AreaMap.GetTileAt(col, row);
                    if (tile != null && int.Parse(tile.name.Replace("Area", "")) == area.Id)
                    {
                        areaTile = tile;
                        // This break leaves only the row loop; the check after the row loop also
                        // ends the column loop.
                        break;
                    }
                }

                if (areaTile != null) break;
            }

        if (areaTile != null)
            hexMap.SetTileAt(hex, areaTile);
    }

    /// <summary>
    /// Empty agents are removed from every list first, then duplicate agents are joined within each
    /// list, and group priorities are updated last.
    /// </summary>
    private static void AgentsCleanup()
    {
        DeleteEmptyAgents(Script.AgentsOffensiveSpearhead);
        DeleteEmptyAgents(Script.AgentsOffensiveReserve);
        DeleteEmptyAgents(Script.AgentsOffensiveFrontline);
        DeleteEmptyAgents(Script.AgentsDefensiveObjective);
        DeleteEmptyAgents(Script.AgentsDefensivePosition);
        DeleteEmptyAgents(Script.AgentsDefensiveMobile);
        JoinDuplicateAgents(Script.AgentsOffensiveSpearhead);
        JoinDuplicateAgents(Script.AgentsOffensiveReserve);
        JoinDuplicateAgents(Script.AgentsOffensiveFrontline);
        JoinDuplicateAgents(Script.AgentsDefensiveObjective);
        JoinDuplicateAgents(Script.AgentsDefensivePosition);
        JoinDuplicateAgents(Script.AgentsDefensiveMobile);
        UpdateGroupPriority();
    }

    private static void DeleteEmptyAgents(List<AIAgent> agentList)
    {
        // Iterating backwards lets RemoveAt run without shifting the indices still to be visited.
        for (var i = agentList.Count - 1; i >= 0; i--)
            if (agentList[i].Groups.Count == 0)
                agentList.RemoveAt(i);
    }
}
