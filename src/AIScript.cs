/*
 * Holds the AI script: strike triggers, initial actions, attributes, global variables, AI groups,
 * unit locations and agent lists, with separate AX and AL fields for the side-specific parts,
 * chosen by an isAxis flag. The parameterless constructor gives empty lists, while the save
 * constructor rebuilds runtime objects from an AIScriptSave, attaches each AIGroup to the scenario
 * Group with the same name and side, and seeds ScenarioData global variables. CheckScript
 * validates state transitions and group-name uniqueness, and the attribute helpers treat each
 * attribute as a string of the form key or key: value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HexMap;

public class AIScript {
    public List<String> AttributesAX;
    public List<String> AttributesAL;
    public List<AIStrikeTrigger> AirAX;
    public List<AIStrikeTrigger> AirAL;
    public List<AIStrikeTrigger> ArtilleryAX;
    public List<AIStrikeTrigger> ArtilleryAL;
    public List<String> InitialActionsAX;
    public List<String> InitialActionsAL;
    public List<AIUnitLocation> UnitLocations;
    public AIGlobalVariable GlobalVariableAX;
    public AIGlobalVariable GlobalVariableAL;
    public List<AIAgent> AgentsOffensiveSpearhead;
    public List<AIAgent> AgentsOffensiveReserve;
    public List<AIAgent> AgentsOffensiveFrontline;
    public List<AIAgent> AgentsDefensiveObjective;
    public List<AIAgent> AgentsDefensivePosition;
    public List<AIAgent> AgentsDefensiveMobile;
    public List<AIGroup> GroupsAX;
    public List<AIGroup> GroupsAL;

    /// <summary>
    /// Every list and both global variables start empty rather than null, so the accessors below
    /// can be used on a new script at once.
    /// </summary>
    public AIScript() {
        AttributesAX = new List<String>();
        AttributesAL = new List<String>();
        AirAX = new List<AIStrikeTrigger>();
        AirAL = new List<AIStrikeTrigger>();
        ArtilleryAX = new List<AIStrikeTrigger>();
        ArtilleryAL = new List<AIStrikeTrigger>();
        InitialActionsAX = new List<String>();
        InitialActionsAL = new List<String>();
        UnitLocations = new List<AIUnitLocation>();
        GlobalVariableAX = new AIGlobalVariable();
        GlobalVariableAL = new AIGlobalVariable();
        AgentsOffensiveSpearhead = new List<AIAgent>();
        AgentsOffensiveReserve = new List<AIAgent>();
        AgentsOffensiveFrontline = new List<AIAgent>();
        AgentsDefensiveObjective = new List<AIAgent>();
        AgentsDefensivePosition = new List<AIAgent>();
        AgentsDefensiveMobile = new List<AIAgent>();
        GroupsAX = new List<AIGroup>();
        GroupsAL = new List<AIGroup>();
    }

    public AIScript(AIScriptSave scriptSave) {
        // Attribute and initial-action lists are taken from the save as they are, while the other
        // lists are rebuilt; any list whose save entry is null stays null, and the Get methods
        // then return null.
        AttributesAX = scriptSave.AttributesAX;
        AttributesAL = scriptSave.AttributesAL;

        if (scriptSave.AirAX != null) {
            AirAX = new List<AIStrikeTrigger>();
            foreach (String trigger in scriptSave.AirAX) {
                // Each trigger string is parsed by the AIStrikeTrigger string constructor, keeping
                // the save's order.
                var newTrigger = new AIStrikeTrigger(trigger);
                AirAX.Add(newTrigger);
            }
        }
        if (scriptSave.AirAL != null) {
            AirAL = new List<AIStrikeTrigger>();
            foreach (String trigger in scriptSave.AirAL) {
                var newTrigger = new AIStrikeTrigger(trigger);
                AirAL.Add(newTrigger);
            }
        }
        if (scriptSave.ArtilleryAX != null) {
            ArtilleryAX = new List<AIStrikeTrigger>();
            foreach (String trigger in scriptSave.ArtilleryAX) {
                var newTrigger = new AIStrikeTrigger(trigger);
                ArtilleryAX.Add(newTrigger);
            }
        }
        if (scriptSave.ArtilleryAL != null) {
            ArtilleryAL = new List<AIStrikeTrigger>();
            foreach (String trigger in scriptSave.ArtilleryAL) {
                var newTrigger = new AIStrikeTrigger(trigger);
                ArtilleryAL.Add(newTrigger);
            }
        }
        InitialActionsAX = scriptSave.InitialActionsAX;
        InitialActionsAL = scriptSave.InitialActionsAL;
        if (scriptSave.UnitLocations != null) {
            UnitLocations = new List<AIUnitLocation>();
            foreach (var locationSave in scriptSave.UnitLocations) {
                var newLocation = new AIUnitLocation(locationSave);
                UnitLocations.Add(newLocation);
            }
        }
        if (scriptSave.GlobalVariableAX != null) {
            // A non-empty ScenarioData.AIGlobalVariableAX is kept; the script's InitialState only
            // fills an empty one, and a null InitialState then makes it null.
            if (ScenarioData.AIGlobalVariableAX == null || ScenarioData.AIGlobalVariableAX == "") {
                ScenarioData.AIGlobalVariableAX = scriptSave.GlobalVariableAX.InitialState;
            }
        }
        // GlobalVariableAX stays null unless the save's variable has an InitialState.
        if (scriptSave.GlobalVariableAX != null && scriptSave.GlobalVariableAX.InitialState != null) {
            GlobalVariableAX = new AIGlobalVariable(scriptSave.GlobalVariableAX);
        }
        if (scriptSave.GlobalVariableAL != null) {
            if (ScenarioData.AIGlobalVariableAL == null || ScenarioData.AIGlobalVariableAL == "") {
                ScenarioData.AIGlobalVariableAL = scriptSave.GlobalVariableAL.InitialState;
            }
        }
        if (scriptSave.GlobalVariableAL != null && scriptSave.GlobalVariableAL.InitialState != null) {
            GlobalVariableAL = new AIGlobalVariable(scriptSave.GlobalVariableAL);
        }

        if (scriptSave.GroupsAX != null) {
            GroupsAX = new List<AIGroup>();
            foreach (var aiGroupSave in scriptSave.GroupsAX) {
                bool isAxis = true;
                // The group is searched among active scenario groups first, then inactive ones; a
                // save with no matching name on this side is skipped and gets no AIGroup.
                var found = GetGroupByName(aiGroupSave.Name, isAxis);
                if (found != null) {
                    var groupState = found.AICurrentState;
                    // A state the scenario group already holds wins; the save's DefaultState is
                    // used only when that state is null or empty.
                    if (groupState == null || groupState == "") {
                        groupState = aiGroupSave.DefaultState;
                    }
                    var newAIGroup = new AIGroup(aiGroupSave);
                    found.AIGroup = newAIGroup;
                    found.SetAICurrentState(groupState, found.AICurrentDescription);
                    GroupsAX.Add(newAIGroup);
                    // DefaultTransitionsExclude must be non-null here. Unless the group's name is
                    // excluded, the default transitions are appended after its own, converted anew
                    // for each group so the AITransition objects are not shared between groups.
                    if (!scriptSave.DefaultTransitionsExclude.Contains(newAIGroup.Name)) {
                        newAIGroup.Transitions.AddRange(AITransition.TransitionListFromScript(scriptSave.DefaultTransitions));
                    }
                }
            }
        }
        if (scriptSave.GroupsAL != null) {
            GroupsAL = new List<AIGroup>();
            foreach (var aiGroupSave in scriptSave.GroupsAL) {
                bool isAxis = false;
                // Same steps as the AX loop, with the side flag false so only AL scenario groups
                // match.
                var found = GetGroupByName(aiGroupSave.Name, isAxis);
                if (found != null) {
                    var groupState = found.AICurrentState;
                    if (groupState == null || groupState == "") {
                        groupState = aiGroupSave.DefaultState;
                    }
                    var newAIGroup = new AIGroup(aiGroupSave);
                    found.AIGroup = newAIGroup;
                    found.SetAICurrentState(groupState, found.AICurrentDescription);
                    GroupsAL.Add(newAIGroup);
                    if (!scriptSave.DefaultTransitionsExclude.Contains(newAIGroup.Name)) {
                        newAIGroup.Transitions.AddRange(AITransition.TransitionListFromScript(scriptSave.DefaultTransitions));
                    }
                }
            }
        }

        if (scriptSave.AgentsOffensiveSpearhead != null) {
            AgentsOffensiveSpearhead = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsOffensiveSpearhead) {
                var newAgent = new AIAgent(agentSave, null);
                AgentsOffensiveSpearhead.Add(newAgent);
            }
        }
        if (scriptSave.AgentsOffensiveReserve != null) {
            AgentsOffensiveReserve = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsOffensiveReserve) {
                // Reserve agents receive AgentsOffensiveSpearhead, so spearhead agents must be
                // built first; if the save has no spearhead list, null is passed.
                var newAgent = new AIAgent(agentSave, AgentsOffensiveSpearhead);
                AgentsOffensiveReserve.Add(newAgent);
            }
        }
        if (scriptSave.AgentsOffensiveFrontline != null) {
            AgentsOffensiveFrontline = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsOffensiveFrontline) {
                var newAgent = new AIAgent(agentSave, null);
                AgentsOffensiveFrontline.Add(newAgent);
            }
        }
        if (scriptSave.AgentsDefensiveObjective != null) {
            AgentsDefensiveObjective = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsDefensiveObjective) {
                var newAgent = new AIAgent(agentSave, null);
                AgentsDefensiveObjective.Add(newAgent);
            }
        }
        if (scriptSave.AgentsDefensivePosition != null) {
            AgentsDefensivePosition = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsDefensivePosition) {
                var newAgent = new AIAgent(agentSave, null);
                AgentsDefensivePosition.Add(newAgent);
            }
        }
        if (scriptSave.AgentsDefensiveMobile != null) {
            AgentsDefensiveMobile = new List<AIAgent>();
            foreach (var agentSave in scriptSave.AgentsDefensiveMobile) {
                var newAgent = new AIAgent(agentSave, null);
                AgentsDefensiveMobile.Add(newAgent);
            }
        }
    }

    /// <summary>
    /// Returns false on the first group whose transitions use a BeforeState that is neither the
    /// group's DefaultState nor any AfterState, AfterState2 or AfterState3 of its transitions.
    /// Example: DefaultState Hold with one transition from Attack to Hold fails, because nothing
    /// leads to Attack. Empty states are ignored, and ExcludeState is not checked. GroupsAX and
    /// GroupsAL must both be non-null for the Union.
    /// </summary>
    public bool CheckScript() {
        //check for state mismatches
        foreach (var aiGroup in GroupsAX.Union(GroupsAL)) {
            var beforeList = new List<string>();
            var afterList = new List<string>();
            var allList = new List<string>();
            if (aiGroup.DefaultState != null && aiGroup.DefaultState != "" && !allList.Contains(aiGroup.DefaultState)) {
                allList.Add(aiGroup.DefaultState);
            }
            foreach (var aiTransaction in aiGroup.Transitions) {
                if (aiTransaction.BeforeState != null && aiTransaction.BeforeState != "" && !beforeList.Contains(aiTransaction.BeforeState)) {
                    beforeList.Add(aiTransaction.BeforeState);
                }
                if (aiTransaction.AfterState != null && aiTransaction.AfterState != "" && !afterList.Contains(aiTransaction.AfterState)) {
                    afterList.Add(aiTransaction.AfterState);
                }
                if (aiTransaction.AfterState2 != null && aiTransaction.AfterState2 != "" && !afterList.Contains(aiTransaction.AfterState2)) {
                    afterList.Add(aiTransaction.AfterState2);
                }
                if (aiTransaction.AfterState3 != null && aiTransaction.AfterState3 != "" && !afterList.Contains(aiTransaction.AfterState3)) {
                    afterList.Add(aiTransaction.AfterState3);
                }
            }
            foreach (var before in beforeList) {
                if (!allList.Contains(before) && !afterList.Contains(before)) {
                    return false;
                }
            }
        }

        //check for duplicate AIGroup names
        if (AIStratManager.Script != null) {
            // Names are checked on AIStratManager.Script's lists and only within one side: two AX
            // groups named Alpha fail, while one AX and one AL group named Alpha pass. When
            // AIStratManager.Script is null this check is skipped.
            int duplicateCount = AIStratManager.Script.GroupsAX.GroupBy(x => x.Name).Where(g => g.Count() > 1).Count();
            if (duplicateCount > 0)
                return false;
        }
        if (AIStratManager.Script != null) {
            int duplicateCount = AIStratManager.Script.GroupsAL.GroupBy(x => x.Name).Where(g => g.Count() > 1).Count();
            if (duplicateCount > 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first active scenario group with this name and side, falling back to inactive
    /// groups, or null when neither has one.
    /// </summary>
    private Group GetGroupByName(string name, bool isAxis) {
        var found = ScenarioData.Groups.Where(x => x.Name == name && x.IsAxis == isAxis).FirstOrDefault();
        if (found == null) {
            found = ScenarioData.GroupsInactive.Where(x => x.Name == name && x.IsAxis == isAxis).FirstOrDefault();
        }
        return found;
    }

    /// <summary>
    /// Each of these accessors returns the AX field when isAxis is true and the AL field otherwise,
    /// handing back the list itself so callers can change it.
    /// </summary>
    public List<AIStrikeTrigger> GetAir(bool isAxis) {
        if (isAxis)
            return AirAX;
        return AirAL;
    }

    public List<AIStrikeTrigger> GetArtillery(bool isAxis) {
        if (isAxis)
            return ArtilleryAX;
        return ArtilleryAL;
    }

    public List<String> GetInitialActions(bool isAxis) {
        if (isAxis)
            return InitialActionsAX;
        return InitialActionsAL;
    }

    public List<AIGroup> GetGroups(bool isAxis) {
        if (isAxis)
            return GroupsAX;
        return GroupsAL;
    }

    public List<string> GetAttributesList(bool isAxis) {
        if (isAxis)
            return AttributesAX;
        return AttributesAL;
    }

    /// <summary>
    /// Matches by substring: the first entry containing key wins, so key Speed also matches
    /// MaxSpeed: 2. The result removes every occurrence of key and of colon-space from the entry:
    /// Speed: 4 gives 4, and a bare Speed flag gives an empty string. Null means no entry contains
    /// key.
    /// </summary>
    public string GetAttribute(bool isAxis, string key) {
        var list = GetAttributesList(isAxis);
        for (int i = 0; i < list.Count; i++) {
            if (list[i].Contains(key)) {
                return list[i].Replace(key, "").Replace(": ", "");
            }
        }
        return null;
    }

    public void SetAttribute(bool isAxis, string key, string value = null) {
        var list = GetAttributesList(isAxis);
        // With a value the entry is key: value, without one it is just key; for example key Mode
        // and value Hold give Mode: Hold.
        string value2 = key + (value != null ? ": " + value : "");
        for (int i = 0; i < list.Count; i++) {
            // The first entry containing key is overwritten, so substring matches are replaced
            // too; with no match the entry is appended.
            if (list[i].Contains(key)) {
                list[i] = value2;
                return;
            }
        }
        list.Add(value2);
    }

    public void DeleteAttribute(bool isAxis, string key) {
        var list = GetAttributesList(isAxis);
        for (int i = 0; i < list.Count; i++) {
            // Only the first entry containing key is removed; nothing happens when none does.
            if (list[i].Contains(key)) {
                list.RemoveAt(i);
                return;
            }
        }
    }
}
