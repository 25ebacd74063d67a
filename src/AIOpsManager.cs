/*
 * Runs one side's AI by moving its groups through a scripted state machine and then planning that
 * side's air missions. Execute is gated to run again only after a random 5 to 14 multiple of 60 in
 * GameTimeElapsed, or whenever a WeGo turn is active. Each pass first advances the side's global
 * variable. Then, for every unlocked group of the side, it fires the first eligible transition to
 * change AICurrentState and turns that state text into an AIMission. Finally it issues air strike,
 * ferry and recon missions. States, triggers, delays, switches and actions are plain text read by
 * the Pop helpers, each of which consumes a token from a ref string. AirStrikeList is cleared on
 * every day reset and limits how often the same target is struck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class AIOpsManager
{
    /// <summary>
    /// The side this manager acts for. Every enemy test in the file uses !IsAxis, and every
    /// friendly test uses IsAxis.
    /// </summary>
    public bool IsAxis;
    /// <summary>
    /// Game-time threshold that Execute compares with GameTimeElapsed. It is set back to 0 at each
    /// day reset, so the first Execute after a reset always passes the gate.
    /// </summary>
    private float _nextExecuteTime;
    /// <summary>
    /// Strikes launched since the last day reset, each stored with its air unit, creation time and
    /// first target unit. CheckAirStrike_ExecuteStrike reads it to allow at most three strikes per
    /// target and to space strikes out.
    /// </summary>
    public List<AIAirStrike> AirStrikeList = new List<AIAirStrike>();

    public AIOpsManager(bool isAxis)
    {
        IsAxis = isAxis;
    }
    /// <summary>
    /// Only resets the per-day state. There is nothing else to set up before the first Execute.
    /// </summary>
    public void Initialize()
    {
        InitializeDay();
    }
    /// <summary>
    /// Zeroes the execute gate and forgets all recorded air strikes. Because of this, strike limits
    /// and spacing start fresh each day.
    /// </summary>
    private void InitializeDay()
    {
        _nextExecuteTime = 0;
        AirStrikeList.Clear();
    }
    /// <summary>
    /// Main AI pass. When endDay is true, the day state is reset first, the group state machine
    /// still runs, and the air checks are skipped. The next-run time is rescheduled on every call
    /// that gets past the gate.
    /// </summary>
    public void Execute(bool endDay)
    {
        if (endDay)
        {
            InitializeDay();
        }
        // Outside a WeGo turn the pass is throttled by time. During a WeGo turn it runs on every
        // call.
        if (GameGlobal.GameTimeElapsed < _nextExecuteTime && !ScenarioData.WeGoTurnActive) { return; }
        // The global variable is updated before any group is processed, so "GlobalVariable Equals"
        // triggers in this same pass already see the new value.
        UpdateGlobalVariable();
        for (int i = 0; i < ScenarioData.Groups.Count; i++)
        {
            Group g = ScenarioData.Groups[i];
            // Groups of the other side are skipped, and so are locked groups. Locked groups keep
            // their state and mission untouched.
            if (g.IsAxis == IsAxis && !g.IsLocked)
            {
                // The state is changed first so that ExecuteState builds the mission from the
                // state chosen in this pass, not from the previous one.
                UpdateCurrentState(g);
                ExecuteState(g);
                // IsLocked is checked again after ExecuteState. The "Hold" test is an exact match
                // on the whole state text, so a Hold carrying flags or areas does not match.
                if (!g.IsLocked && g.AICurrentState == "Hold")
                {
                    // Only the first transition leaving "Hold" is affected. Clearing its trigger
                    // lists changes the script's own transition objects in place. With every list
                    // empty, UpdateCurrentState treats that transition as triggered
                    // unconditionally on later passes, so it still depends on its Delay, Switch
                    // and any earlier transition in the list.
                    AITransition transition = g.AIGroup.Transitions.Where(x => x.BeforeState == "Hold").FirstOrDefault();
                    if (transition != null)
                    {
                        if (transition.Trigger != null) { transition.Trigger.Clear(); }
                        if (transition.Trigger2 != null) { transition.Trigger2.Clear(); }
                        if (transition.Trigger3 != null) { transition.Trigger3.Clear(); }
                        if (transition.Trigger4 != null) { transition.Trigger4.Clear(); }
                        if (transition.Trigger5 != null) { transition.Trigger5.Clear(); }
                        if (transition.Trigger6 != null) { transition.Trigger6.Clear(); }
                    }
                }
            }
        }
        if (!endDay)
        {
            // Air missions are planned every real-time pass. In WeGo they are planned only when
            // _startWeGoOrdered equals WeGoCycles.
            if (!ScenarioData.WeGoTurnActive || GameGlobal.GameManager._startWeGoOrdered == GameGlobal.WeGoCycles)
            {
                CheckAirStrike();
                CheckAirFerry();
                CheckAirRecon();
            }
        }
        // Random.Range with int arguments excludes its upper bound, so 5 to 14 is picked and the
        // step is 300 to 840. Example: elapsed 1000 and a roll of 7 give a next run at 1420.
        _nextExecuteTime = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(5, 15) * 60;
    }
    /// <summary>
    /// Evaluates the side's global transitions with no group. Trigger lines that default to a group
    /// therefore see an empty area list or a null group. The first transition that fires writes its
    /// target state into AIGlobalVariableAX or AIGlobalVariableAL and ends the scan.
    /// </summary>
    private void UpdateGlobalVariable()
    {
        List<AITransition> transitionList = GetGlobalTransitions();
        foreach (AITransition transition in transitionList)
        {
            bool isTriggered = false;
            // A transition with all six trigger lists null or empty counts as always triggered.
            // Otherwise the lists are ORed together, and IsTriggerActive ANDs the lines inside
            // each list.
            if ((transition.Trigger == null || transition.Trigger.Count == 0)
                && (transition.Trigger2 == null || transition.Trigger2.Count == 0)
                && (transition.Trigger3 == null || transition.Trigger3.Count == 0)
                && (transition.Trigger4 == null || transition.Trigger4.Count == 0)
                && (transition.Trigger5 == null || transition.Trigger5.Count == 0)
                && (transition.Trigger6 == null || transition.Trigger6.Count == 0))
            {
                isTriggered = true;
            }
            else if (IsTriggerActive(null, transition.Trigger) || IsTriggerActive(null, transition.Trigger2)
                || IsTriggerActive(null, transition.Trigger3) || IsTriggerActive(null, transition.Trigger4)
                || IsTriggerActive(null, transition.Trigger5) || IsTriggerActive(null, transition.Trigger6))
            {
                isTriggered = true;
            }
            // CheckDelay can hold back a trigger that is already true until a randomly delayed
            // game time passes. It also rewrites transition.Delay to remember that pending time.
            isTriggered = CheckDelay(isTriggered, transition);
            if (isTriggered)
            {
                string nextState = transition.AfterState;
                nextState = CheckSwitch(nextState, transition);
                // A fired transition with an empty target leaves the variable as it is, but it
                // still stops the scan through the break below.
                if (nextState != null && nextState != "")
                {
                    if (IsAxis)
                    {
                        ScenarioData.AIGlobalVariableAX = nextState;
                    }
                    else
                    {
                        ScenarioData.AIGlobalVariableAL = nextState;
                    }
                }
                break;
            }
        }
    }
    /// <summary>
    /// Transitions are tried in list order. A transition is eligible when its BeforeState is empty
    /// or equals the current state, and its ExcludeState differs from the current state. The first
    /// one that fires and whose target is not in AIStateIgnore changes the state, runs its action
    /// and ends the scan. A fired transition whose target is ignored is passed over, and later
    /// transitions are still tried.
    /// </summary>
    private void UpdateCurrentState(Group group)
    {

        if (group.AIGroup.Transitions == null) { return; }
        for (int t = 0; t < group.AIGroup.Transitions.Count; t++)
        {
            AITransition transition = group.AIGroup.Transitions[t];
            // An empty BeforeState lets a transition fire from any state, which makes it a
            // catch-all. Its position in the list decides whether it wins over state-specific
            // transitions.
            if ((transition.BeforeState == null || transition.BeforeState == "" || transition.BeforeState == group.AICurrentState)
                 && transition.ExcludeState != group.AICurrentState)
            {
                bool isTriggered = false;
                if ((transition.Trigger == null || transition.Trigger.Count == 0)
                    && (transition.Trigger2 == null || transition.Trigger2.Count == 0)
                    && (transition.Trigger3 == null || transition.Trigger3.Count == 0)
                    && (transition.Trigger4 == null || transition.Trigger4.Count == 0)
                    && (transition.Trigger5 == null || transition.Trigger5.Count == 0)
                    && (transition.Trigger6 == null || transition.Trigger6.Count == 0))
                {
                    isTriggered = true;
                }
                else if (IsTriggerActive(group, transition.Trigger) || IsTriggerActive(group, transition.Trigger2)
                    || IsTriggerActive(group, transition.Trigger3) || IsTriggerActive(group, transition.Trigger4)
                    || IsTriggerActive(group, transition.Trigger5) || IsTriggerActive(group, transition.Trigger6))
                {
                    isTriggered = true;
                }
                // This runs for every eligible transition, even one that is later skipped because
                // of AIStateIgnore. Its delay bookkeeping still changes.
                isTriggered = CheckDelay(isTriggered, transition);
                if (isTriggered)
                {
                    string nextState = transition.AfterState;
                    string nextDescription = transition.Description;
                    nextState = CheckSwitch(nextState, transition);
                    // Both the state change and the transition action are suppressed when the
                    // chosen target is listed in the group's AIStateIgnore.
                    if (!group.AIStateIgnore.Contains(nextState))
                    {
                        if (nextState != null && nextState != "")
                        {
                            // The state before the change is kept so the Retreat exit check below
                            // can compare the before and after states.
                            string currentState = group.AICurrentState;
                            // A target containing "OldState" restores a saved state instead of
                            // using the target text. With a quoted group name, such as "OldState
                            // 'Group2'", that group's AIOldState is copied. If no group is found,
                            // the group's own AIOldState is used. An empty old state leaves the
                            // current state unchanged.
                            if (nextState.Contains("OldState"))
                            {
                                Group oldStateGroup = ScenarioData.Groups.FindName(PopString(ref nextState));
                                if (oldStateGroup == null && group.AIOldState != "")
                                {
                                    group.SetAICurrentState(group.AIOldState, group.AIOldDescription);
                                }
                                else if (oldStateGroup != null && oldStateGroup.AIOldState != "")
                                {
                                    group.SetAICurrentState(oldStateGroup.AIOldState, oldStateGroup.AIOldDescription);
                                }
                            }
                            else
                            {
                                group.SetAICurrentState(nextState, nextDescription);
                            }
                            // Leaving any state whose text contains "Retreat" halts the group
                            // through AITacManager, so movement started by the retreat is stopped
                            // before the new mission takes over.
                            if (currentState.Contains("Retreat") && !group.AICurrentState.Contains("Retreat"))
                            {
                                AITacManager.HaltGroup(group);
                            }
                        }
                        // The action runs whenever the transition is applied, including when the
                        // target state was empty and the state therefore did not change.
                        if (transition.Action != null)
                        {
                            ExecuteTransitionAction(group, transition.Action);
                        }
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Chooses among up to three target states using Switch text "chance [chance2]" and a roll from
    /// 1 to 100. A roll of chance or less gives AfterState. Otherwise AfterState2 is chosen, unless
    /// AfterState3 is set and the roll exceeds chance plus chance2. Example: with "30 50", roll 25
    /// gives AfterState, roll 60 gives AfterState2 and roll 90 gives AfterState3.
    /// </summary>
    private string CheckSwitch(string afterState, AITransition transition)
    {
        if (transition.Switch == null || transition.Switch == "")
        {
            return afterState;
        }
        string s;
        // PopElement works on a local copy, so the Switch text is kept for later calls.
        string entrySwitch = transition.Switch;
        s = PopElement(ref entrySwitch);
        // Missing numbers count as 0. With Switch "0", every roll goes to AfterState2, or is split
        // by the second number when AfterState3 is set.
        int stateChance = s != null && s != "" ? int.Parse(s) : 0;

        s = PopElement(ref entrySwitch);
        int afterState2 = s != null && s != "" ? int.Parse(s) : 0;

        int value = UnityEngine.Random.Range(1, 101);

        if (value <= stateChance)
        {
            return transition.AfterState;
        }
        else
        {
            if (transition.AfterState3 == null || transition.AfterState3 == "" || value <= stateChance + afterState2)
            {
                return transition.AfterState2;
            }
            else
            {
                return transition.AfterState3;
            }
        }
    }
    /// <summary>
    /// Delay text is "min [max]" in minutes. While a delay is pending, a quoted timestamp is
    /// appended to it. The first time the trigger is true, a random delay is chosen, the due time
    /// is appended and false is returned. After that the transition fires once the game time
    /// reaches the due time while the trigger is still true. If the trigger turns false, the
    /// pending time is dropped and the countdown restarts the next time it is true.
    /// </summary>
    private bool CheckDelay(bool triggerActive, AITransition transition)
    {
        if (transition.Delay == null || transition.Delay == "")
        {
            return triggerActive;
        }
        else
        {
            string entryDelay = transition.Delay;
            // Only the appended due time is quoted, so a null here means no countdown is running
            // yet.
            string dateString = PopString(ref entryDelay);
            if (dateString != null)
            {
                if (triggerActive)
                {
                    DateTime triggerTime = DateTime.Parse(dateString);
                    if (ScenarioData.GameTime >= triggerTime)
                    {
                        // Removes exactly the " 'timestamp'" suffix added below and restores the
                        // original min/max text, so the next trigger starts a new countdown.
                        // Example: "10 30 '...'" goes back to "10 30".
                        transition.Delay = transition.Delay.Replace(" '" + dateString + "'", "");
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    transition.Delay = transition.Delay.Replace(" '" + dateString + "'", "");
                    return false;
                }
            }
            else
            {
                if (triggerActive)
                {
                    // delayMin must be a number. When max is absent, the delay is fixed at min.
                    int delayMin = int.Parse(PopElement(ref entryDelay));
                    string s = PopElement(ref entryDelay);
                    int delayMax = s != null && s != "" ? int.Parse(s) : delayMin;

                    // One is added because int Random.Range excludes its upper bound. Example: "10
                    // 30" yields 10 to 30 minutes inclusive.
                    int delay = UnityEngine.Random.Range(delayMin, delayMax + 1);

                    // The due time is stored inside the script's own Delay text, so the countdown
                    // lasts across passes. Because the gate schedules passes, firing happens on
                    // the first pass at or after the due time.
                    transition.Delay += " '" + ScenarioData.GameTime.AddMinutes(delay).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Builds the list UpdateGlobalVariable scans, from the side's global script. Transitions with
    /// no BeforeState come first. Transitions whose BeforeState matches the current variable, and
    /// whose ExcludeState does not, come after them. Because the scan stops at the first hit,
    /// any-state transitions take precedence. When the side has no global script, the list is
    /// empty.
    /// </summary>
    private List<AITransition> GetGlobalTransitions()
    {
        List<AITransition> transitionsList = new List<AITransition>();
        AIGlobalVariable globalVariable = IsAxis ? AIStratManager.Script.GlobalVariableAX : AIStratManager.Script.GlobalVariableAL;
        if (globalVariable == null)
        {
            return transitionsList;
        }
        string currVariable = ScenarioData.AIGlobalVariable(IsAxis);
        // ExcludeState is not consulted for the transitions with an empty BeforeState.
        transitionsList = globalVariable.Transitions == null ? new List<AITransition>() : globalVariable.Transitions.Where(x => x.BeforeState == null || x.BeforeState == "").ToList();
        transitionsList = transitionsList.Union((globalVariable.Transitions != null ? globalVariable.Transitions.Where(x => x.BeforeState != null && x.BeforeState != "" && x.BeforeState == currVariable && x.ExcludeState != currVariable).ToList() : new List<AITransition>())).ToList();
        return transitionsList;
    }
    /// <summary>
    /// At game start it carries out the script's initial orders, which are minefield removals and
    /// unit moves. On every call it then makes sure each unlocked group of the side has an active
    /// HQ.
    /// </summary>
    public void ExecuteStartDayActions()
    {
        if (ScenarioData.IsGameStart())
        {
            List<string> orderList = AIStratManager.Script.GetInitialActions(IsAxis);
            foreach (string entryOrder in orderList)
            {
                string entryString = entryOrder;
                string orderType = PopOrderType(1, ref entryString);
                // Format "RemoveMinefield col,row". A removal needs a minefield in that hex and a
                // positive side budget. Each removal spends one unit of budget, so orders beyond
                // the budget do nothing. The network message is queued before the minefield is
                // destroyed, and the AI area links are refreshed afterwards.
                if (orderType == "RemoveMinefield")
                {
                    HexMap.HexCoordinates hex = HexFromString(PopElement(ref entryString));
                    Minefield m = ScenarioData.Minefields.InHex(hex);
                    int removalCount = IsAxis ? ScenarioData.InitialMinefieldRemovalsAX : ScenarioData.InitialMinefieldRemovalsAL;
                    if (m != null && removalCount > 0)
                    {
                        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_MinefieldDelete, m.MinefieldId, "true");
                        Minefield.DestroyMinefield(m, true);
                        AIData.UpdateMinefieldLinks(m.Hex);
                        if (IsAxis)
                        {
                            ScenarioData.InitialMinefieldRemovalsAX--;
                        }
                        else
                        {
                            ScenarioData.InitialMinefieldRemovalsAL--;
                        }
                    }
                }
                else if (orderType == "MoveUnit")
                {
                    string unitName = PopString(ref entryString);
                    Unit unit = ScenarioData.Units.Find(unitName);
                    HexMap.HexCoordinates destinationHex = HexFromString(PopElement(ref entryString));
                    Stack sourceStack = unit.ParentStack;
                    if (sourceStack.UnitCount > 1)
                    {
                        foreach (Stack st in unit.ParentStack.SplitStack())
                        {
                            if (st.Units[0] == unit)
                            {
                                sourceStack = st;
                                break;
                            }
                        }
                    }
                    GameManager.TranslateStackPosition(sourceStack, destinationHex, true, null, false);
                    Stack.JoinStacks(destinationHex);
                }
            }
        }
        foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == IsAxis && !x.IsLocked).ToList())
        {
            // A group whose HQ is missing or not active gets a new HQ from its first stack
            // with an active unit.
            if (group.HQUnit == null || group.HQUnit.State != UnitState.Active)
            {
                DefaultHQ(group);
            }
        }
    }
    /// <summary>
    /// Scans the group's stacks in order and makes the first stack holding any active unit the HQ
    /// through PanelCommand.SetHQ. When no active unit exists, the group is left without a new HQ.
    /// </summary>
    private void DefaultHQ(Group group)
    {
        foreach (Stack stack in group.Stacks)
        {
            foreach (Unit unit in stack.Units)
            {
                if (unit.State == UnitState.Active)
                {
                    StackList stackList = new StackList();
                    stackList.Add(stack);
                    PanelCommand.SetHQ(stackList);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Turns the group's state text into a mission. Flag words such as ByRoad are stripped wherever
    /// they appear, then an optional &lt;marker&gt;, and then the first word is taken as the order.
    /// Example: "Attack ByRoad [10,5 20,15] 12 13" gives byRoad true, bounds from hex 10,5 to
    /// 20,15, and target areas 12 and 13. It returns true for a recognised order and false
    /// otherwise. inTransit is always false from here.
    /// </summary>
    private bool ExecuteState(Group group)
    {
        string entryOrder = group.AICurrentState;
        // PopBool matches plain substrings, so an area or group name containing a flag word would
        // lose that part of its text.
        bool byRoad = PopBool("ByRoad", ref entryOrder);
        bool byLand = PopBool("ByLand", ref entryOrder);
        bool noFormation = PopBool("NoFormation", ref entryOrder);
        bool noBypass = PopBool("NoBypass", ref entryOrder);
        bool areaOnly = PopBool("AreaOnly", ref entryOrder);
        bool inTransit = false;
        string markerName = PopMarker(ref entryOrder);
        string orderType = PopOrderType(1, ref entryOrder);

        if (orderType == "Attack")
        {
            // When the state lists no areas, AreasFromString falls back to the group's current
            // areas, which makes the group act where it already stands.
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.Attack, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "DefendAttack")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.DefendAttack, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "Defend")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.Defend, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "DefendOnly")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.DefendOnly, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "Besiege")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.Besiege, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "SiegeAttack")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            string missionAttributes = PopString(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            targetAreas.RemoveAt(0);
            UpdateMission(group, AIMissionType.SiegeAttack, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, missionAttributes);
            return true;
        }
        else if (orderType == "Hold")
        {
            // Hold takes no bounds, so everything after the word Hold is read as area ids or
            // names.
            List<AIArea> targetAreas = AreasFromString(group, entryOrder);
            UpdateMission(group, AIMissionType.Hold, targetAreas, null, null, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "ClearMinefield")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            string areaList = PopElement(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, areaList);
            UpdateMission(group, AIMissionType.ClearMinefield, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, entryOrder);
            return true;
        }
        else if (orderType == "BuildBridge")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            string areaList = PopElement(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, areaList);
            UpdateMission(group, AIMissionType.BuildBridge, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, entryOrder);
            return true;
        }
        else if (orderType == "RemoveBridge")
        {
            HexMap.HexRect areaBounds = PopHexRect(ref entryOrder);
            string areaList = PopElement(ref entryOrder);
            List<AIArea> targetAreas = AreasFromString(group, areaList);
            UpdateMission(group, AIMissionType.RemoveBridge, targetAreas, null, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, entryOrder);
            return true;
        }

        else if (orderType == "Retreat")
        {
            string areaList = PopElement(ref entryOrder);
            List<AIArea> targetAreas = new List<AIArea>();

            if (areaList != "")
            {
                targetAreas = AreasFromString(group, areaList);
            }
            else
            {
                //Retreat to second item in shortest or shortest route path (CalculateMissionPath runs Dijkstra shortest or graph specific shortest)
                Stack hq = group.HQUnit != null && group.HQUnit.ParentStack != null ? group.HQUnit.ParentStack : group.Stacks[0];
                AIArea objective = AITacManager.GetRoutArea(hq);
                List<int> path = CalculateMissionPath(group, hq.CurrentArea.Id, objective.Id, AIData.DijkstraStandard, null);
                // With a path of at least two areas, the group moves one step, to the area after
                // its current one. Otherwise it falls back to the areas it already occupies,
                // preferring the active ones.
                if (path != null && path.Count >= 2)
                {
                    AIArea nextArea = AIData.GetArea(path[1]);
                    targetAreas.Add(nextArea);
                }
                else if (group.CurrentAreasActive.Count > 0)
                {
                    targetAreas.AddRange(group.CurrentAreasActive);
                }
                else
                {
                    targetAreas.AddRange(group.CurrentAreas);
                }
            }

            UpdateMission(group, AIMissionType.Retreat, targetAreas, null, null, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            return true;
        }
        else if (orderType == "Follow")
        {
            Group targetGroup = ScenarioData.Groups.FindName(PopString(ref entryOrder));
            if (targetGroup == null) { return true; }


            AIArea targetGroupCurrentArea = null;
            if (targetGroup.CurrentAreasActive.Count == 1)
            {
                targetGroupCurrentArea = targetGroup.CurrentAreasActive[0];
            }
            else if (targetGroup.CurrentAreasActive.Count > 1 && targetGroup.Mission != null && targetGroup.Mission.TargetAreas != null && targetGroup.Mission.TargetAreas.Count > 0)
            {
                int distance = 0;
                AIData.GetClosest_Area2Area(targetGroup.Mission.TargetAreas[0], targetGroup.CurrentAreasActive, AIData.DijkstraStandard, out targetGroupCurrentArea, out distance);
            }
            if (targetGroupCurrentArea == null)
            {
                if (targetGroup.CurrentAreas.Count == 1)
                {
                    targetGroupCurrentArea = targetGroup.CurrentAreas[0];
                }
                else if (targetGroup.CurrentAreas.Count > 1 && targetGroup.Mission != null && targetGroup.Mission.TargetAreas != null && targetGroup.Mission.TargetAreas.Count > 0)
                {
                    int distance = 0;
                    AIData.GetClosest_Area2Area(targetGroup.Mission.TargetAreas[0], targetGroup.CurrentAreas, AIData.DijkstraStandard, out targetGroupCurrentArea, out distance);
                }
            }

            List<int> path = null;
            if (targetGroupCurrentArea != null)
            {
                // The existing path is kept when its last area links directly to the followed
                // group's area, so a follow already under way is not recomputed.
                if (group.Mission != null && group.Mission.Path != null && group.Mission.Path.Count > 0 && AIData.GetArea(group.Mission.Path[group.Mission.Path.Count - 1]).Links.Where(x => x.AdjacentArea.Id == targetGroupCurrentArea.Id).Any())
                {
                    path = group.Mission.Path;
                }
                if (path == null)
                {
                    foreach (AIArea ca1 in group.CurrentAreas)
                    {
                        if (AIData.IsAreaAdjacent(ca1, targetGroupCurrentArea))
                        {
                            path = new List<int>();
                            path.Add(ca1.Id);
                            break;
                        }
                    }
                }
                // The shortest path from any of the group's current areas is used. The first
                // candidate is taken even if it is null, and a later one replaces it only when it
                // is strictly shorter.
                if (path == null)
                {
                    List<int> path2;
                    foreach (AIArea ca2 in group.CurrentAreas)
                    {
                        path2 = CalculateMissionPath(group, ca2.Id, targetGroupCurrentArea.Id, AIData.DijkstraStandard, null);

                        if (path == null || (path2 != null && path2.Count < path.Count))
                        {
                            path = path2;
                        }
                    }
                    if (path != null && path.Count >= 2)
                    {
                        // The final element is the followed group's own area. Dropping it makes
                        // the follower stop beside that area. Example: path [3,7,9] with 9 as the
                        // target area becomes [3,7], and the mission targets area 7.
                        path.RemoveAt(path.Count - 1);
                    }
                }
            }

            if (path != null && path.Count > 0)
            {
                int areaId = path[path.Count - 1];
                UpdateMission(group, AIMissionType.Follow, new List<AIArea>() { AIData.GetArea(areaId) }, null, null, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
            }
            else
            {
                UpdateMission(group, AIMissionType.Follow, group.CurrentAreas, null, null, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, null);
                return true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Replaces the group's mission only when some parameter differs from the current mission. The
    /// group state text is compared as well, so a state change always yields a new mission. When
    /// nothing differs, the existing mission object is kept, even though ExecuteState calls this on
    /// every pass.
    /// </summary>
    private void UpdateMission(Group responseGroup, AIMissionType typeOfMission, List<AIArea> targetAreas, Group targetGroup, HexMap.HexRect areaBounds, bool byRoad, bool byLand, bool noFormation, bool noBypass, bool areaOnly, bool inTransit, string missionAttributes)
    {
        if (responseGroup.Mission == null || responseGroup.Mission.GroupState != responseGroup.AICurrentState
            || responseGroup.Mission.TypeOfMission != typeOfMission || !Util.IsListEqual(responseGroup.Mission.TargetAreas, targetAreas)
            || responseGroup.Mission.TargetGroup != targetGroup || responseGroup.Mission.AreaBounds != areaBounds
            || responseGroup.Mission.ByRoad != byRoad || responseGroup.Mission.ByLand != byLand || responseGroup.Mission.NoFormation != noFormation || responseGroup.Mission.NoBypass != noBypass || responseGroup.Mission.AreaOnly != areaOnly
            || responseGroup.Mission.InTransit != inTransit || responseGroup.Mission.MissionAttributes != missionAttributes)
        {
            responseGroup.Mission = AIMission.CreateMission(responseGroup, typeOfMission, targetAreas, targetGroup, areaBounds, byRoad, byLand, noFormation, noBypass, areaOnly, inTransit, missionAttributes);
        }
    }
    /// <summary>
    /// Runs a transition's action text. Only "TransferUnits 'group' 'unit' 'unit' ..." is
    /// understood. If no receiving group name is quoted, the parent group is used. Each named unit
    /// is moved to the receiving group, split from its stack first when it shares one. Units whose
    /// stack holds an HQ are not moved. An unknown receiving group makes the action fail without
    /// side effects.
    /// </summary>
    private bool ExecuteTransitionAction(Group parentGroup, string action)
    {
        string orderType = PopOrderType(1, ref action);

        if (orderType == "TransferUnits")
        {
            Group receivingGroup = GroupFromString(parentGroup, PopString(ref action));
            if (receivingGroup == null) { return false; }

            List<Unit> transferUnits = UnitsFromString(action);

            foreach (Unit u in transferUnits)
            {
                Stack stack = u.ParentStack;
                if (!stack.HasHQ())
                {
                    if (stack.UnitCount > 1)
                    {
                        foreach (Stack st in u.ParentStack.SplitStack())
                        {
                            if (st.Units[0] == u)
                            {
                                stack = st;
                                break;
                            }
                        }
                    }
                    Group.TransferStack(stack, stack.Grp, receivingGroup);
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Splits on single spaces, returns the first wordCount words joined by spaces and leaves the
    /// remainder in entryOrder. Example: wordCount 2 on "Enemy InArea [1,1 5,5] 12" returns "Enemy
    /// InArea" and leaves "[1,1 5,5] 12". With fewer words than wordCount, it returns null and
    /// leaves entryOrder unchanged.
    /// </summary>
    public static string PopOrderType(int wordCount, ref string entryOrder)
    {
        string[] words = entryOrder.Split(' ');

        if (words.Length >= wordCount)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = wordCount; i < words.Length; i++)
            {
                stringBuilder.Append(words[i]);
                if (i + 1 < words.Length)
                {
                    stringBuilder.Append(" ");
                }
            }
            entryOrder = stringBuilder.ToString();

            stringBuilder.Clear();
            for (int i = 0; i < wordCount; i++)
            {
                stringBuilder.Append(words[i]);
                if (i + 1 < wordCount)
                {
                    stringBuilder.Append(" ");
                }
            }
            return stringBuilder.ToString();
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// A trigger list is the AND of its lines and stops at the first false line. An absent or empty
    /// list is false here. Callers treat "all lists empty" separately as always true.
    /// </summary>
    private bool IsTriggerActive(Group group, List<string> trigger)
    {
        if (trigger == null || trigger.Count == 0) { return false; }

        for (int i = 0; i < trigger.Count; i++)
        {
            if (CheckTriggerLine(group, trigger[i]) == false)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// The first two words choose the condition, and the rest of the line holds its arguments.
    /// Every branch that does not return true falls through to false, as does an unknown condition.
    /// A group name left unquoted means the parent group, and missing areas mean the parent group's
    /// current areas.
    /// </summary>
    private bool CheckTriggerLine(Group parentGroup, string triggerLine)
    {
        string triggerType = PopOrderType(2, ref triggerLine);

        // Format "[optional bounds] N areas". The count of non-routed enemy units accumulates
        // across the listed areas in order and is not reset between them. Example: areas holding 2
        // and 3 enemy units with N 4 give a running total of 5, so the trigger is true.
        if (triggerType == "Enemy InAreaAbove")
        {
            HexMap.HexRect entryArea = PopHexRect(ref triggerLine);
            int number2 = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int count = 0;
            foreach (AIArea area in areaList)
            {
                StackList stackList = GetStacksInArea(area, !IsAxis, false, false, entryArea);
                if (stackList != null)
                {
                    foreach (Stack stack in stackList)
                    {
                        count += stack.Units.Count;
                    }
                }
                if (count >= number2)
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Enemy InAreaVisible")
        {
            HexMap.HexRect entryArea = PopHexRect(ref triggerLine);
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (AIArea area in areaList)
            {
                StackList stackList = GetStacksInArea(area, !IsAxis, false, true, entryArea);
                if (stackList.Count > 0)
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Enemy InArea")
        {
            HexMap.HexRect entryArea = PopHexRect(ref triggerLine);
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (AIArea area in areaList)
            {
                StackList enemyStackList = GetStacksInArea(area, !IsAxis, false, false, entryArea);
                if (enemyStackList.Count > 0)
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Enemy NotInAreaInvisible")
        {
            HexMap.HexRect entryArea = PopHexRect(ref triggerLine);
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (AIArea area in areaList)
            {
                StackList enemyStackList = GetStacksInArea(area, !IsAxis, false, false, entryArea);
                if (enemyStackList.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }
        else if (triggerType == "Enemy NotInArea")
        {
            HexMap.HexRect entryArea = PopHexRect(ref triggerLine);
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (AIArea area in areaList)
            {
                StackList stackList = GetStacksInArea(area, !IsAxis, false, true, entryArea);
                if (stackList.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }
        else if (triggerType == "Enemy AdjacentToGroup")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            foreach (Stack stack in responseGroup.Stacks)
            {
                if (GameGlobal.IsInsideZOCActive(!IsAxis, stack.HexCoord.Col, stack.HexCoord.Row))
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Enemy AdjacentToObjective")
        {
            Objective objective = ScenarioData.Objectives.Find(PopString(ref triggerLine));
            if (GameGlobal.IsInsideZOCActive(!IsAxis, objective.Hex.Col, objective.Hex.Row))
            {
                return true;
            }
        }

        else if (triggerType == "Enemy InsideRectAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            int count = 0;
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    count += stack.Units.Count;
                }
            }
            if (count >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy InsideRectBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            int count = 0;
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    count += stack.Units.Count;
                }
            }
            if (count <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy InsideRect")
        {
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Enemy NotInsideRectInvisible")
        {
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    return false;
                }
            }
            return true;

        }
        else if (triggerType == "Enemy NotInsideRect")
        {
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false && x.VisibleToEnemy).ToList())
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    return false;
                }
            }
            return true;

        }
        else if (triggerType == "Enemy NotInHexAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<HexMap.HexCoordinates> checkHexList = new List<HexMap.HexCoordinates>();
            while (triggerLine.Length > 0)
            {
                checkHexList.Add(HexFromString(PopElement(ref triggerLine)));
            }
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                foreach (HexMap.HexCoordinates checkHex in checkHexList)
                {
                    if (stack.HexCoord.Equals(checkHex))
                    {
                        checkHexList.Remove(checkHex);
                        break;
                    }
                }
            }
            if (checkHexList.Count >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy NotInHex")
        {
            List<HexMap.HexCoordinates> checkHexList = new List<HexMap.HexCoordinates>();
            while (triggerLine.Length > 0)
            {
                checkHexList.Add(HexFromString(PopElement(ref triggerLine)));
            }
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                foreach (HexMap.HexCoordinates checkHex in checkHexList)
                {
                    if (stack.HexCoord.Equals(checkHex))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        else if (triggerType == "Enemy InHex")
        {
            List<HexMap.HexCoordinates> checkHexList = new List<HexMap.HexCoordinates>();
            while (triggerLine.Length > 0)
            {
                checkHexList.Add(HexFromString(PopElement(ref triggerLine)));
            }
            foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != IsAxis && x.InRout == false).ToList())
            {
                foreach (HexMap.HexCoordinates checkHex in checkHexList)
                {
                    if (stack.HexCoord.Equals(checkHex))
                    {
                        return true;
                    }
                }
            }
        }
        else if (triggerType == "Enemy MoraleLossesAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            int losses = AverageMoraleLosses(ScenarioData.Stacks, !IsAxis, false);
            if (losses >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy MoraleLossesBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            int losses = AverageMoraleLosses(ScenarioData.Stacks, !IsAxis, false);
            if (losses <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy AreaStrengthBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int strength = TotalStrengthInArea(areaList, !IsAxis);
            if (strength <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy AreaStrengthAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int strength = TotalStrengthInArea(areaList, !IsAxis);
            if (strength >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy AreaNonRoutedBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int numNonRouted = AreaNonRoutedCount(areaList, !IsAxis);
            if (numNonRouted <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy AreaNonRoutedAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int numNonRouted = AreaNonRoutedCount(areaList, !IsAxis);
            if (numNonRouted >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Enemy BCAboveOwn")
        {
            List<AIArea> areaList1 = AreasFromString(parentGroup, triggerLine);
            int bc1 = areaList1.Sum(x => parentGroup.IsAxis ? x.AlliedBC : x.AxisBC);
            string groupState = parentGroup.AICurrentState;
            string route = PopOrderType(1, ref groupState);
            if (route == "DefendAttack" || route == "Defend" || route == "Attack")
            {
                PopHexRect(ref groupState);
                List<AIArea> areaList2 = AreasFromString(parentGroup, groupState);
                if (parentGroup.CurrentAreas.Intersect(areaList2).Any())
                {
                    bc1 = areaList2.Sum(x => parentGroup.IsAxis ? x.AlliedBC : x.AxisBC);
                }
            }
            int bc2 = parentGroup.GetBC();
            if (bc1 > bc2)
            {
                return true;
            }
        }

        else if (triggerType == "Friend AdjacentToObjective")
        {
            Objective objective = ScenarioData.Objectives.Find(PopString(ref triggerLine));
            if (GameGlobal.IsInsideZOCActive(IsAxis, objective.Hex.Col, objective.Hex.Row))
            {
                return true;
            }
        }
        else if (triggerType == "Friend AdjacentToHex")
        {
            HexMap.HexCoordinates entryHex = HexFromString(PopElement(ref triggerLine));
            if (GameGlobal.IsInsideZOCActive(IsAxis, entryHex.Col, entryHex.Row))
            {
                return true;
            }
        }
        else if (triggerType == "Friend NotInArea")
        {
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == IsAxis).ToList())
            {
                if (InCurrentArea(group, areaList))
                {
                    return false;
                }
            }
            return true;
        }
        else if (triggerType == "Friend InArea")
        {
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == IsAxis).ToList())
            {
                if (InCurrentArea(group, areaList))
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Friend AreaStrengthBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int strength = TotalStrengthInArea(areaList, IsAxis);
            if (strength <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Friend AreaStrengthAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int strength = TotalStrengthInArea(areaList, IsAxis);
            if (strength >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Friend AreaNonRoutedBelow")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int numNonRouted = AreaNonRoutedCount(areaList, IsAxis);
            if (numNonRouted <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Friend AreaNonRoutedAbove")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            int numNonRouted = AreaNonRoutedCount(areaList, IsAxis);
            if (numNonRouted >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group InAreaAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            List<AIArea> areaList = AreasFromString(parentGroup, triggerLine);
            foreach (AIArea area in areaList)
            {
                int count = 0;
                foreach (Stack stack in responseGroup.Stacks)
                {
                    if (stack.CurrentArea == area)
                    {
                        count += stack.UnitCount;
                    }
                }
                if (count >= number)
                {
                    return true;
                }
            }
        }

        else if (triggerType == "Group InArea")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            List<AIArea> targetAreas = AreasFromString(parentGroup, triggerLine);
            if (InCurrentArea(responseGroup, targetAreas))
            {
                return true;
            }
        }
        else if (triggerType == "Group NotInArea")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            List<AIArea> targetAreas = AreasFromString(parentGroup, triggerLine);
            if (!InCurrentArea(responseGroup, targetAreas))
            {
                return true;
            }
        }
        else if (triggerType == "Group InCenterArea")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            List<AIArea> targetAreas = AreasFromString(parentGroup, triggerLine);

            bool inCenter = false;
            int notRouted = 0;
            int inArea = 0;
            int adjacentArea = 0;
            foreach (Stack stack in responseGroup.Stacks)
            {
                if (!stack.InRout)
                {
                    notRouted += stack.UnitCount;
                    foreach (AIArea area in targetAreas)
                    {
                        if (InCenterArea(area, stack.HexCoord))
                        {
                            inCenter = true;
                        }
                        if (stack.CurrentArea == area)
                        {
                            inArea += stack.UnitCount;
                        }
                        else if (AIData.IsAreaAdjacent(stack.CurrentArea, area))
                        {
                            adjacentArea += stack.UnitCount;
                        }
                    }
                }
            }
            if (inCenter && inArea >= Mathf.CeilToInt(notRouted / 2f) && inArea + adjacentArea == notRouted)
            {
                return true;
            }
        }
        else if (triggerType == "Group NotInsideRect")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            foreach (Stack stack in responseGroup.Stacks)
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    return false;
                }
            }
            return true;
        }
        else if (triggerType == "Group InsideRect")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            HexMap.HexCoordinates corner1 = HexFromString(PopElement(ref triggerLine));
            HexMap.HexCoordinates corner2 = HexFromString(PopElement(ref triggerLine));
            foreach (Stack stack in responseGroup.Stacks)
            {
                if (Util.IsInRect(stack.HexCoord, corner1.Col, corner1.Row, corner2.Col, corner2.Row))
                {
                    return true;
                }
            }
        }
        else if (triggerType == "Group MoraleLossesAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int losses = AverageMoraleLosses(responseGroup.Stacks, IsAxis, false);
            if (losses >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group MoraleLossesBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int losses = AverageMoraleLosses(responseGroup.Stacks, IsAxis, false);
            if (losses <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group MoraleBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int morale = AverageMoraleLeft(responseGroup.Stacks);
            if (morale <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group NoSupplyAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int noSupplyPercentage = NoSupplyPercentage(responseGroup.Stacks, true);
            if (noSupplyPercentage >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group LowSupplyBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int lowSupplyPercentage = LowSupplyPercentage(responseGroup.Stacks, true);
            if (lowSupplyPercentage <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group RoutedBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int numRouted = RoutedCount(responseGroup.Stacks, responseGroup.IsAxis);
            if (numRouted <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group RoutedAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int numRouted = RoutedCount(responseGroup.Stacks, responseGroup.IsAxis);
            if (numRouted >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group NonRoutedBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int numNonRouted = NonRoutedCount(responseGroup.Stacks, responseGroup.IsAxis);
            if (numNonRouted <= number && responseGroup.GetUnitCount() > number)
            {
                return true;
            }
        }
        else if (triggerType == "Group NonRoutedAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int numNonRouted = NonRoutedCount(responseGroup.Stacks, responseGroup.IsAxis);
            if (numNonRouted >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group StrengthBelow")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int strength = TotalStrength(responseGroup.Stacks);
            if (strength <= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group StrengthAbove")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            int number = int.Parse(PopElement(ref triggerLine));
            int strength = TotalStrength(responseGroup.Stacks);
            if (strength >= number)
            {
                return true;
            }
        }
        else if (triggerType == "Group State")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            string state = PopString(ref triggerLine);
            if (responseGroup.AICurrentState.Contains(state))
            {
                return true;
            }
        }
        else if (triggerType == "Group NotState")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            string state = PopString(ref triggerLine);
            if (!responseGroup.AICurrentState.Contains(state))
            {
                return true;
            }
        }
        else if (triggerType == "Group InCombat")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }

            foreach (Stack stack in responseGroup.Stacks)
            {
                if (stack.InCombat)
                {
                    return true;
                }
            }

        }
        else if (triggerType == "Group AtFullStrength")
        {
            Group responseGroup = GroupFromString(parentGroup, PopString(ref triggerLine));
            if (responseGroup == null) { return false; }
            float actual = TotalStrengthFloat(responseGroup.Stacks);
            float total = TotalStartingStrengthFloat(responseGroup.Stacks);
            if (actual == total)
            {
                return true;
            }
        }

        else if (triggerType == "Objective IsEnemy")
        {
            Objective objective = ScenarioData.Objectives.Find(PopString(ref triggerLine));
            if (objective.IsAxis != IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "Objective IsFriendly")
        {
            Objective objective = ScenarioData.Objectives.Find(PopString(ref triggerLine));
            if (objective.IsAxis == IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "SupplySource IsEnemy")
        {
            SupplySource supplySource = ScenarioData.SupplySources.Find(PopString(ref triggerLine));
            if (supplySource.IsAxis != IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "SupplySource IsFriendly")
        {
            SupplySource supplySource = ScenarioData.SupplySources.Find(PopString(ref triggerLine));
            if (supplySource.IsAxis == IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "Airfield IsEnemy")
        {
            Airfield airfield = ScenarioData.Airfields.Find(PopString(ref triggerLine));
            if (airfield.IsAxis != IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "Airfield IsFriendly")
        {
            Airfield airfield = ScenarioData.Airfields.Find(PopString(ref triggerLine));
            if (airfield.IsAxis == IsAxis)
            {
                return true;
            }
        }
        else if (triggerType == "Fort IsFriendly")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (Util.IsHexFriendly(hex, IsAxis))
            {
                return true;
            }
        }
        else if (triggerType == "Fort NotFriendly")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (Util.IsHexFriendly(hex, !IsAxis))
            {
                return true;
            }
        }

        else if (triggerType == "Timer Before")
        {
            DateTime triggerTime = DateTime.Parse(triggerLine);
            if (ScenarioData.GameTime < triggerTime)
            {
                return true;
            }
        }
        else if (triggerType == "Timer After")
        {
            DateTime triggerTime = DateTime.Parse(triggerLine);
            if (ScenarioData.GameTime >= triggerTime)
            {
                return true;
            }
        }
        else if (triggerType == "TimeOfDay Before")
        {
            TimeSpan triggerTime = TimeSpan.Parse(triggerLine);
            if (ScenarioData.GameTime.TimeOfDay < triggerTime)
            {
                return true;
            }
        }
        else if (triggerType == "TimeOfDay After")
        {
            TimeSpan triggerTime = TimeSpan.Parse(triggerLine);
            if (ScenarioData.GameTime.TimeOfDay >= triggerTime)
            {
                return true;
            }
        }
        else if (triggerType == "Date Equals")
        {
            DateTime triggerDate = DateTime.Parse(triggerLine);
            if (ScenarioData.GameTime.Date.Equals(triggerDate.Date))
            {
                return true;
            }
        }

        else if (triggerType == "Minefield NotExists")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (ScenarioData.Minefields.Where(x => x.Hex.Equals(hex)).Count() == 0)
            {
                return true;
            }
        }
        else if (triggerType == "Minefield Exists")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (ScenarioData.Minefields.Where(x => x.Hex.Equals(hex)).Count() > 0)
            {
                return true;
            }
        }
        else if (triggerType == "Bridge NotExists")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (ScenarioData.Bridges.Where(x => x.Hex.Equals(hex)).Count() == 0)
            {
                return true;
            }
        }
        else if (triggerType == "Bridge Exists")
        {
            HexMap.HexCoordinates hex = HexFromString(PopElement(ref triggerLine));
            if (ScenarioData.Bridges.Where(x => x.Hex.Equals(hex) && x.StatePercent >= 100).Count() > 0)
            {
                return true;
            }
        }

        else if (triggerType == "CurrentMineRemovals Above")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            int removalCount = ScenarioData.CurrentMineRemovals(IsAxis);
            foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == IsAxis && x.AICurrentState.Contains("ClearMinefield")).ToList())
            {
                if (group.Stacks.Where(x => x.IsRemovingMinefield()).Count() == 0)
                {
                    removalCount--;
                }
            }
            if (removalCount >= number)
            {
                return true;
            }
        }
        else if (triggerType == "CurrentBridgeActions Above")
        {
            int number = int.Parse(PopElement(ref triggerLine));
            int actionCount = ScenarioData.CurrentBridgeActions(IsAxis);
            foreach (Group group in ScenarioData.Groups.Where(x => x.IsAxis == IsAxis && (x.AICurrentState.Contains("BuildBridge") || x.AICurrentState.Contains("RemoveBridge"))).ToList())
            {
                if (group.Stacks.Where(x => x.IsRemovingBuildingBridge()).Count() == 0)
                {
                    actionCount--;
                }
            }
            if (actionCount >= number)
            {
                return true;
            }
        }
        else if (triggerType == "GlobalVariable Equals")
        {
            string globalVariableName = PopString(ref triggerLine);
            if (ScenarioData.AIGlobalVariable(IsAxis) == globalVariableName)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Percentage of counted units with no fuel or no ammo, rounded up. Example: 1 of 3 gives 33.3,
    /// returned as 34. With no units counted, it returns 0.
    /// </summary>
    private int NoSupplyPercentage(StackList stackList, bool excludeRouted)
    {
        int noAmmoFuelCount = 0;
        int count = 0;
        foreach (Stack stack in stackList)
        {
            if (!stack.InRout || !excludeRouted)
            {
                foreach (Unit unit in stack.Units)
                {
                    if (unit.FuelNo || unit.AmmoNo)
                    {
                        noAmmoFuelCount++;
                    }
                    count++;
                }
            }
        }
        int perc = 0;
        if (count > 0)
        {
            perc = Mathf.CeilToInt((100f * noAmmoFuelCount) / count);
        }
        return perc;
    }
    /// <summary>
    /// Tests a box of offset coordinates around the area's central hex, spanning two columns either
    /// side and from one row above to two rows below.
    /// </summary>
    public static bool InCenterArea(AIArea area, HexMap.HexCoordinates hex)
    {
        return (area.CentralHex.Col - 2 <= hex.Col && hex.Col <= area.CentralHex.Col + 2 && area.CentralHex.Row - 1 <= hex.Row && hex.Row <= area.CentralHex.Row + 2);
    }
    private int LowSupplyPercentage(StackList stackList, bool excludeRouted)
    {
        int lowAmmoFuelCount = 0;
        int count = 0;
        foreach (Stack stack in stackList)
        {
            if (!stack.InRout || !excludeRouted)
            {
                foreach (Unit unit in stack.Units)
                {
                    if (unit.FuelLow || unit.AmmoLow || unit.FuelNo || unit.AmmoNo)
                    {
                        lowAmmoFuelCount++;
                    }
                    count++;
                }
            }
        }
        int perc = 0;
        if (count > 0)
        {
            perc = Mathf.CeilToInt((100f * lowAmmoFuelCount) / count);
        }
        return perc;
    }
    /// <summary>
    /// Mean of MoraleMax minus Morale over matching units, rounded up. Example: losses of 10 and 5
    /// give 7.5, returned as 8. With no matching units, it returns 0.
    /// </summary>
    public static int AverageMoraleLosses(StackList stackList, bool isAxis, bool excludeRouted)
    {
        float totalLosses = 0;
        int unitCount = 0;
        foreach (Stack stack in stackList)
        {
            if (stack.IsAxis == isAxis && (!stack.InRout || !excludeRouted))
            {
                foreach (Unit unit in stack.Units)
                {
                    totalLosses += (unit.MoraleMax - unit.Morale);
                    unitCount++;
                }
            }
        }
        int perc = 0;
        if (unitCount > 0)
        {
            perc = Mathf.CeilToInt(totalLosses / unitCount);
        }
        return perc;
    }
    /// <summary>
    /// Routed stacks add no morale but still count in the divisor, which pulls the average down.
    /// Example: infantry at 40 plus a routed one give 40/2, which is 20. Non-artillery units are
    /// used when they have any morale. The artillery average is used only when non-artillery morale
    /// totals zero, and otherwise the result is 0.
    /// </summary>
    public static int AverageMoraleLeft(StackList stackList)
    {
        float totalMorale = 0;
        float totalMoraleArtillery = 0;
        int unitCount = 0;
        int unitCountArtillery = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                if (unit.TypeOfUnit == UnitType.Artillery)
                {
                    if (!stack.InRout)
                    {
                        totalMoraleArtillery += unit.Morale;
                    }
                    unitCountArtillery++;
                }
                else
                {
                    if (!stack.InRout)
                    {
                        totalMorale += unit.Morale;
                    }
                    unitCount++;
                }
            }
        }
        if (totalMorale > 0 && unitCount > 0)
        {
            return Mathf.CeilToInt(totalMorale / unitCount);
        }
        else if (totalMorale == 0 && unitCountArtillery > 0)
        {
            return Mathf.CeilToInt(totalMoraleArtillery / unitCountArtillery);
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Rout is read per unit, while the side is read from the stack.
    /// </summary>
    public static int RoutedCount(StackList stackList, bool isAxis)
    {
        int count = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                if (stack.IsAxis == isAxis && unit.InRout)
                {
                    count++;
                }
            }
        }
        return count;
    }
    public static int NonRoutedCount(StackList stackList, bool isAxis)
    {
        int count = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                if (stack.IsAxis == isAxis && !unit.InRout)
                {
                    count++;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// Uses each stack's hex, mapped through GetAreaForHex, rather than Stack.CurrentArea. Stacks
    /// on hexes with no area are skipped.
    /// </summary>
    public static int AreaNonRoutedCount(List<AIArea> areaList, bool isAxis)
    {
        int count = 0;
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == isAxis).ToList())
        {
            AIArea area = AIData.GetAreaForHex(stack.HexCoord);
            if (area != null && areaList.Contains(area))
            {
                foreach (Unit unit in stack.Units)
                {
                    if (!unit.InRout)
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }
    public static int TotalStrength(StackList stackList)
    {
        int strength = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                strength += unit.Strength;
            }
        }
        return strength;
    }
    public static float TotalStrengthFloat(StackList stackList)
    {
        float strength = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                strength += unit.StrengthFloat;
            }
        }
        return strength;
    }
    public static float TotalStartingStrengthFloat(StackList stackList)
    {
        float strength = 0;
        foreach (Stack stack in stackList)
        {
            foreach (Unit unit in stack.Units)
            {
                strength += unit.StartingStrengthFloat;
            }
        }
        return strength;
    }
    public static int TotalStrengthInArea(List<AIArea> areaList, bool isAxis)
    {
        int strength = 0;
        foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis == isAxis).ToList())
        {
            AIArea area = AIData.GetAreaForHex(stack.HexCoord);
            if (area != null && areaList.Contains(area))
            {
                foreach (Unit unit in stack.Units)
                {
                    strength += unit.Strength;
                }
            }
        }
        return strength;
    }
    /// <summary>
    /// An empty or missing name stands for the caller's own group. Otherwise the lookup result is
    /// returned, which callers test for null.
    /// </summary>
    public static Group GroupFromString(Group entryGroup, string entryString)
    {
        Group group = null;

        if (entryString == null || entryString == "")
        {
            group = entryGroup;
        }
        else
        {
            group = ScenarioData.Groups.FindName(entryString);
        }

        return group;
    }
    /// <summary>
    /// Each space-separated token is read as an area id when it is numeric and as an area name
    /// otherwise, and unknown ones are dropped. Example: "12 Ridge 99" with no area 99 gives area
    /// 12 and the area named Ridge. Empty text yields the group's current areas, or an empty list
    /// when the group is null.
    /// </summary>
    public static List<AIArea> AreasFromString(Group group, string entryString)
    {
        List<AIArea> areaList = new List<AIArea>();

        if (entryString == null || entryString == "")
        {
            if (group != null)
            {
                areaList.AddRange(group.CurrentAreas);
            }
        }
        else
        {
            string[] values = entryString.Split(' ').Where(x => x != null && x != "").ToArray();
            int areaNumber = 0;
            foreach (string value in values)
            {
                if (int.TryParse(value, out areaNumber))
                {
                    AIArea area = AIData.GetArea(areaNumber);
                    if (area != null)
                    {
                        areaList.Add(area);
                    }
                }
                else
                {
                    AIArea area = AIData.GetAreaByName(value);
                    if (area != null)
                    {
                        areaList.Add(area);
                    }
                }
            }
        }
        return areaList;
    }
    /// <summary>
    /// Expects every unit name in single quotes. Names that match no unit are dropped.
    /// </summary>
    public static List<Unit> UnitsFromString(string entryString)
    {
        List<Unit> unitList = new List<Unit>();

        while (entryString.Length > 0)
        {
            string unitName = PopString(ref entryString);
            Unit unit = ScenarioData.Units.Find(unitName);
            if (unit != null)
            {
                unitList.Add(unit);
            }
        }
        return unitList;
    }
    /// <summary>
    /// Parses "col,row" as offset coordinates, for example "14,7". Both parts must be integers.
    /// </summary>
    public static HexMap.HexCoordinates HexFromString(string entryString)
    {
        string[] hexString = entryString.Split(',');
        return HexMap.HexCoordinates.FromOffsetCoordinates(int.Parse(hexString[0]), int.Parse(hexString[1]));
    }
    /// <summary>
    /// Takes text up to the first space. Example: "12 13 14" gives "12" and leaves "13 14". Without
    /// a space, the whole text is returned and the rest becomes empty.
    /// </summary>
    public static string PopElement(ref string entryString)
    {
        int index = entryString.IndexOf(" ");
        string popString;
        if (index > -1)
        {
            popString = entryString.Substring(0, index);
            entryString = entryString.Remove(0, index + 1);
        }
        else
        {
            popString = entryString;
            entryString = "";
        }
        entryString = CleanSpaces(entryString);
        return popString;
    }
    /// <summary>
    /// Extracts the first single-quoted span anywhere in the text, so names may contain spaces.
    /// Example: "'Group A' 5" gives "Group A" and leaves "5". With fewer than two quotes, it
    /// returns null and the text is unchanged.
    /// </summary>
    public static string PopString(ref string entryString)
    {
        int index1 = entryString.IndexOf("'");
        int index2 = entryString.IndexOf("'", index1 + 1);
        if (index1 == -1 || index2 == -1)
        {
            return null;
        }
        string popString = entryString.Substring(index1, (index2 - index1) + 1).Replace("'", "");
        entryString = entryString.Remove(index1, (index2 - index1) + 1);

        entryString = CleanSpaces(entryString);
        return popString;
    }
    /// <summary>
    /// Removes the first &lt;...&gt; span. The returned value keeps its angle brackets, and only
    /// apostrophes are stripped from it.
    /// </summary>
    public static string PopMarker(ref string entryString)
    {
        int index1 = entryString.IndexOf("<");
        int index2 = entryString.IndexOf(">", index1 + 1);
        if (index1 == -1 || index2 == -1)
        {
            return null;
        }
        string popString = entryString.Substring(index1, (index2 - index1) + 1).Replace("'", "");
        entryString = entryString.Remove(index1, (index2 - index1) + 1);

        entryString = CleanSpaces(entryString);
        return popString;
    }
    /// <summary>
    /// Reads "[col,row col,row]" from anywhere in the text, with the two corners separated by one
    /// space. It returns null and leaves the text unchanged when there are no brackets.
    /// </summary>
    public static HexMap.HexRect PopHexRect(ref string entryString)
    {
        int index1 = entryString.IndexOf("[");
        int index2 = entryString.IndexOf("]", index1 + 1);
        if (index1 == -1 || index2 == -1)
        {
            return null;
        }
        string[] rectData = entryString.Substring(index1 + 1, (index2 - index1) - 1).Split(' ');

        HexMap.HexRect popRect = new HexMap.HexRect(HexFromString(rectData[0]), HexFromString(rectData[1]));

        entryString = entryString.Remove(index1, (index2 - index1) + 1);

        entryString = CleanSpaces(entryString);
        return popRect;
    }
    /// <summary>
    /// Trying the version with a leading space first removes the separator together with the word.
    /// Every occurrence is removed.
    /// </summary>
    public static bool PopBool(string boolName, ref string entryString)
    {
        if (entryString.Contains(" " + boolName))
        {
            entryString = entryString.Replace(" " + boolName, "");
            entryString = CleanSpaces(entryString);
            return true;
        }
        else if (entryString.Contains(boolName))
        {
            entryString = entryString.Replace(boolName, "");
            entryString = CleanSpaces(entryString);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Runs of two to four spaces collapse to one, then one leading and one trailing space are
    /// trimmed. A text of length one is left as it is.
    /// </summary>
    public static string CleanSpaces(string entryString)
    {
        string cleanString = entryString;
        cleanString = cleanString.Replace("   ", " ");
        cleanString = cleanString.Replace("  ", " ");
        if (cleanString.Length > 1 && cleanString.Substring(0, 1) == " ")
        {
            cleanString = cleanString.Substring(1, cleanString.Length - 1);
        }
        if (cleanString.Length > 1 && cleanString.Substring(cleanString.Length - 1, 1) == " ")
        {
            cleanString = cleanString.Substring(0, cleanString.Length - 1);
        }
        return cleanString;
    }
    /// <summary>
    /// Tries the preferred graph first and the standard graph second. When bypass areas are given,
    /// it first looks for routes avoiding them. If the step into the destination crosses a river
    /// from an area already holding more of the group's side than MaxUnitsPerArea, it looks again
    /// while avoiding that area. The detour is taken only if it is no longer than the original
    /// route.
    /// </summary>
    public static List<int> CalculateMissionPath(Group group, int fromAreaId, int toAreaId, Dijkstra.Graph preferGraph, List<int> bypassAreas = null)
    {
        List<int> areaPath = null;

        if (bypassAreas != null && bypassAreas.Count > 0)
        {
            areaPath = Dijkstra.DijkstraCalculator.CalculatePath(preferGraph, fromAreaId, toAreaId, bypassAreas);
            if (areaPath == null && preferGraph != AIData.DijkstraStandard)
            {
                areaPath = Dijkstra.DijkstraCalculator.CalculatePath(AIData.DijkstraStandard, fromAreaId, toAreaId, bypassAreas);
            }
        }
        if (areaPath == null)
        {
            areaPath = Dijkstra.DijkstraCalculator.GetPath(preferGraph, fromAreaId, toAreaId);
            if (areaPath == null && preferGraph != AIData.DijkstraStandard)
            {
                areaPath = Dijkstra.DijkstraCalculator.GetPath(AIData.DijkstraStandard, fromAreaId, toAreaId);
            }
        }

        // A path needs more than two entries to have an area before the destination that differs
        // from the start.
        if (group != null && areaPath != null && areaPath.Count > 2)
        {
            AIArea checkArea = AIData.GetArea(areaPath[areaPath.Count - 2]);
            AILink area2AreaLink = checkArea.Links.Where(x => x.AdjacentArea.Id == toAreaId).FirstOrDefault();
            if (area2AreaLink != null && area2AreaLink.LinkType == AILinkType.River && AIData.GetUnitCount(group.IsAxis, checkArea) > AIStratManager.MaxUnitsPerArea)
            {
                List<int> area3CrossingPath = CalculateMissionPath(group, fromAreaId, toAreaId, preferGraph, new List<int>() { checkArea.Id });
                if (area3CrossingPath != null && area3CrossingPath.Count > 0 && area3CrossingPath.Count <= areaPath.Count)
                {
                    areaPath = area3CrossingPath;
                }
            }
        }
        return areaPath;
    }
    /// <summary>
    /// Returns a copy without its first fromIndex entries, or null if fewer than two remain.
    /// Example: [1,2,3,4] with fromIndex 2 gives [3,4]. The original list is left unchanged.
    /// </summary>
    public static List<int> ShortenPath(List<int> originalPath, int fromIndex)
    {
        List<int> path = originalPath.ToList();
        for (int i = fromIndex - 1; i >= 0; i--)
        {
            path.RemoveAt(i);
        }
        if (path.Count < 2)
        {
            path = null;
        }
        return path;
    }
    /// <summary>
    /// A null isAxis matches both sides. Stacks are matched by CurrentArea, and each stack is added
    /// once even when areas repeat.
    /// </summary>
    public static StackList GetStacksInAreaList(List<AIArea> areaList, bool? isAxis, bool includeRout = false, bool onlyVisible = false, HexMap.HexRect areaBounds = null)
    {
        StackList stackList = new StackList();
        for (int s = 0; s < ScenarioData.Stacks.Count; s++)
        {
            Stack stack = ScenarioData.Stacks[s];
            if (isAxis != null && stack.IsAxis != isAxis) { continue; }
            if (includeRout || !stack.InRout)
            {
                if (!onlyVisible || stack.VisibleToEnemy)
                {
                    if (areaBounds == null || Util.IsInRect(stack.HexCoord, areaBounds.Hex1, areaBounds.Hex2))
                    {
                        for (int a = 0; a < areaList.Count; a++)
                        {
                            if (stack.CurrentArea == areaList[a] && !stackList.Contains(stack))
                            {
                                stackList.Add(stack);
                            }
                        }
                    }
                }
            }
        }

        return stackList;
    }
    public static StackList GetStacksInArea(AIArea area, bool? isAxis, bool includeRout = false, bool onlyVisible = false, HexMap.HexRect areaBounds = null)
    {
        List<AIArea> areaList = new List<AIArea>();
        areaList.Add(area);
        return GetStacksInAreaList(areaList, isAxis, includeRout, onlyVisible, areaBounds);
    }
    /// <summary>
    /// When the group stands on none of the rectangle's four corners, any hex is accepted. The
    /// bounds only restrict hexes once the group is at their edge.
    /// </summary>
    private static bool InAreaBounds(Group group, HexMap.HexCoordinates hex)
    {
        if (group.Mission == null || group.Mission.AreaBounds == null) { return true; }

        HexMap.HexRect rect = group.Mission.AreaBounds;
        if (!InCurrentArea(group, HexMap.HexCoordinates.FromOffsetCoordinates(rect.Hex1.Col, rect.Hex1.Row))
            && !InCurrentArea(group, HexMap.HexCoordinates.FromOffsetCoordinates(rect.Hex1.Col, rect.Hex2.Row))
            && !InCurrentArea(group, HexMap.HexCoordinates.FromOffsetCoordinates(rect.Hex2.Col, rect.Hex1.Row))
            && !InCurrentArea(group, HexMap.HexCoordinates.FromOffsetCoordinates(rect.Hex2.Col, rect.Hex2.Row)))
        {
            return true;
        }
        else if (rect.Contains(hex))
        {
            return true;
        }
        return false;
    }
    public static bool InTargetArea(GroupList groupList, HexMap.HexCoordinates hex)
    {
        foreach (Group group in groupList)
        {
            if (InTargetArea(group, hex)) { return true; }
        }
        return false;
    }
    /// <summary>
    /// Maps the hex through AIData.AreaGrid and checks it against the mission's target area ids.
    /// With no mission, it is false.
    /// </summary>
    public static bool InTargetArea(Group group, HexMap.HexCoordinates hex)
    {
        if (group.Mission == null || group.Mission.TargetAreas == null) { return false; }

        int areaId = AIData.AreaGrid[hex.Col, hex.Row];
        for (int i = 0; i < group.Mission.TargetAreas.Count; i++)
        {
            if (group.Mission.TargetAreas[i].Id == areaId) { return true; }
        }
        return false;
    }
    public static bool InCurrentArea(GroupList groupList, List<AIArea> areaList)
    {
        foreach (Group group in groupList)
        {
            foreach (AIArea area in areaList)
            {
                if (InCurrentArea(group, area.Id)) { return true; }
            }
        }
        return false;
    }
    public static bool InCurrentArea(Group group, List<AIArea> areaList)
    {
        foreach (AIArea area in areaList)
        {
            if (InCurrentArea(group, area.Id)) { return true; }
        }
        return false;
    }
    public static bool InCurrentArea(GroupList groupList, HexMap.HexCoordinates hex)
    {
        foreach (Group group in groupList)
        {
            if (InCurrentArea(group, hex)) { return true; }
        }
        return false;
    }
    /// <summary>
    /// Resolves the hex to an area id through AIData.AreaGrid and then checks the group's current
    /// areas.
    /// </summary>
    public static bool InCurrentArea(Group group, HexMap.HexCoordinates hex)
    {
        int areaId = AIData.AreaGrid[hex.Col, hex.Row];
        return InCurrentArea(group, areaId);
    }
    public static bool InCurrentArea(Group group, int areaId)
    {
        for (int i = 0; i < group.CurrentAreas.Count; i++)
        {
            if (group.CurrentAreas[i].Id == areaId) { return true; }
        }
        return false;
    }

    //AirMission
    private void CheckAirStrike()
    {
        if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm) { return; }

        int timeUntil18 = (int)(Util.GetSunset(ScenarioData.GameTime) - ScenarioData.GameTime.TimeOfDay).TotalMinutes;
        timeUntil18 -= 120;//time to recharge strikes

        int readyStrikeCount = 0;
        for (int i = 0; i < ScenarioData.AirUnits.Count; i++)
        {
            AirUnit airUnit = ScenarioData.AirUnits[i];
            if (airUnit.IsAxis == IsAxis && airUnit.TypeOfUnit == AirUnitType.Bomber && airUnit.State == AirMissionState.Active)
            {
                readyStrikeCount += airUnit.AvailableMissions;
            }
        }
        float strikePeriodMinutes = (timeUntil18 > 0 && readyStrikeCount > 0) ? (float)timeUntil18 / readyStrikeCount : 0;
        // Priority targets may be struck again after 20 minutes, but only while some of the
        // daylight budget remains.
        float frequentStrikePeriodMinutes = timeUntil18 > 0 ? 20f : 0;

        bool sendAll = false;
        int strikesPerCycle = 1;

        if (ScenarioData.WeGoTurnActive)
        {
            if (strikePeriodMinutes > 0 && timeUntil18 > 0)
            {
                strikesPerCycle = Mathf.CeilToInt(60f / strikePeriodMinutes);
            }
            else
            {
                // With no time or no sorties left in a WeGo turn, the loop runs until a strike
                // fails, and spacing rules are skipped.
                strikesPerCycle = 999;
                sendAll = true;
            }
        }

        for (int strike = 0; strike < strikesPerCycle; strike++)
        {
            DateTime launchTime = ScenarioData.GameTime.AddSeconds(strike * 5 * 60);
            // Stops at the first strike that finds no target or bomber, so no further launch times
            // are tried.
            if (!CheckAirStrike_ExecuteStrike(strikePeriodMinutes, frequentStrikePeriodMinutes, sendAll, launchTime)) { break; }
        }
    }
    /// <summary>
    /// Gathers targets from every script strike trigger, removes duplicates and shuffles them with
    /// random GUID ordering. In normal mode it removes targets already struck three times today. In
    /// real time it also removes non-priority targets while any strike is more recent than the
    /// period, and priority targets struck less than 20 minutes ago. Priority targets are then
    /// tried before the rest.
    /// </summary>
    private bool CheckAirStrike_ExecuteStrike(float strikePeriodMinutes, float frequentStrikePeriodMinutes, bool sendAll, DateTime launchTime)
    {
        List<AIStrikeTarget> potentialTargets = new List<AIStrikeTarget>();
        List<AIStrikeTrigger> strikeTriggers = AIStratManager.Script.GetAir(IsAxis);

        for (int t = 0; t < strikeTriggers.Count; t++)
        {
            potentialTargets.AddRange(GetStrikeTargets(IsAxis, strikeTriggers[t], false));
        }
        potentialTargets = AIStrikeTarget.RemoveDuplicates(potentialTargets).OrderBy(x => System.Guid.NewGuid()).ToList();

        if (!sendAll)
        {
            for (int t = potentialTargets.Count - 1; t >= 0; t--)
            {
                AIStrikeTarget strikeTarget = potentialTargets[t];
                List<AIAirStrike> airStrikesOnTarget = AirStrikeList.Where(x => strikeTarget.TargetStack.Contains(x.TargetUnit)).OrderByDescending(x => x.LaunchTime).ToList();
                // The newest strike of any target is used, so non-priority spacing applies across
                // all targets. With no strikes yet this is the default date, which lets the first
                // strike through.
                DateTime lastAttackedTime = AirStrikeList.OrderByDescending(x => x.LaunchTime).Select(x => x.LaunchTime).FirstOrDefault();
                if (airStrikesOnTarget.Count >= 3 || (!ScenarioData.WeGoTurnActive && !strikeTarget.Priority && (ScenarioData.GameTime - lastAttackedTime).TotalMinutes < strikePeriodMinutes) || (!ScenarioData.WeGoTurnActive && strikeTarget.Priority && airStrikesOnTarget.Count > 0 && (ScenarioData.GameTime - airStrikesOnTarget[0].LaunchTime).TotalMinutes < frequentStrikePeriodMinutes))
                {
                    potentialTargets.RemoveAt(t);
                }
            }
        }

        if (potentialTargets.Count == 0) { return false; }

        AIStrikeTarget strikeTarget1;
        AirUnit airUnit;
        CombatData combatData1;
        CheckAirStrike_SelectTarget(potentialTargets.Where(x => x.Priority).ToList(), out strikeTarget1, out airUnit, out combatData1);//check priority targets
        if (airUnit == null)
        {
            CheckAirStrike_SelectTarget(potentialTargets.Where(x => !x.Priority).ToList(), out strikeTarget1, out airUnit, out combatData1);//check non priority targets
        }

        if (strikeTarget1 == null) { return false; }

        AirManager.CreateMission(new List<AirUnit>() { airUnit }, airUnit.AirfieldId, AirMissionType.Strike, strikeTarget1.TargetStack.Units[0].UnitName, GameGlobal.NullHex, -1, launchTime);
        // The record uses the current game time rather than launchTime. Spacing is therefore
        // measured from when the strike was planned.
        AirStrikeList.Add(new AIAirStrike(airUnit, ScenarioData.GameTime, strikeTarget1.TargetStack.Units[0]));
        return true;
    }
    /// <summary>
    /// The first matching script attribute narrows the choice to German tank stacks, British tank
    /// stacks, or stacks on objective hexes. The whole list is used when no attribute applies or
    /// the subset gives no target.
    /// </summary>
    private void CheckAirStrike_SelectTarget(List<AIStrikeTarget> potentialTargets, out AIStrikeTarget selectedTarget, out AirUnit selectedAirUnit, out CombatData combatData)
    {
        selectedTarget = null;
        selectedAirUnit = null;
        combatData = null;

        if (AIStratManager.Script.GetAttributesList(IsAxis).Contains("AirPrioritize GermanTanks"))
        {
            SelectStrikeTarget2(potentialTargets.Where(x => x.TargetStack.Country == UnitCountry.Germany && x.TargetStack.HasTank()).ToList(), out selectedTarget, out selectedAirUnit, out combatData);
        }
        else if (AIStratManager.Script.GetAttributesList(IsAxis).Contains("AirPrioritize BritishTanks"))
        {
            SelectStrikeTarget2(potentialTargets.Where(x => x.TargetStack.Country == UnitCountry.Britain && x.TargetStack.HasTank()).ToList(), out selectedTarget, out selectedAirUnit, out combatData);
        }
        else if (AIStratManager.Script.GetAttributesList(IsAxis).Contains("AirPrioritize Objectives"))
        {
            SelectStrikeTarget2(potentialTargets.Where(x => MapManager.IsObjective(x.TargetStack.HexCoord)).ToList(), out selectedTarget, out selectedAirUnit, out combatData);
        }
        if (selectedTarget == null)
        {
            SelectStrikeTarget2(potentialTargets, out selectedTarget, out selectedAirUnit, out combatData);
        }
    }
    /// <summary>
    /// Picks the target and ready bomber with the largest predicted total morale loss, where stacks
    /// with tanks count double. Each bomber must be within its combat radius of the target. Because
    /// the best starts at 0, pairs predicted to cause no loss are never chosen. combatData holds
    /// the data from the last evaluation made.
    /// </summary>
    private void SelectStrikeTarget2(List<AIStrikeTarget> potentialTargets, out AIStrikeTarget selectedTarget, out AirUnit selectedAirUnit, out CombatData combatData)
    {
        selectedTarget = null;
        selectedAirUnit = null;
        combatData = null;
        float selectedMoraleLoss = 0;

        foreach (AIStrikeTarget strikeTarget in potentialTargets)
        {
            // Routed stacks are skipped. Stacks in combat qualify only when their OwnMoraleLosses
            // times 3600 stays below 20, or their maximum morale exceeds 20.
            if (!strikeTarget.TargetStack.InRout
                && (!strikeTarget.TargetStack.InCombat || strikeTarget.TargetStack.OwnMoraleLosses * 60 * 60 < 20 || strikeTarget.TargetStack.GetMaxMorale() > 20))
            {
                foreach (AirUnit airUnit in ScenarioData.AirUnits.Where(x => x.IsAxis == IsAxis && x.Ready && x.TypeOfUnit == AirUnitType.Bomber).ToList())
                {
                    if (Util.HexOffsetDistance(ScenarioData.Airfields.Find(airUnit.AirfieldId).Hex, strikeTarget.TargetStack.HexCoord) <= airUnit.CombatRadius)
                    {
                        float moraleLoss = 0;

                        foreach (Unit strikeUnit in strikeTarget.TargetStack.Units)
                        {
                            combatData = AirManager.GetAirCombatData(airUnit, strikeUnit, strikeTarget.TargetStack, 2);
                            moraleLoss += combatData.MoraleLoss * (strikeTarget.TargetStack.HasTank() ? 2 : 1);
                        }
                        if (moraleLoss > selectedMoraleLoss)
                        {
                            selectedMoraleLoss = moraleLoss;
                            selectedTarget = strikeTarget;
                            selectedAirUnit = airUnit;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// InHex triggers take stacks in the trigger hex, or all stacks when the hex is NullHex. Those
    /// stacks must also be inside this side's zone of control. InArea triggers take stacks whose
    /// CurrentArea is the trigger area. In both cases only visible, non-routed enemy stacks are
    /// kept, and disorganized ones are dropped on request.
    /// </summary>
    public static List<AIStrikeTarget> GetStrikeTargets(bool isAxis, AIStrikeTrigger strikeTrigger, bool excludeDisorganized)
    {
        List<AIStrikeTarget> aIStrikeTargets = new List<AIStrikeTarget>();
        if (strikeTrigger.TriggerType == AIStrikeTriggerType.InHex)
        {
            StackList stackList = strikeTrigger.Hex.Equals(GameGlobal.NullHex) ? ScenarioData.Stacks : GameGlobal.GetStacksInHex(strikeTrigger.Hex);
            if (stackList != null)
            {
                for (int i = 0; i < stackList.Count; i++)
                {
                    Stack stack = stackList[i];
                    if (stack.IsAxis != isAxis && !stack.InRout && stack.VisibleToEnemy && (!excludeDisorganized || !stack.HasDisorganized()) && GameGlobal.IsInsideZOC(isAxis, stack.HexCoord.Col, stack.HexCoord.Row))
                    {
                        aIStrikeTargets.Add(new AIStrikeTarget() { TargetStack = stack, Priority = strikeTrigger.Priority });
                    }
                }
            }
        }
        else if (strikeTrigger.TriggerType == AIStrikeTriggerType.InArea)
        {
            for (int i = 0; i < ScenarioData.Stacks.Count; i++)
            {
                Stack stack = ScenarioData.Stacks[i];
                if (stack.IsAxis != isAxis && !stack.InRout && stack.VisibleToEnemy && (!excludeDisorganized || !stack.HasDisorganized()) && strikeTrigger.Area == stack.CurrentArea)
                {
                    aIStrikeTargets.Add(new AIStrikeTarget() { TargetStack = stack, Priority = strikeTrigger.Priority });
                }
            }
        }

        return aIStrikeTargets;
    }
    /// <summary>
    /// Wraps each stack as a strike target carrying the given priority and artillery unit.
    /// </summary>
    public List<AIStrikeTarget> StrikeTargetList(List<Stack> stacks, string triggerLine, bool priority, Unit artilleryUnit)
    {
        List<AIStrikeTarget> strikeList = new List<AIStrikeTarget>();
        foreach (Stack stack in stacks)
        {
            strikeList.Add(new AIStrikeTarget() { TargetStack = stack, Priority = priority, ArtilleryUnit = artilleryUnit });
        }
        return strikeList;
    }

    /// <summary>
    /// For each ready air unit of the side, of any type, a ferry is ordered when GetFerryAirfield
    /// returns a destination. With enemies in the home airfield's area, outside TobrukAreas and
    /// BardiaArea, the call is made with true. When no enemy stack is within CloseRange of the
    /// airfield, it is made with false. Otherwise the unit stays.
    /// </summary>
    private void CheckAirFerry()
    {
        if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm) { return; }

        List<AirUnit> airUnits = ScenarioData.AirUnits.Where(x => x.IsAxis == IsAxis && x.Ready).ToList();

        foreach (AirUnit airUnit in airUnits)
        {
            Airfield fromAirfield = ScenarioData.Airfields.Find(airUnit.AirfieldId);
            if (fromAirfield == null) { continue; }

            AIArea fromArea = AIData.GetAreaForHex(fromAirfield.Hex);
            Airfield toAirfield = null;

            if (AirManager.IsEnemyInAirfieldArea(fromAirfield) && !AIStratManager.TobrukAreas.Contains(fromArea) && fromArea != AIStratManager.BardiaArea)
            {
                toAirfield = AirManager.GetFerryAirfield(fromAirfield, airUnit.CloseRange, airUnit.IsAxis, true);
            }
            else if (AITacManager.GetStacksWithinDistance(fromAirfield.Hex, !airUnit.IsAxis, 0, airUnit.CloseRange, true).Count == 0)
            {
                toAirfield = AirManager.GetFerryAirfield(fromAirfield, airUnit.CloseRange, airUnit.IsAxis, false);
            }

            if (toAirfield != null)
            {
                AirManager.CreateMission(new List<AirUnit>() { airUnit }, airUnit.AirfieldId, AirMissionType.Ferry, null, GameGlobal.NullHex, toAirfield.AirfieldId, ScenarioData.GameTime);
            }
        }
    }
    /// <summary>
    /// Sends one random ready recon unit to the central hex of a random area that has any enemy
    /// stack, routed ones included, and no group of this side. Nothing is sent in a sandstorm or
    /// when no such area or unit exists.
    /// </summary>
    private void CheckAirRecon()
    {
        if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm) { return; }

        List<AirUnit> airUnits = ScenarioData.AirUnits.Where(x => x.IsAxis == IsAxis && x.Ready && x.TypeOfUnit == AirUnitType.Recon).ToList();
        if (airUnits.Count == 0) { return; }

        List<HexMap.HexCoordinates> recon1 = new List<HexMap.HexCoordinates>();
        List<AIArea> recon2 = new List<AIArea>();
        List<Group> groups = ScenarioData.Groups.Where(x => x.IsAxis == IsAxis).ToList();
        foreach (AIArea area in AIData.AreaList)
        {
            if (GetStacksInArea(area, !IsAxis, true, false).Count > 0)
            {
                bool occupied = false;
                foreach (Group group in groups)
                {
                    if (InCurrentArea(group, area.Id))
                    {
                        occupied = true;
                        break;
                    }
                }
                if (!occupied)
                {
                    recon2.Add(area);
                }
            }
        }

        foreach (AIArea area in recon2)
        {
            recon1.Add(area.CentralHex);
        }

        if (recon1.Count == 0) { return; }

        int r1 = UnityEngine.Random.Range(0, recon1.Count);
        HexMap.HexCoordinates reconHex = recon1[r1];

        int r2 = UnityEngine.Random.Range(0, airUnits.Count);
        AirUnit airUnit = airUnits[r2];

        AirManager.CreateMission(new List<AirUnit>() { airUnit }, airUnit.AirfieldId, AirMissionType.Recon, null, reconHex, -1, ScenarioData.GameTime);
    }

    /// <summary>
    /// Reads "Recon col,row" and returns that hex. Any other action yields NullHex.
    /// </summary>
    public HexMap.HexCoordinates GetReconHex(string action)
    {
        string actionType = PopOrderType(1, ref action);
        if (actionType == "Recon")
        {
            return HexFromString(PopElement(ref action));
        }
        return GameGlobal.NullHex;
    }
}
