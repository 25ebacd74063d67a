/*
 * Builds the strategic AI's model of the map as numbered areas joined by typed links, then keeps
 * the per-area data current during play. Initialize runs a fixed sequence. It builds the area set
 * and links for the current scenario map, a column/row grid that maps each hex to an area id, the
 * notable hexes of each area, siege data, entry supply sources and minefield link types, and then
 * runs a first full update. UpdateAIData later re-rolls random tie-break values, rebuilds three
 * weighted Dijkstra graphs over the links, and recomputes stack, group and per-area strength
 * totals. All state is static and shared, so the lookup and GetClosest helpers depend on
 * Initialize having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dijkstra;
using HexMap;
using UnityEngine;

public static class AIData {
	/// <summary>
	/// Holds the non-null areas of the current map in ascending id order. InitializeAreas rebuilds
	/// it from _areas after disabled slots are nulled, and the per-area loops and the graph builds
	/// in this class iterate it.
	/// </summary>
	public static List<AIArea> AreaList = new List<AIArea> ();
	/// <summary>
	/// Holds hex positions keyed by area name, each with a tier of 1 or 2. Only scenario map 2
	/// fills it; every other map leaves it empty after the Clear.
	/// </summary>
	public static List<AIBesiegePosition> BesiegePositions = new List<AIBesiegePosition> ();
	/// <summary>
	/// Holds siege entrances, filled only for scenario map 2 and cleared on every initialization.
	/// </summary>
	public static List<AISiegeEntrance> SiegeEntrances = new List<AISiegeEntrance> ();

	/// <summary>
	/// Holds the entry supply source and its area for each side, set by InitializeEntrySupply. The
	/// area can be null when the source hex lies outside every area.
	/// </summary>
	public static SupplySource EntrySupplySourceAX = null;
	public static SupplySource EntrySupplySourceAL = null;
	public static AIArea EntrySupplyAreaAX = null;
	public static AIArea EntrySupplyAreaAL = null;

	/// <summary>
	/// The three graphs share the same area nodes and differ only in link weights. Clear weights
	/// every link 1, Standard weights minefield and narrow links 4, and AvoidNarrows weights only
	/// narrow links 4. Each is rebuilt from scratch on every end-of-day update.
	/// </summary>
	public static Graph DijkstraClear = new Graph ();
	public static Graph DijkstraStandard = new Graph ();
	public static Graph DijkstraAvoidNarrows = new Graph ();

	/// <summary>
	/// The AI timeline log exists only when AI logging is on and the game is not multiplayer.
	/// LogTurn numbers the entries written, and UpdateAILog does nothing while elapsed game time is
	/// below LogNextUpdate.
	/// </summary>
	public static AILogSave Log = null;
	public static DateTime LogStart;
	public static int LogTurn = 0;
	public static float LogNextUpdate = 0.0f;

	/// <summary>
	/// The order of these calls matters. Hex-to-area lookup needs AreaGrid, and both the area hexes
	/// and the entry supply use that lookup. Siege entrances find areas by name in AreaList, and
	/// minefield links measure between central hexes that InitializeAreaHexes may move inside the
	/// border. The closing UpdateAIData call seeds the random values and builds the graphs before
	/// any path query.
	/// </summary>
	public static void Initialize () {
		InitializeAILog ();

		InitializeAreas ();
		// Games that are not at game start load the script and apply its attributes here, after
		// the areas exist but before the grid and area hexes are built.
		if (!ScenarioData.IsGameStart ()) {
			//scripted units at game start can't be loaded unless the script is available
			AIStratManager.LoadScript ();
			//for loaded games, hidden units can't be hidden later
			AIStratManager.ApplyScriptAttributes ();
		}

		InitializeAreaGrid ();
		InitializeAreaHexes ();
		InitializeBesiegePositions ();
		InitializeSiegeEntrances ();
		InitializeEntrySupply ();
		InitializeMinefieldLinks ();

		UpdateAIData (true, true);
	}

	/// <summary>
	/// Creates the scenario map's areas in _areas, indexed by id, and links them. When a border is
	/// set, it drops every area without a tile on the area map, then removes links to any area no
	/// longer in _areas. Each array is sized one past its highest id because AddArea stores an area
	/// at index Id. Slot 0 and any skipped ids stay null.
	/// </summary>
	private static void InitializeAreas () {
		// The map number selects one of three hard-coded area sets, and ids are fixed per map with
		// gaps. Map 1 has no 6 or 32, map 2 has no 38, and the last set has no 1 or 3.
		if (ScenarioData.ScenarioMap == 1) {
			_areas = new AIArea[34];
			AIArea area01 = AddArea (1, "Agheila", HexCoordinates.FromOffsetCoordinates (7, 19), 0);
			AIArea area02 = AddArea (2, "Giofer", HexCoordinates.FromOffsetCoordinates (10, 4), 0);
			AIArea area03 = AddArea (3, "Brega", HexCoordinates.FromOffsetCoordinates (23, 26), 0);
			AIArea area04 = AddArea (4, "Suera", HexCoordinates.FromOffsetCoordinates (34, 21), 0);
			AIArea area05 = AddArea (5, "Calanshio", HexCoordinates.FromOffsetCoordinates (34, 8), 0);
			AIArea area07 = AddArea (7, "Agedabia", HexCoordinates.FromOffsetCoordinates (44, 44), 0);
			AIArea area08 = AddArea (8, "Farigh", HexCoordinates.FromOffsetCoordinates (54, 32), 0);
			AIArea area09 = AddArea (9, "Haseiat", HexCoordinates.FromOffsetCoordinates (56, 26), 0);
			AIArea area10 = AddArea (10, "Fomm", HexCoordinates.FromOffsetCoordinates (43, 67), 0);
			AIArea area11 = AddArea (11, "Antelat", HexCoordinates.FromOffsetCoordinates (57, 64), 0);
			AIArea area12 = AddArea (12, "Matar", HexCoordinates.FromOffsetCoordinates (74, 52), 0);
			AIArea area13 = AddArea (13, "Ghemines", HexCoordinates.FromOffsetCoordinates (36, 88), 0);
			AIArea area14 = AddArea (14, "Sceleidima", HexCoordinates.FromOffsetCoordinates (55, 84), 0);
			AIArea area15 = AddArea (15, "Msus", HexCoordinates.FromOffsetCoordinates (71, 85), 0);
			AIArea area16 = AddArea (16, "Benghazi", HexCoordinates.FromOffsetCoordinates (37, 110), 0);
			AIArea area17 = AddArea (17, "Abiar", HexCoordinates.FromOffsetCoordinates (55, 115), 0);
			AIArea area18 = AddArea (18, "Kabirah", HexCoordinates.FromOffsetCoordinates (10, 10), 0);
			AIArea area19 = AddArea (19, "Hamam", HexCoordinates.FromOffsetCoordinates (95, 116), 0);
			AIArea area20 = AddArea (20, "Barce", HexCoordinates.FromOffsetCoordinates (66, 130), 0);
			AIArea area21 = AddArea (21, "Maraua", HexCoordinates.FromOffsetCoordinates (84, 131), 0);
			AIArea area22 = AddArea (22, "Cirene", HexCoordinates.FromOffsetCoordinates (100, 145), 0);
			AIArea area23 = AddArea (23, "Abd", HexCoordinates.FromOffsetCoordinates (108, 82), 0);
			AIArea area24 = AddArea (24, "Tengeder", HexCoordinates.FromOffsetCoordinates (118, 91), 0);
			AIArea area25 = AddArea (25, "Mechili", HexCoordinates.FromOffsetCoordinates (115, 116), 0);
			AIArea area26 = AddArea (26, "Derna", HexCoordinates.FromOffsetCoordinates (127, 145), 0);
			AIArea area27 = AddArea (27, "Martuba", HexCoordinates.FromOffsetCoordinates (133, 138), 0);
			AIArea area28 = AddArea (28, "North", HexCoordinates.FromOffsetCoordinates (133, 118), 0);
			AIArea area29 = AddArea (29, "South", HexCoordinates.FromOffsetCoordinates (132, 100), 0);
			AIArea area30 = AddArea (30, "Gania", HexCoordinates.FromOffsetCoordinates (91, 69), 0);
			AIArea area31 = AddArea (31, "BACK1", HexCoordinates.FromOffsetCoordinates (90, 45), 0);
			AIArea area33 = AddArea (33, "BACK2", HexCoordinates.FromOffsetCoordinates (120, 80), 0);

			// Each AddLink call adds links going out of the calling area only, so every adjacency
			// is written from both ends. The typed overload sets the link type; the untyped
			// overload uses whatever AddLink itself assigns.
			area01.AddLink (AILinkType.RoadTrack, area03, area18);
			area02.AddLink (AILinkType.Narrow, area05, area18);
			area03.AddLink (AILinkType.RoadTrack, area01, area07);
			area03.AddLink (area04);
			area04.AddLink (AILinkType.Narrow, area05);
			area04.AddLink (area03, area07, area08, area18);
			area05.AddLink (AILinkType.Narrow, area02, area04, area09);
			//area06 - not in game
			area07.AddLink (AILinkType.RoadTrack, area03, area08, area10, area11);
			area07.AddLink (area04);
			area08.AddLink (AILinkType.RoadTrack, area07);
			area08.AddLink (AILinkType.Narrow, area09);
			area08.AddLink (area04);
			area09.AddLink (AILinkType.Narrow, area05, area08);
			area10.AddLink (AILinkType.RoadTrack, area07, area11, area13);
			area11.AddLink (AILinkType.RoadTrack, area07, area10, area15);
			area11.AddLink (AILinkType.Narrow, area12);
			area12.AddLink (AILinkType.Narrow, area11, area30, area31);
			area13.AddLink (AILinkType.RoadTrack, area10, area14, area16);
			area14.AddLink (AILinkType.RoadTrack, area13, area15, area16);
			area15.AddLink (AILinkType.RoadTrack, area11, area14, area19);
			area15.AddLink (AILinkType.Narrow, area30);
			area16.AddLink (AILinkType.RoadTrack, area13, area14, area17, area20);
			area17.AddLink (AILinkType.RoadTrack, area16, area19, area20);
			area18.AddLink (AILinkType.RoadTrack, area01);
			area18.AddLink (AILinkType.Narrow, area02);
			area18.AddLink (area04);
			area19.AddLink (AILinkType.RoadTrack, area15, area17, area22, area25);
			area19.AddLink (area21);
			area20.AddLink (AILinkType.RoadTrack, area16, area17, area21);
			area21.AddLink (AILinkType.RoadTrack, area20, area22);
			area21.AddLink (area19);
			area22.AddLink (AILinkType.RoadTrack, area19, area21, area26);
			area22.AddLink (area25);
			area23.AddLink (AILinkType.Narrow, area24, area30, area33);
			area24.AddLink (AILinkType.Narrow, area23, area25, area29, area33);
			area25.AddLink (AILinkType.RoadTrack, area19, area26, area28, area29);
			area25.AddLink (AILinkType.Narrow, area24);
			area25.AddLink (area22);
			area26.AddLink (AILinkType.RoadTrack, area22, area25, area27);
			area27.AddLink (AILinkType.RoadTrack, area26, area28);
			area28.AddLink (AILinkType.RoadTrack, area25, area27);
			area28.AddLink (area29);
			area29.AddLink (AILinkType.RoadTrack, area25);
			area29.AddLink (AILinkType.Narrow, area24, area33);
			area29.AddLink (area28);
			area30.AddLink (AILinkType.Narrow, area12, area15, area23, area31, area33);
			area31.AddLink (AILinkType.Narrow, area12, area30);
			area33.AddLink (AILinkType.Narrow, area23, area24, area29, area30);
		} else if (ScenarioData.ScenarioMap == 2) {
			// Maps 2 and 3 use the same array size because both top out at id 40.
			_areas = new AIArea[41];

			AIArea area01 = AddArea (1, "Tmimi", HexCoordinates.FromOffsetCoordinates (8, 68), 0);
			AIArea area02 = AddArea (2, "Temrad", HexCoordinates.FromOffsetCoordinates (11, 57), 0);
			AIArea area03 = AddArea (3, "Segnali", HexCoordinates.FromOffsetCoordinates (11, 44), 0);
			AIArea area04 = AddArea (4, "West", HexCoordinates.FromOffsetCoordinates (11, 35), 0);
			AIArea area05 = AddArea (5, "Gazala", HexCoordinates.FromOffsetCoordinates (17, 61), 0);
			AIArea area06 = AddArea (6, "Gazala2", HexCoordinates.FromOffsetCoordinates (16, 57), 0);
			AIArea area07 = AddArea (7, "Sidra", HexCoordinates.FromOffsetCoordinates (19, 47), 0);
			AIArea area08 = AddArea (8, "Hacheim", HexCoordinates.FromOffsetCoordinates (23, 35), 0);
			AIArea area09 = AddArea (9, "South", HexCoordinates.FromOffsetCoordinates (26, 25), 0);
			AIArea area10 = AddArea (10, "Mrassas", HexCoordinates.FromOffsetCoordinates (30, 60), 0);
			AIArea area11 = AddArea (11, "Acroma", HexCoordinates.FromOffsetCoordinates (30, 54), 0);
			AIArea area12 = AddArea (12, "Tobruk2", HexCoordinates.FromOffsetCoordinates (34, 60), 2);
			AIArea area13 = AddArea (13, "Adem", HexCoordinates.FromOffsetCoordinates (38, 47), 0);
			AIArea area14 = AddArea (14, "Gubi", HexCoordinates.FromOffsetCoordinates (41, 34), 0);
			AIArea area15 = AddArea (15, "Cuasc", HexCoordinates.FromOffsetCoordinates (44, 21), 0);
			AIArea area16 = AddArea (16, "Amud", HexCoordinates.FromOffsetCoordinates (48, 53), 0);
			AIArea area17 = AddArea (17, "Rezegh", HexCoordinates.FromOffsetCoordinates (47, 47), 0);
			AIArea area18 = AddArea (18, "Gambut", HexCoordinates.FromOffsetCoordinates (57, 48), 0);
			AIArea area19 = AddArea (19, "Center", HexCoordinates.FromOffsetCoordinates (58, 39), 0);
			AIArea area20 = AddArea (20, "Saleh", HexCoordinates.FromOffsetCoordinates (55, 27), 0);
			AIArea area21 = AddArea (21, "Azeiz", HexCoordinates.FromOffsetCoordinates (72, 41), 0);
			AIArea area22 = AddArea (22, "Omar", HexCoordinates.FromOffsetCoordinates (70, 25), 0);
			AIArea area23 = AddArea (23, "Maddalena", HexCoordinates.FromOffsetCoordinates (76, 02), 0);
			AIArea area24 = AddArea (24, "Bardia", HexCoordinates.FromOffsetCoordinates (79, 44), 1);
			AIArea area25 = AddArea (25, "Capuzzo", HexCoordinates.FromOffsetCoordinates (78, 36), 0);
			AIArea area26 = AddArea (26, "Buq", HexCoordinates.FromOffsetCoordinates (98, 33), 0);
			AIArea area27 = AddArea (27, "Sofafi", HexCoordinates.FromOffsetCoordinates (98, 20), 0);
			AIArea area28 = AddArea (28, "Barrani", HexCoordinates.FromOffsetCoordinates (109, 38), 0);
			AIArea area29 = AddArea (29, "East", HexCoordinates.FromOffsetCoordinates (106, 17), 0);
			AIArea area30 = AddArea (30, "Sollum", HexCoordinates.FromOffsetCoordinates (82, 35), 0);
			AIArea area31 = AddArea (31, "Halfaya", HexCoordinates.FromOffsetCoordinates (82, 32), 0);
			AIArea area32 = AddArea (32, "Cuasc2", HexCoordinates.FromOffsetCoordinates (59, 11), 0);
			AIArea area33 = AddArea (33, "Knightsbridge", HexCoordinates.FromOffsetCoordinates (27, 47), 0);
			AIArea area34 = AddArea (34, "Shubah", HexCoordinates.FromOffsetCoordinates (33, 33), 0);
			AIArea area35 = AddArea (35, "West2", HexCoordinates.FromOffsetCoordinates (12, 25), 0);
			AIArea area36 = AddArea (36, "Tobruk3", HexCoordinates.FromOffsetCoordinates (40, 54), 2);
			AIArea area37 = AddArea (37, "Tobruk", HexCoordinates.FromOffsetCoordinates (36, 57), 2);
			AIArea area39 = AddArea (39, "Balbia", HexCoordinates.FromOffsetCoordinates (68, 49), 0);
			AIArea area40 = AddArea (40, "Omar2", HexCoordinates.FromOffsetCoordinates (75, 18), 0);

			area01.AddLink (AILinkType.RoadTrack, area05);
			area01.AddLink (area02);
			area02.AddLink (AILinkType.RoadTrack, area06);
			area02.AddLink (area01, area03);
			area03.AddLink (AILinkType.RoadTrack, area07);
			area03.AddLink (area02, area04);
			area04.AddLink (area03, area08, area09, area35);
			area05.AddLink (AILinkType.RoadTrack, area01, area06, area10);
			area06.AddLink (AILinkType.RoadTrack, area02, area05, area07, area11);
			area07.AddLink (AILinkType.RoadTrack, area03, area06, area08, area33);
			area08.AddLink (AILinkType.RoadTrack, area07, area09, area33);
			area08.AddLink (area04, area34);
			area09.AddLink (AILinkType.RoadTrack, area08);
			area09.AddLink (area04, area15, area34, area35);
			area10.AddLink (AILinkType.RoadTrack, area05, area11, area12);
			area11.AddLink (AILinkType.RoadTrack, area06, area10, area13, area33);
			area11.AddLink (area37);
			area12.AddLink (AILinkType.RoadTrack, area10, area37);
			area13.AddLink (AILinkType.RoadTrack, area11, area14, area16, area17, area33, area36);
			area13.AddLink (area34);
			area14.AddLink (AILinkType.RoadTrack, area13, area15, area20);
			area14.AddLink (area17, area19, area34);
			area15.AddLink (AILinkType.RoadTrack, area14);
			area15.AddLink (area09, area20, area32);
			area16.AddLink (AILinkType.RoadTrack, area13, area18, area36);
			area16.AddLink (area17);
			area17.AddLink (AILinkType.RoadTrack, area13, area18);
			area17.AddLink (area14, area16, area19);
			area18.AddLink (AILinkType.RoadTrack, area16, area17, area21, area39);
			area18.AddLink (area19);
			area19.AddLink (area14, area17, area18, area20, area21);
			area20.AddLink (AILinkType.RoadTrack, area14, area21, area22);
			area20.AddLink (area15, area19, area32, area40);
			area21.AddLink (AILinkType.RoadTrack, area18, area20, area24, area25);
			area21.AddLink (area19, area39);
			area22.AddLink (AILinkType.RoadTrack, area20, area25, area40);
			area22.AddLink (area31);
			area23.AddLink (area27, area32, area40);
			area24.AddLink (AILinkType.RoadTrack, area21, area25, area39);
			area25.AddLink (AILinkType.RoadTrack, area21, area22, area24, area30, area31);
			area26.AddLink (AILinkType.RoadTrack, area27, area28);
			area26.AddLink (AILinkType.Narrow, area31);
			area27.AddLink (AILinkType.RoadTrack, area26, area29, area31, area40);
			area27.AddLink (area23);
			area28.AddLink (AILinkType.RoadTrack, area26, area29);
			area29.AddLink (AILinkType.RoadTrack, area27, area28);
			area30.AddLink (AILinkType.RoadTrack, area25, area31);
			area31.AddLink (AILinkType.RoadTrack, area25, area27, area30);
			area31.AddLink (AILinkType.Narrow, area26);
			area31.AddLink (area22, area40);
			area32.AddLink (area15, area20, area23, area40);
			area33.AddLink (AILinkType.RoadTrack, area07, area08, area11, area13);
			area33.AddLink (area34);
			area34.AddLink (area08, area09, area13, area14, area33);
			area35.AddLink (area04, area09);
			area36.AddLink (AILinkType.RoadTrack, area13, area16, area37);
			area37.AddLink (AILinkType.RoadTrack, area12, area36);
			area37.AddLink (area11);
			area39.AddLink (AILinkType.RoadTrack, area18, area24);
			area39.AddLink (area21);
			area40.AddLink (AILinkType.RoadTrack, area22, area27);
			area40.AddLink (area20, area23, area31, area32);
		} else {
			_areas = new AIArea[41];

			AIArea area02 = AddArea (2, "BACK", HexCoordinates.FromOffsetCoordinates (106, 22), 0);
			AIArea area04 = AddArea (4, "Baggush", HexCoordinates.FromOffsetCoordinates (5, 67), 0);
			AIArea area05 = AddArea (5, "Baggush2", HexCoordinates.FromOffsetCoordinates (3, 48), 0);
			AIArea area06 = AddArea (6, "Fuka", HexCoordinates.FromOffsetCoordinates (20, 62), 0);
			AIArea area07 = AddArea (7, "Fuka2", HexCoordinates.FromOffsetCoordinates (18, 49), 0);
			AIArea area08 = AddArea (8, "Fuka3", HexCoordinates.FromOffsetCoordinates (18, 35), 0);
			AIArea area09 = AddArea (9, "Baggush3", HexCoordinates.FromOffsetCoordinates (5, 32), 0);
			AIArea area10 = AddArea (10, "Daba", HexCoordinates.FromOffsetCoordinates (33, 62), 0);
			AIArea area11 = AddArea (11, "Daba2", HexCoordinates.FromOffsetCoordinates (32, 49), 0);
			AIArea area12 = AddArea (12, "Daba3", HexCoordinates.FromOffsetCoordinates (32, 35), 0);
			AIArea area13 = AddArea (13, "Rahman", HexCoordinates.FromOffsetCoordinates (43, 60), 0);
			AIArea area14 = AddArea (14, "Bab", HexCoordinates.FromOffsetCoordinates (42, 43), 0);
			AIArea area15 = AddArea (15, "Bab2", HexCoordinates.FromOffsetCoordinates (42, 35), 0);
			AIArea area16 = AddArea (16, "Alamein", HexCoordinates.FromOffsetCoordinates (52, 53), 0);
			AIArea area17 = AddArea (17, "Ruweisat", HexCoordinates.FromOffsetCoordinates (49, 47), 0);
			AIArea area18 = AddArea (18, "Halfa2", HexCoordinates.FromOffsetCoordinates (54, 35), 0);
			AIArea area19 = AddArea (19, "Halfa", HexCoordinates.FromOffsetCoordinates (58, 44), 0);
			AIArea area20 = AddArea (20, "Hamman", HexCoordinates.FromOffsetCoordinates (69, 56), 0);
			AIArea area21 = AddArea (21, "Hamman2", HexCoordinates.FromOffsetCoordinates (71, 44), 0);
			AIArea area22 = AddArea (22, "Barrel", HexCoordinates.FromOffsetCoordinates (76, 30), 0);
			AIArea area23 = AddArea (23, "Dawwar", HexCoordinates.FromOffsetCoordinates (93, 71), 0);
			AIArea area24 = AddArea (24, "Natrun", HexCoordinates.FromOffsetCoordinates (104, 38), 0);
			AIArea area25 = AddArea (25, "Amiriya", HexCoordinates.FromOffsetCoordinates (92, 50), 0);
			AIArea area26 = AddArea (26, "Alamein2", HexCoordinates.FromOffsetCoordinates (59, 53), 0);
			AIArea area27 = AddArea (27, "Miteiriya", HexCoordinates.FromOffsetCoordinates (47, 51), 0);
			AIArea area28 = AddArea (28, "Hamman3", HexCoordinates.FromOffsetCoordinates (65, 32), 0);
			AIArea area29 = AddArea (29, "Hamzi", HexCoordinates.FromOffsetCoordinates (131, 21), 0);
			AIArea area30 = AddArea (30, "Hamzi2", HexCoordinates.FromOffsetCoordinates (137, 11), 0);
			AIArea area31 = AddArea (31, "Tanta", HexCoordinates.FromOffsetCoordinates (125, 57), 0);
			AIArea area32 = AddArea (32, "Damanhur", HexCoordinates.FromOffsetCoordinates (107, 67), 0);
			AIArea area33 = AddArea (33, "Alexandria", HexCoordinates.FromOffsetCoordinates (86, 74), 0);
			AIArea area34 = AddArea (34, "Banha", HexCoordinates.FromOffsetCoordinates (134, 44), 0);
			AIArea area35 = AddArea (35, "Cairo", HexCoordinates.FromOffsetCoordinates (138, 26), 0);
			AIArea area36 = AddArea (36, "Helwan", HexCoordinates.FromOffsetCoordinates (140, 14), 0);
			AIArea area37 = AddArea (37, "Suez", HexCoordinates.FromOffsetCoordinates (184, 23), 0);
			AIArea area38 = AddArea (38, "DELTA1", HexCoordinates.FromOffsetCoordinates (110, 77), 0);
			AIArea area39 = AddArea (39, "DELTA2", HexCoordinates.FromOffsetCoordinates (143, 49), 0);
			AIArea area40 = AddArea (40, "DELTA3", HexCoordinates.FromOffsetCoordinates (150, 28), 0);

			area02.AddLink (AILinkType.Narrow, area22, area24, area25, area29, area30);
			area04.AddLink (AILinkType.RoadTrack, area06);
			area04.AddLink (area05);
			area05.AddLink (area04, area07, area09);
			area06.AddLink (AILinkType.RoadTrack, area04, area10);
			area06.AddLink (area07);
			area07.AddLink (area05, area06, area08, area11);
			area08.AddLink (AILinkType.RoadTrack, area09, area12);
			area08.AddLink (area07);
			area09.AddLink (AILinkType.RoadTrack, area08);
			area09.AddLink (area05);
			area10.AddLink (AILinkType.RoadTrack, area06, area13);
			area10.AddLink (area11);
			area11.AddLink (area07, area10, area12, area14, area27);
			area12.AddLink (AILinkType.RoadTrack, area08, area15);
			area12.AddLink (area11, area14);
			area13.AddLink (AILinkType.RoadTrack, area10, area16);
			area13.AddLink (area27);
			area14.AddLink (AILinkType.RoadTrack, area15, area27);
			area14.AddLink (area11, area12, area17, area18);
			area15.AddLink (AILinkType.RoadTrack, area12, area14, area18);
			area16.AddLink (AILinkType.RoadTrack, area13, area17, area26, area27);
			area17.AddLink (AILinkType.RoadTrack, area16, area18);
			area17.AddLink (area14, area19, area27);
			area18.AddLink (AILinkType.RoadTrack, area15, area17, area28);
			area18.AddLink (area14, area19);
			area19.AddLink (area17, area18, area20, area21, area26, area28);
			area20.AddLink (AILinkType.RoadTrack, area25, area26);
			area20.AddLink (AILinkType.Narrow, area33);
			area20.AddLink (area19, area21, area23);
			area21.AddLink (area19, area20, area22, area25, area28);
			area22.AddLink (AILinkType.Narrow, area02, area25);
			area22.AddLink (area21, area28);
			area23.AddLink (AILinkType.RoadTrack, area32, area33);
			area23.AddLink (AILinkType.Narrow, area38);
			area23.AddLink (area20, area25);
			area24.AddLink (AILinkType.RoadTrack, area25, area29);
			area24.AddLink (AILinkType.Narrow, area02);
			area24.AddLink (area32);
			area25.AddLink (AILinkType.RoadTrack, area20, area24);
			area25.AddLink (AILinkType.Narrow, area02, area22);
			area25.AddLink (area21, area23, area32);
			area26.AddLink (AILinkType.RoadTrack, area16, area20);
			area26.AddLink (area19);
			area27.AddLink (AILinkType.RoadTrack, area14, area16);
			area27.AddLink (area11, area13, area17);
			area28.AddLink (AILinkType.RoadTrack, area18);
			area28.AddLink (area19, area21, area22);
			area29.AddLink (AILinkType.RoadTrack, area24, area30);
			area29.AddLink (AILinkType.River, area35);
			area29.AddLink (AILinkType.Narrow, area02);
			area30.AddLink (AILinkType.RoadTrack, area29);
			area30.AddLink (AILinkType.River, area36);
			area30.AddLink (AILinkType.Narrow, area02);
			area31.AddLink (AILinkType.RoadTrack, area32, area34);
			area31.AddLink (AILinkType.Narrow, area38, area39);
			area32.AddLink (AILinkType.RoadTrack, area23, area31);
			area32.AddLink (AILinkType.Narrow, area38);
			area32.AddLink (area24, area25);
			area33.AddLink (AILinkType.RoadTrack, area23);
			area33.AddLink (AILinkType.Narrow, area20, area38);
			area34.AddLink (AILinkType.RoadTrack, area31, area35);
			area34.AddLink (AILinkType.Narrow, area39);
			area35.AddLink (AILinkType.RoadTrack, area34, area36);
			area35.AddLink (AILinkType.River, area29);
			area35.AddLink (AILinkType.Narrow, area40);
			area36.AddLink (AILinkType.RoadTrack, area35);
			area36.AddLink (AILinkType.River, area30);
			area36.AddLink (AILinkType.Narrow, area40);
			area37.AddLink (AILinkType.Narrow, area40);
			area38.AddLink (AILinkType.Narrow, area23, area31, area32, area33);
			area39.AddLink (AILinkType.Narrow, area31, area34);
			area40.AddLink (AILinkType.Narrow, area35, area36, area37);
		}

		//remove disabled areas
		if (!ScenarioData.BorderHex1.Equals (ScenarioData.BorderHex2)) {
			//remove area and link from areas
			for (int i = _areas.Length - 1; i >= 0; i--) {
				AIArea area = _areas[i];
				if (area != null) {
					// An area survives only if the area map contains a tile named "Area" plus its
					// id padded to two digits, for example Area07 for id 7.
					String areaTile = "Area" + area.Id.ToString ("00");
					if (!GameGlobal.AreaMap.HasTile (areaTile)) {
						_areas[i] = null;
					}
				}
			}
		}

		//remove links to null / deleted areas
		foreach (AIArea area in _areas) {
			if (area != null) {
				for (int i = area.Links.Count - 1; i >= 0; i--) {
					AILink link = area.Links[i];
					// This drops a link whose target was nulled above or is otherwise absent from
					// _areas. Iterating backwards keeps the remaining indexes valid while
					// removing.
					if (!_areas.Contains (link.AdjacentArea)) {
						area.Links.Remove (link);
					}
				}
			}
		}

		//create the area list
		AreaList.Clear ();
		// Null slots (id 0, unused ids and removed areas) are left out, so AreaList keeps
		// ascending id order.
		foreach (AIArea area in _areas) {
			if (area != null) {
				AreaList.Add (area);
			}
		}
	}

	/// <summary>
	/// Starts a fresh log for the session. LogTurn starts at 1 and LogNextUpdate at 0, so the first
	/// end-of-day update writes an entry at once.
	/// </summary>
	private static void InitializeAILog () {
		if (!GameGlobal.AILogging || ScenarioData.IsMultiplayer()) {
			return;
		}
		Log = new AILogSave {
			ScenarioName = ScenarioData.ScenarioName,
			ScenarioMap = ScenarioData.ScenarioMap,
			Timeline = new List<AILogTimeline>()
		};
		LogStart = DateTime.Now;
		LogTurn = 1;
		LogNextUpdate = 0.0f;
	}

	/// <summary>
	/// Called only from the end-of-day branch of UpdateAIData. It writes one entry tagged with the
	/// turn and a victory code, then advances the turn counter and moves the next allowed write
	/// 3600 units of elapsed game time ahead. Calls that arrive before that time are ignored, so
	/// several end-of-day updates within that span produce a single entry.
	/// </summary>
	private static void UpdateAILog (bool? axisVictory) {
		if (!GameGlobal.AILogging || ScenarioData.IsMultiplayer()) {
			return;
		}
		//update every hour
		if (GameGlobal.GameTimeElapsed < LogNextUpdate) {
			return;
		}

		//update the logging file
		String victory = "";
		if (axisVictory != null) {
			victory = (bool)axisVictory ? "AX" : "AL";
		}
		Log.UpdateLog (LogTurn, victory);

		LogTurn++;
		LogNextUpdate = GameGlobal.GameTimeElapsed + 3600.0f;
	}

	public static void SaveLog () {
		if (!GameGlobal.AILogging || ScenarioData.IsMultiplayer()) {
			return;
		}
		// Sessions with fewer than 10 timeline entries are not written to disk.
		if (Log.Timeline.Count < 10) {
			return;
		}

		//save the logging file
		try {
			var json = JsonUtility.ToJson (Log, true);
			// The file name combines the scenario name and the session start time formatted as
			// yyMMdd_HHmmss, so each session writes its own file. Any exception from serializing
			// or writing is shown in an OK-only dialog instead of propagating.
			System.IO.File.WriteAllText (GameGlobal.AILogFolder + "/" + "AILog_" + ScenarioData.ScenarioName + "_" + LogStart.ToString ("yyMMdd_HHmmss") + ".json", json);
		} catch (Exception ex) {
			GameGlobal.MessageDialog.Show (DialogMessageType.OKOnly, "Error: " + ex.Message, null);
		}
	}

	/// <summary>
	/// Copies tiles from the backed-up area map, found by object name under the backup folder, into
	/// the live area map. It copies only at positions that currently hold a tile, so positions that
	/// are empty in the live map stay empty.
	/// </summary>
	public static void RestoreAreaTiles () {
		HexMap.HexMap originalAreaGrid = GameGlobal.MapBackupFolder.Find ("Area(Clone)").GetComponent<HexMap.HexMap> ();

		//restore area tiles from map backup
		for (int col = 0; col < GameGlobal.AreaMap.Width; col++) {
			for (int row = 0; row < GameGlobal.AreaMap.Height; row++) {
				if (GameGlobal.AreaMap.GetTileAt (col, row) != null) {
					GameGlobal.AreaMap.SetTileAt (HexCoordinates.FromOffsetCoordinates (col, row), originalAreaGrid.GetTileAt (col, row));
				}
			}
		}
	}

	/// <summary>
	/// With endDay set, it re-rolls the random tie-break values before rebuilding the three graphs,
	/// because the graph build sorts nodes and links by those values. With stackGroupAreaData set,
	/// it assigns stack areas before recomputing area totals, because the totals read those areas.
	/// axisVictory is only forwarded to the log.
	/// </summary>
	public static void UpdateAIData (bool endDay = false, bool stackGroupAreaData = true, bool? axisVictory = null) {
		//update every day
		if (endDay) {
			UpdateAreaRandom (0, 3);
			UpdateDijkstraGraph (DijkstraClear, DijkstraGraphType.Clear);
			UpdateDijkstraGraph (DijkstraStandard, DijkstraGraphType.Standard);
			UpdateDijkstraGraph (DijkstraAvoidNarrows, DijkstraGraphType.AvoidNarrows);

			UpdateAILog (axisVictory);
		}

		//update stack/groups every hour
		if (stackGroupAreaData) {
			UpdateStackGroupData ();
			UpdateAreaTotals ();
		}
	}

	/// <summary>
	/// Stores the area id for each map column and row. Hexes where the area map has no tile hold 0,
	/// which GetArea resolves to null because no area uses id 0.
	/// </summary>
	public static int[,] AreaGrid;

	public static void InitializeAreaGrid () {
		AreaGrid = new int[MapManager.MapCols, MapManager.MapRows];

		for (int col = 0; col < MapManager.MapCols; col++) {
			for (int row = 0; row < MapManager.MapRows; row++) {
				ScriptableHexTile tile = GameGlobal.AreaMap.GetTileAt (col, row);
				if (tile == null) {
					continue;
				}
				// Tile names are expected to be "Area" followed by digits; for example Area12
				// gives id 12. A name that is not numeric once "Area" is removed makes int.Parse
				// throw.
				int _areaId = int.Parse (tile.name.Replace ("Area", ""));
				AreaGrid[col, row] = _areaId;
			}
		}
	}

	/// <summary>
	/// Clears and refills every area's hex lists in a fixed order: objectives, supply sources,
	/// airfields, built-up hexes, escarpments, slopes, then land. Each AddAreaHex call passes a
	/// type, the owning object where there is one, the hex, its world position and a value. Terrain
	/// values come from GetAreaHexValue; the others are fixed numbers. Each pass adds
	/// independently, so one hex can be passed in several passes.
	/// </summary>
	public static void InitializeAreaHexes () {
		//clear hex lists
		foreach (AIArea area in AreaList) {
			area.HexesAll.Clear ();
			area.HexesNone.Clear ();
			area.HexesObjective.Clear ();
			area.HexesAirfield.Clear ();
			area.HexesFort.Clear ();
			area.HexesTown.Clear ();
			area.HexesVillage.Clear ();
			area.HexesBox.Clear ();
			area.HexesTerrain.Clear ();
			area.Objectives.Clear ();
			area.SupplySources.Clear ();
			area.Airfields.Clear ();
			area.Boxes.Clear ();
		}

		//optimization option disable hexes that cannot be reached due to the borders
		bool considerBorder = !ScenarioData.BorderHex1.Equals (ScenarioData.BorderHex2);

		//objectives
		foreach (Objective objective in ScenarioData.Objectives) {
			AIArea area = GetAreaForHex (objective.Hex);
			if (area != null) {
				if (!considerBorder || Util.IsInRect (objective.Hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
					area.AddAreaHex (AIAreaHexType.Objective, objective, objective.Hex, objective.transform.position, 30);
				}
			}
		}

		//supply sources
		foreach (SupplySource supplySource in ScenarioData.SupplySources) {
			AIArea area = GetAreaForHex (supplySource.Hex);
			if (area != null) {
				if (!considerBorder || Util.IsInRect (supplySource.Hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
					area.AddAreaHex (AIAreaHexType.SupplySource, supplySource, supplySource.Hex, supplySource.transform.position, 20);
				}
			}
		}

		//airfields
		foreach (Airfield airfield in ScenarioData.Airfields) {
			AIArea area = GetAreaForHex (airfield.Hex);
			if (area != null) {
				if (!considerBorder || Util.IsInRect (airfield.Hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
					area.AddAreaHex (AIAreaHexType.Airfield, airfield, airfield.Hex, airfield.transform.position, 20);
				}
			}
		}

		//forts, towns, villages, boxes
		for (int col = 0; col < MapManager.MapCols; col++) {
			for (int row = 0; row < MapManager.MapRows; row++) {
				HexCoordinates hex = HexCoordinates.FromOffsetCoordinates (col, row);
				AIArea area = GetAreaForHex (hex);
				if (area != null) {
					if (!considerBorder || Util.IsInRect (hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
						// River hexes and impassable hexes are skipped. The else-if chain gives a
						// hex at most one built-up type, checking fort, small fort, box, town and
						// then village.
						if (!MapManager.IsRiver (hex) && Util.IsPassable (true, hex)) {
							if (MapManager.IsFort (hex)) {
								area.AddAreaHex (AIAreaHexType.Fort, null, hex, Util.Position (hex), 24);
							} else if (MapManager.IsSmallFort (hex)) {
								area.AddAreaHex (AIAreaHexType.Fort, null, hex, Util.Position (hex), 23);
							} else if (MapManager.IsBox (hex)) {
								area.AddAreaHex (AIAreaHexType.Box, null, hex, Util.Position (hex), 22);
							} else if (MapManager.IsTown (hex)) {
								area.AddAreaHex (AIAreaHexType.Town, null, hex, Util.Position (hex), 21);
							} else if (MapManager.IsVillage (hex)) {
								area.AddAreaHex (AIAreaHexType.Village, null, hex, Util.Position (hex), 20);
							}
						}
					}
				}
			}
		}

		//escarpment
		//INDEX: 1=UL, 2=U, 3=UR, 4=BR, 5=B, 6=BL
		for (int col = 0; col < MapManager.MapCols; col++) {
			for (int row = 0; row < MapManager.MapRows; row++) {
				HexCoordinates hex = HexCoordinates.FromOffsetCoordinates (col, row);
				AIArea area = GetAreaForHex (hex);
				ScriptableHexTile tile = GameGlobal.EscarpmentMap.GetTileAt (col, row);
				if (area != null && tile != null) {
					if (!considerBorder || Util.IsInRect (hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
						List<int> defenceDirections;
						// Escarpment, slope and land tiles all get defence directions derived from
						// the tile name by GetAreaHexDirections.
						GetAreaHexDirections (tile, out defenceDirections);
						area.AddAreaHex (AIAreaHexType.Terrain, null, hex, Util.Position (hex), GetAreaHexValue (area, hex), defenceDirections);
					}
				}
			}
		}

		//slopes
		for (int col = 0; col < MapManager.MapCols; col++) {
			for (int row = 0; row < MapManager.MapRows; row++) {
				HexCoordinates hex = HexCoordinates.FromOffsetCoordinates (col, row);
				AIArea area = GetAreaForHex (hex);
				ScriptableHexTile tile = GameGlobal.SlopeMap.GetTileAt (col, row);
				if (area != null && tile != null) {
					if (!considerBorder || Util.IsInRect (hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
						List<int> defenceDirections;
						GetAreaHexDirections (tile, out defenceDirections);

						if (ScenarioData.ScenarioMap == 3) {
							//box hexes
							bool impBoxItaly2 = ((45 <= col && col <= 48 && 50 <= row && row <= 53) ||				//Alamein
								(41 <= col && col <= 43 && row == 43) ||												//Bab
								(48 <= col && col <= 52 && row == 47) ||												//Miteiriya (& Alamein)
								(54 <= col && col <= 60 && 41 <= row && row <= 45));									//Halfaya
							// On scenario map 3 only, slope hexes inside the listed column/row
							// rectangles that hold no minefield become Box hexes with value 25,
							// and continue skips their default terrain entry. For example, col 46,
							// row 51 falls in the first rectangle.
							if (impBoxItaly2 && !MapManager.IsMinefield (hex)) {
								area.AddAreaHex (AIAreaHexType.Box, null, hex, Util.Position (hex), 25);
								continue;
							}
						}

						//default
						area.AddAreaHex (AIAreaHexType.Terrain, null, hex, Util.Position (hex), GetAreaHexValue (area, hex), defenceDirections);
					}
				}
			}
		}

		//land
		for (int col = 0; col < MapManager.MapCols; col++) {
			for (int row = 0; row < MapManager.MapRows; row++) {
				HexCoordinates hex = HexCoordinates.FromOffsetCoordinates (col, row);
				AIArea area = GetAreaForHex (hex);
				ScriptableHexTile tile = GameGlobal.LandMap.GetTileAt (col, row);
				if (area != null && tile != null) {
					if (!considerBorder || Util.IsInRect (hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
						List<int> defenceDirections;
						GetAreaHexDirections (tile, out defenceDirections);
						area.AddAreaHex (AIAreaHexType.None, null, hex, Util.Position (hex), GetAreaHexValue (area, hex), defenceDirections);
					}
				}
			}
		}

		//optimization option disable hexes that cannot be reached due to the borders
		if (considerBorder) {
			//move the central hex for disabled areas to one of their added area hexes
			foreach (AIArea area in AreaList) {
				if (!Util.IsInRect (area.CentralHex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
					foreach (AIAreaHex areaHex in area.HexesSupplySource.Union (area.HexesObjective).Union (area.HexesAll)) {
						if (Util.IsInRect (areaHex.Hex, ScenarioData.BorderHex1, ScenarioData.BorderHex2)) {
							area.CentralHex = areaHex.Hex;
							area.CentralPosition = Util.Position (areaHex.Hex);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only scenario map 2 gets entries; every other map leaves the list empty after the Clear.
	/// </summary>
	private static void InitializeBesiegePositions () {
		BesiegePositions.Clear ();
		if (ScenarioData.ScenarioMap == 2) {
			// Mrassas=10(30,60), Acroma=11(30,54)
			BesiegePositions.Add (new AIBesiegePosition ("Mrassas", 1, HexCoordinates.FromOffsetCoordinates (30, 61)));
			BesiegePositions.Add (new AIBesiegePosition ("Mrassas", 1, HexCoordinates.FromOffsetCoordinates (30, 60)));
			BesiegePositions.Add (new AIBesiegePosition ("Mrassas", 2, HexCoordinates.FromOffsetCoordinates (29, 60)));
			BesiegePositions.Add (new AIBesiegePosition ("Mrassas", 2, HexCoordinates.FromOffsetCoordinates (29, 61)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 1, HexCoordinates.FromOffsetCoordinates (30, 54)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 1, HexCoordinates.FromOffsetCoordinates (30, 56)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 1, HexCoordinates.FromOffsetCoordinates (30, 52)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 1, HexCoordinates.FromOffsetCoordinates (31, 50)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 2, HexCoordinates.FromOffsetCoordinates (28, 55)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 2, HexCoordinates.FromOffsetCoordinates (28, 53)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 2, HexCoordinates.FromOffsetCoordinates (28, 57)));
			BesiegePositions.Add (new AIBesiegePosition ("Acroma", 2, HexCoordinates.FromOffsetCoordinates (29, 51)));
			//Adem=13(38,47)
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 1, HexCoordinates.FromOffsetCoordinates (37, 49)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 1, HexCoordinates.FromOffsetCoordinates (39, 49)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 1, HexCoordinates.FromOffsetCoordinates (35, 49)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 1, HexCoordinates.FromOffsetCoordinates (41, 48)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 2, HexCoordinates.FromOffsetCoordinates (38, 47)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 2, HexCoordinates.FromOffsetCoordinates (36, 47)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 2, HexCoordinates.FromOffsetCoordinates (40, 47)));
			BesiegePositions.Add (new AIBesiegePosition ("Adem", 2, HexCoordinates.FromOffsetCoordinates (34, 47)));
			//Amud=16(48, 53)
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 1, HexCoordinates.FromOffsetCoordinates (47, 53)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 1, HexCoordinates.FromOffsetCoordinates (46, 52)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 1, HexCoordinates.FromOffsetCoordinates (45, 50)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 1, HexCoordinates.FromOffsetCoordinates (43, 49)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 2, HexCoordinates.FromOffsetCoordinates (46, 51)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 2, HexCoordinates.FromOffsetCoordinates (48, 52)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 2, HexCoordinates.FromOffsetCoordinates (46, 50)));
			BesiegePositions.Add (new AIBesiegePosition ("Amud", 2, HexCoordinates.FromOffsetCoordinates (44, 49)));
		}
	}

	private static void InitializeSiegeEntrances () {
		SiegeEntrances.Clear ();
		if (ScenarioData.ScenarioMap == 2) {
			// Each entrance links an outside area, the areas it leads into, and its three hexes.
			// GetAreaByName returns null for a name missing from AreaList, so entries can hold
			// null areas when those areas were removed.
			SiegeEntrances.Add (new AISiegeEntrance ("Ras el Madauar", GetAreaByName ("Acroma"), new List<AIArea>() { GetAreaByName ("Tobruk") },
				new List<HexCoordinates>() { HexCoordinates.FromOffsetCoordinates (33, 57),
					HexCoordinates.FromOffsetCoordinates (33, 56),
					HexCoordinates.FromOffsetCoordinates (33, 55) }));
			SiegeEntrances.Add (new AISiegeEntrance ("El Adem road", GetAreaByName ("Adem"), new List<AIArea>() { GetAreaByName ("Tobruk"), GetAreaByName ("Tobruk3") },
				new List<HexCoordinates>() { HexCoordinates.FromOffsetCoordinates (38, 52),
					HexCoordinates.FromOffsetCoordinates (39, 52),
					HexCoordinates.FromOffsetCoordinates (40, 52) }));
		}
	}

	/// <summary>
	/// Maps a tile to defence directions using the first name fragment it contains, checked in the
	/// order written. Zero-padded numbers keep a fragment such as Escarpment01 from matching
	/// Escarpment10. A name that matches no fragment leaves the list empty.
	/// </summary>
	private static void GetAreaHexDirections (ScriptableHexTile tile, out List<int> defenceDirections) {
		defenceDirections = new List<int>();
		if (tile.name.Contains ("Escarpment01")) {
			AddAreaHexDirections (defenceDirections, 4, 5);
			return;
		}
		if (tile.name.Contains ("Escarpment02")) {
			AddAreaHexDirections (defenceDirections, 4);
			return;
		}
		if (tile.name.Contains ("Escarpment03")) {
			AddAreaHexDirections (defenceDirections, 3, 4, 5);
			return;
		}
		if (tile.name.Contains ("Escarpment04")) {
			AddAreaHexDirections (defenceDirections, 4);
			return;
		}
		if (tile.name.Contains ("Escarpment05")) {
			AddAreaHexDirections (defenceDirections, 5);
			return;
		}
		if (tile.name.Contains ("Escarpment06")) {
			AddAreaHexDirections (defenceDirections, 5, 6);
			return;
		}
		if (tile.name.Contains ("Escarpment07")) {
			AddAreaHexDirections (defenceDirections, 4, 5, 6);
			return;
		}
		if (tile.name.Contains ("Escarpment08")) {
			AddAreaHexDirections (defenceDirections, 6);
			return;
		}
		if (tile.name.Contains ("Escarpment09")) {
			AddAreaHexDirections (defenceDirections, 3, 4);
			return;
		}
		if (tile.name.Contains ("Escarpment10")) {
			AddAreaHexDirections (defenceDirections, 2, 3, 4);
			return;
		}
		if (tile.name.Contains ("Escarpment11")) {
			AddAreaHexDirections (defenceDirections, 3);
			return;
		}
		if (tile.name.Contains ("Escarpment12")) {
			AddAreaHexDirections (defenceDirections, 2, 3);
			return;
		}
		if (tile.name.Contains ("Escarpment13")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 3);
			return;
		}
		if (tile.name.Contains ("Slope01")) {
			AddAreaHexDirections (defenceDirections, 3, 4);
			return;
		}
		if (tile.name.Contains ("Slope02")) {
			AddAreaHexDirections (defenceDirections, 3, 4, 5);
			return;
		}
		if (tile.name.Contains ("Slope03")) {
			AddAreaHexDirections (defenceDirections, 4, 5);
			return;
		}
		if (tile.name.Contains ("Slope04")) {
			AddAreaHexDirections (defenceDirections, 4);
			return;
		}
		if (tile.name.Contains ("Slope05")) {
			AddAreaHexDirections (defenceDirections, 3);
			return;
		}
		if (tile.name.Contains ("Slope06")) {
			AddAreaHexDirections (defenceDirections, 2, 3, 4);
			return;
		}
		if (tile.name.Contains ("Slope07")) {
			AddAreaHexDirections (defenceDirections, 2, 3);
			return;
		}
		if (tile.name.Contains ("Slope08")) {
			AddAreaHexDirections (defenceDirections, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope09")) {
			AddAreaHexDirections (defenceDirections, 1, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope10")) {
			AddAreaHexDirections (defenceDirections, 1, 6);
			return;
		}
		if (tile.name.Contains ("Slope11")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 6);
			return;
		}
		if (tile.name.Contains ("Slope12")) {
			AddAreaHexDirections (defenceDirections, 2);
			return;
		}
		if (tile.name.Contains ("Slope13")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 3);
			return;
		}
		if (tile.name.Contains ("Slope14")) {
			AddAreaHexDirections (defenceDirections, 1, 2);
			return;
		}
		if (tile.name.Contains ("Slope15")) {
			AddAreaHexDirections (defenceDirections, 1);
			return;
		}
		if (tile.name.Contains ("Slope16")) {
			AddAreaHexDirections (defenceDirections, 4, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope17")) {
			AddAreaHexDirections (defenceDirections, 6);
			return;
		}
		if (tile.name.Contains ("Slope18")) {
			AddAreaHexDirections (defenceDirections, 5);
			return;
		}
		if (tile.name.Contains ("Slope19")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 4, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope20")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 4, 5);
			return;
		}
		if (tile.name.Contains ("Slope21")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 3, 6);
			return;
		}
		if (tile.name.Contains ("Slope22")) {
			AddAreaHexDirections (defenceDirections, 3, 4, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope23")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 3, 4, 6);
			return;
		}
		if (tile.name.Contains ("Slope24")) {
			AddAreaHexDirections (defenceDirections, 1, 3, 4, 5, 6);
			return;
		}
		if (tile.name.Contains ("Slope25")) {
			AddAreaHexDirections (defenceDirections, 1, 3, 4, 6);
			return;
		}
		if (tile.name.Contains ("Slope26")) {
			AddAreaHexDirections (defenceDirections, 1, 3, 4, 5);
			return;
		}
		if (tile.name.Contains ("Slope27")) {
			AddAreaHexDirections (defenceDirections, 1, 2, 3, 4, 5, 6);
			return;
		}
	}

	/// <summary>
	/// For each direction from 1 to 6 found among the arguments, adds the result of
	/// Util.OppositeDirection. The results go in ascending order of the source direction, at most
	/// once each, so (5, 4) and (4, 5) give the same list. Leaving directionA at 0 selects all six
	/// directions. Unused parameters stay 0 and match nothing.
	/// </summary>
	private static void AddAreaHexDirections (List<int> defenceDirections,
	int directionA = 0, int directionB = 0, int directionC = 0, int directionD = 0, int directionE = 0, int directionF = 0) {
		if (directionA == 0) {
			directionA = 1;
			directionB = 2;
			directionC = 3;
			directionD = 4;
			directionE = 5;
			directionF = 6;
		}

		if (directionA == 1 || directionB == 1 || directionC == 1 || directionD == 1 || directionE == 1 || directionF == 1) {
			defenceDirections.Add (Util.OppositeDirection (1));
		}
		if (directionA == 2 || directionB == 2 || directionC == 2 || directionD == 2 || directionE == 2 || directionF == 2) {
			defenceDirections.Add (Util.OppositeDirection (2));
		}
		if (directionA == 3 || directionB == 3 || directionC == 3 || directionD == 3 || directionE == 3 || directionF == 3) {
			defenceDirections.Add (Util.OppositeDirection (3));
		}
		if (directionA == 4 || directionB == 4 || directionC == 4 || directionD == 4 || directionE == 4 || directionF == 4) {
			defenceDirections.Add (Util.OppositeDirection (4));
		}
		if (directionA == 5 || directionB == 5 || directionC == 5 || directionD == 5 || directionE == 5 || directionF == 5) {
			defenceDirections.Add (Util.OppositeDirection (5));
		}
		if (directionA == 6 || directionB == 6 || directionC == 6 || directionD == 6 || directionE == 6 || directionF == 6) {
			defenceDirections.Add (Util.OppositeDirection (6));
		}
	}

	/// <summary>
	/// Scores a hex from its distance to the area's current central hex plus road bonuses. The
	/// score is 6 minus the distance when the distance is under 6, plus 2 for a road, plus 1 for a
	/// track or railroad. For example, distance 2 on a road gives 4 + 2 = 6, and distance 8 on a
	/// track gives 0 + 1 = 1. The maximum is 9.
	/// </summary>
	private static int GetAreaHexValue (AIArea area, HexCoordinates hex) {
		int hexValue = 0;
		// The float distance is truncated to an int before the comparison, so 5.9 counts as 5 and
		// scores 1.
		int hexArea = (int)Util.HexOffsetDistance (hex, area.CentralHex);
		if (hexArea < 6) {
			hexValue = 6 - hexArea;
		}
		if (GameGlobal.RoadMap.HasTileAt (hex)) {
			hexValue = hexValue + 2;
		}
		if (GameGlobal.TrackMap.HasTileAt (hex) || GameGlobal.RailroadMap.HasTileAt (hex)) {
			hexValue = hexValue + 1;
		}
		return hexValue;
	}

	/// <summary>
	/// Clears both sides, then keeps the last entry source found for each side, in ScenarioData
	/// order. A side with no entry source stays null.
	/// </summary>
	private static void InitializeEntrySupply () {
		EntrySupplySourceAX = null;
		EntrySupplySourceAL = null;
		EntrySupplyAreaAX = null;
		EntrySupplyAreaAL = null;
		foreach (SupplySource ss in ScenarioData.SupplySources) {
			AIArea ssArea = GetAreaForHex (ss.Hex);
			if (ss.IsEntry) {
				if (ss.IsAxis) {
					EntrySupplySourceAX = ss;
					EntrySupplyAreaAX = ssArea;
				} else {
					EntrySupplySourceAL = ss;
					EntrySupplyAreaAL = ssArea;
				}
			}
		}
	}

	public static SupplySource GetEntrySupplySource (bool isAxis) {
		return isAxis ? EntrySupplySourceAX : EntrySupplySourceAL;
	}

	public static AIArea GetEntrySupplyArea (bool isAxis) {
		return isAxis ? EntrySupplyAreaAX : EntrySupplyAreaAL;
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound, hence to + 1; with (0, 3) each area
	/// and each link gets a value from 0 to 3. UpdateDijkstraGraph orders nodes and links by these
	/// values.
	/// </summary>
	private static void UpdateAreaRandom (int from, int to) {
		foreach (AIArea area in AreaList) {
			area.Random = UnityEngine.Random.Range (from, to + 1);
			foreach (AILink link in area.Links) {
				link.Random = UnityEngine.Random.Range (from, to + 1);
			}
		}
	}

	/// <summary>
	/// Classifies every link once during initialization; UpdateMinefieldLinks repeats the same
	/// check locally afterwards.
	/// </summary>
	public static void InitializeMinefieldLinks () {
		foreach (AIArea area in AreaList) {
			InitializeMinefieldLinks_ForArea (area);
		}
	}

	/// <summary>
	/// A link counts as mined when no move path exists between the two central hexes, or when the
	/// path has more than 1.5 entries per hex of straight distance. Failing both tests, it checks
	/// whether the line between the central hexes crosses a minefield. For example, distance 10
	/// with a 16-entry path gives 16 &gt; 15, so the link is mined. Returns true if any link type
	/// changed.
	/// </summary>
	private static bool InitializeMinefieldLinks_ForArea (AIArea area) {
		bool changed = false;
		foreach (AILink link in area.Links) {
			bool hasMinefield = false;
			List<Vector3> pathList = MovementManager.GetMovePath (true, area.CentralHex, link.AdjacentArea.CentralHex, false, true);
			//straight line method
			float distance = Util.HexOffsetDistance (area.CentralHex, link.AdjacentArea.CentralHex);
			if (pathList.Count == 0 || pathList.Count > distance * 1.5f) {
				hasMinefield = true;
			}
			//detect minefield along the path
			if (!hasMinefield) {
				hasMinefield = Util.PathIntersectsMinefield (area.CentralHex, link.AdjacentArea.CentralHex);
			}

			// Narrow links are never turned into minefield links. Both directions are switched
			// together through GetOpposingLink, and when cleared both receive the forward link's
			// LinkTypeOriginal.
			if (hasMinefield && link.LinkType != AILinkType.Minefield && link.LinkType != AILinkType.Narrow) {
				link.LinkType = AILinkType.Minefield;
				GetOpposingLink (link).LinkType = AILinkType.Minefield;
				changed = true;
			} else if (!hasMinefield && link.LinkType == AILinkType.Minefield) {
				link.LinkType = link.LinkTypeOriginal;
				GetOpposingLink (link).LinkType = link.LinkTypeOriginal;
				changed = true;
			}
		}
		return changed;
	}

	/// <summary>
	/// Scans the adjacent area's links for one pointing back at this link's parent area. Returns
	/// null when the adjacency exists in one direction only.
	/// </summary>
	private static AILink GetOpposingLink (AILink originalLink) {
		foreach (AILink link in originalLink.AdjacentArea.Links) {
			if (link.AdjacentArea == originalLink.ParentArea) {
				return link;
			}
		}
		return null;
	}

	/// <summary>
	/// Rechecks the area containing the hex and every linked neighbour. When any type changes,
	/// cached Dijkstra paths are invalidated; the graph weights themselves change only at the next
	/// end-of-day rebuild. The hex must lie inside an area, because the lookup result is used
	/// without a null check.
	/// </summary>
	public static void UpdateMinefieldLinks (HexCoordinates hex) {
		AIArea parentArea = GetAreaForHex (hex);
		bool changed = false;
		if (InitializeMinefieldLinks_ForArea (parentArea)) {
			changed = true;
		}
		foreach (AILink link in parentArea.Links) {
			if (InitializeMinefieldLinks_ForArea (link.AdjacentArea)) {
				changed = true;
			}
		}
		if (changed) {
			//there are changes to the minefield links, reset the dijkstra path
			DijkstraCalculator.InvalidatePaths ();
		}
	}

	/// <summary>
	/// Rebuilds each group's area lists from its stacks' hexes, then recomputes its centroid, and
	/// marks every group for redraw. A stack on a hex outside every area keeps its previous
	/// CurrentArea, but UpdateGroupArea still receives the null area.
	/// </summary>
	private static void UpdateStackGroupData () {
		AIArea area;

		//update groups
		foreach (Group group in ScenarioData.Groups) {
			group.CurrentAreas.Clear ();
			group.CurrentAreasActive.Clear ();
			group.NeedsRedraw = true;
			foreach (Stack stack in group.Stacks) {
				area = GetAreaForHex (stack.HexCoord);
				if (area != null) {
					stack.CurrentArea = area;
				}

				group.UpdateGroupArea (area, stack);
			}
			group.UpdateCentroid ();
		}
	}

	/// <summary>
	/// Zeroes every area's counters, adds each stack's refreshed BC and unit count to its
	/// CurrentArea for the stack's side, and counts minefields per area. It relies on the
	/// CurrentArea values that UpdateStackGroupData sets just before it in UpdateAIData.
	/// </summary>
	private static void UpdateAreaTotals () {
		foreach (AIArea area in AreaList) {
			area.AxisBC = 0;
			area.AlliedBC = 0;
			area.UnitCountAX = 0;
			area.UnitCountAL = 0;
			area.MinefieldCount = 0;
		}

		foreach (Stack stack in ScenarioData.Stacks) {
			stack.UpdateBC ();
			if (stack.CurrentArea != null) {
				if (stack.IsAxis) {
					stack.CurrentArea.AxisBC += stack.BC;
					stack.CurrentArea.UnitCountAX += stack.UnitCount;
				} else if (!stack.IsAxis) {
					stack.CurrentArea.AlliedBC += stack.BC;
					stack.CurrentArea.UnitCountAL += stack.UnitCount;
				}
			}
		}
		foreach (Minefield minefield in ScenarioData.Minefields) {
			AIArea minefieldArea = GetAreaForHex (minefield.Hex);
			if (minefieldArea != null) {
				minefieldArea.MinefieldCount++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the graph with one node per area, named by its id as a string and added in order of
	/// area Random values. It then adds one connection per link, in order of link Random values.
	/// OrderBy is stable, so equal values keep AreaList and link order. With Standard weights, a
	/// route over one narrow link and one road link costs 4 + 1 = 5, against 2 in the Clear graph.
	/// </summary>
	private static void UpdateDijkstraGraph (Graph graph, DijkstraGraphType dijkstraGraphType) {
		graph.Nodes.Clear ();

		// shuffling AreaLinks and arealist changes the result of the search
		List<AIArea> randomAreaList = AreaList.OrderBy (x => x.Random).ToList ();
		foreach (AIArea area in randomAreaList) {
			graph.AddNode (area.Id.ToString ());
		}
		foreach (AIArea area in randomAreaList) {
			foreach (AILink link in area.Links.OrderBy (x => x.Random).ToList ()) {
				// Clear never changes this default, so every link in that graph weighs 1.
				int linkValue = 1;
				if (dijkstraGraphType == DijkstraGraphType.Standard) {
					if (link.LinkType == AILinkType.Minefield || link.LinkType == AILinkType.Narrow) {
						linkValue = 4;
					} else {
						linkValue = 1;
					}
				} else if (dijkstraGraphType == DijkstraGraphType.AvoidNarrows) {
					if (link.LinkType == AILinkType.Narrow) {
						linkValue = 4;
					} else {
						linkValue = 1;
					}
				}
				if (linkValue != int.MaxValue) {
					graph.AddConnection (area.Id.ToString (), link.AdjacentArea.Id.ToString (), linkValue, true);
				}
			}
		}
	}

	/// <summary>
	/// Holds areas indexed by id, with nulls for unused ids and removed areas. GetArea and
	/// GetAreaForHex index it directly.
	/// </summary>
	private static AIArea[] _areas;

	/// <summary>
	/// Returns null without storing anything when another area has the same name or the id slot is
	/// already taken. An id at or beyond the array length throws.
	/// </summary>
	private static AIArea AddArea (int id, String name, HexCoordinates centralHex, int fortificationLevel) {
		AIArea area = new AIArea (id, name, centralHex, fortificationLevel);

		if (_areas.Where (x => x != null && x.Name == area.Name).Any ()) {
			return null;
		}
		if (_areas[area.Id] != null) {
			return null;
		}

		_areas[area.Id] = area;
		return area;
	}

	/// <summary>
	/// There is no range check. The result is null for unused or removed ids.
	/// </summary>
	public static AIArea GetArea (int areaId) {
		return _areas[areaId];
	}

	public static AIArea GetAreaByName (String name) {
		for (int i = 0; i < AreaList.Count; i++) {
			AIArea area = AreaList[i];
			if (area.Name == name) {
				return area;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null for hexes off the map, for hexes with no area tile (grid value 0), and for
	/// hexes of removed areas.
	/// </summary>
	public static AIArea GetAreaForHex (HexCoordinates hex) {
		if (hex.Col < 0 || hex.Col >= MapManager.MapCols || hex.Row < 0 || hex.Row >= MapManager.MapRows) {
			return null;
		}
		return GetArea (AreaGrid[hex.Col, hex.Row]);
	}

	/// <summary>
	/// Counts array slots including nulls, so map 1 gives 34 however many areas survive.
	/// AreaList.Count gives the number of live areas.
	/// </summary>
	public static int GetAreaCount () {
		return _areas.Length;
	}

	/// <summary>
	/// An area counts as adjacent to itself. Only area1's outgoing links are checked.
	/// </summary>
	public static bool IsAreaAdjacent (AIArea area1, AIArea area2) {
		if (area1.Id == area2.Id) {
			return true;
		}
		for (int i = 0; i < area1.Links.Count; i++) {
			if (area1.Links[i].AdjacentArea.Id == area2.Id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if the area is, or is adjacent to, any area in the list; false for an empty list.
	/// </summary>
	public static bool IsAreaAdjacent (AIArea area, List<AIArea> areaList) {
		foreach (AIArea area2 in areaList) {
			if (IsAreaAdjacent (area, area2)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Measures the graph distance from each candidate to the target, keeps every candidate tied at
	/// the smallest distance, and picks one at random. With an empty list, Random.Range(0, 0)
	/// returns 0, the index check fails, and the result is null with distance int.MaxValue.
	/// </summary>
	public static void GetClosest_Area2Area (AIArea targetArea, List<AIArea> fromAreaList, Graph preferGraph, out AIArea closestArea, out int closestDistance) {
		closestArea = null;
		closestDistance = int.MaxValue;
		int graphSteps;
		List<AIArea> fromAreaListTemp = new List<AIArea>();
		foreach (AIArea fromArea in fromAreaList) {
			graphSteps = DijkstraCalculator.GetDistance (preferGraph, fromArea.Id, targetArea.Id);
			if (graphSteps < closestDistance) {
				closestDistance = graphSteps;
				fromAreaListTemp.Clear ();
				fromAreaListTemp.Add (fromArea);
			} else if (graphSteps == closestDistance) {
				fromAreaListTemp.Add (fromArea);
			}
		}

		int pos = UnityEngine.Random.Range (0, fromAreaListTemp.Count);
		if (pos < fromAreaListTemp.Count) {
			closestArea = fromAreaListTemp[pos];
		}
	}

	/// <summary>
	/// Compares every source/target pair and records the pairs tied at the smallest graph distance
	/// in two parallel lists. A random entry is drawn from each list, and both results are null
	/// when no pair was compared.
	/// </summary>
	public static void GetClosest_Area2AreaList (List<AIArea> targetAreaList, List<AIArea> fromAreaList, Graph dijkstraGraph, out int closestDistance, out AIArea closestTargetArea, out AIArea closestFromArea) {
		List<AIArea> closestTargetAreaListTemp = new List<AIArea>();
		List<AIArea> closestFromAreaListTemp = new List<AIArea>();
		int graphSteps = 0;
		closestDistance = int.MaxValue;
		foreach (AIArea fromArea in fromAreaList) {
			foreach (AIArea targetArea in targetAreaList) {
				graphSteps = DijkstraCalculator.GetDistance (dijkstraGraph, fromArea.Id, targetArea.Id);
				if (graphSteps < closestDistance) {
					closestDistance = graphSteps;
					closestTargetAreaListTemp.Clear ();
					closestTargetAreaListTemp.Add (targetArea);
					closestFromAreaListTemp.Clear ();
					closestFromAreaListTemp.Add (fromArea);
				} else if (graphSteps == closestDistance) {
					closestTargetAreaListTemp.Add (targetArea);
					closestFromAreaListTemp.Add (fromArea);
				}
			}
		}

		closestTargetArea = closestTargetAreaListTemp.Count > 0 ? closestTargetAreaListTemp[UnityEngine.Random.Range (0, closestTargetAreaListTemp.Count)] : null;
		closestFromArea = closestFromAreaListTemp.Count > 0 ? closestFromAreaListTemp[UnityEngine.Random.Range (0, closestFromAreaListTemp.Count)] : null;
	}

	/// <summary>
	/// Measures from each of a group's current areas, so a group's distance is that of its nearest
	/// area. A group is appended once for each of its areas at the tied best distance before the
	/// single random pick, and a group with no current areas is never chosen.
	/// </summary>
	public static void GetClosest_Group2Area (AIArea targetArea, List<Group> fromGroupList, Graph preferGraph, out Group closestGroup, out int closestDistance) {
		closestGroup = null;
		closestDistance = int.MaxValue;
		int graphSteps;
		List<Group> fromGroupListTemp = new List<Group>();
		foreach (Group fromGroup in fromGroupList) {
			foreach (AIArea currentArea in fromGroup.CurrentAreas) {
				graphSteps = DijkstraCalculator.GetDistance (preferGraph, currentArea.Id, targetArea.Id);
				if (graphSteps < closestDistance) {
					closestDistance = graphSteps;
					fromGroupListTemp.Clear ();
					fromGroupListTemp.Add (fromGroup);
				} else if (graphSteps == closestDistance) {
					fromGroupListTemp.Add (fromGroup);
				}
			}
		}

		int pos = UnityEngine.Random.Range (0, fromGroupListTemp.Count);
		if (pos < fromGroupListTemp.Count) {
			closestGroup = fromGroupListTemp[pos];
		}
	}

	/// <summary>
	/// Uses straight hex distance from each group's active centroid hex to the area's central hex
	/// instead of a graph. Exactly equal float distances are collected and one is picked at random.
	/// </summary>
	public static void GetClosest_GroupCentroid2Area (AIArea targetArea, List<Group> fromGroupList, out Group closestGroup, out float closestDistance) {
		closestGroup = null;
		closestDistance = float.MaxValue;
		float distance;
		List<Group> fromGroupListTemp = new List<Group>();
		foreach (Group fromGroup in fromGroupList) {
			distance = Util.HexOffsetDistance (fromGroup.CentroidHexActive, targetArea.CentralHex);
			if (distance < closestDistance) {
				closestDistance = distance;
				fromGroupListTemp.Clear ();
				fromGroupListTemp.Add (fromGroup);
			} else if (distance == closestDistance) {
				fromGroupListTemp.Add (fromGroup);
			}
		}

		int pos = UnityEngine.Random.Range (0, fromGroupListTemp.Count);
		if (pos < fromGroupListTemp.Count) {
			closestGroup = fromGroupListTemp[pos];
		}
	}

	/// <summary>
	/// Uses straight hex distance from the hex to each area's central hex and picks at random among
	/// exact ties. Returns null and float.MaxValue for an empty list.
	/// </summary>
	public static void GetClosest_Area2Hex (HexCoordinates hex, List<AIArea> areaList, out AIArea closestArea, out float closestDistance) {
		closestArea = null;
		closestDistance = float.MaxValue;
		float distance;
		List<AIArea> areaListTemp = new List<AIArea>();
		foreach (AIArea area in areaList) {
			distance = Util.HexOffsetDistance (hex, area.CentralHex);
			if (distance < closestDistance) {
				closestDistance = distance;
				areaListTemp.Clear ();
				areaListTemp.Add (area);
			} else if (distance == closestDistance) {
				areaListTemp.Add (area);
			}
		}

		int pos = UnityEngine.Random.Range (0, areaListTemp.Count);
		if (pos < areaListTemp.Count) {
			closestArea = areaListTemp[pos];
		}
	}

	/// <summary>
	/// A null isAxis compares every objective; otherwise only objectives whose IsAxis matches are
	/// compared.
	/// </summary>
	public static void GetClosest_Objective2Hex (HexCoordinates hex, ObjectiveList objectiveList, bool? isAxis, out Objective closestObjective, out float closestDistance) {
		closestObjective = null;
		closestDistance = float.MaxValue;
		float distance;
		List<Objective> objectiveListTemp = new List<Objective>();
		foreach (Objective objective in objectiveList) {
			if (isAxis != null) {
				if (objective.IsAxis != isAxis) {
					continue;
				}
			}
			distance = Util.HexOffsetDistance (hex, objective.Hex);
			if (distance < closestDistance) {
				closestDistance = distance;
				objectiveListTemp.Clear ();
				objectiveListTemp.Add (objective);
			} else if (distance == closestDistance) {
				objectiveListTemp.Add (objective);
			}
		}

		int pos = UnityEngine.Random.Range (0, objectiveListTemp.Count);
		if (pos < objectiveListTemp.Count) {
			closestObjective = objectiveListTemp[pos];
		}
	}

	/// <summary>
	/// Skips ignoreStack, stacks of the other side when isAxis is given, and stacks in rout when
	/// ignoreRouted is set, then picks at random among the nearest remaining stacks.
	/// </summary>
	public static void GetClosest_Stack2Hex (HexCoordinates hex, StackList stackList, Stack ignoreStack, bool? isAxis, bool ignoreRouted, out Stack closestStack, out float closestDistance) {
		closestStack = null;
		closestDistance = float.MaxValue;
		float distance;
		List<Stack> stackListTemp = new List<Stack>();
		foreach (Stack stack in stackList) {
			if (ignoreStack != null && stack == ignoreStack) {
				continue;
			}
			if (isAxis != null) {
				if (stack.IsAxis != isAxis) {
					continue;
				}
			}
			if (ignoreRouted && stack.InRout) {
				continue;
			}

			distance = Util.HexOffsetDistance (hex, stack.HexCoord);
			if (distance < closestDistance) {
				closestDistance = distance;
				stackListTemp.Clear ();
				stackListTemp.Add (stack);
			} else if (distance == closestDistance) {
				stackListTemp.Add (stack);
			}
		}

		int pos = UnityEngine.Random.Range (0, stackListTemp.Count);
		if (pos < stackListTemp.Count) {
			closestStack = stackListTemp[pos];
		}
	}

	/// <summary>
	/// Unlike the other helpers, returns every stack of the given side tied at the smallest
	/// distance, with no random pick. The list is empty and the distance float.MaxValue when no
	/// stack matches.
	/// </summary>
	public static void GetClosestList_StackList2Hex (HexCoordinates hex, StackList stackList, bool isAxis, out StackList closestStackList, out float closestDistance) {
		closestStackList = new StackList ();
		closestDistance = float.MaxValue;
		float distance;
		foreach (Stack stack in stackList) {
			if (stack.IsAxis != isAxis) {
				continue;
			}
			distance = Util.HexOffsetDistance (hex, stack.HexCoord);
			if (distance < closestDistance) {
				closestDistance = distance;
				closestStackList.Clear ();
				closestStackList.Add (stack);
			} else if (distance == closestDistance) {
				closestStackList.Add (stack);
			}
		}
	}

	/// <summary>
	/// A null area has no BC for either side.
	/// </summary>
	public static bool HasBC (bool isAxis, AIArea area) {
		return (isAxis && area != null && area.AxisBC > 0) || (!isAxis && area != null && area.AlliedBC > 0);
	}

	/// <summary>
	/// Unlike HasBC, this dereferences the area, so it must not be null.
	/// </summary>
	public static int GetBC (bool isAxis, AIArea area) {
		return isAxis ? area.AxisBC : area.AlliedBC;
	}

	public static int GetUnitCount (bool isAxis, AIArea area) {
		return isAxis ? area.UnitCountAX : area.UnitCountAL;
	}

	public static bool StacksCloseToArea (StackList stackList, AIArea area, int closeDistance) {
		return StacksCloseToArea (stackList, new List<AIArea>() { area }, closeDistance);
	}

	/// <summary>
	/// Returns true as soon as any stack is within closeDistance hexes, inclusive, of any listed
	/// area's central hex; false when either list is empty.
	/// </summary>
	public static bool StacksCloseToArea (StackList stackList, List<AIArea> areaList, int closeDistance) {
		foreach (Stack stack in stackList) {
			foreach (AIArea area in areaList) {
				if (Util.HexOffsetDistance (stack.HexCoord, area.CentralHex) <= closeDistance) {
					return true;
				}
			}
		}
		return false;
	}
}
