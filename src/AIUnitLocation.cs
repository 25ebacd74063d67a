/*
 * Rebuilds a unit location from its save, converting the saved offset column and row to
 * HexCoordinates.
 */
using HexMap;

public class AIUnitLocation {
    public string UnitName;
    public HexCoordinates Hex;

    public AIUnitLocation(AIUnitLocationSave locationSave) {
        UnitName = locationSave.UnitName;
        Hex = HexCoordinates.FromOffsetCoordinates(locationSave.Hex.Col, locationSave.Hex.Row);
    }
}
