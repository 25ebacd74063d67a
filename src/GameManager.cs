using System;
using HexMap;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game scene controller: active while a battle (or the scenario editor) runs, it loads
/// the scenario, drives the managers each frame, holds the selection and the order being given,
/// and owns the in-game panels.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    #region Scene references

    public PanelInfo _panelInfo;
    public PanelAirfields _panelAirfields;
    public PanelChat _panelChat;
    public PanelCombat _panelCombat;
    public PanelCommand _panelCommand;
    public PanelGameDialog _panelGameDialog;
    public PanelGroups _panelGroups;
    public PanelMinimap _panelMinimap;
    public PanelNotification _panelNotification;
    public PanelStartDay _panelStartDay;
    public PanelTop _panelTop;
    public PanelView _panelView;

    // The three map art sets; MapManager shows the one the scenario uses.
    public GameObject _map1;
    public GameObject _map2;
    public GameObject _map3;

    // The scene's map layers, folders, templates, prefabs and art; Awake hands them to GameGlobal.
    // Map objects
    public GameObject _mapNew1;
    public GameObject _mapNew1_HexGrid;
    public HexMap.HexMap _landMap1;
    public HexMap.HexMap _buildingMap1;
    public HexMap.HexMap _slopeMap1;
    public HexMap.HexMap _escarpmentMap1;
    public HexMap.HexMap _overlayMap1;
    public HexMap.HexMap _trackMap1;
    public HexMap.HexMap _roadMap1;
    public HexMap.HexMap _railroadMap1;
    public HexMap.HexMap _frameMap1;
    public HexMap.HexMap _fogOfWarMap1;
    public HexMap.HexMap _areaMap1;
    public Transform _mapLabelCanvas1;
    public GameObject _mapNew2;
    public GameObject _mapNew2_HexGrid;
    public GameObject _mapNew2_TobrukBypassRoad;
    public GameObject _mapNew2_RailroadNew;
    public HexMap.HexMap _borderMap2;
    public HexMap.HexMap _landMap2;
    public HexMap.HexMap _buildingMap2;
    public HexMap.HexMap _slopeMap2;
    public HexMap.HexMap _escarpmentMap2;
    public HexMap.HexMap _overlayMap2;
    public HexMap.HexMap _trackMap2;
    public HexMap.HexMap _roadMap2;
    public HexMap.HexMap _railroadMap2;
    public HexMap.HexMap _frameMap2;
    public HexMap.HexMap _fogOfWarMap2;
    public HexMap.HexMap _areaMap2;
    public Transform _mapLabelCanvas2;
    public GameObject _mapNew3;
    public GameObject _mapNew3_HexGrid;
    public HexMap.HexMap _landMap3;
    public HexMap.HexMap _buildingMap3;
    public HexMap.HexMap _slopeMap3;
    public HexMap.HexMap _escarpmentMap3;
    public HexMap.HexMap _overlayMap3;
    public HexMap.HexMap _trackMap3;
    public HexMap.HexMap _roadMap3;
    public HexMap.HexMap _railroadMap3;
    public HexMap.HexMap _frameMap3;
    public HexMap.HexMap _fogOfWarMap3;
    public HexMap.HexMap _areaMap3;
    public Transform _mapLabelCanvas3;
    public HexMap.HexMap _tobrukBypassRoad;
    public HexMap.HexMap _railroadNew;
    public Transform _mapBackupFolder;
    public Transform _aiLinksHUD;
    public Transform _aiAreaHUD;
    public Transform _aiEngagementsHUD;

    // Map Cursors
    public Texture2D _cursorDefault;
    public Texture2D _cursorHourglass;
    public Texture2D _cursorRoad;
    public Texture2D _cursorTarget;

    // Map HexTiles
    public HexTile _hexFOWInvisible;
    public HexTile _hexFOWVisible;
    public HexTile _hexInfluenceAX1;
    public HexTile _hexInfluenceAX2;
    public HexTile _hexInfluenceAX3;
    public HexTile _hexInfluenceAX4;
    public HexTile _hexInfluenceAX5;
    public HexTile _hexInfluenceAL1;
    public HexTile _hexInfluenceAL2;
    public HexTile _hexInfluenceAL3;
    public HexTile _hexInfluenceAL4;
    public HexTile _hexInfluenceAL5;

    // Object folders
    public Transform _dynamicFolder;
    public Transform _supplyArrowFolder;
    public Transform _formationFolder;
    public Transform _moveArrowFolder;
    public Transform _plannedArrowFolder;
    public Transform _targetsFolder;

    // Arrow prefabs
    public GameObject _arrow0_0;
    public GameObject _arrow0_1;
    public GameObject _arrow0_2;
    public GameObject _arrow0_3;
    public GameObject _arrow0_4;
    public GameObject _arrow0_5;
    public GameObject _arrow0_6;
    public GameObject _arrow0_7;
    public GameObject _arrow1;
    public GameObject _arrow2;
    public GameObject _arrow3;
    public GameObject _arrow4;
    public GameObject _arrow5;
    public GameObject _arrow6;
    public GameObject _plannedArrow0;
    public GameObject _plannedArrow1;
    public GameObject _plannedArrow2;
    public GameObject _plannedArrow3;
    public GameObject _plannedArrow4;
    public GameObject _plannedArrow5;
    public GameObject _plannedArrow6;
    public GameObject _supplyArrow0;
    public GameObject _supplyArrow1;
    public GameObject _supplyArrow2;
    public GameObject _supplyArrow3;
    public GameObject _supplyArrow4;
    public GameObject _supplyArrow5;
    public GameObject _supplyArrow6;

    // Templates
    public GameObject _unitTemplate;
    public GameObject _stackTemplate;
    public GameObject _objectiveTemplate;
    public GameObject _boxTemplate1;
    public GameObject _boxTemplate2;
    public GameObject _boxTemplate3;
    public GameObject _minefieldTemplate;
    public GameObject _bridgeTemplate;
    public GameObject _supplySourceTemplate;
    public GameObject _airMissionTemplate;
    public GameObject _airfieldTemplate;

    // Prefabs
    public GameObject _prefabFormationT;
    public GameObject _prefabFormationAT;
    public GameObject _prefabFormationI;
    public GameObject _prefabFormationA;
    public GameObject _prefabFormationStartT;
    public GameObject _prefabFormationStartAT;
    public GameObject _prefabFormationStartI;
    public GameObject _prefabFormationStartA;
    public GameObject _prefabTarget;
    public GameObject _prefabTankG;
    public GameObject _prefabAntiTankG;
    public GameObject _prefabInfantryG;
    public GameObject _prefabReconG;
    public GameObject _prefabArtilleryG;
    public GameObject _prefabAntiTankHvyG;
    public GameObject _prefabTankI;
    public GameObject _prefabAntiTankI;
    public GameObject _prefabInfantryI;
    public GameObject _prefabReconI;
    public GameObject _prefabArtilleryI;
    public GameObject _prefabTankB;
    public GameObject _prefabTankB_Matilda;
    public GameObject _prefabTankB_Sherman;
    public GameObject _prefabAntiTankB;
    public GameObject _prefabInfantryB;
    public GameObject _prefabReconB;
    public GameObject _prefabArtilleryB;
    public GameObject _prefabAirUnitG;
    public GameObject _prefabAirUnitB;
    public GameObject _prefabStackMarker;
    public GameObject _prefabExplosion;
    public GameObject _prefabExplosionFlak;
    public GameObject _prefabExplosionAirplane;

    // Sprites
    public Sprite _spriteBritAT;
    public Sprite _spriteBritHvyAT;
    public Sprite _spriteBritI;
    public Sprite _spriteBritRecon;
    public Sprite _spriteBritA;
    public Sprite _spriteBritT;
    public Sprite _spriteBritHvyT;
    public Sprite _spriteGerAT;
    public Sprite _spriteGerHvyAT;
    public Sprite _spriteGerMechAT;
    public Sprite _spriteGerI;
    public Sprite _spriteGerRecon;
    public Sprite _spriteGerA;
    public Sprite _spriteGerT;
    public Sprite _spriteGerHvyT;
    public Sprite _spriteItaAT;
    public Sprite _spriteItaI;
    public Sprite _spriteItaRecon;
    public Sprite _spriteItaA;
    public Sprite _spriteItaT;
    public Sprite _spriteBritAir;
    public Sprite _spriteGerAir;

    // AI prefabs
    public GameObject _prefabAIArea;
    public GameObject _prefabAIGroup;
    public GameObject _prefabAIAreaHex;
    public GameObject _prefabAILinkRoad;
    public GameObject _prefabAILinkStandard;
    public GameObject _prefabAILinkRiver;
    public GameObject _prefabAILinkMinefield;
    public GameObject _prefabAIMissionAttack;
    public GameObject _prefabAIMissionDefend;
    public GameObject _prefabAIMissionReinforce;
    public GameObject _prefabAIMissionRetreat;
    public GameObject _prefabAIEngagementEnemy;
    public GameObject _prefabAIEngagementResponse1;
    public GameObject _prefabAIEngagementResponse2;
    public GameObject _prefabAIEngagementTerrain1;
    public GameObject _prefabAIEngagementTerrain2;
    public GameObject _prefabAIEngagementLineResponse1;
    public GameObject _prefabAIEngagementLineResponse2;

    // AI HUD folders
    public Transform _aiAreaHUDFolder;
    public Transform _aiAreaHexHUDFolder;
    public Transform _aiEngagementsHUDFolder;
    public Transform _aiLinksHUDFolder;

    #endregion

    #region State read by other classes

    // Runtime state, not scene data.
    [NonSerialized] public HexCoordinates _hoverHexCoordinates;
    [NonSerialized] public OrderMode _orderMode;
    [NonSerialized] public object _orderTarget;
    /// <summary>
    /// Cycles left of the order that starts a WeGo turn; PanelView.NextTurn sets it to
    /// GameGlobal.WeGoCycles.
    /// </summary>
    [NonSerialized] public int _startWeGoOrdered;

    [NonSerialized] public StackList SelectedStacks = new StackList();
    /// <summary>
    /// The selected map object other than stacks: an Objective, SupplySource, Airfield or AirUnit.
    /// </summary>
    [NonSerialized] public object SelectedObject;

    [NonSerialized] public bool HideAllUnits;
    [NonSerialized] public bool HideRoutedUnits;
    [NonSerialized] public bool ShowAll;
    [NonSerialized] public bool ShowSupplies;
    [NonSerialized] public bool PeekBottomUnit;
    [NonSerialized] public bool PauseOrdered;

    #endregion

    #region Resolution keys

    private static int _resolutionKeysFrame = -1;

    /// <summary>
    /// Called each frame by the screens and dialogs. Alt+Enter switches between fullscreen and
    /// windowed; Alt+PageUp and Alt+PageDown step to the next larger or smaller resolution of the
    /// options list, keeping the fullscreen state.
    /// </summary>
    public static void CheckResolutionKeys()
    {
        // A screen and the dialog open over it both call this in the same frame; the keys must
        // act once, or a fullscreen toggle would undo itself.
        if (_resolutionKeysFrame == Time.frameCount)
        {
            return;
        }
        _resolutionKeysFrame = Time.frameCount;

        if (!Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
        // ChangeResolution throws on an empty list, which a display without modes of at least
        // 1024x720 gives.
        else if (Input.GetKeyDown(KeyCode.PageUp) && DialogOptions.GetResolutions().Count > 0)
        {
            DialogOptions.ChangeResolution(1);
        }
        else if (Input.GetKeyDown(KeyCode.PageDown) && DialogOptions.GetResolutions().Count > 0)
        {
            DialogOptions.ChangeResolution(-1);
        }
    }

    #endregion

    #region Game loop

    // The speed a real-time day starts at before the player has chosen one: the engine's normal
    // speed, which the air unit models scale their turning by.
    private const int NormalGameSpeed = 16;

    // Set when the battle has ended, so no further cycle or second end runs.
    private bool _battleEnded;

    /// <summary>
    /// Runs before any Start: hands the scene's map layers, folders, templates, prefabs and art
    /// to GameGlobal, where the rest of the game reads them.
    /// </summary>
    private void Awake()
    {
        SetGlobalVariables();
        SetEditorDialogs();
        FindCommandButtons();
    }

    // The command panel's sub-panels and buttons are not scene references of its own (they are
    // NonSerialized): they are looked up here by their names in the panel.
    private void FindCommandButtons()
    {
        PanelCommand panel = _panelCommand;
        panel.PanelBattlePrep = panel.transform.Find("PanelBattlePrep");
        panel.PanelUnit = panel.transform.Find("PanelUnit");
        panel.PanelAirfield = panel.transform.Find("PanelAirfield");
        panel.PanelScenarioEditor = panel.transform.Find("PanelScenarioEditor");

        panel.BtnPrepSplit = CommandButton(panel.PanelBattlePrep, "ButtonSplit");
        panel.BtnPrepHQ = CommandButton(panel.PanelBattlePrep, "ButtonHQ");
        panel.BtnPrepMinefield = CommandButton(panel.PanelBattlePrep, "ButtonMinefield");
        panel.BtnPrepBox = CommandButton(panel.PanelBattlePrep, "ButtonBox");
        panel.BtnPrepSupply = CommandButton(panel.PanelBattlePrep, "ButtonSupply");

        panel.BtnUnitHalt = CommandButton(panel.PanelUnit, "ButtonHalt");
        panel.BtnUnitArtillery = CommandButton(panel.PanelUnit, "ButtonArtillery");
        panel.BtnUnitSplit = CommandButton(panel.PanelUnit, "ButtonSplit");
        panel.BtnUnitMinefield = CommandButton(panel.PanelUnit, "ButtonMinefield");
        panel.BtnUnitBridge = CommandButton(panel.PanelUnit, "ButtonBridge");
        panel.BtnUnitRout = CommandButton(panel.PanelUnit, "ButtonRout");
        panel.BtnUnitDetach = CommandButton(panel.PanelUnit, "ButtonDetach");
        panel.BtnUnitFireMode = CommandButton(panel.PanelUnit, "ButtonFireMode");
        panel.TglUnitTarget = panel.PanelUnit.Find("ToggleTarget").GetComponent<Toggle>();

        panel.BtnAirStrike = CommandButton(panel.PanelAirfield, "ButtonStrike");
        panel.BtnAirRecon = CommandButton(panel.PanelAirfield, "ButtonRecon");
        panel.BtnAirFerry = CommandButton(panel.PanelAirfield, "ButtonFerry");
        panel.BtnAirCancel = CommandButton(panel.PanelAirfield, "ButtonCancel");

        panel.BtnScenarioEdit = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioEdit");
        panel.BtnScenarioNew = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioNew");
        panel.BtnScenarioDuplicate = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioDuplicate");
        panel.BtnScenarioMinefieldAX = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioMinefieldAX");
        panel.BtnScenarioMinefieldAL = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioMinefieldAL");
        panel.BtnScenarioBox = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioBox");
        panel.BtnScenarioSplit = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioSplit");
        panel.BtnScenarioDelete = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioDelete");
        panel.BtnScenarioSave = CommandButton(panel.PanelScenarioEditor, "ButtonScenarioSave");
    }

    private static Button CommandButton(Transform subPanel, string name)
    {
        return subPanel.Find(name).GetComponent<Button>();
    }

    /// <summary>
    /// DialogLoadingGame activates this object after PreGameManager.LoadInGame has stored the new
    /// game's settings: that activation loads the game.
    /// </summary>
    private void OnEnable()
    {
        // The scene starts with the in-game objects active and MainManager.Start turns them off
        // in the first frame; only a later activation is a load request.
        if (Time.frameCount == 0)
        {
            return;
        }

        Initialize(true, GameGlobal.GameMode == GameModeType.ScenarioEditor ? GameState.ScenarioEditor : GameState.BattlePrep);
    }

    /// <summary>
    /// One frame: the hotkeys, then, while a day runs, one game cycle of the
    /// frame's time times the game speed, and the panels.
    /// </summary>
    private void Update()
    {
        ReceiveNetworkMessages();
        CheckHotkeys();
        CheckMapInput();

        if (GameGlobal.State == GameState.Battle && !_battleEnded && ScenarioData.GameSpeed > 0 && IsSimulating())
        {
            DoCycle(Time.deltaTime * ScenarioData.GameSpeed);
        }

        if (!_battleEnded)
        {
            UpdatePanels();
        }
    }

    /// <summary>
    /// Switches the game to the given state. isNewGame loads the game DialogLoadingGame was asked
    /// for and opens battle preparation (or the scenario editor); otherwise the state is Battle
    /// and the day the start-day panel showed begins.
    /// </summary>
    public void Initialize(bool isNewGame, GameState gameState)
    {
        if (isNewGame)
        {
            LoadGame(gameState);
        }
        else
        {
            StartDay();
        }
    }

    private void LoadGame(GameState gameState)
    {
        ResetGameState();
        GameGlobal.State = gameState;

        if (!DialogSave.LoadScenario())
        {
            // LoadScenario has shown the error.
            ExitInGame(false, false);
            return;
        }

        // The map grids are built from the loaded scenario's map, objects and units.
        MapManager.InitializeMap();
        GameGlobal.InitMapsPathfinders();
        // Units that arrive later wait off the map until their activation date.
        foreach (Unit unit in ScenarioData.UnitsInactive.ToArray())
        {
            DeactivateUnit(unit);
        }
        GameGlobal.UpdateDataGrids();

        MovementManager.Initialize();
        SupplyManager.Initialize();
        ArtilleryManager.Initialize();
        AirManager.Initialize();
        BridgeManager.Initialize();
        MinefieldManager.Initialize();
        FOWManager.Initialize();

        InitializePanels();
        GameGlobal.CameraController.ResetZoom();
        GameGlobal.CameraController.CenterCamera();
        GameGlobal.SetCursor(CursorType.Default);

        if (ScenarioData.IsMultiplayer())
        {
            GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.GameInitialized;
            NetworkMessage.Send(GameGlobal.Multiplayer_OpponentID, NetworkMessageType.Status_GameInitialized);
        }

        if (gameState == GameState.ScenarioEditor)
        {
            ShowScenarioPanel(GameGlobal.MenuEditorDialog, null, false);
            return;
        }

        _panelStartDay.Show();
        // After the panels, as the AI reads the whole prepared battle (and may reposition the
        // attacker); before a skipped start-day panel starts the day.
        InitializeAI();
        SkipStartDay();
    }

    // Clears what a previous game left in this object and in the clock.
    private void ResetGameState()
    {
        _battleEnded = false;
        _orderMode = OrderMode.None;
        _orderTarget = null;
        _hoverHexCoordinates = GameGlobal.NullHex;
        _startWeGoOrdered = 0;
        SelectedStacks = new StackList();
        SelectedObject = null;
        HideAllUnits = false;
        HideRoutedUnits = false;
        ShowAll = false;
        ShowSupplies = false;
        PeekBottomUnit = false;
        PauseOrdered = false;

        ScenarioData.GameSpeed = 0;
        ScenarioData.WeGoTurnActive = false;
        GameGlobal.GameCycle = 0;
        if (GameGlobal.GameSpeedBeforePause <= 0)
        {
            GameGlobal.GameSpeedBeforePause = NormalGameSpeed;
        }
        AudioListener.pause = false;
    }

    // Both sides get a tactical manager (rout and rally run for human sides too); only computer
    // sides get an operational one.
    private static void InitializeAI()
    {
        AIData.Initialize();
        // The area distances are computed on demand into caches sized to the area graphs.
        Dijkstra.DijkstraCalculator.PrepareGraphs();
        AIStratManager.Initialize();
        AITacManager.Initialize();

        GameGlobal.AIOpsManagerAX = ScenarioData.IsAI(true) ? new AIOpsManager(true) : null;
        GameGlobal.AIOpsManagerAL = ScenarioData.IsAI(false) ? new AIOpsManager(false) : null;
        if (GameGlobal.AIOpsManagerAX != null)
        {
            GameGlobal.AIOpsManagerAX.Initialize();
        }
        if (GameGlobal.AIOpsManagerAL != null)
        {
            GameGlobal.AIOpsManagerAL.Initialize();
        }
        GameGlobal.AITacManagerAX = new AITacManager(true, ScenarioData.IsHuman(true));
        GameGlobal.AITacManagerAL = new AITacManager(false, ScenarioData.IsHuman(false));
    }

    private void InitializePanels()
    {
        _panelNotification.Initialize();
        _panelGameDialog.Initialize();
        _panelChat.Initialize();
        _panelCombat.Initialize();
        _panelTop.Initialize();
        _panelMinimap.Initialize();
        _panelView.Initialize();
        _panelCommand.Initialize();
        _panelInfo.Initialize();
        // The group and airfield buttons last: they open the panels above.
        _panelGroups.Initialize();
        _panelAirfields.Initialize();

        // The scenario's own messages (the tutorials' pages) open with the game.
        if (ScenarioData.GameDialogs.Count > 0)
        {
            _panelGameDialog.Show();
        }
        else
        {
            _panelGameDialog.Hide();
        }
    }

    // The panels without a loop of their own show the map's state after each frame.
    private void UpdatePanels()
    {
        _panelView.UpdatePanel();
        _panelMinimap.UpdatePanel();
        _panelTop.UpdatePanel();
        _panelInfo.UpdatePanel();
        _panelCommand.UpdatePanel();
        _panelCombat.UpdatePanel();
    }

    // The start-day panel opens each day, with the clock stopped.
    private void ShowStartDay()
    {
        _panelStartDay.Show();
        SkipStartDay();
    }

    // The debug switch that starts each day at once, as its START would.
    private void SkipStartDay()
    {
        if (GameGlobal.SkipStartDay && !ScenarioData.IsMultiplayer())
        {
            _panelStartDay.ButtonStart_Click();
        }
    }

    private void StartDay()
    {
        _panelStartDay.Hide();
        bool firstDay = GameGlobal.State == GameState.BattlePrep;
        GameGlobal.State = GameState.Battle;
        if (ScenarioData.IsMultiplayer())
        {
            GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.GameInitialized;
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.GameInitialized;
        }

        // Battle preparation showed the starting areas; the day shows each side's line of sight.
        if (firstDay)
        {
            GameGlobal.UpdateDataGrids();
            FOWManager.Initialize();
        }

        // A real-time day runs at once; a WeGo day waits for the first Next Turn.
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            UnpauseGame();
        }
        _panelView.Initialize();
        _panelCommand.UpdatePanel();
    }

    // Only the single player game and the multiplayer host run the managers; the client follows
    // the host's data cycles.
    private static bool IsSimulating()
    {
        return !ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_IsHost;
    }

    /// <summary>
    /// One game cycle of gameTimeDelta game seconds: the clock, then the managers in the order
    /// orders take effect (movement, combat, fire support, engineers, supply, morale, command),
    /// sight, captures and victory, the three AI levels, and the end of the WeGo turn, the day or
    /// the battle.
    /// </summary>
    private void DoCycle(float gameTimeDelta)
    {
        // A WeGo turn starts with its first cycle (PanelView.NextTurn orders it).
        if (ScenarioData.WeGoTurnActive && _startWeGoOrdered == GameGlobal.WeGoCycles)
        {
            ScenarioData.WeGoStartTime = ScenarioData.GameTime;
        }
        // The day ends at sunset and a WeGo turn at its length: the last cycle stops there.
        DateTime sunset = ScenarioData.GameTime.Date + Util.GetSunset(ScenarioData.GameTime);
        DateTime stopTime = sunset;
        if (GameGlobal.TimeMode == TimeModeType.WeGo && ScenarioData.WeGoTurnActive && WeGoTurnEnd() < stopTime)
        {
            stopTime = WeGoTurnEnd();
        }
        float remaining = (float)(stopTime - ScenarioData.GameTime).TotalSeconds;
        gameTimeDelta = Mathf.Max(0f, Mathf.Min(gameTimeDelta, remaining));

        GameGlobal.GameTimeElapsed += gameTimeDelta;
        // The float clock cannot always land on the stop time: the cycle that reaches it stands there.
        ScenarioData.GameTime = gameTimeDelta >= remaining ? stopTime : GameGlobal.ElapsedToDateTime(GameGlobal.GameTimeElapsed);
        GameGlobal.GameCycle++;

        MovementManager.DoMovement(gameTimeDelta);
        CombatManager.DoCombat(gameTimeDelta);
        ArtilleryManager.DoCycle(gameTimeDelta);
        AirManager.DoCycle(gameTimeDelta);
        BridgeManager.DoCycle(gameTimeDelta);
        MinefieldManager.DoCycle(gameTimeDelta);
        SupplyManager.SpendSupply(gameTimeDelta);
        SupplyManager.ResupplyCycle();
        MoraleManager.UpdateMoraleDay(gameTimeDelta);
        HQManager.Check();
        FOWManager.ShowFogOfWar(false);
        FOWManager.UpdateLOS();
        VictoryData victoryData = VictoryManager.CheckVictory();

        ExecuteAI(false);
        if (_startWeGoOrdered > 0)
        {
            _startWeGoOrdered--;
        }
        ActivateArrivedUnits();
        RecordBattleMaps();

        if (ScenarioData.IsMultiplayer())
        {
            NetworkData.SendDataCycle();
        }

        // A surrender during the cycle has already ended the battle.
        if (_battleEnded)
        {
            return;
        }
        if (victoryData.ImmediateVictory)
        {
            EndBattle(victoryData.AxisVictory, false, VictoryDisplayParam.EndBattle);
            return;
        }
        if (ScenarioData.GameTime >= sunset)
        {
            if (ScenarioData.IsGameEnd())
            {
                EndBattle(VictoryManager.GetVictoryData().AxisVictory, false, VictoryDisplayParam.EndBattle);
            }
            else
            {
                EndDay();
            }
            return;
        }

        if (GameGlobal.TimeMode == TimeModeType.WeGo && ScenarioData.WeGoTurnActive && ScenarioData.GameTime >= WeGoTurnEnd())
        {
            ScenarioData.WeGoTurnActive = false;
            _startWeGoOrdered = 0;
            PauseGame();
        }
        else if (PauseOrdered)
        {
            // The pause waits for the cycle, so an order given with it is carried out first.
            PauseOrdered = false;
            PauseGame();
        }
    }

    private static DateTime WeGoTurnEnd()
    {
        int minutes = ScenarioData.WeGoDuration == WeGoTurn.HalfHour ? 30 : ScenarioData.WeGoDuration == WeGoTurn.TwoHours ? 120 : 60;
        return ScenarioData.WeGoStartTime.AddMinutes(minutes);
    }

    // Strategic, operational, then tactical, so each level acts on the orders of the one above.
    private static void ExecuteAI(bool endDay)
    {
        // The tactical managers are made last in InitializeAI: the AI runs once it is set up.
        if (GameGlobal.AITacManagerAX == null)
        {
            return;
        }
        AIStratManager.Execute(endDay);
        if (GameGlobal.AIOpsManagerAX != null)
        {
            GameGlobal.AIOpsManagerAX.Execute(endDay);
        }
        if (GameGlobal.AIOpsManagerAL != null)
        {
            GameGlobal.AIOpsManagerAL.Execute(endDay);
        }
        if (GameGlobal.AITacManagerAX != null)
        {
            GameGlobal.AITacManagerAX.Execute(endDay);
        }
        if (GameGlobal.AITacManagerAL != null)
        {
            GameGlobal.AITacManagerAL.Execute(endDay);
        }
    }

    // Reinforcements come onto the map once the game time reaches their activation date.
    private static void ActivateArrivedUnits()
    {
        foreach (Unit unit in ScenarioData.UnitsInactive.ToArray())
        {
            if (!unit.IsInactive(ScenarioData.GameTime))
            {
                ActivateUnit(unit);
            }
        }
    }

    /// <summary>
    /// Ends the day at sunset: each manager's end of day, the night's recovery, the AI's end of
    /// day, then the next morning with its weather and the start-day panel. The multiplayer host
    /// sends it to the client, whose data cycle calls it in turn.
    /// </summary>
    public void EndDay()
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_EndDay);
        ScenarioData.WeGoTurnActive = false;
        _startWeGoOrdered = 0;
        PauseOrdered = false;
        PauseGame();

        DateTime nextDay = ScenarioData.GameTime.Date.AddDays(1);
        DateTime nextMorning = nextDay + Util.GetSunrise(nextDay);
        float night = (float)(nextMorning - ScenarioData.GameTime).TotalSeconds;

        MovementManager.EndDay();
        CombatManager.EndDay();
        ArtilleryManager.EndDay();
        AirManager.EndDay();
        BridgeManager.EndDay();
        MinefieldManager.EndDay();
        SupplyManager.EndDay();
        MoraleManager.EndDay(night);
        RecoveryManager.RecoverUnits();
        if (GameGlobal.AITacManagerAX != null)
        {
            // The day's end reworks the area graphs (minefields, bridges) before the AI plans.
            AIData.UpdateAIData(true);
            Dijkstra.DijkstraCalculator.PrepareGraphs();
            ExecuteAI(true);
            // The attacker's AI may give up at the day's end.
            if (_battleEnded)
            {
                return;
            }
        }

        ScenarioData.GameTime = nextMorning;
        GameGlobal.GameTimeElapsed = (float)(ScenarioData.GameTime - ScenarioData.GameStartTime).TotalSeconds;
        WeatherType weatherToday = WeatherManager.GetWeather(nextDay, ScenarioData.ScenarioWeatherToday, ScenarioData.ScenarioWeatherYesterday, ScenarioData.ScenarioWeatherTwoDaysAgo);
        ScenarioData.ScenarioWeatherTwoDaysAgo = ScenarioData.ScenarioWeatherYesterday;
        ScenarioData.ScenarioWeatherYesterday = ScenarioData.ScenarioWeatherToday;
        ScenarioData.ScenarioWeatherToday = weatherToday;
        ActivateArrivedUnits();

        GameGlobal.UpdateDataGrids();
        FOWManager.ShowFogOfWar(true);
        FOWManager.UpdateLOS();
        _panelMinimap.UpdateWeatherTooltip();
        UpdatePanels();
        ShowStartDay();
    }

    // Stops the clock; a real-time game keeps the speed to resume at.
    private static void PauseGame()
    {
        if (ScenarioData.GameSpeed > 0 && GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            GameGlobal.GameSpeedBeforePause = ScenarioData.GameSpeed;
        }
        ScenarioData.GameSpeed = 0;
        AudioListener.pause = true;
    }

    /// <summary>
    /// Resumes a real-time game at the speed it had before the pause. The clock stays stopped
    /// while the start-day panel waits or the battle has ended.
    /// </summary>
    public void UnpauseGame()
    {
        if (GameGlobal.State != GameState.Battle || _battleEnded || _panelStartDay.gameObject.activeSelf)
        {
            return;
        }
        ScenarioData.GameSpeed = GameGlobal.GameSpeedBeforePause > 0 ? GameGlobal.GameSpeedBeforePause : NormalGameSpeed;
        AudioListener.pause = false;
    }

    /// <summary>
    /// Switches between real time and WeGo turns. Only while the clock stands: a paused real-time
    /// game or a WeGo game between turns; in multiplayer only the host switches.
    /// </summary>
    public static void ToggleTimeMode()
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            return;
        }
        if (GameGlobal.State == GameState.ScenarioEditor || ScenarioData.GameSpeed > 0 || ScenarioData.WeGoTurnActive)
        {
            return;
        }

        GameGlobal.TimeMode = GameGlobal.TimeMode == TimeModeType.RealTime ? TimeModeType.WeGo : TimeModeType.RealTime;
        GameGlobal.GameManager._panelView.UpdateTooltipsHotkeys();
        GameGlobal.GameManager._panelView.UpdatePanel();
    }

    public void ToggleSupplyView()
    {
        ShowSupplies = !ShowSupplies;
        _panelTop.UpdatePanel();
        _panelInfo.UpdatePanel();
    }

    /// <summary>
    /// Opens the game menu with the clock stopped; closing it with Return resumes the clock.
    /// </summary>
    public void ShowGameMenu()
    {
        _menuPausedSpeed = ScenarioData.IsMultiplayer() ? 0 : ScenarioData.GameSpeed;
        if (_menuPausedSpeed > 0)
        {
            PauseGame();
        }
        GameGlobal.GameMenuDialog.OnPanelClosed += GameMenuDialog_OnPanelClosed;
        GameGlobal.GameMenuDialog.Show(ScenarioData.SaveData);
    }

    // The speed the game ran at when the menu opened (0: it stood).
    private int _menuPausedSpeed;

    private void GameMenuDialog_OnPanelClosed(bool unpause)
    {
        GameGlobal.GameMenuDialog.OnPanelClosed -= GameMenuDialog_OnPanelClosed;
        if (unpause && _menuPausedSpeed > 0 && GameGlobal.State == GameState.Battle && !_battleEnded)
        {
            ScenarioData.GameSpeed = _menuPausedSpeed;
            AudioListener.pause = false;
        }
    }

    public void ShowHelp()
    {
        GameGlobal.HelpDialog.Show();
    }

    // The in-game hotkeys; none acts while a dialog is open.
    private void CheckHotkeys()
    {
        ShowAll = Util.CheckHotkey(GameGlobal.Hotkey_ShowAll);
        PeekBottomUnit = Util.CheckHotkey(GameGlobal.Hotkey_PeekBottomUnit);
        if (GameGlobal.IsDialogVisible() || GameGlobal.State == GameState.ScenarioEditor)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowGameMenu();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ShowHelp))
        {
            ShowHelp();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ShowSupplyView))
        {
            ToggleSupplyView();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_HideRoutedUnits))
        {
            HideRoutedUnits = !HideRoutedUnits;
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_HideAllUnits))
        {
            HideAllUnits = !HideAllUnits;
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ShowStats))
        {
            _panelView.BtnStats_Click();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_ToggleTimeMode))
        {
            _panelView.BtnTimeMode_Click();
        }
        else if (GameGlobal.State != GameState.Battle)
        {
            return;
        }
        else if (Util.CheckHotkeyDown(GameGlobal.TimeMode == TimeModeType.RealTime ? GameGlobal.Hotkey_Pause : GameGlobal.Hotkey_NextTurn))
        {
            _panelView.BtnPlay_Click();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_SpeedUp))
        {
            _panelView.BtnPlus_Click();
        }
        else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_SlowDown))
        {
            _panelView.BtnMinus_Click();
        }
    }

    /// <summary>
    /// Moves a unit to the list of its state (active, inactive, destroyed, surrendered) after its
    /// state changed; the multiplayer host sends the move.
    /// </summary>
    public static void UpdateUnitList(Unit unit)
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_UnitListMove, unit.UnitId, "Units" + unit.State);
        ScenarioSave.InitializeOneUnit(unit);
    }

    /// <summary>
    /// Keeps a group in the active list while it has stacks, and in the inactive list once it has
    /// none.
    /// </summary>
    public static void UpdateGroupState(Group group)
    {
        if (group.Stacks.Count > 0 && !ScenarioData.Groups.Contains(group))
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_GroupListMove, group.GroupId, "Groups");
            ScenarioData.Groups.Add(group);
            ScenarioData.GroupsInactive.Remove(group);
        }
        else if (group.Stacks.Count == 0 && ScenarioData.Groups.Contains(group))
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_GroupListMove, group.GroupId, "GroupsInactive");
            ScenarioData.Groups.Remove(group);
            if (!ScenarioData.GroupsInactive.Contains(group))
            {
                ScenarioData.GroupsInactive.Add(group);
            }
        }
    }

    /// <summary>
    /// Brings an arriving unit onto the map: its stack returns to the active stacks where it
    /// stands.
    /// </summary>
    public static void ActivateUnit(Unit unit)
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_UnitActivate, unit.UnitId);
        unit.State = UnitState.Active;
        UpdateUnitList(unit);

        Stack stack = unit.ParentStack;
        if (stack != null && ScenarioData.StacksInactive.Contains(stack))
        {
            ScenarioData.StacksInactive.Remove(stack);
            ScenarioData.Stacks.Add(stack);
            stack.gameObject.SetActive(true);
            GameGlobal.UpdateDataGrids_AddStack(stack, stack.HexCoord);
            if (stack.Grp != null)
            {
                UpdateGroupState(stack.Grp);
            }
        }

        if (GameGlobal.NotificationActive_Reinforcements && unit.IsAxis == ScenarioData.IsPlayerAxis)
        {
            PanelNotification.AddNotification(NotificationType.Reinforcements, true, false, "REINFORCEMENTS: " + unit.UnitName + " (" + unit.GroupName + ")", unit.Hex);
        }
    }

    /// <summary>
    /// Takes a unit off the map until it is activated: once none of its stack's units is active,
    /// the stack leaves the active stacks.
    /// </summary>
    public static void DeactivateUnit(Unit unit)
    {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_UnitDeactivate, unit.UnitId);
        unit.State = UnitState.Inactive;
        UpdateUnitList(unit);

        Stack stack = unit.ParentStack;
        if (stack != null && ScenarioData.Stacks.Contains(stack) && stack.Units.TrueForAll(x => x.State == UnitState.Inactive))
        {
            ScenarioData.Stacks.Remove(stack);
            ScenarioData.StacksInactive.Add(stack);
            stack.gameObject.SetActive(false);
        }
    }

    #endregion

    #region End of battle

    /// <summary>
    /// Ends the battle and shows the result. notifyOpponent is false when the end of battle came
    /// from the other player.
    /// </summary>
    public static void EndBattle(bool axisVictory, bool isSurrender, VictoryDisplayParam victoryDisplayParam, bool notifyOpponent = true)
    {
        GameManager gameManager = GameGlobal.GameManager;
        // A surrender and the clock can both end the battle in one cycle; the first end counts.
        if (gameManager._battleEnded)
        {
            return;
        }
        gameManager._battleEnded = true;
        ScenarioData.GameSpeed = 0;
        ScenarioData.WeGoTurnActive = false;
        AudioListener.pause = false;

        if (notifyOpponent && ScenarioData.IsMultiplayer())
        {
            Data_EndBattle data = new Data_EndBattle { AxisVictory = axisVictory, IsSurrender = isSurrender, VictoryDisplayParam = victoryDisplayParam };
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_EndBattle, 0, JsonUtility.ToJson(data));
            // The cycles stop here, so the end goes out at once.
            NetworkData.SendDataCycle();
        }

        if (GameGlobal.IsGameModeScenario || GameGlobal.IsGameModeCampaign)
        {
            GameGlobal.IncrementBattleStats(ScenarioData.IsPlayerAxis, axisVictory == ScenarioData.IsPlayerAxis);
        }

        GameGlobal.VictoryDialog.Show(axisVictory, isSurrender, victoryDisplayParam, InitialPanel.PanelStats);
    }

    /// <summary>
    /// The side isAxis gives up: the other side wins.
    /// </summary>
    public static void MenuSurrender(bool isAxis, bool notifyOpponent)
    {
        EndBattle(!isAxis, true, VictoryDisplayParam.EndBattle, notifyOpponent);
    }

    /// <summary>
    /// Leaves the battle for the campaign screen (toCampaign) or the main menu.
    /// </summary>
    public static void ExitInGame(bool toCampaign, bool notifyOpponent)
    {
        if (notifyOpponent && ScenarioData.IsMultiplayer())
        {
            NetworkMessage.Send(GameGlobal.Multiplayer_OpponentID, NetworkMessageType.Status_ExitGame);
        }
        GameGlobal.GameManager.ClearGame();

        if (toCampaign)
        {
            PreGameManager.LoadCampaignScreen(GameModeType.ContinueCampaign);
        }
        else
        {
            PreGameManager.LoadMainScreen();
        }
    }

    /// <summary>
    /// Loads the same game again, through the loading dialog as a new game is loaded.
    /// </summary>
    public static void RestartScenario()
    {
        GameGlobal.GameManager.ClearGame();
        GameGlobal.GameManager.gameObject.SetActive(false);
        PreGameManager.LoadInGame(GameGlobal.NewGameScenario, GameGlobal.NewGameScenarioJSON, null, null, GameGlobal.NewGameMultiplayer,
            GameGlobal.Multiplayer_IsHost, GameGlobal.Multiplayer_OpponentID, GameGlobal.GameMode);
    }

    // Removes the game's objects and state, and gives the map back its tiles.
    private void ClearGame()
    {
        ScenarioData.GameSpeed = 0;
        ScenarioData.WeGoTurnActive = false;
        AudioListener.pause = false;
        if (GameGlobal.MapBackupFolder.childCount > 0)
        {
            MapManager.RestoreMap();
        }
        ScenarioData.ClearLists();
        GameGlobal.ClearDynamicFolder();
        GameGlobal.AIOpsManagerAX = null;
        GameGlobal.AIOpsManagerAL = null;
        GameGlobal.AITacManagerAX = null;
        GameGlobal.AITacManagerAL = null;
        SelectedStacks = new StackList();
        SelectedObject = null;
        _panelStartDay.Hide();
        GameGlobal.SetCursor(CursorType.Default);
        if (ScenarioData.IsMultiplayer())
        {
            GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.None;
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.None;
            GameGlobal.MultiplayerDataList.Clear();
        }
    }

    #endregion

    #region Scene to globals

    private void SetGlobalVariables()
    {
        GameGlobal.MapNew1 = _mapNew1;
        GameGlobal.MapNew1_HexGrid = _mapNew1_HexGrid;
        GameGlobal.LandMap1 = _landMap1;
        GameGlobal.BuildingMap1 = _buildingMap1;
        GameGlobal.SlopeMap1 = _slopeMap1;
        GameGlobal.EscarpmentMap1 = _escarpmentMap1;
        GameGlobal.OverlayMap1 = _overlayMap1;
        GameGlobal.TrackMap1 = _trackMap1;
        GameGlobal.RoadMap1 = _roadMap1;
        GameGlobal.RailroadMap1 = _railroadMap1;
        GameGlobal.FrameMap1 = _frameMap1;
        GameGlobal.FogOfWarMap1 = _fogOfWarMap1;
        GameGlobal.AreaMap1 = _areaMap1;
        GameGlobal.MapLabelCanvas1 = _mapLabelCanvas1;
        GameGlobal.MapNew2 = _mapNew2;
        GameGlobal.MapNew2_HexGrid = _mapNew2_HexGrid;
        GameGlobal.MapNew2_TobrukBypassRoad = _mapNew2_TobrukBypassRoad;
        GameGlobal.MapNew2_RailroadNew = _mapNew2_RailroadNew;
        GameGlobal.BorderMap2 = _borderMap2;
        GameGlobal.LandMap2 = _landMap2;
        GameGlobal.BuildingMap2 = _buildingMap2;
        GameGlobal.SlopeMap2 = _slopeMap2;
        GameGlobal.EscarpmentMap2 = _escarpmentMap2;
        GameGlobal.OverlayMap2 = _overlayMap2;
        GameGlobal.TrackMap2 = _trackMap2;
        GameGlobal.RoadMap2 = _roadMap2;
        GameGlobal.RailroadMap2 = _railroadMap2;
        GameGlobal.FrameMap2 = _frameMap2;
        GameGlobal.FogOfWarMap2 = _fogOfWarMap2;
        GameGlobal.AreaMap2 = _areaMap2;
        GameGlobal.MapLabelCanvas2 = _mapLabelCanvas2;
        GameGlobal.MapNew3 = _mapNew3;
        GameGlobal.MapNew3_HexGrid = _mapNew3_HexGrid;
        GameGlobal.LandMap3 = _landMap3;
        GameGlobal.BuildingMap3 = _buildingMap3;
        GameGlobal.SlopeMap3 = _slopeMap3;
        GameGlobal.EscarpmentMap3 = _escarpmentMap3;
        GameGlobal.OverlayMap3 = _overlayMap3;
        GameGlobal.TrackMap3 = _trackMap3;
        GameGlobal.RoadMap3 = _roadMap3;
        GameGlobal.RailroadMap3 = _railroadMap3;
        GameGlobal.FrameMap3 = _frameMap3;
        GameGlobal.FogOfWarMap3 = _fogOfWarMap3;
        GameGlobal.AreaMap3 = _areaMap3;
        GameGlobal.MapLabelCanvas3 = _mapLabelCanvas3;
        GameGlobal.TobrukBypassRoad = _tobrukBypassRoad;
        GameGlobal.RailroadNew = _railroadNew;
        GameGlobal.MapBackupFolder = _mapBackupFolder;
        GameGlobal.AILinksHUD = _aiLinksHUD;
        GameGlobal.AIAreaHUD = _aiAreaHUD;
        GameGlobal.AIEngagementsHUD = _aiEngagementsHUD;
        GameGlobal.CursorDefault = _cursorDefault;
        GameGlobal.CursorHourglass = _cursorHourglass;
        GameGlobal.CursorRoad = _cursorRoad;
        GameGlobal.CursorTarget = _cursorTarget;
        GameGlobal.HexFOWInvisible = _hexFOWInvisible;
        GameGlobal.HexFOWVisible = _hexFOWVisible;
        GameGlobal.HexInfluenceAX1 = _hexInfluenceAX1;
        GameGlobal.HexInfluenceAX2 = _hexInfluenceAX2;
        GameGlobal.HexInfluenceAX3 = _hexInfluenceAX3;
        GameGlobal.HexInfluenceAX4 = _hexInfluenceAX4;
        GameGlobal.HexInfluenceAX5 = _hexInfluenceAX5;
        GameGlobal.HexInfluenceAL1 = _hexInfluenceAL1;
        GameGlobal.HexInfluenceAL2 = _hexInfluenceAL2;
        GameGlobal.HexInfluenceAL3 = _hexInfluenceAL3;
        GameGlobal.HexInfluenceAL4 = _hexInfluenceAL4;
        GameGlobal.HexInfluenceAL5 = _hexInfluenceAL5;
        GameGlobal.DynamicFolder = _dynamicFolder;
        GameGlobal.SupplyArrowFolder = _supplyArrowFolder;
        GameGlobal.FormationFolder = _formationFolder;
        GameGlobal.MoveArrowFolder = _moveArrowFolder;
        GameGlobal.PlannedArrowFolder = _plannedArrowFolder;
        GameGlobal.TargetsFolder = _targetsFolder;
        GameGlobal.Arrow0_0 = _arrow0_0;
        GameGlobal.Arrow0_1 = _arrow0_1;
        GameGlobal.Arrow0_2 = _arrow0_2;
        GameGlobal.Arrow0_3 = _arrow0_3;
        GameGlobal.Arrow0_4 = _arrow0_4;
        GameGlobal.Arrow0_5 = _arrow0_5;
        GameGlobal.Arrow0_6 = _arrow0_6;
        GameGlobal.Arrow0_7 = _arrow0_7;
        GameGlobal.Arrow1 = _arrow1;
        GameGlobal.Arrow2 = _arrow2;
        GameGlobal.Arrow3 = _arrow3;
        GameGlobal.Arrow4 = _arrow4;
        GameGlobal.Arrow5 = _arrow5;
        GameGlobal.Arrow6 = _arrow6;
        GameGlobal.PlannedArrow0 = _plannedArrow0;
        GameGlobal.PlannedArrow1 = _plannedArrow1;
        GameGlobal.PlannedArrow2 = _plannedArrow2;
        GameGlobal.PlannedArrow3 = _plannedArrow3;
        GameGlobal.PlannedArrow4 = _plannedArrow4;
        GameGlobal.PlannedArrow5 = _plannedArrow5;
        GameGlobal.PlannedArrow6 = _plannedArrow6;
        GameGlobal.SupplyArrow0 = _supplyArrow0;
        GameGlobal.SupplyArrow1 = _supplyArrow1;
        GameGlobal.SupplyArrow2 = _supplyArrow2;
        GameGlobal.SupplyArrow3 = _supplyArrow3;
        GameGlobal.SupplyArrow4 = _supplyArrow4;
        GameGlobal.SupplyArrow5 = _supplyArrow5;
        GameGlobal.SupplyArrow6 = _supplyArrow6;
        GameGlobal.UnitTemplate = _unitTemplate;
        GameGlobal.StackTemplate = _stackTemplate;
        GameGlobal.ObjectiveTemplate = _objectiveTemplate;
        GameGlobal.BoxTemplate1 = _boxTemplate1;
        GameGlobal.BoxTemplate2 = _boxTemplate2;
        GameGlobal.BoxTemplate3 = _boxTemplate3;
        GameGlobal.MinefieldTemplate = _minefieldTemplate;
        GameGlobal.BridgeTemplate = _bridgeTemplate;
        GameGlobal.SupplySourceTemplate = _supplySourceTemplate;
        GameGlobal.AirMissionTemplate = _airMissionTemplate;
        GameGlobal.AirfieldTemplate = _airfieldTemplate;
        GameGlobal.PrefabFormationT = _prefabFormationT;
        GameGlobal.PrefabFormationAT = _prefabFormationAT;
        GameGlobal.PrefabFormationI = _prefabFormationI;
        GameGlobal.PrefabFormationA = _prefabFormationA;
        GameGlobal.PrefabFormationStartT = _prefabFormationStartT;
        GameGlobal.PrefabFormationStartAT = _prefabFormationStartAT;
        GameGlobal.PrefabFormationStartI = _prefabFormationStartI;
        GameGlobal.PrefabFormationStartA = _prefabFormationStartA;
        GameGlobal.PrefabTarget = _prefabTarget;
        GameGlobal.PrefabTankG = _prefabTankG;
        GameGlobal.PrefabAntiTankG = _prefabAntiTankG;
        GameGlobal.PrefabInfantryG = _prefabInfantryG;
        GameGlobal.PrefabReconG = _prefabReconG;
        GameGlobal.PrefabArtilleryG = _prefabArtilleryG;
        GameGlobal.PrefabAntiTankHvyG = _prefabAntiTankHvyG;
        GameGlobal.PrefabTankI = _prefabTankI;
        GameGlobal.PrefabAntiTankI = _prefabAntiTankI;
        GameGlobal.PrefabInfantryI = _prefabInfantryI;
        GameGlobal.PrefabReconI = _prefabReconI;
        GameGlobal.PrefabArtilleryI = _prefabArtilleryI;
        GameGlobal.PrefabTankB = _prefabTankB;
        GameGlobal.PrefabTankB_Matilda = _prefabTankB_Matilda;
        GameGlobal.PrefabTankB_Sherman = _prefabTankB_Sherman;
        GameGlobal.PrefabAntiTankB = _prefabAntiTankB;
        GameGlobal.PrefabInfantryB = _prefabInfantryB;
        GameGlobal.PrefabReconB = _prefabReconB;
        GameGlobal.PrefabArtilleryB = _prefabArtilleryB;
        GameGlobal.PrefabAirUnitG = _prefabAirUnitG;
        GameGlobal.PrefabAirUnitB = _prefabAirUnitB;
        GameGlobal.PrefabStackMarker = _prefabStackMarker;
        GameGlobal.PrefabExplosion = _prefabExplosion;
        GameGlobal.PrefabExplosionFlak = _prefabExplosionFlak;
        GameGlobal.PrefabExplosionAirplane = _prefabExplosionAirplane;
        GameGlobal.SpriteBritAT = _spriteBritAT;
        GameGlobal.SpriteBritHvyAT = _spriteBritHvyAT;
        GameGlobal.SpriteBritI = _spriteBritI;
        GameGlobal.SpriteBritRecon = _spriteBritRecon;
        GameGlobal.SpriteBritA = _spriteBritA;
        GameGlobal.SpriteBritT = _spriteBritT;
        GameGlobal.SpriteBritHvyT = _spriteBritHvyT;
        GameGlobal.SpriteGerAT = _spriteGerAT;
        GameGlobal.SpriteGerHvyAT = _spriteGerHvyAT;
        GameGlobal.SpriteGerMechAT = _spriteGerMechAT;
        GameGlobal.SpriteGerI = _spriteGerI;
        GameGlobal.SpriteGerRecon = _spriteGerRecon;
        GameGlobal.SpriteGerA = _spriteGerA;
        GameGlobal.SpriteGerT = _spriteGerT;
        GameGlobal.SpriteGerHvyT = _spriteGerHvyT;
        GameGlobal.SpriteItaAT = _spriteItaAT;
        GameGlobal.SpriteItaI = _spriteItaI;
        GameGlobal.SpriteItaRecon = _spriteItaRecon;
        GameGlobal.SpriteItaA = _spriteItaA;
        GameGlobal.SpriteItaT = _spriteItaT;
        GameGlobal.SpriteBritAir = _spriteBritAir;
        GameGlobal.SpriteGerAir = _spriteGerAir;
        GameGlobal.PrefabAIArea = _prefabAIArea;
        GameGlobal.PrefabAIGroup = _prefabAIGroup;
        GameGlobal.PrefabAIAreaHex = _prefabAIAreaHex;
        GameGlobal.PrefabAILinkRoad = _prefabAILinkRoad;
        GameGlobal.PrefabAILinkStandard = _prefabAILinkStandard;
        GameGlobal.PrefabAILinkRiver = _prefabAILinkRiver;
        GameGlobal.PrefabAILinkMinefield = _prefabAILinkMinefield;
        GameGlobal.PrefabAIMissionAttack = _prefabAIMissionAttack;
        GameGlobal.PrefabAIMissionDefend = _prefabAIMissionDefend;
        GameGlobal.PrefabAIMissionReinforce = _prefabAIMissionReinforce;
        GameGlobal.PrefabAIMissionRetreat = _prefabAIMissionRetreat;
        GameGlobal.PrefabAIEngagementEnemy = _prefabAIEngagementEnemy;
        GameGlobal.PrefabAIEngagementResponse1 = _prefabAIEngagementResponse1;
        GameGlobal.PrefabAIEngagementResponse2 = _prefabAIEngagementResponse2;
        GameGlobal.PrefabAIEngagementTerrain1 = _prefabAIEngagementTerrain1;
        GameGlobal.PrefabAIEngagementTerrain2 = _prefabAIEngagementTerrain2;
        GameGlobal.PrefabAIEngagementLineResponse1 = _prefabAIEngagementLineResponse1;
        GameGlobal.PrefabAIEngagementLineResponse2 = _prefabAIEngagementLineResponse2;
        GameGlobal.AIAreaHUDFolder = _aiAreaHUDFolder;
        GameGlobal.AIAreaHexHUDFolder = _aiAreaHexHUDFolder;
        GameGlobal.AIEngagementsHUDFolder = _aiEngagementsHUDFolder;
        GameGlobal.AILinksHUDFolder = _aiLinksHUDFolder;
    }

    #endregion
}
