/*
 * Serializable record of a strike action and six trigger lists. Each value is stored exactly as
 * passed to the constructor, lists by reference, so a null argument stays null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AIStrikeSave
{
    public string Action;
    public List<string> Trigger;
    public List<string> Trigger2;
    public List<string> Trigger3;
    public List<string> Trigger4;
    public List<string> Trigger5;
    public List<string> Trigger6;

    public AIStrikeSave(string action, List<string> trigger, List<string> trigger2, List<string> trigger3, List<string> trigger4, List<string> trigger5, List<string> trigger6)
    {
        Action = action;
        Trigger = trigger;
        Trigger2 = trigger2;
        Trigger3 = trigger3;
        Trigger4 = trigger4;
        Trigger5 = trigger5;
        Trigger6 = trigger6;
    }
}
