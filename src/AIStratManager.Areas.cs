/*
 * Moves groups between strategic AI agents and retargets agents to a new area or objective,
 * rebuilding each group's starting area and transitions. It also names agents uniquely, assigns
 * group priorities, works out which side controls each area from Dijkstra spreads, and reshapes
 * area borders at setup. Shared state lives in the static Script agent lists, the AIData area list
 * and grid, and the StartingAreas and StartingHexes lists that InitAreas fills. The border passes
 * read StartingHexes, so InitAreas has to run first. After any hex moves, each border pass
 * rebuilds the grid, the area hexes and the AI data, then runs InitAreas again.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using TMPro;
using System.ComponentModel;
using UnityEngine.UI;
using HexMap;

public static partial class AIStratManager
{
    //AI MODULAR CODE

    //transfers group from its current agent to a new agent for area consolidation
    private static void TransferGroup_PositionNew(Group group, AIArea targetArea)
    {
        // Passing null for the agent means every existing position agent counts as a name clash,
        // so a taken name gets a numbered suffix.
        string agentName = GetAgentName(AIAgentType.DefensivePosition, targetArea.Name, null);
        AIAgent agent = new AIAgent(
            agentName,
            null,
            ScenarioData.AxisOffensive,
            AIAgentType.DefensivePosition,
            null,
            new List<AIArea>() { targetArea },
            null,
            new List<AIArea>() { targetArea },
            new List<Group>() //groups will be added afterwards with proper constructors specific for groups
            );
        // The agent is registered in the position list before the group moves, so GetAgentName and
        // later scans of that list see it.
        Script.AgentsDefensivePosition.Add(agent);

        // The new agent starts with no groups, and this call moves the group in and resets its AI
        // state.
        TransferGroup_PositionExisting(group, agent);
    }
    /// <summary>
    /// Takes the group out of the agent GetAIAgent finds for it and appends it to targetAgent. It
    /// then resets the counter, starts the group from the target's first starting area and rebuilds
    /// its transitions. targetAgent.StartingAreaList must hold at least one area.
    /// </summary>
    private static void TransferGroup_PositionExisting(Group group, AIAgent targetAgent)
    {
        GetAIAgent(group).Groups.Remove(group);
        targetAgent.Groups.Add(group);

        // Resetting the consolidation counter restarts the group's count under its new agent.
        group.AIConsolidationCounter = 0;
        group.AIGroup.StartingAreaList.Clear();
        group.AIGroup.StartingAreaList.Add(targetAgent.StartingAreaList[0]);
        group.AIGroup.Transitions.Clear();
        // The tiebreaker goes in as "Hold" and comes back by ref, but it is not read afterwards;
        // the state is set from the Defend string below instead.
        string transitionTiebreaker = "Hold";
        // This runs after the group has been added to targetAgent.Groups, so the agent passed in
        // already includes it.
        group.AIGroup.Transitions.AddRange(MainTransitions_DefensiveObjectivePosition(targetAgent, group, ref transitionTiebreaker));
        // The state string is "Defend " followed by every target area of the agent, passed through
        // CheckTobrukOrder.
        group.SetAICurrentState(CheckTobrukOrder("Defend " + AreasToString(targetAgent.TargetAreas)));
    }
    //transfers group from consolidation pool to new agent
    private static void UpdateFrontlineArea(AIAgent agent, AIArea area)
    {
        //update agent
        agent.Name = GetAgentName(AIAgentType.OffensiveFrontline, area.Name, agent);
        // The name above is picked with this agent excluded from the clash check, so renaming it
        // to its own current area keeps its name without a suffix. Target and starting lists both
        // shrink to the single new area.
        agent.TargetAreas.Clear();
        agent.TargetAreas.Add(area);
        agent.StartingAreaList.Clear();
        agent.StartingAreaList.Add(area);

        //update groups
        foreach (Group group in agent.Groups)
        {
            // Every group of the agent is reset the same way: counter zeroed, starting area set to
            // the new area, frontline transitions rebuilt, and state set to "DefendAttack <area>".
            group.AIConsolidationCounter = 0;
            group.AIGroup.StartingAreaList.Clear();
            group.AIGroup.StartingAreaList.Add(area);
            group.AIGroup.Transitions.Clear();
            string transitionTiebreaker = "Hold";
            group.AIGroup.Transitions.AddRange(MainTransitions_OffensiveFrontline(agent, group, false, ref transitionTiebreaker));
            group.SetAICurrentState(CheckTobrukOrder("DefendAttack " + area.Name));
        }
    }
    //transfers group from consolidation pool to new agent
    private static void UpdatePositionArea(AIAgent agent, AIArea area)
    {
        //update agent
        agent.Name = GetAgentName(AIAgentType.DefensivePosition, area.Name, agent);
        // Same reset as the frontline version, but for a position agent: one target and starting
        // area, defensive transitions and a "Defend <area>" state.
        agent.TargetAreas.Clear();
        agent.TargetAreas.Add(area);
        agent.StartingAreaList.Clear();
        agent.StartingAreaList.Add(area);

        //update groups
        foreach (Group group in agent.Groups)
        {
            group.AIConsolidationCounter = 0;
            group.AIGroup.StartingAreaList.Clear();
            group.AIGroup.StartingAreaList.Add(area);
            group.AIGroup.Transitions.Clear();
            string transitionTiebreaker = "Hold";
            group.AIGroup.Transitions.AddRange(MainTransitions_DefensiveObjectivePosition(agent, group, ref transitionTiebreaker));
            group.SetAICurrentState(CheckTobrukOrder("Defend " + area.Name));
        }
    }
    /// <summary>
    /// Retargets a spearhead agent to a single objective. It starts from the area where the agent's
    /// stacks hold the most units, then rebuilds each group's transitions and spearhead path.
    /// </summary>
    private static void UpdateSpearheadObjective(AIAgent agent, Objective objective)
    {
        //get starting areas
        Dictionary<AIArea, int> dictStackCount = new Dictionary<AIArea, int>();
        // Sums unit counts per current area across every stack of every group. Example: stacks of
        // 3 in A, 2 in B and 2 in B give A=3 and B=4.
        foreach (Group group in agent.Groups)
        {
            foreach (Stack stack in group.Stacks)
            {
                AIArea area = stack.CurrentArea;
                if (dictStackCount.ContainsKey(area))
                {
                    dictStackCount[area] += stack.UnitCount;
                }
                else
                {
                    dictStackCount.Add(area, stack.UnitCount);
                }
            }
        }
        // In the example B wins with 4. On a tie the area entered first in group and stack order
        // wins, because OrderByDescending is stable. With no stacks at all the result is null.
        AIArea startingArea = dictStackCount.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault();
        
        //update agent
        agent.Name = GetAgentName(AIAgentType.OffensiveSpearhead, objective.ObjectiveName, agent);
        agent.TargetObjectives.Clear();
        agent.TargetObjectives.Add(objective);
        agent.TargetAreas.Clear();
        // The target area is the area that contains the objective's hex.
        agent.TargetAreas.Add(AIData.GetAreaForHex(objective.Hex));
        // The agent gets its own list here, and each group gets a separate new list at the end of
        // the loop.
        agent.StartingAreaList = new List<AIArea>() { startingArea };

        //update groups
        List<int> spearheadPath = null;
        // spearheadPath and pathList are declared outside the loop, so whatever one group's call
        // leaves in them is passed into the next group's call.
        List<int> pathList = new List<int>();
        foreach (Group group in agent.Groups)
        {
            group.AIConsolidationCounter = 0;
            group.AIGroup.Transitions.Clear();

            string transitionTiebreaker = "Hold";
            // Unlike the area updaters, the state is set to "Hold" before the transitions are
            // built.
            group.SetAICurrentState(transitionTiebreaker);
            group.AIGroup.Description = "Path: Direct";
            // Paths for the spearhead use the AIData.DijkstraAvoidNarrows graph.
            group.AIGroup.Transitions.AddRange(MainTransitions_OffensiveSpearhead(agent, group, ref transitionTiebreaker, AIData.DijkstraAvoidNarrows, ref spearheadPath, pathList));
            // This stores the reference held after this group's call; because the variable carries
            // across iterations, several groups may hold the same list instance.
            group.AIGroup.SpearheadPath = spearheadPath;
            group.AIGroup.StartingAreaList = new List<AIArea>() { startingArea };
        }
    }

    /// <summary>
    /// Builds "&lt;prefix&gt;&lt;name&gt;" for the agent type and checks it against that type's
    /// agent list. If it is taken, tries "(2)", "(3)" and so on. Example: with "Position_Bardia" in
    /// use, the result is "Position_Bardia(2)". Passing agent leaves that agent out of the check.
    /// </summary>
    private static string GetAgentName(AIAgentType agentType, string name, AIAgent agent = null)
    {
        List<AIAgent> agentList = null;
        string namePrefix = null;
        if (agentType == AIAgentType.OffensiveSpearhead)
        {
            namePrefix = "Spearhead_";
            agentList = Script.AgentsOffensiveSpearhead;
        }
        else if (agentType == AIAgentType.OffensiveReserve)
        {
            namePrefix = "Reserve_";
            agentList = Script.AgentsOffensiveReserve;
        }
        else if (agentType == AIAgentType.OffensiveFrontline)
        {
            namePrefix = "Frontline_";
            agentList = Script.AgentsOffensiveFrontline;
        }
        else if (agentType == AIAgentType.DefensiveObjective)
        {
            namePrefix = "Objective_";
            agentList = Script.AgentsDefensiveObjective;
        }
        else if (agentType == AIAgentType.DefensivePosition)
        {
            namePrefix = "Position_";
            agentList = Script.AgentsDefensivePosition;
        }
        else if (agentType == AIAgentType.DefensiveMobile)
        {
            namePrefix = "Mobile_";
            agentList = Script.AgentsDefensiveMobile;
        }
        // i=1 gives the bare name and i=2..100 add "(i)", so 100 candidates are tried in order.
        for (int i = 1; i <= 100; i++) //arbitrary large number
        {
            string agentName = string.Format("{0}{1}{2}", namePrefix, name, i > 1 ? "(" + i + ")" : "");
            if (agentList.Where(x => x != agent && x.Name == agentName).Any() == false)
            {
                return agentName;
            }
        }
        return namePrefix + name; //fallback option - won't ever happen because of arbitrary large number above, but just in case
    }
    


    /// <summary>
    /// Wraps Script in AIScriptSave, turns it into indented JSON with Unity's JsonUtility and
    /// strips empty entries. The text is written to a file named after the scenario in a fixed
    /// folder. File.WriteAllText replaces any existing file and throws if the folder does not
    /// exist.
    /// </summary>
    private static void SaveScript()
    {
        string path = @"C:\_StratManagerData\" + ScenarioData.ScenarioName + ".json";

        //write file
        AIScriptSave scriptSave = new AIScriptSave(Script);
        string text = JsonUtility.ToJson(scriptSave, true); //solution for pretty print: https://stackoverflow.com/questions/36239705/serialize-and-deserialize-json-and-json-array-in-unity
        text = Util.JsonRemoveEmpty(text); //get rid of empty data points (only non-empty data is AGS insignificant changes)
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// Offensive and defensive lists use the same bases: spearhead and objective 0, reserve and
    /// position 100, frontline and mobile 200.
    /// </summary>
    public static void UpdateGroupPriority()
    {
        UpdateGroupPriority2(Script.AgentsOffensiveSpearhead, 0);
        UpdateGroupPriority2(Script.AgentsOffensiveReserve, 100);
        UpdateGroupPriority2(Script.AgentsOffensiveFrontline, 200);
        UpdateGroupPriority2(Script.AgentsDefensiveObjective, 0);
        UpdateGroupPriority2(Script.AgentsDefensivePosition, 100);
        UpdateGroupPriority2(Script.AgentsDefensiveMobile, 200);
    }
    /// <summary>
    /// Priority is startingValue + 10*groupIndex + agentIndex. Example: base 100, agent j=2, group
    /// k=3 gives 132. With ten or more agents values repeat, e.g. j=10,k=0 and j=0,k=1 both give
    /// base+10.
    /// </summary>
    private static void UpdateGroupPriority2(List<AIAgent> agentList, int startingValue)
    {
        for (int j = 0; j < agentList.Count; j++)
        {
            AIAgent agent = agentList[j];
            for (int k = 0; k < agent.Groups.Count; k++)
            {
                agent.Groups[k].AIPriority = startingValue + (10 * k) + j;
            }
        }
    }

    /// <summary>
    /// Collects the areas each side holds through stacks, objectives, airfields and supply sources.
    /// Each area seeds a Dijkstra spread on a fresh copy of the DijkstraClear graph: 100 for Axis,
    /// -100 for Allies. Per node Axis keeps the maximum and Allies the minimum, and the two are
    /// summed. A positive sum sets InfluenceAxis true, a negative sum false, and zero null.
    /// </summary>
    private static void CalculateAreaInfluence()
    {
        List<AIArea> areasAxis = new List<Stack>(ScenarioData.Stacks).Where(x => x.IsAxis).Select(x => x.CurrentArea)
            .Union(new List<Objective>(ScenarioData.Objectives).Where(x => x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex)))
            .Union(new List<Airfield>(ScenarioData.Airfields).Where(x => x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex)))
            .Union(new List<SupplySource>(ScenarioData.SupplySources).Where(x => x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex))).ToList();
        // InitAreas fills StartingAreas from the offensive side's starting polygons, so they are
        // added only to the side that is attacking.
        if (ScenarioData.AxisOffensive)
        {
            areasAxis = areasAxis.Union(StartingAreas).ToList();
        }
        areasAxis = areasAxis.Distinct().ToList();
        List<AIArea> areasAllies = new List<Stack>(ScenarioData.Stacks).Where(x => !x.IsAxis).Select(x => x.CurrentArea)
            .Union(new List<Objective>(ScenarioData.Objectives).Where(x => !x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex))).
            Union(new List<Airfield>(ScenarioData.Airfields).Where(x => !x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex)))
            .Union(new List<SupplySource>(ScenarioData.SupplySources).Where(x => !x.IsAxis).Select(x => AIData.GetAreaForHex(x.Hex))).ToList();
        if (!ScenarioData.AxisOffensive)
        {
            areasAllies = areasAllies.Union(StartingAreas).ToList();
        }
        areasAllies = areasAllies.Distinct().ToList();

        // Each side accumulates into its own graph, and a fresh graph is processed per source area
        // so one spread does not alter the next.
        Dijkstra.Graph graphClear = new Dijkstra.Graph(AIData.DijkstraClear);

        foreach (AIArea area in areasAxis)
        {
            Dijkstra.Graph graphNew = new Dijkstra.Graph(AIData.DijkstraClear);
            Dijkstra.DijkstraCalculator.ProcessGraph(graphNew, area.Id.ToString(), 100);

            //update master graph
            foreach (string key in graphNew.Nodes.Keys)
            {
                // Keeping the maximum means each node holds the strongest Axis value that reaches
                // it from any single source.
                graphClear.Nodes[key].Influence = Mathf.Max(graphClear.Nodes[key].Influence, graphNew.Nodes[key].Influence);
            }
        }

        Dijkstra.Graph graphClearAllies = new Dijkstra.Graph(AIData.DijkstraClear);
        foreach (AIArea area in areasAllies) //similar to above but for allies
        {
            Dijkstra.Graph graphNew = new Dijkstra.Graph(AIData.DijkstraClear);
            Dijkstra.DijkstraCalculator.ProcessGraph(graphNew, area.Id.ToString(), -100);

            //update master graph
            foreach (string key in graphNew.Nodes.Keys)
            {
                // For the negative Allied values the minimum keeps the strongest one. Example:
                // node Axis 40 and Allies -60 sums to -20, so InfluenceAxis becomes false.
                graphClearAllies.Nodes[key].Influence = Mathf.Min(graphClearAllies.Nodes[key].Influence, graphNew.Nodes[key].Influence);
            }
        }

        Dijkstra.Graph graphFinal = new Dijkstra.Graph(AIData.DijkstraClear);
        foreach (string key in graphFinal.Nodes.Keys)
        {
            graphFinal.Nodes[key].Influence = graphClear.Nodes[key].Influence + graphClearAllies.Nodes[key].Influence;
        }

        //update areas with final influence
        foreach (string key in graphFinal.Nodes.Keys)
        {
            bool? axisInf = null;
            if (graphFinal.Nodes[key].Influence > 0)
            {
                axisInf = true;
            }
            else if (graphFinal.Nodes[key].Influence < 0)
            {
                axisInf = false;
            }
            // Node keys are area Ids turned into strings at the ProcessGraph calls, so parsing the
            // key gives back the area.
            AIData.GetArea(int.Parse(key)).InfluenceAxis = axisInf;
        }
    }

    //adds these unit counts to give us the strength of current axis forces per area
    public static Dictionary<AIArea, int> GetCurrentUnitsPerArea(List<Stack> listStacks)
    {
        // Only areas that hold a passed stack get an entry, and an empty list gives an empty
        // dictionary; callers must check for a missing key.
        Dictionary<AIArea, int> dictUnits = new Dictionary<AIArea, int>();
        foreach (Stack stack in listStacks)
        {
            if (dictUnits.ContainsKey(stack.CurrentArea))
            {
                dictUnits[stack.CurrentArea] += stack.UnitCount;
            }
            else
            {
                dictUnits.Add(stack.CurrentArea, stack.UnitCount);
            }
        }
        return dictUnits;
    }
    /// <summary>
    /// Every area starts at 0, so lookups never miss. Each agent's whole unit count is added to
    /// every one of its target areas. Example: a 6-unit agent aiming at A and B adds 6 to both.
    /// </summary>
    private static Dictionary<AIArea, int> GetAgentUnitsPerArea(List<AIAgent> listAgents)
    {
        Dictionary<AIArea, int> dictUnits = new Dictionary<AIArea, int>();
        foreach (AIArea area in AIData.AreaList)
        {
            dictUnits.Add(area, 0);
        }
        foreach (AIAgent agent in listAgents)
        {
            foreach (AIArea area in agent.TargetAreas)
            {
                dictUnits[area] += agent.GetUnitCount();
            }
        }
        return dictUnits;
    }
    /// <summary>
    /// Rebuilds the area lists derived from AIData. Tobruk areas are ordered by name descending,
    /// and entrance areas are kept once each. StartingAreas are the connected areas with any hex
    /// inside an offensive-side starting polygon. StartingHexes are the hexes inside such a polygon
    /// that pass both IsPassable checks.
    /// </summary>
    private static void InitAreas()
    {
        ObjectiveAreas = AIData.AreaList.Where(x => x.Objectives.Count > 0).ToList();
        TobrukAreas = AIData.AreaList.Where(x => x.Name.Contains("Tobruk")).OrderByDescending(x => x.Name).ToList();
        BardiaArea = AIData.GetAreaByName("Bardia");
        TobrukEntranceAreas = new List<AIArea>();
        foreach (AISiegeEntrance entrance in AIData.SiegeEntrances)
        {
            if (!TobrukEntranceAreas.Contains(entrance.EntryArea))
            {
                TobrukEntranceAreas.Add(entrance.EntryArea);
            }
        }

        // Cleared first because the border passes call InitAreas again after moving hexes.
        StartingAreas.Clear();
        foreach (AIArea area in AIData.AreaList.Where(x => IsConnectedArea(x)).ToList())
        {
            bool isStartingArea = false;
            foreach (StartingArea startingArea in ScenarioData.StartingAreas.Where(x => x.IsAxis == ScenarioData.AxisOffensive).ToList())
            {
                foreach (AIAreaHex areaHex in area.HexesAll)
                {
                    if (Util.IsInPoly(areaHex.Hex.Col, areaHex.Hex.Row, startingArea.Poly))
                    {
                        StartingAreas.Add(area);
                        isStartingArea = true;
                        break;
                    }
                }
                // One hex inside one polygon is enough; this second break stops the polygon loop
                // so the area is added only once.
                if (isStartingArea)
                {
                    break;
                }
            }
        }

        StartingHexes.Clear();
        // Every map hex is tested against every offensive starting polygon.
        for (int col = 0; col < MapManager.MapCols; col++)
        {
            for (int row = 0; row < MapManager.MapRows; row++)
            {
                bool isStartingHex = false;
                foreach (StartingArea startingArea in ScenarioData.StartingAreas.Where(x => x.IsAxis == ScenarioData.AxisOffensive).ToList())
                {
                    if (Util.IsInPoly(col, row, startingArea.Poly))
                    {
                        isStartingHex = true;
                        break;
                    }
                }
                if (isStartingHex && Util.IsPassable(true, col, row) && Util.IsPassable(false, col, row)) //removing enemy border hexes
                {
                    StartingHexes.Add(HexCoordinates.FromOffsetCoordinates(col, row));
                }
            }
        }
    }

    /// <summary>
    /// For each area where HasBC holds for the side not on the offensive, moves that area's hexes
    /// lying in StartingHexes into neighbouring linked areas. Passes repeat until one moves
    /// nothing. Hexes with no neighbouring linked area stay where they are.
    /// </summary>
    private static void InitAreas_AdaptToStartingArea()
    {
        bool needToReassignProjections = false;

        //clean transfer enemy starting position areas to non-starting areas
        bool changedOuter = false;
        foreach (AIArea area in AIData.AreaList)
        {
            if (AIData.HasBC(!ScenarioData.AxisOffensive, area))
            {
                List<HexCoordinates> listOverlapHexes = AIData.AreaList.Where(x => x == area).FirstOrDefault().HexesAll.Select(x => x.Hex).Intersect(StartingHexes).ToList();
                if (listOverlapHexes.Count > 0)
                {
                    changedOuter = false;
                    // Another pass is needed because adjacency is checked against neighbour areas'
                    // HexesAll, which grows after each pass. Example: a border hex moves in pass
                    // one, and the hex behind it becomes adjacent and moves in pass two.
                    do
                    {
                        // Moves are collected first and applied after the pass, so every decision
                        // in a pass sees the borders as they were when the pass began.
                        Dictionary<HexCoordinates, AIArea> dict = new Dictionary<HexCoordinates, AIArea>();
                        changedOuter = false;
                        // Walking backwards lets RemoveAt drop moved hexes without skipping the
                        // next one.
                        for (int i = listOverlapHexes.Count - 1; i >= 0; i--)
                        {
                            if (InitAreas_TransferHexToAdjacentArea(listOverlapHexes[i], area, false, ref dict))
                            {
                                listOverlapHexes.RemoveAt(i);
                                changedOuter = true;
                            }
                        }

                        foreach (KeyValuePair<HexCoordinates, AIArea> kvp in dict)
                        {
                            HexCoordinates hex = kvp.Key;
                            // The previous owner is read before AreaGrid is updated below, so it
                            // is still the area the hex is leaving.
                            AIArea areaPrior = AIData.GetAreaForHex(hex);
                            AIArea areaNext = kvp.Value;

                            AIAreaHex areaHex = areaPrior.HexesAll.Where(x => x.Hex.Equals(hex)).FirstOrDefault();

                            SetAreaTile(GameGlobal.AreaMap, kvp.Value, hex);
                            // Each move is also written into Script as a "SetAreaTile <area>
                            // <hex>" attribute.
                            Script.SetAttribute(true, "SetAreaTile " + kvp.Value.Name + " " + Util.HexToString(hex));
                            areaPrior.HexesAll.Remove(areaHex);
                            areaNext.HexesAll.Add(areaHex);
                            AIData.AreaGrid[hex.Col, hex.Row] = areaNext.Id;
                            needToReassignProjections = true;
                        }



                    } while (changedOuter);
                }
            }
        }

        // After any move, the grid, area hexes and AI data are rebuilt and InitAreas reruns so the
        // derived lists match the new borders.
        if (needToReassignProjections)
        {
            AIData.InitializeAreaGrid();
            AIData.InitializeAreaHexes();
            AIData.UpdateAIData(false, true);
            InitAreas();
        }
    }

    /// <summary>
    /// For each area holding minefields, finds hexes that can only be reached from the central hex
    /// across minefields and moves them to neighbouring areas.
    /// </summary>
    private static void InitAreas_AdaptToMinefield()
    {
        if (ScenarioData.Minefields.Count == 0)
        {
            return;
        }
        bool needToReassignProjections = false;

        bool changedOuter = false;
        foreach (AIArea area in AIData.AreaList.Where(x => x.MinefieldCount > 0).ToList())
        {
            // The graph spans only this area's hexes, with edges to same-area neighbours in all
            // six directions. An edge costs 1000 if either end is a minefield, otherwise 1.
            Dijkstra.Graph graph = new Dijkstra.Graph();
            foreach (AIAreaHex areaHex in area.HexesAll)
            {
                graph.AddNode(Util.HexToString(areaHex.Hex));
            }
            foreach (AIAreaHex areaHex in area.HexesAll)
            {
                for (int j = 1; j <= 6; j++)
                {
                    HexCoordinates nearbyHex = Util.GetAdjacentHex(areaHex.Hex, j);
                    if (AIData.GetAreaForHex(nearbyHex) == area)
                    {
                        int pathCost = 1;
                        if (MapManager.IsMinefield(areaHex.Hex) || MapManager.IsMinefield(nearbyHex)) //leaving BA/BF on one-way paths if possible
                        {
                            pathCost = 1000;
                        }
                        graph.AddConnection(Util.HexToString(areaHex.Hex), Util.HexToString(nearbyHex), pathCost);
                    }
                }
            }

            Dijkstra.DijkstraCalculator.ProcessGraph(graph, Util.HexToString(area.CentralHex), 0);

            List<HexCoordinates> hexList = new List<HexCoordinates>();
            foreach (string key in graph.Nodes.Keys)
            {
                // A distance of 2000 or more means at least two minefield-cost steps. Example:
                // central to a (1), a to mine b (1000), b to c (1000) gives 2001, so c moves. A
                // hex right behind one minefield edge (1001) stays.
                if (graph.Nodes[key].DistanceFromStart >= 2000) //these cannot be accessed
                {
                    hexList.Add(Util.StringToHex(key));
                    needToReassignProjections = true;
                }
            }
            changedOuter = false;
            // Passes first allow only neighbour areas without minefields. If such a pass moves
            // nothing while hexes remain, one forced extra pass allows minefield areas. If that
            // pass also moves nothing, the loop ends.
            bool nonMinefieldOnly = true;
            do
            {
                Dictionary<HexCoordinates, AIArea> dict = new Dictionary<HexCoordinates, AIArea>();
                changedOuter = false;
                for (int i = hexList.Count - 1; i >= 0; i--)
                {
                    if (InitAreas_TransferHexToAdjacentArea(hexList[i], area, nonMinefieldOnly, ref dict))
                    {
                        hexList.RemoveAt(i);
                        changedOuter = true;
                    }
                }
                if (nonMinefieldOnly && !changedOuter && hexList.Count > 0)
                {
                    nonMinefieldOnly = false;
                    changedOuter = true;
                }
                else
                {
                    // After any pass that moved hexes, or after the relaxed pass, the next pass
                    // goes back to preferring areas without minefields.
                    nonMinefieldOnly = true;
                }

                foreach (KeyValuePair<HexCoordinates, AIArea> kvp in dict)
                {
                    HexCoordinates hex = kvp.Key;
                    AIArea areaPrior = AIData.GetAreaForHex(hex);
                    AIArea areaNext = kvp.Value;

                    AIAreaHex areaHex = areaPrior.HexesAll.Where(x => x.Hex.Equals(hex)).FirstOrDefault();

                    SetAreaTile(GameGlobal.AreaMap, kvp.Value, hex);
                    Script.SetAttribute(true, "SetAreaTile " + kvp.Value.Name + " " + Util.HexToString(hex));
                    areaPrior.HexesAll.Remove(areaHex);
                    areaNext.HexesAll.Add(areaHex);
                    AIData.AreaGrid[hex.Col, hex.Row] = areaNext.Id;
                }

            } while (changedOuter);
        }
        // needToReassignProjections was set when unreachable hexes were found, so the rebuild runs
        // even if none of them could be moved.
        if (needToReassignProjections)
        {
            AIData.InitializeAreaGrid();
            AIData.InitializeAreaHexes();
            AIData.UpdateAIData(false, true);
            InitAreas();
        }
    }

    /// <summary>
    /// Moves empty, non-central hexes that touch at most one hex of their own area into a
    /// neighbouring area that touches them at least twice. Each area is passed over until nothing
    /// moves.
    /// </summary>
    private static void InitAreas_CleanSausage()
    {
        bool needToReassignProjections = false;
        bool changedOuter = false;

        changedOuter = false;
        foreach (AIArea area in AIData.AreaList)
        {
            do
            {
                changedOuter = false;
                for (int i = area.HexesAll.Count - 1; i >= 0; i--)
                {
                    AIAreaHex hex = area.HexesAll[i];
                    // The central hex never moves, and only hexes for which IsHexEmpty returns
                    // true are considered.
                    if (!area.CentralHex.Equals(hex.Hex) && GameGlobal.IsHexEmpty(hex.Hex, null, false))
                    {
                        List<AISausageHex> hexesAround = new List<AISausageHex>();
                        Dictionary<AIArea, int> areaCount = new Dictionary<AIArea, int>();
                        for (int j = 1; j <= 6; j++)
                        {
                            HexCoordinates nearbyHex = Util.GetAdjacentHex(hex.Hex, j);
                            AIArea newArea = AIData.GetAreaForHex(nearbyHex);
                            if (newArea != null)
                            {
                                hexesAround.Add(new AISausageHex(newArea, nearbyHex));
                                if (areaCount.ContainsKey(newArea))
                                {
                                    areaCount[newArea] += 1;
                                }
                                else
                                {
                                    areaCount.Add(newArea, 1);
                                }
                            }
                        }
                        // Example: neighbours own:1, B:3, C:2 qualify. B is taken if it comes
                        // first while enumerating areaCount and one of its touching hexes is
                        // neither minefield nor escarpment.
                        if (!areaCount.ContainsKey(area) || areaCount[area] <= 1)
                        {
                            foreach (KeyValuePair<AIArea, int> entry in areaCount)
                            {
                                if (entry.Value > 1)
                                {
                                    AIArea newArea = hexesAround.Where(x => x.Area == entry.Key && !MapManager.IsMinefield(x.Hex) && !MapManager.IsEscarpment(x.Hex)).Select(x => x.Area).FirstOrDefault();
                                    if (newArea != null)
                                    {
                                        // Unlike the other two border passes, each move is applied
                                        // at once, so later hexes in the same pass see the changed
                                        // HexesAll lists.
                                        SetAreaTile(GameGlobal.AreaMap, newArea, hex.Hex);
                                        Script.SetAttribute(true, "SetAreaTile " + newArea.Name + " " + Util.HexToString(hex.Hex));
                                        AIAreaHex areaHex = area.HexesAll.Where(x => x.Hex.Equals(hex.Hex)).FirstOrDefault();
                                        area.HexesAll.Remove(areaHex);
                                        newArea.HexesAll.Add(areaHex);
                                        AIData.AreaGrid[hex.Hex.Col, hex.Hex.Row] = newArea.Id;
                                        changedOuter = true;
                                        needToReassignProjections = true;
                                        // The break stops at one move per hex, because areaCount
                                        // no longer matches the new borders.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            } while (changedOuter);
        }
        if (needToReassignProjections)
        {
            AIData.InitializeAreaGrid();
            AIData.InitializeAreaHexes();
            AIData.UpdateAIData(false, true);
            InitAreas();
        }
    }

    /// <summary>
    /// Among areas linked to fromArea (only minefield-free ones when nonMinefieldOnly), counts each
    /// area's non-escarpment hexes adjacent to hex. It records the area with the most in
    /// transferDictionary and returns true, or returns false if none touch it. Areas are not
    /// changed here; callers apply the moves.
    /// </summary>
    private static bool InitAreas_TransferHexToAdjacentArea(HexCoordinates hex, AIArea fromArea, bool nonMinefieldOnly, ref Dictionary<HexCoordinates, AIArea> transferDictionary)
    {
        //get connected areas
        List<AILink> listAdjacentLinks = fromArea.Links.Where(x => !nonMinefieldOnly || x.AdjacentArea.MinefieldCount == 0).ToList();
        Dictionary<AIArea, int> dictionaryAdjacentLinks = new Dictionary<AIArea, int>();
        foreach (AILink link in listAdjacentLinks)
        {
            foreach (AIAreaHex areaHex in link.AdjacentArea.HexesAll)
            {
                if (Util.IsHexAdjacent(hex, areaHex.Hex, false) && !MapManager.IsEscarpment(areaHex.Hex))
                {
                    if (dictionaryAdjacentLinks.ContainsKey(link.AdjacentArea))
                    {
                        dictionaryAdjacentLinks[link.AdjacentArea]++;
                    }
                    else
                    {
                        dictionaryAdjacentLinks.Add(link.AdjacentArea, 1);
                    }
                }
            }
        }

        if (dictionaryAdjacentLinks.Count > 0)
        {
            // Example: A touches with 2 hexes and B with 1, so A is chosen. On a tie the area
            // first reached in link order wins.
            AIArea areaBiggestOverlap = dictionaryAdjacentLinks.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault();
            // Dictionary.Add throws on a repeated key; callers make a new dictionary each pass and
            // submit each hex once per pass.
            transferDictionary.Add(hex, areaBiggestOverlap);
            return true;
        }
        return false;
    }
}
