/*
 * Builds a straight-line route between two hexes as a list of hex-centre positions, checking each
 * step against movement grids. FindDirectPath samples the line between the two hex centres at
 * evenly spaced points and snaps each point to its hex. It picks one of six byte grids by the
 * direction of the step from the previous hex. A blocked hex returns an empty list. RetreatTime
 * only holds a defender stack, two response stacks and a time.
 */
using System;
using System.Collections.Generic;
using HexMap;
using UnityEngine;

public struct RetreatTime
{
    public Stack DefenderStack;
    public Stack Response1, Response2;
    public float Time;

    public RetreatTime(Stack defenderStack, Stack response1, Stack response2, float time)
    {
        DefenderStack = defenderStack;
        Response1 = response1;
        Response2 = response2;
        Time = time;
    }
}

public class DirectPath
{
    private HexMap.HexMap _map;
    /// <summary>
    /// One grid per step direction 1–6, indexed by GameGlobal.GridLocation and read as
    /// MovementWeight values; _gridCurrent is only scratch for the step being checked.
    /// </summary>
    private byte[] _grid1, _grid2, _grid3, _grid4, _grid5, _grid6, _gridCurrent;

    public DirectPath(HexMap.HexMap map, byte[] grid1, byte[] grid2, byte[] grid3, byte[] grid4, byte[] grid5, byte[] grid6)
    {
        _map = map;
        _grid1 = grid1;
        _grid2 = grid2;
        _grid3 = grid3;
        _grid4 = grid4;
        _grid5 = grid5;
        _grid6 = grid6;
    }

    /// <summary>
    /// Replaces the map and all six grids together, so later searches use the new data.
    /// </summary>
    public void Update(HexMap.HexMap map, byte[] grid1, byte[] grid2, byte[] grid3, byte[] grid4, byte[] grid5, byte[] grid6)
    {
        _map = map;
        _grid1 = grid1;
        _grid2 = grid2;
        _grid3 = grid3;
        _grid4 = grid4;
        _grid5 = grid5;
        _grid6 = grid6;
    }

    public List<Vector3> FindDirectPath(HexCoordinates fromHex, HexCoordinates toHex, bool avoidMinefield)
    {
        // Get the hexes in the straight line path between fromHex and toHex.
        var returnList = new List<Vector3>();

        // If the two hexes are the same, return an empty list
        if (fromHex.Equals(toHex)) return returnList;

        var fromPosition = _map.HexToLocalPosition(fromHex);
        var toPosition = _map.HexToLocalPosition(toHex);

        var xDiff = toPosition.x - fromPosition.x;
        var yDiff = toPosition.y - fromPosition.y;

        // One sample per hex of distance, so the line is cut into dist equal parts.
        var dist = (int)Util.HexOffsetDistance(fromHex, toHex);

        returnList.Add(fromPosition);

        var cur = fromPosition;
        var prevHex = fromHex;
        for (int i = 1; i <= dist; i++)
        {
            cur = fromPosition;
            // With dist 3, the samples fall at 1/3, 2/3 and the full offset from the start centre.
            cur.x += i * xDiff / dist;
            cur.y += i * yDiff / dist;
            var hexCoordinates = _map.HexFromLocalPosition(cur);
            // Snapping back to the hex centre makes the stored points and the end test use exact
            // centres.
            cur = _map.HexToLocalPosition(hexCoordinates);

            // If the step is not to an adjacent hex in directions 1–6, no grid is checked for that
            // hex.
            var direction = Util.GetHexDirectionAdjacent(prevHex, hexCoordinates);
            switch (direction)
            {
                case 1:
                    _gridCurrent = _grid1;
                    break;
                case 2:
                    _gridCurrent = _grid2;
                    break;
                case 3:
                    _gridCurrent = _grid3;
                    break;
                case 4:
                    _gridCurrent = _grid4;
                    break;
                case 5:
                    _gridCurrent = _grid5;
                    break;
                case 6:
                    _gridCurrent = _grid6;
                    break;
                default:
                    _gridCurrent = null;
                    break;
            }

            var l = GameGlobal.GridLocation(hexCoordinates.Col, hexCoordinates.Row);
            // Impassable always blocks; Minefield blocks only when minefields are avoided. A blocked
            // hex empties the whole route rather than returning the part walked so far.
            if (_gridCurrent != null && _gridCurrent[l] == (byte)MovementWeight.Impassable || (avoidMinefield && _gridCurrent != null && _gridCurrent[l] == (byte)MovementWeight.Minefield))
            {
                returnList.Clear();
                break;
            }

            returnList.Add(cur);

            // Is the new hex the same as the goto location
            if (cur.Equals(toPosition))
            {
                break;
            }

            prevHex = hexCoordinates;
        }

        return returnList;
    }
}
