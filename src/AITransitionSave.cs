/*
 * Serializable form of one AI state transition: up to three before-states, an excluded state, up
 * to three after-states, an action, a switch, a delay as text, a description and six trigger
 * lists. The constructor copies each argument into the field of the same name. Trigger lists are
 * kept by reference, and null arguments stay null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AITransitionSave
{
    public string BeforeState;
    public string BeforeState2;
    public string BeforeState3;
    public string ExcludeState;
    public string AfterState;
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

    public AITransitionSave(string beforeState, string beforeState2, string beforeState3, string excludeState, string afterState, string afterState2, string afterState3, string action, string transitionSwitch, string delay, string description, List<string> trigger, List<string> trigger2, List<string> trigger3, List<string> trigger4, List<string> trigger5, List<string> trigger6)
    {
        BeforeState = beforeState;
        BeforeState2 = beforeState2;
        BeforeState3 = beforeState3;
        ExcludeState = excludeState;
        AfterState = afterState;
        AfterState2 = afterState2;
        AfterState3 = afterState3;
        Action = action;
        // switch is a C# keyword, so the parameter is named transitionSwitch and its value is
        // stored in Switch.
        Switch = transitionSwitch;
        Delay = delay;
        Description = description;
        Trigger = trigger;
        Trigger2 = trigger2;
        Trigger3 = trigger3;
        Trigger4 = trigger4;
        Trigger5 = trigger5;
        Trigger6 = trigger6;
    }
}
