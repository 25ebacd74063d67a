using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of boxes (fortified positions) with lookups by id and by hex.
/// </summary>
public class BoxList : List<Box>
{
    /// <summary>
    /// Returns the first box with this id, or null if none has it.
    /// </summary>
    public Box FindById(int id)
    {
        foreach (Box box in this)
        {
            if (box.BoxId == id)
            {
                return box;
            }
        }

        return null;
    }

    public Box InHex(HexMap.HexCoordinates hex)
    {
        return InHex(hex.Col, hex.Row);
    }

    /// <summary>
    /// Returns the first box whose hex matches, or null.
    /// </summary>
    public Box InHex(int col, int row)
    {
        foreach (Box box in this)
        {
            if (box.Hex.Equals(col, row))
            {
                return box;
            }
        }

        return null;
    }
}

/// <summary>
/// A box: a fortified position built on a hex. It counts as a fort for the side holding it and is
/// hidden from the enemy until spotted.
/// </summary>
public class Box : MonoBehaviour
{
    public int BoxId;
    public int Map;
    public HexMap.HexCoordinates Hex;
    public bool CreatedByAxis;
    private bool visibleToEnemy;
    public bool VisibleToEnemy
    {
        get { return visibleToEnemy; }
        set
        {
            // Queues a network update only on a real change, as SupplySource does.
            if (visibleToEnemy != value)
            {
                // Copy to clients
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Box, BoxId);
            }
            visibleToEnemy = value;
        }
    }

    public static Box Create(int boxId, int map, int col, int row, bool createdByAxis, bool visibleToEnemy, bool addToList = true)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void DestroyBox(Box box)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }
}
