/*
 * Copies a supply source's fields into a serializable record and recreates the source from that
 * record, with its location held as a column/row hex.
 */
using System;

[Serializable]
public class SupplySourceSave
{
	public int SupplySourceId;
	public string SupplySourceName;
	public bool IsAxis;
	public bool IsEntry;
	public bool VisibleToEnemy;
	public int Map;
	public int DistanceToDump;
	public float FuelSupply;

	public HexSave Hex;

	public SupplySourceSave(SupplySource supplySource)
	{
		SupplySourceId = supplySource.SupplySourceId;
		SupplySourceName = supplySource.SupplySourceName;
		IsAxis = supplySource.IsAxis;
		IsEntry = supplySource.IsEntry;
		VisibleToEnemy = supplySource.VisibleToEnemy;
		Map = supplySource.Map;
		DistanceToDump = supplySource.DistanceToDump;
		FuelSupply = supplySource.FuelSupply;

		Hex = new HexSave(supplySource.Hex);
	}

	public SupplySource Create()
	{
		// Hex is unpacked into column and row for the factory, so it must be non-null, which holds
		// after the constructor runs.
		return SupplySource.Create(SupplySourceId, SupplySourceName, IsAxis, IsEntry, VisibleToEnemy, Map, DistanceToDump, FuelSupply, Hex.Col, Hex.Row, true);
	}
}
