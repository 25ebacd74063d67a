/*
 * Builds and runs the strategic AI for both sides. Initialize prepares the area data, stores each
 * area's path distances to the objectives and to each side's entry supply area, and at game start
 * creates a fresh Script and generates agents and transitions for it. Execute is called every
 * hour: at intervals of 45 to 74 minutes of game time it runs the sequence of Check methods, and
 * at end of day it regenerates the offensive and defensive agents and checks consolidation. Every
 * method reads and changes the shared static Script and the timers _nextExecuteTime and
 * _surrenderTimer. Initialize therefore has to run before Execute.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public static partial class AIStratManager
{
    /// <summary>
    /// Holds the agents, groups and per-side string attributes that every method here reads or
    /// changes. Only Initialize replaces it, and only at game start.
    /// </summary>
    public static AIScript Script;
    /// <summary>
    /// Must be filled before the distance loop in Initialize, which walks it once for every area.
    /// </summary>
    public static List<AIArea> ObjectiveAreas;
    public static List<AIArea> TobrukAreas;
    public static AIArea BardiaArea;
    public static List<AIArea> TobrukEntranceAreas;

    /// <summary>
    /// InitAreas runs on every call. The area-shaping steps, the new Script and GenerateScript run
    /// only at game start.
    /// </summary>
    public static void Initialize()
    {
        _nextExecuteTime = 0; //0 means always immediately execute for the first time, after that it's a random time between 45 and 75 minutes
        _surrenderTimer = 0;

        InitAreas();

        if (ScenarioData.IsGameStart() == true)
        {
            Script = new AIScript();

            InitAreas_AdaptToMinefield();
            // InitAreas_CleanSausage runs twice, here and again after grouping, so the output of
            // the starting-area and grouping steps also passes through it.
            InitAreas_CleanSausage();
            InitAreas_AdaptToStartingArea();
            InitAreas_GroupInOneArea();
            InitAreas_CleanSausage();
        }

        // For every area this stores the nearest and the summed DijkstraClear distance to the
        // objective areas. Example: distances 4 and 9 give ObjectiveDistanceClosest 4 and
        // ObjectiveDistanceTotal 13.
        foreach (AIArea area in AIData.AreaList)
        {
            area.ObjectiveDistanceTotal = 0;
            double distanceClosest = double.MaxValue;
            foreach (AIArea objectiveArea in ObjectiveAreas)
            {
                int distance = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraClear, area.Id, objectiveArea.Id);
                if (distance < distanceClosest)
                {
                    distanceClosest = distance;
                }
                area.ObjectiveDistanceTotal += distance;
            }
            area.ObjectiveDistanceClosest = (int)distanceClosest;
            // The supply distances use the DijkstraStandard graph, not DijkstraClear, and are
            // measured to the fixed entry supply area of each side.
            area.PrimarySupplyDistanceAX = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraStandard, area.Id, AIData.EntrySupplyAreaAX.Id);
            area.PrimarySupplyDistanceAL = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraStandard, area.Id, AIData.EntrySupplyAreaAL.Id);
        }

        // Runs after the distances are stored, on loads as well as at game start.
        CalculateAreaInfluence();

        if (ScenarioData.IsGameStart() == true)
        {
            GenerateScript();

            // Offensive repositioning happens only in single-player, only when the offensive side
            // is AI-controlled, and only when AttackerCanReposition allows it.
            if (ScenarioData.IsMultiplayer() == false && ScenarioData.IsAI(ScenarioData.AxisOffensive) == true && AttackerCanReposition() == true)
            {
                InitOffensivePositions();
            }
        }
    }

    //scenario start and new day
    private static void GenerateScript()
    {
        // Every group first loses its AIGroup and AI state, so all agents and transitions below
        // are rebuilt from scratch.
        foreach (Group group in ScenarioData.Groups)
        {
            ClearGroupAIData(group);
        }

        if (TobrukIsObjective() == true)
        {
            // The int overload of Random.Range excludes its upper bound, so this picks an index
            // from 0 to Count-1.
            int index = UnityEngine.Random.Range(0, AIData.SiegeEntrances.Count);
            Script.SetAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance", AIData.SiegeEntrances[index].Name);
        }
        else
        {
            // Removes any entrance chosen earlier, so a script regenerated without Tobruk as an
            // objective keeps no old entrance.
            Script.DeleteAttribute(ScenarioData.AxisOffensive, "SelectedSiegeEntrance");
        }

        // Exclusive upper bound: the trigger is 3 or 4. It is stored as a string, and
        // CheckFreeSpearhead parses it back to compare with AIConsolidationCounter.
        string trigger1 = UnityEngine.Random.Range(3, 5).ToString();
        Script.SetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationTrigger", trigger1);
        // Stored for the defending side and set to 2 or 3.
        string trigger2 = UnityEngine.Random.Range(2, 4).ToString();
        Script.SetAttribute(!ScenarioData.AxisOffensive, "DefensiveConsolidationTrigger", trigger2);

        GenerateScriptAir();
        GenerateScriptArtillery();

        // Passes true here, at scenario start. The end-of-day call in Execute passes false.
        CreateOffensiveAgents(true, HasConsolidatedObjective());
        GenerateScriptOffensive();

        CreateDefensiveAgents();
        GenerateScriptDefensive();

        UpdateGroupPriority();
        GenerateScriptRemoveMinefield();

        // Runs last, after all agents, priorities and minefield entries exist.
        Script.CheckScript();
    }

    private static bool HasConsolidatedObjective()
    {
        // True as soon as any one objective is consolidated.
        return ScenarioData.Objectives.Where(x => x.IsConsolidated == true).Any();
    }

    /// <summary>
    /// Detaches the group from both side lists and resets every AI field to its default: Move
    /// order, priority 0, no traffic-jam avoidance and an empty state. Remove does nothing when the
    /// group is not in a list.
    /// </summary>
    private static void ClearGroupAIData(Group group)
    {
        if (group.AIGroup != null)
        {
            Script.GroupsAX.Remove(group.AIGroup);
            Script.GroupsAL.Remove(group.AIGroup);
        }

        group.AIGroup = null;
        group.SetAICurrentState("", "");
        group.AIEngagements = new List<AIEngagement>();
        group.AIGroupOrder = AIGroupOrderType.Move;
        group.AIOldState = "";
        group.AIOldDescription = "";
        group.AIPriority = 0;
        group.AIStateIgnore = new List<string>();
        group.AIStateStarted = 0;
        group.AITrafficJamAvoiding = AITrafficJamAvoidingType.NoAvoiding;
        group.AITrafficJamCheck = 0;
    }

    //every hour
    public static bool Execute(bool endDay)
    {
        //script is empty when both are human AI players
        if (ScenarioData.IsAI(true) == false && ScenarioData.IsAI(false) == false)
        {
            // With no AI side there is nothing to run. Returning true is the normal result; false
            // comes only from the consolidation check below.
            return true;
        }

        // The hourly path runs the Check methods when their timer is due. The end-of-day path
        // rebuilds agents instead.
        if (endDay == false)
        {
            // Because _nextExecuteTime starts at 0, the first hourly call always passes this
            // check.
            if (GameGlobal.GameTimeElapsed >= _nextExecuteTime)
            {
                CheckFreeSpearhead();
                CheckReserve();
                CheckFrontlineReinforce();
                CheckFrontlineAdvance();
                CheckFrontlineOversized();
                CheckFrontlineFallback();
                CheckPositionAdvance();
                CheckPositionFallback();
                CheckOffensiveSurrender();

                // Range(45, 75) gives 45 to 74 minutes, which becomes seconds after the factor of
                // 60. Example: elapsed 3600 and a roll of 50 give the next run at 6600.
                _nextExecuteTime = GameGlobal.GameTimeElapsed + (UnityEngine.Random.Range(45, 75) * 60);
            }
        }
        else
        {
            // Once per day, each group whose state contains Attack or Retreat adds 1 to its
            // consolidation counter. The spearhead pause and the frontline fallback compare
            // against this counter.
            foreach (Group group in ScenarioData.Groups)
            {
                group.AIStateIgnore.Clear();

                if (group.AICurrentState != null)
                {
                    if (group.AICurrentState.Contains("Attack") == true || group.AICurrentState.Contains("Retreat") == true)
                    {
                        group.AIConsolidationCounter += 1;
                    }
                }
            }

            // Snapshot of the defensive agents before regeneration, so that agents created by this
            // end-of-day pass can be found afterwards.
            List<AIAgent> agentsBefore = Script.AgentsDefensiveMobile.Union(Script.AgentsDefensivePosition).ToList();
            CalculateAreaInfluence();
            CreateOffensiveAgents(false, HasConsolidatedObjective());
            GenerateScriptOffensive();

            CreateDefensiveAgents();
            GenerateScriptDefensive();

            UpdateGroupPriority();

            CheckSpearheadPauseFinished();

            // A false result returns at once, which skips the defensive consolidation and the
            // fallback of new agents.
            if (CheckOffensiveConsolidation() == false)
            {
                return false;
            }
            CheckDefensiveConsolidation();

            List<AIAgent> agentsAfter = Script.AgentsDefensiveMobile.Union(Script.AgentsDefensivePosition).ToList();
            // Except keeps only agents that did not exist in the snapshot. Each of them falls
            // back, and cleanup then runs once.
            List<AIAgent> newAgents = agentsAfter.Except(agentsBefore).ToList();
            if (newAgents.Count > 0)
            {
                foreach (AIAgent agent in newAgents)
                {
                    FallbackDefensiveAgent(agent);
                }

                AgentsCleanup();
            }
        }

        return true;
    }

    /// <summary>
    /// Finds weak offensive frontlines and collects unlocked groups from reserves, from spare
    /// frontlines and, as a last resort, from spearheads. It then sends the nearest of these groups
    /// to each weak frontline until that frontline matches the enemy BC in its first target area.
    /// </summary>
    private static void CheckFrontlineReinforce()
    {
        // Reads the first objective of each spearhead's first target area, so every spearhead
        // target area must hold an objective.
        List<Objective> spearheadObjectives = Script.AgentsOffensiveSpearhead.Select(x => x.TargetAreas[0].Objectives[0]).ToList();

        int groupCount = Script.GetGroups(ScenarioData.AxisOffensive).Count;
        // An agent counts as weak when its BC is below 75% of the enemy BC there (enemy 100, agent
        // 70), or when the side has 8 or more groups and the agent has fewer than 10 units.
        // Frontlines whose area has no objective, or whose objective a spearhead already targets,
        // are left out.
        List<AIAgent> weakFrontlineList = Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas[0].Objectives.Count > 0 && spearheadObjectives.Contains(x.TargetAreas[0].Objectives[0]) == false && (x.GetBC() < AIData.GetBC(!x.IsAxis, x.TargetAreas[0]) * 0.75f || (groupCount >= 8 && x.GetUnitCount() < 10))).ToList();
        if (weakFrontlineList.Count == 0)
        {
            return;
        }

        List<Group> freeGroups = new List<Group>();
        foreach (AIAgent agent in Script.AgentsOffensiveReserve)
        {
            foreach (Group group in agent.Groups)
            {
                if (group.IsLocked == false && freeGroups.Contains(group) == false)
                {
                    freeGroups.Add(group);
                }
            }
        }

        // Non-weak frontlines outside key areas give up all of their unlocked groups.
        foreach (AIAgent fallbackCandidate in Script.AgentsOffensiveFrontline.Where(x => weakFrontlineList.Contains(x) == false && IsKeyAreaList(x.TargetAreas) == false).ToList())
        {
            foreach (Group group in fallbackCandidate.Groups)
            {
                if (group.IsLocked == false && freeGroups.Contains(group) == false)
                {
                    freeGroups.Add(group);
                }
            }
        }

        // A key-area frontline that controls its area gives up its smallest unlocked group only if
        // the rest still match the enemy BC and keep at least ceil(forts × 1.33) units. Example: 3
        // forts need 4 units left.
        foreach (AIAgent robCandidate in Script.AgentsOffensiveFrontline.Where(x => weakFrontlineList.Contains(x) == false && IsKeyAreaList(x.TargetAreas) == true && x.Groups.Count > 1 && ControlsTargetArea(x) == true).ToList())
        {
            Group groupSmallest = robCandidate.Groups.Where(x => x.IsLocked == false && freeGroups.Contains(x) == false).OrderBy(x => x.GetUnitCount()).FirstOrDefault();
            if (groupSmallest != null)
            {
                int fortCount = 0;
                foreach (AIArea area in robCandidate.TargetAreas)
                {
                    fortCount += area.HexesFort.Count;
                }

                if (robCandidate.GetBC() - groupSmallest.GetBC() >= AIData.GetBC(!robCandidate.IsAxis, robCandidate.TargetAreas[0]) && robCandidate.GetUnitCount() - groupSmallest.GetUnitCount() >= Mathf.CeilToInt(fortCount * 1.33f))
                {
                    freeGroups.Add(groupSmallest);
                }
            }
        }

        // Spearheads are used only when no other source gave a group. Each multi-group spearhead
        // offers its weakest group, and if that group is locked it offers nothing.
        if (freeGroups.Count == 0)
        {
            foreach (AIAgent robCandidate in Script.AgentsOffensiveSpearhead.Where(x => x.Groups.Count > 1).ToList())
            {
                Group groupSmallest = robCandidate.Groups.OrderBy(x => GroupStrength(x, true)).FirstOrDefault();
                if (groupSmallest != null && groupSmallest.IsLocked == false && freeGroups.Contains(groupSmallest) == false)
                {
                    freeGroups.Add(groupSmallest);
                }
            }
        }

        if (freeGroups.Count == 0)
        {
            return;
        }

        //go to the closest frontline area until there are no more free groups or no more weak frontlines
        foreach (AIAgent weakFrontline in weakFrontlineList)
        {
            // Distances are recomputed for each weak frontline because the target area changes.
            // The list has no duplicates, so Add meets no repeated key.
            Dictionary<Group, int> freeGroupsDistanceList = new Dictionary<Group, int>();
            foreach (Group group in freeGroups)
            {
                int distance = Dijkstra.DijkstraCalculator.GetDistance(AIData.DijkstraStandard, group.CurrentAreas[0].Id, weakFrontline.TargetAreas[0].Id);
                freeGroupsDistanceList.Add(group, distance );
            }

            freeGroups = freeGroupsDistanceList.OrderBy(x => x.Value).Select(x => x.Key).ToList();

            // Groups are handed over nearest first, until the frontline reaches the enemy BC and,
            // for sides with 8 or more groups, also has 10 or more units. Groups left over go on
            // to the next weak frontline.
            while (freeGroups.Count > 0)
            {
                TransferGroup_FrontlineExisting(freeGroups.PopAt(0), weakFrontline, false);

                if (weakFrontline.GetBC() >= AIData.GetBC(!weakFrontline.IsAxis, weakFrontline.TargetAreas[0]) && (groupCount < 8 || weakFrontline.GetUnitCount() >= 10))
                {
                    break;
                }
            }

            // Once the free groups run out, the remaining weak frontlines get nothing this run.
            if (freeGroups.Count == 0)
            {
                break;
            }
        }

        AgentsCleanup();
    }

    /// <summary>
    /// Handles spearheads that have captured all their objectives. With no objectives left, the
    /// spearhead becomes a frontline in its area. With losses of 50 or less, it either moves on to
    /// the nearest remaining objective once a frontline has taken over its area, or it first draws
    /// frontline, reserve or spearhead groups in to hold that area. Spearheads with higher losses
    /// are left as they are.
    /// </summary>
    private static void CheckFreeSpearhead()
    {
        List<AIAgent> completedSpearheadList = Script.AgentsOffensiveSpearhead.Where(x => x.AllObjectivesCaptured() == true).ToList();
        if (completedSpearheadList.Count == 0)
        {
            return;
        }

        // Objectives that the offensive side does not yet hold.
        List<Objective> remainingObjectives = ScenarioData.Objectives.Where(x => x.IsAxis != ScenarioData.AxisOffensive).ToList();
        foreach (AIAgent spearhead in completedSpearheadList)
        {
            if (remainingObjectives.Count == 0)
            {
                TransferGroup_FrontlineNew(spearhead.Groups, spearhead.TargetAreas[0], false);
            }
            else if (spearhead.AverageMoraleLosses() <= 50)
            {
                // Takes the first frontline whose targets include the spearhead's area. This is
                // not chosen by distance.
                AIAgent frontlineClosest = Script.AgentsOffensiveFrontline.Where(x => x.TargetAreas.Contains(spearhead.TargetAreas[0]) == true).FirstOrDefault();
                if (frontlineClosest != null)
                {
                    bool empty = false;
                    foreach (Group staffGroup in frontlineClosest.Groups)
                    {
                        // The area counts as taken over when one group that is not retreating has
                        // a consolidation counter of 2 or more, or stands in the area with no
                        // enemy BC there and its stacks within 3 of it.
                        if (staffGroup.AIConsolidationCounter >= 2 || (staffGroup.CurrentAreas.Contains(spearhead.TargetAreas[0]) == true && AIData.HasBC(!staffGroup.IsAxis, spearhead.TargetAreas[0]) == false && AIData.StacksCloseToArea(staffGroup.Stacks, spearhead.TargetAreas[0], 3) == true))
                        {
                            if (staffGroup.Mission == null || staffGroup.Mission.TypeOfMission != AIMissionType.Retreat)
                            {
                                empty = true;
                                break;
                            }
                        }
                    }

                    if (empty == true)
                    {
                        AIArea objectiveAreaClosest;
                        int distance;
                        // The nearest remaining objective area is measured from the spearhead's
                        // area on the standard graph. The target changes only when that area holds
                        // an objective.
                        AIData.GetClosest_Area2Area(spearhead.TargetAreas[0], remainingObjectives.Select(x => AIData.GetAreaForHex(x.Hex)).ToList(), AIData.DijkstraStandard, out objectiveAreaClosest, out distance);
                        if (objectiveAreaClosest != null && objectiveAreaClosest.Objectives.Count > 0)
                        {
                            UpdateSpearheadObjective(spearhead, objectiveAreaClosest.Objectives[0]);
                        }
                    }
                }
                else
                {
                    //look for an adjacent frontline area that doesn't have enemies
                    List<AIAgent> adjacentFrontlineList = Script.AgentsOffensiveFrontline.Where(x => x.AdjacentToArea(spearhead.TargetAreas[0]) == true && x.HasEnemies() == false && (x.Groups.Count > 1 || IsKeyAreaList(x.TargetAreas) == false)).ToList();
                    if (adjacentFrontlineList.Count == 0)
                    {
                        adjacentFrontlineList = Script.AgentsOffensiveFrontline.Where(x => x.AdjacentToArea(spearhead.TargetAreas[0]) == true && x.Groups.Count > 1).ToList();
                    }

                    if (adjacentFrontlineList.Count > 0)
                    {
                        // A single-group frontline moves its whole agent into the area. Otherwise
                        // one random group splits off into a new frontline there.
                        AIAgent frontlineAgent = adjacentFrontlineList[UnityEngine.Random.Range(0, adjacentFrontlineList.Count)];
                        if (frontlineAgent.Groups.Count == 1)
                        {
                            UpdateFrontlineArea(frontlineAgent, spearhead.TargetAreas[0]);
                        }
                        else
                        {
                            TransferGroup_FrontlineNew(frontlineAgent.Groups[UnityEngine.Random.Range(0, frontlineAgent.Groups.Count)], spearhead.TargetAreas[0], false);
                        }
                    }
                    //check reserve like normal and for the biggest remaining group in the current spearhead area
                    else
                    {
                        Group reserveGroupClosest = null;
                        Group reserveGroupClosestBackup = null;
                        int distance = int.MaxValue;

                        List<Group> reserveGroups = new List<Group>();
                        foreach (AIAgent reserveAgent in Script.AgentsOffensiveReserve)
                        {
                            reserveGroups.AddRange(reserveAgent.Groups);
                        }

                        AIData.GetClosest_Group2Area(spearhead.TargetAreas[0], reserveGroups, AIData.DijkstraStandard, out reserveGroupClosest, out distance);
                        // A backup, the second-closest reserve group, is looked for only when
                        // there are at least two reserve groups.
                        if (reserveGroupClosest != null && reserveGroups.Count > 1)
                        {
                            reserveGroups.Remove(reserveGroupClosest);
                            AIData.GetClosest_Group2Area(spearhead.TargetAreas[0], reserveGroups, AIData.DijkstraStandard, out reserveGroupClosestBackup, out distance);
                        }

                        List<Group> spearheadGroups = new List<Group>();
                        spearheadGroups.AddRange(spearhead.Groups);

                        if (reserveGroupClosest == null)
                        {
                            // With no reserve group, the spearhead's own weakest group takes over
                            // the area.
                            reserveGroupClosest = spearheadGroups.OrderBy(x => GroupStrength(x, true)).FirstOrDefault();
                        }
                        if (reserveGroupClosest != null && reserveGroupClosestBackup == null && spearheadGroups.Count >= 4) //spearheads that have 3 groups have the option to bring a tank group, so they can afford to pull out 1, spearheads that have just 2 group will stop spearheading when pulling out 1
                        {
                            // The first pick is removed from the copy first, so with 4 spearhead
                            // groups and no reserve, the weakest group goes first and the second
                            // weakest becomes the backup.
                            spearheadGroups.Remove(reserveGroupClosest);
                            reserveGroupClosestBackup = spearheadGroups.OrderBy(x => GroupStrength(x, true)).FirstOrDefault();
                        }

                        AIAgent sideTrip = null;
                        if (reserveGroupClosest != null)
                        {
                            sideTrip = TransferGroup_FrontlineNew(reserveGroupClosest, spearhead.TargetAreas[0], false);
                        }
                        // The backup joins only if a new frontline agent was created for the first
                        // group.
                        if (reserveGroupClosestBackup != null && sideTrip != null)
                        {
                            TransferGroup_FrontlineExisting(reserveGroupClosestBackup, sideTrip, false);
                        }
                    }
                }
            }
        }

        // Pauses are considered only while more than 5 calendar days remain before the end date.
        if ((ScenarioData.GameEndTime.Date - ScenarioData.GameTime.Date).Days > 5)
        {
            string consolidationTriggerCount = Script.GetAttribute(ScenarioData.AxisOffensive, "OffensiveConsolidationTrigger");
            foreach (AIAgent spearhead in Script.AgentsOffensiveSpearhead.Except(completedSpearheadList).ToList())
            {
                //in case there are a lot objectives that can't be captured at once (like Tobruk), spearheads will need to pull back once all their groups are in consolidation 
                if (spearhead.GetAttribute("SpearheadPauseUntil") == null)
                {
                    // The spearhead is paused when every group's counter has reached the trigger.
                    // A spearhead with no groups also gives 0 == 0, but PauseSpearhead then finds
                    // no area and returns.
                    int consolidationCounter = 0;
                    int groupCount = 0;
                    foreach (Group group in spearhead.Groups)
                    {
                        if (spearhead.AllObjectivesCaptured() == false && group.AIConsolidationCounter >= int.Parse(consolidationTriggerCount))
                        {
                            consolidationCounter += 1;
                        }
                        groupCount += 1;
                    }

                    if (consolidationCounter == groupCount)
                    {
                        PauseSpearhead(spearhead);
                    }
                }
            }
        }

        AgentsCleanup();
    }

    /// <summary>
    /// Chooses the rout area holding the most units of the agent, then turns every group into a
    /// retreat that ends in defending that area. Counters reset to 0, and a pause end date two days
    /// ahead is stored.
    /// </summary>
    private static void PauseSpearhead(AIAgent agent)
    {
        Dictionary<AIArea, int> areaList = new Dictionary<AIArea, int>();
        foreach (Group group in agent.Groups)
        {
            foreach (Stack stack in group.Stacks)
            {
                AIArea area = AITacManager.GetRoutArea(stack);
                if (areaList.ContainsKey(area) == true)
                {
                    areaList[area] += stack.UnitCount;
                }
                else
                {
                    areaList.Add(area, stack.UnitCount);
                }
            }
        }

        // Ties keep the area found first, because OrderByDescending is stable. With no stacks the
        // result is null and nothing changes.
        AIArea mostUnitsArea = areaList.OrderByDescending(x => x.Value).Select(x => x.Key).FirstOrDefault(); //most units
        if (mostUnitsArea == null)
        {
            return;
        }

        foreach (Group group in agent.Groups)
        {
            group.AIConsolidationCounter = 0;
            // Old transitions are cleared, and a single Hold-to-defend transition plus the retreat
            // transitions replace them.
            group.AIGroup.Transitions.Clear();
            string beforeState = "Hold";
            group.AIGroup.Transitions.Add(new AITransition() { BeforeState = beforeState, AfterState = beforeState = CheckTobrukOrder("Defend " + mostUnitsArea.Name) });
            group.AIGroup.Transitions.AddRange(Transitions_Retreat(group, null, true, true));
            // The Retreat state is forced only when the group is not already retreating.
            if (group.AICurrentState.Contains("Retreat") == false)
            {
                group.SetAICurrentState("Retreat", "");
            }
            group.AIOldState = "Defend " + mostUnitsArea.Name;
        }

        // Stored as a date with no time. CheckSpearheadPauseFinished parses it back with
        // DateTime.Parse.
        agent.SetAttribute("SpearheadPauseUntil", ScenarioData.GameTime.AddDays(2).ToString("yyyy-MM-dd"));
    }

    /// <summary>
    /// Runs at end of day. When game time reaches midnight of the stored date, the attribute is
    /// removed and the groups are cleared and regenerated as offensive groups. Example: paused on
    /// day 10, it resumes at the first end-of-day check on day 12.
    /// </summary>
    private static void CheckSpearheadPauseFinished()
    {
        foreach (AIAgent spearhead in Script.AgentsOffensiveSpearhead)
        {
            string pausedUntil = spearhead.GetAttribute("SpearheadPauseUntil");
            if (pausedUntil != null)
            {
                DateTime pausedUntilDate = DateTime.Parse(pausedUntil);
                if (ScenarioData.GameTime >= pausedUntilDate)
                {
                    spearhead.DeleteAttribute("SpearheadPauseUntil");
                    foreach (Group group in spearhead.Groups)
                    {
                        ClearGroupAIData(group);
                        GenerateScriptOffensive();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Surrender has two stages. A matching situation arms _surrenderTimer one hour ahead, and a
    /// later run surrenders the offensive side once that time has passed. Any run where neither
    /// condition holds resets the timer.
    /// </summary>
    private static void CheckOffensiveSurrender()
    {
        if (_surrenderTimer > 0 && GameGlobal.GameTimeElapsed >= _surrenderTimer)
        {
            GameManager.MenuSurrender(ScenarioData.AxisOffensive, false);
            return;
        }

        VictoryData victoryData = VictoryManager.GetVictoryData();

        int spearheadRetreatCounter = 0;
        int spearheadCounter = 0;
        foreach (AIAgent agent in Script.AgentsOffensiveSpearhead)
        {
            foreach (Group group in agent.Groups)
            {
                if (group.AICurrentState.Contains("Retreat") == true)
                {
                    spearheadRetreatCounter += 1;
                }
                spearheadCounter += 1;
            }
        }

        int reserveCounter = 0;
        foreach (AIAgent agent in Script.AgentsOffensiveReserve)
        {
            foreach (Group group in agent.Groups)
            {
                reserveCounter += 1;
            }
        }

        int frontlineHoldCounter = 0;
        int frontlineCounter = 0;
        foreach (AIAgent agent in Script.AgentsOffensiveFrontline)
        {
            foreach (Group group in agent.Groups)
            {
                // Frontline groups count as passive when their state contains Hold, "Defend " or
                // Retreat.
                if (group.AICurrentState.Contains("Hold") == true || group.AICurrentState.Contains("Defend ") == true || group.AICurrentState.Contains("Retreat") == true)
                {
                    frontlineHoldCounter += 1;
                }
                frontlineCounter += 1;
            }
        }

        int controlledObjectives = 0;
        foreach (Objective objective in ScenarioData.Objectives)
        {
            if (objective.IsAxis == ScenarioData.AxisOffensive)
            {
                controlledObjectives += 1;
            }
        }

        // These count non-routed units: the first for the offensive side, the second for the
        // defending side.
        int objectiveFrontlines = 0;
        int nonObjectiveFrontlines = 0;
        foreach (Unit unit in ScenarioData.Units)
        {
            if (unit.InRout == false && unit.IsAxis == ScenarioData.AxisOffensive)
            {
                objectiveFrontlines += 1;
            }
            else if (unit.InRout == false && unit.IsAxis != ScenarioData.AxisOffensive)
            {
                nonObjectiveFrontlines += 1;
            }
        }

        // First case: the offensive side is not winning, less than a full day remains, every
        // spearhead group is retreating (at least one exists), there are no reserve groups and
        // every frontline group is passive.
        if (victoryData.AxisVictory != ScenarioData.AxisOffensive && (ScenarioData.GameEndTime - ScenarioData.GameTime).Days == 0 && spearheadCounter > 0 && spearheadRetreatCounter > 0 && spearheadRetreatCounter == spearheadCounter && reserveCounter == 0 && frontlineHoldCounter == frontlineCounter)
        {
            if (_surrenderTimer == 0) //wait an hour to make sure this isn't a temporary thing
            {
                _surrenderTimer = GameGlobal.GameTimeElapsed + (60 * 60);
            }
        }
        else if (victoryData.AxisVictory != ScenarioData.AxisOffensive && (ScenarioData.GameEndTime - ScenarioData.GameTime).Days == 0 && ScenarioData.Objectives.Count >= 2 && controlledObjectives == 0 && nonObjectiveFrontlines >= objectiveFrontlines * 2)
        {
            if (_surrenderTimer == 0) //wait an hour to make sure this isn't a temporary thing
            {
                _surrenderTimer = GameGlobal.GameTimeElapsed + (60 * 60);
            }
        }
        else
        {
            _surrenderTimer = 0;
        }
    }

    /// <summary>
    /// Moves a safe defensive position forward. Its strongest group must be holding or defending
    /// inside the target area, with no enemy BC in its areas and no neighbour whose enemy BC is at
    /// least half of its own. The first neighbour with an enemy-held objective, a non-entry supply
    /// source or a non-entry airfield that no position agent targets is then taken.
    /// </summary>
    private static void CheckPositionAdvance()
    {
        for (int i = 0; i < Script.AgentsDefensivePosition.Count; i++)
        {
            AIAgent agentDefensivePosition = Script.AgentsDefensivePosition[i];
            // Single-group agents on key areas are never moved.
            if (agentDefensivePosition.Groups.Count == 1 && IsKeyAreaList(agentDefensivePosition.TargetAreas) == true)
            {
                continue;
            }

            Group strongestGroup = agentDefensivePosition.Groups.OrderByDescending(x => x.GetBC()).FirstOrDefault();
            if (strongestGroup == null || (strongestGroup.AICurrentState != "Hold" && strongestGroup.AICurrentState.Contains("Defend ") == false))
            {
                continue;
            }

            // The sum reads the opposing side's BC in each current area: AlliedBC for an Axis
            // group, AxisBC otherwise.
            if (strongestGroup.CurrentAreas.Contains(agentDefensivePosition.TargetAreas[0]) == false || strongestGroup.CurrentAreas.Sum(x => strongestGroup.IsAxis == true ? x.AlliedBC : x.AxisBC) > 0)
            {
                continue;
            }

            // Example: a group with BC 40 stays put if any neighbour has enemy BC of 20 or more.
            if (agentDefensivePosition.TargetAreas[0].Links.Where(x => AIData.GetBC(!agentDefensivePosition.IsAxis, x.AdjacentArea) >= strongestGroup.GetBC() / 2f).Any() == true)
            {
                continue;
            }

            foreach (AILink link in agentDefensivePosition.TargetAreas[0].Links)
            {
                AIArea linkArea = link.AdjacentArea;

                if ((linkArea.Objectives.Count > 0 && linkArea.Objectives[0].IsAxis != agentDefensivePosition.IsAxis) || 
                    (linkArea.SupplySources.Count > 0 && linkArea.SupplySources[0].IsAxis != agentDefensivePosition.IsAxis && linkArea.SupplySources[0].IsEntry == false) || 
                    (linkArea.Airfields.Count > 0 && linkArea.Airfields[0].IsAxis != agentDefensivePosition.IsAxis && linkArea.Airfields[0].IsEntry == false))

                {
                    if (Script.AgentsDefensivePosition.Where(x => x.TargetAreas.Contains(linkArea)).Any() == false)
                    {
                        // A single group moves its whole agent. Otherwise only the strongest group
                        // leaves, as a new position. The break allows at most one advance per
                        // agent each run.
                        if (agentDefensivePosition.Groups.Count == 1)
                        {
                            UpdatePositionArea(agentDefensivePosition, linkArea);
                        }
                        else
                        {
                            TransferGroup_PositionNew(strongestGroup, linkArea);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An offensive frontline falls back only when every group has a consolidation counter of 5 or
    /// more and its state is exactly "Retreat". An agent with no groups meets both conditions.
    /// </summary>
    private static void CheckFrontlineFallback()
    {
        for (int i = Script.AgentsOffensiveFrontline.Count - 1; i >= 0; i--)
        {
            AIAgent agentFrontline = Script.AgentsOffensiveFrontline[i];

            bool frontlineFallback = true;
            int retreatCounter = 0;
            foreach (Group group in agentFrontline.Groups)
            {
                if (group.AIConsolidationCounter < 5)
                {
                    frontlineFallback = false;
                }
                if (group.AICurrentState == "Retreat")
                {
                    retreatCounter += 1;
                }
            }

            if (frontlineFallback == true && retreatCounter == agentFrontline.Groups.Count)
            {
                FallbackOffensiveAgent(agentFrontline);
            }
        }
        AgentsCleanup();
    }

    /// <summary>
    /// Three passes over the links of the first target area, each looser than the last. Every pass
    /// needs no enemy BC and a strictly shorter primary supply distance. The first pass also needs
    /// no own BC and a key area, and the second needs no own BC. The first link that matches wins,
    /// and with no match the agent is unchanged.
    /// </summary>
    private static void FallbackOffensiveAgent(AIAgent agent)
    {
        //go on defense at a key position if the retreat candidate has one
        AIArea retreatArea = null;
        foreach (AILink retreatCandidateLink in agent.TargetAreas[0].Links)
        {
            if (AIData.HasBC(!agent.IsAxis, retreatCandidateLink.AdjacentArea) == false && PrimarySupplyDistance(agent.IsAxis, retreatCandidateLink.AdjacentArea) < PrimarySupplyDistance(agent.IsAxis, agent.TargetAreas[0]) && AIData.HasBC(agent.IsAxis, retreatCandidateLink.AdjacentArea) == false && IsKeyArea(retreatCandidateLink.AdjacentArea) == true)
            {
                retreatArea = retreatCandidateLink.AdjacentArea;
                break;
            }
        }

        //don't go into Allied areas when fallback out of Tobruk fights so the Allied GUI won't be updated to the Axis AI with the retreat order
        if (retreatArea == null)
        {
            foreach (AILink retreatCandidateLink in agent.TargetAreas[0].Links)
            {
                if (AIData.HasBC(!agent.IsAxis, retreatCandidateLink.AdjacentArea) == false && PrimarySupplyDistance(agent.IsAxis, retreatCandidateLink.AdjacentArea) < PrimarySupplyDistance(agent.IsAxis, agent.TargetAreas[0]) && AIData.HasBC(agent.IsAxis, retreatCandidateLink.AdjacentArea) == false)
                {
                    retreatArea = retreatCandidateLink.AdjacentArea;
                    break;
                }
            }
        }

        //if no other option exists, it's ok to fallback into Allied areas
        if (retreatArea == null)
        {
            foreach (AILink retreatCandidateLink in agent.TargetAreas[0].Links)
            {
                if (AIData.HasBC(!agent.IsAxis, retreatCandidateLink.AdjacentArea) == false && PrimarySupplyDistance(agent.IsAxis, retreatCandidateLink.AdjacentArea) < PrimarySupplyDistance(agent.IsAxis, agent.TargetAreas[0]))
                {
                    retreatArea = retreatCandidateLink.AdjacentArea;
                    break;
                }
            }
        }

        if (retreatArea != null)
        {
            UpdateFrontlineArea(agent, retreatArea);
        }
    }

    /// <summary>
    /// Unlike frontlines, defensive positions need no consolidation count: they fall back as soon
    /// as all their groups are exactly "Retreat", and an agent with no groups also qualifies.
    /// </summary>
    private static void CheckPositionFallback()
    {
        for (int i = Script.AgentsDefensivePosition.Count - 1; i >= 0; i--)
        {
            AIAgent agentDefensivePosition = Script.AgentsDefensivePosition[i];

            int retreatCounter = 0;
            foreach (Group group in agentDefensivePosition.Groups)
            {
                if (group.AICurrentState == "Retreat")
                {
                    retreatCounter += 1;
                }
            }

            if (retreatCounter == agentDefensivePosition.Groups.Count)
            {
                FallbackDefensiveAgent(agentDefensivePosition);
            }
        }
        AgentsCleanup();
    }
}
