/*
 * Sets each scenario stack's IsNearHQ flag; a stack with recon always counts as near, otherwise
 * its group's HQ unit must be within the group's command range.
 */
using System.Collections.Generic;
using HexMap;
using UnityEngine;

public static class HQManager {
    public static void Check() {
        for (int i = 0; i < ScenarioData.Stacks.Count; i++) {
            Stack s = ScenarioData.Stacks[i];
            s.IsNearHQ = IsNearHQ(s);
        }
    }
    
    public static bool IsNearHQ(Stack stack, HexCoordinates? hex = null) {
        if (stack.HasRecon()) return true;
        if (stack.Grp == null || stack.Grp.HQUnit == null) return false;
        Unit hq = stack.Grp.HQUnit;
        // With no hex given the stack's current hex is measured, so callers can also test a
        // different hex.
        hex ??= stack.HexCoord;
        return Util.HexOffsetDistance(hq.Hex, (HexCoordinates)hex) <= stack.Grp.CommandRange;
    }
}
