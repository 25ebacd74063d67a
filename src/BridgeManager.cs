/*
 * Handles bridge building and removal by units. StartAction assigns a hex to the first unit of a
 * stack, DoCycle moves the bridge's StatePercent between 0 and 100 while that unit stays adjacent,
 * and StopAction or completion clears the task. Each side has a pool of bridge actions (spent on
 * start, returned if cancelled at the same game time, refilled by EndDay) and a count of available
 * bridges (taken by AddBridge, returned by RemoveBridge). Map crossings and pathfinders are
 * updated when a bridge starts being removed, is restored, or is finished. On a multiplayer
 * client, start and stop requests go to the host.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameGlobal;

public static class BridgeManager
{
    /// <summary>
    /// Percent per game second: 100 × 144 = 14400 game seconds (four hours) for a full build or
    /// removal.
    /// </summary>
    public static float RemovalBuildingRate = 1.0f / 144;
    /// <summary>
    /// Sentinel hex meaning "no bridge task" in RemovingBridge and BuildingBridge.
    /// </summary>
    public static HexMap.HexCoordinates NullBridge = GameGlobal.NullHex;

    public static void Initialize()
    {
    }

    public static void StartAction(Stack stack, HexMap.HexCoordinates hex)
    {
        //Stop if no actions available
        if (ScenarioData.CurrentBridgeActions(stack.IsAxis) == 0)
            return;

        // The action count is checked before a client forwards the request, then again on the
        // host.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_BridgeStartAction(GameGlobal.Multiplayer_OpponentID, stack, hex);
            return;
        }

        // Any earlier task of this stack is cancelled first, which may return its action.
        StopAction(stack);

        // A bridge already in the hex means removal; an empty hex means building, and the hex
        // itself becomes the tag.
        object tag = ScenarioData.Bridges.InHex(hex);
        if (tag == null) tag = hex;

        //Ensure another stack is not already engaged in the same task
        foreach (Unit unit in ScenarioData.UnitsActive)
            if (tag is Bridge && (unit.RemovingBridge.Equals(((Bridge)tag).Hex) || unit.BuildingBridge.Equals(((Bridge)tag).Hex)))
                return;
            else
            if (tag is HexMap.HexCoordinates && (unit.RemovingBridge.Equals((HexMap.HexCoordinates)tag) || unit.BuildingBridge.Equals((HexMap.HexCoordinates)tag)))
                return;

        // Reaching here means no active unit of either side is removing or building at this hex.
        if (tag is Bridge)
        {
            // Only the stack's first unit carries the task.
            stack.Units[0].RemovingBridge = ((Bridge)tag).Hex;
        }
        else if (tag is HexMap.HexCoordinates)
        {
            //Check for available bridges
            if (ScenarioData.AvailableBridge(stack.IsAxis) == 0)
                return;

            stack.Units[0].BuildingBridge = (HexMap.HexCoordinates)tag;
        }

        //Record when the action was started
        stack.Units[0].BridgeGameTime = GameGlobal.GameTimeElapsed;

        // One action is spent per started task; a build refused for lack of bridges returns above
        // and spends none.
        ScenarioData.UpdateCurrentBridgeActions(-1, stack.IsAxis);
    }

    public static void StopAction(Stack stack)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_BridgeStopAction(GameGlobal.Multiplayer_OpponentID, stack);
            return;
        }

        // Tasks are cleared on every unit of the stack, not just the first.
        foreach (Unit unit in stack.Units)
        {
            //Stop deconstruction
            if (!unit.RemovingBridge.Equals(NullBridge))
            {
                Bridge bridge = ScenarioData.Bridges.InHex(unit.RemovingBridge);
                // The task is cleared even when the bridge no longer exists.
                unit.RemovingBridge = NullBridge;

                if (bridge != null)
                {
                    // A cancelled removal restores the bridge to full and reopens its crossing.
                    bridge.StatePercent = 100;
                    bridge.IsRemoving = false;

                    GameGlobal.UpdateBridgePathfinders(bridge);
                    MapManager.UpdateBridgeCrossing(bridge.Hex.Col, bridge.Hex.Row);
                }

                // The action is returned only if the task began at this same game time.
                if (unit.BridgeGameTime == GameGlobal.GameTimeElapsed)
                {
                    ScenarioData.UpdateCurrentBridgeActions(1, stack.IsAxis);
                }
            }

            //Stop construction
            if (!unit.BuildingBridge.Equals(NullBridge))
            {
                // A cancelled build destroys the partial bridge, and RemoveBridge returns it to
                // the available count.
                Bridge bridge = ScenarioData.Bridges.InHex(unit.BuildingBridge);
                unit.BuildingBridge = NullBridge;

                //Remove bridge
                if (bridge != null)
                    RemoveBridge(bridge);

                if (unit.BridgeGameTime == GameGlobal.GameTimeElapsed)
                {
                    ScenarioData.UpdateCurrentBridgeActions(1, stack.IsAxis);
                }
            }
        }
    }

    public static void DoCycle(float gameTimeDelta)
    {
        foreach (Unit unit in ScenarioData.UnitsActive)
        {
            if (!unit.RemovingBridge.Equals(NullBridge))
            {
                Bridge bridge = ScenarioData.Bridges.InHex(unit.RemovingBridge);

                // Removal ends if the bridge is gone or the unit has left the bridge hex's
                // neighbourhood.
                if (bridge == null || !Util.IsHexAdjacent(unit.RemovingBridge, unit.Hex, true))
                {
                    StopAction(unit.ParentStack);
                    continue;
                }

                float oldPercent = bridge.StatePercent;
                // e.g. a 144-second tick takes off one percent.
                bridge.StatePercent -= gameTimeDelta * RemovalBuildingRate;
                bridge.IsRemoving = true;
                
                MapManager.UpdateBridgeCrossing(bridge.Hex.Col, bridge.Hex.Row);

                //Trigger path finder updates when removal begins
                if (oldPercent == 100)
                {
                    // Pathfinders are refreshed only on the tick that starts removal, when the
                    // bridge was at exactly 100.
                    UpdateBridgePathfinders(bridge);
                }

                //Destroy if all goes well
                if (bridge.StatePercent <= 0)
                {
                    //Notify
                    if (unit.IsAxis != ScenarioData.IsPlayerAxis)
                    {
                        // Notifications for the non-player side are sent as multiplayer data; the
                        // player's own side shows them locally.
                        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(NotificationType.BridgeRemoved, null, true, "BRIDGE REMOVED", bridge.Hex)));
                    }
                    else
                    {
                        PanelNotification.AddNotification(NotificationType.BridgeRemoved, null, true, "BRIDGE REMOVED", bridge.Hex);
                    }

                    // The task is cleared before the bridge is destroyed.
                    unit.RemovingBridge = NullBridge;
                    RemoveBridge(bridge);
                }
            }

            if (!unit.BuildingBridge.Equals(NullBridge))
            {
                Bridge bridge = ScenarioData.Bridges.InHex(unit.BuildingBridge);

                //Check that the unit is still adjacent
                if (!Util.IsHexAdjacent(unit.BuildingBridge, unit.Hex, true))
                {
                    // Leaving the hex's neighbourhood cancels the build through StopAction, which
                    // also destroys the partial bridge.
                    StopAction(unit.ParentStack);
                    continue;
                }

                //Create bridge on first tick
                if (bridge == null)
                    bridge = AddBridge(unit, unit.BuildingBridge);

                //Building
                bridge.StatePercent += gameTimeDelta * RemovalBuildingRate;
                // The bridge is created at 0 percent on the first tick and grows from there.
                bridge.IsBuilding = true;

                if (bridge.StatePercent >= 100)
                {
                    // Overshoot is clamped so a finished bridge is exactly 100.
                    bridge.StatePercent = 100;
                    bridge.IsBuilding = false;

                    unit.BuildingBridge = NullBridge;
                    MapManager.UpdateBridgeCrossing(bridge.Hex.Col, bridge.Hex.Row);
                    GameGlobal.UpdateBridgePathfinders(bridge);

                    //Add AI Bombing strategy
                    {
                        // A finished bridge adds bombing triggers around its hex to both sides' AI
                        // air lists.
                        List<HexMap.HexCoordinates> hexList = new List<HexMap.HexCoordinates>();
                        AIStratManager.AddBombingHexes(bridge.Hex, hexList, true);

                        foreach (HexMap.HexCoordinates hex in hexList)
                        {
                            AIStratManager.Script.AirAX.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, true, hex));
                            AIStratManager.Script.AirAL.Add(new AIStrikeTrigger(AIStrikeTriggerType.AdjacentToFriendly, true, hex));
                        }
                    }

                    //Notify
                    if (unit.IsAxis != ScenarioData.IsPlayerAxis)
                    {
                        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(NotificationType.BridgeBuilt, null, true, "BRIDGE BUILT", bridge.Hex)));
                    }
                    else
                    {
                        PanelNotification.AddNotification(NotificationType.BridgeBuilt, null, true, "BRIDGE BUILT", bridge.Hex);
                    }
                }
            }
        }
    }

    private static Bridge AddBridge(Unit unit, HexMap.HexCoordinates hex)
    {
        // Ids come from a scenario-wide counter, incremented on each new bridge.
        int objectId = ScenarioData.NextBridgeId++;
        Bridge newBridge = Bridge.Create(objectId, ScenarioData.ScenarioMap, hex.Col, hex.Row, unit.IsAxis, 0, true, false, true);

        // Each bridge under construction uses one of its side's available bridges.
        ScenarioData.UpdateAvailableBridge(-1, newBridge.IsAxis);

        return newBridge;
    }

    private static void RemoveBridge(Bridge bridge)
    {
        // Destroying a bridge returns one to its owner's pool, whether it was finished or not.
        ScenarioData.UpdateAvailableBridge(1, bridge.IsAxis);

        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_BridgeDelete, bridge.BridgeId);
        Bridge.DestroyBridge(bridge);
    }

    public static void EndDay()
    {
        // A full-day tick (86400 seconds) finishes any task whose unit is still adjacent, since
        // one takes 14400.
        DoCycle(60 * 60 * 24);

        // Daily action pools are refilled after that tick.
        ScenarioData.CurrentBridgeActionsAX = ScenarioData.DailyBridgeActionsAX;
        ScenarioData.CurrentBridgeActionsAL = ScenarioData.DailyBridgeActionsAL;
    }
}
