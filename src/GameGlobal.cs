/*
 * Holds the game's shared static state: scene and prefab references, player settings, the
 * multiplayer send queue, and byte weight grids for movement, supply and combat, one grid per hex
 * side for each side of the war. It also holds the functions that build and query that state.
 * InitMapsPathfinders clears every weight grid and marks all cells impassable. It then layers the
 * current map's land, slope, escarpment, track, railroad and road tiles, then minefields and
 * bridges, and finally creates or refreshes the four A* pathfinders and two direct-path helpers
 * from the same arrays. The unnumbered map properties pick one of three map sets from
 * ScenarioData.ScenarioMap, so that value must be set before the grids are built. A separate set
 * of int grids, rebuilt by UpdateDataGrids and kept current by the add and remove stack calls,
 * counts stacks and their zones of control per hex for the ZOC and empty-hex queries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using HexMap;
using AStar;
using Steamworks;

/// <summary>
/// Game-level data and functions
/// </summary>
public static class GameGlobal
{
    //Folder paths
    public static string SaveFolder;
    /// <summary>
    /// These folder fields have no initializer, so they hold null until some caller assigns them.
    /// The streaming-asset folders further down, by contrast, are computed as soon as the class's
    /// static fields are first initialized.
    /// </summary>
    public static string CustomScenarioFolder;
    public static string CustomScenarioMapsFolder;
    public static string CustomIntelMapsFolder;
    public static string AutosaveFolder;
    public static string CampaignFolder;
    public static string AILogFolder;

    //Scenario text files
    public static TextAsset FileTutorial1, FileTutorial2, FileTutorial3;

    //Map objects
    public static GameObject MapNew1;
    /// <summary>
    /// Each numbered map set (1, 2, 3) bundles a root object, its hex-grid overlay, one HexMap per
    /// terrain or display layer and a label canvas. Only the set chosen by ScenarioData.ScenarioMap
    /// is reached through the unnumbered properties near the end of the class, and every other
    /// member of this class reads the maps through those properties.
    /// </summary>
    public static GameObject MapNew1_HexGrid;
    public static HexMap.HexMap LandMap1;
    public static HexMap.HexMap BuildingMap1;
    public static HexMap.HexMap SlopeMap1;
    public static HexMap.HexMap EscarpmentMap1;
    public static HexMap.HexMap OverlayMap1;
    public static HexMap.HexMap TrackMap1;
    public static HexMap.HexMap RoadMap1;
    public static HexMap.HexMap RailroadMap1;
    public static HexMap.HexMap FrameMap1;
    public static HexMap.HexMap FogOfWarMap1;
    public static HexMap.HexMap AreaMap1;
    public static Transform MapLabelCanvas1;
    /// <summary>
    /// Set 2 has members that sets 1 and 3 lack: a border layer and two extra objects. No property
    /// in this class selects between them, so any code that uses them has to refer to them by name.
    /// </summary>
    public static GameObject MapNew2;
    public static GameObject MapNew2_HexGrid;
    public static GameObject MapNew2_TobrukBypassRoad;
    public static GameObject MapNew2_RailroadNew;
    public static HexMap.HexMap BorderMap2;
    public static HexMap.HexMap LandMap2;
    public static HexMap.HexMap BuildingMap2;
    public static HexMap.HexMap SlopeMap2;
    public static HexMap.HexMap EscarpmentMap2;
    public static HexMap.HexMap OverlayMap2;
    public static HexMap.HexMap TrackMap2;
    public static HexMap.HexMap RoadMap2;
    public static HexMap.HexMap RailroadMap2;
    public static HexMap.HexMap FrameMap2;
    public static HexMap.HexMap FogOfWarMap2;
    public static HexMap.HexMap AreaMap2;
    public static Transform MapLabelCanvas2;
    public static GameObject MapNew3;
    public static GameObject MapNew3_HexGrid;
    public static HexMap.HexMap LandMap3;
    public static HexMap.HexMap BuildingMap3;
    public static HexMap.HexMap SlopeMap3;
    public static HexMap.HexMap EscarpmentMap3;
    public static HexMap.HexMap OverlayMap3;
    public static HexMap.HexMap TrackMap3;
    public static HexMap.HexMap RoadMap3;
    public static HexMap.HexMap RailroadMap3;
    public static HexMap.HexMap FrameMap3;
    public static HexMap.HexMap FogOfWarMap3;
    public static HexMap.HexMap AreaMap3;
    public static Transform MapLabelCanvas3;
    /// <summary>
    /// These two HexMaps and the backup folder belong to no numbered set and are never read by the
    /// grid-building code here.
    /// </summary>
    public static HexMap.HexMap TobrukBypassRoad;
    public static HexMap.HexMap RailroadNew;
    public static Transform MapBackupFolder;
    public static Transform AILinksHUD;
    public static Transform AIAreaHUD;
    public static Transform AIEngagementsHUD;

    //Map Cursors
    public static Texture2D CursorDefault;
    /// <summary>
    /// These textures are read only by SetCursor. Any CursorType it does not test for explicitly
    /// falls back to CursorDefault.
    /// </summary>
    public static Texture2D CursorHourglass;
    public static Texture2D CursorRoad;
    public static Texture2D CursorTarget;

    //Map HexTiles
    public static ScriptableHexTile HexFOWInvisible;
    /// <summary>
    /// These tile assets are kept here for other classes to paint onto map layers. There are two
    /// fog-of-war states and five influence levels for each side, and no method in this class reads
    /// them.
    /// </summary>
    public static ScriptableHexTile HexFOWVisible;
    public static ScriptableHexTile HexInfluenceAX1;
    public static ScriptableHexTile HexInfluenceAX2;
    public static ScriptableHexTile HexInfluenceAX3;
    public static ScriptableHexTile HexInfluenceAX4;
    public static ScriptableHexTile HexInfluenceAX5;
    public static ScriptableHexTile HexInfluenceAL1;
    public static ScriptableHexTile HexInfluenceAL2;
    public static ScriptableHexTile HexInfluenceAL3;
    public static ScriptableHexTile HexInfluenceAL4;
    public static ScriptableHexTile HexInfluenceAL5;

    //Pathfinders
    private static PathFinderFast PathFinderRoadAX; //AXIS paths on road
    /// <summary>
    /// The road finders are built from the Road grids, where roads, tracks and railroads weigh
    /// Superpassable outside a rainstorm. The clear finders use the Clear grids, where every
    /// passable terrain, rough ground included, weighs Clear. All four stay null until
    /// InitMapsPathfinders has run once.
    /// </summary>
    private static PathFinderFast PathFinderRoadAL; //ALLIED paths on road
    private static PathFinderFast PathFinderClearAX; //AXIS paths off road
    private static PathFinderFast PathFinderClearAL; //ALLIED paths off road
    /// <summary>
    /// The straight-line helpers are given the current LandMap plus the Clear grids only, so road
    /// and track bonuses play no part in their results.
    /// </summary>
    private static DirectPath DirectPathAX; //AXIS paths along a straight line
    private static DirectPath DirectPathAL; //ALLIED paths along a straight line

    //Object folders
    public static Transform DynamicFolder;
    /// <summary>
    /// These are parent transforms for spawned objects. ClearDynamicFolder empties only
    /// DynamicFolder; the arrow, formation and target folders are left to their own owners.
    /// </summary>
    public static Transform SupplyArrowFolder;
    public static Transform FormationFolder;
    public static Transform MoveArrowFolder;
    public static Transform PlannedArrowFolder;
    public static Transform TargetsFolder;

    //Arrow prefabs
    public static GameObject Arrow0_0;
    public static GameObject Arrow0_1;
    public static GameObject Arrow0_2;
    public static GameObject Arrow0_3;
    public static GameObject Arrow0_4;
    public static GameObject Arrow0_5;
    public static GameObject Arrow0_6;
    public static GameObject Arrow0_7;
    public static GameObject Arrow1;
    public static GameObject Arrow2;
    public static GameObject Arrow3;
    public static GameObject Arrow4;
    public static GameObject Arrow5;
    public static GameObject Arrow6;
    public static GameObject PlannedArrow0;
    public static GameObject PlannedArrow1;
    public static GameObject PlannedArrow2;
    public static GameObject PlannedArrow3;
    public static GameObject PlannedArrow4;
    public static GameObject PlannedArrow5;
    public static GameObject PlannedArrow6;
    public static GameObject SupplyArrow0;
    public static GameObject SupplyArrow1;
    public static GameObject SupplyArrow2;
    public static GameObject SupplyArrow3;
    public static GameObject SupplyArrow4;
    public static GameObject SupplyArrow5;
    public static GameObject SupplyArrow6;

    //Templates
    public static GameObject UnitTemplate;
    /// <summary>
    /// Template and prefab references are plain fields filled from outside this class. Nothing here
    /// instantiates them, so a null in any of them only surfaces in the code that clones it.
    /// </summary>
    public static GameObject StackTemplate;
    public static GameObject ObjectiveTemplate;
    public static GameObject BoxTemplate1;
    public static GameObject BoxTemplate2;
    public static GameObject BoxTemplate3;
    public static GameObject MinefieldTemplate;
    public static GameObject BridgeTemplate;
    public static GameObject SupplySourceTemplate;
    public static GameObject AirMissionTemplate;
    public static GameObject AirfieldTemplate;

    //Prefabs
    public static GameObject PrefabFormationT;
    public static GameObject PrefabFormationAT;
    public static GameObject PrefabFormationI;
    public static GameObject PrefabFormationA;
    public static GameObject PrefabFormationStartT;
    public static GameObject PrefabFormationStartAT;
    public static GameObject PrefabFormationStartI;
    public static GameObject PrefabFormationStartA;
    public static GameObject PrefabTarget;
    public static GameObject PrefabTankG;
    public static GameObject PrefabAntiTankG;
    public static GameObject PrefabInfantryG;
    public static GameObject PrefabReconG;
    public static GameObject PrefabArtilleryG;
    public static GameObject PrefabAntiTankHvyG;
    public static GameObject PrefabTankI;
    public static GameObject PrefabAntiTankI;
    public static GameObject PrefabInfantryI;
    public static GameObject PrefabReconI;
    public static GameObject PrefabArtilleryI;
    public static GameObject PrefabTankB;
    public static GameObject PrefabTankB_Matilda;
    public static GameObject PrefabTankB_Sherman;
    public static GameObject PrefabAntiTankB;
    public static GameObject PrefabInfantryB;
    public static GameObject PrefabReconB;
    public static GameObject PrefabArtilleryB;
    public static GameObject PrefabAirUnitG;
    public static GameObject PrefabAirUnitB;
    public static GameObject PrefabStackMarker;
    public static GameObject PrefabExplosion;
    public static GameObject PrefabExplosionFlak;
    public static GameObject PrefabExplosionAirplane;

    //Sprites
    public static Sprite SpriteBritAT;
    public static Sprite SpriteBritHvyAT;
    public static Sprite SpriteBritI;
    public static Sprite SpriteBritRecon;
    public static Sprite SpriteBritA;
    public static Sprite SpriteBritT;
    public static Sprite SpriteBritHvyT;
    public static Sprite SpriteGerAT;
    public static Sprite SpriteGerHvyAT;
    public static Sprite SpriteGerMechAT;
    public static Sprite SpriteGerI;
    public static Sprite SpriteGerRecon;
    public static Sprite SpriteGerA;
    public static Sprite SpriteGerT;
    public static Sprite SpriteGerHvyT;
    public static Sprite SpriteItaAT;
    public static Sprite SpriteItaI;
    public static Sprite SpriteItaRecon;
    public static Sprite SpriteItaA;
    public static Sprite SpriteItaT;
    public static Sprite SpriteBritAir;
    public static Sprite SpriteGerAir;

    //AI prefabs
    public static GameObject PrefabAIArea;
    public static GameObject PrefabAIGroup;
    public static GameObject PrefabAIAreaHex;
    public static GameObject PrefabAILinkRoad;
    public static GameObject PrefabAILinkStandard;
    public static GameObject PrefabAILinkRiver;
    public static GameObject PrefabAILinkMinefield;
    public static GameObject PrefabAIMissionAttack;
    public static GameObject PrefabAIMissionDefend;
    public static GameObject PrefabAIMissionReinforce;
    public static GameObject PrefabAIMissionRetreat;
    public static GameObject PrefabAIEngagementEnemy;
    public static GameObject PrefabAIEngagementResponse1;
    public static GameObject PrefabAIEngagementResponse2;
    public static GameObject PrefabAIEngagementTerrain1;
    public static GameObject PrefabAIEngagementTerrain2;
    public static GameObject PrefabAIEngagementLineResponse1;
    public static GameObject PrefabAIEngagementLineResponse2;

    //AI HUD folders
    public static Transform AIAreaHUDFolder;
    public static Transform AIAreaHexHUDFolder;
    public static Transform AIEngagementsHUDFolder;
    public static Transform AILinksHUDFolder;

    //Scene objects
    public static GameObject PreGame;
    public static GameObject InGame;
    public static GameManager GameManager;
    public static Camera Camera;
    public static CameraController CameraController;
    public static SoundManager Sound;

    //Audio
    public static AudioMixer Mixer;
    public static AudioMixerGroup AudioMixerGroup_Master;
    public static AudioMixerGroup AudioMixerGroup_Music;
    public static AudioMixerGroup AudioMixerGroup_SFX;
    public static AudioMixerGroup AudioMixerGroup_UI;

    /// <summary>
    /// This flag starts true and is not read anywhere in this class.
    /// </summary>
    public static bool ActiveDRM = true;

    //Read savegame folders
    public static bool ReadableSavegames = false;

    //Enable AILogging
    public static bool AILogging = false;

    //Enable AIvsAI
    public static bool AIvsAI = false;

    //Skip StartDay
    public static bool SkipStartDay = false;

    //Enable Debug A
    public static bool Debug_Switch1 = false;

    //Enable Debug B
    public static bool Debug_Switch2 = false;

    //Enable Debug InfluenceMap
    public static bool Debug_InfluenceMap = false;

    //Debug log
    public static List<string> Debug_Log = new List<string>();

    //Game state
    public static GameState State = GameState.Battle;

    //Game mode
    public static GameModeType GameMode = GameModeType.NewScenario;

    //Time mode
    private static TimeModeType timeMode = TimeModeType.RealTime;

    public static TimeModeType TimeMode
    {
        // The getter returns the backing field directly; only assignment has a side effect.
        get { return timeMode; }
        set
        {
            // The data message is queued before the new value is stored, and it is queued even
            // when the value does not change. Because no object id is passed, AddMultiplayerCycle
            // appends a fresh item on every set, so toggling the mode three times in one turn
            // queues three items. Outside multiplayer, or on a client, the call does nothing and
            // only the assignment takes effect.
            AddMultiplayerCycle(NetworkMessageType.Data_ScenarioDataOccasional);
            timeMode = value;
        }
    }

    /// <summary>
    /// Three game modes count as campaign and two as scenario. A GameMode outside those five would
    /// make both properties false, so neither property is simply the negation of the other.
    /// </summary>
    public static bool IsGameModeCampaign
    {
        get { return (GameMode == GameModeType.NewCampaign ||
                    GameMode == GameModeType.LoadCampaign ||
                    GameMode == GameModeType.ContinueCampaign); }
    }

    public static bool IsGameModeScenario
    {
        get { return (GameMode == GameModeType.NewScenario ||
                    GameMode == GameModeType.LoadScenario); }
    }

    //Hotkeys
    public static string Hotkey_Shift = "SHIFT+";
    /// <summary>
    /// These are the current key bindings, stored as key-name strings. A modified binding is
    /// written with the Hotkey_Shift prefix, as in the SHIFT+P toggle. S and T are each bound to
    /// two actions, so whatever reads these must tell the contexts apart.
    /// </summary>
    public static string Hotkey_ZoomIn = "PageDown";
    public static string Hotkey_ZoomOut = "PageUp";
    public static string Hotkey_ScrollLeft = "LeftArrow";
    public static string Hotkey_ScrollRight = "RightArrow";
    public static string Hotkey_ScrollUp = "UpArrow";
    public static string Hotkey_ScrollDown = "DownArrow";
    public static string Hotkey_ShowAll = "Space";
    public static string Hotkey_PeekHexGrid = "H";
    public static string Hotkey_PeekBottomUnit = "U";
    public static string Hotkey_UnitHalt = "Backspace";
    public static string Hotkey_UnitSplit = "S";
    public static string Hotkey_UnitTarget = "T";
    public static string Hotkey_UnitArtilleryStrike = "A";
    public static string Hotkey_AirStrike = "S";
    public static string Hotkey_AirRecon = "R";
    public static string Hotkey_AirFerry = "T";
    public static string Hotkey_SpeedUp = "KeypadPlus";
    public static string Hotkey_SlowDown = "KeypadMinus";
    public static string Hotkey_Pause = "P";
    public static string Hotkey_NextTurn = "Return";
    public static string Hotkey_ToggleTimeMode = "SHIFT+P";
    public static string Hotkey_ShowHelp = "F1";
    public static string Hotkey_ShowSupplyView = "F2";
    public static string Hotkey_HideRoutedUnits = "F3";
    public static string Hotkey_HideAllUnits = "F4";
    public static string Hotkey_ShowStats = "F5";

    /// <summary>
    /// The default bindings start with the same values as the current ones. They give a fixed set
    /// that the Hotkey_ fields can be compared with or reset from, so a binding added above needs a
    /// matching entry here.
    /// </summary>
    public static string HotkeyDefault_ZoomIn = "PageDown";
    public static string HotkeyDefault_ZoomOut = "PageUp";
    public static string HotkeyDefault_ScrollLeft = "LeftArrow";
    public static string HotkeyDefault_ScrollRight = "RightArrow";
    public static string HotkeyDefault_ScrollUp = "UpArrow";
    public static string HotkeyDefault_ScrollDown = "DownArrow";
    public static string HotkeyDefault_ShowAll = "Space";
    public static string HotkeyDefault_PeekHexGrid = "H";
    public static string HotkeyDefault_PeekBottomUnit = "U";
    public static string HotkeyDefault_UnitHalt = "Backspace";
    public static string HotkeyDefault_UnitSplit = "S";
    public static string HotkeyDefault_UnitTarget = "T";
    public static string HotkeyDefault_UnitArtilleryStrike = "A";
    public static string HotkeyDefault_AirStrike = "S";
    public static string HotkeyDefault_AirRecon = "R";
    public static string HotkeyDefault_AirFerry = "T";
    public static string HotkeyDefault_SpeedUp = "KeypadPlus";
    public static string HotkeyDefault_SlowDown = "KeypadMinus";
    public static string HotkeyDefault_Pause = "P";
    public static string HotkeyDefault_NextTurn = "Return";
    public static string HotkeyDefault_ToggleTimeMode = "SHIFT+P";
    public static string HotkeyDefault_ShowHelp = "F1";
    public static string HotkeyDefault_ShowSupplyView = "F2";
    public static string HotkeyDefault_HideRoutedUnits = "F3";
    public static string HotkeyDefault_HideAllUnits = "F4";
    public static string HotkeyDefault_ShowStats = "F5";

    //Notifications
    public static bool NotificationActive_UnitDestroyed = true;
    /// <summary>
    /// These are on/off switches per notification kind. Routed, no-ammo and no-fuel notices start
    /// off; every other kind starts on.
    /// </summary>
    public static bool NotificationActive_UnitSurrendered = true;
    public static bool NotificationActive_UnitRouted = false;
    public static bool NotificationActive_UnitNoAmmo = false;
    public static bool NotificationActive_UnitNoFuel = false;
    public static bool NotificationActive_AirUnitDestroyed = true;
    public static bool NotificationActive_AirUnitDamaged = true;
    public static bool NotificationActive_Objective = true;
    public static bool NotificationActive_SupplySource = true;
    public static bool NotificationActive_Airfield = true;
    public static bool NotificationActive_MinefieldCleared = true;
    public static bool NotificationActive_BridgeBuilt = true;
    public static bool NotificationActive_BridgeRemoved = true;
    public static bool NotificationActive_Reinforcements = true;
    public static bool NotificationActive_FuelArrived = true;
    public static bool NotificationActive_Unlock = true;

    //Show Hex Grid
    public static int HexGridVisibility = 1;

    //Show Combat Bar
    public static CombatBarType ShowCombatBar = CombatBarType.HoverSelectOnly;

    //Show Minimap
    public static bool ShowNewMap = true;

    //Edge Scroll
    public static bool EdgeScroll = true;

    //Custom Log Enabled
    public static bool CustomLogActive = false;

    //Show Unit Counters
    public static bool ShowUnitCounters = true;

    //Welcome Message
    public static bool ShowWelcomeMessage_Main = true;
    public static bool ShowWelcomeMessage_Multiplayer = true;

    //Multiplayer
    public static bool Multiplayer_IsHost = true;
    /// <summary>
    /// The opponent id starts as CSteamID.Nil, the Steamworks empty id, until an opponent is known.
    /// </summary>
    public static CSteamID Multiplayer_OpponentID = CSteamID.Nil;
    public static bool Debug_MultiplayerSimulateClient = false;
    /// <summary>
    /// Each side's status has a companion Old field. In this class only Multiplayer_OwnStatus is
    /// read, by AddMultiplayerCycle, to decide whether requests are queued.
    /// </summary>
    public static MultiplayerStatus Multiplayer_OwnStatus = MultiplayerStatus.None;
    public static MultiplayerStatus Multiplayer_OpponentStatus = MultiplayerStatus.None;
    public static MultiplayerStatus Multiplayer_OwnStatusOld = MultiplayerStatus.None;
    public static MultiplayerStatus Multiplayer_OpponentStatusOld = MultiplayerStatus.None;
    /// <summary>
    /// AddMultiplayerCycle appends to this list. Nothing in this class removes entries, and the
    /// duplicate check below scans the whole list on every keyed call, so its cost grows with the
    /// list's length.
    /// </summary>
    public static List<DataItem> MultiplayerDataList = new List<DataItem>();

    /// <summary>
    /// Adds new multiplayer cycle request
    /// </summary>
    /// <param name="typeOfData">Type of request</param>
    /// <param name="dataObjectId">ID to check in list to avoid duplication</param>
    /// <param name="parameter">Request parameter</param>
    /// <param name="otherObjectId">Other numerical parameter</param>
    public static void AddMultiplayerCycle(NetworkMessageType typeOfData, int dataObjectId = 0, string parameter = null, int otherObjectId = 0)
    {
        // Only the host of a multiplayer game queues anything. On a client, or in a single-player
        // game, every call returns without effect.
        if (ScenarioData.IsMultiplayer() && Multiplayer_IsHost)
        {
            // Requests made in any other status, for example before the game has been initialized,
            // are dropped rather than held for later.
            if (Multiplayer_OwnStatus == MultiplayerStatus.GameInitialized ||
                Multiplayer_OwnStatus == MultiplayerStatus.StartDayClicked ||
                Multiplayer_OwnStatus == MultiplayerStatus.NextTurnClicked)
            {
                // An id of zero means there is no object to compare against, so such a request is
                // always appended. The TimeMode setter and other callers that omit the id take
                // this path and can queue duplicates.
                if (dataObjectId == 0)
                {
                    MultiplayerDataList.Add(new DataItem(typeOfData, dataObjectId, parameter, otherObjectId));
                }
                else if (typeOfData == NetworkMessageType.Data_UnitModelFire)
                {
                    // Fire events are appended even when their id is already queued. Three shots
                    // reported for object 42 therefore produce three separate items.
                    MultiplayerDataList.Add(new DataItem(typeOfData, dataObjectId, parameter, otherObjectId));
                }
                else if (MultiplayerDataList.Where(x => x.TypeOfData == typeOfData && x.DataObjectId == dataObjectId).Count() == 0)
                {
                    // Any other request with a non-zero id is added only if no queued item has the
                    // same type and id. When a match exists, the later call's parameter and
                    // otherObjectId are discarded. Two calls for id 42 and the same type leave one
                    // item that still carries the first call's parameter.
                    MultiplayerDataList.Add(new DataItem(typeOfData, dataObjectId, parameter, otherObjectId));
                }
            }
        }
    }

    //Game time
    public static float GameTimeElapsed = 0.0f;

    //Game cycle
    public static int GameCycle = 0;

    //Speed control
    public static float GameSpeedMin = 4.0f;
    /// <summary>
    /// Speed bounds are floats (4 to 256), while GameSpeedBeforePause, which holds a speed to
    /// return to after pausing, is an int.
    /// </summary>
    public static float GameSpeedMax = 256.0f;
    public static int GameSpeedBeforePause = 0;
    public static int WeGoSpeed = 64;
    public static int WeGoCycles = 3;

    //Hold for no hex
    public static HexCoordinates NullHex = HexCoordinates.FromOffsetCoordinates(0, 0);

    //Paths
    public static string ScenarioFolder = Application.streamingAssetsPath + "/Scenarios";
    /// <summary>
    /// These paths are built from Application.streamingAssetsPath with forward slashes when the
    /// class is first initialized. They therefore point into the read-only StreamingAssets content
    /// shipped with the build, unlike the writable folders at the top of the class.
    /// </summary>
    public static string ScenarioMapsFolder = Application.streamingAssetsPath + "/ScenarioMaps";
    public static string ScenarioHistoryFolder = Application.streamingAssetsPath + "/ScenarioHistory";
    public static string IntelMapsFolder = Application.streamingAssetsPath + "/IntelMaps";
    public static string CampaignMapsFolder = Application.streamingAssetsPath + "/CampaignMaps";
    public static string CampaignTemplatesFolder = Application.streamingAssetsPath + "/CampaignTemplates";
    public static string GameManualPath = Application.streamingAssetsPath + "/Manual & EULA/AaD North Africa Manual.pdf";

    //File extensions
    public static string ScenarioFileExtension = ".ics";
    /// <summary>
    /// Each extension includes its leading dot, so callers append it directly to a file name. Each
    /// saved-file kind has its own extension, which lets a listing filter by kind.
    /// </summary>
    public static string SaveGameExtension = ".icg";
    public static string TutorialExtension = ".ict";
    public static string CampaignExtension = ".cmp";
    public static string CampaignTemplateExtension = ".ctm";

    //Encryption key
    public static string EncryptKey = "ENCRYPTION_KEY_PLACEHOLDER";

    //Map change dates
    public static System.DateTime TobrukBypassDate = System.DateTime.Parse("1941-10-01");
    public static System.DateTime GazalaDate = System.DateTime.Parse("1942-05-01");
    public static System.DateTime AlamHalfaDate = System.DateTime.Parse("1942-09-01");
    public static System.DateTime SecondAlameinDate = System.DateTime.Parse("1942-10-01");

    //UI Scale
    public static float UIScale = 1.0f;

    //Unit Scale
    public static float UnitScale = 1.0f;

    //Cursor type for map
    public static CursorType CurrentCursor = CursorType.Default;

    //Cursor method center
    public static Vector2 CursorHotspot = new(9, 9);

    //Pathfinding hex grid size
    public static int GridCols = 256;
    /// <summary>
    /// The pathfinding grids are a fixed 256 by 256, independent of MapManager.MapCols and MapRows,
    /// which size the zone-of-control grids further down. GridLocation and every loop in
    /// InitMapsPathfinders use these two values, so any map must fit within 256 columns and 256
    /// rows.
    /// </summary>
    public static int GridRows = 256;

    //Pathfinding grids
    public static byte[] GridStandAX1 = new byte[GridCols * GridRows];
    /// <summary>
    /// Static field initializers run in source order, so GridCols and GridRows must stay declared
    /// above these arrays. Moved below them, both would still read zero here and every grid would
    /// be created with length zero. There are six grids per kind and side, one for each hex side 1
    /// to 6, and each holds 65,536 bytes. The sixty movement and supply grids plus six combat grids
    /// come to 4,325,376 bytes.
    /// </summary>
    public static byte[] GridStandAX2 = new byte[GridCols * GridRows];
    public static byte[] GridStandAX3 = new byte[GridCols * GridRows];
    public static byte[] GridStandAX4 = new byte[GridCols * GridRows];
    public static byte[] GridStandAX5 = new byte[GridCols * GridRows];
    public static byte[] GridStandAX6 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL1 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL2 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL3 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL4 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL5 = new byte[GridCols * GridRows];
    public static byte[] GridStandAL6 = new byte[GridCols * GridRows];

    /// <summary>
    /// The Mot grids differ from the Stand grids only on tracks, railroads and roads in dry
    /// weather. There, SetGridWeight_Cell writes RoadStand and RoadMot into the Mot grids where the
    /// Stand grids get TrackStand and RoadStand. GetMovementGrid hands out one set or the other
    /// depending on the movement type.
    /// </summary>
    public static byte[] GridMotAX1 = new byte[GridCols * GridRows];
    public static byte[] GridMotAX2 = new byte[GridCols * GridRows];
    public static byte[] GridMotAX3 = new byte[GridCols * GridRows];
    public static byte[] GridMotAX4 = new byte[GridCols * GridRows];
    public static byte[] GridMotAX5 = new byte[GridCols * GridRows];
    public static byte[] GridMotAX6 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL1 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL2 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL3 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL4 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL5 = new byte[GridCols * GridRows];
    public static byte[] GridMotAL6 = new byte[GridCols * GridRows];

    /// <summary>
    /// The Road grids mark roads, tracks and railroads as Superpassable but still charge
    /// SlopeRoughWadi on rough ground. This gives the road pathfinders a strong pull toward the
    /// road network.
    /// </summary>
    public static byte[] GridRoadAX1 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAX2 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAX3 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAX4 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAX5 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAX6 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL1 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL2 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL3 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL4 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL5 = new byte[GridCols * GridRows];
    public static byte[] GridRoadAL6 = new byte[GridCols * GridRows];

    /// <summary>
    /// The Clear grids give every passable terrain, rough ground and roads included, the same Clear
    /// weight. Only impassable sides, minefields and bridges vary, so these grids mainly encode
    /// where a unit can go at all.
    /// </summary>
    public static byte[] GridClearAX1 = new byte[GridCols * GridRows];
    public static byte[] GridClearAX2 = new byte[GridCols * GridRows];
    public static byte[] GridClearAX3 = new byte[GridCols * GridRows];
    public static byte[] GridClearAX4 = new byte[GridCols * GridRows];
    public static byte[] GridClearAX5 = new byte[GridCols * GridRows];
    public static byte[] GridClearAX6 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL1 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL2 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL3 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL4 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL5 = new byte[GridCols * GridRows];
    public static byte[] GridClearAL6 = new byte[GridCols * GridRows];

    /// <summary>
    /// The supply grids get Road weight on roads, Terrain weight on other passable land including
    /// tracks and railroads, and Impassable on blocking terrain. Minefields and bridges have their
    /// own supply values.
    /// </summary>
    public static byte[] GridSupplyAX1 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAX2 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAX3 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAX4 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAX5 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAX6 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL1 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL2 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL3 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL4 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL5 = new byte[GridCols * GridRows];
    public static byte[] GridSupplyAL6 = new byte[GridCols * GridRows];

    /// <summary>
    /// There is only one combat grid per hex side, shared by both sides. These grids are private,
    /// read only through GetCombatGrid, and written without the impassable guard, so the last layer
    /// written to a cell decides its value.
    /// </summary>
    private static byte[] CombatGrid1 = new byte[GridCols * GridRows];
    private static byte[] CombatGrid2 = new byte[GridCols * GridRows];
    private static byte[] CombatGrid3 = new byte[GridCols * GridRows];
    private static byte[] CombatGrid4 = new byte[GridCols * GridRows];
    private static byte[] CombatGrid5 = new byte[GridCols * GridRows];
    private static byte[] CombatGrid6 = new byte[GridCols * GridRows];

    //Arrows
    public static int DrawArrowSort = 0;

    //PlannedArrows
    public static int DrawPlannedArrowSort = 0;

    //SupplyArrows
    public static int DrawSupplyArrowSort = 0;

    //Unit firing delay random times
    public static float FireTimeMin = 10.0f;
    /// <summary>
    /// These are the bounds, in the game's float time units, between which a unit's random firing
    /// delay is picked.
    /// </summary>
    public static float FireTimeMax = 20.0f;

    //Unit target angle change will be random within these ranges
    public static float TargetAngleChangeMin = 10.0f;
    /// <summary>
    /// These are the bounds, in degrees, on how far a unit's target angle can change in one random
    /// step.
    /// </summary>
    public static float TargetAngleChangeMax = 30.0f;

    //New game setup
    public static string NewGameScenario = "";
    public static string NewGameScenarioJSON = "";
    /// <summary>
    /// These new-game settings default to a single-player Axis game at Normal AI with no scenario
    /// chosen; the empty strings mean no scenario has been picked yet.
    /// </summary>
    public static bool NewGameIsAxis = true;
    public static AILevelType NewGameAILevel = AILevelType.Normal;
    public static bool NewGameMultiplayer = false;

    //New scenario map
    public static int NewScenarioMap = 0;
    public static string NewScenarioPath = "";

    //Object pools
    public static StackList StackPool = new StackList();
    /// <summary>
    /// Axis and Allied air missions have separate pools, while stacks and explosions each share one
    /// pool between both sides.
    /// </summary>
    public static AirMissionList AirMissionPoolAX = new AirMissionList();
    public static AirMissionList AirMissionPoolAL = new AirMissionList();
    public static ExplosionList ExplosionPool = new ExplosionList();

    /// <summary>
    /// Resets grid weights for pathfinding
    /// </summary>
    public static void InitMapsPathfinders()
    {
        //Clear all grid values
        Array.Clear(GridStandAX1, 0, GridStandAX1.Length);
        // Clearing first removes weights left over from a previous map, weather or minefield
        // state. A rebuild after any change therefore starts from the same blank arrays as the
        // first call, without reallocating them.
        Array.Clear(GridStandAX2, 0, GridStandAX2.Length);
        Array.Clear(GridStandAX3, 0, GridStandAX3.Length);
        Array.Clear(GridStandAX4, 0, GridStandAX4.Length);
        Array.Clear(GridStandAX5, 0, GridStandAX5.Length);
        Array.Clear(GridStandAX6, 0, GridStandAX6.Length);
        Array.Clear(GridStandAL1, 0, GridStandAL1.Length);
        Array.Clear(GridStandAL2, 0, GridStandAL2.Length);
        Array.Clear(GridStandAL3, 0, GridStandAL3.Length);
        Array.Clear(GridStandAL4, 0, GridStandAL4.Length);
        Array.Clear(GridStandAL5, 0, GridStandAL5.Length);
        Array.Clear(GridStandAL6, 0, GridStandAL6.Length);

        Array.Clear(GridMotAX1, 0, GridMotAX1.Length);
        Array.Clear(GridMotAX2, 0, GridMotAX2.Length);
        Array.Clear(GridMotAX3, 0, GridMotAX3.Length);
        Array.Clear(GridMotAX4, 0, GridMotAX4.Length);
        Array.Clear(GridMotAX5, 0, GridMotAX5.Length);
        Array.Clear(GridMotAX6, 0, GridMotAX6.Length);
        Array.Clear(GridMotAL1, 0, GridMotAL1.Length);
        Array.Clear(GridMotAL2, 0, GridMotAL2.Length);
        Array.Clear(GridMotAL3, 0, GridMotAL3.Length);
        Array.Clear(GridMotAL4, 0, GridMotAL4.Length);
        Array.Clear(GridMotAL5, 0, GridMotAL5.Length);
        Array.Clear(GridMotAL6, 0, GridMotAL6.Length);

        Array.Clear(GridRoadAX1, 0, GridRoadAX1.Length);
        Array.Clear(GridRoadAX2, 0, GridRoadAX2.Length);
        Array.Clear(GridRoadAX3, 0, GridRoadAX3.Length);
        Array.Clear(GridRoadAX4, 0, GridRoadAX4.Length);
        Array.Clear(GridRoadAX5, 0, GridRoadAX5.Length);
        Array.Clear(GridRoadAX6, 0, GridRoadAX6.Length);
        Array.Clear(GridRoadAL1, 0, GridRoadAL1.Length);
        Array.Clear(GridRoadAL2, 0, GridRoadAL2.Length);
        Array.Clear(GridRoadAL3, 0, GridRoadAL3.Length);
        Array.Clear(GridRoadAL4, 0, GridRoadAL4.Length);
        Array.Clear(GridRoadAL5, 0, GridRoadAL5.Length);
        Array.Clear(GridRoadAL6, 0, GridRoadAL6.Length);

        Array.Clear(GridClearAX1, 0, GridClearAX1.Length);
        Array.Clear(GridClearAX2, 0, GridClearAX2.Length);
        Array.Clear(GridClearAX3, 0, GridClearAX3.Length);
        Array.Clear(GridClearAX4, 0, GridClearAX4.Length);
        Array.Clear(GridClearAX5, 0, GridClearAX5.Length);
        Array.Clear(GridClearAX6, 0, GridClearAX6.Length);
        Array.Clear(GridClearAL1, 0, GridClearAL1.Length);
        Array.Clear(GridClearAL2, 0, GridClearAL2.Length);
        Array.Clear(GridClearAL3, 0, GridClearAL3.Length);
        Array.Clear(GridClearAL4, 0, GridClearAL4.Length);
        Array.Clear(GridClearAL5, 0, GridClearAL5.Length);
        Array.Clear(GridClearAL6, 0, GridClearAL6.Length);

        Array.Clear(GridSupplyAX1, 0, GridSupplyAX1.Length);
        Array.Clear(GridSupplyAX2, 0, GridSupplyAX2.Length);
        Array.Clear(GridSupplyAX3, 0, GridSupplyAX3.Length);
        Array.Clear(GridSupplyAX4, 0, GridSupplyAX4.Length);
        Array.Clear(GridSupplyAX5, 0, GridSupplyAX5.Length);
        Array.Clear(GridSupplyAX6, 0, GridSupplyAX6.Length);
        Array.Clear(GridSupplyAL1, 0, GridSupplyAL1.Length);
        Array.Clear(GridSupplyAL2, 0, GridSupplyAL2.Length);
        Array.Clear(GridSupplyAL3, 0, GridSupplyAL3.Length);
        Array.Clear(GridSupplyAL4, 0, GridSupplyAL4.Length);
        Array.Clear(GridSupplyAL5, 0, GridSupplyAL5.Length);
        Array.Clear(GridSupplyAL6, 0, GridSupplyAL6.Length);

        // The combat grids are cleared in the same pass, so a rebuild also resets terrain combat
        // values and not just movement.
        Array.Clear(CombatGrid1, 0, CombatGrid1.Length);
        Array.Clear(CombatGrid2, 0, CombatGrid2.Length);
        Array.Clear(CombatGrid3, 0, CombatGrid3.Length);
        Array.Clear(CombatGrid4, 0, CombatGrid4.Length);
        Array.Clear(CombatGrid5, 0, CombatGrid5.Length);
        Array.Clear(CombatGrid6, 0, CombatGrid6.Length);

        //Initialize grid values as impassable
        for (int col = 0; col < GameGlobal.GridCols; col++)
        {
            for (int row = 0; row < GameGlobal.GridRows; row++)
            {
                // The cell index is row-major: column 10 of row 3 becomes 3 * 256 + 10 = 778. The
                // same index addresses every grid.
                int location = GridLocation(col, row);

                // These writes pass overrideImpassable false, but the cell always ends up
                // Impassable either way. A cleared cell that differs from Impassable is
                // overwritten, and if Impassable happened to equal the cleared value the guard
                // would skip a write that is not needed.
                SetMovementWeightCell(GridStandAX1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAX2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAX3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAX4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAX5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAX6, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridStandAL6, location, MovementWeight.Impassable, false);

                SetMovementWeightCell(GridMotAX1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAX2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAX3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAX4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAX5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAX6, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridMotAL6, location, MovementWeight.Impassable, false);

                SetMovementWeightCell(GridRoadAX1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAX2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAX3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAX4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAX5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAX6, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridRoadAL6, location, MovementWeight.Impassable, false);

                SetMovementWeightCell(GridClearAX1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAX2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAX3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAX4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAX5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAX6, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL1, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL2, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL3, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL4, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL5, location, MovementWeight.Impassable, false);
                SetMovementWeightCell(GridClearAL6, location, MovementWeight.Impassable, false);

                SetSupplyWeightCell(GridSupplyAX1, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAX2, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAX3, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAX4, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAX5, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAX6, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL1, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL2, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL3, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL4, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL5, location, SupplyWeight.Impassable, false);
                SetSupplyWeightCell(GridSupplyAL6, location, SupplyWeight.Impassable, false);

                // Combat cells have no guard, so they are written unconditionally.
                SetCombatWeightCell(CombatGrid1, location, CombatWeight.Impassable);
                SetCombatWeightCell(CombatGrid2, location, CombatWeight.Impassable);
                SetCombatWeightCell(CombatGrid3, location, CombatWeight.Impassable);
                SetCombatWeightCell(CombatGrid4, location, CombatWeight.Impassable);
                SetCombatWeightCell(CombatGrid5, location, CombatWeight.Impassable);
                SetCombatWeightCell(CombatGrid6, location, CombatWeight.Impassable);
            }
        }

        //Get tile map values for land
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                // LandMap resolves to the layer of the currently selected map set. The scan covers
                // the full 256 by 256 area, and cells where GetTileAt returns null keep the
                // blanket Impassable on every side.
                var tile = GameGlobal.LandMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // No directions are passed, which SetGridWeight_Side expands to all six sides.
                    // overrideImpassable is true so the land weight replaces the initial
                    // Impassable, and setAdjacent is false so only this hex changes.
                    SetGridWeight(tile.name, col, row, false, true);
                }
            }
        }

        //Get tile map values for slopes
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                var tile = GameGlobal.SlopeMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // Slope tiles write only the listed sides, with overrideImpassable false so
                    // they never reopen a closed side. setAdjacent is true, so for each listed
                    // side d, the neighbour lying in direction OppositeDirection(d) also has that
                    // same side number written. Slope27 covers all six sides. A slope tile whose
                    // name matches none of the numbered patterns is skipped entirely.
                    if (tile.name.Contains("Slope01")) { SetGridWeight(tile.name, col, row, true, false, 3, 4); }
                    else if (tile.name.Contains("Slope02")) { SetGridWeight(tile.name, col, row, true, false, 3, 4, 5); }
                    else if (tile.name.Contains("Slope03")) { SetGridWeight(tile.name, col, row, true, false, 4, 5); }
                    else if (tile.name.Contains("Slope04")) { SetGridWeight(tile.name, col, row, true, false, 4); }
                    else if (tile.name.Contains("Slope05")) { SetGridWeight(tile.name, col, row, true, false, 3); }
                    else if (tile.name.Contains("Slope06")) { SetGridWeight(tile.name, col, row, true, false, 2, 3, 4); }
                    else if (tile.name.Contains("Slope07")) { SetGridWeight(tile.name, col, row, true, false, 2, 3); }
                    else if (tile.name.Contains("Slope08")) { SetGridWeight(tile.name, col, row, true, false, 5, 6); }
                    else if (tile.name.Contains("Slope09")) { SetGridWeight(tile.name, col, row, true, false, 1, 5, 6); }
                    else if (tile.name.Contains("Slope10")) { SetGridWeight(tile.name, col, row, true, false, 1, 6); }
                    else if (tile.name.Contains("Slope11")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 6); }
                    else if (tile.name.Contains("Slope12")) { SetGridWeight(tile.name, col, row, true, false, 2); }
                    else if (tile.name.Contains("Slope13")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 3); }
                    else if (tile.name.Contains("Slope14")) { SetGridWeight(tile.name, col, row, true, false, 1, 2); }
                    else if (tile.name.Contains("Slope15")) { SetGridWeight(tile.name, col, row, true, false, 1); }
                    else if (tile.name.Contains("Slope16")) { SetGridWeight(tile.name, col, row, true, false, 4, 5, 6); }
                    else if (tile.name.Contains("Slope17")) { SetGridWeight(tile.name, col, row, true, false, 6); }
                    else if (tile.name.Contains("Slope18")) { SetGridWeight(tile.name, col, row, true, false, 5); }
                    else if (tile.name.Contains("Slope19")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 4, 5, 6); }
                    else if (tile.name.Contains("Slope20")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 4, 5); }
                    else if (tile.name.Contains("Slope21")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 3, 6); }
                    else if (tile.name.Contains("Slope22")) { SetGridWeight(tile.name, col, row, true, false, 3, 4, 5, 6); }
                    else if (tile.name.Contains("Slope23")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 3, 4, 6); }
                    else if (tile.name.Contains("Slope24")) { SetGridWeight(tile.name, col, row, true, false, 1, 3, 4, 5, 6); }
                    else if (tile.name.Contains("Slope25")) { SetGridWeight(tile.name, col, row, true, false, 1, 3, 4, 6); }
                    else if (tile.name.Contains("Slope26")) { SetGridWeight(tile.name, col, row, true, false, 1, 3, 4, 5); }
                    else if (tile.name.Contains("Slope27")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 3, 4, 5, 6); }
                }
            }
        }

        //Get tile map values for escarpments
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                var tile = GameGlobal.EscarpmentMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // Escarpment names fall into the impassable movement branch of
                    // SetGridWeight_Cell, so the listed sides and the matching neighbour sides
                    // close regardless of the guard. They also receive the Escarpment combat
                    // weight. Escarpment01 on a hex, for example, closes sides 4 and 5 of that
                    // hex.
                    if (tile.name.Contains("Escarpment01")) { SetGridWeight(tile.name, col, row, true, false, 4, 5); }
                    else if (tile.name.Contains("Escarpment02")) { SetGridWeight(tile.name, col, row, true, false, 4); }
                    else if (tile.name.Contains("Escarpment03")) { SetGridWeight(tile.name, col, row, true, false, 3, 4, 5); }
                    else if (tile.name.Contains("Escarpment04")) { SetGridWeight(tile.name, col, row, true, false, 4); }
                    else if (tile.name.Contains("Escarpment05")) { SetGridWeight(tile.name, col, row, true, false, 5); }
                    else if (tile.name.Contains("Escarpment06")) { SetGridWeight(tile.name, col, row, true, false, 5, 6); }
                    else if (tile.name.Contains("Escarpment07")) { SetGridWeight(tile.name, col, row, true, false, 4, 5, 6); }
                    else if (tile.name.Contains("Escarpment08")) { SetGridWeight(tile.name, col, row, true, false, 6); }
                    else if (tile.name.Contains("Escarpment09")) { SetGridWeight(tile.name, col, row, true, false, 3, 4); }
                    else if (tile.name.Contains("Escarpment10")) { SetGridWeight(tile.name, col, row, true, false, 2, 3, 4); }
                    else if (tile.name.Contains("Escarpment11")) { SetGridWeight(tile.name, col, row, true, false, 3); }
                    else if (tile.name.Contains("Escarpment12")) { SetGridWeight(tile.name, col, row, true, false, 2, 3); }
                    else if (tile.name.Contains("Escarpment13")) { SetGridWeight(tile.name, col, row, true, false, 1, 2, 3); }
                }
            }
        }

        //Get tile map values for tracks
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                var tile = GameGlobal.TrackMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // Tracks pass setAdjacent false and overrideImpassable true. A track can
                    // therefore reopen a side of its own hex that a slope or escarpment closed,
                    // while the neighbour's side written by that slope or escarpment stays as it
                    // was. Track01, for example, rewrites sides 2 and 5 of its hex with track
                    // weights.
                    if (tile.name.Contains("Track01")) { SetGridWeight(tile.name, col, row, false, true, 2, 5); }
                    else if (tile.name.Contains("Track02")) { SetGridWeight(tile.name, col, row, false, true, 2, 6); }
                    else if (tile.name.Contains("Track03")) { SetGridWeight(tile.name, col, row, false, true, 2, 4); }
                    else if (tile.name.Contains("Track04")) { SetGridWeight(tile.name, col, row, false, true, 1, 4); }
                    else if (tile.name.Contains("Track05")) { SetGridWeight(tile.name, col, row, false, true, 1, 5); }
                    else if (tile.name.Contains("Track06")) { SetGridWeight(tile.name, col, row, false, true, 1, 3); }
                    else if (tile.name.Contains("Track07")) { SetGridWeight(tile.name, col, row, false, true, 3, 6); }
                    else if (tile.name.Contains("Track08")) { SetGridWeight(tile.name, col, row, false, true, 5); }
                    else if (tile.name.Contains("Track09")) { SetGridWeight(tile.name, col, row, false, true, 3, 5); }
                    else if (tile.name.Contains("Track10")) { SetGridWeight(tile.name, col, row, false, true, 4, 6); }
                    else if (tile.name.Contains("Track11")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 5, 6); }
                    else if (tile.name.Contains("Track12")) { SetGridWeight(tile.name, col, row, false, true, 2, 4, 5, 6); }
                    else if (tile.name.Contains("Track13")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 5, 6); }
                    else if (tile.name.Contains("Track14")) { SetGridWeight(tile.name, col, row, false, true, 3, 4, 6); }
                    else if (tile.name.Contains("Track15")) { SetGridWeight(tile.name, col, row, false, true, 1, 4, 6); }
                    else if (tile.name.Contains("Track16")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 5); }
                    else if (tile.name.Contains("Track17")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 4, 5); }
                    else if (tile.name.Contains("Track18")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 3); }
                    else if (tile.name.Contains("Track19")) { SetGridWeight(tile.name, col, row, false, true, 4, 5, 6); }
                    else if (tile.name.Contains("Track20")) { SetGridWeight(tile.name, col, row, false, true, 1, 3, 5); }
                    else if (tile.name.Contains("Track21")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 4); }
                    else if (tile.name.Contains("Track22")) { SetGridWeight(tile.name, col, row, false, true, 2, 4, 6); }
                    else if (tile.name.Contains("Track23")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 4); }
                    else if (tile.name.Contains("Track24")) { SetGridWeight(tile.name, col, row, false, true, 2, 4, 5); }
                    else if (tile.name.Contains("Track25")) { SetGridWeight(tile.name, col, row, false, true, 3, 5, 6); }
                }
            }
        }

        //Get tile map values for railroads
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                var tile = GameGlobal.RailroadMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // Railroad tiles go through the same track/railroad branch of
                    // SetGridWeight_Cell as tracks and produce identical weights. Where both exist
                    // on one side, running after the track layer changes nothing.
                    if (tile.name.Contains("Railroad01")) { SetGridWeight(tile.name, col, row, false, true, 2, 5); }
                    else if (tile.name.Contains("Railroad02")) { SetGridWeight(tile.name, col, row, false, true, 2, 6); }
                    else if (tile.name.Contains("Railroad03")) { SetGridWeight(tile.name, col, row, false, true, 2, 4); }
                    else if (tile.name.Contains("Railroad04")) { SetGridWeight(tile.name, col, row, false, true, 1, 4); }
                    else if (tile.name.Contains("Railroad05")) { SetGridWeight(tile.name, col, row, false, true, 1, 5); }
                    else if (tile.name.Contains("Railroad06")) { SetGridWeight(tile.name, col, row, false, true, 1, 3); }
                    else if (tile.name.Contains("Railroad07")) { SetGridWeight(tile.name, col, row, false, true, 3, 6); }
                    else if (tile.name.Contains("Railroad08")) { SetGridWeight(tile.name, col, row, false, true, 1, 6); }
                    else if (tile.name.Contains("Railroad09")) { SetGridWeight(tile.name, col, row, false, true, 3, 5); }
                    else if (tile.name.Contains("Railroad10")) { SetGridWeight(tile.name, col, row, false, true, 4, 6); }
                    else if (tile.name.Contains("Railroad11")) { SetGridWeight(tile.name, col, row, false, true, 1, 2); }
                    else if (tile.name.Contains("Railroad12")) { SetGridWeight(tile.name, col, row, false, true, 2, 5, 6); }
                    else if (tile.name.Contains("Railroad13")) { SetGridWeight(tile.name, col, row, false, true, 1, 3, 4); }
                    else if (tile.name.Contains("Railroad14")) { SetGridWeight(tile.name, col, row, false, true, 1, 4, 5); }
                    else if (tile.name.Contains("Railroad15")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 5); }
                    else if (tile.name.Contains("Railroad16")) { SetGridWeight(tile.name, col, row, false, true, 4, 5); }
                    else if (tile.name.Contains("Railroad17")) { SetGridWeight(tile.name, col, row, false, true, 2, 4, 5); }
                    else if (tile.name.Contains("Railroad18")) { SetGridWeight(tile.name, col, row, false, true, 1, 3, 5); }
                    else if (tile.name.Contains("Railroad19")) { SetGridWeight(tile.name, col, row, false, true, 2); }
                    else if (tile.name.Contains("Railroad20")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 5); }
                    else if (tile.name.Contains("Railroad21")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 6); }
                    else if (tile.name.Contains("Railroad22")) { SetGridWeight(tile.name, col, row, false, true, 1); }
                }
            }
        }

        //Get tile map values for roads
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                var tile = GameGlobal.RoadMap.GetTileAt(col, row);

                if (tile != null)
                {
                    // Roads are the last tile layer. On any side shared with a track or railroad,
                    // the road values (RoadStand, RoadMot, Superpassable, Road supply) replace the
                    // track ones. In a rainstorm all three kinds write plain Clear instead.
                    if (tile.name.Contains("Road01")) { SetGridWeight(tile.name, col, row, false, true, 2, 5); }
                    else if (tile.name.Contains("Road02")) { SetGridWeight(tile.name, col, row, false, true, 2, 6); }
                    else if (tile.name.Contains("Road03")) { SetGridWeight(tile.name, col, row, false, true, 2, 4); }
                    else if (tile.name.Contains("Road04")) { SetGridWeight(tile.name, col, row, false, true, 1, 4); }
                    else if (tile.name.Contains("Road05")) { SetGridWeight(tile.name, col, row, false, true, 1, 5); }
                    else if (tile.name.Contains("Road06")) { SetGridWeight(tile.name, col, row, false, true, 1, 3); }
                    else if (tile.name.Contains("Road07")) { SetGridWeight(tile.name, col, row, false, true, 3, 6); }
                    else if (tile.name.Contains("Road08")) { SetGridWeight(tile.name, col, row, false, true, 1, 6); }
                    else if (tile.name.Contains("Road09")) { SetGridWeight(tile.name, col, row, false, true, 3, 5); }
                    else if (tile.name.Contains("Road10")) { SetGridWeight(tile.name, col, row, false, true, 4, 6); }
                    else if (tile.name.Contains("Road11")) { SetGridWeight(tile.name, col, row, false, true, 1, 2); }
                    else if (tile.name.Contains("Road12")) { SetGridWeight(tile.name, col, row, false, true, 2, 5, 6); }
                    else if (tile.name.Contains("Road13")) { SetGridWeight(tile.name, col, row, false, true, 1, 3, 4); }
                    else if (tile.name.Contains("Road14")) { SetGridWeight(tile.name, col, row, false, true, 1, 4, 5); }
                    else if (tile.name.Contains("Road15")) { SetGridWeight(tile.name, col, row, false, true, 1, 2, 5); }
                    else if (tile.name.Contains("Road16")) { SetGridWeight(tile.name, col, row, false, true, 4, 5); }
                    else if (tile.name.Contains("Road17")) { SetGridWeight(tile.name, col, row, false, true, 2, 4, 5); }
                    else if (tile.name.Contains("Road18")) { SetGridWeight(tile.name, col, row, false, true, 1, 3, 5); }
                    else if (tile.name.Contains("Road19")) { SetGridWeight(tile.name, col, row, false, true, 2); }
                    else if (tile.name.Contains("Road20")) { SetGridWeight(tile.name, col, row, false, true, 2, 3, 5); }
                    else if (tile.name.Contains("Road21")) { SetGridWeight(tile.name, col, row, false, true, 1); }
                }
            }
        }

        //Get minefield values
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                // Minefields are applied after every terrain layer. The weights saved on each
                // minefield are therefore the finished terrain values of its hex, and the scan
                // asks ScenarioData.Minefields for each of the 65,536 cells in turn.
                Minefield minefield = ScenarioData.Minefields.InHex(col, row);

                if (minefield != null)
                {
                    UpdateMinefieldPathfinders(minefield);
                }
            }
        }


        //Get all bridge values
        for (int col = 0; col < GridCols; col++)
        {
            for (int row = 0; row < GridRows; row++)
            {
                // Bridges run last with overrideImpassable true, so an active bridge opens its hex
                // even over terrain that every earlier layer closed.
                Bridge bridge = ScenarioData.Bridges.InHex(col, row);

                if (bridge != null)
                {
                    UpdateBridgePathfinders(bridge);
                }
            }
        }

        //Create Pathfinders
        if (PathFinderRoadAX == null)
        {
            // Each pathfinder is created once, on the first call. Later rebuilds pass the same six
            // arrays to Update, because InitMapsPathfinders refills those arrays in place and
            // never reallocates them.
            PathFinderRoadAX = new PathFinderFast(GridRoadAX1, GridRoadAX2, GridRoadAX3, GridRoadAX4, GridRoadAX5, GridRoadAX6);
        }
        else
        {
            // On rebuilds the finder is refreshed rather than replaced, so callers holding the
            // object returned by GetPathFinderRoad keep a valid reference.
            PathFinderRoadAX.Update(GridRoadAX1, GridRoadAX2, GridRoadAX3, GridRoadAX4, GridRoadAX5, GridRoadAX6);
        }

        if (PathFinderRoadAL == null)
        {
            PathFinderRoadAL = new PathFinderFast(GridRoadAL1, GridRoadAL2, GridRoadAL3, GridRoadAL4, GridRoadAL5, GridRoadAL6);
        }
        else
        {
            PathFinderRoadAL.Update(GridRoadAL1, GridRoadAL2, GridRoadAL3, GridRoadAL4, GridRoadAL5, GridRoadAL6);
        }

        if (PathFinderClearAX == null)
        {
            PathFinderClearAX = new PathFinderFast(GridClearAX1, GridClearAX2, GridClearAX3, GridClearAX4, GridClearAX5, GridClearAX6);
        }
        else
        {
            PathFinderClearAX.Update(GridClearAX1, GridClearAX2, GridClearAX3, GridClearAX4, GridClearAX5, GridClearAX6);
        }

        if (PathFinderClearAL == null)
        {
            PathFinderClearAL = new PathFinderFast(GridClearAL1, GridClearAL2, GridClearAL3, GridClearAL4, GridClearAL5, GridClearAL6);
        }
        else
        {
            PathFinderClearAL.Update(GridClearAL1, GridClearAL2, GridClearAL3, GridClearAL4, GridClearAL5, GridClearAL6);
        }

        if (DirectPathAX == null)
        {
            // DirectPath is also given LandMap, which follows the current ScenarioMap. A map
            // switch therefore needs a rebuild for the helper to see the new land layer.
            DirectPathAX = new DirectPath(LandMap, GridClearAX1, GridClearAX2, GridClearAX3, GridClearAX4, GridClearAX5, GridClearAX6);
        }
        else
        {
            DirectPathAX.Update(LandMap, GridClearAX1, GridClearAX2, GridClearAX3, GridClearAX4, GridClearAX5, GridClearAX6);
        }

        if (DirectPathAL == null)
        {
            DirectPathAL = new DirectPath(LandMap, GridClearAL1, GridClearAL2, GridClearAL3, GridClearAL4, GridClearAL5, GridClearAL6);
        }
        else
        {
            DirectPathAL.Update(LandMap, GridClearAL1, GridClearAL2, GridClearAL3, GridClearAL4, GridClearAL5, GridClearAL6);
        }
    }

    /// <summary>
    /// Set grid weight for a hex side
    /// </summary>
    /// <param name="isAxis">Weight for Axis?</param>
    /// <param name="tileName">Name of TileMap tile used</param>
    /// <param name="col">Col of hex</param>
    /// <param name="row">Row of hex</param>
    /// <param name="setAdjacent">Set the opposite hex side from the other hex as well?</param>
    /// <param name="overrideImpassable">Override an already existing impassable value?</param>
    /// <param name="directionA">Direction where weight should be set</param>
    /// <param name="directionB">Direction where weight should be set</param>
    /// <param name="directionC">Direction where weight should be set</param>
    /// <param name="directionD">Direction where weight should be set</param>
    /// <param name="directionE">Direction where weight should be set</param>
    /// <param name="directionF">Direction where weight should be set</param>
    private static void SetGridWeight_Side(bool isAxis, string tileName, int col, int row, bool setAdjacent, bool overrideImpassable, int directionA = 0, int directionB = 0, int directionC = 0, int directionD = 0, int directionE = 0, int directionF = 0)
    {
        // A zero first direction means the whole hex, so all six sides are filled in. That also
        // makes the adjacent pass below visit all six neighbours. If only directionA is set,
        // exactly one side is written, because 0 never matches the side numbers 1 to 6.
        if (directionA == 0)
        {
            directionA = 1;
            directionB = 2;
            directionC = 3;
            directionD = 4;
            directionE = 5;
            directionF = 6;
        }

        // The same index is used for every grid of every kind and both sides.
        int location = GridLocation(col, row);

        if (isAxis == true)
        {
            // Side d writes grid d of all five kinds for this side, plus combat grid d. Because
            // the combat grids are shared, the Allied call that follows repeats the identical
            // combat write.
            if (directionA == 1 || directionB == 1 || directionC == 1 || directionD == 1 || directionE == 1 || directionF == 1)
            {
                SetGridWeight_Cell(GridStandAX1, GridMotAX1, GridRoadAX1, GridClearAX1, GridSupplyAX1, CombatGrid1, tileName, location, overrideImpassable);
            }
            if (directionA == 2 || directionB == 2 || directionC == 2 || directionD == 2 || directionE == 2 || directionF == 2)
            {
                SetGridWeight_Cell(GridStandAX2, GridMotAX2, GridRoadAX2, GridClearAX2, GridSupplyAX2, CombatGrid2, tileName, location, overrideImpassable);
            }
            if (directionA == 3 || directionB == 3 || directionC == 3 || directionD == 3 || directionE == 3 || directionF == 3)
            {
                SetGridWeight_Cell(GridStandAX3, GridMotAX3, GridRoadAX3, GridClearAX3, GridSupplyAX3, CombatGrid3, tileName, location, overrideImpassable);
            }
            if (directionA == 4 || directionB == 4 || directionC == 4 || directionD == 4 || directionE == 4 || directionF == 4)
            {
                SetGridWeight_Cell(GridStandAX4, GridMotAX4, GridRoadAX4, GridClearAX4, GridSupplyAX4, CombatGrid4, tileName, location, overrideImpassable);
            }
            if (directionA == 5 || directionB == 5 || directionC == 5 || directionD == 5 || directionE == 5 || directionF == 5)
            {
                SetGridWeight_Cell(GridStandAX5, GridMotAX5, GridRoadAX5, GridClearAX5, GridSupplyAX5, CombatGrid5, tileName, location, overrideImpassable);
            }
            if (directionA == 6 || directionB == 6 || directionC == 6 || directionD == 6 || directionE == 6 || directionF == 6)
            {
                SetGridWeight_Cell(GridStandAX6, GridMotAX6, GridRoadAX6, GridClearAX6, GridSupplyAX6, CombatGrid6, tileName, location, overrideImpassable);
            }
        }
        else
        {
            // The Allied branch mirrors the Axis one exactly, using the same tile name and guard.
            // Within this class the two sides' grids therefore always receive the same values.
            if (directionA == 1 || directionB == 1 || directionC == 1 || directionD == 1 || directionE == 1 || directionF == 1)
            {
                SetGridWeight_Cell(GridStandAL1, GridMotAL1, GridRoadAL1, GridClearAL1, GridSupplyAL1, CombatGrid1, tileName, location, overrideImpassable);
            }
            if (directionA == 2 || directionB == 2 || directionC == 2 || directionD == 2 || directionE == 2 || directionF == 2)
            {
                SetGridWeight_Cell(GridStandAL2, GridMotAL2, GridRoadAL2, GridClearAL2, GridSupplyAL2, CombatGrid2, tileName, location, overrideImpassable);
            }
            if (directionA == 3 || directionB == 3 || directionC == 3 || directionD == 3 || directionE == 3 || directionF == 3)
            {
                SetGridWeight_Cell(GridStandAL3, GridMotAL3, GridRoadAL3, GridClearAL3, GridSupplyAL3, CombatGrid3, tileName, location, overrideImpassable);
            }
            if (directionA == 4 || directionB == 4 || directionC == 4 || directionD == 4 || directionE == 4 || directionF == 4)
            {
                SetGridWeight_Cell(GridStandAL4, GridMotAL4, GridRoadAL4, GridClearAL4, GridSupplyAL4, CombatGrid4, tileName, location, overrideImpassable);
            }
            if (directionA == 5 || directionB == 5 || directionC == 5 || directionD == 5 || directionE == 5 || directionF == 5)
            {
                SetGridWeight_Cell(GridStandAL5, GridMotAL5, GridRoadAL5, GridClearAL5, GridSupplyAL5, CombatGrid5, tileName, location, overrideImpassable);
            }
            if (directionA == 6 || directionB == 6 || directionC == 6 || directionD == 6 || directionE == 6 || directionF == 6)
            {
                SetGridWeight_Cell(GridStandAL6, GridMotAL6, GridRoadAL6, GridClearAL6, GridSupplyAL6, CombatGrid6, tileName, location, overrideImpassable);
            }
        }

        //Adjacent direction, if true
        if (setAdjacent == true)
        {
            // For each side given, the neighbour lying in direction OppositeDirection(d) has that
            // same side written through SetGridWeight. That call runs for both sides and passes
            // setAdjacent false, so the recursion stops after one level. It also passes
            // overrideImpassable false, so a neighbour's closed side stays closed unless the tile
            // itself is an impassable kind.
            int adjacentDirection = 0;
            HexCoordinates adjacentTile;

            if (directionA != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionA);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                // Neighbours that IsHexInMap rejects are skipped, so a hex on the grid edge writes
                // only its own sides.
                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }

            if (directionB != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionB);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }

            if (directionC != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionC);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }

            if (directionD != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionD);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }

            if (directionE != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionE);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }

            if (directionF != 0)
            {
                adjacentDirection = Util.OppositeDirection(directionF);
                adjacentTile = Util.GetAdjacentHex(HexCoordinates.FromOffsetCoordinates(col, row), adjacentDirection);

                if (Util.IsHexInMap(GridStandAX1, adjacentTile) == true)
                {
                    SetGridWeight(tileName, adjacentTile.Col, adjacentTile.Row, false, false, adjacentDirection);
                }
            }
        }
    }

    /// <summary>
    /// Set grid weight for all movement types and supply
    /// </summary>
    /// <param name="gridStand">Grid array to set</param>
    /// <param name="gridMot">Grid array to set</param>
    /// <param name="gridRoad">Grid array to set</param>
    /// <param name="gridClear">Grid array to set</param>
    /// <param name="gridSupply">Grid array to set</param>
    /// <param name="combatGrid">Grid array to set</param>
    /// <param name="tileName">Map tile name</param>
    /// <param name="location">Hex location in array</param>
    /// <param name="overrideImpassable">Override an already existing impassable value?</param>
    private static void SetGridWeight_Cell(byte[] gridStand, byte[] gridMot, byte[] gridRoad, byte[] gridClear, byte[] gridSupply, byte[] combatGrid, string tileName, int location, bool overrideImpassable)
    {
        //Movement
        //Clear
        if (tileName.Contains("Clear") || tileName.Contains("Land") || tileName.Contains("Delta") ||
            ((tileName.Contains("Track") && ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)) ||
            ((tileName.Contains("Road") && ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)) ||
            (tileName.Contains("Railroad") && ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm))
        {
            // Tile names are checked as substrings in branch order, and the first match decides
            // movement and supply. That is why in a rainstorm, tracks, roads and railroads land in
            // this Clear branch before their own branches can match. Any name containing Clear,
            // Land or Delta counts as clear even if it also names a road.
            SetMovementWeightCell(gridStand, location, MovementWeight.Clear, overrideImpassable);
            SetMovementWeightCell(gridMot, location, MovementWeight.Clear, overrideImpassable);
            SetMovementWeightCell(gridRoad, location, MovementWeight.Clear, overrideImpassable);
            SetMovementWeightCell(gridClear, location, MovementWeight.Clear, overrideImpassable);

            SetSupplyWeightCell(gridSupply, location, SupplyWeight.Terrain, overrideImpassable);
        }
        //Rough, slope, wadi
        else if (tileName.Contains("Rough") || tileName.Contains("Slope") ||
                 (tileName.Contains("Wadi") && ScenarioData.ScenarioWeatherToday != WeatherType.Rainstorm))
        {
            // Rough, slope and dry wadi charge SlopeRoughWadi in the Stand, Mot and Road grids but
            // leave the Clear grid at Clear. In a rainstorm, wadi skips this branch and reaches
            // the impassable branch below.
            SetMovementWeightCell(gridStand, location, MovementWeight.SlopeRoughWadi, overrideImpassable);
            SetMovementWeightCell(gridMot, location, MovementWeight.SlopeRoughWadi, overrideImpassable);
            SetMovementWeightCell(gridRoad, location, MovementWeight.SlopeRoughWadi, overrideImpassable);
            SetMovementWeightCell(gridClear, location, MovementWeight.Clear, overrideImpassable);

            SetSupplyWeightCell(gridSupply, location, SupplyWeight.Terrain, overrideImpassable);
        }
        //Track, railroad
        else if ((tileName.Contains("Track") && ScenarioData.ScenarioWeatherToday != WeatherType.Rainstorm) ||
                 (tileName.Contains("Railroad") && ScenarioData.ScenarioWeatherToday != WeatherType.Rainstorm))
        {
            // Dry tracks and railroads give infantry-type movement TrackStand and the Mot grids
            // RoadStand, while the Road grid marks them Superpassable. Supply still pays Terrain,
            // unlike roads.
            SetMovementWeightCell(gridStand, location, MovementWeight.TrackStand, overrideImpassable);
            SetMovementWeightCell(gridMot, location, MovementWeight.RoadStand, overrideImpassable);
            SetMovementWeightCell(gridRoad, location, MovementWeight.Superpassable, overrideImpassable);
            SetMovementWeightCell(gridClear, location, MovementWeight.Clear, overrideImpassable);

            SetSupplyWeightCell(gridSupply, location, SupplyWeight.Terrain, overrideImpassable);
        }
        //Road
        else if (tileName.Contains("Road") && ScenarioData.ScenarioWeatherToday != WeatherType.Rainstorm)
        {
            // A dry road is the only branch that writes Road supply weight, so supply lines prefer
            // roads over tracks and railroads.
            SetMovementWeightCell(gridStand, location, MovementWeight.RoadStand, overrideImpassable);
            SetMovementWeightCell(gridMot, location, MovementWeight.RoadMot, overrideImpassable);
            SetMovementWeightCell(gridRoad, location, MovementWeight.Superpassable, overrideImpassable);
            SetMovementWeightCell(gridClear, location, MovementWeight.Clear, overrideImpassable);

            SetSupplyWeightCell(gridSupply, location, SupplyWeight.Road, overrideImpassable);
        }
        //Impassable
        else if (tileName.Contains("Sea") ||
                 tileName.Contains("Escarpment") ||
                 tileName.Contains("Sebkha") ||
                 tileName.Contains("Lake") ||
                 tileName.Contains("River") ||
                 tileName.Contains("Sand") ||
                 (tileName.Contains("Wadi") && ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm))
        {
            // Escarpment, sea, sebkha, lake, river, sand and flooded wadi close the side in all
            // five kinds. A name that matches none of the five branches, such as an unlisted tile,
            // leaves the movement and supply cells unchanged.
            SetMovementWeightCell(gridStand, location, MovementWeight.Impassable, overrideImpassable);
            SetMovementWeightCell(gridMot, location, MovementWeight.Impassable, overrideImpassable);
            SetMovementWeightCell(gridRoad, location, MovementWeight.Impassable, overrideImpassable);
            SetMovementWeightCell(gridClear, location, MovementWeight.Impassable, overrideImpassable);

            SetSupplyWeightCell(gridSupply, location, SupplyWeight.Impassable, overrideImpassable);
        }

        //Combat
        //Clear
        if (tileName.Contains("Clear") || tileName.Contains("Land") || tileName.Contains("Delta"))
        {
            // Combat ignores the weather. Wadi always counts as SlopeRoughWadi, and a road, track
            // or railroad tile name containing none of these words leaves the combat cell with
            // whatever the land layer wrote.
            SetCombatWeightCell(combatGrid, location, CombatWeight.Clear);
        }
        //Rough, slope, wadi
        else if (tileName.Contains("Rough") || tileName.Contains("Slope") || tileName.Contains("Wadi"))
        {
            SetCombatWeightCell(combatGrid, location, CombatWeight.SlopeRoughWadi);
        }
        //Escarpment
        else if (tileName.Contains("Escarpment"))
        {
            // Escarpment gets its own combat value, while the movement branches above simply treat
            // it as impassable.
            SetCombatWeightCell(combatGrid, location, CombatWeight.Escarpment);
        }
        //Impassable
        else if (tileName.Contains("Sea") ||
                 tileName.Contains("Sebkha") ||
                 tileName.Contains("Lake") ||
                 tileName.Contains("River") ||
                 tileName.Contains("Sand"))
        {
            // Only names that also block movement reach this branch, with escarpment excluded
            // because it has its own value above.
            SetCombatWeightCell(combatGrid, location, CombatWeight.Impassable);
        }
    }

    /// <summary>
    /// Sets a lookuptable grid movement cell weight
    /// </summary>
    /// <param name="grid">Grid to set</param>
    /// <param name="location">Hex location in array</param>
    /// <param name="weight">Weight to set</param>
    /// <param name="overrideImpassable">Override an already existing impassable value?</param>
    public static void SetMovementWeightCell(byte[] grid, int location, MovementWeight weight, bool overrideImpassable)
    {
        //255 is impassable in grid
        if (overrideImpassable == true || grid[location] != (byte)MovementWeight.Impassable)
        {
            // Only an existing Impassable value blocks the write; any other value is overwritten,
            // whether higher or lower. With override false, a minefield placed on a side that a
            // river has closed leaves that side closed. Being public, this method can also be
            // called from outside the class, which is the only way the Axis and Allied grids can
            // come to differ.
            grid[location] = (byte)weight;
        }
    }

    /// <summary>
    /// Sets a lookuptable grid supply cell weight
    /// </summary>
    /// <param name="grid">Grid to set</param>
    /// <param name="location">Hex location in array</param>
    /// <param name="weight">Weight to set</param>
    /// <param name="overrideImpassable">Override an already existing impassable value?</param>
    private static void SetSupplyWeightCell(byte[] grid, int location, SupplyWeight weight, bool overrideImpassable)
    {
        //255 is impassable in grid
        if (overrideImpassable == true || grid[location] != (byte)SupplyWeight.Impassable)
        {
            // Same rule as for movement, but the guard compares against SupplyWeight.Impassable
            // rather than the movement value.
            grid[location] = (byte)weight;
        }
    }

    /// <summary>
    /// Sets a lookuptable grid combat cell weight
    /// </summary>
    /// <param name="grid">Grid to set</param>
    /// <param name="location">Hex location in array</param>
    /// <param name="weight">Weight to set</param>
    private static void SetCombatWeightCell(byte[] grid, int location, CombatWeight weight)
    {
        // There is no guard, so the last writer wins. This is why an escarpment can set its combat
        // value over land even where movement is already closed.
        grid[location] = (byte)weight;
    }

    /// <summary>
    /// Set grid weight for whole hex
    /// </summary>
    /// <param name="tileName">Name of TileMap tile used</param>
    /// <param name="col">Col of hex</param>
    /// <param name="row">Row of hex</param>
    /// <param name="setAdjacent">Set the opposite hex side from the other hex as well?</param>
    /// <param name="overrideImpassable">Override an already existing impassable value?</param>
    /// <param name="directionA">Direction where weight should be set</param>
    /// <param name="directionB">Direction where weight should be set</param>
    /// <param name="directionC">Direction where weight should be set</param>
    /// <param name="directionD">Direction where weight should be set</param>
    /// <param name="directionE">Direction where weight should be set</param>
    /// <param name="directionF">Direction where weight should be set</param>
    private static void SetGridWeight(string tileName, int col, int row, bool setAdjacent, bool overrideImpassable, int directionA = 0, int directionB = 0, int directionC = 0, int directionD = 0, int directionE = 0, int directionF = 0)
    {
        // Axis is written first, then Allied, with identical arguments. The adjacent pass, when
        // requested, therefore also runs once per side.
        SetGridWeight_Side(true, tileName, col, row, setAdjacent, overrideImpassable, directionA, directionB, directionC, directionD, directionE, directionF);
        SetGridWeight_Side(false, tileName, col, row, setAdjacent, overrideImpassable, directionA, directionB, directionC, directionD, directionE, directionF);
    }

    /// <summary>
    /// Updates minefield pathfinder grid weights and values (Axis and Allied)
    /// </summary>
    private static void UpdateMinefieldPathfinders(Minefield minefield)
    {
        // The minefield's own hex is the only cell touched; neighbours keep their weights.
        int location = GridLocation(minefield.Hex.Col, minefield.Hex.Row);

        //Store defaults
        minefield.GridStandAX1 = GridStandAX1[location];
        // The current weights are saved onto the minefield before any overwrite: one byte for each
        // kind, side and direction, sixty in all. The combat grids are not saved because
        // minefields never change them.
        minefield.GridStandAX2 = GridStandAX2[location];
        minefield.GridStandAX3 = GridStandAX3[location];
        minefield.GridStandAX4 = GridStandAX4[location];
        minefield.GridStandAX5 = GridStandAX5[location];
        minefield.GridStandAX6 = GridStandAX6[location];
        minefield.GridStandAL1 = GridStandAL1[location];
        minefield.GridStandAL2 = GridStandAL2[location];
        minefield.GridStandAL3 = GridStandAL3[location];
        minefield.GridStandAL4 = GridStandAL4[location];
        minefield.GridStandAL5 = GridStandAL5[location];
        minefield.GridStandAL6 = GridStandAL6[location];

        minefield.GridMotAX1 = GridMotAX1[location];
        minefield.GridMotAX2 = GridMotAX2[location];
        minefield.GridMotAX3 = GridMotAX3[location];
        minefield.GridMotAX4 = GridMotAX4[location];
        minefield.GridMotAX5 = GridMotAX5[location];
        minefield.GridMotAX6 = GridMotAX6[location];
        minefield.GridMotAL1 = GridMotAL1[location];
        minefield.GridMotAL2 = GridMotAL2[location];
        minefield.GridMotAL3 = GridMotAL3[location];
        minefield.GridMotAL4 = GridMotAL4[location];
        minefield.GridMotAL5 = GridMotAL5[location];
        minefield.GridMotAL6 = GridMotAL6[location];

        minefield.GridRoadAX1 = GridRoadAX1[location];
        minefield.GridRoadAX2 = GridRoadAX2[location];
        minefield.GridRoadAX3 = GridRoadAX3[location];
        minefield.GridRoadAX4 = GridRoadAX4[location];
        minefield.GridRoadAX5 = GridRoadAX5[location];
        minefield.GridRoadAX6 = GridRoadAX6[location];
        minefield.GridRoadAL1 = GridRoadAL1[location];
        minefield.GridRoadAL2 = GridRoadAL2[location];
        minefield.GridRoadAL3 = GridRoadAL3[location];
        minefield.GridRoadAL4 = GridRoadAL4[location];
        minefield.GridRoadAL5 = GridRoadAL5[location];
        minefield.GridRoadAL6 = GridRoadAL6[location];

        minefield.GridClearAX1 = GridClearAX1[location];
        minefield.GridClearAX2 = GridClearAX2[location];
        minefield.GridClearAX3 = GridClearAX3[location];
        minefield.GridClearAX4 = GridClearAX4[location];
        minefield.GridClearAX5 = GridClearAX5[location];
        minefield.GridClearAX6 = GridClearAX6[location];
        minefield.GridClearAL1 = GridClearAL1[location];
        minefield.GridClearAL2 = GridClearAL2[location];
        minefield.GridClearAL3 = GridClearAL3[location];
        minefield.GridClearAL4 = GridClearAL4[location];
        minefield.GridClearAL5 = GridClearAL5[location];
        minefield.GridClearAL6 = GridClearAL6[location];

        minefield.GridSupplyAX1 = GridSupplyAX1[location];
        minefield.GridSupplyAX2 = GridSupplyAX2[location];
        minefield.GridSupplyAX3 = GridSupplyAX3[location];
        minefield.GridSupplyAX4 = GridSupplyAX4[location];
        minefield.GridSupplyAX5 = GridSupplyAX5[location];
        minefield.GridSupplyAX6 = GridSupplyAX6[location];
        minefield.GridSupplyAL1 = GridSupplyAL1[location];
        minefield.GridSupplyAL2 = GridSupplyAL2[location];
        minefield.GridSupplyAL3 = GridSupplyAL3[location];
        minefield.GridSupplyAL4 = GridSupplyAL4[location];
        minefield.GridSupplyAL5 = GridSupplyAL5[location];
        minefield.GridSupplyAL6 = GridSupplyAL6[location];

        //Set minefield
        var movementWeight = MovementWeight.Minefield;
        // The same Minefield weight goes to all six sides of every movement kind, including the
        // Road and Clear grids, so road pathfinding also pays the minefield cost.
        var supplyWeight = SupplyWeight.Minefield;

        // Because overrideImpassable is false, only passable sides take the Minefield weight and
        // impassable ones stay closed. The values saved above still record the pre-minefield
        // weight of every side.
        SetMovementWeightCell(GridStandAX1, location, movementWeight, false);
        SetMovementWeightCell(GridStandAX2, location, movementWeight, false);
        SetMovementWeightCell(GridStandAX3, location, movementWeight, false);
        SetMovementWeightCell(GridStandAX4, location, movementWeight, false);
        SetMovementWeightCell(GridStandAX5, location, movementWeight, false);
        SetMovementWeightCell(GridStandAX6, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX1, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX2, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX3, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX4, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX5, location, movementWeight, false);
        SetMovementWeightCell(GridMotAX6, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX1, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX2, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX3, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX4, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX5, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAX6, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX1, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX2, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX3, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX4, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX5, location, movementWeight, false);
        SetMovementWeightCell(GridClearAX6, location, movementWeight, false);

        SetSupplyWeightCell(GridSupplyAX1, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAX2, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAX3, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAX4, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAX5, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAX6, location, supplyWeight, false);

        SetMovementWeightCell(GridStandAL1, location, movementWeight, false);
        SetMovementWeightCell(GridStandAL2, location, movementWeight, false);
        SetMovementWeightCell(GridStandAL3, location, movementWeight, false);
        SetMovementWeightCell(GridStandAL4, location, movementWeight, false);
        SetMovementWeightCell(GridStandAL5, location, movementWeight, false);
        SetMovementWeightCell(GridStandAL6, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL1, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL2, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL3, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL4, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL5, location, movementWeight, false);
        SetMovementWeightCell(GridMotAL6, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL1, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL2, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL3, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL4, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL5, location, movementWeight, false);
        SetMovementWeightCell(GridRoadAL6, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL1, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL2, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL3, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL4, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL5, location, movementWeight, false);
        SetMovementWeightCell(GridClearAL6, location, movementWeight, false);

        SetSupplyWeightCell(GridSupplyAL1, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAL2, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAL3, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAL4, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAL5, location, supplyWeight, false);
        SetSupplyWeightCell(GridSupplyAL6, location, supplyWeight, false);
    }

    /// <summary>
    /// Updates bridge pathfinder grid weights and values (Axis and Allied)
    /// </summary>
    public static void UpdateBridgePathfinders(Bridge bridge)
    {
        // Being public, this can be called whenever a bridge's IsActive changes during play. It
        // writes to the same arrays the pathfinders were built from, but neither snapshots the old
        // weights nor touches the combat grids.
        int location = GridLocation(bridge.Hex.Col, bridge.Hex.Row);

        //Set bridge
        var movementWeight = (bridge.IsActive == true ? MovementWeight.Bridge : MovementWeight.Impassable);
        // An active bridge writes Bridge weight with override true, replacing even Impassable on
        // all six sides. An inactive one writes Impassable and closes the whole hex in every kind,
        // for both sides.
        var supplyWeight = (bridge.IsActive == true ? SupplyWeight.Bridge : SupplyWeight.Impassable);

        SetMovementWeightCell(GridStandAX1, location, movementWeight, true);
        SetMovementWeightCell(GridStandAX2, location, movementWeight, true);
        SetMovementWeightCell(GridStandAX3, location, movementWeight, true);
        SetMovementWeightCell(GridStandAX4, location, movementWeight, true);
        SetMovementWeightCell(GridStandAX5, location, movementWeight, true);
        SetMovementWeightCell(GridStandAX6, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX1, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX2, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX3, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX4, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX5, location, movementWeight, true);
        SetMovementWeightCell(GridMotAX6, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX1, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX2, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX3, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX4, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX5, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAX6, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX1, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX2, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX3, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX4, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX5, location, movementWeight, true);
        SetMovementWeightCell(GridClearAX6, location, movementWeight, true);

        SetSupplyWeightCell(GridSupplyAX1, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAX2, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAX3, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAX4, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAX5, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAX6, location, supplyWeight, true);

        SetMovementWeightCell(GridStandAL1, location, movementWeight, true);
        SetMovementWeightCell(GridStandAL2, location, movementWeight, true);
        SetMovementWeightCell(GridStandAL3, location, movementWeight, true);
        SetMovementWeightCell(GridStandAL4, location, movementWeight, true);
        SetMovementWeightCell(GridStandAL5, location, movementWeight, true);
        SetMovementWeightCell(GridStandAL6, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL1, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL2, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL3, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL4, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL5, location, movementWeight, true);
        SetMovementWeightCell(GridMotAL6, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL1, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL2, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL3, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL4, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL5, location, movementWeight, true);
        SetMovementWeightCell(GridRoadAL6, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL1, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL2, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL3, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL4, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL5, location, movementWeight, true);
        SetMovementWeightCell(GridClearAL6, location, movementWeight, true);

        SetSupplyWeightCell(GridSupplyAL1, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAL2, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAL3, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAL4, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAL5, location, supplyWeight, true);
        SetSupplyWeightCell(GridSupplyAL6, location, supplyWeight, true);
    }

    /// <summary>
    /// Returns a PathFinder on road segment
    /// </summary>
    /// <returns>Return a PathFinder on road segment</returns>
    public static PathFinderFast GetPathFinderRoad(bool isAxis)
    {
        // This returns the field as it is, so the result is null until InitMapsPathfinders has run
        // once. The same holds for the two accessors below.
        if (isAxis == true)
        {
            return PathFinderRoadAX;
        }
        else
        {
            return PathFinderRoadAL;
        }
    }

    /// <summary>
    /// Returns a PathFinder off road segments
    /// </summary>
    /// <returns>Return a PathFinder off road segment</returns>
    public static PathFinderFast GetPathFinderClear(bool isAxis)
    {
        // The clear finder walks the Clear grids, where only impassable sides, minefields and
        // bridges differ from the flat Clear weight.
        if (isAxis == true)
        {
            return PathFinderClearAX;
        }
        else
        {
            return PathFinderClearAL;
        }
    }

    /// <summary>
    /// Returns a DirectPath off road segments
    /// </summary>
    /// <returns>Return a DirectPath off road segment</returns>
    public static DirectPath GetDirectPath(bool isAxis)
    {
        // The direct-path helper shares the Clear grids with the clear finder but also holds the
        // LandMap it was last given.
        if (isAxis == true)
        {
            return DirectPathAX;
        }
        else
        {
            return DirectPathAL;
        }
    }

    /// <summary>
    /// Returns a movement grid based on if unit is axis, direction of travel, and type of movement
    /// </summary>
    /// <param name="isAxis">Unit Team is axis?</param>
    /// <param name="direction">direction hex N, NE, SE, S, SW, NW</param>
    /// <param name="movement">Movement type</param>
    /// <returns>Returns a movement grid based on if unit is axis, direction of travel, and type of movement</returns>
    public static byte[] GetMovementGrid(bool isAxis, int direction, MovementType movement)
    {
        // None and Mech use the Stand grids; every other MovementType uses the Mot grids. For
        // example, Axis, direction 3 and a type other than None or Mech returns GridMotAX3. The
        // live array is returned, so writing into it changes the shared grid.
        if (isAxis == true)
        {
            if (direction == 1)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX1;
                }
                else
                {
                    return GridMotAX1;
                }
            }
            else if (direction == 2)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX2;
                }
                else
                {
                    return GridMotAX2;
                }
            }
            else if (direction == 3)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX3;
                }
                else
                {
                    return GridMotAX3;
                }
            }
            else if (direction == 4)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX4;
                }
                else
                {
                    return GridMotAX4;
                }
            }
            else if (direction == 5)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX5;
                }
                else
                {
                    return GridMotAX5;
                }
            }
            else
            {
                // Any direction other than 1 to 5, including 0 or a value above 6, falls through
                // to grid 6 instead of failing.
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAX6;
                }
                else
                {
                    return GridMotAX6;
                }
            }
        }
        else
        {
            if (direction == 1)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL1;
                }
                else
                {
                    return GridMotAL1;
                }
            }
            else if (direction == 2)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL2;
                }
                else
                {
                    return GridMotAL2;
                }
            }
            else if (direction == 3)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL3;
                }
                else
                {
                    return GridMotAL3;
                }
            }
            else if (direction == 4)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL4;
                }
                else
                {
                    return GridMotAL4;
                }
            }
            else if (direction == 5)
            {
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL5;
                }
                else
                {
                    return GridMotAL5;
                }
            }
            else
            {
                // The Allied branch has the same fallback: an out-of-range direction yields the
                // side-6 grid.
                if (movement == MovementType.None || movement == MovementType.Mech)
                {
                    return GridStandAL6;
                }
                else
                {
                    return GridMotAL6;
                }
            }
        }
    }

    /// <summary>
    /// Returns a clear grid based on if unit is axis and direction of travel
    /// </summary>
    /// <param name="isAxis">Unit Team is axis?</param>
    /// <param name="direction">direction hex N, NE, SE, S, SW, NW</param>
    /// <returns>Returns a clear grid based on if unit is axis and direction of travel</returns>
    public static byte[] GetClearGrid(bool isAxis, int direction)
    {
        // The road and clear kinds are the only grids not exposed through GetMovementGrid. Clear
        // is exposed here, and Road only through the pathfinders. Any direction outside 1 to 5
        // again returns grid 6.
        if (isAxis == true)
        {
            if (direction == 1)
            {
                return GridClearAX1;

            }
            else if (direction == 2)
            {
                return GridClearAX2;

            }
            else if (direction == 3)
            {
                return GridClearAX3;

            }
            else if (direction == 4)
            {
                return GridClearAX4;

            }
            else if (direction == 5)
            {
                return GridClearAX5;

            }
            else
            {
                return GridClearAX6;
            }
        }
        else
        {
            if (direction == 1)
            {
                return GridClearAL1;

            }
            else if (direction == 2)
            {
                return GridClearAL2;

            }
            else if (direction == 3)
            {
                return GridClearAL3;

            }
            else if (direction == 4)
            {
                return GridClearAL4;

            }
            else if (direction == 5)
            {
                return GridClearAL5;

            }
            else
            {
                return GridClearAL6;
            }
        }
    }

    /// <summary>
    /// Returns a supply grid based on if unit is axis and direction of travel
    /// </summary>
    /// <param name="isAxis">Unit Team is axis?</param>
    /// <param name="direction">direction hex N, NE, SE, S, SW, NW</param>
    /// <returns>Returns a supply grid based on if unit is axis and direction of travel</returns>
    public static byte[] GetSupplyGrid(bool isAxis, int direction)
    {
        // As with the other getters, an unknown direction maps to grid 6 and the returned array is
        // the one the grid builder fills.
        if (isAxis == true)
        {
            if (direction == 1)
            {
                return GridSupplyAX1;

            }
            else if (direction == 2)
            {
                return GridSupplyAX2;

            }
            else if (direction == 3)
            {
                return GridSupplyAX3;

            }
            else if (direction == 4)
            {
                return GridSupplyAX4;

            }
            else if (direction == 5)
            {
                return GridSupplyAX5;

            }
            else
            {
                return GridSupplyAX6;
            }
        }
        else
        {
            if (direction == 1)
            {
                return GridSupplyAL1;

            }
            else if (direction == 2)
            {
                return GridSupplyAL2;

            }
            else if (direction == 3)
            {
                return GridSupplyAL3;

            }
            else if (direction == 4)
            {
                return GridSupplyAL4;

            }
            else if (direction == 5)
            {
                return GridSupplyAL5;

            }
            else
            {
                return GridSupplyAL6;
            }
        }
    }

    /// <summary>
    /// Returns a combat grid based on direction of combat
    /// </summary>
    /// <param name="direction">Direction of combat HexSide, from unit to target</param>
    /// <returns>Returns a combat grid based on direction of combat</returns>
    public static byte[] GetCombatGrid(int direction)
    {
        // The combat grids are shared, so no side parameter is needed; the same direction gives
        // the same array to both sides.
        if (direction == 1)
        {
            return CombatGrid1;

        }
        else if (direction == 2)
        {
            return CombatGrid2;

        }
        else if (direction == 3)
        {
            return CombatGrid3;

        }
        else if (direction == 4)
        {
            return CombatGrid4;

        }
        else if (direction == 5)
        {
            return CombatGrid5;

        }
        else
        {
            return CombatGrid6;
        }
    }

    /// <summary>
    /// Sets the map cursor, if changed
    /// </summary>
    /// <param name="cursorType">Cursor type to show</param>
    public static void SetCursor(CursorType cursorType)
    {
        // CurrentCursor starts as Default, so a first call with Default does nothing. The texture
        // is pushed to Unity only when the requested type differs from the cached one.
        if (CurrentCursor != cursorType)
        {
            // Any CursorType that is not tested below, including Default, uses CursorDefault.
            Texture2D cursorTexture = CursorDefault;

            if (cursorType == CursorType.Hourglass)
            {
                cursorTexture = CursorHourglass;
            }
            else if (cursorType == CursorType.Road)
            {
                cursorTexture = CursorRoad;
            }
            else if (cursorType == CursorType.Target)
            {
                cursorTexture = CursorTarget;
            }

            // CursorMode.Auto lets Unity use a hardware cursor where the platform supports it.
            // CursorHotspot is the pixel offset from the texture's top-left corner that counts as
            // the click point.
            UnityEngine.Cursor.SetCursor(cursorTexture, CursorHotspot, CursorMode.Auto);
            CurrentCursor = cursorType;
        }
    }

    /// <summary>
    /// Converts game time to datetime
    /// </summary>
    /// <param name="elapsed">Elapsed time</param>
    /// <returns>Returns game elapsed time as a datetime</returns>
    public static System.DateTime ElapsedToDateTime(float elapsed)
    {
        // The elapsed value is treated as seconds from the scenario start; for example, 5400 gives
        // a time 1 hour 30 minutes after ScenarioData.GameStartTime.
        return (ScenarioData.GameStartTime.AddSeconds(elapsed));
    }

    /// <summary>
    /// Updates UI scale for all objects
    /// </summary>
    public static void UpdateUIScaleAll()
    {
        // Each stack, air mission and explosion, then each panel and the tooltip container,
        // refreshes its own scale. GameManager and all the listed panels are dereferenced without
        // checks, so this must run only once they exist.
        foreach (var stack in ScenarioData.Stacks)
        {
            stack.UpdateUnitScale();
        }
        foreach (var airMission in ScenarioData.AirMissions)
        {
            airMission.UpdateUnitScale();
        }
        foreach (var explosion in ScenarioData.Explosions)
        {
            explosion.UpdateUnitScale();
        }
        GameManager._panelNotification.UpdateUIScale();
        GameManager._panelGameDialog.UpdateUIScale();
        GameManager._panelStartDay.UpdateUIScale();
        GameManager._panelChat.UpdateUIScale();
        GameManager._panelCombat.UpdateUIScale();
        GameManager._panelGroups.UpdateUIScale();
        GameManager._panelAirfields.UpdateUIScale();
        GameManager._panelTop.UpdateUIScale();
        GameManager._panelMinimap.UpdateUIScale();
        GameManager._panelView.UpdateUIScale();
        GameManager._panelCommand.UpdateUIScale();
        GameManager._panelInfo.UpdateUIScale();
        TooltipContainer.UpdateUIScale();
    }

    /// <summary>
    /// Clears all children in DynamicFolder
    /// </summary>
    public static void ClearDynamicFolder()
    {
        // Unity's Object.Destroy takes effect after the current frame's update, so iterating the
        // children while destroying them works. The children are still present until the end of
        // the frame.
        foreach (Transform child in DynamicFolder)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Increments simple battle stats variables, and updates achievements
    /// </summary>
    public static void IncrementBattleStats(bool isAxis, bool won)
    {
        // The fought counter is incremented first, and a failed increment returns before the won
        // counter or achievements are touched. An Axis win adds one to BattlesFoughtAX and
        // BattlesWonAX, then re-checks the Axis achievements.
        if (IncrementStatsVariable(isAxis ? "BattlesFoughtAX" : "BattlesFoughtAL") == false) { return; }
        if (won == true)
        {
            if (IncrementStatsVariable(isAxis ? "BattlesWonAX" : "BattlesWonAL") == false) { return; }
        }

        UpdateAchievements(isAxis);
    }

    /// <summary>
    /// Increments simple campaign stats variables, and updates achievements
    /// </summary>
    public static void IncrementCampaignStats(bool isAxis, bool won)
    {
        // Only wins are counted. A lost campaign still reaches UpdateAchievements, which re-checks
        // the existing totals.
        if (won == true)
        {
            if (IncrementStatsVariable(isAxis ? "CampaignsWonAX" : "CampaignsWonAL") == false) { return; }
        }

        UpdateAchievements(isAxis);
    }

    /// <summary>
    /// Loads stats variable, adds 1, then saves back to Steam
    /// </summary>
    /// <param name="variableName">Variable to be incremented</param>
    /// <returns>True if success</returns>
    private static bool IncrementStatsVariable(string variableName)
    {
        bool success;
        int curValue;

        // Each step depends on the one before: the stat is only written if the read succeeded, and
        // stored only if the write succeeded. Because each increment calls StoreStats, a won
        // battle commits stats to Steam three times, counting the commit in UpdateAchievements.
        success = SteamUserStats.GetStat(variableName, out curValue);
        if (success == false) { return success; }
        success = SteamUserStats.SetStat(variableName, curValue + 1);
        if (success == false) { return success; }
        success = SteamUserStats.StoreStats();

        return success;
    }

    /// <summary>
    /// Update achievements from the current stats
    /// </summary>
    private static void UpdateAchievements(bool isAxis)
    {
        // All three counters are read whatever triggered the call, and their return values are
        // ignored. The read values are then compared against the achievement thresholds below.
        SteamUserStats.GetStat(isAxis ? "BattlesFoughtAX" : "BattlesFoughtAL", out int battlesFought);
        SteamUserStats.GetStat(isAxis ? "BattlesWonAX" : "BattlesWonAL", out int battlesWon);
        SteamUserStats.GetStat(isAxis ? "CampaignsWonAX" : "CampaignsWonAL", out int campaignsWon);

        //Achievements
        //Veteran
        //3 battles fought
        if (battlesFought >= 3) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_VETERAN" : "ACH_AL_VETERAN"); }

        //10 battles won
        if (battlesWon >= 10) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_BAT1" : "ACH_AL_BAT1"); }

        //20 battles won
        if (battlesWon >= 20) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_BAT2" : "ACH_AL_BAT2"); }

        //1 campaign won
        if (campaignsWon >= 1) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_CAM1" : "ACH_AL_CAM1"); }

        //2 campaigns won
        if (campaignsWon >= 2) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_CAM2" : "ACH_AL_CAM2"); }

        //3 campaigns won
        if (campaignsWon >= 3) { SteamUserStats.SetAchievement(isAxis ? "ACH_AX_CAM3" : "ACH_AL_CAM3"); }

        // Thresholds use greater-or-equal, so every call sets again any achievement already
        // earned. With 20 wins, for example, both BAT1 and BAT2 are set each time. StoreStats then
        // commits the achievement flags.
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Get linear hex location in array
    /// </summary>
    public static int GridLocation(int col, int row)
    {
        // Row-major index with no bounds check: column 3 of row 2 is 2 * 256 + 3 = 515. A column
        // of 256 or more spills into the next row instead of failing.
        return (row * GridCols + col);
    }

    /// <summary>
    /// Generates a unique ID
    /// </summary>
    /// <param name="obj">Unity gameobject, typically used for tile name</param>
    /// <returns>Returns a unique model name as a string</returns>
    private static int _nextModelId = 1;
    /// <summary>
    /// The counter is shared by every caller and never reset, so names stay distinct for the life
    /// of the process.
    /// </summary>
    public static string GetModelName(GameObject obj)
    {
        // Unity appends "(Clone)" to the names of instantiated objects; it is swapped for an
        // underscore and a zero-padded counter. Tank(Clone) with counter 7 becomes Tank_000007. A
        // name without "(Clone)" is returned unchanged, but the counter still advances.
        string modelName = obj.name.Replace("(Clone)", "_" + _nextModelId.ToString("000000"));

        _nextModelId++;

        return modelName;
    }

    /// <summary>
    /// Generates a unique ID
    /// </summary>
    /// <returns>Returns a unique int for an air mission</returns>
    private static int _missionId = 0;
    /// <summary>
    /// The counter runs 1, 2, ... 10000; on the next call it passes 10000, is reset, and 0 is
    /// returned; after that it starts again at 1. Ids are therefore reused after 10,001 calls.
    /// </summary>
    public static int GetMissionId()
    {
        _missionId++;

        if (_missionId > 10000)
        {
            _missionId = 0;
        }

        return (_missionId);
    }

    /// <summary>
    /// Generates a unique ID
    /// </summary>
    /// <returns>Returns a unique int for an engagement</returns>
    private static int _engagementId = 0;
    /// <summary>
    /// Engagement ids use their own counter with the same cycle, so an engagement and an air
    /// mission can hold the same number.
    /// </summary>
    public static int GetEngagementId()
    {
        _engagementId++;

        if (_engagementId > 10000)
        {
            _engagementId = 0;
        }

        return (_engagementId);
    }

    /// <summary>
    /// Generates a unique ID
    /// </summary>
    /// <returns>Returns a unique int for an area hex</returns>
    private static int _areaHexId = 0;
    /// <summary>
    /// Area-hex ids follow the same 1 to 10000, then 0, cycle on a third independent counter.
    /// </summary>
    public static int GetAreaHexId()
    {
        _areaHexId++;

        if (_areaHexId > 10000)
        {
            _areaHexId = 0;
        }

        return (_areaHexId);
    }

    /// <summary>
    /// Map for the ScenarioEditor new button
    /// </summary>
    public static GameObject MapNew
    {
        get
        {
            // ScenarioMap 1 and 2 select their own sets, and every other value, including 0,
            // selects set 3. The same three-way choice is repeated in each map property below.
            if (ScenarioData.ScenarioMap == 1)
            {
                return MapNew1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return MapNew2;
            }
            else
            {
                return MapNew3;
            }
        }
    }

    /// <summary>
    /// Map for the ScenarioEditor new button
    /// </summary>
    public static GameObject MapNew_HexGrid
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return MapNew1_HexGrid;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return MapNew2_HexGrid;
            }
            else
            {
                return MapNew3_HexGrid;
            }
        }
    }

    /// <summary>
    /// Land terrain TileMap
    /// </summary>
    public static HexMap.HexMap LandMap
    {
        // InitMapsPathfinders and the DirectPath helpers read the land layer through this
        // property, so changing ScenarioMap without rebuilding leaves the grids describing the
        // previous map.
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return LandMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return LandMap2;
            }
            else
            {
                return LandMap3;
            }
        }
    }

    /// <summary>
    /// Building TileMap
    /// </summary>
    public static HexMap.HexMap BuildingMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return BuildingMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return BuildingMap2;
            }
            else
            {
                return BuildingMap3;
            }
        }
    }

    /// <summary>
    /// Slope TileMap
    /// </summary>
    public static HexMap.HexMap SlopeMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return SlopeMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return SlopeMap2;
            }
            else
            {
                return SlopeMap3;
            }
        }
    }

    /// <summary>
    /// Escarpment TileMap
    /// </summary>
    public static HexMap.HexMap EscarpmentMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return EscarpmentMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return EscarpmentMap2;
            }
            else
            {
                return EscarpmentMap3;
            }
        }
    }

    /// <summary>
    /// Overlay TileMap
    /// </summary>
    public static HexMap.HexMap OverlayMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return OverlayMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return OverlayMap2;
            }
            else
            {
                return OverlayMap3;
            }
        }
    }

    /// <summary>
    /// TrackMap TileMap
    /// </summary>
    public static HexMap.HexMap TrackMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return TrackMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return TrackMap2;
            }
            else
            {
                return TrackMap3;
            }
        }
    }

    /// <summary>
    /// RoadMap TileMap
    /// </summary>
    public static HexMap.HexMap RoadMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return RoadMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return RoadMap2;
            }
            else
            {
                return RoadMap3;
            }
        }
    }
    /// <summary>
    /// RailroadMap TileMap
    /// </summary>
    public static HexMap.HexMap RailroadMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return RailroadMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return RailroadMap2;
            }
            else
            {
                return RailroadMap3;
            }
        }
    }

    /// <summary>
    /// FrameMap TileMap
    /// </summary>
    public static HexMap.HexMap FrameMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return FrameMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return FrameMap2;
            }
            else
            {
                return FrameMap3;
            }
        }
    }

    /// <summary>
    /// FogOfWarMap TileMap
    /// </summary>
    public static HexMap.HexMap FogOfWarMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return FogOfWarMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return FogOfWarMap2;
            }
            else
            {
                return FogOfWarMap3;
            }
        }
    }
    /// <summary>
    /// AreaMap TileMap
    /// </summary>
    public static HexMap.HexMap AreaMap
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return AreaMap1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return AreaMap2;
            }
            else
            {
                return AreaMap3;
            }
        }
    }

    /// <summary>
    /// MapLabelCanvas Transform
    /// </summary>
    public static Transform MapLabelCanvas
    {
        get
        {
            if (ScenarioData.ScenarioMap == 1)
            {
                return MapLabelCanvas1;
            }
            else if (ScenarioData.ScenarioMap == 2)
            {
                return MapLabelCanvas2;
            }
            else
            {
                return MapLabelCanvas3;
            }
        }
    }

    //Zone of control grids
    private static int[] _zocGridAX;
    /// <summary>
    /// There are eight per-hex counters, four for each side. The ZOC grids count the stack's own
    /// hex plus its six neighbours. The Active grids count the same hexes but leave out routed
    /// stacks. The Unit grids count the own hex only, and the UnitActive grids count the own hex of
    /// non-routed stacks only. They hold counts, not flags, so overlapping zones add up.
    /// </summary>
    private static int[] _zocGridAL;
    private static int[] _zocGridActiveAX;
    private static int[] _zocGridActiveAL;
    private static int[] _zocGridUnitAX;
    private static int[] _zocGridUnitAL;
    private static int[] _zocGridUnitActiveAX;
    private static int[] _zocGridUnitActiveAL;
    /// <summary>
    /// This grid holds one StackList per hex, null where no stack has been added since the last
    /// rebuild.
    /// </summary>
    private static StackList[] _stacksInHex;

    /// <summary>
    /// Update data grids
    /// </summary>
    public static void UpdateDataGrids()
    {
        // These grids are sized to the live map's MapCols times MapRows, not to the fixed 256 by
        // 256 pathfinding size.
        int gridLength = MapManager.MapCols * MapManager.MapRows;

        //Zone of control grids
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridAX);
        // Each grid is reallocated only when the map size changes; otherwise it is zeroed in
        // place.
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridAL);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridActiveAX);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridActiveAL);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridUnitAX);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridUnitAL);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridUnitActiveAX);
        UpdateDataGrids_ClearArray(gridLength, ref _zocGridUnitActiveAL);

        //Stacks grid
        if (_stacksInHex == null || _stacksInHex.Length != gridLength)
        {
            // The array of lists is replaced on a size change. Otherwise Array.Clear sets every
            // cell back to null, dropping the old lists.
            _stacksInHex = new StackList[gridLength];
        }
        else
        {
            Array.Clear(_stacksInHex, 0, _stacksInHex.Length);
        }

        //Update stacks and zone of control
        foreach (Stack stack in ScenarioData.Stacks)
        {
            // Every stack is re-added at its current hex. The arrays stay null until this method
            // first runs, so it must precede any ZOC or GetStacksInHex query.
            UpdateDataGrids_AddStack(stack, stack.HexCoord);
        }
    }

    /// <summary>
    /// Clears array or creates it if not
    /// </summary>
    /// <param name="arrayLength">Array length to check for, int</param>
    /// <param name="grid">Array</param>
    private static void UpdateDataGrids_ClearArray(int arrayLength, ref int[] grid)
    {
        // The array is passed by ref so that a newly allocated array replaces the caller's field,
        // not just a local copy.
        if (grid == null || grid.Length != arrayLength)
        {
            grid = new int[arrayLength];
        }
        else
        {
            Array.Clear(grid, 0, grid.Length);
        }
    }

    /// <summary>
    /// Updates data grids for stack
    /// </summary>
    /// <param name="stack">Stack</param>
    /// <param name="hex">Location of placement</param>
    public static void UpdateDataGrids_AddStack(Stack stack, HexCoordinates hex)
    {
        //ZOC  
        MapManager.AddArray(stack.IsAxis == true ? _zocGridAX : _zocGridAL, hex.Col, hex.Row, 1);
        // For a non-routed Axis stack at hex H, H gets +1 in ZOC, Unit, Active and UnitActive.
        // Each in-map neighbour gets +1 in ZOC and Active only. A routed stack adds only the ZOC
        // and Unit counts.
        MapManager.AddArray(stack.IsAxis == true ? _zocGridUnitAX : _zocGridUnitAL, hex.Col, hex.Row, 1);
        if (stack.InRout == false)
        {
            MapManager.AddArray(stack.IsAxis == true ? _zocGridActiveAX : _zocGridActiveAL, hex.Col, hex.Row, 1);
            MapManager.AddArray(stack.IsAxis == true ? _zocGridUnitActiveAX : _zocGridUnitActiveAL, hex.Col, hex.Row, 1);
        }
        HexCoordinates adjacentHex;
        for (int direction = 1; direction <= 6; direction++)
        {
            adjacentHex = Util.GetAdjacentHex(hex, direction);
            // Neighbours off the map are skipped, so a stack on the map edge contributes fewer
            // than six zone cells.
            if (adjacentHex.Col >= 0 && adjacentHex.Col < MapManager.MapCols && adjacentHex.Row >= 0 && adjacentHex.Row < MapManager.MapRows)
            {
                MapManager.AddArray(stack.IsAxis == true ? _zocGridAX : _zocGridAL, adjacentHex.Col, adjacentHex.Row, 1);
                if (stack.InRout == false)
                {
                    MapManager.AddArray(stack.IsAxis == true ? _zocGridActiveAX : _zocGridActiveAL, adjacentHex.Col, adjacentHex.Row, 1);
                }
            }
        }

        //Stacks in hex grid
        MapManager.AddArray(_stacksInHex, hex.Col, hex.Row, stack);
    }

    /// <summary>
    /// Updates data grids for stack
    /// </summary>
    /// <param name="stack">Stack</param>
    /// <param name="hex">Location of removal</param>
    public static void UpdateDataGrids_RemoveStack(Stack stack, HexCoordinates hex)
    {
        //ZOC
        MapManager.RemoveArray(stack.IsAxis == true ? _zocGridAX : _zocGridAL, hex.Col, hex.Row, 1);
        // This must be called with the same hex and the same InRout state the stack had when it
        // was added, because that flag decides which grids are decremented. The counts only stay
        // correct when each add is matched by one remove.
        MapManager.RemoveArray(stack.IsAxis == true ? _zocGridUnitAX : _zocGridUnitAL, hex.Col, hex.Row, 1);
        if (stack.InRout == false)
        {
            MapManager.RemoveArray(stack.IsAxis == true ? _zocGridActiveAX : _zocGridActiveAL, hex.Col, hex.Row, 1);
            MapManager.RemoveArray(stack.IsAxis == true ? _zocGridUnitActiveAX : _zocGridUnitActiveAL, hex.Col, hex.Row, 1);
        }
        HexCoordinates adjacentHex;
        for (int direction = 1; direction <= 6; direction++)
        {
            adjacentHex = Util.GetAdjacentHex(hex, direction);
            if (adjacentHex.Col >= 0 && adjacentHex.Col < MapManager.MapCols && adjacentHex.Row >= 0 && adjacentHex.Row < MapManager.MapRows)
            {
                MapManager.RemoveArray(stack.IsAxis == true ? _zocGridAX : _zocGridAL, adjacentHex.Col, adjacentHex.Row, 1);
                if (stack.InRout == false)
                {
                    // Routed stacks added nothing to the Active grids, so nothing is taken from
                    // them here.
                    MapManager.RemoveArray(stack.IsAxis == true ? _zocGridActiveAX : _zocGridActiveAL, adjacentHex.Col, adjacentHex.Row, 1);
                }
            }
        }

        //Stacks in hex grid
        MapManager.RemoveArray(_stacksInHex, hex.Col, hex.Row, stack);
    }

    /// <summary>
    /// Returns the data grid value for ZOC
    /// </summary>
    /// <param name="isAxis">Grid to query</param>
    /// <param name="col">Col</param>
    /// <param name="row">Row</param>
    /// <returns>Returns a bool indicating if hex is in ZOC</returns>
    public static bool IsInsideZOC(bool isAxis, int col, int row)
    {
        // Coordinates outside the map return false instead of indexing the grid.
        if (col < 0 || col >= MapManager.MapCols || row < 0 || row >= MapManager.MapRows)
        {
            return (false);
        }

        // Any count above zero means the hex lies in, or next to, at least one stack of the
        // queried side, whether routed or not.
        return ((isAxis == true && MapManager.GetArray(_zocGridAX, col, row) > 0) ||
            (isAxis == false && MapManager.GetArray(_zocGridAL, col, row) > 0));
    }

    /// <summary>
    /// Returns the data grid value for ZOC
    /// </summary>
    /// <param name="isAxis">Grid to query</param>
    /// <param name="col">Col</param>
    /// <param name="row">Row</param>
    /// <returns>Returns a bool indicating if hex is in active ZOC</returns>
    public static bool IsInsideZOCActive(bool isAxis, int col, int row)
    {
        if (col < 0 || col >= MapManager.MapCols || row < 0 || row >= MapManager.MapRows)
        {
            return (false);
        }

        // Only non-routed stacks raised these counts, so routed stacks exert no active zone.
        return ((isAxis == true && MapManager.GetArray(_zocGridActiveAX, col, row) > 0) ||
            (isAxis == false && MapManager.GetArray(_zocGridActiveAL, col, row) > 0));
    }

    /// <summary>
    /// Returns the data grid value for ZOC
    /// </summary>
    /// <param name="isAxis">Grid to query</param>
    /// <param name="col">Col</param>
    /// <param name="row">Row</param>
    /// <returns>Returns a bool indicating if hex is in ZOC</returns>
    public static bool IsInsideZOCUnit(bool isAxis, int col, int row)
    {
        if (col < 0 || col >= MapManager.MapCols || row < 0 || row >= MapManager.MapRows)
        {
            return (false);
        }

        // The Unit grids count only the stack's own hex, so this answers whether any stack of the
        // side stands in the hex itself.
        return ((isAxis == true && MapManager.GetArray(_zocGridUnitAX, col, row) > 0) ||
            (isAxis == false && MapManager.GetArray(_zocGridUnitAL, col, row) > 0));
    }

    /// <summary>
    /// Returns the data grid value for ZOC
    /// </summary>
    /// <param name="isAxis">Grid to query</param>
    /// <param name="col">Col</param>
    /// <param name="row">Row</param>
    /// <returns>Returns a bool indicating if hex is in active ZOC</returns>
    public static bool IsInsideZOCUnitActive(bool isAxis, int col, int row)
    {
        if (col < 0 || col >= MapManager.MapCols || row < 0 || row >= MapManager.MapRows)
        {
            return (false);
        }

        // This is the same own-hex test as above, limited to stacks that are not routed.
        return ((isAxis == true && MapManager.GetArray(_zocGridUnitActiveAX, col, row) > 0) ||
            (isAxis == false && MapManager.GetArray(_zocGridUnitActiveAL, col, row) > 0));
    }

    /// <summary>
    /// Check if hex is in active ZOC in radius around a location
    /// </summary>
    /// <param name="isAxis">Team</param>
    /// <param name="centralHex">Focus location</param>
    /// <param name="radius">distance</param>
    /// <returns>True of in ZOC</returns>
    public static bool IsInsideZOCActive_Radius(bool isAxis, HexCoordinates centralHex, int radius)
    {
        // The scan covers a square of offsets and keeps only cells within the hex distance. With
        // radius 1 it checks 9 offsets and tests the centre plus the in-map neighbours at distance
        // 1. It returns on the first hit.
        int col = 0;
        int row = 0;

        for (int colOffset = -radius; colOffset <= radius; colOffset++)
        {
            for (int rowOffset = -radius; rowOffset <= radius; rowOffset++)
            {
                col = centralHex.Col + colOffset;
                row = centralHex.Row + rowOffset;

                if (col >= 0 && col < MapManager.MapCols && row >= 0 && row < MapManager.MapRows)
                {
                    // The distance filter trims the square's corners, so only true hex neighbours
                    // within the radius are tested.
                    if (Util.HexOffsetDistance(centralHex.Col, centralHex.Row, col, row) <= radius)
                    {
                        if (IsInsideZOCActive(isAxis, col, row) == true)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the data grid value for stacks in a hex
    /// </summary>
    /// <param name="hex">Hex to query</param>
    /// <param name="excludeStack">Exclude the following stack, e.g. the source that we are checking this for.</param>
    /// <param name="onlyVisible">Only if visible to player</param>
    /// <returns>List of visible stacks</returns>
    public static StackList GetStacksInHex(HexCoordinates hex, Stack excludeStack = null, bool onlyVisible = false)
    {
        // Null is returned both for a hex that never held a stack and for one whose list has
        // emptied.
        StackList stacks = MapManager.GetArray(_stacksInHex, hex.Col, hex.Row);
        if (stacks == null || stacks.Count == 0)
        {
            return (null);
        }

        // Visibility is judged from the first stack alone. A hex whose first stack belongs to the
        // other side and is hidden from its enemy returns null in full when onlyVisible is
        // requested.
        if (onlyVisible == true && stacks[0].IsAxis != ScenarioData.IsPlayerAxis && stacks[0].VisibleToEnemy == false)
        {
            return (null);
        }

        if (excludeStack == null || stacks.Contains(excludeStack) == false)
        {
            // A new StackList built from the cell's list is returned, not the grid's own list.
            return new StackList(stacks);
        }
        else
        {
            // When the excluded stack is present, the others are copied one by one. If it was the
            // only stack, an empty list is returned rather than null.
            StackList filteredStacks = new StackList();
            foreach (var stack in stacks)
            {
                if (stack != excludeStack)
                {
                    filteredStacks.Add(stack);
                }
            }
            return (filteredStacks);
        }
    }

    /// <summary>
    /// Find out if there is an enemy or friendly ZOC
    /// </summary>
    public static bool IsHexEmpty(HexCoordinates hex, Stack ignoreStack = null, bool ignoreRouted = false)
    {
        // Only the own-hex Unit grids are consulted, so an enemy zone next to the hex does not
        // make it occupied. With ignoreRouted set, the Active versions are used so that routed
        // stacks do not count.
        if (ignoreRouted == false)
        {
            if (IsInsideZOCUnit(true, hex.Col, hex.Row) == false && IsInsideZOCUnit(false, hex.Col, hex.Row) == false)
            {
                return true;
            }
            else
            {
                if (ignoreStack == null)
                {
                    return false;
                }
                else
                {
                    // When a stack to ignore is given, the cheap grid test is not enough and the
                    // actual stacks in the hex are checked.
                    return (IsHexEmpty_StackCheck(hex, ignoreStack, ignoreRouted));
                }
            }
        }
        else
        {
            if (IsInsideZOCUnitActive(true, hex.Col, hex.Row) == false && IsInsideZOCUnitActive(false, hex.Col, hex.Row) == false)
            {
                return true;
            }
            else
            {
                if (ignoreStack == null)
                {
                    return false;
                }
                else
                {
                    // The routed path ends with the same stack check, which skips routed stacks as
                    // well as the ignored one.
                    return (IsHexEmpty_StackCheck(hex, ignoreStack, ignoreRouted));
                }
            }
        }
    }

    /// <summary>
    /// Find out if there is a stack in the hex
    /// </summary>
    private static bool IsHexEmpty_StackCheck(HexCoordinates hexCoordinates, Stack ignoreStack, bool ignoreRouted = false)
    {
        // onlyVisible is false, so hidden enemy stacks are counted too.
        StackList allVisibleStacks = GetStacksInHex(hexCoordinates, ignoreStack, false);
        if (allVisibleStacks != null)
        {
            foreach (var stackToCheck in allVisibleStacks)
            {
                if (ignoreRouted == false || stackToCheck.InRout == false)
                {
                    // Each stack's InHex is also asked directly, so a stack listed in the cell
                    // counts only if it reports itself in that hex.
                    if (stackToCheck.InHex(hexCoordinates) == true)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if gameobject is the last visible child
    /// </summary>
    /// <param name="obj">Name of object</param>
    /// <returns>True if gameobject is on top. False if not.</returns>
    public static bool IsTopmostDialog(GameObject obj)
    {
        // The two containers are walked in sibling order, editor dialogs first and global dialogs
        // second, and the found flag carries over between them. Any active global dialog therefore
        // outranks an editor dialog, and once the object is found, any later active sibling makes
        // it not topmost.
        bool objFound = false;

        //Check special EditorDialogs first
        if (ScenarioEditorDialogs)
        {
            // Unity's implicit bool on a Transform is false when the reference is null or the
            // object has been destroyed, so a missing container is simply skipped.
            foreach (Transform child in ScenarioEditorDialogs)
            {
                //Return false if child is visible and after our object
                if (objFound == true && child.gameObject.activeInHierarchy == true)
                {
                    return (false);
                }

                // Matching is by name, so a different dialog with the same name would count as
                // this one.
                if (child.name == obj.name)
                {
                    objFound = true;
                }
            }
        }

        if (GlobalDialogs)
        {
            foreach (Transform child in GlobalDialogs)
            {
                //Return false if child is visible and after our object
                if (objFound == true && child.gameObject.activeInHierarchy == true)
                {
                    return (false);
                }

                if (child.name == obj.name)
                {
                    objFound = true;
                }
            }
        }

        // An object found in neither container, or with no active dialog after it, is reported as
        // topmost.
        return (true);
    }

    /// <summary>
    /// Checks if any dialogs are visible
    /// </summary>
    /// <returns>True if any dialog is open</returns>
    public static bool IsDialogVisible()
    {
        //Check special EditorDialogs first
        if (ScenarioEditorDialogs)
        {
            // activeInHierarchy is false when a parent is inactive, so a dialog switched on under
            // a hidden container does not count as visible.
            foreach (Transform child in ScenarioEditorDialogs)
            {
                if (child.gameObject.activeInHierarchy == true)
                {
                    return (true);
                }
            }
        }

        if (GlobalDialogs)
        {
            foreach (Transform child in GlobalDialogs)
            {
                if (child.gameObject.activeInHierarchy == true)
                {
                    return (true);
                }
            }
        }

        return (false);
    }

    /// <summary>
    /// Hides all dialogs
    /// </summary>
    public static void HideDialogs()
    {
        // Only direct children are deactivated; their own children keep their active flags and
        // reappear with them.
        if (ScenarioEditorDialogs)
        {
            foreach (Transform child in ScenarioEditorDialogs)
            {
                child.gameObject.SetActive(false);
            }
        }

        if (GlobalDialogs)
        {
            foreach (Transform child in GlobalDialogs)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    //Dialog containers
    //Editor dialogs
    public static Transform ScenarioEditorDialogs;
    /// <summary>
    /// These are the parents whose direct children IsTopmostDialog, IsDialogVisible and HideDialogs
    /// treat as dialogs. Their sibling order sets which dialog counts as topmost.
    /// </summary>
    public static Transform GlobalDialogs;

    //All dialogs are defined here
    public static ScreenMain MainScreen;
    /// <summary>
    /// These are references to individual screens and dialogs, filled from outside the class;
    /// nothing here reads them.
    /// </summary>
    public static ScreenScenario ScenarioScreen;
    public static ScreenCampaign CampaignScreen;
    public static ScreenMultiplayer MultiplayerScreen;
    public static EditorMenu MenuEditorDialog;
    public static EditorScenario ScenarioEditorDialog;
    public static EditorStartingAreas StartingAreasEditorDialog;
    public static EditorObjective ObjectiveEditorDialog;
    public static EditorSupplySource SupplySourceEditorDialog;
    public static EditorAirfield AirfieldEditorDialog;
    public static EditorGroup GroupEditorDialog;
    public static EditorUnit UnitEditorDialog;
    public static EditorAirUnit AirUnitEditorDialog;
    public static DialogOptions OptionsDialog;
    public static DialogCredits CreditsDialog;
    public static DialogMessage MessageDialog;
    public static DialogWaiting WaitingDialog;
    public static DialogGameMenu GameMenuDialog;
    public static DialogSave SaveLoadDialog;
    public static DialogCampaignVictory CampaignVictoryDialog;
    public static DialogVictory VictoryDialog;
    public static DialogBattleMaps BattleMapsDialog;
    public static DialogHelp HelpDialog;
    public static DialogCampaign CampaignDialog;
    public static DialogScenario ScenarioDialog;
    public static DialogCreateScenario CreateScenarioDialog;
    public static DialogLoadingGame LoadingGameDialog;

    //Global Tooltip
    public static ContainerTooltip TooltipContainer;

    /// <summary>
    /// AIOpsManager for Axis
    /// </summary>
    public static AIOpsManager AIOpsManagerAX = null;

    /// <summary>
    /// AIOpsManager for Allies
    /// </summary>
    public static AIOpsManager AIOpsManagerAL = null;

    /// <summary>
    /// AITacManager for Axis
    /// </summary>
    public static AITacManager AITacManagerAX = null;

    /// <summary>
    /// AITacManager for Allies
    /// </summary>
    public static AITacManager AITacManagerAL = null;
}
