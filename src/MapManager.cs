/*
 * Builds and serves a per-hex lookup of terrain and map features, and controls which map graphics
 * are shown for the current scenario. InitializeMap must run first: it reads the map size,
 * activates the scenario's map object, clones every tile layer into a backup folder, applies
 * date-dependent road and railroad additions, clips the layers to the scenario border, and then
 * fills flat bool arrays from tile names and scenario collections. All arrays share one row-major
 * layout keyed on MapCols, and GetArray/SetArray treat out-of-bounds hexes as default values. The
 * Is* queries read those arrays. RestoreMap copies the backed-up tiles back and then destroys the
 * clones.
 */
using System.Collections.Generic;
using System.Linq;
using HexMap;
using UnityEngine;
public static class MapManager
{
	// ===============================================================================
	// ===============================================================================
	// Arrays indicating map tile types & other features.

	public static int MapCols;
	/// <summary>
	/// Row count of the land map; with MapCols it fixes the length (MapCols * MapRows) of every
	/// Grid array.
	/// </summary>
	public static int MapRows;
	/// <summary>
	/// Each Grid array holds one flag per hex at index row * MapCols + col, so with 50 columns, col
	/// 3 row 2 is index 103. InitializeMap allocates and fills them all.
	/// </summary>
	public static bool[] GridClear;
	public static bool[] GridDelta;
	public static bool[] GridRough;
	public static bool[] GridSand;

	public static bool[] GridCanal;
	public static bool[] GridLake;
	public static bool[] GridSebkha; 
	public static bool[] GridSea;

	public static bool[] GridEscarpment;
	public static bool[] GridSlope;

	public static bool[] GridRoad;
	public static bool[] GridTrack;
	public static bool[] GridRailroad;
	/// <summary>
	/// True where the road, track or railroad layer has any tile. The bridge-crossing flags read
	/// it, so it must be filled before them for the same hex.
	/// </summary>
	public static bool[] GridRoadTrackRailroad;

	public static bool[] GridRiver;
	public static bool[] GridWadi;

	public static bool[] GridVillage;
	public static bool[] GridTown;
	public static bool[] GridFort;
	public static bool[] GridSmallFort;
	public static bool[] GridObjective;
	public static bool[] GridSupplySource;
	public static bool[] GridAirfield;
	public static bool[] GridBox;
	public static bool[] GridFortBox;
	public static bool[] GridBridgeCrossing; // Active bridge, or Track or Road or Railroad on Sea, Sebkha, Lake, River or Wadi
	public static bool[] GridBridgeCrossing_RiverOnly; // Active bridge, or Track or Road or Railroad on River
	public static bool[] GridMinefield;

	// ===============================================================================
	// ===============================================================================
	// Map

	public static void InitializeMap()
	{
		// Width and height of the land map set the array dimensions used by every indexing helper
		// below.
		MapCols = GameGlobal.LandMap.Width;
		MapRows = GameGlobal.LandMap.Height;

		// ---------------------------------------
		// Activate Map for Current Scenario

		if (ScenarioData.ScenarioMap == 1)
		{
			// Exactly one of the three scenario map objects ends up active; any ScenarioMap value
			// other than 1 or 2 selects the third.
			GameGlobal.GameManager._map1.SetActive(true);
			GameGlobal.GameManager._map2.SetActive(false);
			GameGlobal.GameManager._map3.SetActive(false);
		}
		else if (ScenarioData.ScenarioMap == 2)
		{
			GameGlobal.GameManager._map1.SetActive(false);
			GameGlobal.GameManager._map2.SetActive(true);
			GameGlobal.GameManager._map3.SetActive(false);
		}
		else
		{
			GameGlobal.GameManager._map1.SetActive(false);
			GameGlobal.GameManager._map2.SetActive(false);
			GameGlobal.GameManager._map3.SetActive(true);
		}

		// ---------------------------------------
		// Create a backup map to help restore map after modification

		if (ScenarioData.ScenarioMap == 2)
		{
			// The backups are taken before the date changes and the border clipping below, so
			// RestoreMap later returns the unmodified layers. Only map 2 has a border layer to
			// back up. RestoreMap finds these copies by the "(Clone)" suffix Unity adds to
			// instantiated names.
			Object.Instantiate(GameGlobal.BorderMap2, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		}
		Object.Instantiate(GameGlobal.LandMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.BuildingMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.SlopeMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.EscarpmentMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.OverlayMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.TrackMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.RoadMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.RailroadMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.FrameMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);
		Object.Instantiate(GameGlobal.AreaMap, GameGlobal.MapBackupFolder).gameObject.SetActive(false);

		// ---------------------------------------
		// Change Map if TobrukBypass exists

		if (ScenarioData.GameTime >= GameGlobal.TobrukBypassDate && ScenarioData.ScenarioMap == 2)
		{
			// Copies each non-null tile of the bypass layer into map 2's road layer. Null tiles
			// are skipped, so existing road tiles are never erased.
			for (int x = 0; x < MapCols; x++)
			{
				for (int y = 0; y < MapRows; y++)
				{
					ScriptableHexTile TobrukBypassRoadTile = GameGlobal.TobrukBypassRoad.GetTileAt(x, y);
					if (TobrukBypassRoadTile != null)
					{
						// Tiles are written with the false flag, and the road map's OnUpdateMap
						// event is raised once after the whole loop.
						GameGlobal.RoadMap2.SetTileAt(HexCoordinates.FromOffsetCoordinates(x, y), TobrukBypassRoadTile, false);
					}
				}
			}
			GameGlobal.RoadMap.OnUpdateMap.Invoke();
		}

		// ---------------------------------------
		// Change Map if Gazala exists

		if (ScenarioData.GameTime >= GameGlobal.GazalaDate && ScenarioData.ScenarioMap == 2)
		{
			for (int x = 0; x < MapCols; x++)
			{
				for (int y = 0; y < MapRows; y++)
				{
					// Same pattern as the bypass road: once GameTime reaches GazalaDate on map 2,
					// non-null tiles from the new-railroad layer are added onto map 2's railroad
					// layer.
					ScriptableHexTile RailroadNewTile = GameGlobal.RailroadNew.GetTileAt(x, y);
					if (RailroadNewTile != null)
					{
						GameGlobal.RailroadMap2.SetTileAt(HexCoordinates.FromOffsetCoordinates(x, y), RailroadNewTile, false);
					}
				}
			}
			GameGlobal.RailroadMap.OnUpdateMap.Invoke();
		}
		// The border clipping runs before the flags are computed, so hexes outside the scenario
		// area have null tiles and get false for every tile-based flag. Flags taken from scenario
		// collections such as objectives do not depend on tiles and are unaffected.
		UpdateScenarioBorder();

		// ---------------------------------------
		// Identify Map Type for Each Hex

		GridClear = new bool[MapCols * MapRows];
		// The arrays are reallocated on every call, so flags from an earlier scenario are
		// discarded rather than merged.
		GridDelta = new bool[MapCols * MapRows];
		GridRough = new bool[MapCols * MapRows];
		GridSand = new bool[MapCols * MapRows];

		GridCanal = new bool[MapCols * MapRows];
		GridLake = new bool[MapCols * MapRows];
		GridSebkha = new bool[MapCols * MapRows];
		GridSea = new bool[MapCols * MapRows];

		GridEscarpment = new bool[MapCols * MapRows];
		GridSlope = new bool[MapCols * MapRows];

		GridRoad = new bool[MapCols * MapRows];
		GridTrack = new bool[MapCols * MapRows];
		GridRailroad = new bool[MapCols * MapRows];
		GridRoadTrackRailroad = new bool[MapCols * MapRows];

		GridRiver = new bool[MapCols * MapRows];
		GridWadi = new bool[MapCols * MapRows];

		GridVillage = new bool[MapCols * MapRows];
		GridTown = new bool[MapCols * MapRows];
		GridFort = new bool[MapCols * MapRows];
		GridSmallFort = new bool[MapCols * MapRows];
		GridObjective = new bool[MapCols * MapRows];
		GridSupplySource = new bool[MapCols * MapRows];
		GridAirfield = new bool[MapCols * MapRows];
		GridBox = new bool[MapCols * MapRows];
		GridFortBox = new bool[MapCols * MapRows];
		GridBridgeCrossing = new bool[MapCols * MapRows];
		GridBridgeCrossing_RiverOnly = new bool[MapCols * MapRows];
		GridMinefield = new bool[MapCols * MapRows];

		// ---------------------------------------

		for (int x = 0; x < MapCols; x++)
		{
			for (int y = 0; y < MapRows; y++)
			{
				// A null land or building tile makes every name-based flag false for that hex
				// instead of throwing.
				ScriptableHexTile landTile = GameGlobal.LandMap.GetTileAt(x, y);
				ScriptableHexTile buildingTile = GameGlobal.BuildingMap.GetTileAt(x, y);

				SetArray(GridClear, x, y, landTile != null && landTile.name.Contains("Clear"));
				SetArray(GridDelta, x, y, landTile != null && landTile.name.Contains("Delta"));
				SetArray(GridRough, x, y, landTile != null && landTile.name.Contains("Rough"));
				SetArray(GridSand, x, y, landTile != null && landTile.name.Contains("Sand"));

				SetArray(GridCanal, x, y, landTile != null && landTile.name.Contains("RiverCanal"));
				SetArray(GridLake, x, y, landTile != null && landTile.name.Contains("Lake"));
				SetArray(GridSebkha, x, y, landTile != null && landTile.name.Contains("Sebkha"));
				SetArray(GridSea, x, y, landTile != null && landTile.name.Contains("Sea"));

				// Escarpment, slope and transport flags only test whether the layer has a tile
				// there; the tile's name is not checked.
				SetArray(GridEscarpment, x, y, GameGlobal.EscarpmentMap.HasTileAt(x, y));
				SetArray(GridSlope, x, y, GameGlobal.SlopeMap.HasTileAt(x, y));

				SetArray(GridRoad, x, y, GameGlobal.RoadMap.HasTileAt(x, y));
				SetArray(GridTrack, x, y, GameGlobal.TrackMap.HasTileAt(x, y));
				SetArray(GridRailroad, x, y, GameGlobal.RailroadMap.HasTileAt(x, y));
				SetArray(GridRoadTrackRailroad, x, y, GameGlobal.RoadMap.HasTileAt(x, y) || GameGlobal.TrackMap.HasTileAt(x, y) || GameGlobal.RailroadMap.HasTileAt(x, y));

				SetArray(GridRiver, x, y, landTile != null && landTile.name.Contains("River") && !landTile.name.Contains("RiverCanal"));
				SetArray(GridWadi, x, y, landTile != null && landTile.name.Contains("Wadi"));

				SetArray(GridVillage, x, y, buildingTile != null && buildingTile.name.Contains("Village"));
				SetArray(GridTown, x, y, buildingTile != null && buildingTile.name.Contains("Town"));
				// The four named forts always count as small. Once the scenario start time is at
				// or after GazalaDate, every tile whose name contains "Fort" counts as small.
				SetArray(GridSmallFort, x, y, buildingTile != null && (buildingTile.name.Equals("Fort_BirHacheim") || buildingTile.name.Equals("Fort_Capuzzo") || buildingTile.name.Equals("Fort_Maddalena") || buildingTile.name.Equals("Fort_Solaro") || (ScenarioData.GameStartTime >= GameGlobal.GazalaDate && buildingTile.name.Contains("Fort"))));
				// This must come after the small-fort line because it reads GridSmallFort for the
				// same hex. A fort tile is either small or regular, never both.
				SetArray(GridFort, x, y, buildingTile != null && buildingTile.name.Contains("Fort") && !GetArray<bool>(GridSmallFort, x, y));
				SetArray(GridObjective, x, y, ScenarioData.Objectives.InHex(x, y) != null);
				SetArray(GridSupplySource, x, y, ScenarioData.SupplySources.InHex(x, y) != null);
				SetArray(GridAirfield, x, y, ScenarioData.Airfields.InHex(x, y) != null);
				SetArray(GridBox, x, y, ScenarioData.Boxes.InHex(x, y) != null);
				// Any fort tile counts here, small or not, as does any hex holding a box.
				SetArray(GridFortBox, x, y, ScenarioData.Boxes.InHex(x, y) != null || (buildingTile != null && buildingTile.name.Contains("Fort")));
				// A hex is a crossing if it has an active bridge, or if it has road, track or
				// railroad on Sea, Sebkha, Lake, River or Wadi land. The River substring also
				// matches RiverCanal tiles.
				SetArray(GridBridgeCrossing, x, y, ((ScenarioData.Bridges.InHex(x, y) != null && ScenarioData.Bridges.InHex(x, y).IsActive) || (landTile != null && GetArray<bool>(GridRoadTrackRailroad, x, y) && (landTile.name.Contains("Sea") || landTile.name.Contains("Sebkha") || landTile.name.Contains("Lake") || landTile.name.Contains("River") || landTile.name.Contains("Wadi")))));
				// Same test as above but restricted to land tile names containing "River".
				SetArray(GridBridgeCrossing_RiverOnly, x, y, ((ScenarioData.Bridges.InHex(x, y) != null && ScenarioData.Bridges.InHex(x, y).IsActive) || (landTile != null && GetArray<bool>(GridRoadTrackRailroad, x, y) && landTile.name.Contains("River"))));
				SetArray(GridMinefield, x, y, ScenarioData.Minefields.InHex(x, y) != null);
			}
		}
		// Both display refreshes run after the arrays are filled, so InitializeMap leaves the
		// visuals matching the current settings.
		UpdateMapType();
		UpdateHexGridVisibility();
	}

	public static void UpdateMapType()
	{
		// Switches every map between its "new" presentation object and its separate tile layers
		// and label canvas. When ShowNewMap is true the tile layers are hidden, and when it is
		// false the reverse holds. All three maps are switched whichever one is active.
		GameGlobal.MapNew1.SetActive(GameGlobal.ShowNewMap);
		GameGlobal.LandMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.BuildingMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.SlopeMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.EscarpmentMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.OverlayMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.TrackMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RoadMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RailroadMap1.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.MapLabelCanvas1.gameObject.SetActive(!GameGlobal.ShowNewMap);

		GameGlobal.MapNew2.SetActive(GameGlobal.ShowNewMap);
		GameGlobal.BorderMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.LandMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.BuildingMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.SlopeMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.EscarpmentMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.OverlayMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.TrackMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RoadMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RailroadMap2.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.MapLabelCanvas2.gameObject.SetActive(!GameGlobal.ShowNewMap);

		GameGlobal.MapNew3.SetActive(GameGlobal.ShowNewMap);
		GameGlobal.LandMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.BuildingMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.SlopeMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.EscarpmentMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.OverlayMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.TrackMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RoadMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.RailroadMap3.gameObject.SetActive(!GameGlobal.ShowNewMap);
		GameGlobal.MapLabelCanvas3.gameObject.SetActive(!GameGlobal.ShowNewMap);

		// The bypass-road and new-railroad overlays use the same date and map-2 tests as
		// InitializeMap. This keeps the "new" presentation in step with the tile changes made
		// there.
		bool isTobrukBypassOn = ScenarioData.GameTime >= GameGlobal.TobrukBypassDate && ScenarioData.ScenarioMap == 2;
		GameGlobal.MapNew2_TobrukBypassRoad.SetActive(isTobrukBypassOn);
		bool isGazalaOn = ScenarioData.GameTime >= GameGlobal.GazalaDate && ScenarioData.ScenarioMap == 2;
		GameGlobal.MapNew2_RailroadNew.SetActive(isGazalaOn);
	}

	public static void UpdateHexGridVisibility()
	{
		// Grid alpha is a quarter of HexGridVisibility; for example, a setting of 2 gives alpha
		// 0.5 on a white tint.
		Color color = new Color(1F, 1F, 1F, GameGlobal.HexGridVisibility * 0.25F);
		// Child objects without a SpriteRenderer are skipped.
		foreach (Transform hexGrid in GameGlobal.MapNew_HexGrid.transform)
		{
			SpriteRenderer spriteRenderer = hexGrid.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.color = color;
			}
		}

		HexMapSpriteRenderer frameMapSpriteRenderer = GameGlobal.FrameMap.transform.GetComponent<HexMapSpriteRenderer>();
		if (frameMapSpriteRenderer != null)
		{
			frameMapSpriteRenderer.color = color;
			// The frame map is switched off and back on only if it is already active, so applying
			// the new color never reveals a hidden frame map.
			if (GameGlobal.FrameMap.gameObject.activeSelf)
			{
				GameGlobal.FrameMap.gameObject.SetActive(false);
				GameGlobal.FrameMap.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Clips the map to the scenario rectangle, places the decorative border and limits camera
	/// scrolling. BorderHex1 is the top-left corner, with the smallest column and the largest row.
	/// BorderHex2 is the bottom-right corner, with the largest column and the smallest row. When
	/// the two are equal, no clipping happens and the full map extent is used.
	/// </summary>
	public static void UpdateScenarioBorder()
	{
		if (!ScenarioData.BorderHex1.Equals(ScenarioData.BorderHex2))
		{
			for (int x = 0; x < MapCols; x++)
			{
				for (int y = 0; y < MapRows; y++)
				{
					// A hex is outside when its column is left of BorderHex1 or right of
					// BorderHex2, or its row is below BorderHex2 or above BorderHex1. Every tile
					// layer at that hex is set to null.
					if (x < ScenarioData.BorderHex1.Col || x > ScenarioData.BorderHex2.Col || y < ScenarioData.BorderHex2.Row || y > ScenarioData.BorderHex1.Row)
					{
						if (ScenarioData.ScenarioMap == 2)
						{
							GameGlobal.BorderMap2.SetTileAt(x, y, null, false);
						}
						GameGlobal.LandMap.SetTileAt(x, y, null, false);
						GameGlobal.BuildingMap.SetTileAt(x, y, null, false);
						GameGlobal.SlopeMap.SetTileAt(x, y, null, false);
						GameGlobal.EscarpmentMap.SetTileAt(x, y, null, false);
						GameGlobal.OverlayMap.SetTileAt(x, y, null, false);
						GameGlobal.TrackMap.SetTileAt(x, y, null, false);
						GameGlobal.RoadMap.SetTileAt(x, y, null, false);
						GameGlobal.RailroadMap.SetTileAt(x, y, null, false);
						GameGlobal.FrameMap.SetTileAt(x, y, null, false);
						GameGlobal.AreaMap.SetTileAt(x, y, null, false);
					}
				}
			}
			if (ScenarioData.ScenarioMap == 2)
			{
				// Each clipped layer raises OnUpdateMap once, after all its tiles have been
				// cleared.
				GameGlobal.BorderMap2.OnUpdateMap.Invoke();
			}
			GameGlobal.LandMap.OnUpdateMap.Invoke();
			GameGlobal.BuildingMap.OnUpdateMap.Invoke();
			GameGlobal.SlopeMap.OnUpdateMap.Invoke();
			GameGlobal.EscarpmentMap.OnUpdateMap.Invoke();
			GameGlobal.OverlayMap.OnUpdateMap.Invoke();
			GameGlobal.TrackMap.OnUpdateMap.Invoke();
			GameGlobal.RoadMap.OnUpdateMap.Invoke();
			GameGlobal.RailroadMap.OnUpdateMap.Invoke();
			GameGlobal.FrameMap.OnUpdateMap.Invoke();
			GameGlobal.AreaMap.OnUpdateMap.Invoke();

			foreach (Transform label in GameGlobal.MapLabelCanvas.transform)
			{
				// Labels are hidden using the same outside-rectangle test as the tiles. Each
				// label's world position is converted to a hex first. Labels are only hidden here;
				// RestoreMap shows them again.
				HexCoordinates hex = Util.Hex(label.position);
				if (hex.Col < ScenarioData.BorderHex1.Col || ScenarioData.BorderHex2.Col < hex.Col || hex.Row < ScenarioData.BorderHex2.Row || ScenarioData.BorderHex1.Row < hex.Row)
				{
					label.gameObject.SetActive(false);
				}
			}
		}

		HexCoordinates hexA = ScenarioData.BorderHex1;
		HexCoordinates hexB = ScenarioData.BorderHex2;
		if (hexA.Equals(hexB))
		{
			// With no scenario border, the corners fall back to the map's top-left hex (column 0,
			// last row) and bottom-right hex (last column, row 0).
			hexA = HexCoordinates.FromOffsetCoordinates(0, GameGlobal.LandMap.Height - 1);
			hexB = HexCoordinates.FromOffsetCoordinates(GameGlobal.LandMap.Width - 1, 0);
		}
		// The two corner hexes in the land map's local space give the box that the map sections
		// are tested against. The x range runs from topLeft to bottomRight, and the y range from
		// bottomRight up to topLeft.
		Vector3 localTopLeft = GameGlobal.LandMap.HexToLocalPosition(hexA);
		Vector3 localBottomRight = GameGlobal.LandMap.HexToLocalPosition(hexB);

		foreach (Transform map in GameGlobal.MapNew.transform)
		{
			UpdateScenarioBorder_MapNEW(map, localTopLeft.x, localBottomRight.x, localBottomRight.y, localTopLeft.y);
		}

		// Only map 2 has the bypass-road and new-railroad overlay sections, so only then are they
		// clipped.
		if (ScenarioData.ScenarioMap == 2)
		{
			foreach (Transform map in GameGlobal.MapNew2_TobrukBypassRoad.transform)
			{
				UpdateScenarioBorder_MapNEW(map, localTopLeft.x, localBottomRight.x, localBottomRight.y, localTopLeft.y);
			}
			foreach (Transform map in GameGlobal.MapNew2_RailroadNew.transform)
			{
				UpdateScenarioBorder_MapNEW(map, localTopLeft.x, localBottomRight.x, localBottomRight.y, localTopLeft.y);
			}
		}

		foreach (Transform map in GameGlobal.MapNew_HexGrid.transform)
		{
			UpdateScenarioBorder_MapNEW(map, localTopLeft.x, localBottomRight.x, localBottomRight.y, localTopLeft.y);
		}

		// deltaX scales a horizontal offset by one or two steps depending on row parity, and
		// deltaY is the vertical offset used for the top and bottom rows.
		float deltaX = 0.4330127F;
		float deltaY = 0.5F;
		// rowGap is a quarter of the width of the top row's Black rect, because of 0.5 * width /
		// 2.
		float rowGap = 0.5F * GameGlobal.MapNew.transform.Find("Border").Find("TopRow").Find("Top").Find("Black").GetComponent<RectTransform>().rect.width / 2F;

		Transform topRow = GameGlobal.MapNew.transform.Find("Border").Find("TopRow");
		Transform bottomRow = GameGlobal.MapNew.transform.Find("Border").Find("BottomRow");
		Transform leftRow = GameGlobal.MapNew.transform.Find("Border").Find("LeftRow");
		Transform rightRow = GameGlobal.MapNew.transform.Find("Border").Find("RightRow");
		// Only one coordinate of each border row is moved: y for the top and bottom rows, x for
		// the left and right rows. Each row's other coordinate keeps its existing value.
		topRow.position = new Vector2(topRow.position.x, localTopLeft.y + deltaY + rowGap);
		bottomRow.position = new Vector2(bottomRow.position.x, localBottomRight.y - deltaY - rowGap);
		// On the left, an odd top-left row shifts out by two deltaX steps and an even row by one.
		// On the right this is reversed: odd gives one step and even gives two.
		leftRow.position = new Vector2(localTopLeft.x - (Util.IsOdd(hexA.Row) ? 2 : 1) * deltaX - rowGap, leftRow.position.y);
		rightRow.position = new Vector2(localBottomRight.x + (Util.IsOdd(hexB.Row) ? 1 : 2) * deltaX + rowGap, rightRow.position.y);

		Transform topLeft = GameGlobal.MapNew.transform.Find("Border").Find("TopLeft");
		Transform topRight = GameGlobal.MapNew.transform.Find("Border").Find("TopRight");
		Transform bottomLeft = GameGlobal.MapNew.transform.Find("Border").Find("BottomLeft");
		Transform bottomRight = GameGlobal.MapNew.transform.Find("Border").Find("BottomRight");
		Transform footer = GameGlobal.MapNew.transform.Find("Border").Find("Footer");
		// Corner pieces sit where the adjacent rows meet, and the footer is centred horizontally
		// on the bottom row. This is why the four rows have to be placed first.
		topLeft.position = new Vector2(leftRow.position.x, topRow.position.y);
		topRight.position = new Vector2(rightRow.position.x, topRow.position.y);
		bottomLeft.position = new Vector2(leftRow.position.x, bottomRow.position.y);
		bottomRight.position = new Vector2(rightRow.position.x, bottomRow.position.y);
		footer.position = new Vector2((leftRow.position.x + rightRow.position.x) / 2F, bottomRow.position.y);

		// A border segment stays visible only if its Black rect lies strictly between the corner
		// pieces' Black rects along the row's direction. Segments that reach under or past a
		// corner are hidden.
		foreach (Transform border in GameGlobal.MapNew.transform.Find("Border").Find("TopRow").transform)
		{
			border.gameObject.SetActive(Util.RectMinX(topLeft.Find("Black")) < Util.RectMinX(border.Find("Black")) && Util.RectMaxX(topRight.Find("Black")) > Util.RectMaxX(border.Find("Black")));
		}
		foreach (Transform border in GameGlobal.MapNew.transform.Find("Border").Find("BottomRow").transform)
		{
			border.gameObject.SetActive(Util.RectMinX(bottomLeft.Find("Black")) < Util.RectMinX(border.Find("Black")) && Util.RectMaxX(bottomRight.Find("Black")) > Util.RectMaxX(border.Find("Black")));
		}
		foreach (Transform border in GameGlobal.MapNew.transform.Find("Border").Find("LeftRow").transform)
		{
			border.gameObject.SetActive(Util.RectMaxY(topLeft.Find("Black")) > Util.RectMaxY(border.Find("Black")) && Util.RectMinY(bottomLeft.Find("Black")) < Util.RectMinY(border.Find("Black")));
		}
		foreach (Transform border in GameGlobal.MapNew.transform.Find("Border").Find("RightRow").transform)
		{
			border.gameObject.SetActive(Util.RectMaxY(topRight.Find("Black")) > Util.RectMaxY(border.Find("Black")) && Util.RectMinY(bottomRight.Find("Black")) < Util.RectMinY(border.Find("Black")));
		}

		// With no scenario border, scrolling spans from hex (0, MapRows) to hex (MapCols, 0).
		// These are one column and one row beyond the last tile.
		HexCoordinates hex1 = HexCoordinates.FromOffsetCoordinates(0, MapRows);
		HexCoordinates hex2 = HexCoordinates.FromOffsetCoordinates(MapCols, 0);
		if (!ScenarioData.BorderHex1.Equals(ScenarioData.BorderHex2))
		{
			hex1 = ScenarioData.BorderHex1;
			hex2 = ScenarioData.BorderHex2;
		}
		// X1 and X2 come from the left and right corners. Y1 comes from the bottom corner (hex2)
		// and Y2 from the top corner (hex1).
		GameGlobal.CameraController.ScrollBorderX1 = Util.Position(hex1).x;
		GameGlobal.CameraController.ScrollBorderX2 = Util.Position(hex2).x;
		GameGlobal.CameraController.ScrollBorderY1 = Util.Position(hex2).y;
		GameGlobal.CameraController.ScrollBorderY2 = Util.Position(hex1).y;

	}

	/// <summary>
	/// Keeps a sprite section active when its bounds and the border box touch. The test checks
	/// whether the two rectangles overlap on both axes, edges included. Sections without
	/// a SpriteRenderer are left as they are.
	/// </summary>
	private static void UpdateScenarioBorder_MapNEW(Transform mapSection, float borderMinX, float borderMaxX, float borderMinY, float borderMaxY)
	{
		SpriteRenderer spriteRenderer = mapSection.GetComponent<SpriteRenderer>();
		if (spriteRenderer == null)
		{
			return;
		}
		float minx = spriteRenderer.bounds.min.x;
		float maxx = spriteRenderer.bounds.max.x;
		float miny = spriteRenderer.bounds.min.y;
		float maxy = spriteRenderer.bounds.max.y;
		GameObject gameObject = mapSection.gameObject;
		bool active;
		// Example: a sprite spanning x 0 to 10 around a border box spanning x 2 to 8, with
		// overlapping y ranges, has no corner inside the box. The box also has no corner inside
		// the sprite when the sprite is narrower in y. The last clause still catches this case
		// because the x and y intervals overlap.
		if ((borderMinX <= minx && minx <= borderMaxX && borderMinY <= miny && miny <= borderMaxY) ||
			(borderMinX <= minx && minx <= borderMaxX && borderMinY <= maxy && maxy <= borderMaxY) ||
			(borderMinX <= maxx && maxx <= borderMaxX && borderMinY <= miny && miny <= borderMaxY) ||
			(borderMinX <= maxx && maxx <= borderMaxX && borderMinY <= maxy && maxy <= borderMaxY) ||
			(minx <= borderMinX && borderMinX <= maxx && miny <= borderMinY && borderMinY <= maxy) ||
			(minx <= borderMinX && borderMinX <= maxx && miny <= borderMaxY && borderMaxY <= maxy) ||
			(minx <= borderMaxX && borderMaxX <= maxx && miny <= borderMinY && borderMinY <= maxy) ||
			(minx <= borderMaxX && borderMaxX <= maxx && miny <= borderMaxY && borderMaxY <= maxy) ||
			(minx <= borderMaxX && borderMinX <= maxx && miny <= borderMaxY && borderMinY <= maxy))
		{
			active = true;
		}
		else
		{
			active = false;
		}
		gameObject.SetActive(active);
	}

	// ===============================================================================
	// ===============================================================================
	// Generic

	public static T GetArray<T>(T[] array, int col, int row)
	{
		// An out-of-bounds hex yields default(T): false for bool arrays, 0 for ints and null for
		// references. The caller cannot tell this apart from a real default value.
		if (!GameGlobal.LandMap.IsInBounds(col, row)) { return default; }
		return array[row * MapCols + col];
	}
	public static void SetArray(bool[] array, int col, int row, bool value)
	{
		// Writes to hexes outside the land map are silently ignored.
		if (!GameGlobal.LandMap.IsInBounds(col, row)) { return; }
		array[row * MapCols + col] = value;
	}
	public static void AddArray(int[] array, int col, int row, int value)
	{
		if (!GameGlobal.LandMap.IsInBounds(col, row)) { return; }
		// Adds to the count at a hex; out-of-bounds hexes are ignored.
		array[row * MapCols + col] += value;
	}
	public static void RemoveArray(int[] array, int col, int row, int value)
	{
		if (!GameGlobal.LandMap.IsInBounds(col, row)) { return; }
		// The count is clamped at zero. For example, removing 3 from a cell holding 2 gives -1,
		// which is stored as 0.
		array[row * MapCols + col] -= value;
		if (array[row * MapCols + col] < 0) { array[row * MapCols + col] = 0; }
	}
	public static void AddArray(StackList[] list, int col, int row, Stack stack)
	{
		// Unlike the int helpers there is no bounds check, so col and row must be inside the map.
		// The list for a hex is created lazily on first add.
		int index = row * MapCols + col;
		if (list[index] == null) { list[index] = new StackList(); }  // Cannot use C# 6.0's "list[index] ?? new StackList()" because that just returns a new StackList and doesn't set it
		// Adding a stack already present in the hex's list does nothing, so each stack appears at
		// most once per hex.
		if (!list[index].Contains(stack)) { list[index].Add(stack); }
	}
	public static void RemoveArray(StackList[] list, int col, int row, Stack stack)
	{
		int index = row * MapCols + col;
		// Removing from a hex with no list yet does nothing.
		if (list[index] != null) { list[index].Remove(stack); }
	}
	public static void UpdateBridgeCrossing(int col, int row)
	{
		// Recomputes both crossing flags for one hex after its bridge or transport state changes.
		// It reads landTile.name directly, so the hex must have a land tile. It also relies on
		// GridRoadTrackRailroad already being filled.
		ScriptableHexTile landTile = GameGlobal.LandMap.GetTileAt(col, row);
		SetArray(GridBridgeCrossing, col, row, ((ScenarioData.Bridges.InHex(col, row) != null && ScenarioData.Bridges.InHex(col, row).IsActive) || (landTile.name.Contains("Sea") || landTile.name.Contains("Sebkha") || landTile.name.Contains("Lake") || landTile.name.Contains("River") || landTile.name.Contains("Wadi")) && GetArray<bool>(GridRoadTrackRailroad, col, row)));
		SetArray(GridBridgeCrossing_RiverOnly, col, row, ((ScenarioData.Bridges.InHex(col, row) != null && ScenarioData.Bridges.InHex(col, row).IsActive) || (landTile.name.Contains("River")) && GetArray<bool>(GridRoadTrackRailroad, col, row)));
	}

	public static void RestoreMap()
	{
		// Each backup is found by the name Unity gave its clone in InitializeMap. The border clone
		// is only looked up, and only copied back, on map 2.
		HexMap.HexMap MapBackupTobrukBypassRoad = ScenarioData.ScenarioMap == 2 ? GameGlobal.MapBackupFolder.Find("Border(Clone)").GetComponent<HexMap.HexMap>() : null;
		HexMap.HexMap MapBackupLand = GameGlobal.MapBackupFolder.Find("Land(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupBuilding = GameGlobal.MapBackupFolder.Find("Building(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupSlope = GameGlobal.MapBackupFolder.Find("Slope(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupEscarpment = GameGlobal.MapBackupFolder.Find("Escarpment(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupOverlay = GameGlobal.MapBackupFolder.Find("Overlay(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupTrack = GameGlobal.MapBackupFolder.Find("Track(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupRoad = GameGlobal.MapBackupFolder.Find("Road(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupRailroad = GameGlobal.MapBackupFolder.Find("Railroad(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupFrame = GameGlobal.MapBackupFolder.Find("Frame(Clone)").GetComponent<HexMap.HexMap>();
		HexMap.HexMap MapBackupArea = GameGlobal.MapBackupFolder.Find("Area(Clone)").GetComponent<HexMap.HexMap>();

		for (int x = 0; x < MapCols; x++)
		{
			for (int y = 0; y < MapRows; y++)
			{
				if (ScenarioData.ScenarioMap == 2)
				{
					// Every hex of every layer is overwritten from its backup, including hexes the
					// border clipping set to null.
					GameGlobal.BorderMap2.SetTileAt(x, y, MapBackupTobrukBypassRoad.GetTileAt(x, y), false);
				}
				GameGlobal.LandMap.SetTileAt(x, y, MapBackupLand.GetTileAt(x, y), false);
				GameGlobal.BuildingMap.SetTileAt(x, y, MapBackupBuilding.GetTileAt(x, y), false);
				GameGlobal.SlopeMap.SetTileAt(x, y, MapBackupSlope.GetTileAt(x, y), false);
				GameGlobal.EscarpmentMap.SetTileAt(x, y, MapBackupEscarpment.GetTileAt(x, y), false);
				GameGlobal.OverlayMap.SetTileAt(x, y, MapBackupOverlay.GetTileAt(x, y), false);
				GameGlobal.TrackMap.SetTileAt(x, y, MapBackupTrack.GetTileAt(x, y), false);
				GameGlobal.RoadMap.SetTileAt(x, y, MapBackupRoad.GetTileAt(x, y), false);
				GameGlobal.RailroadMap.SetTileAt(x, y, MapBackupRailroad.GetTileAt(x, y), false);
				GameGlobal.FrameMap.SetTileAt(x, y, MapBackupFrame.GetTileAt(x, y), false);
				GameGlobal.AreaMap.SetTileAt(x, y, MapBackupArea.GetTileAt(x, y), false);
			}
		}

		if (ScenarioData.ScenarioMap == 2)
		{
			GameGlobal.BorderMap2.OnUpdateMap.Invoke();
		}
		// Each layer raises OnUpdateMap once after all its tiles are restored.
		GameGlobal.LandMap.OnUpdateMap.Invoke();
		GameGlobal.BuildingMap.OnUpdateMap.Invoke();
		GameGlobal.SlopeMap.OnUpdateMap.Invoke();
		GameGlobal.EscarpmentMap.OnUpdateMap.Invoke();
		GameGlobal.OverlayMap.OnUpdateMap.Invoke();
		GameGlobal.TrackMap.OnUpdateMap.Invoke();
		GameGlobal.RoadMap.OnUpdateMap.Invoke();
		GameGlobal.RailroadMap.OnUpdateMap.Invoke();
		GameGlobal.FrameMap.OnUpdateMap.Invoke();
		GameGlobal.AreaMap.OnUpdateMap.Invoke();

		foreach (Transform label in GameGlobal.MapLabelCanvas.transform)
		{
			// All labels are reactivated, which undoes the hiding done in UpdateScenarioBorder.
			label.gameObject.SetActive(true);
		}

		// Only tiles and labels are restored here; the Grid arrays keep their values until
		// InitializeMap runs again. Because the backups are destroyed, a later restore depends on
		// InitializeMap having made new ones.
		foreach (Transform e in GameGlobal.MapBackupFolder)
		{
			UnityEngine.Object.Destroy(e.gameObject);
		}
	}

	/// <summary>
	/// Each Is* query reads one flag for the hex, and out-of-bounds hexes return false through
	/// GetArray.
	/// </summary>
	public static bool IsClear(HexCoordinates hex)
	{ return GetArray<bool>(GridClear, hex.Col, hex.Row); }

	public static bool IsDelta(HexCoordinates hex)
	{ return GetArray<bool>(GridDelta, hex.Col, hex.Row); }

	public static bool IsRough(HexCoordinates hex)
	{ return GetArray<bool>(GridRough, hex.Col, hex.Row); }

	public static bool IsSand(HexCoordinates hex)
	{ return GetArray<bool>(GridSand, hex.Col, hex.Row); }

	public static bool IsCanal(HexCoordinates hex)
	{ return GetArray<bool>(GridCanal, hex.Col, hex.Row); }

	public static bool IsLake(HexCoordinates hex)
	{ return GetArray<bool>(GridLake, hex.Col, hex.Row); }

	public static bool IsSebkha(HexCoordinates hex)
	{ return GetArray<bool>(GridSebkha, hex.Col, hex.Row); }

	public static bool IsSea(HexCoordinates hex)
	{ return GetArray<bool>(GridSea, hex.Col, hex.Row); }

	public static bool IsEscarpment(HexCoordinates hex)
	{ return GetArray<bool>(GridEscarpment, hex.Col, hex.Row); }

	public static bool IsSlope(HexCoordinates hex)
	{ return GetArray<bool>(GridSlope, hex.Col, hex.Row); }

	public static bool IsRiver(HexCoordinates hex)
	{ return GetArray<bool>(GridRiver, hex.Col, hex.Row); }

	public static bool IsWadi(HexCoordinates hex)
	{ return GetArray<bool>(GridWadi, hex.Col, hex.Row); }

	public static bool IsRoad(HexCoordinates hex)
	{ return GetArray<bool>(GridRoad, hex.Col, hex.Row); }

	public static bool IsTrack(HexCoordinates hex)
	{ return GetArray<bool>(GridTrack, hex.Col, hex.Row); }

	public static bool IsRailroad(HexCoordinates hex)
	{ return GetArray<bool>(GridRailroad, hex.Col, hex.Row); }

	public static bool IsRoadTrackRailroad(HexCoordinates hex)
	{ return GetArray<bool>(GridRoadTrackRailroad, hex.Col, hex.Row); }

	public static bool IsVillage(HexCoordinates hex)
	{ return GetArray<bool>(GridVillage, hex.Col, hex.Row); }

	public static bool IsTown(HexCoordinates hex)
	{ return GetArray<bool>(GridTown, hex.Col, hex.Row); }

	public static bool IsFort(HexCoordinates hex)
	{ return GetArray<bool>(GridFort, hex.Col, hex.Row); }

	public static bool IsSmallFort(HexCoordinates hex)
	{ return GetArray<bool>(GridSmallFort, hex.Col, hex.Row); }

	public static bool IsBox(HexCoordinates hex)
	{ return GetArray<bool>(GridBox, hex.Col, hex.Row); }

	public static bool IsFortBox(HexCoordinates hex)
	{ return GetArray<bool>(GridFortBox, hex.Col, hex.Row); }

	public static bool IsObjective(HexCoordinates hex)
	{ return GetArray<bool>(GridObjective, hex.Col, hex.Row); }

	public static bool IsSupplySource(HexCoordinates hex)
	{ return GetArray<bool>(GridSupplySource, hex.Col, hex.Row); }

	public static bool IsAirfield(HexCoordinates hex)
	{ return GetArray<bool>(GridAirfield, hex.Col, hex.Row); }

	/// <summary>
	/// With riverOnly set, only active bridges or transport on River tiles count. Without it, Sea,
	/// Sebkha, Lake and Wadi crossings count as well.
	/// </summary>
	public static bool IsBridgeCrossing(HexCoordinates hex, bool riverOnly = false)
	{ return riverOnly ? GetArray<bool>(GridBridgeCrossing_RiverOnly, hex.Col, hex.Row) : GetArray<bool>(GridBridgeCrossing, hex.Col, hex.Row); }

	public static bool IsMinefield(HexCoordinates hex)
	{ return GetArray<bool>(GridMinefield, hex.Col, hex.Row); }
}
