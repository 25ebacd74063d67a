/*
 * One group's row in a turn of the AI log. It holds the group's state, the ids of its areas, unit
 * counts, and summed strength-scaled factors, split between non-routed and routed units.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AILogGroup
{
    public string Name;
    public string AICurrentState;
    public List<int> CurrentAreas;
    public int UnitsActive;
    public int UnitsRouted;
    public int AFs;
    public int AFh;
    public int DF;
    public int RoutedAFs;
    public int RoutedAFh;
    public int RoutedDF;
}
