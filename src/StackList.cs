/*
 * Extends a list of Stack references with queries over the whole set: summed unit counts, lookups
 * by id or hex, the nearest and farthest stack to a hex, and splits by unit type. The
 * type-filtering constructor, Copy, Exclude and RemoveDuplicates each build a new StackList that
 * holds the same Stack instances, so a change to a stack shows through every list that holds it.
 * PopClosestStack is the one query that also removes its result from this list, so repeated calls
 * with the same filters work outward through the stacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StackList : List<Stack>
{
    /// <summary>
    /// Sums each stack's own UnitCount; an empty list gives 0.
    /// </summary>
    public int UnitCount
    {
        get
        {
            int ret = 0;
            foreach (Stack stack in this)
            {
                ret += stack.UnitCount;
            }
            return ret;
        }
    }

    public StackList()
    {
    }

    /// <summary>
    /// With unitType null every stack is kept; otherwise only stacks whose GetUnitType matches are
    /// kept, in their original order.
    /// </summary>
    public StackList(List<Stack> originalList, UnitType? unitType = null)
    {
        foreach (Stack stack in originalList)
        {
            if (unitType != null && stack.GetUnitType() != unitType)
                continue;

            Add(stack);
        }
    }

    /// <summary>
    /// The new list holds the same Stack objects, so adding or removing in one list leaves the
    /// other alone, but edits to a stack show in both.
    /// </summary>
    public StackList Copy()
    {
        StackList ret = new StackList();

        foreach (Stack s in this)
            ret.Add(s);

        return ret;
    }

    /// <summary>
    /// Returns true when no stack is moving, which includes an empty list.
    /// </summary>
    public bool IsStatic()
    {
        foreach (Stack stack in this)
        {
            if (stack.IsMoving)
                return false;
        }
        return true;
    }

    public Stack Find(int stackId)
    {
        foreach (Stack s in this)
        {
            if (s.StackId == stackId)
            {
                return s;
            }
        }
        return null;
    }

    public bool InHex(HexMap.HexCoordinates hex)
    {
        foreach (Stack s in this)
        {
            if (s.InHex(hex))
                return true;
        }
        return false;
    }

    public Stack GetFarthestStack(HexMap.HexCoordinates hex)
    {
        Stack farthestStack = null;
        // maxDist starts at float.MinValue, so the first stack always wins the first comparison;
        // because the test is a strict >, a tie keeps the earlier stack, and an empty list returns
        // null.
        float distance = 0f, maxDist = float.MinValue;
        for (int i = 0; i < this.Count; i++)
        {
            distance = Util.HexOffsetDistance(this[i].HexCoord, hex);
            if (distance > maxDist)
            {
                maxDist = distance;
                farthestStack = this[i];
            }
        }
        return farthestStack;
    }

    public Dictionary<Stack, int> GetStackDistances(HexMap.HexCoordinates hex)
    {
        Dictionary<Stack, int> distances = new Dictionary<Stack, int>();

        float distance = 0f;

        for (int i = 0; i < this.Count; i++)
        {
            distance = Util.HexOffsetDistance(this[i].HexCoord, hex);
            // The cast truncates any fractional distance toward zero, and Dictionary.Add throws if
            // the same stack appears twice in this list.
            distances.Add(this[i], (int)distance);
        }

        return distances;
    }

    public static void FillTypeLists(StackList stackList, out StackList listT, out StackList listAT, out StackList listI, out StackList listA)
    {
        // Works on a copy, so the caller's list is untouched; each later filter scans only the
        // stacks left after earlier removals, in the order tank, infantry, anti-tank.
        StackList myList = new StackList(stackList);

        listT = new StackList(myList, UnitType.Tank);
        foreach (Stack s in listT)
            myList.Remove(s);

        listI = new StackList(myList, UnitType.Infantry);
        foreach (Stack s in listI)
            myList.Remove(s);

        listAT = new StackList(myList, UnitType.AntiTank);
        foreach (Stack s in listAT)
            myList.Remove(s);

        // Artillery stacks are not removed from myList, and stacks of any other type end up in
        // none of the four lists.
        listA = new StackList(myList, UnitType.Artillery);
    }

    public Stack PopClosestStack(HexMap.HexCoordinates hex, UnitType? unitType = null, UnitType? excludeUnitType = null, Stack enemy = null, float minCombatRatio = 0f, bool excludeBlocked = false, bool mustHaveAmmo = false)
    {
        // Removing the result means the next call with the same filters returns the next closest
        // candidate, or null once none qualify.
        Stack closestStack = GetClosestStack(hex, unitType, excludeUnitType, enemy, minCombatRatio, excludeBlocked, mustHaveAmmo);
        if (closestStack != null)
            Remove(closestStack);

        return closestStack;
    }

    public Stack GetClosestStack(HexMap.HexCoordinates hex, UnitType? unitType = null, UnitType? excludeUnitType = null, Stack enemy = null, float minCombatRatio = 0f, bool excludeBlocked = false, bool mustHaveAmmo = false)
    {
        Stack closestStack = null;
        float distance = 0f, minDist = float.MaxValue;
        for (int i = 0; i < this.Count; i++)
        {
            if (unitType != null && this[i].GetUnitType() != unitType)
                continue;
            if (excludeUnitType != null && this[i].GetUnitType() == excludeUnitType)
                continue;
            // Every filter skips a stack before its distance is measured; stacks in rout are
            // always skipped, whatever the arguments.
            if (this[i].InRout)
                continue;
            if (excludeBlocked && (this[i].MovementCheckLast == MovementCheck.BlockingEnemy || this[i].MovementCheckLast == MovementCheck.BlockingEnemyZOC || this[i].MovementCheckLast == MovementCheck.BlockingFriend))
                continue;
            if (mustHaveAmmo && !this[i].HasAmmo)
                continue;
            // A minCombatRatio of 0 turns the ratio check off, so enemy is passed to
            // CombatManager.GetCombatRatio only when a nonzero ratio is asked for.
            if (minCombatRatio != 0f && CombatManager.GetCombatRatio(enemy, this[i]) < minCombatRatio)
                continue;

            distance = Util.HexOffsetDistance(this[i].HexCoord, hex);
            // Strict < keeps the earliest of equally close stacks; null is returned when no stack
            // passes the filters.
            if (distance < minDist)
            {
                minDist = distance;
                closestStack = this[i];
            }
        }
        return closestStack;
    }

    public StackList Exclude(StackList stackList)
    {
        StackList ret = new StackList();

        foreach (Stack stack in this)
        {
            // Membership uses List.Contains, so each check scans all of stackList.
            if (!stackList.Contains(stack))
            {
                ret.Add(stack);
            }
        }
        return ret;
    }

    public StackList RemoveDuplicates()
    {
        // Distinct compares stacks with their default equality and keeps one of each.
        return new StackList(this.Distinct().ToList());
    }

    public bool IsAdjacentToHex(HexMap.HexCoordinates hex)
    {
        foreach (Stack stack in this)
        {
            if (Util.IsHexAdjacent(hex, stack.HexCoord))
                return true;
        }
        return false;
    }

    public bool IsLocked()
    {
        foreach (Stack s in this)
        {
            // Stacks without a group are ignored; one locked group is enough to report the whole
            // list as locked.
            if (s.Grp != null && s.Grp.IsLocked)
                return true;
        }
        return false;
    }
}
