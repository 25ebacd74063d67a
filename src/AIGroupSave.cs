/*
 * Serializable copy of an AIGroup. Its text fields are copied as they are, its starting areas are
 * reduced to their names, and each transition becomes an AITransitionSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AIGroupSave
{
    public string Name;
    public string DefaultState;
    public string Description;
    public string PreferMove;
    public string TargetGroupName;
    public List<string> StartingAreaList;
    public List<AITransitionSave> Transitions;

    public AIGroupSave(AIGroup group)
    {
        Name = group.Name;
        DefaultState = group.DefaultState;
        Description = group.Description;
        PreferMove = group.PreferMove;
        TargetGroupName = group.TargetGroupName;
        // Only each area's Name is kept, in the same order as StartingAreaList.
        StartingAreaList = group.StartingAreaList.Select(x => x.Name).ToList();
        Transitions = new List<AITransitionSave>();
        foreach (AITransition transition in group.Transitions)
        {
            // Uses the same conversion as AIGlobalVariableSave: the second and third before-states
            // are saved as null, and trigger lists are kept by reference.
            Transitions.Add(new AITransitionSave(transition.BeforeState, null, null, transition.ExcludeState,
                transition.AfterState, transition.AfterState2, transition.AfterState3, transition.Action,
                transition.Switch, transition.Delay, transition.Description, transition.Trigger, transition.Trigger2,
                transition.Trigger3, transition.Trigger4, transition.Trigger5, transition.Trigger6));
        }
    }
}
