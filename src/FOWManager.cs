using System.Collections.Generic;
using System.Linq;
using HexMap;
using UnityEngine;

/// <summary>
/// Keeps one visibility grid per side plus a copy of the player's grid from before the last update,
/// so only changed hexes get redrawn.
/// </summary>
public static class FOWManager
{
    private static bool[] _losGridAX,    // grid of which hexes are visible to Axis player
                          _losGridAL,    // grid of which hexes are visible to Allied player
                          _oldMapGrid;

    public static void Initialize()
    {
        var size = MapManager.MapCols * MapManager.MapRows;
        
        // Initialize _losGrids[] to all invisible 
        if (_losGridAX == null || _losGridAX.Length != size)
        {
            _losGridAX = new bool[size];
            _losGridAL = new bool[size];
            _oldMapGrid = new bool[size];
        }
        else
        {
            System.Array.Clear(_losGridAX, 0, _losGridAX.Length);
            System.Array.Clear(_losGridAL, 0, _losGridAL.Length);
            System.Array.Clear(_oldMapGrid, 0, _oldMapGrid.Length);
        }

        // At the first turn of a battle, or in Scenario Editor, show starting area
        if (GameGlobal.State == GameState.ScenarioEditor || 
            GameGlobal.State == GameState.BattlePrep && 
            ScenarioData.GameTime.Equals(ScenarioData.GameStartTime))
        {
            ShowStartingArea(true);
            return;
        }
        // Otherwise, show LOS.
        ShowFogOfWar(true);
        
        // Must run after ShowFogOfWar, since it reads the grids that call fills.
        UpdateLOS();
    }

    // Calculates line-of-sight from stacks and Air Missions. This is
    // used for movement into enemy zone-of-control, ending movement, attacks and so forth.
    public static void ShowFogOfWar(bool forceReset)
    {
        // Save Player's bitmap before update
        if (!forceReset)
            System.Buffer.BlockCopy(ScenarioData.IsPlayerAxis? _losGridAX : _losGridAL, 
                0, _oldMapGrid, 0, ScenarioData.IsPlayerAxis? _losGridAX.Length : _losGridAL.Length);
        
        // First clear the grids
        System.Array.Clear(_losGridAX, 0, _losGridAX.Length);
        // Both grids have the same size, so _losGridAX.Length clears the whole Allied grid as
        // well.
        System.Array.Clear(_losGridAL, 0, _losGridAX.Length);
        
        // Go thru each stack and set hexes it can see to visible
        for (var i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            var stack = ScenarioData.Stacks[i];

            var columns = LOSDistanceLand(stack);
            // Scans the bounding square and keeps hexes within hex distance, giving a hex-shaped
            // disc of radius columns around the stack.
            for (var col = stack.HexCoord.Col - columns; col <= stack.HexCoord.Col + columns; col++)
            {
                for (var row = stack.HexCoord.Row - columns; row <= stack.HexCoord.Row + columns; row++)
                {
                    if (Util.HexOffsetDistance(col, row, stack.HexCoord.Col, stack.HexCoord.Row) <= columns)
                        MapManager.SetArray(stack.IsAxis? _losGridAX : _losGridAL, col, row, true);
                }
            }
        }

        // Go thru each Airmission and set hexes it can see to visible
        for (var i = 0; i < ScenarioData.AirMissions.Count; i++)
        {
            var mission = ScenarioData.AirMissions[i];
            var columns = LOSDistanceAir(mission.TypeOfMission);
            // Air missions are placed by their world position, converted to the hex below them.
            var hexCoordinates = Util.Hex(mission.transform.position);

            for (var col = hexCoordinates.Col - columns; col <= hexCoordinates.Col + columns; col++)
            {
                for (var  row= hexCoordinates.Row - columns; row <= hexCoordinates.Row + columns; row++)
                {
                    if (Util.HexOffsetDistance(col, row, hexCoordinates.Col, hexCoordinates.Row) <= columns)
                        MapManager.SetArray(mission.IsAxis? _losGridAX : _losGridAL, col, row, true);
                }
            }
        }

        // Then update the map
        UpdateFOWMap(forceReset);
    }

    // Determines the part of the map that a player can initially see at the start of a scenario and changes
    // its Fog of War tiles accordingly. A hex is visible when it lies inside one of the player's
    // starting areas and is passable.
    public static void ShowStartingArea(bool forceReset)
    {
        // Save old FOW before doing anything
        if (!forceReset)
            System.Buffer.BlockCopy(ScenarioData.IsPlayerAxis? _losGridAX : _losGridAL, 0, _oldMapGrid, 0, 
                ScenarioData.IsPlayerAxis? _losGridAX.Length : _losGridAL.Length);
        
        // First, clear the grids
        System.Array.Clear(_losGridAX, 0, _losGridAX.Length);
        System.Array.Clear(_losGridAL, 0, _losGridAX.Length);

        // Calculate FOW based on StartingAreas
        var grid = ScenarioData.IsPlayerAxis? _losGridAX : _losGridAL;
        // Only the player's own starting areas count; the opponent's grid stays clear.
        var list = ScenarioData.StartingAreas.Where(x => x.IsAxis == ScenarioData.IsPlayerAxis).ToList();
        if (list.Count > 0)
        {
            for (var col = 0; col < MapManager.MapCols; col++)
            {
                for (var row = 0; row < MapManager.MapRows; row++)
                {
                    var setHexVisible = false;
                    for (var i = 0; i < list.Count; i++)
                    {
                        if (Util.IsInPoly(col, row, list[i].Poly))
                        {
                            setHexVisible = true;
                            break;
                        }
                    }
                    // A hex inside an area still stays hidden unless both IsPassable checks, with
                    // true and with false, pass.
                    MapManager.SetArray(grid, col, row, setHexVisible 
                                                        && Util.IsPassable(true, col, row)
                                                        && Util.IsPassable(false, col, row));
                }
            }
        }
        else
        {
            // No starting area for the player: every hex stays hidden
            for (var col = 0; col < MapManager.MapCols; col++)
            {
                for (var row = 0; row < MapManager.MapRows; row++)
                {
                    MapManager.SetArray(grid, col, row, false);
                }
            }    
        }

        // Update Sprites after LOS bitmap is determined
        UpdateFOWMap(forceReset);
    }

    // Update visibility of all known Axis/Allies units,
    // based on _losGrid[]
    public static void UpdateLOS()
    {
        for (var i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            var stack = ScenarioData.Stacks[i];
            // A unit is seen by the enemy when its hex is in the opposing side's grid.
            stack.VisibleToEnemy = MapManager.GetArray<bool>(stack.IsAxis? _losGridAL : _losGridAX, stack.HexCoord.Col, stack.HexCoord.Row);
        }

        // Air Missions are visible to the enemy when their current hex is in the enemy's LOS
        for (var i = 0; i < ScenarioData.AirMissions.Count; i++)
        {
            var mission = ScenarioData.AirMissions[i];
            var hexPos = Util.Hex(mission.transform.position);
            mission.VisibleToEnemy = MapManager.GetArray<bool>(mission.IsAxis? _losGridAL : _losGridAX, hexPos.Col, hexPos.Row);
        }

        // show visible detected boxes
        for (var i = 0; i < ScenarioData.Boxes.Count; i++)
        {
            var curBox = ScenarioData.Boxes[i];
            // Boxes and supply sources only ever become visible here; nothing in this method hides
            // them again.
            if (curBox.CreatedByAxis && MapManager.GetArray<bool>(_losGridAL, curBox.Hex.Col, curBox.Hex.Row))
                curBox.VisibleToEnemy = true;
            else if (!curBox.CreatedByAxis && MapManager.GetArray<bool>(_losGridAX, curBox.Hex.Col, curBox.Hex.Row))
                curBox.VisibleToEnemy = true;
        }

        // show visible detected supply sources
        for (var i = 0; i < ScenarioData.SupplySources.Count; i++)
        {
            var ss = ScenarioData.SupplySources[i];
            if (ss.IsAxis && MapManager.GetArray<bool>(_losGridAL, ss.Hex.Col, ss.Hex.Row))
                ss.VisibleToEnemy = true;
            else if (!ss.IsAxis && MapManager.GetArray<bool>(_losGridAX, ss.Hex.Col, ss.Hex.Row))
                ss.VisibleToEnemy = true;
        }
    }

    // Updates the map based on the player's LOS grid
    private static void UpdateFOWMap(bool forceReset)
    {
        var grid = ScenarioData.IsPlayerAxis ? _losGridAX : _losGridAL;
        for (var col = 0; col < MapManager.MapCols; col++)
        {
            for (var row = 0; row < MapManager.MapRows; row++)
            {
                // A forced reset redraws every tile, since _oldMapGrid may not match what the map
                // shows.
                if (forceReset || MapManager.GetArray<bool>(grid, col, row) != MapManager.GetArray<bool>(_oldMapGrid, col, row))
                    GameGlobal.FogOfWarMap.SetTileAt(HexCoordinates.FromOffsetCoordinates(col, row),
                        MapManager.GetArray<bool>(grid, col, row) ? GameGlobal.HexFOWVisible : GameGlobal.HexFOWInvisible, true);
            }
        }
    }
    
    // Determines whether the hex we clicked on is visible based on our FoW bitmap
    public static bool IsVisible(HexCoordinates hexCoordinates)
    {
        // Reads the drawn tile rather than the grid, so the result follows the last UpdateFOWMap.
        if (GameGlobal.FogOfWarMap.GetTileAt(hexCoordinates) == GameGlobal.HexFOWVisible)
            return true;
        return false;
    }

    // For any kind of land units (excluding SSes)
    public static int LOSDistanceLand(Stack stack)
    {
        var cols = 0;
        if (stack.HasRecon())
            cols = 4;
        else
            cols = 2;

        // Storms halve the range, rounded down: recon 4 becomes 2 and a normal range of 2 becomes
        // 1.
        if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm || ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)
            cols = Mathf.FloorToInt(cols / 2f);

        return cols;
    }

    // For Air Missions
    public static int LOSDistanceAir(AirMissionType typeOfMission)
    {
        var cols = 0;
        if (typeOfMission == AirMissionType.Recon)
            cols = 4;
        else
            cols = 2;

        // Same storm halving as for land units: Recon missions go from 4 to 2, others from 2 to 1.
        if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm || ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)
            cols = Mathf.FloorToInt(cols / 2f);

        return cols;
    }
}
