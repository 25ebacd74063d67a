/*
 * Saves a Minefield's id, map, hex, side, state percent and removing flag. Create rebuilds it
 * through Minefield.Create with the hex split into column and row, and always passes true as the
 * final argument.
 */
using HexMap;

[System.Serializable]
public class MinefieldSave
{
    public int MinefieldId;
    public int Map;
    public HexSave Hex;
    public bool IsAxis;
    public float StatePercent;
    public bool IsRemoving;

    public MinefieldSave(Minefield minefield)
    {
        MinefieldId = minefield.MinefieldId;
        Map = minefield.Map;
        Hex = new HexSave(minefield.Hex);
        IsAxis = minefield.IsAxis;
        StatePercent = minefield.StatePercent;
        IsRemoving = minefield.IsRemoving;
    }

    public Minefield Create()
    {
        return Minefield.Create(MinefieldId, Map, Hex.Col, Hex.Row, IsAxis, StatePercent, IsRemoving, true);
    }
}
