/*
 * Copies the scenario state kept in the static ScenarioData into public, serializable fields and
 * rebuilds ScenarioData from them. PrepareData fills the fields before a save, turning dates into
 * text and keeping only the BattleMaps entries where an item's hex changes. LoadData runs the
 * other way: it zeroes the ID counters, clears ScenarioData, writes the fields back and recreates
 * objects through each save record's Create. It then builds stacks from the loaded units, numbers
 * groups and sets the ID counters past the highest loaded IDs. GetBattleMapsItems expands the
 * reduced BattleMaps list back into one entry per item for every day and index slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Class ScenarioSave.
// Provides scenario saving and loading and related utility functions.
[Serializable]
public class ScenarioSave
{
    public string         ScenarioName;                 // Scenario name
    public int            ScenarioMap;                  // Map number
    /// <summary>
    /// Stored as text. PrepareData writes only the date part followed by 00:00:00, so any time of
    /// day on the start date is dropped.
    /// </summary>
    public string         GameStartTime;                // Game start date/time
    /// <summary>
    /// PrepareData always ends this with 23:00:00, so the final day is kept up to its last full
    /// hour.
    /// </summary>
    public string         GameEndTime;                  // Game end date/time
    /// <summary>
    /// Unlike the start and end times, this keeps the full time down to the second, and LoadData
    /// measures elapsed game time from it.
    /// </summary>
    public string         GameTime;                     // Current game date/time
    public bool           IsHistorical;                 // Is scenario historical?
    public bool           IsOriginal;                   // Is scenario original?
    public ScenarioDifficulty DifficultyAX;             // AX scenario difficulty
    public ScenarioDifficulty DifficultyAL;             // AL scenario difficulty
    public string         AIVariant;                    // AI variant
    public string         AIGlobalVariableAX;           // AI global variables AX
    public string         AIGlobalVariableAL;           // AI global variables AL
    public string         Description;                  // Scenario description
    public string         OrdersAX;                     // Orders text AX
    public string         OrdersAL;                     // Orders text AL
    /// <summary>
    /// The initializer and the constructor both set 50 for each side; PrepareData then replaces
    /// them with the live values.
    /// </summary>
    public int            OddsAX = 50;                  // AX odds
    public int            OddsAL = 50;                  // AL odds
    public HexSave        BorderHex1;                   // First border hex
    public HexSave        BorderHex2;                   // Second border hex
    /// <summary>
    /// LoadData overwrites this with its isPlayerAxis argument before copying it to ScenarioData,
    /// so the chosen side at load time wins over the saved value.
    /// </summary>
    public bool           IsPlayerAxis;                 // Player is AX?
    /// <summary>
    /// Recomputed in LoadData from the isPlayerAxis and isMultiplayer arguments, not taken from the
    /// save.
    /// </summary>
    public int            NumberOfPlayersAX;            // Number of human-controlled players AX
    public int            NumberOfPlayersAL;            // Number of human-controlled players AL
    /// <summary>
    /// Also replaced in LoadData by the aiLevel argument.
    /// </summary>
    public AILevelType    AILevel;                      // Computer difficulty level
    public bool           AxisOffensive;                // AX offensive?
    public FireModeType   DefaultFireModeAX;            // AX default fire mode
    public FireModeType   DefaultFireModeAL;            // AL default fire mode
    public WeatherType    ScenarioWeatherToday;         // Weather today
    public WeatherType    ScenarioWeatherYesterday;     // Weather yesterday
    public WeatherType    ScenarioWeatherTwoDaysAgo;    // Weather two days ago
    public int            AvailableMinefieldAX;         // Available minefields AX
    public int            AvailableMinefieldAL;         // Available minefields AL
    public int            InitialMinefieldRemovalsAX;   // Initial minefield removals AX
    public int            InitialMinefieldRemovalsAL;   // Initial minefield removals AL
    public int            AvailableBridgeAX;            // Available bridges AX
    public int            AvailableBridgeAL;            // Available bridges AL
    public int            AvailableBoxAX;               // Available boxes AX
    public int            AvailableBoxAL;               // Available boxes AL
    public int            AvailableSupplyDumpAX;        // Available supply dump AX
    public int            AvailableSupplyDumpAL;        // Available supply dump AL
    public int            DailySupplyBoostAX;           // Daily supply boost AX
    public int            DailySupplyBoostAL;           // Daily supply boost AL
    public int            CurrentSupplyBoostAX;         // Current supply boost AX
    public int            CurrentSupplyBoostAL;         // Current supply boost AL
    public int            DailyMineRemovalsAX;          // Daily mine removals AX
    public int            DailyMineRemovalsAL;          // Daily mine removals AL
    public int            CurrentMineRemovalsAX;        // Current mine removals AX
    public int            CurrentMineRemovalsAL;        // Current mine removals AL
    public int            DailyBridgeActionsAX;         // Daily bridge actions AX
    public int            DailyBridgeActionsAL;         // Daily bridge actions AL
    public int            CurrentBridgeActionsAX;       // Current bridge actions AX
    public int            CurrentBridgeActionsAL;       // Current bridge actions AL
    public float          AxisFuel;                     // AX fuel
    /// <summary>
    /// Holds only a yyyy-MM-dd date. LoadData adds a time of day taken from Util.GetSunrise for the
    /// loaded game time.
    /// </summary>
    public string         AxisFuelNextResupply;         // AX fuel next resupply date
    public int            ScoreAX;                      // Score AX
    public int            ScoreAL;                      // Score AL
    public float          StrengthLossGer_Infantry;     // Strength lost Germany Infantry
    public float          StrengthLossGer_Tank;         // Strength lost Germany Tank
    public float          StrengthLossGer_AntiTank;     // Strength lost Germany Anti-Tank
    public float          StrengthLossGer_Artillery;    // Strength lost Germany Artillery
    public float          StrengthLossIta_Infantry;     // Strength lost Italy Infantry
    public float          StrengthLossIta_Tank;         // Strength lost Italy Tank
    public float          StrengthLossIta_AntiTank;     // Strength lost Italy Anti-Tank
    public float          StrengthLossIta_Artillery;    // Strength lost Italy Artillery
    public float          StrengthLossBrit_Infantry;    // Strength lost British Commonwealth Infantry
    public float          StrengthLossBrit_Tank;        // Strength lost British Commonwealth Tank
    public float          StrengthLossBrit_AntiTank;    // Strength lost British Commonwealth Anti-Tank
    public float          StrengthLossBrit_Artillery;   // Strength lost British Commonwealth Artillery
    public float          AirStrikeLossAX_Infantry;     // Air strike loss AX Infantry
    public float          AirStrikeLossAX_Tank;         // Air strike loss AX Tank
    public float          AirStrikeLossAX_AntiTank;     // Air strike loss AX Anti-Tank
    public float          AirStrikeLossAX_Artillery;    // Air strike loss AX Artillery
    public float          AirStrikeLossAL_Infantry;     // Air strike loss AL Infantry
    public float          AirStrikeLossAL_Tank;         // Air strike loss AL Tank
    public float          AirStrikeLossAL_AntiTank;     // Air strike loss AL Anti-Tank
    public float          AirStrikeLossAL_Artillery;    // Air strike loss AL Artillery
    /// <summary>
    /// Together with BattleMapsLastIndex this sets how far GetBattleMapsItems expands: days 0 to
    /// this value, with slot indexes 0 to 3 on every day except the last.
    /// </summary>
    public int            BattleMapsLastDay;            // BattleMaps last day
    public int            BattleMapsLastIndex;          // BattleMaps last index
    /// <summary>
    /// Text in yyyy-MM-dd HH:mm:ss form. When it is null, LoadData uses the scenario start time
    /// instead.
    /// </summary>
    public string         BattleMapsNextTimestamp;      // BattleMaps next timestamp
    /// <summary>
    /// Reduced list. For each item ID it holds the first entry, plus one entry each time that
    /// item's hex differs from its previous entry. GetBattleMapsItems fills in the slots in
    /// between.
    /// </summary>
    public List<BattleMapsItemSave> BattleMapsItems = new List<BattleMapsItemSave>(); // BattleMaps items
    public List<GameDialogSave> GameDialogs = new List<GameDialogSave>();             // Game dialogs
    public List<StartingAreaSave> StartingAreas = new List<StartingAreaSave>();       // Starting areas
    public List<ObjectiveSave> Objectives = new List<ObjectiveSave>();                // Objectives
    public List<BoxSave> Boxes = new List<BoxSave>();                                 // Boxes
    public List<MinefieldSave> Minefields = new List<MinefieldSave>();                // Minefields
    public List<BridgeSave> Bridges = new List<BridgeSave>();                         // Bridges
    public List<SupplySourceSave> SupplySources = new List<SupplySourceSave>();       // Supply sources
    public List<AirfieldSave> Airfields = new List<AirfieldSave>();                   // Airfields
    public List<AIFormationSave> Formations = new List<AIFormationSave>();            // Formations
    /// <summary>
    /// Holds both active and inactive groups, Axis groups first and then by Code. LoadData numbers
    /// the groups in this order.
    /// </summary>
    public List<GroupSave> Groups = new List<GroupSave>();                            // Groups
    public List<AirMissionSave> AirMissions = new List<AirMissionSave>();             // Air missions
    public List<AirUnitSave> AirUnits = new List<AirUnitSave>();                      // Air units
    /// <summary>
    /// PrepareData refuses to save when ScenarioData holds no units, so a saved scenario always has
    /// at least one entry here.
    /// </summary>
    public List<UnitSave> Units = new List<UnitSave>();                               // Units
    public AIScriptSave   Script;                       // AI script

    /// <summary>
    /// Defaults for a new scenario: one human Axis player and no human Allied player, clear weather
    /// for all three days, and zero stocks and losses. All three game dates are set to the same
    /// moment.
    /// </summary>
    public ScenarioSave()
    {
        ScenarioName = null;
        ScenarioMap = 1;
        GameStartTime = "1941-01-01 00:00:00";
        GameEndTime = "1941-01-01 00:00:00";
        GameTime = "1941-01-01 00:00:00";
        IsHistorical = true;
        IsOriginal = true;
        DifficultyAX = ScenarioDifficulty.Undefined;
        DifficultyAL = ScenarioDifficulty.Undefined;
        AIVariant = null;
        AIGlobalVariableAX = null;
        AIGlobalVariableAL = null;
        Description = null;
        OrdersAX = null;
        OrdersAL = null;
        OddsAX = 50;
        OddsAL = 50;
        // Both border hexes start at column 0, row 0.
        BorderHex1 = new HexSave(0, 0);
        BorderHex2 = new HexSave(0, 0);
        IsPlayerAxis = true;
        NumberOfPlayersAX = 1;
        NumberOfPlayersAL = 0;
        AILevel = AILevelType.Normal;
        AxisOffensive = true;
        DefaultFireModeAX = FireModeType.FireAlways;
        DefaultFireModeAL = FireModeType.FireAlways;
        ScenarioWeatherToday = WeatherType.Clear;
        ScenarioWeatherYesterday = WeatherType.Clear;
        ScenarioWeatherTwoDaysAgo = WeatherType.Clear;
        AvailableMinefieldAX = 0;
        AvailableMinefieldAL = 0;
        InitialMinefieldRemovalsAX = 0;
        InitialMinefieldRemovalsAL = 0;
        AvailableBridgeAX = 0;
        AvailableBridgeAL = 0;
        AvailableBoxAX = 0;
        AvailableBoxAL = 0;
        AvailableSupplyDumpAX = 0;
        AvailableSupplyDumpAL = 0;
        DailySupplyBoostAX = 0;
        DailySupplyBoostAL = 0;
        CurrentSupplyBoostAX = 0;
        CurrentSupplyBoostAL = 0;
        DailyMineRemovalsAX = 0;
        DailyMineRemovalsAL = 0;
        CurrentMineRemovalsAX = 0;
        CurrentMineRemovalsAL = 0;
        DailyBridgeActionsAX = 0;
        DailyBridgeActionsAL = 0;
        CurrentBridgeActionsAX = 0;
        CurrentBridgeActionsAL = 0;
        AxisFuel = 0;
        AxisFuelNextResupply = "1941-01-01";
        ScoreAX = 0;
        ScoreAL = 0;
        StrengthLossGer_Infantry = 0;
        StrengthLossGer_Tank = 0;
        StrengthLossGer_AntiTank = 0;
        StrengthLossGer_Artillery = 0;
        StrengthLossIta_Infantry = 0;
        StrengthLossIta_Tank = 0;
        StrengthLossIta_AntiTank = 0;
        StrengthLossIta_Artillery = 0;
        StrengthLossBrit_Infantry = 0;
        StrengthLossBrit_Tank = 0;
        StrengthLossBrit_AntiTank = 0;
        StrengthLossBrit_Artillery = 0;
        AirStrikeLossAX_Infantry = 0;
        AirStrikeLossAX_Tank = 0;
        AirStrikeLossAX_AntiTank = 0;
        AirStrikeLossAX_Artillery = 0;
        AirStrikeLossAL_Infantry = 0;
        AirStrikeLossAL_Tank = 0;
        AirStrikeLossAL_AntiTank = 0;
        AirStrikeLossAL_Artillery = 0;
    }

    // Prepares data from ScenarioData for saving
    public bool PrepareData()
    {
        // Check if any units exist - cannot save otherwise
        if (ScenarioData.Units.Count == 0)
            return false;

        // Reached only when at least one unit exists; on the early false return every field keeps
        // its previous value.
        ScenarioName = ScenarioData.ScenarioName;
        ScenarioMap = ScenarioData.ScenarioMap;
        // For example, a start of 1941-11-18 06:30 is stored as "1941-11-18 00:00:00", and an end
        // date of 1941-11-20 as "1941-11-20 23:00:00".
        GameStartTime = ScenarioData.GameStartTime.ToString("yyyy-MM-dd") + " 00:00:00";
        GameEndTime = ScenarioData.GameEndTime.ToString("yyyy-MM-dd") + " 23:00:00";
        GameTime = ScenarioData.GameTime.ToString("yyyy-MM-dd HH:mm:ss");
        IsHistorical = ScenarioData.IsHistorical;
        IsOriginal = ScenarioData.IsOriginal;
        DifficultyAX = ScenarioData.DifficultyAX;
        DifficultyAL = ScenarioData.DifficultyAL;
        AIVariant = ScenarioData.AIVariant;
        AIGlobalVariableAX = ScenarioData.AIGlobalVariableAX;
        AIGlobalVariableAL = ScenarioData.AIGlobalVariableAL;
        Description = ScenarioData.Description;
        OrdersAX = ScenarioData.OrdersAX;
        OrdersAL = ScenarioData.OrdersAL;
        OddsAX = ScenarioData.OddsAX;
        OddsAL = ScenarioData.OddsAL;
        // New HexSave records are built from the live hexes, so later changes to the save object
        // do not go through these fields.
        BorderHex1 = new HexSave(ScenarioData.BorderHex1);
        BorderHex2 = new HexSave(ScenarioData.BorderHex2);
        IsPlayerAxis = ScenarioData.IsPlayerAxis;
        NumberOfPlayersAX = ScenarioData.NumberOfPlayersAX;
        NumberOfPlayersAL = ScenarioData.NumberOfPlayersAL;
        AILevel = ScenarioData.AILevel;
        AxisOffensive = ScenarioData.AxisOffensive;
        DefaultFireModeAX = ScenarioData.DefaultFireModeAX;
        DefaultFireModeAL = ScenarioData.DefaultFireModeAL;
        ScenarioWeatherToday = ScenarioData.ScenarioWeatherToday;
        ScenarioWeatherYesterday = ScenarioData.ScenarioWeatherYesterday;
        ScenarioWeatherTwoDaysAgo = ScenarioData.ScenarioWeatherTwoDaysAgo;
        AvailableMinefieldAX = ScenarioData.AvailableMinefieldAX;
        AvailableMinefieldAL = ScenarioData.AvailableMinefieldAL;
        InitialMinefieldRemovalsAX = ScenarioData.InitialMinefieldRemovalsAX;
        InitialMinefieldRemovalsAL = ScenarioData.InitialMinefieldRemovalsAL;
        AvailableBridgeAX = ScenarioData.AvailableBridgeAX;
        AvailableBridgeAL = ScenarioData.AvailableBridgeAL;
        AvailableBoxAX = ScenarioData.AvailableBoxAX;
        AvailableBoxAL = ScenarioData.AvailableBoxAL;
        AvailableSupplyDumpAX = ScenarioData.AvailableSupplyDumpAX;
        AvailableSupplyDumpAL = ScenarioData.AvailableSupplyDumpAL;
        DailySupplyBoostAX = ScenarioData.DailySupplyBoostAX;
        DailySupplyBoostAL = ScenarioData.DailySupplyBoostAL;
        CurrentSupplyBoostAX = ScenarioData.CurrentSupplyBoostAX;
        CurrentSupplyBoostAL = ScenarioData.CurrentSupplyBoostAL;
        DailyMineRemovalsAX = ScenarioData.DailyMineRemovalsAX;
        DailyMineRemovalsAL = ScenarioData.DailyMineRemovalsAL;
        CurrentMineRemovalsAX = ScenarioData.CurrentMineRemovalsAX;
        CurrentMineRemovalsAL = ScenarioData.CurrentMineRemovalsAL;
        DailyBridgeActionsAX = ScenarioData.DailyBridgeActionsAX;
        DailyBridgeActionsAL = ScenarioData.DailyBridgeActionsAL;
        CurrentBridgeActionsAX = ScenarioData.CurrentBridgeActionsAX;
        CurrentBridgeActionsAL = ScenarioData.CurrentBridgeActionsAL;
        AxisFuel = ScenarioData.AxisFuel;
        AxisFuelNextResupply = ScenarioData.AxisFuelNextResupply.ToString("yyyy-MM-dd");
        ScoreAX = ScenarioData.ScoreAX;
        ScoreAL = ScenarioData.ScoreAL;
        StrengthLossGer_Infantry = ScenarioData.StrengthLossGer_Infantry;
        StrengthLossGer_Tank = ScenarioData.StrengthLossGer_Tank;
        StrengthLossGer_AntiTank = ScenarioData.StrengthLossGer_AntiTank;
        StrengthLossGer_Artillery = ScenarioData.StrengthLossGer_Artillery;
        StrengthLossIta_Infantry = ScenarioData.StrengthLossIta_Infantry;
        StrengthLossIta_Tank = ScenarioData.StrengthLossIta_Tank;
        StrengthLossIta_AntiTank = ScenarioData.StrengthLossIta_AntiTank;
        StrengthLossIta_Artillery = ScenarioData.StrengthLossIta_Artillery;
        StrengthLossBrit_Infantry = ScenarioData.StrengthLossBrit_Infantry;
        StrengthLossBrit_Tank = ScenarioData.StrengthLossBrit_Tank;
        StrengthLossBrit_AntiTank = ScenarioData.StrengthLossBrit_AntiTank;
        StrengthLossBrit_Artillery = ScenarioData.StrengthLossBrit_Artillery;
        AirStrikeLossAX_Infantry = ScenarioData.AirStrikeLossAX_Infantry;
        AirStrikeLossAX_Tank = ScenarioData.AirStrikeLossAX_Tank;
        AirStrikeLossAX_AntiTank = ScenarioData.AirStrikeLossAX_AntiTank;
        AirStrikeLossAX_Artillery = ScenarioData.AirStrikeLossAX_Artillery;
        AirStrikeLossAL_Infantry = ScenarioData.AirStrikeLossAL_Infantry;
        AirStrikeLossAL_Tank = ScenarioData.AirStrikeLossAL_Tank;
        AirStrikeLossAL_AntiTank = ScenarioData.AirStrikeLossAL_AntiTank;
        AirStrikeLossAL_Artillery = ScenarioData.AirStrikeLossAL_Artillery;

        BattleMapsLastDay = ScenarioData.BattleMapsLastDay;
        BattleMapsLastIndex = ScenarioData.BattleMapsLastIndex;
        // The timestamp is copied before FillBattleMaps runs, so it reflects the state before that
        // call.
        BattleMapsNextTimestamp = ScenarioData.BattleMapsNextTimestamp.ToString("yyyy-MM-dd HH:mm:ss");
        // FillBattleMaps runs before the sort and reduction below, so anything it adds to
        // ScenarioData.BattleMapsItems is saved as well.
        GameGlobal.GameManager.FillBattleMaps();
        // Sorting by Day, then Index, then ItemId puts each item's entries in time order, which
        // the change detection below depends on.
        ScenarioData.BattleMapsItems = ScenarioData.BattleMapsItems.OrderBy(x => x.Day).ThenBy(x => x.Index).ThenBy(x => x.ItemId).ToList();
        // This list has one record per item ID holding that item's last seen hex. It is kept apart
        // from the output list, so updating a tracked hex never changes an entry that was already
        // saved.
        var battleMapsItemSaveList = new List<BattleMapsItemSave>(); // Keeps track of last BattleMaps item place for each item ID
        BattleMapsItems.Clear();
        foreach (var battleMapsItem in ScenarioData.BattleMapsItems)
        {
            var battleMapsItemSave = Util.FindByItemId(battleMapsItemSaveList, battleMapsItem.ItemId);
            // An entry is saved when the item has no tracker record yet or when its hex differs
            // from the last one tracked. For example, item 5 at (10,4) in slots d0i0 and d0i1 and
            // then at (11,4) in d0i2 saves only d0i0 and d0i2.
            if (battleMapsItemSave == null || battleMapsItemSave.Hex.Col != battleMapsItem.Hex.Col || battleMapsItemSave.Hex.Row != battleMapsItem.Hex.Row)
            {
                BattleMapsItems.Add(new BattleMapsItemSave(battleMapsItem));
            }
            // The tracker always moves to the current hex, even when it has not changed, so the
            // next entry is compared with the latest position.
            if (battleMapsItemSave != null)
            {
                battleMapsItemSave.Hex = new HexSave(battleMapsItem.Hex);
            }
            else
            {
                // A separate BattleMapsItemSave is built here so that the tracker record and the
                // saved record are distinct objects.
                battleMapsItemSaveList.Add(new BattleMapsItemSave(battleMapsItem));
            }
        }
        // Orders BattleMaps items by day, item ID, index
        BattleMapsItems = BattleMapsItems.OrderBy(x => x.Day).ThenBy(x => x.ItemId).ThenBy(x => x.Index).ToList();

        GameDialogs.Clear();
        foreach (var gameDialog in ScenarioData.GameDialogs)
        {
            GameDialogs.Add(new GameDialogSave(gameDialog));
        }
        StartingAreas.Clear();
        foreach (var startingArea in ScenarioData.StartingAreas)
        {
            StartingAreas.Add(new StartingAreaSave(startingArea));
        }
        Objectives.Clear();
        foreach (var objective in ScenarioData.Objectives)
        {
            Objectives.Add(new ObjectiveSave(objective));
        }
        Boxes.Clear();
        foreach (var box in ScenarioData.Boxes)
        {
            Boxes.Add(new BoxSave(box));
        }
        Minefields.Clear();
        foreach (var minefield in ScenarioData.Minefields)
        {
            Minefields.Add(new MinefieldSave(minefield));
            // Besides recording the minefield, saving marks its hex as true in
            // MapManager.GridMinefield, so PrepareData also changes the map grid.
            MapManager.SetArray(MapManager.GridMinefield, minefield.Hex.Col, minefield.Hex.Row, true);
        }
        Bridges.Clear();
        foreach (var bridge in ScenarioData.Bridges)
        {
            Bridges.Add(new BridgeSave(bridge));
        }
        SupplySources.Clear();
        foreach (var supplySource in ScenarioData.SupplySources)
        {
            SupplySources.Add(new SupplySourceSave(supplySource));
        }
        Airfields.Clear();
        foreach (var airfield in ScenarioData.Airfields)
        {
            Airfields.Add(new AirfieldSave(airfield));
        }
        Formations.Clear();
        foreach (var formation in ScenarioData.Formations)
        {
            Formations.Add(new AIFormationSave(formation));
        }
        Groups.Clear();
        // Union joins active and inactive groups and drops duplicates. Sorting IsAxis descending
        // puts true first, so Axis groups come before Allied ones. LoadData numbers each side from
        // 1 in this order, so changing the sort changes group IDs after a load.
        foreach (var group in ScenarioData.Groups.Union(ScenarioData.GroupsInactive).OrderByDescending(x => x.IsAxis).ThenBy(x => x.Code).ToList())
        {
            Groups.Add(new GroupSave(group));
        }
        AirMissions.Clear();
        foreach (var airMission in ScenarioData.AirMissions)
        {
            AirMissions.Add(new AirMissionSave(airMission));
        }
        AirUnits.Clear();
        foreach (var airUnit in ScenarioData.AirUnits)
        {
            AirUnits.Add(new AirUnitSave(airUnit));
        }
        Units.Clear();
        foreach (var unit in ScenarioData.Units)
        {
            Units.Add(new UnitSave(unit));
        }
        // The AI script is captured from AIStratManager.Script at save time.
        Script = new AIScriptSave(AIStratManager.Script);

        return true;
    }

    // Loads data into ScenarioData
    public void LoadData(bool isPlayerAxis, AILevelType aiLevel, bool isMultiplayer)
    {
        // Counters go to zero first because InitializeOneStack takes stack IDs from
        // ScenarioData.NextStackId++ during this load. InitializeNextCounters at the end then
        // raises each counter past the loaded IDs.
        ResetNextCounters();

        // ScenarioData lists are emptied before the Create calls below add to them, so objects
        // from a previous scenario do not remain.
        ScenarioData.ClearLists();
        GameGlobal.ClearDynamicFolder();

        ScenarioData.ScenarioName = ScenarioName;
        ScenarioData.ScenarioMap = ScenarioMap;
        ScenarioData.GameStartTime = Util.ParseGameTime(GameStartTime, true, false);
        ScenarioData.GameEndTime = Util.ParseGameTime(GameEndTime, false, true);
        ScenarioData.GameTime = Util.ParseGameTime(GameTime, true, false);
        // Elapsed game time in seconds. For example, a start of 00:00:00 and a game time of
        // 06:30:00 on the same day give 23400.
        GameGlobal.GameTimeElapsed = (float)(ScenarioData.GameTime - ScenarioData.GameStartTime).TotalSeconds;
        ScenarioData.IsHistorical = IsHistorical;
        ScenarioData.IsOriginal = IsOriginal;
        ScenarioData.DifficultyAX = DifficultyAX;
        ScenarioData.DifficultyAL = DifficultyAL;
        ScenarioData.AIVariant = AIVariant;
        ScenarioData.AIGlobalVariableAX = AIGlobalVariableAX;
        ScenarioData.AIGlobalVariableAL = AIGlobalVariableAL;
        ScenarioData.Description = Description;
        ScenarioData.OrdersAX = OrdersAX;
        ScenarioData.OrdersAL = OrdersAL;
        ScenarioData.OddsAX = OddsAX;
        ScenarioData.OddsAL = OddsAL;
        ScenarioData.BorderHex1 = BorderHex1.Hex();
        ScenarioData.BorderHex2 = BorderHex2.Hex();
        IsPlayerAxis = isPlayerAxis;
        // Single player as Axis gives AX 1 and AL 0. Single player as Allied gives AX 0 and AL 1.
        // Multiplayer gives 1 to both sides.
        NumberOfPlayersAX = (isMultiplayer || isPlayerAxis) ? 1 : 0;
        NumberOfPlayersAL = (!isMultiplayer && isPlayerAxis) ? 0 : 1;
        AILevel = aiLevel;
        ScenarioData.IsPlayerAxis = IsPlayerAxis;
        ScenarioData.NumberOfPlayersAX = NumberOfPlayersAX;
        ScenarioData.NumberOfPlayersAL = NumberOfPlayersAL;
        ScenarioData.AILevel = AILevel;
        ScenarioData.AxisOffensive = AxisOffensive;
        ScenarioData.DefaultFireModeAX = DefaultFireModeAX;
        ScenarioData.DefaultFireModeAL = DefaultFireModeAL;
        ScenarioData.ScenarioWeatherToday = ScenarioWeatherToday;
        ScenarioData.ScenarioWeatherYesterday = ScenarioWeatherYesterday;
        ScenarioData.ScenarioWeatherTwoDaysAgo = ScenarioWeatherTwoDaysAgo;
        ScenarioData.AvailableMinefieldAX = AvailableMinefieldAX;
        ScenarioData.AvailableMinefieldAL = AvailableMinefieldAL;
        ScenarioData.InitialMinefieldRemovalsAX = InitialMinefieldRemovalsAX;
        ScenarioData.InitialMinefieldRemovalsAL = InitialMinefieldRemovalsAL;
        ScenarioData.AvailableBridgeAX = AvailableBridgeAX;
        ScenarioData.AvailableBridgeAL = AvailableBridgeAL;
        ScenarioData.AvailableBoxAX = AvailableBoxAX;
        ScenarioData.AvailableBoxAL = AvailableBoxAL;
        ScenarioData.AvailableSupplyDumpAX = AvailableSupplyDumpAX;
        ScenarioData.AvailableSupplyDumpAL = AvailableSupplyDumpAL;
        ScenarioData.DailySupplyBoostAX = DailySupplyBoostAX;
        ScenarioData.DailySupplyBoostAL = DailySupplyBoostAL;
        ScenarioData.CurrentSupplyBoostAX = CurrentSupplyBoostAX;
        ScenarioData.CurrentSupplyBoostAL = CurrentSupplyBoostAL;
        ScenarioData.DailyMineRemovalsAX = DailyMineRemovalsAX;
        ScenarioData.DailyMineRemovalsAL = DailyMineRemovalsAL;
        ScenarioData.CurrentMineRemovalsAX = CurrentMineRemovalsAX;
        ScenarioData.CurrentMineRemovalsAL = CurrentMineRemovalsAL;
        ScenarioData.DailyBridgeActionsAX = DailyBridgeActionsAX;
        ScenarioData.DailyBridgeActionsAL = DailyBridgeActionsAL;
        ScenarioData.CurrentBridgeActionsAX = CurrentBridgeActionsAX;
        ScenarioData.CurrentBridgeActionsAL = CurrentBridgeActionsAL;
        ScenarioData.AxisFuel = AxisFuel;
        // The saved date is joined with a space to the text of the sunrise time for the loaded
        // GameTime and parsed again, so the time of day comes from GetSunrise and not from the
        // save.
        ScenarioData.AxisFuelNextResupply = DateTime.Parse(AxisFuelNextResupply + " " + Util.GetSunrise(ScenarioData.GameTime).ToString());
        ScenarioData.ScoreAX = ScoreAX;
        ScenarioData.ScoreAL = ScoreAL;
        ScenarioData.StrengthLossGer_Infantry = StrengthLossGer_Infantry;
        ScenarioData.StrengthLossGer_Tank = StrengthLossGer_Tank;
        ScenarioData.StrengthLossGer_AntiTank = StrengthLossGer_AntiTank;
        ScenarioData.StrengthLossGer_Artillery = StrengthLossGer_Artillery;
        ScenarioData.StrengthLossIta_Infantry = StrengthLossIta_Infantry;
        ScenarioData.StrengthLossIta_Tank = StrengthLossIta_Tank;
        ScenarioData.StrengthLossIta_AntiTank = StrengthLossIta_AntiTank;
        ScenarioData.StrengthLossIta_Artillery = StrengthLossIta_Artillery;
        ScenarioData.StrengthLossBrit_Infantry = StrengthLossBrit_Infantry;
        ScenarioData.StrengthLossBrit_Tank = StrengthLossBrit_Tank;
        ScenarioData.StrengthLossBrit_AntiTank = StrengthLossBrit_AntiTank;
        ScenarioData.StrengthLossBrit_Artillery = StrengthLossBrit_Artillery;
        ScenarioData.AirStrikeLossAX_Infantry = AirStrikeLossAX_Infantry;
        ScenarioData.AirStrikeLossAX_Tank = AirStrikeLossAX_Tank;
        ScenarioData.AirStrikeLossAX_AntiTank = AirStrikeLossAX_AntiTank;
        ScenarioData.AirStrikeLossAX_Artillery = AirStrikeLossAX_Artillery;
        ScenarioData.AirStrikeLossAL_Infantry = AirStrikeLossAL_Infantry;
        ScenarioData.AirStrikeLossAL_Tank = AirStrikeLossAL_Tank;
        ScenarioData.AirStrikeLossAL_AntiTank = AirStrikeLossAL_AntiTank;
        ScenarioData.AirStrikeLossAL_Artillery = AirStrikeLossAL_Artillery;
        // The saved BattleMaps position is kept unless the game is at its start and no BattleMaps
        // items were saved; in that case both values become -1.
        if (!ScenarioData.IsGameStart() || BattleMapsItems.Count > 0)
        {
            ScenarioData.BattleMapsLastDay = BattleMapsLastDay;
            ScenarioData.BattleMapsLastIndex = BattleMapsLastIndex;
        }
        else
        {
            ScenarioData.BattleMapsLastDay = -1;
            ScenarioData.BattleMapsLastIndex = -1;
        }
        if (BattleMapsNextTimestamp != null)
        {
            // DateTime.Parse reads the yyyy-MM-dd HH:mm:ss text written by PrepareData.
            ScenarioData.BattleMapsNextTimestamp = DateTime.Parse(BattleMapsNextTimestamp);
        }
        else
        {
            ScenarioData.BattleMapsNextTimestamp = ScenarioData.GameStartTime;
        }
        // GetBattleMapsItems runs only when there are saved items. When there are none,
        // ScenarioData.BattleMapsItems is not assigned here.
        if (BattleMapsItems.Count > 0)
        {
            ScenarioData.BattleMapsItems = GetBattleMapsItems(this);
        }
        foreach (var gameDialogSave in GameDialogs)
        {
            // Dialogs, starting areas, objectives, airfields and units are added to ScenarioData
            // lists from the values Create returns. For boxes, minefields, bridges, supply
            // sources, air missions and groups, the return value is not collected here.
            ScenarioData.GameDialogs.Add(gameDialogSave.Create());
        }
        foreach (var startingAreaSave in StartingAreas)
        {
            ScenarioData.StartingAreas.Add(startingAreaSave.Create());
        }
        foreach (var objectiveSave in Objectives)
        {
            ScenarioData.Objectives.Add(objectiveSave.Create());
        }
        foreach (var boxSave in Boxes)
        {
            boxSave.Create();
        }
        foreach (var minefieldSave in Minefields)
        {
            minefieldSave.Create();
        }
        foreach (var bridgeSave in Bridges)
        {
            bridgeSave.Create();
        }
        foreach (var supplySourceSave in SupplySources)
        {
            supplySourceSave.Create();
        }
        foreach (var airfieldSave in Airfields)
        {
            ScenarioData.Airfields.Add(airfieldSave.Create());
        }
        foreach (var unitSave in Units)
        {
            // Units must be in ScenarioData.Units before InitializeStacks and InitializeUnits run,
            // because both read that list.
            ScenarioData.Units.Add(unitSave.Create());
        }
        // The saved groups are passed in so that units in the same hex share a stack only when the
        // same group lists them by name.
        InitializeStacks(Groups);
        InitializeUnits();
        // Formations are created after stacks and units are set up, and groups after formations.
        foreach (var formationSave in Formations)
        {
            ScenarioData.Formations.Add(formationSave.Create());
        }
        // Group IDs are renumbered from 1 separately for each side, in the order of the Groups
        // list. For example, [Axis A, Axis B, Allied C] gives 1, 2 and 1. The starting value of
        // groupId is overwritten on every pass.
        int nextAxisGroupId = 1;
        int nextAlliedGroupId = 1;
        int groupId = nextAxisGroupId;
        foreach (var groupSave in Groups)
        {
            groupId = groupSave.IsAxis ? nextAxisGroupId++ : nextAlliedGroupId++;
            groupSave.Create(groupId);
        }
        foreach (var airMissionSave in AirMissions)
        {
            airMissionSave.Create();
        }
        foreach (var airUnitSave in AirUnits)
        {
            ScenarioData.AirUnits.Add(airUnitSave.Create());
        }

        // Patch for missing group HQs
        foreach (var group in ScenarioData.Groups)
        {
            // Any group still without an HQ unit after loading gets one chosen by UpdateGroupHQ.
            if (group.HQUnit == null)
                UpdateGroupHQ(group);
        }

        // The counters are set only after every object exists, so each next ID is above all loaded
        // IDs.
        InitializeNextCounters();
        // Initialize unit model counters for all stacks
        foreach (var stack in ScenarioData.Stacks)
            UnitModel.ResetModelsCountersInHex(stack.HexCoord, true, true, true);
    }

    // Gets BattleMaps items, using day, index, item ID as keys
    public static List<BattleMapsItem> GetBattleMapsItems(ScenarioSave scenarioSave)
    {
        // Builds a full list with one entry per known item ID for every slot, from day 0 index 0
        // up to BattleMapsLastDay and BattleMapsLastIndex. Where no saved entry exists, it repeats
        // the item's last known hex.
        var battleMapsItems = new List<BattleMapsItem>();

        // This re-sort also changes the order of the caller's list, leaving it sorted by Day,
        // Index, ItemId.
        scenarioSave.BattleMapsItems = scenarioSave.BattleMapsItems.OrderBy(x => x.Day).ThenBy(x => x.Index).ThenBy(x => x.ItemId).ToList();

        // Use a copy of BattleMapsItems, with starting items only
        var battleMapsCopyItems = new List<BattleMapsItemSave>();
        // The day 0, index 0 entries define the set of items and their starting hexes. They are
        // the same objects as in the saved list, so later hex updates change those saved entries
        // too.
        foreach (var battleMapsItem in scenarioSave.BattleMapsItems)
        {
            if (battleMapsItem.Day == 0 && battleMapsItem.Index == 0)
            {
                battleMapsCopyItems.Add(battleMapsItem);
            }
        }
        // Items are matched to groups through ItemId and GroupId. A group with no starting entry
        // gets a day 0, index 0 entry at GameGlobal.NullHex, so every group has a column in the
        // output.
        foreach (var groupSave in scenarioSave.Groups)
        {
            if (!battleMapsCopyItems.Where(x => x.ItemId == groupSave.GroupId).Any())
            {
                battleMapsCopyItems.Add(new BattleMapsItemSave(new BattleMapsItem(0, 0, groupSave.GroupId, GameGlobal.NullHex)));
            }
        }
        // Ordering by ItemId matches the ItemId order within each slot of the sorted saved list.
        // This lets one cursor, battleMapsItemSaveIndex, walk the saved list and the slots in
        // step.
        battleMapsCopyItems = battleMapsCopyItems.OrderBy(x => x.ItemId).ToList();

        int battleMapsItemSaveIndex = 0;
        for (int d = 0; d <= scenarioSave.BattleMapsLastDay; d++)
        {
            // Each day has indexes 0 to 3, except the last day, which stops at
            // BattleMapsLastIndex. For example, LastDay 1, LastIndex 2 and three items give 4×3 +
            // 3×3 = 21 entries.
            int j = 3;
            if (d == scenarioSave.BattleMapsLastDay) // Max item index on last day
            {
                j = scenarioSave.BattleMapsLastIndex;
            }
            for (int i = 0; i <= j; i++)
            {
                for (int k = 0; k < battleMapsCopyItems.Count; k++)
                {
                    var battleMapsItemSave1 = battleMapsCopyItems[k]; // Previous reference
                    BattleMapsItemSave battleMapsItemSave2 = null; // Next reference
                    if (battleMapsItemSaveIndex < scenarioSave.BattleMapsItems.Count)
                    {
                        battleMapsItemSave2 = scenarioSave.BattleMapsItems[battleMapsItemSaveIndex];
                    }
                    // The day and index digits are joined into one number, so day 1 index 2
                    // becomes 12 and day 0 index 3 becomes 3. If the saved entry at the cursor
                    // belongs to a slot already passed, expansion stops and the list built so far
                    // is returned.
                    if (battleMapsItemSave2 != null && int.Parse(battleMapsItemSave2.Day.ToString() + battleMapsItemSave2.Index.ToString()) < int.Parse(d.ToString() + i.ToString()))
                    {
                        return battleMapsItems; // Cannot keep going, as BattleMaps items are not ordered by day/index; just return (should not happen)
                    }
                    // A saved entry is used only when its day, index and item ID all match the
                    // current slot and item. Its hex then becomes the item's carried hex, and the
                    // cursor moves to the next saved entry.
                    if ((battleMapsItemSave2 != null) && (battleMapsItemSave2.Day == d) && (battleMapsItemSave2.Index == i) && (battleMapsItemSave2.ItemId == battleMapsItemSave1.ItemId))
                    {
                        battleMapsItems.Add(battleMapsItemSave2.Create());
                        battleMapsItemSave1.Hex = battleMapsItemSave2.Hex;
                        battleMapsItemSaveIndex++;
                    }
                    else
                    {
                        // With no matching saved entry, the item stays where it last was, so a
                        // slot is filled even when nothing changed there.
                        battleMapsItems.Add(new BattleMapsItem(d, i, battleMapsItemSave1.ItemId, battleMapsItemSave1.Hex.Hex()));
                    }
                }
            }
        }

        return battleMapsItems;
    }

    // Updates the HQ unit for the specified group
    public static void UpdateGroupHQ(Group group)
    {
        // The HQ is chosen from scratch: it is cleared first and stays null if the group's stacks
        // hold no units.
        group.HQUnit = null;
        foreach (var stack in group.Stacks)
        {
            foreach (var unit in stack.Units)
            {
                // Stacks and units are searched in list order, and the first artillery unit found
                // wins.
                if (unit.TypeOfUnit == UnitType.Artillery)
                {
                    group.HQUnit = unit;
                    return;
                }
            }
        }
        // With no artillery, the first unit of the first non-empty stack is chosen.
        foreach (var stack in group.Stacks)
        {
            foreach (var unit in stack.Units)
            {
                group.HQUnit = unit;
                return;
            }
        }
    }

    // Recalculates the scenario when loaded
    public void RecalculateScenario()
    {
        // Score and loss tallies in ScenarioData are zeroed only at the game start; during a game
        // they keep their loaded values. The fields of this object are not changed.
        if (ScenarioData.IsGameStart())
        {
            ScenarioData.ScoreAX = 0;
            ScenarioData.ScoreAL = 0;
            ScenarioData.StrengthLossGer_Infantry = 0;
            ScenarioData.StrengthLossGer_Tank = 0;
            ScenarioData.StrengthLossGer_AntiTank = 0;
            ScenarioData.StrengthLossGer_Artillery = 0;
            ScenarioData.StrengthLossIta_Infantry = 0;
            ScenarioData.StrengthLossIta_Tank = 0;
            ScenarioData.StrengthLossIta_AntiTank = 0;
            ScenarioData.StrengthLossIta_Artillery = 0;
            ScenarioData.StrengthLossBrit_Infantry = 0;
            ScenarioData.StrengthLossBrit_Tank = 0;
            ScenarioData.StrengthLossBrit_AntiTank = 0;
            ScenarioData.StrengthLossBrit_Artillery = 0;
            ScenarioData.AirStrikeLossAX_Infantry = 0;
            ScenarioData.AirStrikeLossAX_Tank = 0;
            ScenarioData.AirStrikeLossAX_AntiTank = 0;
            ScenarioData.AirStrikeLossAX_Artillery = 0;
            ScenarioData.AirStrikeLossAL_Infantry = 0;
            ScenarioData.AirStrikeLossAL_Tank = 0;
            ScenarioData.AirStrikeLossAL_AntiTank = 0;
            ScenarioData.AirStrikeLossAL_Artillery = 0;
        }
    }

    // Initializes stacks
    public static void InitializeStacks(List<GroupSave> groupSaveList)
    {
        // Only active and inactive units get stacks; surrendered and destroyed units are left out.
        var activeUnits = ScenarioData.Units.Where(x => x.State == UnitState.Active || x.State == UnitState.Inactive).ToList();
        foreach (var unit in activeUnits)
        {
            InitializeOneStack(unit, true, groupSaveList);
        }
    }

    // Initializes one stack
    public static void InitializeOneStack(Unit unit, bool checkSameHex, List<GroupSave> groupSaveList)
    {
        // With checkSameHex true, the unit tries to join the stack Util.NextStackInHex gives for
        // its hex. With false, no stack is looked up, so a new stack is always made.
        var stack = checkSameHex ? Util.NextStackInHex(null, unit.Hex, false, null) : null;
        // A stack is joined only when neither its first unit nor the new unit is in rout.
        if ((stack != null) && !stack.Units[0].InRout && !unit.InRout)
        {
            // If the groups differ or AddUnit refuses the unit, the call repeats with checkSameHex
            // false. That second call always makes a new stack, so the recursion is at most one
            // level deep.
            if (!IsSameGroup(stack, unit, groupSaveList) || !stack.AddUnit(unit))
            {
                InitializeOneStack(unit, false, groupSaveList);
            }
        }
        else
        {
            // The stack ID comes from the counter that LoadData zeroed, so stacks get IDs 0, 1, 2
            // and so on in unit order.
            var newStack = Stack.CreateStack(ScenarioData.NextStackId++, unit, unit.transform.position, null);
            // Copy temporary paths
            if (unit.TempMovePathHex != null && unit.TempMovePathHex.Count > 0)
            {
                if (newStack.MovePath == null || newStack.MovePath.Count == 0)
                {
                    // The temporary paths are copied with ToList, so the new stack does not share
                    // the unit's list. They are used only when the new stack has no path of its
                    // own. A unit that joins an existing stack does not pass on its temporary
                    // paths.
                    newStack.MovePathHex = unit.TempMovePathHex.ToList();
                    newStack.MovePath = Util.HexListToPositions(newStack.MovePathHex, GameGlobal.LandMap);
                }
            }
            if (unit.TempPlannedPathHex != null && unit.TempPlannedPathHex.Count > 0)
            {
                if (newStack.PlannedPath == null || newStack.PlannedPath.Count == 0)
                {
                    newStack.PlannedPathHex = unit.TempPlannedPathHex.ToList();
                    newStack.PlannedPath = Util.HexListToPositions(newStack.PlannedPathHex, GameGlobal.LandMap);
                }
            }
            // Move progress is copied whether or not any path was copied.
            newStack.MoveProgress = unit.TempMoveProgress;
        }
    }

    // Checks if the stack and the unit are in the same group
    private static bool IsSameGroup(Stack stack, Unit unit, List<GroupSave> groupSaveList)
    {
        if (groupSaveList != null)
        {
            // The stack's first unit stands for the whole stack.
            var gsaveStack = FindGroupSave(stack.Units[0], groupSaveList);
            var gsaveUnit = FindGroupSave(unit, groupSaveList);
            // GroupSave records are compared as references. Two units that no saved group lists
            // both give null and so count as the same group.
            return gsaveStack == gsaveUnit;
        }
        else
        {
            // Without saved groups, membership is decided by the GroupName text.
            return stack.Units[0].GroupName == unit.GroupName;
        }
    }

    // Finds group save for specified unit
    private static GroupSave FindGroupSave(Unit unit, List<GroupSave> groupSaveList)
    {
        if (groupSaveList != null)
        {
            // Linear search by unit name. If a name appears in several groups, the first group in
            // the list wins.
            foreach (var groupSave in groupSaveList)
            {
                var unitNames = groupSave.UnitNames;
                foreach (var unitName in unitNames)
                {
                    if (unitName == unit.UnitName)
                    {
                        return groupSave;
                    }
                }
            }
        }
        return null;
    }

    // Initializes units
    private static void InitializeUnits()
    {
        foreach (var unit in ScenarioData.Units)
        {
            InitializeOneUnit(unit);
        }
    }

    // Initializes one unit
    public static void InitializeOneUnit(Unit unit)
    {
        // In the scenario editor, every unit goes to the active list whatever its state.
        if (GameGlobal.State == GameState.ScenarioEditor || unit.State == UnitState.Active)
        {
            // The Contains check prevents duplicates on repeated calls. Removing the unit from the
            // other three lists keeps it in exactly one state list. A unit whose state matches
            // none of the four branches is left where it was.
            if (!ScenarioData.UnitsActive.Contains(unit))
            {
                ScenarioData.UnitsActive.Add(unit);
            }
            ScenarioData.UnitsInactive.Remove(unit);
            ScenarioData.UnitsSurrendered.Remove(unit);
            ScenarioData.UnitsDestroyed.Remove(unit);
        }
        else if (unit.State == UnitState.Inactive)
        {
            if (!ScenarioData.UnitsInactive.Contains(unit))
            {
                ScenarioData.UnitsInactive.Add(unit);
            }
            ScenarioData.UnitsActive.Remove(unit);
            ScenarioData.UnitsSurrendered.Remove(unit);
            ScenarioData.UnitsDestroyed.Remove(unit);
        }
        else if (unit.State == UnitState.Surrendered)
        {
            if (!ScenarioData.UnitsSurrendered.Contains(unit))
            {
                ScenarioData.UnitsSurrendered.Add(unit);
            }
            ScenarioData.UnitsActive.Remove(unit);
            ScenarioData.UnitsInactive.Remove(unit);
            ScenarioData.UnitsDestroyed.Remove(unit);
        }
        else if (unit.State == UnitState.Destroyed)
        {
            if (!ScenarioData.UnitsDestroyed.Contains(unit))
            {
                ScenarioData.UnitsDestroyed.Add(unit);
            }
            ScenarioData.UnitsActive.Remove(unit);
            ScenarioData.UnitsInactive.Remove(unit);
            ScenarioData.UnitsSurrendered.Remove(unit);
        }
    }

    // Resets next counters
    private static void ResetNextCounters()
    {
        // All counters go to zero so that InitializeNextCounters can take the maximum of the
        // loaded IDs starting from zero.
        ScenarioData.NextAirMissionId = 0;
        ScenarioData.NextAirUnitId = 0;
        ScenarioData.NextBoxId = 0;
        ScenarioData.NextBridgeId = 0;
        ScenarioData.NextFormationId = 0;
        ScenarioData.NextExplosionId = 0;
        ScenarioData.NextExplosionFlakId = 0;
        ScenarioData.NextGroupId = 0;
        ScenarioData.NextMinefieldId = 0;
        ScenarioData.NextObjectiveId = 0;
        ScenarioData.NextStackId = 0;
        ScenarioData.NextSupplySourceId = 0;
        ScenarioData.NextAirfieldId = 0;
        ScenarioData.NextUnitId = 0;
    }

    // Initialize next counters
    private static void InitializeNextCounters()
    {
        // Each counter becomes the highest loaded ID plus one, and 1 when the list is empty. For
        // example, boxes with IDs 2 and 7 give a NextBoxId of 8. The counter's current value is
        // the starting maximum, so a counter is never lowered.
        foreach (var airMission in ScenarioData.AirMissions)
        {
            if (airMission.AirMissionId > ScenarioData.NextAirMissionId)
                ScenarioData.NextAirMissionId = airMission.AirMissionId;
        }
        ScenarioData.NextAirMissionId++; // Last ID plus 1

        foreach (var airUnit in ScenarioData.AirUnits)
        {
            if (airUnit.AirUnitId > ScenarioData.NextAirUnitId)
                ScenarioData.NextAirUnitId = airUnit.AirUnitId;
        }
        ScenarioData.NextAirUnitId++;

        foreach (var box in ScenarioData.Boxes)
        {
            if (box.BoxId > ScenarioData.NextBoxId)
                ScenarioData.NextBoxId = box.BoxId;
        }
        ScenarioData.NextBoxId++;

        foreach (var bridge in ScenarioData.Bridges)
        {
            if (bridge.BridgeId > ScenarioData.NextBridgeId)
                ScenarioData.NextBridgeId = bridge.BridgeId;
        }
        ScenarioData.NextBridgeId++;

        foreach (var formation in ScenarioData.Formations)
        {
            if (formation.FormationId > ScenarioData.NextFormationId)
                ScenarioData.NextFormationId = formation.FormationId;
        }
        ScenarioData.NextFormationId++;

        foreach (var explosion in ScenarioData.Explosions)
        {
            if (explosion.ExplosionId > ScenarioData.NextExplosionId)
                ScenarioData.NextExplosionId = explosion.ExplosionId;
        }
        ScenarioData.NextExplosionId++;

        // Both active and inactive groups are scanned, so a new group never reuses an inactive
        // group's ID.
        foreach (var group in ScenarioData.Groups)
        {
            if (group.GroupId > ScenarioData.NextGroupId)
                ScenarioData.NextGroupId = group.GroupId;
        }
        foreach (var group in ScenarioData.GroupsInactive)
        {
            if (group.GroupId > ScenarioData.NextGroupId)
                ScenarioData.NextGroupId = group.GroupId;
        }
        ScenarioData.NextGroupId++;

        foreach (var minefield in ScenarioData.Minefields)
        {
            if (minefield.MinefieldId > ScenarioData.NextMinefieldId)
                ScenarioData.NextMinefieldId = minefield.MinefieldId;
        }
        ScenarioData.NextMinefieldId++;

        foreach (var objective in ScenarioData.Objectives)
        {
            if (objective.ObjectiveId > ScenarioData.NextObjectiveId)
                ScenarioData.NextObjectiveId = objective.ObjectiveId;
        }
        ScenarioData.NextObjectiveId++;

        // NextStackId already stands past the stacks made during this load. For example, five new
        // stacks with IDs 0 to 4 leave it at 5, and this step then makes it 6.
        foreach (var stack in ScenarioData.Stacks)
        {
            if (stack.StackId > ScenarioData.NextStackId)
                ScenarioData.NextStackId = stack.StackId;
        }
        // Inactive stacks are included for the same reason as inactive groups.
        foreach (var stack in ScenarioData.StacksInactive)
        {
            if (stack.StackId > ScenarioData.NextStackId)
                ScenarioData.NextStackId = stack.StackId;
        }
        ScenarioData.NextStackId++;

        foreach (var supplySource in ScenarioData.SupplySources)
        {
            if (supplySource.SupplySourceId > ScenarioData.NextSupplySourceId)
                ScenarioData.NextSupplySourceId = supplySource.SupplySourceId;
        }
        ScenarioData.NextSupplySourceId++;

        foreach (var airfield in ScenarioData.Airfields)
        {
            if (airfield.AirfieldId > ScenarioData.NextAirfieldId)
                ScenarioData.NextAirfieldId = airfield.AirfieldId;
        }
        ScenarioData.NextAirfieldId++;

        foreach (var unit in ScenarioData.Units)
        {
            if (unit.UnitId > ScenarioData.NextUnitId)
                ScenarioData.NextUnitId = unit.UnitId;
        }
        ScenarioData.NextUnitId++;
    }
}
