/*
 * Saves a Box's id, map, hex and two side or visibility flags. Create rebuilds it through
 * Box.Create with the hex split into column and row, and always passes true as the final argument.
 */
using HexMap;

[System.Serializable]
public class BoxSave
{
    public int BoxId;
    public int Map;
    public HexSave Hex;
    public bool CreatedByAxis;
    public bool VisibleToEnemy;

    public BoxSave(Box box)
    {
        BoxId = box.BoxId;
        Map = box.Map;
        Hex = new HexSave(box.Hex);
        CreatedByAxis = box.CreatedByAxis;
        VisibleToEnemy = box.VisibleToEnemy;
    }

    public Box Create()
    {
        return Box.Create(BoxId, Map, Hex.Col, Hex.Row, CreatedByAxis, VisibleToEnemy, true);
    }
}
