/*
 * Holds one state transition of an AI group: the state it leaves, the states it may enter, its
 * action and up to six trigger lists. Conversion from saves expands each saved transition into one
 * AITransition per before-state.
 */
using HexMap;
using System;
using System.Collections.Generic;

// TransitionListFromScript is used to convert from AITransitionSave list to AITransition list
public class AITransition {
    public string BeforeState;
    public string ExcludeState;
    public string AfterState;
    /// <summary>
    /// CheckScript treats AfterState, AfterState2 and AfterState3 alike as states a group can
    /// reach.
    /// </summary>
    public string AfterState2;
    public string AfterState3;
    public string Action;
    public string Switch;
    public string Delay;
    public string Description;

    public List<string> Trigger;
    public List<string> Trigger2;
    public List<string> Trigger3;
    public List<string> Trigger4;
    public List<string> Trigger5;
    public List<string> Trigger6;

    /// <summary>
    /// For each save, emits a transition for BeforeState and one more for each non-null
    /// BeforeState2 and BeforeState3, all with the same after states, action, triggers and other
    /// fields. Example: BeforeState Attack, BeforeState2 Hold, BeforeState3 null gives two
    /// transitions, from Attack and from Hold, in that order. A null input list throws.
    /// </summary>
    public static List<AITransition> TransitionListFromScript(List<AITransitionSave> transitionSaveList) {
        var list = new List<AITransition>();
        foreach (var item in transitionSaveList) {
            list.Add(new AITransition {
                Description = item.Description,
                BeforeState = item.BeforeState,
                ExcludeState = item.ExcludeState,
                AfterState = item.AfterState,
                AfterState2 = item.AfterState2,
                AfterState3 = item.AfterState3,
                Action = item.Action,
                Switch = item.Switch,
                Delay = item.Delay,
                Trigger = item.Trigger,
                Trigger2 = item.Trigger2,
                Trigger3 = item.Trigger3,
                Trigger4 = item.Trigger4,
                Trigger5 = item.Trigger5,
                Trigger6 = item.Trigger6,
            });
            // An empty-string BeforeState2 is not null, so it still yields a transition, whose
            // empty BeforeState CheckScript then ignores.
            if (item.BeforeState2 != null) {
                list.Add(new AITransition {
                    Description = item.Description,
                    BeforeState = item.BeforeState2,
                    ExcludeState = item.ExcludeState,
                    AfterState = item.AfterState,
                    AfterState2 = item.AfterState2,
                    AfterState3 = item.AfterState3,
                    Action = item.Action,
                    Switch = item.Switch,
                    Delay = item.Delay,
                    Trigger = item.Trigger,
                    Trigger2 = item.Trigger2,
                    Trigger3 = item.Trigger3,
                    Trigger4 = item.Trigger4,
                    Trigger5 = item.Trigger5,
                    Trigger6 = item.Trigger6,
                });
            }
            // BeforeState3 is checked on its own, so it is added even when BeforeState2 is null.
            if (item.BeforeState3 != null) {
                list.Add(new AITransition {
                    Description = item.Description,
                    BeforeState = item.BeforeState3,
                    ExcludeState = item.ExcludeState,
                    AfterState = item.AfterState,
                    AfterState2 = item.AfterState2,
                    AfterState3 = item.AfterState3,
                    Action = item.Action,
                    Switch = item.Switch,
                    Delay = item.Delay,
                    Trigger = item.Trigger,
                    Trigger2 = item.Trigger2,
                    Trigger3 = item.Trigger3,
                    Trigger4 = item.Trigger4,
                    Trigger5 = item.Trigger5,
                    Trigger6 = item.Trigger6,
                });
            }
        }
        return list;
    }
}
