/// <summary>
/// Stores an Airfield's id, name, side, entry flag and hex. Create rebuilds it through
/// Airfield.Create, passing the hex as a separate column and row.
/// </summary>
[System.Serializable]
public class AirfieldSave
{
    public int AirfieldId;
    public string AirfieldName;
    public bool IsAxis;
    public bool IsEntry;

    public HexSave Hex;

    public AirfieldSave(Airfield airfield)
    {
        AirfieldId = airfield.AirfieldId;
        AirfieldName = airfield.AirfieldName;
        IsAxis = airfield.IsAxis;
        Hex = new HexSave(airfield.Hex);
        IsEntry = airfield.IsEntry;
    }

    public Airfield Create()
    {
        Airfield airfield = Airfield.Create(
            AirfieldId, AirfieldName, IsAxis, IsEntry, Hex.Col, Hex.Row);

        return airfield;
    }
}
