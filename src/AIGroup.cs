/*
 * Holds one group's AI settings: default state, description, movement preference, target group
 * name, starting areas and transitions. One constructor builds it from an agent and binds it to a
 * live group; the other restores it from saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AIGroup
{
    public string Name;
    public string DefaultState;
    public string Description;
    public string PreferMove;
    public string TargetGroupName;
    public List<AIArea> StartingAreaList = new List<AIArea>();
    public List<AITransition> Transitions = new List<AITransition>();

    // runtime calculated
    public List<int> SpearheadPath;

    public AIGroup(AIAgent agent, Group group, string defaultState, string description = null, string preferMove = null, string targetGroupName = null)
    {
        Name = group.Name;
        DefaultState = defaultState;
        Description = description;
        PreferMove = preferMove;
        TargetGroupName = targetGroupName;
        // The agent's areas are copied into a new list, and the group's current state is set to
        // the default before the group is pointed at this object.
        StartingAreaList = agent.StartingAreaList.ToList();
        Transitions = new List<AITransition>();
        group.SetAICurrentState(defaultState, description);
        group.AIGroup = this;
    }

    public AIGroup(AIGroupSave groupSave)
    {
        Name = groupSave.Name;
        DefaultState = groupSave.DefaultState;
        Description = groupSave.Description;
        PreferMove = groupSave.PreferMove;
        TargetGroupName = groupSave.TargetGroupName;
        // Starting areas are matched by name against AIData.AreaList, so saved names with no match
        // there are dropped.
        StartingAreaList = AIData.AreaList.Where(x => groupSave.StartingAreaList.Contains(x.Name)).ToList();
        Transitions = AITransition.TransitionListFromScript(groupSave.Transitions);
    }
}
