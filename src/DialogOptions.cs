/*
 * Shows and edits the game's options (video, audio, UI and unit scale, camera, cursor, logging,
 * hotkeys and notifications) and stores them as JSON in the persistent data folder. Show copies
 * the live settings from QualitySettings, Screen, the audio mixer and GameGlobal into the dialog's
 * controls. Those controls then serve as an edit buffer until ButtonApply_Click writes them back,
 * saves and closes, or ButtonCancel_Click closes without writing. Hotkey rows are rebound in a
 * capture mode: Hotkey_Click marks one row in _hotkeyGroup/_hotkeyName, Update polls
 * GetHotkeyValue each frame, and UpdateHotkey checks the key against the other rows before storing
 * it. The static LoadGameOptions and SaveGameOptions need no instance; they move a GameOptionsSave
 * through JsonUtility and fill defaults for keys absent from older files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Game Options dialog
/// </summary>
public class DialogOptions : MonoBehaviour
{
  #region Fields

  #region Panel Misc

  /// <summary>
  /// Text: Quality
  /// </summary>
  private TextMeshProUGUI _qualityText = null;

  /// <summary>
  /// Text: Resolution
  /// </summary>
  private TextMeshProUGUI _resolutionText = null;

  /// <summary>
  /// Toggle: Full Screen
  /// </summary>
  private Toggle _toggleFullScreen = null;

  /// <summary>
  /// Toggle: V-Sync
  /// </summary>
  private Toggle _toggleVSync = null;

  /// <summary>
  /// Slider: Master Volume
  /// </summary>
  private Slider _sliderMasterVolume = null;

  /// <summary>
  /// Slider: Music Volume
  /// </summary>
  private Slider _sliderMusicVolume = null;

  /// <summary>
  /// Slider: Effects Volume
  /// </summary>
  private Slider _sliderEffectsVolume = null;

  /// <summary>
  /// UI Scale toggle 1
  /// </summary>
  private Toggle _toggleUIScale1 = null;

  /// <summary>
  /// UI Scale toggle 2
  /// </summary>
  private Toggle _toggleUIScale2 = null;

  /// <summary>
  /// UI Scale toggle 3
  /// </summary>
  private Toggle _toggleUIScale3 = null;

  /// <summary>
  /// UI Scale toggle 4
  /// </summary>
  private Toggle _toggleUIScale4 = null;

  /// <summary>
  /// UI Scale toggle 5
  /// </summary>
  private Toggle _toggleUIScale5 = null;

  /// <summary>
  /// Unit Scale toggle 1
  /// </summary>
  private Toggle _toggleUnitScale1 = null;

  /// <summary>
  /// Unit Scale toggle 2
  /// </summary>
  private Toggle _toggleUnitScale2 = null;

  /// <summary>
  /// Unit Scale toggle 3
  /// </summary>
  private Toggle _toggleUnitScale3 = null;

  /// <summary>
  /// Unit Scale toggle 4
  /// </summary>
  private Toggle _toggleUnitScale4 = null;

  /// <summary>
  /// Unit Scale toggle 5
  /// </summary>
  private Toggle _toggleUnitScale5 = null;

  /// <summary>
  /// Slider: Scroll Speed
  /// </summary>
  private Slider _sliderScrollSpeed = null;

  /// <summary>
  /// Slider: Scroll Acceleration
  /// </summary>
  private Slider _sliderScrollAcceleration = null;

  /// <summary>
  /// Slider: Zoom Speed
  /// </summary>
  private Slider _sliderZoomSpeed = null;

  /// <summary>
  /// Toggle: Confine Cursor
  /// </summary>
  private Toggle _toggleConfineCursor = null;

  /// <summary>
  /// Toggle: Edge Scroll
  /// </summary>
  private Toggle _toggleEdgeScroll = null;

  /// <summary>
  /// Toggle: Custom Log
  /// </summary>
  private Toggle _toggleCustomLog = null;

  /// <summary>
  /// Link Custom Log
  /// </summary>
  private GameObject _linkCustomLog = null;

  /// <summary>
  /// List of Quality Names
  /// </summary>
  private string[] _qualityList = null;

  /// <summary>
  /// Index of the selected quality
  /// </summary>
  private int _qualityIndex = 0;

  /// <summary>
  /// List of screen resolutions
  /// </summary>
  private List<Vector2Int> _resolutions = new List<Vector2Int>();

  /// <summary>
  /// Index of the selected screen resolution
  /// </summary>
  private int _resolutionIndex = 0;

  /// <summary>
  /// Resolution chosen on Apply, written by the next SaveGameOptions before the screen has switched
  /// </summary>
  private static Vector2Int? _appliedResolution = null;

  /// <summary>
  /// Hide raises this with true on every close, so subscribers get the same argument after Apply,
  /// Cancel or Escape. Hide checks it for null first, so the dialog also works with no subscriber.
  /// </summary>
  public event DialogOptionsClosedEvent OnPanelClosed = null;
  /// <summary>
  /// Handler signature for OnPanelClosed; isOK receives whatever Hide passes, which in this class
  /// is true on each close.
  /// </summary>
  public delegate void DialogOptionsClosedEvent(bool isOK);

  #endregion

  #region Panel Hotkeys

  /// <summary>
  /// Child name of the PanelHotkeys group, for example Camera, that holds the row being captured.
  /// It is set together with _hotkeyName by Hotkey_Click and cleared together with it by
  /// UpdateHotkey and ClearPanelHotkeys.
  /// </summary>
  private string _hotkeyGroup = null;

  /// <summary>
  /// Name of the row being captured, such as ZoomIn. A non-null value is what puts the dialog in
  /// capture mode: Update then polls for a key, and Escape no longer closes the dialog but goes to
  /// UpdateHotkey as a cancel.
  /// </summary>
  private string _hotkeyName = null;

  /// <summary>
  /// Value text of the row being captured, shown again if capture ends without a new key.
  /// </summary>
  private string _hotkeyPreviousValue = null;

  #endregion

  #endregion

  #region MonoBehavior Methods

  /// <summary>
  /// Awake is called when the script instance is being loaded
  /// </summary>
  private void Awake()
  {
    // Each control is found by walking fixed child names under PanelMisc. A renamed or moved
    // object in the prefab makes Find return null, and the chained call then throws here on load
    // rather than later. Only Misc-panel controls are cached; hotkey and notification rows are
    // looked up by path each time they are used.
    _qualityText = transform.Find("PanelMisc").Find("Video").Find("Quality").Find("TextQuality").GetComponent<TextMeshProUGUI>();
    _resolutionText = transform.Find("PanelMisc").Find("Video").Find("Resolution").Find("TextResolution").GetComponent<TextMeshProUGUI>();
    _toggleFullScreen = transform.Find("PanelMisc").Find("Video").Find("ToggleFullScreen").GetComponent<Toggle>();
    _toggleVSync = transform.Find("PanelMisc").Find("Video").Find("ToggleVSync").GetComponent<Toggle>();
    _sliderMasterVolume = transform.Find("PanelMisc").Find("Volume").Find("SliderMasterVolume").GetComponent<Slider>();
    _sliderMusicVolume = transform.Find("PanelMisc").Find("Volume").Find("SliderMusicVolume").GetComponent<Slider>();
    _sliderEffectsVolume = transform.Find("PanelMisc").Find("Volume").Find("SliderEffectsVolume").GetComponent<Slider>();
    _toggleUIScale1 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale").Find("ToggleUIScale1").GetComponent<Toggle>();
    _toggleUIScale2 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale").Find("ToggleUIScale2").GetComponent<Toggle>();
    _toggleUIScale3 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale").Find("ToggleUIScale3").GetComponent<Toggle>();
    _toggleUIScale4 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale").Find("ToggleUIScale4").GetComponent<Toggle>();
    _toggleUIScale5 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale").Find("ToggleUIScale5").GetComponent<Toggle>();
    _toggleUnitScale1 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale").Find("ToggleUnitScale1").GetComponent<Toggle>();
    _toggleUnitScale2 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale").Find("ToggleUnitScale2").GetComponent<Toggle>();
    _toggleUnitScale3 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale").Find("ToggleUnitScale3").GetComponent<Toggle>();
    _toggleUnitScale4 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale").Find("ToggleUnitScale4").GetComponent<Toggle>();
    _toggleUnitScale5 = transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale").Find("ToggleUnitScale5").GetComponent<Toggle>();
    _sliderScrollSpeed = transform.Find("PanelMisc").Find("Misc").Find("SliderScrollSpeed").GetComponent<Slider>();
    _sliderScrollAcceleration = transform.Find("PanelMisc").Find("Misc").Find("SliderScrollAcceleration").GetComponent<Slider>();
    _sliderZoomSpeed = transform.Find("PanelMisc").Find("Misc").Find("SliderZoomSpeed").GetComponent<Slider>();
    _toggleConfineCursor = transform.Find("PanelMisc").Find("Misc").Find("ToggleConfineCursor").GetComponent<Toggle>();
    _toggleEdgeScroll = transform.Find("PanelMisc").Find("Misc").Find("ToggleEdgeScroll").GetComponent<Toggle>();
    _toggleCustomLog = transform.Find("PanelMisc").Find("Misc").Find("ToggleCustomLog").GetComponent<Toggle>();
    _linkCustomLog = transform.Find("PanelMisc").Find("Misc").Find("LinkCustomLog").gameObject;

    // Initialize UI sounds
    GameGlobal.Sound.InitializeUISounds(transform);

    // Initialize tooltips
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Video").Find("ToggleFullScreen"), null, null, "Toggle between Fullscreen and Windowed mode", this.gameObject);
    // Tooltips are attached to child transforms by name, like the full-screen one above. This
    // includes ToggleTimeMode and ToggleUnitView, which have no cached field in this class. Each
    // call passes this dialog's GameObject as its last argument.
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Video").Find("ToggleVSync"), null, null, "Toggle Vertical Sync\nUse this option if you experience screen tearing", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleTimeMode"), null, null, "Toggle between Real-Time and Turn-Based (We-Go) mode", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitView"), null, null, "Toggle between top-down Model and Counter view", this.gameObject);
    // The UI and unit scale tooltips describe the five toggle levels, which GetUIScaleFromLevel
    // and GetUnitScaleFromLevel turn into the factors 0.5, 0.75, 1, 1.5 and 2.
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleUIScale"), null, null, "Set UI scaling (sizes of panels and buttons)\nUse x1 for FHD displays\nUse x2 for 4K and similar displays\nNote: x0.75 and 1.5 are NOT pixel-perfect", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleUnitScale"), null, null, "Set Unit scaling (size of game units and counters)\nUse x1 for FHD displays\nUse x2 for 4K and similar displays\nNote: x0.75 and 1.5 are NOT pixel-perfect", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("SliderScrollSpeed"), null, null, "Set map scroll speed", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("SliderScrollAcceleration"), null, null, "Set map scroll acceleration", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ButtonScrollDefault"), null, null, "Revert to default scroll values", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("SliderZoomSpeed"), null, null, "Set map zoom speed", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ButtonZoomDefault"), null, null, "Revert to default zoom values", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleConfineCursor"), null, null, "Confine mouse cursor to game display", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleEdgeScroll"), null, null, "Scroll map when mouse nears the edge of the map", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("ToggleCustomLog"), null, null, "Generates Debug Log on all exceptions", this.gameObject);
    GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelMisc").Find("Misc").Find("LinkCustomLog"), null, null, "Shows folder where Debug Log file is located (CustomDebugLog.log)", this.gameObject);
  }

  /// <summary>
  /// Update is called every frame, if the MonoBehaviour is enabled
  /// </summary>
  private void Update()
  {
    // Skip processing if this dialog is not the topmost one
    if (!GameGlobal.IsTopmostDialog(this.gameObject)) { return; }

    // Keyboard hotkeys
    if (Input.GetKeyDown(KeyCode.Escape) && _hotkeyName == null) { this.ButtonCancel_Click(); }

    // Resolution hotkeys
    GameManager.CheckResolutionKeys();

    // Panel Hotkeys
    if (_hotkeyName != null)
    {
      // In capture mode GetHotkeyValue returns the first recognised key pressed this frame, or
      // null. Frames without such a key leave the capture open and the row highlighted.
      // CheckResolutionKeys above still runs on every frame during capture.
      string hotkeyValue = this.GetHotkeyValue();
      // Left Shift is read with GetKey, which stays true while held, while the main key uses
      // GetKeyDown. Holding Shift and then pressing a letter therefore yields the prefixed value.
      // The prefix is added only when a key was found, so pressing Shift alone never ends the
      // capture. Right Shift is not checked.
      if (hotkeyValue != null && Input.GetKey(KeyCode.LeftShift))
      {
        hotkeyValue = GameGlobal.Hotkey_Shift + hotkeyValue;
      }
      // UpdateHotkey then stores the key, rejects it as a duplicate (the capture stays open), or,
      // for Escape, puts back the previous text.
      if (hotkeyValue != null) { this.UpdateHotkey(_hotkeyGroup, _hotkeyName, hotkeyValue); }
    }
  }

  #endregion

  #region Public Methods

  /// <summary>
  /// Fills every control from the current live settings rather than from the options file, so edits
  /// left unapplied at an earlier opening are discarded. The hotkey texts and notification toggles
  /// set here are the working copy that UpdateHotkey compares against and ButtonApply_Click reads
  /// back.
  /// </summary>
  public void Show()
  {
    // Show the dialog
    this.gameObject.SetActive(true);

    // Set current quality
    _qualityList = QualitySettings.names;
    // The index is taken straight from the active level. The Previous and Next quality buttons
    // then keep it inside the bounds of QualitySettings.names.
    _qualityIndex = QualitySettings.GetQualityLevel();
    _qualityText.SetText(_qualityList[_qualityIndex].ToString());

    // Set current resolution
    _resolutions = GetResolutions();
    // The list is rebuilt on each Show so a display change since the last opening is picked up.
    // When the current size is not in the filtered list, GetResolutionIndex falls back to the last
    // entry. For example, a 1000x700 window opens the dialog showing the widest mode.
    _resolutionIndex = GetResolutionIndex(_resolutions);
    // Needs _resolutions and _resolutionIndex set first, since the label reads that entry.
    this.UpdateResolutionLabel();

    // Set full screen mode
    _toggleFullScreen.isOn = Screen.fullScreen;

    // Set VSync mode
    if (QualitySettings.vSyncCount == 0)
    {
      // Any non-zero vSyncCount shows as on. Apply writes back 1 when the toggle is on, so a count
      // of 2 becomes 1 once the dialog is applied.
      _toggleVSync.isOn = false;
    }
    else
    {
      _toggleVSync.isOn = true;
    }

    // Set volumes
    _sliderMasterVolume.value = GetVolumeMaster();
    // The volume sliders hold linear gains in the range DecibelToVolume produces, 0.0001 to 1. For
    // example, a mixer value of -20 dB shows as 0.1 and 0 dB as 1.
    _sliderMusicVolume.value = GetVolumeMusic();
    _sliderEffectsVolume.value = GetVolumeSFX();

    // Set UI scale
    int uiScaleLevel = GetUIScaleLevel();
    // GetUIScaleLevel only returns 1 to 5, so the final else covers level 5. Only the matching
    // toggle is switched on here; the others are not touched by this code.
    if (uiScaleLevel == 1) { _toggleUIScale1.isOn = true; }
    else if (uiScaleLevel == 2) { _toggleUIScale2.isOn = true; }
    else if (uiScaleLevel == 3) { _toggleUIScale3.isOn = true; }
    else if (uiScaleLevel == 4) { _toggleUIScale4.isOn = true; }
    else { _toggleUIScale5.isOn = true; }

    // Set Unit scale
    int unitScaleLevel = GetUnitScaleLevel();
    // Same mapping as the UI scale toggles, read from GameGlobal.UnitScale through
    // GetUnitScaleLevel.
    if (unitScaleLevel == 1) { _toggleUnitScale1.isOn = true; }
    else if (unitScaleLevel == 2) { _toggleUnitScale2.isOn = true; }
    else if (unitScaleLevel == 3) { _toggleUnitScale3.isOn = true; }
    else if (unitScaleLevel == 4) { _toggleUnitScale4.isOn = true; }
    else { _toggleUnitScale5.isOn = true; }

    // Set scroll and zoom
    this.SliderScrollSpeed_ValueChanged(GameGlobal.CameraController.ScrollSpeed);
    // Calling the change handlers rather than setting .value directly also rewrites each slider's
    // Label with the value truncated to an integer.
    this.SliderScrollAcceleration_ValueChanged(GameGlobal.CameraController.ScrollAcceleration);
    this.SliderZoomSpeed_ValueChanged(GameGlobal.CameraController.ZoomSpeed);

    // Set miscellaneous options
    _toggleConfineCursor.isOn = (Cursor.lockState == CursorLockMode.Confined);
    // The toggle reflects the actual cursor lock state, so a cursor in CursorLockMode.Locked shows
    // as not confined.
    _toggleEdgeScroll.isOn = GameGlobal.EdgeScroll;
    _toggleCustomLog.isOn = GameGlobal.CustomLogActive;
    // The link follows the stored flag here. Afterwards ToggleCustomLog_ValueChanged keeps it in
    // step with the toggle while the user edits.
    _linkCustomLog.SetActive(GameGlobal.CustomLogActive);

    // Set hotkeys
    transform.Find("PanelHotkeys").Find("Camera").Find("ZoomIn").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ZoomIn;
    // Each of the 26 rows' Value text receives its GameGlobal binding. The same Group/Name paths
    // under PanelHotkeys recur in ButtonApply_Click, UpdateHotkey, ClearPanelHotkeys,
    // ButtonDefaultHotkey_Click and the load and save methods. A new hotkey row therefore has to
    // be added in every one of those places to behave like the others.
    transform.Find("PanelHotkeys").Find("Camera").Find("ZoomOut").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ZoomOut;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollLeft").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ScrollLeft;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollRight").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ScrollRight;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollUp").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ScrollUp;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollDown").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ScrollDown;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("ShowAll").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ShowAll;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekHexGrid").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_PeekHexGrid;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekBottomUnit").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_PeekBottomUnit;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitHalt").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_UnitHalt;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitSplit").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_UnitSplit;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitTarget").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_UnitTarget;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitArtilleryStrike").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_UnitArtilleryStrike;
    transform.Find("PanelHotkeys").Find("Air").Find("AirStrike").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_AirStrike;
    transform.Find("PanelHotkeys").Find("Air").Find("AirRecon").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_AirRecon;
    transform.Find("PanelHotkeys").Find("Air").Find("AirFerry").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_AirFerry;
    transform.Find("PanelHotkeys").Find("Time").Find("SpeedUp").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_SpeedUp;
    transform.Find("PanelHotkeys").Find("Time").Find("SlowDown").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_SlowDown;
    transform.Find("PanelHotkeys").Find("Time").Find("Pause").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_Pause;
    transform.Find("PanelHotkeys").Find("Time").Find("NextTurn").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_NextTurn;
    transform.Find("PanelHotkeys").Find("Time").Find("ToggleTimeMode").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ToggleTimeMode;
    transform.Find("PanelHotkeys").Find("View").Find("ShowHelp").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ShowHelp;
    transform.Find("PanelHotkeys").Find("View").Find("ShowSupplyView").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ShowSupplyView;
    transform.Find("PanelHotkeys").Find("View").Find("HideRoutedUnits").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_HideRoutedUnits;
    transform.Find("PanelHotkeys").Find("View").Find("HideAllUnits").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_HideAllUnits;
    transform.Find("PanelHotkeys").Find("View").Find("ShowStats").Find("Value").GetComponent<TextMeshProUGUI>().text = GameGlobal.Hotkey_ShowStats;

    // Set notifications
    transform.Find("PanelNotifications").Find("Unit").Find("UnitDestroyed").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_UnitDestroyed;
    // The 16 notification toggles sit directly under their group, with no Value child. Like the
    // hotkeys, they are copied back to GameGlobal only by ButtonApply_Click.
    transform.Find("PanelNotifications").Find("Unit").Find("UnitSurrendered").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_UnitSurrendered;
    transform.Find("PanelNotifications").Find("Unit").Find("UnitRouted").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_UnitRouted;
    transform.Find("PanelNotifications").Find("Unit").Find("UnitNoAmmo").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_UnitNoAmmo;
    transform.Find("PanelNotifications").Find("Unit").Find("UnitNoFuel").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_UnitNoFuel;
    transform.Find("PanelNotifications").Find("Unit").Find("AirUnitDestroyed").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_AirUnitDestroyed;
    transform.Find("PanelNotifications").Find("Unit").Find("AirUnitDamaged").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_AirUnitDamaged;
    transform.Find("PanelNotifications").Find("MapObject").Find("Objective").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_Objective;
    transform.Find("PanelNotifications").Find("MapObject").Find("SupplySource").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_SupplySource;
    transform.Find("PanelNotifications").Find("MapObject").Find("Airfield").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_Airfield;
    transform.Find("PanelNotifications").Find("MapObject").Find("MinefieldCleared").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_MinefieldCleared;
    transform.Find("PanelNotifications").Find("MapObject").Find("BridgeBuilt").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_BridgeBuilt;
    transform.Find("PanelNotifications").Find("MapObject").Find("BridgeRemoved").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_BridgeRemoved;
    transform.Find("PanelNotifications").Find("Misc").Find("Reinforcements").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_Reinforcements;
    transform.Find("PanelNotifications").Find("Misc").Find("FuelArrived").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_FuelArrived;
    transform.Find("PanelNotifications").Find("Misc").Find("Unlock").GetComponent<Toggle>().isOn = GameGlobal.NotificationActive_Unlock;

    // Initial panel
    this.ButtonMisc_Click();
  }

  /// <summary>
  /// Closing always reports true to OnPanelClosed. ClearPanelHotkeys runs on every close, so a row
  /// blanked for capture gets its previous text back and the capture fields are null when the
  /// dialog is next shown.
  /// </summary>
  public void Hide()
  {
    this.gameObject.SetActive(false);

    // Clear the hotkey panel
    this.ClearPanelHotkeys();

    // Callback if set
    if (OnPanelClosed != null) { OnPanelClosed(true); }
  }

  /// <summary>
  /// Formats the selected entry as width x height, for example 1920 x 1080. _resolutionIndex must
  /// be a valid index into _resolutions when this is called.
  /// </summary>
  private void UpdateResolutionLabel()
  {
    _resolutionText.SetText(string.Format("{0} x {1}", _resolutions[_resolutionIndex].x, _resolutions[_resolutionIndex].y));
  }

  /// <summary>
  /// Steps through the same filtered list, starting from the current size, without needing a dialog
  /// instance. Example with four modes and the screen at index 2: a change of +5 gives 7, which is
  /// clamped to 3, the last mode; a change of -3 gives -1, which is clamped to 0. The options file
  /// is not written here.
  /// </summary>
  public static void ChangeResolution(int change)
  {
    List<Vector2Int> resolutions = GetResolutions();
    int resolutionIndex = GetResolutionIndex(resolutions);

    resolutionIndex += change;
    if (resolutionIndex < 0) { resolutionIndex = 0; }
    else if (resolutionIndex >= resolutions.Count) { resolutionIndex = resolutions.Count - 1; }

    // The current full-screen flag is passed through, so only the size changes.
    Screen.SetResolution(resolutions[resolutionIndex].x, resolutions[resolutionIndex].y, Screen.fullScreen);
  }

  /// <summary>
  /// Screen.resolutions lists one entry per size and refresh rate, so sizes repeat. This keeps each
  /// width/height pair once, drops anything narrower than 1024 or shorter than 720, and sorts by
  /// width then height. Example: 1280x1024, 1280x720 and 1920x1080 at two refresh rates each become
  /// [1280x720, 1280x1024, 1920x1080], and 800x600 is dropped.
  /// </summary>
  public static List<Vector2Int> GetResolutions()
  {
    List<Vector2Int> resolutions = new List<Vector2Int>();

    foreach (Resolution resolution in Screen.resolutions)
    {
      // Both bounds are inclusive, so 1024x768 and 1280x720 pass. The Where/Count test is true
      // only for a size not already added, which keeps the first of each set of refresh-rate
      // duplicates.
      if (resolution.width >= 1024 && resolution.height >= 720 && resolutions.Where(x => x.x == resolution.width && x.y == resolution.height).Count() == 0)
      {
        resolutions.Add(new Vector2Int(resolution.width, resolution.height));
      }
    }
    // This sort fixes the order that every stored index (_resolutionIndex and the ChangeResolution
    // step) refers to. The last element has the greatest width, and the greatest height among
    // modes of that width.
    resolutions = resolutions.OrderBy(res => res.x).ThenBy(res => res.y).ToList();

    return resolutions;
  }

  /// <summary>
  /// Only an exact width and height match counts. With no match the last index is returned, which
  /// is -1 for an empty list, so callers need at least one mode to have passed the filter.
  /// </summary>
  public static int GetResolutionIndex(List<Vector2Int> resolutions)
  {
    // Screen.currentResolution is the display's mode, while Screen.width/height give the window's
    // size. The two differ when windowed, hence the split on the full-screen flag.
    int currentWidth = Screen.fullScreen ? Screen.currentResolution.width : Screen.width;
    int currentHeight = Screen.fullScreen ? Screen.currentResolution.height : Screen.height;

    for (int i = 0; i < resolutions.Count; i++)
    {
      if (resolutions[i].x == currentWidth)
      {
        if (resolutions[i].y == currentHeight)
        {
          return i;
        }
      }
    }

    // No exact match, for example a window dragged to 1500x900: the last, widest mode is selected.
    return resolutions.Count - 1;
  }

  /// <summary>
  /// Checks if the given input value is a single letter
  /// </summary>
  /// <param name="value">Hotkey value to check</param>
  /// <returns>Returns true or false</returns>
  private bool IsValidInput(string value)
  {
    // Length 1 plus the pattern means exactly one ASCII letter in either case: "a" and "Z" pass,
    // while "F1", "5", "" and null fail. On failure the error dialog is shown as a side effect
    // before false is returned.
    if (value != null && value.Length == 1 && Regex.IsMatch(value, "^[a-zA-Z]+$"))
    {
      return true;
    }

    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: Invalid input mapping. Only letter is allowed as input value.");
    return false;
  }

  #endregion

  #region UI Events

  /// <summary>
  /// Writes the controls back into the engine and GameGlobal, then saves and refreshes. The order
  /// matters. Globals are set before SaveGameOptions because the save reads them back. The camera,
  /// scale and panel refreshes come after so they see the new values, and Hide runs last.
  /// </summary>
  public void ButtonApply_Click()
  {
    // Set current quality
    QualitySettings.SetQualityLevel(_qualityIndex);

    // Set current V-Sync
    if (_toggleVSync.isOn == false)
    {
      // vSync is written after SetQualityLevel because each Unity quality level carries its own
      // vSync count. Switching the level afterwards would replace the user's choice.
      QualitySettings.vSyncCount = 0;
    }
    else if (_toggleVSync.isOn == true)
    {
      QualitySettings.vSyncCount = 1;
    }

    // Set full screen mode and resolution
    Screen.fullScreen = _toggleFullScreen.isOn;
    // Screen.SetResolution takes effect at the end of the frame, so Screen.width and height still
    // report the old size for the rest of this method.
    Screen.SetResolution(_resolutions[_resolutionIndex].x, _resolutions[_resolutionIndex].y, _toggleFullScreen.isOn);
    // Recorded so that the SaveGameOptions call below stores the newly chosen size rather than the
    // size Screen still reports.
    _appliedResolution = _resolutions[_resolutionIndex];

    // Mixer volumes
    SetVolumeMaster(_sliderMasterVolume.value);
    // Each slider value goes through Log10 times 20 into the mixer. For example, 0.5 becomes about
    // -6.02 dB and 0.0001 becomes -80 dB.
    SetVolumeMusic(_sliderMusicVolume.value);
    SetVolumeSFX(_sliderEffectsVolume.value);

    // UI scale factor
    if (_toggleUIScale1.isOn) { GameGlobal.UIScale = GetUIScaleFromLevel(1); }
    else if (_toggleUIScale2.isOn) { GameGlobal.UIScale = GetUIScaleFromLevel(2); }
    else if (_toggleUIScale3.isOn) { GameGlobal.UIScale = GetUIScaleFromLevel(3); }
    else if (_toggleUIScale4.isOn) { GameGlobal.UIScale = GetUIScaleFromLevel(4); }
    else { GameGlobal.UIScale = GetUIScaleFromLevel(5); }

    // Unit scale factor
    if (_toggleUnitScale1.isOn) { GameGlobal.UnitScale = GetUnitScaleFromLevel(1); }
    else if (_toggleUnitScale2.isOn) { GameGlobal.UnitScale = GetUnitScaleFromLevel(2); }
    else if (_toggleUnitScale3.isOn) { GameGlobal.UnitScale = GetUnitScaleFromLevel(3); }
    else if (_toggleUnitScale4.isOn) { GameGlobal.UnitScale = GetUnitScaleFromLevel(4); }
    else { GameGlobal.UnitScale = GetUnitScaleFromLevel(5); }

    // Scroll and Zoom
    GameGlobal.CameraController.ScrollSpeed = _sliderScrollSpeed.value;
    // The camera receives the raw slider floats; only the labels show them truncated.
    GameGlobal.CameraController.ScrollAcceleration = _sliderScrollAcceleration.value;
    GameGlobal.CameraController.ZoomSpeed = _sliderZoomSpeed.value;

    // Miscellaneous options
    Cursor.lockState = (_toggleConfineCursor.isOn) ? CursorLockMode.Confined : CursorLockMode.None;
    // Cursor.lockState is assigned directly above, so an existing Locked state becomes None when
    // the confine toggle is off. EdgeScroll and CustomLogActive are plain flags; in this class
    // they are only saved and shown.
    GameGlobal.EdgeScroll = _toggleEdgeScroll.isOn;
    GameGlobal.CustomLogActive = _toggleCustomLog.isOn;

    // Save hotkeys
    GameGlobal.Hotkey_ZoomIn = transform.Find("PanelHotkeys").Find("Camera").Find("ZoomIn").Find("Value").GetComponent<TextMeshProUGUI>().text;
    // The Value texts are copied back verbatim, so whatever UpdateHotkey accepted, including a
    // Shift-prefixed value or a default restored by button, becomes the binding.
    GameGlobal.Hotkey_ZoomOut = transform.Find("PanelHotkeys").Find("Camera").Find("ZoomOut").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ScrollLeft = transform.Find("PanelHotkeys").Find("Camera").Find("ScrollLeft").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ScrollRight = transform.Find("PanelHotkeys").Find("Camera").Find("ScrollRight").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ScrollUp = transform.Find("PanelHotkeys").Find("Camera").Find("ScrollUp").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ScrollDown = transform.Find("PanelHotkeys").Find("Camera").Find("ScrollDown").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ShowAll = transform.Find("PanelHotkeys").Find("ShowPeek").Find("ShowAll").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_PeekHexGrid = transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekHexGrid").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_PeekBottomUnit = transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekBottomUnit").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_UnitHalt = transform.Find("PanelHotkeys").Find("Unit").Find("UnitHalt").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_UnitSplit = transform.Find("PanelHotkeys").Find("Unit").Find("UnitSplit").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_UnitTarget = transform.Find("PanelHotkeys").Find("Unit").Find("UnitTarget").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_UnitArtilleryStrike = transform.Find("PanelHotkeys").Find("Unit").Find("UnitArtilleryStrike").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_AirStrike = transform.Find("PanelHotkeys").Find("Air").Find("AirStrike").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_AirRecon = transform.Find("PanelHotkeys").Find("Air").Find("AirRecon").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_AirFerry = transform.Find("PanelHotkeys").Find("Air").Find("AirFerry").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_SpeedUp = transform.Find("PanelHotkeys").Find("Time").Find("SpeedUp").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_SlowDown = transform.Find("PanelHotkeys").Find("Time").Find("SlowDown").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_Pause = transform.Find("PanelHotkeys").Find("Time").Find("Pause").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_NextTurn = transform.Find("PanelHotkeys").Find("Time").Find("NextTurn").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ToggleTimeMode = transform.Find("PanelHotkeys").Find("Time").Find("ToggleTimeMode").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ShowHelp = transform.Find("PanelHotkeys").Find("View").Find("ShowHelp").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ShowSupplyView = transform.Find("PanelHotkeys").Find("View").Find("ShowSupplyView").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_HideRoutedUnits = transform.Find("PanelHotkeys").Find("View").Find("HideRoutedUnits").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_HideAllUnits = transform.Find("PanelHotkeys").Find("View").Find("HideAllUnits").Find("Value").GetComponent<TextMeshProUGUI>().text;
    GameGlobal.Hotkey_ShowStats = transform.Find("PanelHotkeys").Find("View").Find("ShowStats").Find("Value").GetComponent<TextMeshProUGUI>().text;

    // Save notifications
    GameGlobal.NotificationActive_UnitDestroyed = transform.Find("PanelNotifications").Find("Unit").Find("UnitDestroyed").GetComponent<Toggle>().isOn;
    // Notification flags are copied from the toggles' current state, including changes made on a
    // panel that is no longer visible.
    GameGlobal.NotificationActive_UnitSurrendered = transform.Find("PanelNotifications").Find("Unit").Find("UnitSurrendered").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_UnitRouted = transform.Find("PanelNotifications").Find("Unit").Find("UnitRouted").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_UnitNoAmmo = transform.Find("PanelNotifications").Find("Unit").Find("UnitNoAmmo").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_UnitNoFuel = transform.Find("PanelNotifications").Find("Unit").Find("UnitNoFuel").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_AirUnitDestroyed = transform.Find("PanelNotifications").Find("Unit").Find("AirUnitDestroyed").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_AirUnitDamaged = transform.Find("PanelNotifications").Find("Unit").Find("AirUnitDamaged").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_Objective = transform.Find("PanelNotifications").Find("MapObject").Find("Objective").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_SupplySource = transform.Find("PanelNotifications").Find("MapObject").Find("SupplySource").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_Airfield = transform.Find("PanelNotifications").Find("MapObject").Find("Airfield").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_MinefieldCleared = transform.Find("PanelNotifications").Find("MapObject").Find("MinefieldCleared").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_BridgeBuilt = transform.Find("PanelNotifications").Find("MapObject").Find("BridgeBuilt").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_BridgeRemoved = transform.Find("PanelNotifications").Find("MapObject").Find("BridgeRemoved").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_Reinforcements = transform.Find("PanelNotifications").Find("Misc").Find("Reinforcements").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_FuelArrived = transform.Find("PanelNotifications").Find("Misc").Find("FuelArrived").GetComponent<Toggle>().isOn;
    GameGlobal.NotificationActive_Unlock = transform.Find("PanelNotifications").Find("Misc").Find("Unlock").GetComponent<Toggle>().isOn;

    // Save options to file
    SaveGameOptions();

    // Update camera
    GameGlobal.CameraController.UpdateCamera(0f);

    // Update UI and Unit scale
    GameGlobal.UpdateUIScaleAll();

    // Update counter text after changed scale
    GameGlobal.GameManager._panelCommand.UpdateTooltipsHotkeys();
    // These panel refreshes run after UpdateUIScaleAll and after the hotkey globals are assigned,
    // so they see both the new scale and the new bindings.
    GameGlobal.GameManager._panelView.UpdateTooltipsHotkeys();
    GameGlobal.GameManager._panelCommand.UpdatePanel();
    GameGlobal.GameManager._panelGroups.UpdatePanel();
    GameGlobal.GameManager._panelAirfields.UpdatePanel();

    // Hide comes last so OnPanelClosed subscribers see settings that are already applied and
    // saved.
    this.Hide();
  }

  /// <summary>
  /// Nothing is written back. The edited controls are hidden, and Show reloads them from the live
  /// settings next time. The Escape check in Update also lands here when no hotkey is being
  /// captured.
  /// </summary>
  public void ButtonCancel_Click()
  {
    this.Hide();
  }

  /// <summary>
  /// Sets the scroll sliders to 4 and 9 through the change handlers so the labels update too. As
  /// with any slider change, the camera only gets these values on Apply.
  /// </summary>
  public void ButtonScrollDefault_Click()
  {
    this.SliderScrollSpeed_ValueChanged(4);
    this.SliderScrollAcceleration_ValueChanged(9);
  }

  /// <summary>
  /// Sets the zoom slider to 5 and its label the same way. CameraController only receives it on
  /// Apply.
  /// </summary>
  public void ButtonZoomDefault_Click()
  {
    this.SliderZoomSpeed_ValueChanged(5);
  }

  /// <summary>
  /// Steps down one quality level and clamps it to the range of QualitySettings.names, so a click
  /// at index 0 leaves it at 0. The level itself is set only on Apply.
  /// </summary>
  public void ButtonQualityPrevious_Click()
  {
    _qualityIndex--;
    if (_qualityIndex < 0) { _qualityIndex = 0; }
    else if (_qualityIndex >= _qualityList.Length) { _qualityIndex = _qualityList.Length - 1; }

    _qualityText.SetText(_qualityList[_qualityIndex].ToString());
  }

  /// <summary>
  /// With six quality names and the index at 5, the increment gives 6, which the upper clamp puts
  /// back to 5.
  /// </summary>
  public void ButtonQualityNext_Click()
  {
    _qualityIndex++;
    if (_qualityIndex < 0) { _qualityIndex = 0; }
    else if (_qualityIndex >= _qualityList.Length) { _qualityIndex = _qualityList.Length - 1; }

    _qualityText.SetText(_qualityList[_qualityIndex].ToString());
  }

  /// <summary>
  /// Moves one entry toward smaller modes, stopping at 0. Only the label changes; Screen is touched
  /// on Apply.
  /// </summary>
  public void ButtonResolutionPrevious_Click()
  {
    _resolutionIndex--;
    if (_resolutionIndex < 0) { _resolutionIndex = 0; }
    else if (_resolutionIndex >= _resolutions.Count) { _resolutionIndex = _resolutions.Count - 1; }

    this.UpdateResolutionLabel();
  }

  /// <summary>
  /// Moves one entry toward larger modes. With four modes at index 3, the increment gives 4, which
  /// is clamped back to 3.
  /// </summary>
  public void ButtonResolutionNext_Click()
  {
    _resolutionIndex++;
    if (_resolutionIndex < 0) { _resolutionIndex = 0; }
    else if (_resolutionIndex >= _resolutions.Count) { _resolutionIndex = _resolutions.Count - 1; }

    this.UpdateResolutionLabel();
  }

  /// <summary>
  /// Reads the exposed mixer parameter in decibels and converts it to the slider's linear scale.
  /// </summary>
  private static float GetVolumeMaster()
  {
    GameGlobal.Mixer.GetFloat("VolumeMaster", out float dbVolume);
    return DecibelToVolume(dbVolume);
  }

  /// <summary>
  /// Converts a linear gain to decibels for the mixer: 1 gives 0 dB, 0.1 gives -20 dB and 0.0001
  /// gives -80 dB. The value is not clamped here.
  /// </summary>
  public static void SetVolumeMaster(float volume)
  {
    GameGlobal.Mixer.SetFloat("VolumeMaster", Mathf.Log10(volume) * 20f);
  }

  /// <summary>
  /// Same read and conversion as the master volume, for the VolumeMusic parameter.
  /// </summary>
  private static float GetVolumeMusic()
  {
    GameGlobal.Mixer.GetFloat("VolumeMusic", out float dbVolume);
    return DecibelToVolume(dbVolume);
  }

  public static void SetVolumeMusic(float volume)
  {
    GameGlobal.Mixer.SetFloat("VolumeMusic", Mathf.Log10(volume) * 20f);
  }

  /// <summary>
  /// Same read and conversion for the VolumeSFX parameter.
  /// </summary>
  private static float GetVolumeSFX()
  {
    GameGlobal.Mixer.GetFloat("VolumeSFX", out float dbVolume);
    return DecibelToVolume(dbVolume);
  }

  /// <summary>
  /// Inverse of the Log10 conversion, 10 to the power dB / 20, clamped to 0.0001 through 1.
  /// Examples: 0 dB gives 1, -20 dB gives 0.1 and -80 dB gives 0.0001. Anything quieter than -80 dB
  /// or louder than 0 dB is pinned to those ends, so a boosted +6 dB shows as 1.
  /// </summary>
  private static float DecibelToVolume(float dbVolume)
  {
    float volume = Mathf.Pow(10f, dbVolume / 20f);
    if (volume > 1) { volume = 1f; }
    else if (volume < 0.0001f) { volume = 0.0001f; }

    return volume;
  }

  /// <summary>
  /// Same conversion as SetVolumeMaster, written to the VolumeSFX parameter.
  /// </summary>
  public static void SetVolumeSFX(float volume)
  {
    GameGlobal.Mixer.SetFloat("VolumeSFX", Mathf.Log10(volume) * 20f);
  }

  /// <summary>
  /// Each read checks for the persistent file and, if it is absent, first copies the bundled
  /// default from StreamingAssets. The first read on a new install therefore creates the file.
  /// File.Copy throws if the default file is not in StreamingAssets. Callers that read the property
  /// several times repeat the check each time.
  /// </summary>
  private static string OptionsFilePath
  {
    get
    {
      // Copy default game options file to persistent data folder if not existing
      string originalPath = Application.streamingAssetsPath + "/GameOptionsOriginal.json";
      // The copy under persistentDataPath is the only file written. The StreamingAssets file is
      // only read, as the source of the copy.
      string copyPath = Application.persistentDataPath + "/GameOptions.json";
      if (!File.Exists(copyPath))
      {
        File.Copy(originalPath, copyPath);
      }

      return copyPath;
    }
  }

  /// <summary>
  /// Only builds the path shown by LinkCustomLog_MouseClick; reading it does not create the file.
  /// </summary>
  public static string CustomLogPath
  {
    get { return Application.persistentDataPath + "/CustomDebugLog.log"; }
  }

  /// <summary>
  /// Pushes every saved setting into the engine and GameGlobal. It then overwrites with a default
  /// each setting whose key name does not occur in the file, so files written before a setting
  /// existed still load. GameGlobal.CameraController must already exist, since it is dereferenced
  /// without a check.
  /// </summary>
  public static void LoadGameOptions()
  {
    // Reading OptionsFilePath here already copies the default file when needed, so on a first run
    // this test finds the copied default and loading continues.
    if (!File.Exists(OptionsFilePath)) { return; }

    // Deserialize from file
    string json = File.ReadAllText(OptionsFilePath);
    // JsonUtility fills only the fields present in the text, and absent ones keep
    // GameOptionsSave's own initial values; the key checks at the end exist for that reason.
    // Malformed JSON makes FromJson throw.
    GameOptionsSave gameOptions = JsonUtility.FromJson<GameOptionsSave>(json);

    // -1 means keep the current value for quality, vSync and resolution. Quality is applied before
    // vSync for the same reason as in ButtonApply_Click.
    if (gameOptions.qualityLevel > -1) { QualitySettings.SetQualityLevel(gameOptions.qualityLevel); }
    if (gameOptions.vSyncCount > -1) { QualitySettings.vSyncCount = gameOptions.vSyncCount; }
    Screen.fullScreen = gameOptions.fullScreen;
    // Both dimensions must be above -1 for the resolution to be applied. The full-screen flag is
    // always taken from the file.
    if (gameOptions.resWidth > -1 && gameOptions.resHeight > -1) { Screen.SetResolution(gameOptions.resWidth, gameOptions.resHeight, gameOptions.fullScreen); }

    // Saved volumes are linear gains and go through the same Log10 conversion as the sliders.
    SetVolumeMaster(gameOptions.masterVolume);
    SetVolumeMusic(gameOptions.musicVolume);
    SetVolumeSFX(gameOptions.effectsVolume);

    // Camera values are assigned as stored; values for absent keys are replaced further down.
    GameGlobal.CameraController.ScrollSpeed = gameOptions.scrollSpeed;
    GameGlobal.CameraController.ScrollAcceleration = gameOptions.scrollAcceleration;
    GameGlobal.CameraController.ZoomSpeed = gameOptions.zoomSpeed;

    // Enums are stored as ints and cast back without a range check. Scale levels map through the
    // level tables, where any number other than 1, 2, 4 or 5 gives a factor of 1.
    GameGlobal.TimeMode = (TimeModeType)gameOptions.timeMode;
    GameGlobal.UIScale = GetUIScaleFromLevel(gameOptions.uiScaleLevel);
    GameGlobal.UnitScale = GetUnitScaleFromLevel(gameOptions.unitScaleLevel);
    GameGlobal.HexGridVisibility = gameOptions.hexGridVisibility;
    GameGlobal.ShowCombatBar = (CombatBarType)gameOptions.showCombatBar;
    GameGlobal.ShowNewMap = gameOptions.showNewMap;
    GameGlobal.ShowUnitCounters = gameOptions.showUnitCounters;
    GameGlobal.ShowWelcomeMessage_Main = gameOptions.showWelcomeMessage_Main;
    GameGlobal.ShowWelcomeMessage_Multiplayer = gameOptions.showWelcomeMessage_Multiplayer;
    // A true confineCursor confines the cursor; false sets None, which releases any earlier lock.
    Cursor.lockState = (gameOptions.confineCursor ? CursorLockMode.Confined : CursorLockMode.None);
    GameGlobal.EdgeScroll = gameOptions.edgeScroll;
    GameGlobal.CustomLogActive = gameOptions.customLogActive;

    // Hotkey strings are taken as stored. A key absent from the file is replaced by its
    // HotkeyDefault_ value further down.
    GameGlobal.Hotkey_ZoomIn = gameOptions.hotkey_ZoomIn;
    GameGlobal.Hotkey_ZoomOut = gameOptions.hotkey_ZoomOut;
    GameGlobal.Hotkey_ScrollLeft = gameOptions.hotkey_ScrollLeft;
    GameGlobal.Hotkey_ScrollRight = gameOptions.hotkey_ScrollRight;
    GameGlobal.Hotkey_ScrollUp = gameOptions.hotkey_ScrollUp;
    GameGlobal.Hotkey_ScrollDown = gameOptions.hotkey_ScrollDown;
    GameGlobal.Hotkey_ShowAll = gameOptions.hotkey_ShowAll;
    GameGlobal.Hotkey_PeekHexGrid = gameOptions.hotkey_PeekHexGrid;
    GameGlobal.Hotkey_PeekBottomUnit = gameOptions.hotkey_PeekBottomUnit;
    GameGlobal.Hotkey_UnitHalt = gameOptions.hotkey_UnitHalt;
    GameGlobal.Hotkey_UnitSplit = gameOptions.hotkey_UnitSplit;
    GameGlobal.Hotkey_UnitTarget = gameOptions.hotkey_UnitTarget;
    GameGlobal.Hotkey_UnitArtilleryStrike = gameOptions.hotkey_UnitArtilleryStrike;
    GameGlobal.Hotkey_AirStrike = gameOptions.hotkey_AirStrike;
    GameGlobal.Hotkey_AirRecon = gameOptions.hotkey_AirRecon;
    GameGlobal.Hotkey_AirFerry = gameOptions.hotkey_AirFerry;
    GameGlobal.Hotkey_SpeedUp = gameOptions.hotkey_SpeedUp;
    GameGlobal.Hotkey_SlowDown = gameOptions.hotkey_SlowDown;
    GameGlobal.Hotkey_Pause = gameOptions.hotkey_Pause;
    GameGlobal.Hotkey_NextTurn = gameOptions.hotkey_NextTurn;
    GameGlobal.Hotkey_ToggleTimeMode = gameOptions.hotkey_ToggleTimeMode;
    GameGlobal.Hotkey_ShowHelp = gameOptions.hotkey_ShowHelp;
    GameGlobal.Hotkey_ShowSupplyView = gameOptions.hotkey_ShowSupplyView;
    GameGlobal.Hotkey_HideRoutedUnits = gameOptions.hotkey_HideRoutedUnits;
    GameGlobal.Hotkey_HideAllUnits = gameOptions.hotkey_HideAllUnits;
    GameGlobal.Hotkey_ShowStats = gameOptions.hotkey_ShowStats;

    // Notification flags are copied as stored; absent keys get their defaults in the last block.
    GameGlobal.NotificationActive_UnitDestroyed = gameOptions.notificationActive_UnitDestroyed;
    GameGlobal.NotificationActive_UnitSurrendered = gameOptions.notificationActive_UnitSurrendered;
    GameGlobal.NotificationActive_UnitRouted = gameOptions.notificationActive_UnitRouted;
    GameGlobal.NotificationActive_UnitNoAmmo = gameOptions.notificationActive_UnitNoAmmo;
    GameGlobal.NotificationActive_UnitNoFuel = gameOptions.notificationActive_UnitNoFuel;
    GameGlobal.NotificationActive_AirUnitDestroyed = gameOptions.notificationActive_AirUnitDestroyed;
    GameGlobal.NotificationActive_AirUnitDamaged = gameOptions.notificationActive_AirUnitDamaged;
    GameGlobal.NotificationActive_Objective = gameOptions.notificationActive_Objective;
    GameGlobal.NotificationActive_SupplySource = gameOptions.notificationActive_SupplySource;
    GameGlobal.NotificationActive_Airfield = gameOptions.notificationActive_Airfield;
    GameGlobal.NotificationActive_MinefieldCleared = gameOptions.notificationActive_MinefieldCleared;
    GameGlobal.NotificationActive_BridgeBuilt = gameOptions.notificationActive_BridgeBuilt;
    GameGlobal.NotificationActive_BridgeRemoved = gameOptions.notificationActive_BridgeRemoved;
    GameGlobal.NotificationActive_Reinforcements = gameOptions.notificationActive_Reinforcements;
    GameGlobal.NotificationActive_FuelArrived = gameOptions.notificationActive_FuelArrived;
    GameGlobal.NotificationActive_Unlock = gameOptions.notificationActive_Unlock;

    // Handle if keys were missing from file
    if (!json.Contains("unitScaleLevel")) { GameGlobal.UnitScale = 1; }
    // These checks, like the unitScaleLevel one before them, test whether a key's name occurs
    // anywhere in the raw text. The match is a plain substring search, so a name appearing inside
    // another key or a string value also counts as present. Example: a file without edgeScroll
    // loads with EdgeScroll true, whatever JsonUtility left in the field. Note that an absent
    // unitScaleLevel sets UnitScale to the factor 1 directly.
    if (!json.Contains("edgeScroll")) { GameGlobal.EdgeScroll = true; }
    if (!json.Contains("scrollSpeed")) { GameGlobal.CameraController.ScrollSpeed = CameraController.DEFAULT_SCROLL_SPEED; }
    if (!json.Contains("scrollAcceleration")) { GameGlobal.CameraController.ScrollAcceleration = CameraController.DEFAULT_SCROLL_ACCELERATION; }
    if (!json.Contains("zoomSpeed")) { GameGlobal.CameraController.ZoomSpeed = CameraController.DEFAULT_ZOOM_SPEED; }
    if (!json.Contains("showNewMap")) { GameGlobal.ShowNewMap = true; }
    if (!json.Contains("hexGridVisibility")) { GameGlobal.HexGridVisibility = 1; }
    if (!json.Contains("showCombatBar")) { GameGlobal.ShowCombatBar = CombatBarType.HoverSelectOnly; }
    if (!json.Contains("customLogActive")) { GameGlobal.CustomLogActive = true; }

    // An absent hotkey falls back to its GameGlobal.HotkeyDefault_ counterpart, the same values
    // ButtonDefaultHotkey_Click uses.
    if (!json.Contains("hotkey_ZoomIn")) { GameGlobal.Hotkey_ZoomIn = GameGlobal.HotkeyDefault_ZoomIn; }
    if (!json.Contains("hotkey_ZoomOut")) { GameGlobal.Hotkey_ZoomOut = GameGlobal.HotkeyDefault_ZoomOut; }
    if (!json.Contains("hotkey_ScrollLeft")) { GameGlobal.Hotkey_ScrollLeft = GameGlobal.HotkeyDefault_ScrollLeft; }
    if (!json.Contains("hotkey_ScrollRight")) { GameGlobal.Hotkey_ScrollRight = GameGlobal.HotkeyDefault_ScrollRight; }
    if (!json.Contains("hotkey_ScrollUp")) { GameGlobal.Hotkey_ScrollUp = GameGlobal.HotkeyDefault_ScrollUp; }
    if (!json.Contains("hotkey_ScrollDown")) { GameGlobal.Hotkey_ScrollDown = GameGlobal.HotkeyDefault_ScrollDown; }
    if (!json.Contains("hotkey_ShowAll")) { GameGlobal.Hotkey_ShowAll = GameGlobal.HotkeyDefault_ShowAll; }
    if (!json.Contains("hotkey_PeekHexGrid")) { GameGlobal.Hotkey_PeekHexGrid = GameGlobal.HotkeyDefault_PeekHexGrid; }
    if (!json.Contains("hotkey_PeekBottomUnit")) { GameGlobal.Hotkey_PeekBottomUnit = GameGlobal.HotkeyDefault_PeekBottomUnit; }
    if (!json.Contains("hotkey_UnitHalt")) { GameGlobal.Hotkey_UnitHalt = GameGlobal.HotkeyDefault_UnitHalt; }
    if (!json.Contains("hotkey_UnitSplit")) { GameGlobal.Hotkey_UnitSplit = GameGlobal.HotkeyDefault_UnitSplit; }
    if (!json.Contains("hotkey_UnitTarget")) { GameGlobal.Hotkey_UnitTarget = GameGlobal.HotkeyDefault_UnitTarget; }
    if (!json.Contains("hotkey_UnitArtilleryStrike")) { GameGlobal.Hotkey_UnitArtilleryStrike = GameGlobal.HotkeyDefault_UnitArtilleryStrike; }
    if (!json.Contains("hotkey_AirStrike")) { GameGlobal.Hotkey_AirStrike = GameGlobal.HotkeyDefault_AirStrike; }
    if (!json.Contains("hotkey_AirRecon")) { GameGlobal.Hotkey_AirRecon = GameGlobal.HotkeyDefault_AirRecon; }
    if (!json.Contains("hotkey_AirFerry")) { GameGlobal.Hotkey_AirFerry = GameGlobal.HotkeyDefault_AirFerry; }
    if (!json.Contains("hotkey_SpeedUp")) { GameGlobal.Hotkey_SpeedUp = GameGlobal.HotkeyDefault_SpeedUp; }
    if (!json.Contains("hotkey_SlowDown")) { GameGlobal.Hotkey_SlowDown = GameGlobal.HotkeyDefault_SlowDown; }
    if (!json.Contains("hotkey_Pause")) { GameGlobal.Hotkey_Pause = GameGlobal.HotkeyDefault_Pause; }
    if (!json.Contains("hotkey_NextTurn")) { GameGlobal.Hotkey_NextTurn = GameGlobal.HotkeyDefault_NextTurn; }
    if (!json.Contains("hotkey_ToggleTimeMode")) { GameGlobal.Hotkey_ToggleTimeMode = GameGlobal.HotkeyDefault_ToggleTimeMode; }
    if (!json.Contains("hotkey_ShowHelp")) { GameGlobal.Hotkey_ShowHelp = GameGlobal.HotkeyDefault_ShowHelp; }
    if (!json.Contains("hotkey_ShowSupplyView")) { GameGlobal.Hotkey_ShowSupplyView = GameGlobal.HotkeyDefault_ShowSupplyView; }
    if (!json.Contains("hotkey_HideRoutedUnits")) { GameGlobal.Hotkey_HideRoutedUnits = GameGlobal.HotkeyDefault_HideRoutedUnits; }
    if (!json.Contains("hotkey_HideAllUnits")) { GameGlobal.Hotkey_HideAllUnits = GameGlobal.HotkeyDefault_HideAllUnits; }
    if (!json.Contains("hotkey_ShowStats")) { GameGlobal.Hotkey_ShowStats = GameGlobal.HotkeyDefault_ShowStats; }

    // Absent notification keys default to on, except UnitRouted, UnitNoAmmo and UnitNoFuel, which
    // default to off.
    if (!json.Contains("notificationActive_UnitDestroyed")) { GameGlobal.NotificationActive_UnitDestroyed = true; }
    if (!json.Contains("notificationActive_UnitSurrendered")) { GameGlobal.NotificationActive_UnitSurrendered = true; }
    if (!json.Contains("notificationActive_UnitRouted")) { GameGlobal.NotificationActive_UnitRouted = false; }
    if (!json.Contains("notificationActive_UnitNoAmmo")) { GameGlobal.NotificationActive_UnitNoAmmo = false; }
    if (!json.Contains("notificationActive_UnitNoFuel")) { GameGlobal.NotificationActive_UnitNoFuel = false; }
    if (!json.Contains("notificationActive_AirUnitDestroyed")) { GameGlobal.NotificationActive_AirUnitDestroyed = true; }
    if (!json.Contains("notificationActive_AirUnitDamaged")) { GameGlobal.NotificationActive_AirUnitDamaged = true; }
    if (!json.Contains("notificationActive_Objective")) { GameGlobal.NotificationActive_Objective = true; }
    if (!json.Contains("notificationActive_SupplySource")) { GameGlobal.NotificationActive_SupplySource = true; }
    if (!json.Contains("notificationActive_Airfield")) { GameGlobal.NotificationActive_Airfield = true; }
    if (!json.Contains("notificationActive_MinefieldCleared")) { GameGlobal.NotificationActive_MinefieldCleared = true; }
    if (!json.Contains("notificationActive_BridgeBuilt")) { GameGlobal.NotificationActive_BridgeBuilt = true; }
    if (!json.Contains("notificationActive_BridgeRemoved")) { GameGlobal.NotificationActive_BridgeRemoved = true; }
    if (!json.Contains("notificationActive_Reinforcements")) { GameGlobal.NotificationActive_Reinforcements = true; }
    if (!json.Contains("notificationActive_FuelArrived")) { GameGlobal.NotificationActive_FuelArrived = true; }
    if (!json.Contains("notificationActive_Unlock")) { GameGlobal.NotificationActive_Unlock = true; }
  }

  /// <summary>
  /// Snapshots the live engine, mixer and GameGlobal state into a GameOptionsSave and writes it as
  /// indented JSON; the dialog's controls are not read. Because it is public and static it can run
  /// from anywhere. Without a pending Apply it stores the current screen size.
  /// </summary>
  public static void SaveGameOptions()
  {
    // Uses the size chosen by the last Apply if one is pending, because Screen keeps reporting the
    // old size until the switch happens. Otherwise it uses the current window size.
    Vector2Int resolution = _appliedResolution ?? new Vector2Int(Screen.width, Screen.height);
    // Cleared after one use, so a later save from elsewhere records the actual screen size rather
    // than an old choice.
    _appliedResolution = null;

    // Delete the previous file
    if (File.Exists(OptionsFilePath)) { File.Delete(OptionsFilePath); }

    // Serialize to file
    string json = JsonUtility.ToJson(new GameOptionsSave()
    {
      qualityLevel = QualitySettings.GetQualityLevel(),
      vSyncCount = QualitySettings.vSyncCount,
      resWidth = resolution.x,
      resHeight = resolution.y,
      fullScreen = Screen.fullScreen,
      masterVolume = GetVolumeMaster(),
      musicVolume = GetVolumeMusic(),
      effectsVolume = GetVolumeSFX(),
      scrollSpeed = GameGlobal.CameraController.ScrollSpeed,
      scrollAcceleration = GameGlobal.CameraController.ScrollAcceleration,
      zoomSpeed = GameGlobal.CameraController.ZoomSpeed,

      timeMode = (int)GameGlobal.TimeMode,
      uiScaleLevel = GetUIScaleLevel(),
      unitScaleLevel = GetUnitScaleLevel(),
      hexGridVisibility = GameGlobal.HexGridVisibility,
      showCombatBar = (int)GameGlobal.ShowCombatBar,
      showNewMap = GameGlobal.ShowNewMap,
      showUnitCounters = GameGlobal.ShowUnitCounters,
      showWelcomeMessage_Main = GameGlobal.ShowWelcomeMessage_Main,
      showWelcomeMessage_Multiplayer = GameGlobal.ShowWelcomeMessage_Multiplayer,
      confineCursor = (Cursor.lockState == CursorLockMode.Confined),
      edgeScroll = GameGlobal.EdgeScroll,
      customLogActive = GameGlobal.CustomLogActive,

      hotkey_ZoomIn = GameGlobal.Hotkey_ZoomIn,
      hotkey_ZoomOut = GameGlobal.Hotkey_ZoomOut,
      hotkey_ScrollLeft = GameGlobal.Hotkey_ScrollLeft,
      hotkey_ScrollRight = GameGlobal.Hotkey_ScrollRight,
      hotkey_ScrollUp = GameGlobal.Hotkey_ScrollUp,
      hotkey_ScrollDown = GameGlobal.Hotkey_ScrollDown,
      hotkey_ShowAll = GameGlobal.Hotkey_ShowAll,
      hotkey_PeekHexGrid = GameGlobal.Hotkey_PeekHexGrid,
      hotkey_PeekBottomUnit = GameGlobal.Hotkey_PeekBottomUnit,
      hotkey_UnitHalt = GameGlobal.Hotkey_UnitHalt,
      hotkey_UnitSplit = GameGlobal.Hotkey_UnitSplit,
      hotkey_UnitTarget = GameGlobal.Hotkey_UnitTarget,
      hotkey_UnitArtilleryStrike = GameGlobal.Hotkey_UnitArtilleryStrike,
      hotkey_AirStrike = GameGlobal.Hotkey_AirStrike,
      hotkey_AirRecon = GameGlobal.Hotkey_AirRecon,
      hotkey_AirFerry = GameGlobal.Hotkey_AirFerry,
      hotkey_SpeedUp = GameGlobal.Hotkey_SpeedUp,
      hotkey_SlowDown = GameGlobal.Hotkey_SlowDown,
      hotkey_Pause = GameGlobal.Hotkey_Pause,
      hotkey_NextTurn = GameGlobal.Hotkey_NextTurn,
      hotkey_ToggleTimeMode = GameGlobal.Hotkey_ToggleTimeMode,
      hotkey_ShowHelp = GameGlobal.Hotkey_ShowHelp,
      hotkey_ShowSupplyView = GameGlobal.Hotkey_ShowSupplyView,
      hotkey_HideRoutedUnits = GameGlobal.Hotkey_HideRoutedUnits,
      hotkey_HideAllUnits = GameGlobal.Hotkey_HideAllUnits,
      hotkey_ShowStats = GameGlobal.Hotkey_ShowStats,

      notificationActive_UnitDestroyed = GameGlobal.NotificationActive_UnitDestroyed,
      notificationActive_UnitSurrendered = GameGlobal.NotificationActive_UnitSurrendered,
      notificationActive_UnitRouted = GameGlobal.NotificationActive_UnitRouted,
      notificationActive_UnitNoAmmo = GameGlobal.NotificationActive_UnitNoAmmo,
      notificationActive_UnitNoFuel = GameGlobal.NotificationActive_UnitNoFuel,
      notificationActive_AirUnitDestroyed = GameGlobal.NotificationActive_AirUnitDestroyed,
      notificationActive_AirUnitDamaged = GameGlobal.NotificationActive_AirUnitDamaged,
      notificationActive_Objective = GameGlobal.NotificationActive_Objective,
      notificationActive_SupplySource = GameGlobal.NotificationActive_SupplySource,
      notificationActive_Airfield = GameGlobal.NotificationActive_Airfield,
      notificationActive_MinefieldCleared = GameGlobal.NotificationActive_MinefieldCleared,
      notificationActive_BridgeBuilt = GameGlobal.NotificationActive_BridgeBuilt,
      notificationActive_BridgeRemoved = GameGlobal.NotificationActive_BridgeRemoved,
      notificationActive_Reinforcements = GameGlobal.NotificationActive_Reinforcements,
      notificationActive_FuelArrived = GameGlobal.NotificationActive_FuelArrived,
      notificationActive_Unlock = GameGlobal.NotificationActive_Unlock,
    }, true);
    // The delete above removed the file, so this read of OptionsFilePath finds none and copies the
    // default back. WriteAllText then replaces that whole content with this JSON.
    File.WriteAllText(OptionsFilePath, json);
  }

  /// <summary>
  /// Maps a level to a factor: 1 gives 0.5, 2 gives 0.75, 4 gives 1.5 and 5 gives 2. Level 3 and
  /// any other number, such as 0 or 7 from an edited file, fall through to 1.
  /// </summary>
  private static float GetUIScaleFromLevel(int uiScaleLevel)
  {
    float uiScaleFactor = 1f;
    if (uiScaleLevel == 1) { uiScaleFactor = 0.5f; }
    else if (uiScaleLevel == 2) { uiScaleFactor = 0.75f; }
    else if (uiScaleLevel == 4) { uiScaleFactor = 1.5f; }
    else if (uiScaleLevel == 5) { uiScaleFactor = 2f; }
    return uiScaleFactor;
  }

  /// <summary>
  /// Inverse of GetUIScaleFromLevel by exact float comparison. The five factors are exactly
  /// representable, so values set through these tables round-trip. Any other scale, for example
  /// 1.25, reports level 3 and would then be saved and reloaded as 1.
  /// </summary>
  public static int GetUIScaleLevel()
  {
    int uiScaleLevel = 3;
    if (GameGlobal.UIScale == 0.5f) { uiScaleLevel = 1; }
    else if (GameGlobal.UIScale == 0.75f) { uiScaleLevel = 2; }
    else if (GameGlobal.UIScale == 1.5f) { uiScaleLevel = 4; }
    else if (GameGlobal.UIScale == 2f) { uiScaleLevel = 5; }
    return uiScaleLevel;
  }

  /// <summary>
  /// Same table as GetUIScaleFromLevel, applied to the unit scale.
  /// </summary>
  private static float GetUnitScaleFromLevel(int unitScaleLevel)
  {
    float unitScaleFactor = 1f;
    if (unitScaleLevel == 1) { unitScaleFactor = 0.5f; }
    else if (unitScaleLevel == 2) { unitScaleFactor = 0.75f; }
    else if (unitScaleLevel == 4) { unitScaleFactor = 1.5f; }
    else if (unitScaleLevel == 5) { unitScaleFactor = 2f; }
    return unitScaleFactor;
  }

  /// <summary>
  /// Same exact comparison as GetUIScaleLevel, read from GameGlobal.UnitScale, with level 3 for any
  /// unlisted factor.
  /// </summary>
  public static int GetUnitScaleLevel()
  {
    int unitScaleLevel = 3;
    if (GameGlobal.UnitScale == 0.5f) { unitScaleLevel = 1; }
    else if (GameGlobal.UnitScale == 0.75f) { unitScaleLevel = 2; }
    else if (GameGlobal.UnitScale == 1.5f) { unitScaleLevel = 4; }
    else if (GameGlobal.UnitScale == 2f) { unitScaleLevel = 5; }
    return unitScaleLevel;
  }

  /// <summary>
  /// Sets the slider and its Label child together. The label truncates with an int cast, so 4.9
  /// shows as 4. Show and ButtonScrollDefault_Click call it directly so the label also matches
  /// values set from code.
  /// </summary>
  public void SliderScrollSpeed_ValueChanged(float value)
  {
    _sliderScrollSpeed.value = value;
    _sliderScrollSpeed.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = string.Format("Scroll Speed ({0})", (int)value);
  }

  /// <summary>
  /// Same pattern as the scroll speed handler, with the label text Acceleration.
  /// </summary>
  public void SliderScrollAcceleration_ValueChanged(float value)
  {
    _sliderScrollAcceleration.value = value;
    _sliderScrollAcceleration.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = string.Format("Acceleration ({0})", (int)value);
  }

  /// <summary>
  /// Same pattern for zoom speed; ButtonZoomDefault_Click and Show call it directly.
  /// </summary>
  public void SliderZoomSpeed_ValueChanged(float value)
  {
    _sliderZoomSpeed.value = value;
    _sliderZoomSpeed.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = string.Format("Zoom Speed ({0})", (int)value);
  }

  /// <summary>
  /// Keeps the link's visibility tied to the toggle while editing, before anything is applied.
  /// </summary>
  public void ToggleCustomLog_ValueChanged(bool value)
  {
    _linkCustomLog.SetActive(value);
  }

  /// <summary>
  /// Shows the full CustomLogPath, which lies in the persistent data folder, in an OK-only message.
  /// </summary>
  public void LinkCustomLog_MouseClick()
  {
    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Debug File Location:\n{DialogOptions.CustomLogPath}");
  }

  /// <summary>
  /// After each of these three buttons exactly one panel is active. Show ends with this one, so the
  /// dialog always opens on the Misc panel.
  /// </summary>
  public void ButtonMisc_Click()
  {
    transform.Find("PanelMisc").gameObject.SetActive(true);
    transform.Find("PanelHotkeys").gameObject.SetActive(false);
    transform.Find("PanelNotifications").gameObject.SetActive(false);
  }

  /// <summary>
  /// Switching panels does not end a hotkey capture; Update keeps polling while _hotkeyName is set.
  /// </summary>
  public void ButtonHotkeys_Click()
  {
    transform.Find("PanelMisc").gameObject.SetActive(false);
    transform.Find("PanelHotkeys").gameObject.SetActive(true);
    transform.Find("PanelNotifications").gameObject.SetActive(false);
  }

  /// <summary>
  /// Activates only the notifications panel; its toggles keep their edited state while hidden.
  /// </summary>
  public void ButtonNotifications_Click()
  {
    transform.Find("PanelMisc").gameObject.SetActive(false);
    transform.Find("PanelHotkeys").gameObject.SetActive(false);
    transform.Find("PanelNotifications").gameObject.SetActive(true);
  }

  /// <summary>
  /// Expects "Group.Name" naming a row under PanelHotkeys, for example "Camera.ZoomIn"; text
  /// without a dot makes Split(...)[1] throw. Any earlier capture is cancelled first, which
  /// restores its text. This row's current value is then remembered, its text blanked and its label
  /// tinted. The two fields set last turn capture mode on for Update.
  /// </summary>
  public void Hotkey_Click(string hotkeyGroupName)
  {
    // Restore any previous hotkey input controls
    ClearPanelHotkeys();

    // Get the selected hotkey controls
    string hotkeyGroup = hotkeyGroupName.Split('.')[0];
    // Only the first two dot-separated parts are used, so "View.ShowHelp.x" would still target
    // View/ShowHelp.
    string hotkeyName = hotkeyGroupName.Split('.')[1];
    _hotkeyPreviousValue = transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Value").GetComponent<TextMeshProUGUI>().text;
    // Blanking the text means a Value is empty only while its row waits for a key.
    transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Value").GetComponent<TextMeshProUGUI>().text = "";
    transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Label").GetComponent<TextMeshProUGUI>().color = new Color(0.9f, 1f, 0.25f);

    // Preserve selected controls for change
    _hotkeyGroup = hotkeyGroup;
    _hotkeyName = hotkeyName;
  }

  /// <summary>
  /// Restores one row to its HotkeyDefault_ value, using the same "Group.Name" argument as
  /// Hotkey_Click. The value then goes through UpdateHotkey, so the default is still rejected if
  /// another row already shows that key.
  /// </summary>
  public void ButtonDefaultHotkey_Click(string hotkeyGroupName)
  {
    string hotkeyGroup = hotkeyGroupName.Split('.')[0];
    string hotkeyName = hotkeyGroupName.Split('.')[1];
    string hotkeyValue = "";

    // Matched on the name alone. The group part only locates the row and selects the Unit/Air
    // exemption inside UpdateHotkey, and an unknown name leaves the value as the empty string.
    if (hotkeyName == "ZoomIn") { hotkeyValue = GameGlobal.HotkeyDefault_ZoomIn; }
    else if (hotkeyName == "ZoomOut") { hotkeyValue = GameGlobal.HotkeyDefault_ZoomOut; }
    else if (hotkeyName == "ScrollLeft") { hotkeyValue = GameGlobal.HotkeyDefault_ScrollLeft; }
    else if (hotkeyName == "ScrollRight") { hotkeyValue = GameGlobal.HotkeyDefault_ScrollRight; }
    else if (hotkeyName == "ScrollUp") { hotkeyValue = GameGlobal.HotkeyDefault_ScrollUp; }
    else if (hotkeyName == "ScrollDown") { hotkeyValue = GameGlobal.HotkeyDefault_ScrollDown; }
    else if (hotkeyName == "ShowAll") { hotkeyValue = GameGlobal.HotkeyDefault_ShowAll; }
    else if (hotkeyName == "PeekHexGrid") { hotkeyValue = GameGlobal.HotkeyDefault_PeekHexGrid; }
    else if (hotkeyName == "PeekBottomUnit") { hotkeyValue = GameGlobal.HotkeyDefault_PeekBottomUnit; }
    else if (hotkeyName == "UnitHalt") { hotkeyValue = GameGlobal.HotkeyDefault_UnitHalt; }
    else if (hotkeyName == "UnitSplit") { hotkeyValue = GameGlobal.HotkeyDefault_UnitSplit; }
    else if (hotkeyName == "UnitTarget") { hotkeyValue = GameGlobal.HotkeyDefault_UnitTarget; }
    else if (hotkeyName == "UnitArtilleryStrike") { hotkeyValue = GameGlobal.HotkeyDefault_UnitArtilleryStrike; }
    else if (hotkeyName == "AirStrike") { hotkeyValue = GameGlobal.HotkeyDefault_AirStrike; }
    else if (hotkeyName == "AirRecon") { hotkeyValue = GameGlobal.HotkeyDefault_AirRecon; }
    else if (hotkeyName == "AirFerry") { hotkeyValue = GameGlobal.HotkeyDefault_AirFerry; }
    else if (hotkeyName == "SpeedUp") { hotkeyValue = GameGlobal.HotkeyDefault_SpeedUp; }
    else if (hotkeyName == "SlowDown") { hotkeyValue = GameGlobal.HotkeyDefault_SlowDown; }
    else if (hotkeyName == "Pause") { hotkeyValue = GameGlobal.HotkeyDefault_Pause; }
    else if (hotkeyName == "NextTurn") { hotkeyValue = GameGlobal.HotkeyDefault_NextTurn; }
    else if (hotkeyName == "ToggleTimeMode") { hotkeyValue = GameGlobal.HotkeyDefault_ToggleTimeMode; }
    else if (hotkeyName == "ShowHelp") { hotkeyValue = GameGlobal.HotkeyDefault_ShowHelp; }
    else if (hotkeyName == "ShowSupplyView") { hotkeyValue = GameGlobal.HotkeyDefault_ShowSupplyView; }
    else if (hotkeyName == "HideRoutedUnits") { hotkeyValue = GameGlobal.HotkeyDefault_HideRoutedUnits; }
    else if (hotkeyName == "HideAllUnits") { hotkeyValue = GameGlobal.HotkeyDefault_HideAllUnits; }
    else if (hotkeyName == "ShowStats") { hotkeyValue = GameGlobal.HotkeyDefault_ShowStats; }

    // On acceptance UpdateHotkey also sets this row's label white and clears _hotkeyGroup and
    // _hotkeyName.
    UpdateHotkey(hotkeyGroup, hotkeyName, hotkeyValue);
  }

  /// <summary>
  /// Has three outcomes. Escape cancels, restoring the remembered text if the target is the row
  /// under capture. A null value returns with nothing changed. Any other value is checked against
  /// the other rows and is either stored or rejected. Only the stored and Escape paths reset the
  /// label colour and leave capture mode.
  /// </summary>
  private void UpdateHotkey(string hotkeyGroup, string hotkeyName, string hotkeyValue)
  {
    // Check for reserved keys
    if (hotkeyValue != "Escape")
    {
      // The duplicate test compares against the Value texts on screen, not GameGlobal, so it sees
      // edits not yet applied. The target row is skipped by name, and Unit and Air rows are not
      // compared with each other. For example, assigning H to AirStrike passes while UnitHalt
      // shows H, but assigning H to ZoomIn fails.
      if (hotkeyValue == null) { return; }

      // Check for duplicate key mapping
      if (
        (hotkeyName != "ZoomIn" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ZoomIn").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ZoomOut" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ZoomOut").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ScrollLeft" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ScrollLeft").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ScrollRight" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ScrollRight").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ScrollUp" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ScrollUp").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ScrollDown" && hotkeyValue == transform.Find("PanelHotkeys").Find("Camera").Find("ScrollDown").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ShowAll" && hotkeyValue == transform.Find("PanelHotkeys").Find("ShowPeek").Find("ShowAll").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "PeekHexGrid" && hotkeyValue == transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekHexGrid").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "PeekBottomUnit" && hotkeyValue == transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekBottomUnit").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "UnitHalt" && hotkeyGroup != "Air" && hotkeyValue == transform.Find("PanelHotkeys").Find("Unit").Find("UnitHalt").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "UnitSplit" && hotkeyGroup != "Air" && hotkeyValue == transform.Find("PanelHotkeys").Find("Unit").Find("UnitSplit").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "UnitTarget" && hotkeyGroup != "Air" && hotkeyValue == transform.Find("PanelHotkeys").Find("Unit").Find("UnitTarget").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "UnitArtilleryStrike" && hotkeyGroup != "Air" && hotkeyValue == transform.Find("PanelHotkeys").Find("Unit").Find("UnitArtilleryStrike").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "AirStrike" && hotkeyGroup != "Unit" && hotkeyValue == transform.Find("PanelHotkeys").Find("Air").Find("AirStrike").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "AirRecon" && hotkeyGroup != "Unit" && hotkeyValue == transform.Find("PanelHotkeys").Find("Air").Find("AirRecon").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "AirFerry" && hotkeyGroup != "Unit" && hotkeyValue == transform.Find("PanelHotkeys").Find("Air").Find("AirFerry").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "SpeedUp" && hotkeyValue == transform.Find("PanelHotkeys").Find("Time").Find("SpeedUp").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "SlowDown" && hotkeyValue == transform.Find("PanelHotkeys").Find("Time").Find("SlowDown").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "Pause" && hotkeyValue == transform.Find("PanelHotkeys").Find("Time").Find("Pause").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "NextTurn" && hotkeyValue == transform.Find("PanelHotkeys").Find("Time").Find("NextTurn").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ToggleTimeMode" && hotkeyValue == transform.Find("PanelHotkeys").Find("Time").Find("ToggleTimeMode").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ShowHelp" && hotkeyValue == transform.Find("PanelHotkeys").Find("View").Find("ShowHelp").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ShowSupplyView" && hotkeyValue == transform.Find("PanelHotkeys").Find("View").Find("ShowSupplyView").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "HideRoutedUnits" && hotkeyValue == transform.Find("PanelHotkeys").Find("View").Find("HideRoutedUnits").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "HideAllUnits" && hotkeyValue == transform.Find("PanelHotkeys").Find("View").Find("HideAllUnits").Find("Value").GetComponent<TextMeshProUGUI>().text) ||
        (hotkeyName != "ShowStats" && hotkeyValue == transform.Find("PanelHotkeys").Find("View").Find("ShowStats").Find("Value").GetComponent<TextMeshProUGUI>().text)
      )
      {
        // A rejected key leaves the capture open and the label highlighted, so the next key
        // pressed in Update is tried for the same row.
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "That key is already used");
        return;
      }

      // Stored only in the dialog's text; GameGlobal receives it on Apply.
      transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Value").GetComponent<TextMeshProUGUI>().text = hotkeyValue;
    }
    else if (_hotkeyName == hotkeyName && _hotkeyGroup == hotkeyGroup)
    {
      // Escape for the row under capture puts back the text Hotkey_Click remembered. Escape
      // arriving for any other row leaves its text as it is.
      transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Value").GetComponent<TextMeshProUGUI>().text = _hotkeyPreviousValue;
    }

    // Reached on both the store and Escape paths. It ends capture mode, so Update stops polling
    // and Escape closes the dialog again.
    transform.Find("PanelHotkeys").Find(hotkeyGroup).Find(hotkeyName).Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    _hotkeyGroup = null;
    _hotkeyName = null;
  }

  /// <summary>
  /// Checks for valid input keys to map
  /// For full list, look into Input.GetKey documentation
  /// We need to check for letters (A-Z), Escape, etc.
  /// </summary>
  private string GetHotkeyValue()
  {
    // Check for reserved keys
    if (Input.GetKeyDown(KeyCode.Escape)) { return "Escape"; }
    // The checks run in this order each frame and the first pressed key wins. Escape, checked
    // above, outranks everything, and letters outrank function keys pressed in the same frame.
    // Each string returned spells the name of the KeyCode member it tests.
    if (Input.GetKeyDown(KeyCode.Return)) { return "Return"; }
    if (Input.GetKeyDown(KeyCode.Space)) { return "Space"; }
    if (Input.GetKeyDown(KeyCode.Backspace)) { return "Backspace"; }

    // Keypad keys, arrows and the navigation block are accepted as well as letters and F1 to F12.
    // Main-row digits, Tab and other unlisted keys yield null, so they are ignored while
    // capturing.
    if (Input.GetKeyDown(KeyCode.Keypad0)) { return "Keypad0"; }
    if (Input.GetKeyDown(KeyCode.Keypad1)) { return "Keypad1"; }
    if (Input.GetKeyDown(KeyCode.Keypad2)) { return "Keypad2"; }
    if (Input.GetKeyDown(KeyCode.Keypad3)) { return "Keypad3"; }
    if (Input.GetKeyDown(KeyCode.Keypad4)) { return "Keypad4"; }
    if (Input.GetKeyDown(KeyCode.Keypad5)) { return "Keypad5"; }
    if (Input.GetKeyDown(KeyCode.Keypad6)) { return "Keypad6"; }
    if (Input.GetKeyDown(KeyCode.Keypad7)) { return "Keypad7"; }
    if (Input.GetKeyDown(KeyCode.Keypad8)) { return "Keypad8"; }
    if (Input.GetKeyDown(KeyCode.Keypad9)) { return "Keypad9"; }
    if (Input.GetKeyDown(KeyCode.KeypadPeriod)) { return "KeypadPeriod"; }
    if (Input.GetKeyDown(KeyCode.KeypadDivide)) { return "KeypadDivide"; }
    if (Input.GetKeyDown(KeyCode.KeypadMultiply)) { return "KeypadMultiply"; }
    if (Input.GetKeyDown(KeyCode.KeypadMinus)) { return "KeypadMinus"; }
    if (Input.GetKeyDown(KeyCode.KeypadPlus)) { return "KeypadPlus"; }
    if (Input.GetKeyDown(KeyCode.KeypadEnter)) { return "KeypadEnter"; }
    if (Input.GetKeyDown(KeyCode.KeypadEquals)) { return "KeypadEquals"; }
    if (Input.GetKeyDown(KeyCode.UpArrow)) { return "UpArrow"; }
    if (Input.GetKeyDown(KeyCode.DownArrow)) { return "DownArrow"; }
    if (Input.GetKeyDown(KeyCode.RightArrow)) { return "RightArrow"; }
    if (Input.GetKeyDown(KeyCode.LeftArrow)) { return "LeftArrow"; }
    if (Input.GetKeyDown(KeyCode.Insert)) { return "Insert"; }
    if (Input.GetKeyDown(KeyCode.Home)) { return "Home"; }
    if (Input.GetKeyDown(KeyCode.Delete)) { return "Delete"; }
    if (Input.GetKeyDown(KeyCode.End)) { return "End"; }
    if (Input.GetKeyDown(KeyCode.PageUp)) { return "PageUp"; }
    if (Input.GetKeyDown(KeyCode.PageDown)) { return "PageDown"; }

    if (Input.GetKeyDown(KeyCode.A)) { return "A"; }
    if (Input.GetKeyDown(KeyCode.B)) { return "B"; }
    if (Input.GetKeyDown(KeyCode.C)) { return "C"; }
    if (Input.GetKeyDown(KeyCode.D)) { return "D"; }
    if (Input.GetKeyDown(KeyCode.E)) { return "E"; }
    if (Input.GetKeyDown(KeyCode.F)) { return "F"; }
    if (Input.GetKeyDown(KeyCode.G)) { return "G"; }
    if (Input.GetKeyDown(KeyCode.H)) { return "H"; }
    if (Input.GetKeyDown(KeyCode.I)) { return "I"; }
    if (Input.GetKeyDown(KeyCode.J)) { return "J"; }
    if (Input.GetKeyDown(KeyCode.K)) { return "K"; }
    if (Input.GetKeyDown(KeyCode.L)) { return "L"; }
    if (Input.GetKeyDown(KeyCode.M)) { return "M"; }
    if (Input.GetKeyDown(KeyCode.N)) { return "N"; }
    if (Input.GetKeyDown(KeyCode.O)) { return "O"; }
    if (Input.GetKeyDown(KeyCode.P)) { return "P"; }
    if (Input.GetKeyDown(KeyCode.Q)) { return "Q"; }
    if (Input.GetKeyDown(KeyCode.R)) { return "R"; }
    if (Input.GetKeyDown(KeyCode.S)) { return "S"; }
    if (Input.GetKeyDown(KeyCode.T)) { return "T"; }
    if (Input.GetKeyDown(KeyCode.U)) { return "U"; }
    if (Input.GetKeyDown(KeyCode.V)) { return "V"; }
    if (Input.GetKeyDown(KeyCode.W)) { return "W"; }
    if (Input.GetKeyDown(KeyCode.X)) { return "X"; }
    if (Input.GetKeyDown(KeyCode.Y)) { return "Y"; }
    if (Input.GetKeyDown(KeyCode.Z)) { return "Z"; }

    if (Input.GetKeyDown(KeyCode.F1)) { return "F1"; }
    if (Input.GetKeyDown(KeyCode.F2)) { return "F2"; }
    if (Input.GetKeyDown(KeyCode.F3)) { return "F3"; }
    if (Input.GetKeyDown(KeyCode.F4)) { return "F4"; }
    if (Input.GetKeyDown(KeyCode.F5)) { return "F5"; }
    if (Input.GetKeyDown(KeyCode.F6)) { return "F6"; }
    if (Input.GetKeyDown(KeyCode.F7)) { return "F7"; }
    if (Input.GetKeyDown(KeyCode.F8)) { return "F8"; }
    if (Input.GetKeyDown(KeyCode.F9)) { return "F9"; }
    if (Input.GetKeyDown(KeyCode.F10)) { return "F10"; }
    if (Input.GetKeyDown(KeyCode.F11)) { return "F11"; }
    if (Input.GetKeyDown(KeyCode.F12)) { return "F12"; }

    // Null means no recognised key went down this frame, which Update treats as keep waiting.
    return null;
  }

  /// <summary>
  /// Resets every hotkey label to white and leaves capture mode. The value text of a row still
  /// waiting for a key is restored.
  /// </summary>
  private void ClearPanelHotkeys()
  {
    // All 26 labels are reset, not just the captured one, so a tint left by any path is cleared.
    transform.Find("PanelHotkeys").Find("Camera").Find("ZoomIn").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Camera").Find("ZoomOut").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollLeft").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollRight").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollUp").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Camera").Find("ScrollDown").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("ShowAll").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekHexGrid").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("ShowPeek").Find("PeekBottomUnit").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitHalt").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitSplit").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitTarget").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Unit").Find("UnitArtilleryStrike").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Air").Find("AirStrike").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Air").Find("AirRecon").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Air").Find("AirFerry").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Time").Find("SpeedUp").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Time").Find("SlowDown").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Time").Find("Pause").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Time").Find("NextTurn").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("Time").Find("ToggleTimeMode").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("View").Find("ShowHelp").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("View").Find("ShowSupplyView").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("View").Find("HideRoutedUnits").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("View").Find("HideAllUnits").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;
    transform.Find("PanelHotkeys").Find("View").Find("ShowStats").Find("Label").GetComponent<TextMeshProUGUI>().color = Color.white;

    // Must run before the fields are nulled, since it uses them to find the row. The restored text
    // is the one Hotkey_Click saved.
    if (_hotkeyName != null) { transform.Find("PanelHotkeys").Find(_hotkeyGroup).Find(_hotkeyName).Find("Value").GetComponent<TextMeshProUGUI>().text = _hotkeyPreviousValue; }

    _hotkeyGroup = null;
    _hotkeyName = null;
  }

  #endregion
}
