/*
 * Converts between game objects and the integer ids carried in network messages, in both
 * directions. Outgoing code turns stacks, air units and formation positions into id lists or
 * message models. Incoming code turns ids back into live objects by searching the shared
 * ScenarioData collections. Stack and group lookups try the active collection first and then the
 * inactive one.
 */
using Hellmade.Sound;
using Steamworks;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UI = UnityEngine.UI;

public static class NetworkExtensions
{
    /// <summary>
    /// Searches ScenarioData.Stacks first and falls back to ScenarioData.StacksInactive only when
    /// that search yields null, so ids of inactive stacks still resolve; if neither collection has
    /// the id, the result is null.
    /// </summary>
    public static Stack ToStack(this int stackId)
    {
        Stack stack = ScenarioData.Stacks.Find(stackId);
        if (stack == null)
        {
            stack = ScenarioData.StacksInactive.Find(stackId);
        }
        return stack;
    }

    /// <summary>
    /// Same two-step search as ToStack, over ScenarioData.Groups and then GroupsInactive.
    /// </summary>
    public static Group ToGroup(this int groupId)
    {
        Group group = ScenarioData.Groups.FindById(groupId);
        if (group == null)
        {
            group = ScenarioData.GroupsInactive.FindById(groupId);
        }
        return group;
    }

    public static List<int> ToIntList(this StackList objectList)
    {
        List<int> idList = new List<int>();
        foreach (Stack s in objectList)
        {
            idList.Add(s.StackId);
        }
        return idList;
    }

    /// <summary>
    /// Keeps the order of intList and resolves each id through ToStack, so an id found in neither
    /// stack collection adds a null entry instead of being skipped.
    /// </summary>
    public static StackList ToStackList(this List<int> intList)
    {
        StackList stackList = new StackList();
        foreach (int id in intList)
        {
            stackList.Add(ToStack(id));
        }
        return stackList;
    }

    /// <summary>
    /// Looks ids up only in ScenarioData.AirUnits, with no inactive fallback, and adds whatever
    /// FindById returns, in the same order.
    /// </summary>
    public static List<AirUnit> ToAirUnitList(this List<int> intList)
    {
        List<AirUnit> airUnitList = new List<AirUnit>();
        foreach (int id in intList)
        {
            AirUnit airUnit = ScenarioData.AirUnits.FindById(id);
            airUnitList.Add(airUnit);
        }
        return airUnitList;
    }

    public static List<int> ToIdList(this List<AirUnit> objectList)
    {
        List<int> idList = new List<int>();
        foreach (AirUnit s in objectList)
        {
            idList.Add(s.AirUnitId);
        }
        return idList;
    }

    /// <summary>
    /// Inverse of ToFormationPositionModels: each received StackId is resolved back to a stack
    /// through ToStack.
    /// </summary>
    public static List<AIFormationPosition> ToAIFormationPositionList(this List<Message_FormationPosition> modelList)
    {
        List<AIFormationPosition> aiFormationPositionList = new List<AIFormationPosition>();
        foreach (Message_FormationPosition s in modelList)
        {
            aiFormationPositionList.Add(new AIFormationPosition(ToStack(s.StackId), s.TypeOfUnit, s.Hex, s.Position, s.Distance));
        }
        return aiFormationPositionList;
    }

    public static List<Message_FormationPosition> ToFormationPositionModels(this List<AIFormationPosition> objectList)
    {
        List<Message_FormationPosition> formationPositions = new List<Message_FormationPosition>();
        foreach (AIFormationPosition s in objectList)
        {
            formationPositions.Add(new Message_FormationPosition(s.Stk.StackId, s.TypeOfUnit, s.Hex, s.Position, s.Distance));
        }
        return formationPositions;
    }

    /// <summary>
    /// Copies length elements starting at index into a new array; for a 10-element array, index 3
    /// and length 4 give elements 3 to 6. Array.Copy throws when index plus length runs past the
    /// end.
    /// </summary>
    public static T[] SubArray<T>(this T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }

    /// <summary>
    /// Returns the first formation whose FormationId matches, or null when none does.
    /// </summary>
    public static AIFormation FindById(this List<AIFormation> formationList, int id)
    {
        foreach (AIFormation item in formationList)
        {
            if (item.FormationId == id)
            {
                return item;
            }
        }

        return null;
    }
}
