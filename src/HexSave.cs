/*
 * Stores a hex as an offset column and row, built from raw numbers or from HexCoordinates, and
 * turns it back into HexCoordinates through FromOffsetCoordinates.
 */
using HexMap;

[System.Serializable]
public struct HexSave
{
    public int Col;
    public int Row;

    public HexSave(int col, int row)
    {
        Col = col;
        Row = row;
    }

    public HexSave(HexCoordinates hex)
    {
        Col = hex.Col;
        Row = hex.Row;
    }

    public HexCoordinates Hex()
    {
        return HexCoordinates.FromOffsetCoordinates(Col, Row);
    }
}
