/*
 * Serializable copy of one side's global AI variable: its initial state text plus one
 * AITransitionSave for each transition, kept in list order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AIGlobalVariableSave
{
    public string InitialState;
    public List<AITransitionSave> Transitions;

    public AIGlobalVariableSave(string initialState, List<AITransition> transitionList)
    {
        InitialState = initialState;
        Transitions = new List<AITransitionSave>();
        foreach (AITransition transition in transitionList)
        {
            // Only BeforeState is carried over from the AITransition; the second and third
            // before-state slots are written as null. Trigger lists are passed by reference.
            Transitions.Add(new AITransitionSave(transition.BeforeState, null, null, transition.ExcludeState,
                transition.AfterState, transition.AfterState2, transition.AfterState3, transition.Action,
                transition.Switch, transition.Delay, transition.Description, transition.Trigger, transition.Trigger2,
                transition.Trigger3, transition.Trigger4, transition.Trigger5, transition.Trigger6));
        }
    }
}
