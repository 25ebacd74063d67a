/*
 * Holds a strike target stack with its priority flag and artillery unit, plus an in-place
 * duplicate filter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIStrikeTarget {
    public Stack TargetStack;
    public bool Priority;
    public Unit ArtilleryUnit;

    /// <summary>
    /// Keeps the earliest entry per TargetStack and removes later ones, carrying priority over: [A,
    /// B, A with Priority] becomes [A with Priority, B]. The same list is changed and returned.
    /// </summary>
    public static List<AIStrikeTarget> RemoveDuplicates(List<AIStrikeTarget> list) {
        for (var i = list.Count - 1; i >= 0; i--) {
            var isDup = false;
            for (var j = i - 1; j >= 0; j--) {
                if (list[j].TargetStack == list[i].TargetStack) {
                    if (!list[j].Priority && list[i].Priority) {
                        list[j].Priority = true;
                    }
                    isDup = true;
                    break;
                }
            }
            if (isDup)
                list.RemoveAt(i);
        }
        return list;
    }

    public AIStrikeTarget() {
    }
}
