/*
 * Holds the full state of one running scenario in static members that any code can reach:
 * settings, per-side allowances and counters, score, loss totals, id counters and the lists of map
 * objects. Most settable values sit behind properties whose setters call
 * GameGlobal.AddMultiplayerCycle. Settings and id counters queue a Data_ScenarioDataOccasional
 * message, while time, fuel, score and strength losses queue a Data_ScenarioDataFrequent one. Side
 * helpers take an isAxis flag and route to the AX member when it is true and the AL member
 * otherwise. ValidateScenario checks loaded data before play and stops at the first problem.
 * ClearLists destroys and empties every object list and the GameGlobal pools once a scenario is
 * left.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class for holding all Stacks, Units, Groups, and AirUnits.
/// Contains global lists and an inactive Stacks list of units not on the map.
/// Static class - accessible from any code. Using statement not needed
/// </summary>
public static class ScenarioData
{
    // Multiplayer network messages
    public static ScenarioSave SaveData = null;

    // External data
    public static List<BattleMapsItem> BattleMapsItems = new List<BattleMapsItem>();
    /// <summary>
    /// Like BattleMapsItems, these lists are never filled in this class. ClearLists only empties
    /// them and makes no destroy call on their items.
    /// </summary>
    public static List<GameDialog> GameDialogs = new List<GameDialog>();
    public static List<StartingArea> StartingAreas = new List<StartingArea>();

    // Private values
    private static int gameSpeed = 32;
    /// <summary>
    /// Private backing fields for the properties further down. Writing a field directly skips the
    /// setter, so no multiplayer message is queued for that change.
    /// </summary>
    private static WeGoTurn weGoDuration = WeGoTurn.Hour;
    private static bool weGoTurnActive = false;
    /// <summary>
    /// Counters holding the next id for each object kind. Their setters queue an Occasional message
    /// on every assignment. ValidateScenario rejects repeated ids among air missions, air units,
    /// boxes, bridges, groups, minefields, objectives, supply sources and units, but it does not
    /// check the airfield, explosion, formation or stack counters.
    /// </summary>
    private static int nextAirMissionId = 0;
    private static int nextAirUnitId = 0;
    private static int nextBoxId = 0;
    private static int nextBridgeId = 0;
    private static int nextFormationId = 0;
    private static int nextExplosionId = 0;
    private static int nextExplosionFlakId = 0;
    private static int nextExplosionAirplaneId = 0;
    private static int nextGroupId = 0;
    private static int nextMinefieldId = 0;
    private static int nextObjectiveId = 0;
    private static int nextStackId = 0;
    private static int nextSupplySourceId = 0;
    private static int nextAirfieldId = 0;
    private static int nextUnitId = 0;

    // Scenario info
    public static string ScenarioName;
    public static int ScenarioMap;
    /// <summary>
    /// ValidateScenario requires GameEndTime to be strictly later than GameStartTime. DayOfBattle
    /// and TotalDays use only the date part of these values.
    /// </summary>
    public static DateTime GameStartTime;
    public static DateTime GameEndTime;
    /// <summary>
    /// Read and written through GameTime, whose setter queues a Frequent message only when the hour
    /// or minute differs from the stored value.
    /// </summary>
    private static DateTime gameTime;
    public static bool IsHistorical;
    public static bool IsOriginal;
    public static ScenarioDifficulty DifficultyAX;
    public static ScenarioDifficulty DifficultyAL;
    public static string AIVariant;
    public static string AIGlobalVariableAX;
    public static string AIGlobalVariableAL;
    public static string Description;
    public static string OrdersAX;
    public static string OrdersAL;
    /// <summary>
    /// When BorderHex1 equals BorderHex2, no area border is enforced. Otherwise ValidateScenario
    /// needs BorderHex1.Col below BorderHex2.Col and BorderHex1.Row above BorderHex2.Row, and every
    /// unit must lie inside the box. With (2,30) and (40,5), a unit at (10,12) passes and one at
    /// (10,31) fails.
    /// </summary>
    public static HexCoordinates BorderHex1;
    public static HexCoordinates BorderHex2;
    public static bool IsPlayerAxis;
    /// <summary>
    /// A count of zero makes that side AI in IsAI. IsMultiplayer needs exactly one on each side.
    /// </summary>
    public static int NumberOfPlayersAX;
    public static int NumberOfPlayersAL;
    public static AILevelType AILevel;
    public static bool AxisOffensive;

    // Scenario settings that can change during scenario
    private static FireModeType defaultFireModeAX;
    /// <summary>
    /// The AX and AL pairs from here on are read per side by the isAxis helpers in the Methods
    /// region.
    /// </summary>
    private static FireModeType defaultFireModeAL;
    private static WeatherType scenarioWeatherToday;
    private static WeatherType scenarioWeatherYesterday;
    private static WeatherType scenarioWeatherTwoDaysAgo;
    private static int availableMinefieldAX;
    private static int availableMinefieldAL;
    private static int initialMinefieldRemovalsAX;
    private static int initialMinefieldRemovalsAL;
    private static int availableBridgeAX;
    private static int availableBridgeAL;
    private static int availableBoxAX;
    private static int availableBoxAL;
    private static int availableSupplyDumpAX;
    private static int availableSupplyDumpAL;
    /// <summary>
    /// The Daily values are plain public fields, so writing them queues no message. The Current
    /// counterparts are private and change through properties that do queue one.
    /// </summary>
    public static int DailySupplyBoostAX;
    public static int DailySupplyBoostAL;
    private static int currentSupplyBoostAX;
    private static int currentSupplyBoostAL;
    public static int DailyMineRemovalsAX;
    public static int DailyMineRemovalsAL;
    private static int currentMineRemovalsAX;
    private static int currentMineRemovalsAL;
    public static int DailyBridgeActionsAX;
    public static int DailyBridgeActionsAL;
    private static int currentBridgeActionsAX;
    private static int currentBridgeActionsAL;

    // Axis fuel reserve
    private static float axisFuel;
    /// <summary>
    /// Only the AX side has a fuel reserve and resupply time in this class.
    /// </summary>
    private static DateTime axisFuelNextResupply;

    // AI battle odds
    public static int OddsAX = 50;
    /// <summary>
    /// Public fields that both start at 50. They have no property, so changing them queues no
    /// network message.
    /// </summary>
    public static int OddsAL = 50;

    // Scenario score
    private static int scoreAX;
    /// <summary>
    /// Changed through ScoreAX and ScoreAL, which queue a Frequent message whenever the value
    /// differs.
    /// </summary>
    private static int scoreAL;

    // Scenario strength change lost
    private static float strengthLossGer_Infantry;
    /// <summary>
    /// Running totals that AddStrengthLoss fills per country and unit type. Their setters queue a
    /// Frequent message only when the whole-number ceiling of the total changes.
    /// </summary>
    private static float strengthLossGer_Tank;
    private static float strengthLossGer_AntiTank;
    private static float strengthLossGer_Artillery;

    private static float strengthLossIta_Infantry;
    private static float strengthLossIta_Tank;
    private static float strengthLossIta_AntiTank;
    private static float strengthLossIta_Artillery;

    private static float strengthLossBrit_Infantry;
    private static float strengthLossBrit_Tank;
    private static float strengthLossBrit_AntiTank;
    private static float strengthLossBrit_Artillery;

    /// <summary>
    /// Filled by AddAirStrikeLoss. Germany and Italy both add into the AX set and Britain into the
    /// AL set. These are public fields, so updates queue no message.
    /// </summary>
    public static float AirStrikeLossAX_Infantry;
    public static float AirStrikeLossAX_Tank;
    public static float AirStrikeLossAX_AntiTank;
    public static float AirStrikeLossAX_Artillery;

    public static float AirStrikeLossAL_Infantry;
    public static float AirStrikeLossAL_Tank;
    public static float AirStrikeLossAL_AntiTank;
    public static float AirStrikeLossAL_Artillery;

    // Ready for display to screen on next frame
    public static int BattleMapsLastDay = 0;
    public static int BattleMapsLastIndex = 0;
    /// <summary>
    /// Set once during type initialization, while gameTime still holds its default DateTime value.
    /// It therefore starts at DateTime.MinValue and does not follow later GameTime assignments by
    /// itself.
    /// </summary>
    public static DateTime BattleMapsNextTimestamp = ScenarioData.GameTime;

    // Active stack pool for frequent use
    public static StackList Stacks = new StackList();
    /// <summary>
    /// GetUnitStack searches Stacks first and StacksInactive second. ClearStacks destroys both
    /// lists and GameGlobal.StackPool.
    /// </summary>
    public static StackList StacksInactive = new StackList();

    // Groups are created at start of scenario, and destroyed at or prior to scenario end
    public static GroupList Groups = new GroupList();
    /// <summary>
    /// ClearGroups empties both lists without any destroy call. ValidateScenario looks only at
    /// Groups: it needs at least one group per side and at least one stack in each group.
    /// </summary>
    public static GroupList GroupsInactive = new GroupList();

    // AirMissions are reused by simulation AirUnits
    public static AirMissionList AirMissions = new AirMissionList();

    // AirUnits are created before each scenario from database
    public static AirUnitList AirUnits = new AirUnitList();

    // Units are created from database each scenario
    // Units are active or inactive, and sometimes destroyed or surrendered
    public static UnitList Units = new UnitList();
    /// <summary>
    /// ValidateScenario checks only Units. ClearUnits runs Unit.DestroyUnit over Units and then
    /// over each state list in turn before emptying them.
    /// </summary>
    public static UnitList UnitsActive = new UnitList();
    public static UnitList UnitsInactive = new UnitList();
    public static UnitList UnitsDestroyed = new UnitList();
    public static UnitList UnitsSurrendered = new UnitList();

    // Stack data loaded from xml
    public static ObjectiveList Objectives = new ObjectiveList();
    /// <summary>
    /// Each of these kinds may have at most one object per hex, checked in ValidateScenario. All
    /// except Airfields must also have unique ids.
    /// </summary>
    public static BoxList Boxes = new BoxList();
    public static MinefieldList Minefields = new MinefieldList();
    public static BridgeList Bridges = new BridgeList();
    public static SupplySourceList SupplySources = new SupplySourceList();
    public static AirfieldList Airfields = new AirfieldList();

    // Explosions
    public static ExplosionList Explosions = new ExplosionList();

    // List of active Formations
    public static List<AIFormation> Formations = new List<AIFormation>();

    // Public get/set opertions
    public static int GameSpeed
    {
        // The backing field starts at 32. The setter queues an Occasional message only when the
        // new value differs, then stores the value either way. Most properties below follow this
        // pattern.
        get => gameSpeed;
        set
        {
            if (gameSpeed != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            gameSpeed = value;
        }
    }
    public static WeGoTurn WeGoDuration
    {
        get => weGoDuration;
        set
        {
            if (weGoDuration != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            weGoDuration = value;
        }
    }
    /// <summary>
    /// When the flag flips, the current gameTime is written straight into weGoStartTime, bypassing
    /// the WeGoStartTime setter. The single Occasional message queued in this branch is the only
    /// one sent for both changes, and setting the same value again does nothing.
    /// </summary>
    public static bool WeGoTurnActive
    {
        get => weGoTurnActive;
        set
        {
            if (weGoTurnActive != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
                weGoStartTime = gameTime;
            }

            weGoTurnActive = value;
        }
    }
    private static DateTime weGoStartTime;
    /// <summary>
    /// Also settable directly. In that case it queues its own Occasional message when the time
    /// differs.
    /// </summary>
    public static DateTime WeGoStartTime
    {
        get => weGoStartTime;
        set
        {
            if (weGoStartTime != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            weGoStartTime = value;
        }
    }
    /// <summary>
    /// Unlike the settings properties, every id counter setter queues an Occasional message without
    /// comparing values. For example, NextAirMissionId++ queues one message per increment, and so
    /// does assigning the current value again.
    /// </summary>
    public static int NextAirMissionId
    {
        get => nextAirMissionId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextAirMissionId = value;
        }
    }
    public static int NextAirUnitId
    {
        get => nextAirUnitId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextAirUnitId = value;
        }
    }
    public static int NextBoxId
    {
        get => nextBoxId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextBoxId = value;
        }
    }
    public static int NextBridgeId
    {
        get => nextBridgeId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextBridgeId = value;
        }
    }
    public static int NextFormationId
    {
        get => nextFormationId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextFormationId = value;
        }
    }
    public static int NextExplosionId
    {
        get => nextExplosionId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextExplosionId = value;
        }
    }
    public static int NextExplosionFlakId
    {
        get => nextExplosionFlakId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextExplosionFlakId = value;
        }
    }
    public static int NextExplosionAirplaneId
    {
        get => nextExplosionAirplaneId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextExplosionAirplaneId = value;
        }
    }
    public static int NextGroupId
    {
        get => nextGroupId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextGroupId = value;
        }
    }
    public static int NextMinefieldId
    {
        get => nextMinefieldId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextMinefieldId = value;
        }
    }
    public static int NextObjectiveId
    {
        get => nextObjectiveId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextObjectiveId = value;
        }
    }
    public static int NextStackId
    {
        get => nextStackId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextStackId = value;
        }
    }
    public static int NextSupplySourceId
    {
        get => nextSupplySourceId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextSupplySourceId = value;
        }
    }
    public static int NextAirfieldId
    {
        get => nextAirfieldId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextAirfieldId = value;
        }
    }
    public static int NextUnitId
    {
        get => nextUnitId;
        set
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            nextUnitId = value;
        }
    }
    public static DateTime GameTime
    {
        get => gameTime;
        set
        {
            // Only the Hour and Minute parts are compared, so seconds never trigger a message.
            // Going from 10:15:00 to 10:15:40 queues nothing, while 10:15:40 to 10:16:00 queues
            // one Frequent message.
            if (gameTime.Minute != value.Minute || gameTime.Hour != value.Hour)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            gameTime = value;
        }
    }
    /// <summary>
    /// Counts calendar days and ignores time of day, starting at 1. With a start at 1 May 06:00 and
    /// GameTime at 3 May 02:00, the difference is 2 days plus 1, giving 3.
    /// </summary>
    public static int DayOfBattle => (GameTime.Date - GameStartTime.Date).Days + 1;
    /// <summary>
    /// Inclusive day count on the same basis. A start on 1 May and an end on 4 May at any hour give
    /// 3 + 1 = 4.
    /// </summary>
    public static int TotalDays => (GameEndTime.Date - GameStartTime.Date).Days + 1;
    public static FireModeType DefaultFireModeAX
    {
        get => defaultFireModeAX;
        set
        {
            if (defaultFireModeAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            defaultFireModeAX = value;
        }
    }
    public static FireModeType DefaultFireModeAL
    {
        get => defaultFireModeAL;
        set
        {
            if (defaultFireModeAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            defaultFireModeAL = value;
        }
    }
    /// <summary>
    /// The three weather days are independent properties. Nothing in this class moves today's
    /// weather into yesterday's, so callers that advance days must set each one.
    /// </summary>
    public static WeatherType ScenarioWeatherToday
    {
        get => scenarioWeatherToday;
        set
        {
            if (scenarioWeatherToday != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            scenarioWeatherToday = value;
        }
    }
    public static WeatherType ScenarioWeatherYesterday
    {
        get => scenarioWeatherYesterday;
        set
        {
            if (scenarioWeatherYesterday != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            scenarioWeatherYesterday = value;
        }
    }
    public static WeatherType ScenarioWeatherTwoDaysAgo
    {
        get => scenarioWeatherTwoDaysAgo;
        set
        {
            if (scenarioWeatherTwoDaysAgo != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            scenarioWeatherTwoDaysAgo = value;
        }
    }
    /// <summary>
    /// Allowances below each queue an Occasional message when they change. Bridges, boxes and
    /// supply dumps are also adjusted by delta through the Update helpers further down.
    /// </summary>
    public static int AvailableMinefieldAX
    {
        get => availableMinefieldAX;
        set
        {
            if (availableMinefieldAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableMinefieldAX = value;
        }
    }
    public static int AvailableMinefieldAL
    {
        get => availableMinefieldAL;
        set
        {
            if (availableMinefieldAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableMinefieldAL = value;
        }
    }
    public static int InitialMinefieldRemovalsAX
    {
        get => initialMinefieldRemovalsAX;
        set
        {
            if (initialMinefieldRemovalsAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            initialMinefieldRemovalsAX = value;
        }
    }
    public static int InitialMinefieldRemovalsAL
    {
        get => initialMinefieldRemovalsAL;
        set
        {
            if (initialMinefieldRemovalsAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            initialMinefieldRemovalsAL = value;
        }
    }
    public static int AvailableBridgeAX
    {
        get => availableBridgeAX;
        set
        {
            if (availableBridgeAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableBridgeAX = value;
        }
    }
    public static int AvailableBridgeAL
    {
        get => availableBridgeAL;
        set
        {
            if (availableBridgeAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableBridgeAL = value;
        }
    }
    public static int AvailableBoxAX
    {
        get => availableBoxAX;
        set
        {
            if (availableBoxAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableBoxAX = value;
        }
    }
    public static int AvailableBoxAL
    {
        get => availableBoxAL;
        set
        {
            if (availableBoxAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableBoxAL = value;
        }
    }
    public static int AvailableSupplyDumpAX
    {
        get => availableSupplyDumpAX;
        set
        {
            if (availableSupplyDumpAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableSupplyDumpAX = value;
        }
    }
    public static int AvailableSupplyDumpAL
    {
        get => availableSupplyDumpAL;
        set
        {
            if (availableSupplyDumpAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            availableSupplyDumpAL = value;
        }
    }
    /// <summary>
    /// The Current counters are changed by the Update helpers, which add a delta through these
    /// setters. A zero delta therefore queues nothing.
    /// </summary>
    public static int CurrentSupplyBoostAX
    {
        get => currentSupplyBoostAX;
        set
        {
            if (currentSupplyBoostAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentSupplyBoostAX = value;
        }
    }
    public static int CurrentSupplyBoostAL
    {
        get => currentSupplyBoostAL;
        set
        {
            if (currentSupplyBoostAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentSupplyBoostAL = value;
        }
    }
    public static int CurrentMineRemovalsAX
    {
        get => currentMineRemovalsAX;
        set
        {
            if (currentMineRemovalsAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentMineRemovalsAX = value;
        }
    }
    public static int CurrentMineRemovalsAL
    {
        get => currentMineRemovalsAL;
        set
        {
            if (currentMineRemovalsAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentMineRemovalsAL = value;
        }
    }
    public static int CurrentBridgeActionsAX
    {
        get => currentBridgeActionsAX;
        set
        {
            if (currentBridgeActionsAX != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentBridgeActionsAX = value;
        }
    }
    public static int CurrentBridgeActionsAL
    {
        get => currentBridgeActionsAL;
        set
        {
            if (currentBridgeActionsAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            currentBridgeActionsAL = value;
        }
    }
    public static float AxisFuel
    {
        get => axisFuel;
        set
        {
            // Changes are compared after rounding up to whole numbers to limit Frequent messages.
            // Going from 10.2 to 10.7 keeps a ceiling of 11 and sends nothing. Going from 10.9 to
            // 11.1 moves the ceiling from 11 to 12 and queues a message.
            if (Mathf.CeilToInt(axisFuel) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            axisFuel = value;
        }
    }
    /// <summary>
    /// Only an actual change of resupply time queues an Occasional message.
    /// </summary>
    public static DateTime AxisFuelNextResupply
    {
        get => axisFuelNextResupply;
        set
        {
            if (axisFuelNextResupply != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            }

            axisFuelNextResupply = value;
        }
    }
    public static int ScoreAX
    {
        get => scoreAX;
        set
        {
            if (scoreAX != value)
            {
                // Score changes use the Frequent message type, unlike the other per-side counters,
                // which use Occasional.
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            scoreAX = value;
        }
    }
    public static int ScoreAL
    {
        get => scoreAL;
        set
        {
            if (scoreAL != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            scoreAL = value;
        }
    }
    public static float StrengthLossGer_Infantry
    {
        get => strengthLossGer_Infantry;
        set
        {
            // Same whole-number ceiling rule as AxisFuel. Adding 0.3 to 4.6 keeps the ceiling at 5
            // and sends nothing; adding 0.5 to 4.6 gives 5.1, moves the ceiling to 6 and queues a
            // Frequent message.
            if (Mathf.CeilToInt(strengthLossGer_Infantry) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossGer_Infantry = value;
        }
    }
    public static float StrengthLossGer_Tank
    {
        get => strengthLossGer_Tank;
        set
        {
            if (Mathf.CeilToInt(strengthLossGer_Tank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossGer_Tank = value;
        }
    }
    public static float StrengthLossGer_AntiTank
    {
        get => strengthLossGer_AntiTank;
        set
        {
            if (Mathf.CeilToInt(strengthLossGer_AntiTank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossGer_AntiTank = value;
        }
    }
    public static float StrengthLossGer_Artillery
    {
        get => strengthLossGer_Artillery;
        set
        {
            if (Mathf.CeilToInt(strengthLossGer_Artillery) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossGer_Artillery = value;
        }
    }
    public static float StrengthLossIta_Infantry
    {
        get => strengthLossIta_Infantry;
        set
        {
            if (Mathf.CeilToInt(strengthLossIta_Infantry) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossIta_Infantry = value;
        }
    }
    public static float StrengthLossIta_Tank
    {
        get => strengthLossIta_Tank;
        set
        {
            if (Mathf.CeilToInt(strengthLossIta_Tank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossIta_Tank = value;
        }
    }
    public static float StrengthLossIta_AntiTank
    {
        get => strengthLossIta_AntiTank;
        set
        {
            if (Mathf.CeilToInt(strengthLossIta_AntiTank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossIta_AntiTank = value;
        }
    }
    public static float StrengthLossIta_Artillery
    {
        get => strengthLossIta_Artillery;
        set
        {
            if (Mathf.CeilToInt(strengthLossIta_Artillery) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossIta_Artillery = value;
        }
    }
    public static float StrengthLossBrit_Infantry
    {
        get => strengthLossBrit_Infantry;
        set
        {
            if (Mathf.CeilToInt(strengthLossBrit_Infantry) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossBrit_Infantry = value;
        }
    }
    public static float StrengthLossBrit_Tank
    {
        get => strengthLossBrit_Tank;
        set
        {
            if (Mathf.CeilToInt(strengthLossBrit_Tank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossBrit_Tank = value;
        }
    }
    public static float StrengthLossBrit_AntiTank
    {
        get => strengthLossBrit_AntiTank;
        set
        {
            if (Mathf.CeilToInt(strengthLossBrit_AntiTank) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossBrit_AntiTank = value;
        }
    }
    public static float StrengthLossBrit_Artillery
    {
        get => strengthLossBrit_Artillery;
        set
        {
            if (Mathf.CeilToInt(strengthLossBrit_Artillery) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataFrequent);
            }

            strengthLossBrit_Artillery = value;
        }
    }

    #region Methods

    /// <summary>
    /// Per-side selectors: isAxis true reads the AX member and false reads the AL member. Going
    /// through the properties means no message is queued on read.
    /// </summary>
    public static string AIGlobalVariable(bool isAxis) => isAxis ? AIGlobalVariableAX : AIGlobalVariableAL;
    public static FireModeType DefaultFireMode(bool isAxis) => isAxis ? DefaultFireModeAX : DefaultFireModeAL;
    public static int DailyMineRemovals(bool isAxis) => isAxis ? DailyMineRemovalsAX : DailyMineRemovalsAL;
    public static int CurrentMineRemovals(bool isAxis) => isAxis ? CurrentMineRemovalsAX : CurrentMineRemovalsAL;
    /// <summary>
    /// Adds a signed delta, so a negative change spends removals. The += goes through the side's
    /// property, which queues a message when the result differs. No bounds are applied here, and
    /// the daily limit is not consulted.
    /// </summary>
    public static void UpdateCurrentMineRemovals(int change, bool isAxis)
    {
        if (isAxis)
        {
            CurrentMineRemovalsAX += change;
        }
        else
        {
            CurrentMineRemovalsAL += change;
        }
    }
    public static int DailySupplyBoost(bool isAxis) => isAxis ? DailySupplyBoostAX : DailySupplyBoostAL;
    public static int CurrentSupplyBoost(bool isAxis) => isAxis ? CurrentSupplyBoostAX : CurrentSupplyBoostAL;
    /// <summary>
    /// Same delta pattern as UpdateCurrentMineRemovals, applied to the supply boost in use for the
    /// chosen side.
    /// </summary>
    public static void UpdateCurrentSupplyBoost(int change, bool isAxis)
    {
        if (isAxis)
        {
            CurrentSupplyBoostAX += change;
        }
        else
        {
            CurrentSupplyBoostAL += change;
        }
    }
    public static int DailyBridgeActions(bool isAxis) => isAxis ? DailyBridgeActionsAX : DailyBridgeActionsAL;
    public static int CurrentBridgeActions(bool isAxis) => isAxis ? CurrentBridgeActionsAX : CurrentBridgeActionsAL;
    /// <summary>
    /// Same delta pattern, applied to the bridge actions counter for the chosen side.
    /// </summary>
    public static void UpdateCurrentBridgeActions(int change, bool isAxis)
    {
        if (isAxis)
        {
            CurrentBridgeActionsAX += change;
        }
        else
        {
            CurrentBridgeActionsAL += change;
        }
    }
    /// <summary>
    /// Minefield availability and initial removals have read helpers only. They change through
    /// their properties directly.
    /// </summary>
    public static int AvailableMinefield(bool isAxis) => isAxis ? AvailableMinefieldAX : AvailableMinefieldAL;
    public static int InitialMinefieldRemovals(bool isAxis) => isAxis ? InitialMinefieldRemovalsAX : InitialMinefieldRemovalsAL;
    public static int AvailableBridge(bool isAxis) => isAxis ? AvailableBridgeAX : AvailableBridgeAL;
    /// <summary>
    /// Adds a signed delta to the chosen side's bridge allowance through its property. The result
    /// is not checked against zero.
    /// </summary>
    public static void UpdateAvailableBridge(int change, bool isAxis)
    {
        if (isAxis)
        {
            AvailableBridgeAX += change;
        }
        else
        {
            AvailableBridgeAL += change;
        }
    }
    public static int AvailableBox(bool isAxis) => isAxis ? AvailableBoxAX : AvailableBoxAL;
    /// <summary>
    /// Same delta pattern for the box allowance of the chosen side.
    /// </summary>
    public static void UpdateAvailableBox(int change, bool isAxis)
    {
        if (isAxis)
        {
            AvailableBoxAX += change;
        }
        else
        {
            AvailableBoxAL += change;
        }
    }
    public static int AvailableSupplyDump(bool isAxis) => isAxis ? AvailableSupplyDumpAX : AvailableSupplyDumpAL;
    /// <summary>
    /// Same delta pattern for the supply dump allowance of the chosen side.
    /// </summary>
    public static void UpdateAvailableSupplyDump(int change, bool isAxis)
    {
        if (isAxis)
        {
            AvailableSupplyDumpAX += change;
        }
        else
        {
            AvailableSupplyDumpAL += change;
        }
    }

    /// <summary>
    /// Linear search over every active stack, then every inactive one. It returns the first stack
    /// whose Contains matches the unit, or null when no stack holds it, so cost grows with the
    /// total stack count.
    /// </summary>
    public static Stack GetUnitStack(Unit unit)
    {
        foreach (Stack stack in Stacks)
        {
            if (stack.Contains(unit))
            {
                return stack;
            }
        }
        foreach (Stack stack in StacksInactive)
        {
            if (stack.Contains(unit))
            {
                return stack;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search order as the Unit overload, but matching by unit name through
    /// Stack.Contains(string). It returns null when no stack matches.
    /// </summary>
    public static Stack GetUnitStack(string unitName)
    {
        foreach (Stack stack in Stacks)
        {
            if (stack.Contains(unitName))
            {
                return stack;
            }
        }
        foreach (Stack stack in StacksInactive)
        {
            if (stack.Contains(unitName))
            {
                return stack;
            }
        }

        return null;
    }

    /// <summary>
    /// Both comparisons are inclusive: any GameTime at or before the start counts as the start, and
    /// any at or after the end counts as the end.
    /// </summary>
    public static bool IsGameStart() => GameTime <= GameStartTime;
    public static bool IsGameEnd() => GameTime >= GameEndTime;
    public static bool IsHuman(bool isAxis) => !IsAI(isAxis);
    /// <summary>
    /// GameGlobal.AIvsAI overrides player counts and makes both sides AI. Otherwise a side is AI
    /// only when it has zero players. For example, AX=1 and AL=0 give IsAI(true) false and
    /// IsAI(false) true.
    /// </summary>
    public static bool IsAI(bool isAxis)
    {
        if (GameGlobal.AIvsAI)
        {
            return true;
        }
        if (isAxis)
        {
            return NumberOfPlayersAX == 0;
        }
        if (!isAxis)
        {
            return NumberOfPlayersAL == 0;
        }

        return false;
    }
    /// <summary>
    /// True when the given side is AI and the other is human. With AX=0 and AL=1, IsAIvsHuman(true)
    /// is true and IsAIvsHuman(false) is false.
    /// </summary>
    public static bool IsAIvsHuman(bool isAxis) => IsAI(isAxis) && IsHuman(!isAxis);
    /// <summary>
    /// Requires exactly one human on each side. Any other count, including two per side, returns
    /// false.
    /// </summary>
    public static bool IsMultiplayer() => NumberOfPlayersAX == 1 && NumberOfPlayersAL == 1;

    // Clear object lists, typically after exiting a scenario
    public static void ClearLists()
    {
        // External data lists are only emptied. Map objects are then destroyed kind by kind
        // through the private Clear helpers.
        BattleMapsItems.Clear();
        GameDialogs.Clear();
        StartingAreas.Clear();

        // Objects tied to hexes are destroyed before units, stacks, groups, air missions and
        // explosions.
        ClearObjectives();
        ClearBoxes();
        ClearMinefields();
        ClearBridges();
        ClearSupplySources();
        ClearAirfields();
        ClearUnits();    // First clear units to remove them from stacks
        ClearStacks();
        ClearGroups();
        ClearAirMissions();
        ClearExplosions();

        // By this time, these lists should be empty
        AirUnits.Clear();
        // Only emptied, with no destroy call on their items.
        Formations.Clear();
    }
    private static void ClearObjectives()
    {
        // Walks from the last index down, so that if a destroy call removes its own entry from the
        // list, the lower indices still point at items not yet visited. The final Clear empties
        // whatever remains.
        for (int i = Objectives.Count - 1; i >= 0; --i)
        {
            Objective.DestroyObjective(Objectives[i]);
        }
        
        Objectives.Clear();
    }
    private static void ClearBoxes()
    {
        for (int i = Boxes.Count - 1; i >= 0; --i)
        {
            Box.DestroyBox(Boxes[i]);
        }
        
        Boxes.Clear();
    }
    private static void ClearMinefields()
    {
        for (int i = Minefields.Count - 1; i >= 0; --i)
        {
            // The false argument is passed to Minefield.DestroyMinefield for every minefield
            // cleared here.
            Minefield.DestroyMinefield(Minefields[i], false);
        }
        
        Minefields.Clear();
    }
    private static void ClearBridges()
    {
        for (int i = Bridges.Count - 1; i >= 0; --i)
        {
            Bridge.DestroyBridge(Bridges[i]);
        }
        
        Bridges.Clear();
    }
    private static void ClearSupplySources()
    {
        for (int i = SupplySources.Count - 1; i >= 0; --i)
        {
            SupplySource.DestroySupplySource(SupplySources[i]);
        }

        SupplySources.Clear();
    }
    private static void ClearAirfields()
    {
        for (int i = Airfields.Count - 1; i >= 0; --i)
        {
            Airfield.DestroyAirfield(Airfields[i]);
        }
        
        Airfields.Clear();
    }
    private static void ClearUnits()
    {
        // Each unit list is walked in reverse and emptied in turn: Units, UnitsActive,
        // UnitsInactive, UnitsSurrendered, then UnitsDestroyed.
        for (int i = Units.Count - 1; i >= 0; --i)
        {
            Unit.DestroyUnit(Units[i]);
        }

        Units.Clear();

        for (int i = UnitsActive.Count - 1; i >= 0; --i)
        {
            Unit.DestroyUnit(UnitsActive[i]);
        }

        UnitsActive.Clear();

        for (int i = UnitsInactive.Count - 1; i >= 0; --i)
        {
            Unit.DestroyUnit(UnitsInactive[i]);
        }

        UnitsInactive.Clear();

        for (int i = UnitsSurrendered.Count - 1; i >= 0; --i)
        {
            Unit.DestroyUnit(UnitsSurrendered[i]);
        }

        UnitsSurrendered.Clear();

        for (int i = UnitsDestroyed.Count - 1; i >= 0; --i)
        {
            Unit.DestroyUnit(UnitsDestroyed[i]);
        }

        UnitsDestroyed.Clear();
    }
    private static void ClearStacks()
    {
        for (int i = Stacks.Count - 1; i >= 0; --i)
        {
            Stack.DestroyStack(Stacks[i]);
        }

        Stacks.Clear();

        for (int i = StacksInactive.Count - 1; i >= 0; --i)
        {
            Stack.DestroyStack(StacksInactive[i]);
        }

        StacksInactive.Clear();

        // Pooled stacks held in GameGlobal are destroyed as well, so no stack survives into the
        // next scenario.
        for (int i = GameGlobal.StackPool.Count - 1; i >= 0; --i)
        {
            Stack.DestroyStack(GameGlobal.StackPool[i]);
        }

        GameGlobal.StackPool.Clear();
    }
    private static void ClearGroups()
    {
        // Groups get no destroy call, only list clearing.
        Groups.Clear();
        GroupsInactive.Clear();
    }
    private static void ClearAirMissions()
    {
        for (int i = AirMissions.Count - 1; i >= 0; --i)
        {
            AirMission.DestroyAirMission(AirMissions[i]);
        }

        AirMissions.Clear();

        // Each side has its own air mission pool in GameGlobal, and both are destroyed after the
        // active missions.
        for (int i = GameGlobal.AirMissionPoolAX.Count - 1; i >= 0; --i)
        {
            AirMission.DestroyAirMission(GameGlobal.AirMissionPoolAX[i]);
        }

        GameGlobal.AirMissionPoolAX.Clear();

        for (int i = GameGlobal.AirMissionPoolAL.Count - 1; i >= 0; --i)
        {
            AirMission.DestroyAirMission(GameGlobal.AirMissionPoolAL[i]);
        }

        GameGlobal.AirMissionPoolAL.Clear();
    }
    private static void ClearExplosions()
    {
        for (int i = Explosions.Count - 1; i >= 0; --i)
        {
            Explosion.DestroyExplosion(Explosions[i]);
        }

        Explosions.Clear();

        // Pooled explosions in GameGlobal are destroyed along with the active ones.
        for (int i = GameGlobal.ExplosionPool.Count - 1; i >= 0; --i)
        {
            Explosion.DestroyExplosion(GameGlobal.ExplosionPool[i]);
        }

        GameGlobal.ExplosionPool.Clear();
    }

    public static void AddStrengthLoss(Unit unit, float loss)
    {
        // A NaN loss is dropped. Adding NaN would turn the running total into NaN for the rest of
        // the scenario.
        if (float.IsNaN(loss))
        {
            return;
        }

        // Only Germany, Italy and Britain, and only tank, anti-tank, infantry and artillery units,
        // add to a total. Any other country or unit type is ignored.
        if (unit.Country == UnitCountry.Germany)
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                // Each += runs through the property setter, so a Frequent message is queued when
                // the total's ceiling changes.
                StrengthLossGer_Tank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                StrengthLossGer_AntiTank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                StrengthLossGer_Infantry += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                StrengthLossGer_Artillery += loss;
            }
        }
        else if (unit.Country == UnitCountry.Italy)
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                StrengthLossIta_Tank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                StrengthLossIta_AntiTank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                StrengthLossIta_Infantry += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                StrengthLossIta_Artillery += loss;
            }
        }
        else if (unit.Country == UnitCountry.Britain)
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                StrengthLossBrit_Tank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                StrengthLossBrit_AntiTank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                StrengthLossBrit_Infantry += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                StrengthLossBrit_Artillery += loss;
            }
        }
    }

    public static void AddAirStrikeLoss(Unit unit, float loss)
    {
        // Germany and Italy share the AX totals. Other countries or unit types add nothing, and no
        // message is queued because these are plain fields.
        if (unit.Country == UnitCountry.Germany || unit.Country == UnitCountry.Italy)
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                AirStrikeLossAX_Tank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                AirStrikeLossAX_AntiTank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                AirStrikeLossAX_Infantry += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                AirStrikeLossAX_Artillery += loss;
            }
        }
        else if (unit.Country == UnitCountry.Britain)
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                AirStrikeLossAL_Tank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                AirStrikeLossAL_AntiTank += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                AirStrikeLossAL_Infantry += loss;
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                AirStrikeLossAL_Artillery += loss;
            }
        }
    }

    /// <summary>
    /// Runs the checks in a fixed order and stops at the first failure. On failure it shows an
    /// OK-only error dialog and returns false. Passing true adds an editor-only box check at the
    /// end.
    /// </summary>
    public static bool ValidateScenario(bool scenarioEditorCheck = false)
    {
        // Check scenario settings
        if (ScenarioName == null)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: ScenarioName is not defined");
            return false;
        }
        // Equal start and end times are rejected as well.
        if (GameEndTime <= GameStartTime)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: GameEndTime must be after GameStartTime");
            return false;
        }
        // GameTime may equal either bound, so a scenario can pass validation exactly at its start
        // or end time.
        if (GameTime < GameStartTime || GameEndTime < GameTime)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: GameTime must be between GameStartTime and GameEndTime");
            return false;
        }

        // Check stack data
        if (Objectives.Count == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Scenario must have at least one Objective");
            return false;
        }
        // Exactly one entry supply source is required per side. Zero fails, and so do two or more.
        if (SupplySources.Where(x => x.IsAxis && x.IsEntry).Count() != 1)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Scenario must have one AXIS Primary SupplySource");
            return false;
        }
        if (SupplySources.Where(x => !x.IsAxis && x.IsEntry).Count() != 1)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Scenario must have one ALLIED Primary SupplySource");
            return false;
        }
        // Airfields are required only for a side that has AirUnits in the Active state. A side
        // with no active air units needs none.
        if (AirUnits.Where(x => x.IsAxis && x.State == AirMissionState.Active).Count() > 0)
        {
            if (Airfields.Where(x => x.IsAxis).Count() == 0)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: AXIS has AirUnits, but no Airfields");
                return false;
            }
        }
        if (AirUnits.Where(x => !x.IsAxis && x.State == AirMissionState.Active).Count() > 0)
        {
            if (Airfields.Where(x => !x.IsAxis).Count() == 0)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: ALLIED has AirUnits, but no Airfields");
                return false;
            }
        }
        if (Groups.Where(x => x.IsAxis).Count() == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: AXIS has no Groups");
            return false;
        }
        if (Groups.Where(x => !x.IsAxis).Count() == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: ALLIED has no Groups");
            return false;
        }
        if (Units.Where(x => x.IsAxis).Count() == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: AXIS has no Units");
            return false;
        }
        if (Units.Where(x => !x.IsAxis).Count() == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: ALLIED has no Units");
            return false;
        }
        if (!BorderHex1.Equals(BorderHex2))
        {
            // With distinct border hexes, BorderHex1 needs the smaller Col and the larger Row.
            // Border (5,20) to (30,4) passes, while (5,4) to (30,20) fails because 4 <= 20.
            if (BorderHex1.Col >= BorderHex2.Col || BorderHex1.Row <= BorderHex2.Row)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: BorderHex1 must be top-left hex, and BorderHex2 must be bottom-right hex");
                return false;
            }
        }

        // Check duplicate ids
        if (AirMissions.GroupBy(x => x.AirMissionId).Where(g => g.Count() > 1).Count() > 0)
        {
            // Ids are grouped and any group with more than one member fails. Only the unit check
            // names the repeated id.
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate AirMissionId");
            return false;
        }
        if (AirUnits.GroupBy(x => x.AirUnitId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate AirUnitId");
            return false;
        }
        if (Boxes.GroupBy(x => x.BoxId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate BoxId");
            return false;
        }
        if (Bridges.GroupBy(x => x.BridgeId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate BridgeId");
            return false;
        }
        if (Groups.GroupBy(x => x.GroupId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate GroupId");
            return false;
        }
        if (Minefields.GroupBy(x => x.MinefieldId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate MinefieldId");
            return false;
        }
        if (Objectives.GroupBy(x => x.ObjectiveId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate ObjectiveId");
            return false;
        }
        if (SupplySources.GroupBy(x => x.SupplySourceId).Where(g => g.Count() > 1).Count() > 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate SupplySourceId");
            return false;
        }
        if (Units.GroupBy(x => x.UnitId).Where(g => g.Count() > 1).Count() > 0)
        {
            // Regrouping picks the first repeated UnitId in grouping order for the message.
            int badKey = Units.GroupBy(x => x.UnitId).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Duplicate UnitId " + badKey);
            return false;
        }

        // Check duplicate names
        List<string> nameList = new List<string>();
        // Each name is checked against all names seen so far with a linear scan, and the first
        // repeat is reported. Two null names also count as a repeat.
        foreach (AirUnit airUnit in ScenarioData.AirUnits)
        {
            if (nameList.Contains(airUnit.AirUnitName))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: AirUnit name not unique: " + airUnit.AirUnitName);
                return false;
            }

            nameList.Add(airUnit.AirUnitName);
        }
        // A fresh list is used, so an air unit and a unit may share a name.
        nameList = new List<string>();
        foreach (Unit unit in Units)
        {
            if (nameList.Contains(unit.UnitName))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit name not unique: " + unit.UnitName);
                return false;
            }

            nameList.Add(unit.UnitName);
        }

        // Check units
        foreach (Unit unit in ScenarioData.Units)
        {
            // Dates are compared only when both strings are non-empty. DateTime.Parse throws on
            // text it cannot read rather than showing a dialog. Equal dates pass.
            if (!String.IsNullOrEmpty(unit.WithdrawalDate) && !String.IsNullOrEmpty(unit.ActivationDate))
            {
                if (DateTime.Parse(unit.WithdrawalDate) < DateTime.Parse(unit.ActivationDate))
                {
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit WithdrawalDate wrong: " + unit.UnitName);
                    return false;
                }
            }
            if (!String.IsNullOrEmpty(unit.ReturnDate) && !String.IsNullOrEmpty(unit.WithdrawalDate))
            {
                if (DateTime.Parse(unit.ReturnDate) < DateTime.Parse(unit.WithdrawalDate))
                {
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit ReturnDate wrong: " + unit.UnitName);
                    return false;
                }
            }

            // A unit's stored state must agree with IsInactive at the current GameTime in both
            // directions. An Active unit that should be inactive fails, and so does the reverse.
            if (unit.State == UnitState.Active && unit.IsInactive(GameTime))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit must be Inactive: " + unit.UnitName);
                return false;
            }
            if (unit.State == UnitState.Inactive && !unit.IsInactive(GameTime))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit must be Active: " + unit.UnitName);
                return false;
            }
        }

        // Check groups
        foreach (Group group in Groups)
        {
            // An empty group fails, and the message identifies it by Name.
            if (group.Stacks.Count == 0)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Group has no Stacks: " + group.Name);
                return false;
            }
        }

        // Check positions
        foreach (Unit unit in Units)
        {
            // A unit fails only when its Col is greater than LandMap.Width or its Row is greater
            // than LandMap.Height.
            if (GameGlobal.LandMap.Width < unit.Hex.Col || GameGlobal.LandMap.Height < unit.Hex.Row)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit outside hex grid: " + unit.UnitName);
                return false;
            }
            if (!BorderHex1.Equals(BorderHex2))
            {
                // Bounds are inclusive, so a unit standing exactly on a border hex's column or row
                // passes.
                if (unit.Hex.Col < BorderHex1.Col || BorderHex2.Col < unit.Hex.Col ||
                    unit.Hex.Row < BorderHex2.Row || BorderHex1.Row < unit.Hex.Row)
                {
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Unit outside area borders: " + unit.UnitName);
                    return false;
                }
            }
        }
        // Objects of the same kind are grouped by Hex, and the first shared hex is reported by Col
        // and Row. Different kinds may share a hex.
        if (Airfields.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = Airfields.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Airfields on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        if (Boxes.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = Boxes.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Boxes on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        if (Bridges.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = Bridges.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Bridges on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        if (Minefields.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = Minefields.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Minefields on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        if (Objectives.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = Objectives.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Objectives on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        if (SupplySources.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Count() > 0)
        {
            HexCoordinates badHex = SupplySources.GroupBy(x => x.Hex).Where(g => g.Count() > 1).Select(x => x.Key).FirstOrDefault();

               GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Two Supply Sources on same hex: {0}, {1}", badHex.Col, badHex.Row));
            return false;
        }
        // Runs only for the editor flag and is the last check, so it runs only after every other
        // test has passed.
        if (scenarioEditorCheck)
        {
            // Check boxes
            foreach (Box box in ScenarioData.Boxes)
            {
                StackList stackList = GameGlobal.GetStacksInHex(box.Hex);
                // A null stack list is treated the same as an empty one, so the box counts as
                // unoccupied.
                if (stackList == null || stackList.Count == 0)
                {
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, string.Format("Error: Box is unoccupied: ({0}, {1})", box.Hex.Col, box.Hex.Row));
                    return false;
                }

                // Only the first stack in the hex is consulted. When its side differs,
                // CreatedByAxis is overwritten, so an editor run of validation can change Box
                // data.
                if (stackList[0].IsAxis != box.CreatedByAxis)
                {
                    box.CreatedByAxis = stackList[0].IsAxis;
                }
            }
        }

        // Reached only when every check above has passed.
        return true;
    }

    #endregion
}
