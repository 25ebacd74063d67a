/*
 * Records a Bridge's id, map, hex, side, state percent and its building and removing flags. Create
 * rebuilds it through Bridge.Create with the hex split into column and row, and always passes true
 * as the last argument.
 */
using HexMap;

[System.Serializable]
public class BridgeSave
{
    public int BridgeId;
    public int Map;
    public HexSave Hex;
    public bool IsAxis;
    public float StatePercent;
    public bool IsBuilding;
    public bool IsRemoving;

    public BridgeSave(Bridge bridge)
    {
        BridgeId = bridge.BridgeId;
        Map = bridge.Map;
        Hex = new HexSave(bridge.Hex);
        IsAxis = bridge.IsAxis;
        StatePercent = bridge.StatePercent;
        IsBuilding = bridge.IsBuilding;
        IsRemoving = bridge.IsRemoving;
    }

    public Bridge Create()
    {
        return Bridge.Create(BridgeId, Map, Hex.Col, Hex.Row, IsAxis, StatePercent, IsBuilding, IsRemoving, true);
    }
}
