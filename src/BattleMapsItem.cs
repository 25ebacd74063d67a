using HexMap;

/// <summary>
/// One entry of the battle-map history: where an item (a group, by its id) stood at a given day
/// and index. BattleMapsItemSave is its serializable copy.
/// </summary>
public class BattleMapsItem
{
    public int Day;
    public int Index;
    public int ItemId;
    public HexCoordinates Hex;

    public BattleMapsItem(int day, int index, int itemId, HexCoordinates hex)
    {
        Day = day;
        Index = index;
        ItemId = itemId;
        Hex = hex;
    }
}
