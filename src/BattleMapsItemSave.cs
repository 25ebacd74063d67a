/// <summary>
/// Stores a BattleMapsItem's day, index, item id and hex. Create rebuilds it with the constructor
/// after turning the saved column and row back into hex coordinates.
/// </summary>
[System.Serializable]
public class BattleMapsItemSave
{
    public int Day;
    public int Index;
    public int ItemId;
    public HexSave Hex;

    public BattleMapsItemSave(BattleMapsItem item)
    {
        Day = item.Day;
        Index = item.Index;
        ItemId = item.ItemId;
        Hex = new HexSave(item.Hex);
    }

    public BattleMapsItem Create()
    {
        return new BattleMapsItem(Day, Index, ItemId, Hex.Hex());
    }
}
