/*
 * Adds linear-search helpers to the AI's lists: each Find method returns the first element that
 * matches or null, and each Contains method stops at the first match. Engagement lookups compare
 * hexes with Equals and stacks, groups and areas with ==, so the earliest entry in list order wins
 * when several match. Swap and PopAt change the list they are called on, ToStackList copies stacks
 * into a new StackList, and the lobby helpers read key-value metadata arrays.
 */
using HexMap;
using System;
using System.Collections.Generic;
using UnityEngine;

//https://stackoverflow.com/questions/2043930/extension-methods-on-list-t
public static class AIListExtensions {
    /// <summary>
    /// Exchanges two elements in place and returns the same list so calls can be chained; an index
    /// out of range throws from the list's indexer.
    /// </summary>
    public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB) {
        T tmp = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = tmp;
        return list;
    }

    // AIFormationPosition

    public static bool ContainsHex(this List<AIFormationPosition> formationPositionList, HexCoordinates hex) {
        for (int i = 0; i < formationPositionList.Count; i++) {
            if (formationPositionList[i].Hex.Equals(hex)) {
                return true;
            }
        }
        return false;
    }

    // AIEngagement

    public static AIEngagement FindEngagementByEnemy(this List<AIEngagement> engagements, Stack enemy) {
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            if (engagement.Enemy == enemy) {
                return engagement;
            }
        }
        return null;
    }

    public static AIEngagement FindEngagementByResponse(this List<AIEngagement> engagements, Stack response, out HexCoordinates responseHex) {
        // responseHex stays GameGlobal.NullHex when no engagement holds the stack as either
        // response.
        responseHex = GameGlobal.NullHex;
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            // Response1 is tested before Response2, so a stack in both slots reports Hex1.
            if (engagement.Response1 == response) {
                responseHex = engagement.Hex1;
                return engagement;
            } else if (engagement.Response2 == response) {
                responseHex = engagement.Hex2;
                return engagement;
            }
        }
        return null;
    }

    /// <summary>
    /// A null responseIndex lets either slot match, 1 limits the search to Hex1 with Response1 and
    /// 2 to Hex2 with Response2; a null typeOfEngagement accepts any type. A slot whose response is
    /// excludeStack is skipped, but the search goes on to the other slot and later engagements:
    /// with Hex1 and Hex2 both equal to hex and Response1 equal to excludeStack, Response2 is
    /// returned.
    /// </summary>
    public static AIEngagement FindEngagementByHexType(this List<AIEngagement> engagements, HexCoordinates hex, AIEngagementType? typeOfEngagement, int? responseIndex, Stack excludeStack, out Stack responseStack) {
        responseStack = null;
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            if (engagement.Hex1.Equals(hex) && (responseIndex == null || responseIndex == 1) && (typeOfEngagement == null || engagement.TypeOfEngagement == typeOfEngagement)) {
                if (excludeStack == null || excludeStack != engagement.Response1) {
                    responseStack = engagement.Response1;
                    return engagement;
                }
            }
            if (engagement.Hex2.Equals(hex) && (responseIndex == null || responseIndex == 2) && (typeOfEngagement == null || engagement.TypeOfEngagement == typeOfEngagement)) {
                if (excludeStack == null || excludeStack != engagement.Response2) {
                    responseStack = engagement.Response2;
                    return engagement;
                }
            }
        }
        return null;
    }

    // AIAreaHex

    public static bool ContainsHex(this List<AIAreaHex> areaHexes, HexCoordinates hex) {
        for (int i = 0; i < areaHexes.Count; i++) {
            AIAreaHex aiAreaHex = areaHexes[i];
            if (aiAreaHex.Hex.Equals(hex))
                return true;
        }
        return false;
    }

    // AIEngagement

    public static bool ContainsHex(this List<AIEngagement> engagements, HexCoordinates hex) {
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            // Engagements with no Enemy are still matched on Hex1 and Hex2.
            if (engagement.Enemy != null) {
                if (engagement.Enemy.HexCoord.Equals(hex)) {
                    return true;
                }
            }
            if (engagement.Hex1.Equals(hex)) {
                return true;
            }
            if (engagement.Hex2.Equals(hex)) {
                return true;
            }
        }
        return false;
    }

    public static bool ContainsHexType(this List<AIEngagement> engagements, HexCoordinates hex, AIEngagementType typeOfEngagement) {
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            // Only Hex1 is compared here; a hex found only in Hex2 does not count.
            if (engagement.TypeOfEngagement == typeOfEngagement && engagement.Hex1.Equals(hex)) {
                return true;
            }
        }
        return false;
    }

    public static bool ContainsEnemy(this List<AIEngagement> engagements, Stack enemy) {
        for (int i = 0; i < engagements.Count; i++) {
            AIEngagement engagement = engagements[i];
            if (engagement.Enemy == enemy) {
                return true;
            }
        }
        return false;
    }

    // AIMission

    public static AIMission FindMissionByResponseGroup(this List<AIMission> missionList, Group responseGroup) {

        foreach (AIMission mission in missionList) {
            if (mission.ResponseGroup == responseGroup) {
                return mission;
            }
        }
        return null;
    }

    public static AIMission FindMissionByTargetGroup(this List<AIMission> missionList, Group targetGroup) {
        foreach (AIMission mission in missionList) {
            if (mission.TargetGroup == targetGroup) {
                return mission;
            }
        }
        return null;
    }

    // AILink

    public static AILink FindLinkByArea(this List<AILink> links, AIArea area) {
        foreach (AILink link in links) {
            if (link.AdjacentArea == area) {
                return link;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the element and removes it, shifting later elements down one index; an index out of
    /// range throws before anything is removed.
    /// </summary>
    public static T PopAt<T>(this List<T> list, int index) {
        T r = list[index];
        list.RemoveAt(index);
        return r;
    }

    // Stack

    public static StackList ToStackList(this List<Stack> stacks) {
        // Stacks are added in list order; the source list is left unchanged.
        StackList newStackList = new StackList();
        foreach (Stack stack in stacks) {
            newStackList.Add(stack);
        }
        return newStackList;
    }

    // AISiegeEntrance

    public static AISiegeEntrance FindEntranceByName(this List<AISiegeEntrance> siegeEntrances, string name) {
        foreach (AISiegeEntrance siegeEntrance in siegeEntrances) {
            if (siegeEntrance.Name == name) {
                return siegeEntrance;
            }
        }
        return null;
    }

    // Lobby

    public static string GetString(this LobbyMetaData[] list, string key) {
        // Returns the value of the first entry with a matching key, or null when the key is
        // absent.
        foreach (LobbyMetaData metaData in list) {
            if (metaData.m_Key == key) {
                return metaData.m_Value;
            }
        }
        return null;
    }

    public static bool GetBool(this LobbyMetaData[] list, string key) {
        foreach (LobbyMetaData metaData in list) {
            if (metaData.m_Key == key) {
                // bool.Parse accepts only true or false, ignoring case and surrounding white
                // space; any other value throws FormatException instead of returning false.
                return bool.Parse(metaData.m_Value);
            }
        }
        // A missing key reads as false.
        return false;
    }
}
