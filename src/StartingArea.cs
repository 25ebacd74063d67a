/*
 * Holds one side's starting region, given as the list of hexes that bound it.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartingArea
{
    public bool IsAxis;
    public List<HexMap.HexCoordinates> Poly; //The bounding hexgrid

    public StartingArea(bool isAxis, List<HexMap.HexCoordinates> poly)
    {
        IsAxis = isAxis;
        Poly = poly;
    }
}
