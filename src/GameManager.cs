using System;
using HexMap;
using UnityEngine;

/// <summary>
/// The in-game scene controller: active while a battle (or the scenario editor) runs, it loads
/// the scenario, drives the managers each frame, holds the selection and the order being given,
/// and owns the in-game panels.
/// </summary>
public class GameManager : MonoBehaviour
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

    /// <summary>
    /// Switches the game to the given state (battle preparation, battle or scenario editor).
    /// </summary>
    public void Initialize(bool isNewGame, GameState gameState)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void EndDay()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void UnpauseGame()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    /// <summary>
    /// Switches between real time and WeGo turns.
    /// </summary>
    public static void ToggleTimeMode()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void ToggleSupplyView()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void ShowGameMenu()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void ShowHelp()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    /// <summary>
    /// Moves a unit between the active and inactive unit lists after its state changed.
    /// </summary>
    public static void UpdateUnitList(Unit unit)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void UpdateGroupState(Group group)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void ActivateUnit(Unit unit)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void DeactivateUnit(Unit unit)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    #endregion

    #region Orders and selection

    public void ChangeOrder(OrderMode orderMode)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public void SetSelected(Airfield airfield)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public void SetSelected(Group group)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    /// <summary>
    /// The selected stacks, or the stacks under the mouse when nothing is selected.
    /// </summary>
    public StackList GetSelectedHoverStacks()
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    /// <summary>
    /// The selected map object, or the one under the mouse when nothing is selected.
    /// </summary>
    public object GetSelectedHoverObject()
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    /// <summary>
    /// Places a stack on a hex at once, without a move order. fromNetwork is true when the call
    /// carries out a message from the other player, so it is not sent back.
    /// </summary>
    public static void TranslateStackPosition(Stack stack, HexCoordinates targetHex, bool allowJoining, Vector3? targetPosition = null, bool fromNetwork = false)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void ToggleDefaultFireMode(bool isAxis)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void CreateBox(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void RemoveBox(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void CreateSupplySource(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void RemoveSupplySource(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void CreateMinefieldInitial(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    public static void RemoveMinefield(bool isAxis, HexCoordinates hex)
    {
        throw new NotImplementedException("issue 6: Orders on the map");
    }

    #endregion

    #region Saved games

    /// <summary>
    /// Fills ScenarioData.BattleMapsItems for the battle-map history.
    /// </summary>
    public void FillBattleMaps()
    {
        throw new NotImplementedException("issue 7: Saved games and tutorials");
    }

    #endregion

    #region End of battle

    /// <summary>
    /// notifyOpponent is false when the end of battle came from the other player.
    /// </summary>
    public static void EndBattle(bool axisVictory, bool isSurrender, VictoryDisplayParam victoryDisplayParam, bool notifyOpponent = true)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void MenuSurrender(bool isAxis, bool notifyOpponent)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    /// <summary>
    /// Leaves the battle for the campaign screen (toCampaign) or the main menu.
    /// </summary>
    public static void ExitInGame(bool toCampaign, bool notifyOpponent)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void RestartScenario()
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void ShowStats(InitialPanel initialPanel)
    {
        throw new NotImplementedException("issue 8: End of battle");
    }

    #endregion

    #region Scenario editor

    public void ShowScenarioPanel(EditorBase dialog, object data, bool createDuplicate, int col = 0, int row = 0)
    {
        throw new NotImplementedException("issue 10: Scenario editor");
    }

    public void UpdateAIHUD(bool show)
    {
        throw new NotImplementedException("issue 10: Scenario editor");
    }

    #endregion
}
