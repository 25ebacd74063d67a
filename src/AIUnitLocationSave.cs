/*
 * Serializable pair of a unit name and its hex, with the hex converted to HexSave in the
 * constructor.
 */
using System;

[Serializable]
public class AIUnitLocationSave
{
    public string UnitName;
    public HexSave Hex;

    public AIUnitLocationSave(string unitName, HexMap.HexCoordinates hex)
    {
        UnitName = unitName;
        Hex = new HexSave(hex);
    }
}
