/*
 * Flattens an AIScript into a serializable form for both sides, AX and AL. Air and artillery
 * strike triggers are encoded as text lines. Unit locations, groups and agents are converted to
 * their own save types. Global variables are saved only when they have an initial state. Attribute
 * and initial-action lists are assigned by reference, not copied. A null script leaves every field
 * null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AIScriptSave
{
    public List<string> AttributesAX;
    public List<string> AttributesAL;
    public List<string> AirAX;
    public List<string> AirAL;
    public List<string> ArtilleryAX;
    public List<string> ArtilleryAL;

    public List<string> InitialActionsAX;
    public List<string> InitialActionsAL;

    public List<string> DefaultTransitionsExclude;
    public List<AITransitionSave> DefaultTransitions;

    public List<AIUnitLocationSave> UnitLocations;
    public AIGlobalVariableSave GlobalVariableAX;
    public AIGlobalVariableSave GlobalVariableAL;

    public List<AIAgentSave> AgentsOffensiveSpearhead;
    public List<AIAgentSave> AgentsOffensiveReserve;
    public List<AIAgentSave> AgentsOffensiveFrontline;
    public List<AIAgentSave> AgentsDefensiveObjective;
    public List<AIAgentSave> AgentsDefensivePosition;
    public List<AIAgentSave> AgentsDefensiveMobile;

    public List<AIGroupSave> GroupsAX;
    public List<AIGroupSave> GroupsAL;

    public AIScriptSave(AIScript script)
    {
        // Returning here leaves every list and global-variable field at null.
        if (script == null)
        {
            return;
        }

        // These fields point at the script's own lists, so changes made to those lists before
        // serialization appear in the save.
        AttributesAX = script.AttributesAX;
        AttributesAL = script.AttributesAL;
        AirAX = new List<string>();
        foreach (AIStrikeTrigger strikeTrigger in script.AirAX)
        {
            // Only AdjacentToFriendly triggers are written; triggers of any other type are dropped
            // from the save.
            if (strikeTrigger.TriggerType == AIStrikeTriggerType.AdjacentToFriendly)
            {
                // The line is "Priority " when flagged, then "Enemy AdjacentToFriendly ", then
                // "col,row" unless the hex equals GameGlobal.NullHex. For example, a priority
                // trigger at column 4, row 7 gives "Priority Enemy AdjacentToFriendly 4,7".
                // Without a hex, the line ends in a trailing space.
                if (!strikeTrigger.Hex.Equals(GameGlobal.NullHex))
                {
                    AirAX.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly " + strikeTrigger.Hex.Col + "," + strikeTrigger.Hex.Row);
                }
                else
                {
                    AirAX.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly ");
                }
            }
        }
        // The AL side's air triggers use the same filter and text encoding as AirAX.
        AirAL = new List<string>();
        foreach (AIStrikeTrigger strikeTrigger in script.AirAL)
        {
            if (strikeTrigger.TriggerType == AIStrikeTriggerType.AdjacentToFriendly)
            {
                if (!strikeTrigger.Hex.Equals(GameGlobal.NullHex))
                {
                    AirAL.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly " + strikeTrigger.Hex.Col + "," + strikeTrigger.Hex.Row);
                }
                else
                {
                    AirAL.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly ");
                }
            }
        }
        // Artillery triggers for both sides also keep only the AdjacentToFriendly type and use the
        // same text encoding.
        ArtilleryAX = new List<string>();
        foreach (AIStrikeTrigger strikeTrigger in script.ArtilleryAX)
        {
            if (strikeTrigger.TriggerType == AIStrikeTriggerType.AdjacentToFriendly)
            {
                if (!strikeTrigger.Hex.Equals(GameGlobal.NullHex))
                {
                    ArtilleryAX.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly " + strikeTrigger.Hex.Col + "," + strikeTrigger.Hex.Row);
                }
                else
                {
                    ArtilleryAX.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly ");
                }
            }
        }
        ArtilleryAL = new List<string>();
        foreach (AIStrikeTrigger strikeTrigger in script.ArtilleryAL)
        {
            if (strikeTrigger.TriggerType == AIStrikeTriggerType.AdjacentToFriendly)
            {
                if (!strikeTrigger.Hex.Equals(GameGlobal.NullHex))
                {
                    ArtilleryAL.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly " + strikeTrigger.Hex.Col + "," + strikeTrigger.Hex.Row);
                }
                else
                {
                    ArtilleryAL.Add((strikeTrigger.Priority ? "Priority " : "") + "Enemy AdjacentToFriendly ");
                }
            }
        }
        // Like the attribute lists, these are shared by reference with the script.
        InitialActionsAX = script.InitialActionsAX;
        InitialActionsAL = script.InitialActionsAL;
        UnitLocations = new List<AIUnitLocationSave>();
        foreach (AIUnitLocation unitLocation in script.UnitLocations)
        {
            // Each location keeps only the unit name and its hex, converted to HexSave.
            UnitLocations.Add(new AIUnitLocationSave(unitLocation.UnitName, unitLocation.Hex));
        }
        // A missing global variable, or one without an InitialState, is skipped, and its field
        // stays null.
        if (script.GlobalVariableAX != null &&
            script.GlobalVariableAX.InitialState != null)
        {
            GlobalVariableAX = new AIGlobalVariableSave(script.GlobalVariableAX.InitialState, script.GlobalVariableAX.Transitions);
        }
        if (script.GlobalVariableAL != null &&
            script.GlobalVariableAL.InitialState != null)
        {
            GlobalVariableAL = new AIGlobalVariableSave(script.GlobalVariableAL.InitialState, script.GlobalVariableAL.Transitions);
        }

        // Groups are converted one by one through AIGroupSave, keeping their order for each side.
        GroupsAX = new List<AIGroupSave>();
        foreach (AIGroup group in script.GroupsAX)
        {
            GroupsAX.Add(new AIGroupSave(group));
        }
        GroupsAL = new List<AIGroupSave>();
        foreach (AIGroup group in script.GroupsAL)
        {
            GroupsAL.Add(new AIGroupSave(group));
        }
        // Each agent role keeps its own list, and each AIAgent is wrapped in an AIAgentSave in the
        // original order.
        AgentsOffensiveSpearhead = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsOffensiveSpearhead)
        {
            AgentsOffensiveSpearhead.Add(new AIAgentSave(pair));
        }
        AgentsOffensiveReserve = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsOffensiveReserve)
        {
            AgentsOffensiveReserve.Add(new AIAgentSave(pair));
        }
        AgentsOffensiveFrontline = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsOffensiveFrontline)
        {
            AgentsOffensiveFrontline.Add(new AIAgentSave(pair));
        }
        AgentsDefensiveObjective = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsDefensiveObjective)
        {
            AgentsDefensiveObjective.Add(new AIAgentSave(pair));
        }
        AgentsDefensivePosition = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsDefensivePosition)
        {
            AgentsDefensivePosition.Add(new AIAgentSave(pair));
        }
        AgentsDefensiveMobile = new List<AIAgentSave>();
        foreach (AIAgent pair in script.AgentsDefensiveMobile)
        {
            AgentsDefensiveMobile.Add(new AIAgentSave(pair));
        }
    }
}
