using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of bridges with lookups by id and by hex.
/// </summary>
public class BridgeList : List<Bridge>
{
    /// <summary>
    /// Returns the first bridge with this id, or null if none has it.
    /// </summary>
    public Bridge FindById(int id)
    {
        foreach (Bridge bridge in this)
        {
            if (bridge.BridgeId == id)
            {
                return bridge;
            }
        }

        return null;
    }

    public Bridge InHex(HexMap.HexCoordinates hex)
    {
        return InHex(hex.Col, hex.Row);
    }

    /// <summary>
    /// Returns the first bridge whose hex matches, or null.
    /// </summary>
    public Bridge InHex(int col, int row)
    {
        foreach (Bridge bridge in this)
        {
            if (bridge.Hex.Equals(col, row))
            {
                return bridge;
            }
        }

        return null;
    }
}

/// <summary>
/// A bridge built by engineers. StatePercent runs from 0 to 100 while building and back down
/// while removing; the bridge carries traffic only when complete.
/// </summary>
public class Bridge : MonoBehaviour
{
    public int BridgeId;
    public int Map;
    public HexMap.HexCoordinates Hex;
    public bool IsAxis;
    private float statePercent;
    public float StatePercent
    {
        get
        {
            return statePercent;
        }

        set
        {
            // As for Minefield: only a change in the rounded-up whole percent queues a sync
            // message, so small steps do not flood peers.
            if (Mathf.CeilToInt(statePercent) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Bridge, BridgeId, null, 0);
            }

            statePercent = value;
        }
    }
    private bool isBuilding;
    public bool IsBuilding
    {
        get
        {
            return isBuilding;
        }

        set
        {
            if (isBuilding != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Bridge, BridgeId, null, 0);
            }

            isBuilding = value;
        }
    }
    private bool isRemoving;
    public bool IsRemoving
    {
        get
        {
            return isRemoving;
        }

        set
        {
            if (isRemoving != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Bridge, BridgeId, null, 0);
            }

            isRemoving = value;
        }
    }

    /// <summary>
    /// A bridge carries traffic only when complete: a removal in progress (below 100) already
    /// closes it, as BridgeManager updates the pathfinders when removal begins.
    /// </summary>
    public bool IsActive
    {
        get { return StatePercent >= 100; }
    }

    /// <summary>
    /// Builds a bridge from GameGlobal.BridgeTemplate and registers it, as Minefield.Create does.
    /// The crossing grid and the pathfinders are left to the callers: BridgeManager updates them
    /// when a bridge is finished or its removal begins, and a loaded scenario builds them from
    /// ScenarioData.Bridges.
    /// </summary>
    public static Bridge Create(int bridgeId, int map, int col, int row, bool isAxis, float statePercent, bool isBuilding, bool isRemoving, bool addToList = true)
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_BridgeCreate, bridgeId, null, 0);

        GameObject bridgeGameObject = Instantiate(GameGlobal.BridgeTemplate, GameGlobal.DynamicFolder);
        Bridge bridge = bridgeGameObject.GetComponent<Bridge>();

        // BridgeId is set first so the updates queued by the setters below carry the right id.
        bridge.BridgeId = bridgeId;
        bridge.Map = map;
        bridge.IsAxis = isAxis;
        bridge.StatePercent = statePercent;
        bridge.IsBuilding = isBuilding;
        bridge.IsRemoving = isRemoving;
        bridge.Hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        bridgeGameObject.transform.position = Util.Position(bridge.Hex);

        if (addToList)
        {
            ScenarioData.Bridges.Add(bridge);
        }

        return bridge;
    }

    /// <summary>
    /// Does not queue Data_BridgeDelete; BridgeManager.RemoveBridge does that before calling it.
    /// </summary>
    public static void DestroyBridge(Bridge bridge)
    {
        Destroy(bridge.gameObject);
        ScenarioData.Bridges.Remove(bridge);
    }
}
