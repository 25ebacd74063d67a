/*
 * Holds shared static state for the strategic AI, such as timers, starting areas and hexes and a
 * per-area unit cap, and merges agents that have identical orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class AIStratManager
{
    private static float _nextExecuteTime = 0;   

    private static float _surrenderTimer = 0;
    public static List<AIArea> StartingAreas = new List<AIArea>();
    public static List<HexMap.HexCoordinates> StartingHexes = new List<HexMap.HexCoordinates>();
    public static bool OffensiveIndirect = false;

    /// <summary>
    /// Agents count as duplicates only when their type, target agent and the objective, area,
    /// attribute and starting-area lists all match.
    /// </summary>
    private static void JoinDuplicateAgents(List<AIAgent> agentList)
    {
        for (int x = agentList.Count - 1; x >= 0; x--)
        {
            for (int z = x- 1; z >= 0; z--)
            {
                // Once x has been removed, x can sit past the shortened list's end, so this check
                // skips those comparisons.
                if (x < agentList.Count && z < agentList.Count)
                {
                    if (agentList[x].AgentType == agentList[z].AgentType
                        && Util.IsListEqual(agentList[x].TargetObjectives, agentList[z].TargetObjectives)
                        && Util.IsListEqual(agentList[x].TargetAreas, agentList[z].TargetAreas)
                        && agentList[x].TargetAgent == agentList[z].TargetAgent
                        && Util.IsListEqual(agentList[x].Attributes, agentList[z].Attributes)
                        && Util.IsListEqual(agentList[x].StartingAreaList, agentList[z].StartingAreaList))
                    {
                        // The lower-index agent survives: with three identical agents, index 2
                        // merges into 1, then 1 into 0, leaving one agent holding every group.
                        agentList[z].Groups.AddRange(agentList[x].Groups);
                        agentList.RemoveAt(x);
                    }
                }
            }
        }
    }

    public static int MaxUnitsPerArea = 25;
}
