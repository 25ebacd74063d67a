/*
 * Provides a list of groups with lookups by id, by name and by code within a side, each returning
 * the first match in list order or null. A helper picks the lowest free code for a side. Read-only
 * properties merge AI engagements, areas and stacks from all groups into fresh lists on every
 * call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GroupList : List<Group>
{
    #region Finding
    public Group FindById(int id)
    {
        foreach (var group in this)
        {
            if (group.GroupId == id)
                return group;
        }
        return null;
    }

    /// <summary>
    /// Name matching is exact and case-sensitive.
    /// </summary>
    public Group FindName(string name)
    {
        var tmp = this.Where(x => x.Name == name).ToList();
        if (tmp.Count > 0)
            return tmp[0];

        return null;
    }

    /// <summary>
    /// Codes are matched together with the side, so an Axis group and a non-Axis group may share a
    /// code.
    /// </summary>
    public Group FindCode(int code, bool isAxis)
    {
        var tmp = this.Where(x => x.Code == code && x.IsAxis == isAxis).ToList();
        if (tmp.Count > 0)
            return tmp[0];

        return null;
    }
    #endregion

    #region Create Group
    /// <summary>
    /// Returns the lowest code from 1 to 99 that no group on that side uses, or -1 if all are
    /// taken. For example, codes 1, 2 and 4 in use give 3.
    /// </summary>
    private int CreateGroupCode(bool isAxis)
    {
        int code = -1;
        for (int i = 1; i <= 99; i++)
        {
            if (FindCode(i, isAxis) == null)
            {
                code = i;
                break;
            }
        }

        return code;
    }
    #endregion

    #region Dropped Units
    /// <summary>
    /// Skips null stacks and stacks without a group. It works on the stack's own group, not on
    /// membership in this list.
    /// </summary>
    public void RemoveStackFromGroup(Stack stack)
    {
        if (stack == null || stack.Grp == null)
            return;

        var fromGroup = stack.Grp;

        fromGroup.Stacks.Remove(stack);
        stack.Grp = null;
        GameManager.UpdateGroupState(fromGroup);
    }
    #endregion

    /// <summary>
    /// Concatenates the engagements as they are, so duplicates across groups stay, unlike
    /// CurrentAreas below.
    /// </summary>
    public List<AIEngagement> AIEngagements
    {
        get
        {
            List<AIEngagement> list = new List<AIEngagement>();
            foreach (var grp in this)
                list.AddRange(grp.AIEngagements);
            return list;
        }
    }

    /// <summary>
    /// An area shared by several groups appears only once in the result.
    /// </summary>
    public List<AIArea> CurrentAreas
    {
        get
        {
            List<AIArea> list = new List<AIArea>();
            foreach (var grp in this)
            {
                foreach (var area in grp.CurrentAreas)
                {
                    if (!list.Contains(area))
                        list.Add(area);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Changing the returned list does not change any group's own Stacks.
    /// </summary>
    public StackList GetStacks()
    {
        StackList stacks = new StackList();
        foreach (var grp in this)
            stacks.AddRange(grp.Stacks);

        return stacks;
    }
}
