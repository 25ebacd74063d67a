/*
 * Drives the command button panel at the bottom right of the screen. From the game state and the
 * current selection, it picks which of four sub-panels (battle prep, unit, airfield, scenario
 * editor) to show, then sets each button's visibility, interactable flag, counter text and
 * highlighted selection. Button clicks either switch the game manager's order mode, so a later map
 * click completes the command, or call the static action methods at the end. Four of those action
 * methods send the command to the host when running as a multiplayer client, instead of applying
 * it locally. The panel and button fields are not serialized, so other code must assign them
 * before Initialize or UpdatePanel runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelCommand : MonoBehaviour
{      
    /// <summary>
    /// Sub-panel roots, toggled with SetActive by UpdatePanel. UpdateTooltipsHotkeys does not use
    /// these fields; it finds the same children by their names "PanelBattlePrep", "PanelUnit",
    /// "PanelAirfield" and "PanelScenarioEditor".
    /// </summary>
    [System.NonSerialized]
    public Transform PanelBattlePrep, PanelUnit, PanelAirfield, PanelScenarioEditor;

    [System.NonSerialized]
    public Button BtnPrepSplit, BtnPrepHQ, BtnPrepMinefield, BtnPrepBox, BtnPrepSupply;
    [System.NonSerialized]
    public Button BtnUnitHalt, BtnUnitArtillery, BtnUnitSplit, BtnUnitMinefield, BtnUnitBridge, BtnUnitRout, BtnUnitDetach, BtnUnitFireMode;
    [System.NonSerialized]
    public Toggle TglUnitTarget;
    [System.NonSerialized]
    public Button BtnAirStrike, BtnAirRecon, BtnAirFerry, BtnAirCancel;
    [System.NonSerialized]
    public Button BtnScenarioEdit, BtnScenarioNew, BtnScenarioDuplicate, BtnScenarioMinefieldAX, BtnScenarioMinefieldAL, BtnScenarioBox, BtnScenarioSplit, BtnScenarioDelete, BtnScenarioSave;

    /// <summary>
    /// The artillery unit whose strike state the artillery button shows. UpdatePanel drops it when
    /// the single selected stack no longer contains it and then looks up a replacement.
    /// BtnUnitArtillery_Click advances it to the next artillery unit on each click.
    /// </summary>
    [System.NonSerialized]
    public Unit _selectedArtilleryUnit;

    void Start ()
    {
        // Applies the global UI scale once when the component starts; UpdateUIScale is public so
        // the scale can be reapplied later.
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        // Uniform scale on all three axes. For example, UIScale 1.25 draws the panel and its
        // buttons 25% larger around the panel's pivot.
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        // UpdatePanel reads the non-serialized panel and button fields, so they must already be
        // assigned when Initialize is called.
        UpdatePanel();
        UpdateTooltipsHotkeys();
    }

    /// <summary>
    /// Every lookup here is a Transform.Find by child name, which also finds inactive children, so
    /// this works while sub-panels are hidden. Renaming a child in the hierarchy makes Find return
    /// null, and the chained Find or GetComponent calls further down would then throw.
    /// </summary>
    public void UpdateTooltipsHotkeys()
    {
        // UNIT COMMANDS
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonHalt"), "Halt",
            GameGlobal.Hotkey_UnitHalt, "Halt selected unit", null);
        // SetTooltip takes the target transform, a title, an optional hotkey (null where the
        // command has none), a description with \n line breaks, and a final argument that is null
        // in every call here.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ToggleTarget"), "Target",
            GameGlobal.Hotkey_UnitTarget, "Manual target selection", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonArtillery"), "Artillery Strike",
            GameGlobal.Hotkey_UnitArtilleryStrike, "Choose target for artillery strike\nIf Firing: click button to cancel\nNumber shows available strikes", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonSplit"), "Split",
            GameGlobal.Hotkey_UnitSplit, "Split stack to two units", null);
        // Minefield, bridge, rout, detach and fire mode pass null for the hotkey, so no shortcut
        // label is written for them further down either.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonMinefield"), "Minefield",
            null, "Clear minefield\nIf Active: click button to cancel\nNumber shows available actions", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonBridge"), "Bridge",
            null, "Build or remove bridge\nIf Active: click button to cancel\nNumber shows available actions\n(number of available bridges is in parentheses)", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonRout"), "Rout",
            null, "Order routing unit to move to rear", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonDetach"), "Detach / Attach",
            null, "Detach or attach unit to its group", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelUnit").Find("ButtonFireMode"), "Fire Mode",
            null, "Toggle fire mode", null);
        // AIR MISSION COMMANDS
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelAirfield").Find("ButtonStrike"), "Strike",
            GameGlobal.Hotkey_AirStrike, "Choose target for air strike", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelAirfield").Find("ButtonRecon"), "Recon",
            GameGlobal.Hotkey_AirRecon, "Choose target for air reconnaissance", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelAirfield").Find("ButtonFerry"), "Ferry",
            GameGlobal.Hotkey_AirFerry, "Choose airfield to ferry selected air units", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelAirfield").Find("ButtonCancel"), "Cancel",
            null, "Cancel air mission", null);
        // BATTLE PREP COMMANDS
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattlePrep").Find("ButtonSplit"), "Split",
            GameGlobal.Hotkey_UnitSplit, "Split stack to two units", null);
        // The battle prep minefield, box and supply counters described in these tooltips are the
        // "Available" texts that UpdatePanel fills in.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattlePrep").Find("ButtonHQ"), "Set HQ",
            null, "Set HQ to selected unit", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattlePrep").Find("ButtonMinefield"), "Minefield", null, "Clear minefield\nNumber shows available actions", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattlePrep").Find("ButtonBox"), "Box", null, "Build or remove box\nNumber shows available boxes", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattlePrep").Find("ButtonSupply"), "Supply Dump", null, "Build or remove supply dump\nNumber shows available dumps", null);
        // SCENARIO EDITOR COMMANDS
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioDuplicate"), "Duplicate",
            null, "Create duplicate of the selected object", null);
        // The editor's Edit, New and Save buttons get no tooltip here.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioMinefieldAX"), "Create Axis Minefield",
            null, "Create Axis minefield\nPlace and remove Minefield by left clicking the map", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioMinefieldAL"), "Create Allied Minefield",
            null, "Create Allied minefield\nPlace and remove Minefield by left clicking the map", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioBox"), "Create Box",
            null, "Create boxes\nPlace and remove Minefield by left clicking the map\nBox must be placed over an existing unit", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioSplit"), "Split",
                GameGlobal.Hotkey_UnitSplit, "Split stack to two units", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelScenarioEditor").Find("ButtonScenarioDelete"), "Delete",
            null, "Delete selected object", null);
        

        // UPDATE HOTKEY SHORCUTS
        // UNIT COMMANDS
        transform.Find("PanelUnit").Find("ButtonHalt").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_UnitHalt);
        // The toggle's shortcut label sits under its "Background" child, unlike the buttons, whose
        // "KeyShortcut" is a direct child.
        transform.Find("PanelUnit").Find("ToggleTarget").Find("Background").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_UnitTarget);
        transform.Find("PanelUnit").Find("ButtonArtillery").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_UnitArtilleryStrike);
        // Labels are written for the four unit commands, the three air missions and the battle
        // prep split, and for nothing else. These are the buttons that received a hotkey in their
        // tooltip above, except the editor split.
        transform.Find("PanelUnit").Find("ButtonSplit").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_UnitSplit);
        // AIR MISSION COMMANDS
        transform.Find("PanelAirfield").Find("ButtonStrike").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_AirStrike);
        transform.Find("PanelAirfield").Find("ButtonRecon").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_AirRecon);
        transform.Find("PanelAirfield").Find("ButtonFerry").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_AirFerry);
        // BATTLE PREP COMMANDS
        transform.Find("PanelBattlePrep").Find("ButtonSplit").Find("KeyShortcut").GetComponent<TMPro.TextMeshProUGUI>().text = Util.GetHotkeyShortcut(GameGlobal.Hotkey_UnitSplit);
    }

    /// <summary>
    /// Returns false while the panel is hidden, because the rectangle test would otherwise still
    /// hit the invisible panel's area. The rectangle test is called without a camera, which matches
    /// an overlay canvas. The point is taken in screen coordinates.
    /// </summary>
    public bool InsidePanel(Vector3 point) // for hiding when away
    {
        if (!gameObject.activeInHierarchy)
            return false;

        if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), point))
            return true;

        return false;
    }
    
    // UPDATEPANEL (Called from SetState and in Update during battle)
    public void UpdatePanel()
    {
        
        // Both selection reads come from the game manager; UpdatePanel only reads them and never
        // changes the selection. selectedStacks must not be null, because its Count is read in
        // several branches.
        StackList selectedStacks = GameGlobal.GameManager.GetSelectedHoverStacks();
        
        object selectedObj = GameGlobal.GameManager.GetSelectedHoverObject();

        // The current order mode is used to re-highlight the button of an order that is still in
        // progress, so the highlight survives repeated refreshes.
        OrderMode orderMode = GameGlobal.GameManager._orderMode;

        // BATTLEPREP PANEL / (PANEL UNIT DURING BATTLEPREP)
        if (GameGlobal.State == GameState.BattlePrep)
        {
            // Each branch sets all four sub-panels explicitly, so at most one of them is visible
            // after a branch runs.
            PanelBattlePrep.gameObject.SetActive(true);
            PanelUnit.gameObject.SetActive(false);
            PanelAirfield.gameObject.SetActive(false);
            PanelScenarioEditor.gameObject.SetActive(false);

            // Split and HQ require the game start, an unlocked selection, and that the first
            // selected stack belongs to the player. For example, an Axis player who selects an
            // Axis stack sees both buttons; selecting an Allied stack hides them. Only the first
            // stack's side is checked.
            BtnPrepSplit.gameObject.SetActive(ScenarioData.IsGameStart() && selectedStacks.Count > 0 && selectedStacks[0].IsAxis == ScenarioData.IsPlayerAxis && !selectedStacks.IsLocked());     // game start stacks that are player's can only be split before turn starts
            BtnPrepHQ.gameObject.SetActive(ScenarioData.IsGameStart() && selectedStacks.Count > 0 && selectedStacks[0].IsAxis == ScenarioData.IsPlayerAxis && !selectedStacks.IsLocked());       // game start stacks that are player's can only have HQ set before turn starts
            // && binds tighter than ||, so this reads as (game start and removals left) or editor
            // mode. In the scenario editor the button shows even with zero removals.
            BtnPrepMinefield.gameObject.SetActive(ScenarioData.IsGameStart() && ScenarioData.InitialMinefieldRemovals(ScenarioData.IsPlayerAxis) > 0 || GameGlobal.GameMode == GameModeType.ScenarioEditor); // at game start if removals are left, always in the scenario editor
            BtnPrepBox.gameObject.SetActive(GameGlobal.GameMode == GameModeType.ScenarioEditor);
            // The three "Available" counters are written even while their buttons are hidden. In
            // editor mode the minefield counter shows AvailableMinefield; otherwise it shows the
            // remaining initial removals.
            BtnPrepSupply.gameObject.SetActive(GameGlobal.GameMode == GameModeType.ScenarioEditor);
            // MINEFIELD AVAILABLE
            BtnPrepMinefield.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text = 
                GameGlobal.GameMode == GameModeType.ScenarioEditor ? 
                    ScenarioData.AvailableMinefield(ScenarioData.IsPlayerAxis).ToString() :
                    ScenarioData.InitialMinefieldRemovals(ScenarioData.IsPlayerAxis).ToString();
            // BOXES AVAILABLE
            BtnPrepBox.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text = ScenarioData.AvailableBox(ScenarioData.IsPlayerAxis).ToString();
            // SUPPLY DUMPS AVAILABLE
            BtnPrepSupply.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text = ScenarioData.AvailableSupplyDump(ScenarioData.IsPlayerAxis).ToString();
            // SELECTED ORDER MODE IN BATTLEPREP
            if (orderMode == OrderMode.BuildMinefieldAX || orderMode == OrderMode.BuildMinefieldAL)
                SelectButton(BtnPrepMinefield.gameObject);
            else if (orderMode == OrderMode.BuildBox)
                SelectButton(BtnPrepBox.gameObject);
            else if (orderMode == OrderMode.BuildSupplyDump)
                SelectButton(BtnPrepSupply.gameObject);
        }
        // PANEL UNIT (MOVEMENT)
        else if (GameGlobal.State == GameState.Battle &&
                selectedStacks.Count > 0 && selectedStacks[0].IsAxis == ScenarioData.IsPlayerAxis && !selectedStacks.IsLocked())
        {
            PanelBattlePrep.gameObject.SetActive(false);
            // This branch is chosen even during an active WeGo turn, but the unit panel stays
            // hidden then. Each unit click handler also returns early on the same flag.
            PanelUnit.gameObject.SetActive(!ScenarioData.WeGoTurnActive);
            PanelAirfield.gameObject.SetActive(false);
            PanelScenarioEditor.gameObject.SetActive(false);

            if (selectedStacks.Count > 0 && selectedStacks[0].IsAxis == ScenarioData.IsPlayerAxis)
            {
                // The toggle shows on when at least one selected stack has a designated target;
                // one such stack is enough.
                bool targetOverride = false;
                foreach(Stack stack in selectedStacks)
                {
                    if (stack.DesignatedTarget)
                        targetOverride = true;
                }
                // Setting isOn from code raises onValueChanged in Unity. The MuteEvent/UnmuteEvent
                // pair surrounds this refresh-driven change, so it is kept apart from the toggle's
                // listeners.
                Util.MuteEvent(TglUnitTarget.onValueChanged);
                TglUnitTarget.isOn = targetOverride;
                Util.UnmuteEvent(TglUnitTarget.onValueChanged);
            }
            else
            {
                Util.MuteEvent(TglUnitTarget.onValueChanged);
                TglUnitTarget.isOn = false;
                Util.UnmuteEvent(TglUnitTarget.onValueChanged);
            }

            // The artillery button appears only for exactly one selected stack of the player's
            // side that has artillery. Any other selection hides it and clears the remembered
            // unit.
            if (selectedStacks.Count == 1 && selectedStacks[0].IsAxis == ScenarioData.IsPlayerAxis && selectedStacks[0].HasArtillery())
            {
                Stack stack = selectedStacks[0];

                // A unit remembered from an earlier selection is discarded when this stack does
                // not contain it, so the button never shows another stack's artillery.
                if (!selectedStacks[0].Units.Contains(_selectedArtilleryUnit))
                    _selectedArtilleryUnit = null;
                // try to find next artillery unit
                if (_selectedArtilleryUnit == null)
                    _selectedArtilleryUnit = ArtilleryManager.NextArtilleryUnit(stack, true, null);
                // The first lookup passes true; this second one passes false and is only a
                // fallback for when the first finds nothing.
                if (_selectedArtilleryUnit == null)
                    _selectedArtilleryUnit = ArtilleryManager.NextArtilleryUnit(stack, false, null);
                // show button
                BtnUnitArtillery.gameObject.SetActive(true);
                // "Available" shows the unit's number of remaining strikes.
                BtnUnitArtillery.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text = _selectedArtilleryUnit.ArtilleryStrikeAvailable.ToString();
                // When not reloading, the text shows FP_Modified followed by Range, with
                // TextMeshPro rich-text tags raising and shrinking the range. When reloading, it
                // shows "R:" plus the minutes until the next strike, rounded up. For example, 90
                // seconds gives 1.5, and the ceiling makes it "R:2".
                BtnUnitArtillery.transform.Find("Factors").GetComponent<TMPro.TextMeshProUGUI>().text =
                    !_selectedArtilleryUnit.Reloading ?
                        _selectedArtilleryUnit.FP_Modified.ToString() + "<voffset=0.3em><size=10>" + _selectedArtilleryUnit.Range.ToString() :
                        "R:" + Mathf.CeilToInt(_selectedArtilleryUnit.ArtilleryStrikeAvailableInSeconds / 60f).ToString();
                // The button also stays clickable while the unit already has a target, because a
                // click in that state ends the strike instead of starting one.
                BtnUnitArtillery.interactable = ArtilleryManager.CanExecuteStrike(_selectedArtilleryUnit) ||
                                                _selectedArtilleryUnit.ArtilleryTargetName != null;
                // The four overlay children mirror the unit's Firing, Unable, Reloading and Used
                // flags one to one, so more than one can show at the same time.
                BtnUnitArtillery.transform.Find("Firing").gameObject.SetActive(_selectedArtilleryUnit.Firing);
                BtnUnitArtillery.transform.Find("Unable").gameObject.SetActive(_selectedArtilleryUnit.Unable);
                BtnUnitArtillery.transform.Find("Reloading").gameObject.SetActive(_selectedArtilleryUnit.Reloading);
                BtnUnitArtillery.transform.Find("Used").gameObject.SetActive(_selectedArtilleryUnit.Used);
            }
            else
            {
                BtnUnitArtillery.gameObject.SetActive(false);
                _selectedArtilleryUnit = null;
            }

            // The minefield button needs a nonzero daily removal allowance for the player's side
            // and exactly one selected stack.
            if (ScenarioData.DailyMineRemovals(ScenarioData.IsPlayerAxis) > 0 && selectedStacks.Count == 1)     // minefield clearing available
            {
                BtnUnitMinefield.gameObject.SetActive(true);
                BtnUnitMinefield.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text =
                    ScenarioData.CurrentMineRemovals(ScenarioData.IsPlayerAxis).ToString();
                // The button stays clickable when no removals are left but the stack is already
                // removing, so that removal can still be stopped. For example, with 0 removals
                // left and removal in progress, a click calls StopRemoval.
                BtnUnitMinefield.interactable = ScenarioData.CurrentMineRemovals(ScenarioData.IsPlayerAxis) > 0 || selectedStacks[0].IsRemovingMinefield();
                BtnUnitMinefield.transform.Find("Active").gameObject.SetActive(selectedStacks[0].IsRemovingMinefield());
            }
                
            else
                BtnUnitMinefield.gameObject.SetActive(false);

            // Bridge actions follow the same rules as minefields: a daily allowance above zero and
            // exactly one selected stack.
            if (ScenarioData.DailyBridgeActions(ScenarioData.IsPlayerAxis) > 0 && selectedStacks.Count == 1)     // bridge building / removal available
            {
                BtnUnitBridge.gameObject.SetActive(true);
                // Actions left, followed by the bridges available in parentheses. For example, 2
                // actions and 3 bridges give "2(3)".
                BtnUnitBridge.transform.Find("Available").GetComponent<TMPro.TextMeshProUGUI>().text =
                    ScenarioData.CurrentBridgeActions(ScenarioData.IsPlayerAxis).ToString() + "(" + ScenarioData.AvailableBridge(ScenarioData.IsPlayerAxis) + ")";
                // As with minefields, an action already in progress keeps the button clickable so
                // it can be stopped.
                BtnUnitBridge.interactable = ScenarioData.CurrentBridgeActions(ScenarioData.IsPlayerAxis) > 0 || selectedStacks[0].IsRemovingBuildingBridge();
                BtnUnitBridge.transform.Find("Active").gameObject.SetActive(selectedStacks[0].IsRemovingBuildingBridge());
            }
            else
                BtnUnitBridge.gameObject.SetActive(false);

            // Rout is offered only for a single selected stack that is currently routing.
            BtnUnitRout.gameObject.SetActive(selectedStacks.Count == 1 && selectedStacks[0].InRout);

        }
        // PANEL AIRFIELD (AIR MISSIONS)
        else if (GameGlobal.State == GameState.Battle && selectedObj is Airfield && ((Airfield)selectedObj).IsAxis == ScenarioData.IsPlayerAxis)
        {
            PanelBattlePrep.gameObject.SetActive(false);
            PanelUnit.gameObject.SetActive(false);
            // Like the unit panel, the airfield panel is hidden during an active WeGo turn while
            // this branch is still chosen.
            PanelAirfield.gameObject.SetActive(!ScenarioData.WeGoTurnActive);
            PanelScenarioEditor.gameObject.SetActive(false);

            // All three mission buttons require at least one selected air unit, weather other than
            // Sandstorm, and the first selected unit being Ready; only that first unit's readiness
            // is checked. Strike is also blocked when any recon unit is selected, and recon is
            // blocked when any bomber is selected. Ferry has no mix rule.
            BtnAirStrike.interactable = GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0 &&
                ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm &&
                GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].Ready && !GameGlobal.GameManager._panelInfo.HasSelectedRecon();
            BtnAirRecon.interactable = GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0 &&
                ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm &&
                GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].Ready && !GameGlobal.GameManager._panelInfo.HasSelectedBomber();
            BtnAirFerry.interactable = GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0 &&
                ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm &&
                GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].Ready;
            // Cancel is shown or hidden rather than disabled. It appears only while the first
            // selected unit is on a mission that exists and is not yet flying.
            BtnAirCancel.gameObject.SetActive(GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0 &&
                ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm &&
                GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].OnMission && GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].Mission != null &&
                !GameGlobal.GameManager._panelInfo.SelectedAirUnits[0].Mission.IsFlying);
        }
        // NO PANEL
        else if (GameGlobal.State == GameState.Battle)
        {
            // A battle selection that is neither an unlocked own stack nor an own airfield shows
            // no panel at all.
            PanelBattlePrep.gameObject.SetActive(false);
            PanelUnit.gameObject.SetActive(false);
            PanelAirfield.gameObject.SetActive(false);
            PanelScenarioEditor.gameObject.SetActive(false);
        }
        // PANEL SCENARIO EDITOR
        else if (GameGlobal.State == GameState.ScenarioEditor)
        {
            // In a state that matches none of the branches, no SetActive call runs, so the
            // sub-panels keep their previous visibility. The repositioning below still runs.
            PanelBattlePrep.gameObject.SetActive(false);
            PanelUnit.gameObject.SetActive(false);
            PanelAirfield.gameObject.SetActive(false);
            PanelScenarioEditor.gameObject.SetActive(true);

            // Duplicate and Delete need any selected stack or object. Split needs stacks, because
            // SplitStack only works on stacks.
            BtnScenarioDuplicate.interactable = selectedStacks.Count > 0 || selectedObj != null;
            BtnScenarioSplit.interactable = selectedStacks.Count > 0;
            BtnScenarioDelete.interactable = selectedStacks.Count > 0 || selectedObj != null;
            
            // SELECTED ORDER MODE IN SCENARIO EDITOR
            if (orderMode == OrderMode.BuildMinefieldAX)
                SelectButton(BtnScenarioMinefieldAX.gameObject);
            else if (orderMode == OrderMode.BuildMinefieldAL)
                SelectButton(BtnScenarioMinefieldAL.gameObject);
            else if (orderMode == OrderMode.BuildBox)
                SelectButton(BtnScenarioBox.gameObject);
        }
            

        // DECIDE L/R POSITION OF PANEL, BOTTOM-RIGHT
        float right = GetEdgeRight();
        // Runs on every refresh in every state and moves the panel only along x, keeping its
        // current y.
        RectTransform rt = GetComponent<RectTransform>();
        // The position is written only when it differs, so repeated refreshes leave the layout
        // alone when nothing moved.
        if (rt.anchoredPosition.x != right)
        {
            rt.anchoredPosition = new Vector2(right, rt.anchoredPosition.y);
        }
    }

    // GET EDGE RIGHT bottom-right
    private float GetEdgeRight()
    {
        // The left edge offset of the info panel, taken from offsetMin.x, times the UI scale. For
        // example, an offset of 300 at UIScale 1.5 places this panel at x = 450.
        RectTransform panel = GameGlobal.GameManager._panelInfo.transform.GetComponent<RectTransform>();
        return panel.offsetMin.x * GameGlobal.UIScale;
    }

    //============================================================================
    // PANEL UNIT

    // SPLIT
    public void BtnPrepSplit_Click() // available during BATTLEPREP too
    {
        // Unlike the unit handlers, the prep split has no WeGo check. Like most immediate commands
        // here, it clears the button highlight and resets the order mode to None afterwards.
        SplitStack(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }    
    // SET HQ
    public void BtnPrepHQ_Click() // available during BATTLEPREP too
    {
        // SetHQ forwards to the host when this client is not the host.
        SetHQ(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }

    // PLACE MINEFIELD (BATTLEPREP)
    public void BtnPrepMinefield_Click()
    {
        // The order mode depends on the player's side. UpdatePanel re-highlights this same button
        // for as long as the mode stays active.
        SelectButton(BtnPrepMinefield.gameObject);
        GameGlobal.GameManager.ChangeOrder(ScenarioData.IsPlayerAxis ? OrderMode.BuildMinefieldAX : OrderMode.BuildMinefieldAL);
    }
    // PLACE BOX (BATTLEPREP)
    public void BtnPrepBox_Click()
    {
        // Only enters the placement mode; the box itself is placed by a later map click.
        SelectButton(BtnPrepBox.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.BuildBox);
    }
    // PLACE SUPPLY DUMP (BATTLEPREP)
    public void BtnPrepSupply_Click()
    {
        // Like the box, the supply dump is placed by a later map click in this order mode.
        SelectButton(BtnPrepSupply.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.BuildSupplyDump);
    }

    // SPLIT
    public void BtnUnitSplit_Click() // available during BATTLEPREP too
    {
        // Every unit-panel handler starts with this WeGo guard, matching the hidden unit panel
        // during an active WeGo turn.
        if (ScenarioData.WeGoTurnActive)
            return; 
        SplitStack(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }
    // HALT
    public void BtnUnitHalt_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // OrderHalt applies the same fixed flag set to every selected stack.
        OrderHalt(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }
    // TARGET
    public void TglUnitTarget_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // The click clears DesignatedTarget on all selected stacks, whatever value the toggle has
        // just switched to.
        ToggleUnitTarget(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }
    // ARTILLERY STRIKE
    public void BtnUnitArtillery_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // With a single stack, each click advances to the next artillery unit after the current
        // one, passing the current unit as the third argument. It falls back to a lookup with
        // false when the first lookup returns null. Any other selection size only clears the
        // remembered unit.
        if (GameGlobal.GameManager.SelectedStacks.Count == 1)
        {            
            Stack stack = GameGlobal.GameManager.SelectedStacks[0];

            _selectedArtilleryUnit = ArtilleryManager.NextArtilleryUnit(stack, true, _selectedArtilleryUnit);
            if (_selectedArtilleryUnit == null)
                _selectedArtilleryUnit = ArtilleryManager.NextArtilleryUnit(stack, false, null);

            // A unit with no target enters ArtilleryStrike order mode and waits for a map click. A
            // unit that already has a target has its strike ended instead, which is the "click to
            // cancel" behavior described in the tooltip.
            if (_selectedArtilleryUnit.ArtilleryTargetName == null)
            {
                SelectButton(BtnUnitArtillery.gameObject);
                GameGlobal.GameManager.ChangeOrder(OrderMode.ArtilleryStrike);
            }
            else
            {
                ArtilleryManager.EndStrike(_selectedArtilleryUnit);
                SelectButton(null);
            }
        }
        else
        {
            _selectedArtilleryUnit = null;
        }
    }
    // MINEFIELD
    public void BtnUnitMinefield_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        if (GameGlobal.GameManager.SelectedStacks.Count == 1)
        {
            Stack stack = GameGlobal.GameManager.SelectedStacks[0];
            if (!stack.IsRemovingMinefield())
            {
                // The button can still be clicked with zero removals left while another stack is
                // removing, so this guard repeats the check before a new removal order starts.
                if (ScenarioData.CurrentMineRemovals(ScenarioData.IsPlayerAxis) <= 0) // if no mine removals left, button is unavailable
                    return;
                SelectButton(BtnUnitMinefield.gameObject);
                GameGlobal.GameManager.ChangeOrder(OrderMode.RemoveMinefield);
            }
            else
            {
                // A second click on a stack that is already removing stops the removal instead of
                // starting a new order.
                MinefieldManager.StopRemoval(stack);
                SelectButton(null);
            }
        }
    }
    // BRIDGE
    public void BtnUnitBridge_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        if (GameGlobal.GameManager.SelectedStacks.Count == 1)
        {
            Stack stack = GameGlobal.GameManager.SelectedStacks[0];
            // Mirrors the minefield handler. A stack with no bridge action in progress enters
            // RemoveBuildBridge mode if actions remain; otherwise the running action is stopped.
            if (!stack.IsRemovingBuildingBridge())
            {
                if (ScenarioData.CurrentBridgeActions(ScenarioData.IsPlayerAxis) <= 0) // if no bridge actions left, button is unavailable
                    return;
                SelectButton(BtnUnitBridge.gameObject);
                GameGlobal.GameManager.ChangeOrder(OrderMode.RemoveBuildBridge);
            }
            else
            {
                BridgeManager.StopAction(stack);
                SelectButton(null);
            }
        }
    }

    // ROUT
    public void BtnUnitRout_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // Rout runs immediately on the single selected stack. It changes neither the order mode
        // nor the highlight.
        if (GameGlobal.GameManager.SelectedStacks.Count == 1)
            AITacManager.ExecuteRout(GameGlobal.GameManager.SelectedStacks[0]);
    }

    // DETACH
    public void BtnUnitDetach_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // DetachUnit forwards to the host when this client is not the host.
        DetachUnit(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }

    // FIREMODE
    public void BtnUnitFireMode_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // ToggleFireMode forwards to the host when this client is not the host.
        ToggleFireMode(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }

    //============================================================================
    // PANEL AIRFIELD

    // AIR MISSION
    public void BtnAirStrike_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        // The strike is only armed here; the target comes from the next map click in
        // AirMissionStrike mode.
        SelectButton(BtnAirStrike.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.AirMissionStrike);

    }
    public void BtnAirRecon_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        SelectButton(BtnAirRecon.gameObject);
        // Recon is armed like the strike; the target comes from the next map click in
        // AirMissionRecon mode.
        GameGlobal.GameManager.ChangeOrder(OrderMode.AirMissionRecon);
    }
    public void BtnAirFerry_Click()
    {
        if (ScenarioData.WeGoTurnActive)
            return;
        SelectButton(BtnAirFerry.gameObject);
        // Ferry waits for the destination airfield to be chosen in AirMissionFerry mode.
        GameGlobal.GameManager.ChangeOrder(OrderMode.AirMissionFerry);
    }
    public void BtnAirCancel_Click()
    {
        // Cancel has no WeGo guard. It lands the mission of each selected air unit that has one
        // and skips units whose Mission is null.
        foreach (AirUnit unit in GameGlobal.GameManager._panelInfo.SelectedAirUnits)
        {
            AirMission m = unit.Mission;
            if (m != null)
                AirManager.LandAirMission(m);
        }
    }

    //============================================================================
    // PANEL SCENARIO EDITOR

    // SPLIT
    public void BtnScenarioSplit_Click()
    {
        // The editor split calls the same static SplitStack as the battle prep and unit splits,
        // without any WeGo check.
        SplitStack(GameGlobal.GameManager.SelectedStacks);
        SelectButton(null);
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
    }
    // EDIT
    public void BtnScenarioEdit_Click()
    {
        SelectButton(null);

        // The dialog is chosen by priority: a single stack with units opens the unit editor on its
        // first unit, then an objective, a supply source, an airfield with selected air units (air
        // unit editor), a bare airfield, and finally the scenario-wide dialog with no target. The
        // last argument is false here and true in the duplicate handler.
        if (GameGlobal.GameManager.SelectedStacks.Count == 1 && GameGlobal.GameManager.SelectedStacks[0].Units.Count > 0)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.UnitEditorDialog, GameGlobal.GameManager.SelectedStacks[0].Units[0], false);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Objective)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.ObjectiveEditorDialog, GameGlobal.GameManager.SelectedObject, false);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is SupplySource)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.SupplySourceEditorDialog, GameGlobal.GameManager.SelectedObject, false);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield && GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirUnitEditorDialog, GameGlobal.GameManager._panelInfo.SelectedAirUnits[0], false);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirfieldEditorDialog, GameGlobal.GameManager.SelectedObject, false);
        else
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.ScenarioEditorDialog, null, false);
    }
    // DUPLICATE
    public void BtnScenarioDuplicate_Click()
    {
        // Same priority chain as Edit, but with the duplicate flag true. It accepts any number of
        // stacks and uses the first one, leaves the highlight unchanged, and does nothing when no
        // case matches.
        if (GameGlobal.GameManager.SelectedStacks.Count > 0 && GameGlobal.GameManager.SelectedStacks[0].Units.Count > 0)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.UnitEditorDialog, GameGlobal.GameManager.SelectedStacks[0].Units[0], true);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Objective)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.ObjectiveEditorDialog, GameGlobal.GameManager.SelectedObject, true);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is SupplySource)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.SupplySourceEditorDialog, GameGlobal.GameManager.SelectedObject, true);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield && GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirUnitEditorDialog, GameGlobal.GameManager._panelInfo.SelectedAirUnits[0], true);
        else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirfieldEditorDialog, GameGlobal.GameManager.SelectedObject, true);
    }
    // NEW
    public void BtnScenarioNew_Click()
    {
        SelectButton(null);

        // With an airfield selected, the air unit editor opens on the airfield itself rather than
        // on an air unit; otherwise the menu editor opens with no target.
        if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirUnitEditorDialog, GameGlobal.GameManager.SelectedObject, false);
        else
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.MenuEditorDialog, null, false);
    }
    // MINEFIELD AX
    public void BtnScenarioMinefieldAX_Click()
    {
        // Each editor placement button pairs its highlight with its order mode, which UpdatePanel
        // restores from the order mode on each refresh.
        SelectButton(BtnScenarioMinefieldAX.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.BuildMinefieldAX);
    }
    // MINEFIELD AL
    public void BtnScenarioMinefieldAL_Click()
    {
        // Same pattern for the Allied minefield mode.
        SelectButton(BtnScenarioMinefieldAL.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.BuildMinefieldAL);
    }
    // BOX
    public void BtnScenarioBox_Click()
    {
        // Same pattern for box placement.
        SelectButton(BtnScenarioBox.gameObject);
        GameGlobal.GameManager.ChangeOrder(OrderMode.BuildBox);
    }
    // DELETE
    public void BtnScenarioDelete_Click()
    {
        // MessageDialog
        GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
        // The handler is subscribed before Show. The "ScenarioDelete" argument lets the handler
        // recognise the close of this particular dialog.
        GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to delete selected object?", "ScenarioDelete");
    }
    // SAVE
    public void BtnScenarioSave_Click()
    {
        SelectButton(null);
        
        // An invalid scenario stops the save before the save dialog opens.
        if (!ScenarioData.ValidateScenario(true))
            return;

        // The save dialog opens in custom-scenario mode with the current scenario name.
        GameGlobal.SaveLoadDialog.Show(DialogSaveType.SaveCustomScenario, ScenarioData.ScenarioName);
    }

    private void SelectButton(GameObject go)
    {
        // Passing null clears the selected UI object, which removes any button highlight.
        EventSystem.current.SetSelectedGameObject(go);
    }

    //======================================================================================
    // ACTION COMMANDS


    // SPLIT STACK
    public static void SplitStack(StackList stackList)
    {
        // Only stacks with an empty MovePath are split; stacks that have a path are skipped.
        foreach (Stack s in stackList)
        {
            if (s.MovePath.Count <= 0)
                s.SplitStack();
        }
    }

    // SET HQ
    public static void SetHQ(StackList stackList)
    {
        // A multiplayer client sends the request to the host and returns without changing anything
        // locally. The same pattern guards the detach, fire-mode and target commands.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_SetHQ(GameGlobal.Multiplayer_OpponentID, stackList);
            return;
        }
        // The HQ becomes the first unit of the first selected stack, and only when that stack
        // belongs to a group. Any other selected stacks are ignored.
        if (stackList.Count > 0 && stackList[0].Grp != null)
            stackList[0].Grp.HQUnit = stackList[0].Units[0];
    }
    // HALT
    public static void OrderHalt(StackList stackList)
    {
        // The same fixed set of six flags is passed for every stack.
        foreach (Stack s in stackList)
            s.OrderHalt(false, true, true, true, false, false);
    }

    // DETACH
    public static void DetachUnit(StackList stackList)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_DetachUnit(GameGlobal.Multiplayer_OpponentID, stackList);
            return;
        }
        if (stackList.Count > 0)
        {
            foreach (Stack s in stackList)
            {
                if (s.Units.Count > 0)
                {
                    // Only the first unit of each stack flips its detached state. UpdateData then
                    // refreshes the stack after the change.
                    s.Units[0].IsDetached = !s.Units[0].IsDetached;
                    s.UpdateData();
                }
            }
        }
    }

    // FIREMODE
    public static void ToggleFireMode(StackList stackList)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ToggleFireMode(GameGlobal.Multiplayer_OpponentID, stackList);
            return;
        }
        if (stackList.Count > 0)
        {
            foreach (Stack s in stackList)
            {
                if (s.Units.Count > 0)
                {
                    // Fire mode is toggled on the first unit of each stack only, followed by the
                    // same UpdateData refresh.
                    s.Units[0].ToggleFireMode();
                    s.UpdateData();
                }
            }
        }
    }
    
    // TARGET
    public static void ToggleUnitTarget(StackList stackList)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ToggleUnitTarget(GameGlobal.Multiplayer_OpponentID, stackList);
            return;
        }
        if (stackList.Count > 0)
        {            
            // Every selected stack loses its designated target; nothing here sets a target.
            foreach (Stack s in stackList)
                s.DesignatedTarget = null;
        }
    }

    // DIALOGS

    // Delete => Message Dialog
    private void MessageDialog_OnPanelClosed(DialogMessageButton button)
    {
        // Unsubscribing first means one Show produces at most one handler call, whichever button
        // closed the dialog.
        GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;
        if (GameGlobal.MessageDialog.Argument == "ScenarioDelete")
        {
            SelectButton(null);

            // Only OK deletes; Cancel only clears the button highlight.
            if (button == DialogMessageButton.OK)
                EditorBase.DeleteSelected();
        }
    }
}
