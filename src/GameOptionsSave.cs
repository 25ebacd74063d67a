/*
 * Plain serializable holder for player settings: graphics, sound, interface, scrolling and zoom,
 * map defaults, battle log, hotkeys and which notifications appear. It has no constructor or
 * methods, so each field starts at its type's default (0, 0f, false or null) until it is assigned.
 * Unity's serializer writes the public fields of a [Serializable] class, which is why every
 * setting is a public field.
 */
using UnityEngine;

[System.Serializable]
public class GameOptionsSave
{
    // Graphics
    public int qualityLevel;
    public int resWidth;
    public int resHeight;
    public bool fullScreen;
    public int vSyncCount;

    // Sound
    public float masterVolume;
    public float musicVolume;
    public float effectsVolume;

    // UI
    public int timeMode;
    public int uiScaleLevel;
    public int unitScaleLevel;
    public bool showUnitCounters;
    public bool showWelcomeMessage_Main;
    public bool showWelcomeMessage_Multiplayer;

    // Scroll / Zoom
    public bool confineCursor;
    public bool edgeScroll;
    public float scrollSpeed;
    public float scrollAcceleration;
    public float zoomSpeed;

    // Map Settings
    public bool showNewMap;
    /// <summary>
    /// These two settings are ints, while the other map settings are bools.
    /// </summary>
    public int hexGridVisibility;
    public int showCombatBar;
    /// <summary>
    /// Default fire modes are kept separately for the Axis and Allied sides, each as an int.
    /// </summary>
    public int defaultFireModeAX;
    public int defaultFireModeAL;

    // Battle Log
    public bool customLogActive;

    // Hotkeys
    public string hotkey_ZoomIn;
    public string hotkey_ZoomOut;
    public string hotkey_ScrollLeft;
    public string hotkey_ScrollRight;
    public string hotkey_ScrollUp;
    public string hotkey_ScrollDown;
    public string hotkey_ShowAll;
    public string hotkey_PeekHexGrid;
    public string hotkey_PeekBottomUnit;
    public string hotkey_UnitHalt;
    public string hotkey_UnitSplit;
    public string hotkey_UnitTarget;
    public string hotkey_UnitArtilleryStrike;
    public string hotkey_AirStrike;
    public string hotkey_AirRecon;
    public string hotkey_AirFerry;
    public string hotkey_SpeedUp;
    public string hotkey_SlowDown;
    public string hotkey_Pause;
    public string hotkey_NextTurn;
    public string hotkey_ToggleTimeMode;
    public string hotkey_ShowHelp;
    public string hotkey_ShowSupplyView;
    public string hotkey_HideRoutedUnits;
    public string hotkey_HideAllUnits;
    public string hotkey_ShowStats;

    // Messages
    public bool notificationActive_GameInfo;
    public bool notificationActive_Objective;
    public bool notificationActive_SupplySource;
    public bool notificationActive_Airfield;
    public bool notificationActive_Reinforcements;
    public bool notificationActive_FuelArrived;
    public bool notificationActive_Unlock;
    public bool notificationActive_UnitSurrendered;
    public bool notificationActive_UnitDestroyed;
    public bool notificationActive_UnitRouted;
    public bool notificationActive_UnitNoAmmo;
    public bool notificationActive_UnitNoFuel;
    public bool notificationActive_BridgeBuilt;
    public bool notificationActive_BridgeRemoved;
    public bool notificationActive_MinefieldCleared;
    public bool notificationActive_AirUnitDestroyed;
    public bool notificationActive_AirUnitDamaged;
}
