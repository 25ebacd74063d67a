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

    /// <summary>
    /// Hides the box's content from the other side until FOWManager marks it visible to the
    /// enemy, as SupplySource does; the root stays active so this keeps running.
    /// </summary>
    private void Update()
    {
        bool isVisible = Util.IsAxisOrScenarioEditor(CreatedByAxis) || VisibleToEnemy;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf != isVisible)
            {
                child.gameObject.SetActive(isVisible);
            }
        }
    }

    /// <summary>
    /// Builds a box from the template of its map (BoxTemplate1..3; any map other than 1 or 2
    /// takes the third, as MapManager shows map 3 for those), registers it and marks its hex in
    /// the box grids, as Minefield.Create does.
    /// </summary>
    public static Box Create(int boxId, int map, int col, int row, bool createdByAxis, bool visibleToEnemy, bool addToList = true)
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_BoxCreate, boxId, null, 0);

        GameObject template = map == 1 ? GameGlobal.BoxTemplate1 : map == 2 ? GameGlobal.BoxTemplate2 : GameGlobal.BoxTemplate3;
        GameObject boxGameObject = Instantiate(template, GameGlobal.DynamicFolder);
        Box box = boxGameObject.GetComponent<Box>();

        // BoxId is set first so the update queued by VisibleToEnemy carries the right id.
        box.BoxId = boxId;
        box.Map = map;
        box.CreatedByAxis = createdByAxis;
        box.VisibleToEnemy = visibleToEnemy;
        box.Hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        boxGameObject.transform.position = Util.Position(box.Hex);

        if (addToList)
        {
            ScenarioData.Boxes.Add(box);

            // Only a listed box marks the grid: PanelInfo looks the box up in the list when the
            // grid says there is one. The grids may not exist yet when a scenario is loaded; the
            // map then builds them from the list.
            if (MapManager.GridBox != null)
            {
                MapManager.SetArray(MapManager.GridBox, col, row, true);
                MapManager.SetArray(MapManager.GridFortBox, col, row, true);
            }
        }

        return box;
    }

    /// <summary>
    /// Does not queue Data_BoxDelete; the caller that removes a box in play does that, as for
    /// minefields.
    /// </summary>
    public static void DestroyBox(Box box)
    {
        Destroy(box.gameObject);
        ScenarioData.Boxes.Remove(box);

        // Another box may still stand in the hex; a fort tile keeps the fort-or-box flag, as the
        // map sets it (every fort tile is either a fort or a small fort).
        if (MapManager.GridBox != null && ScenarioData.Boxes.InHex(box.Hex.Col, box.Hex.Row) == null)
        {
            int col = box.Hex.Col;
            int row = box.Hex.Row;
            MapManager.SetArray(MapManager.GridBox, col, row, false);
            MapManager.SetArray(MapManager.GridFortBox, col, row, MapManager.GetArray<bool>(MapManager.GridFort, col, row) || MapManager.GetArray<bool>(MapManager.GridSmallFort, col, row));
        }
    }
}
