/*
 * Converts a starting area into a serializable side flag and list of column/row hexes, and
 * rebuilds an equivalent area from them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StartingAreaSave
{
	public bool IsAxis;
	public List<HexSave> Poly = new List<HexSave>();

	public StartingAreaSave(StartingArea startingArea)
	{
		IsAxis = startingArea.IsAxis;
		Poly.Clear();
		foreach (HexMap.HexCoordinates p in startingArea.Poly)
		{
			Poly.Add(new HexSave(p.Col, p.Row));
		}
	}

	public StartingArea Create()
	{
		List<HexMap.HexCoordinates> poly = new List<HexMap.HexCoordinates>();

		foreach (HexSave p in Poly)
		{
			// Each stored column/row pair is read back as offset coordinates, matching how the
			// constructor saved it.
			poly.Add(HexMap.HexCoordinates.FromOffsetCoordinates(p.Col, p.Row));
		}

		return new StartingArea(IsAxis, poly);
	}
}
