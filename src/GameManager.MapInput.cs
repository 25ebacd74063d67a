using System;
using System.Collections.Generic;
using System.Linq;
using HexMap;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The player's input on the map: the hovered hex, selection by clicks and by the group and
/// airfield buttons, the order given with the command panel and its target, the order hotkeys,
/// and the battle preparation's placements (also carried out for the other player's messages).
/// </summary>
public partial class GameManager : MonoBehaviour
{
    #region Map input

    // The hex grid's visibility while the peek hotkey is not held (-1: no peek running).
    private int _hexGridBeforePeek = -1;

    /// <summary>
    /// Each frame after the hotkeys: the hovered hex, the order hotkeys and the mouse buttons on
    /// the map, the strike target under the mouse, the cursor and the button highlights.
    /// </summary>
    private void CheckMapInput()
    {
        if (_battleEnded || GameGlobal.LandMap == null)
        {
            return;
        }
        if (GameGlobal.IsDialogVisible())
        {
            _hoverHexCoordinates = GameGlobal.NullHex;
            return;
        }

        _hoverHexCoordinates = IsMouseOverPanel() ? GameGlobal.NullHex : MouseHex();
        CheckPeekHexGrid();
        CheckOrderHotkeys();

        if (!_hoverHexCoordinates.Equals(GameGlobal.NullHex))
        {
            if (Input.GetMouseButtonDown(0))
            {
                LeftClick(_hoverHexCoordinates);
            }
            else if (Input.GetMouseButtonDown(1))
            {
                RightClick(_hoverHexCoordinates);
            }
        }

        // The strike previews (PanelCombat) read the target under the mouse.
        _orderTarget = _orderMode == OrderMode.ArtilleryStrike || _orderMode == OrderMode.AirMissionStrike ? EnemyStackInHex(_hoverHexCoordinates) : null;

        GameGlobal.SetCursor(_orderMode != OrderMode.None ? CursorType.Target
            : IsRoadMoveHeld() && SelectedStacks.Count > 0 && GameGlobal.State == GameState.Battle ? CursorType.Road : CursorType.Default);
        if (GameGlobal.State != GameState.ScenarioEditor)
        {
            _panelGroups.UpdateButtonSelect(GetSelectedHoverStacks(), SelectedStacks);
            _panelAirfields.UpdateButtonSelect(GetSelectedHoverObject() as Airfield, SelectedObject as Airfield);
        }
    }

    // The map hex under the mouse, through the camera as the engine draws the map; NullHex off
    // the map.
    private static HexCoordinates MouseHex()
    {
        Vector3 world = GameGlobal.Camera.ScreenToWorldPoint(Input.mousePosition);
        HexCoordinates hex = Util.Hex(world);
        return GameGlobal.LandMap.IsInBounds(hex) ? hex : GameGlobal.NullHex;
    }

    // A click on a panel is the panel's, not the map's.
    private bool IsMouseOverPanel()
    {
        Vector3 point = Input.mousePosition;
        return _panelInfo.InsidePanel(point) || _panelCommand.InsidePanel(point) || _panelCombat.InsidePanel(point)
            || _panelMinimap.InsidePanel(point) || _panelView.InsidePanel(point) || _panelGroups.InsidePanel(point)
            || _panelAirfields.InsidePanel(point) || _panelNotification.InsidePanel(point) || _panelChat.InsidePanel(point)
            || _panelStartDay.InsidePanel(point);
    }

    private static bool IsRoadMoveHeld()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    private static bool IsAddToSelectionHeld()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    // While the peek key is held the hex grid shows fully; on release it returns as it was.
    private void CheckPeekHexGrid()
    {
        bool held = Util.CheckHotkey(GameGlobal.Hotkey_PeekHexGrid);
        if (held && _hexGridBeforePeek < 0)
        {
            _hexGridBeforePeek = GameGlobal.HexGridVisibility;
            GameGlobal.HexGridVisibility = 4;
            MapManager.UpdateHexGridVisibility();
        }
        else if (!held && _hexGridBeforePeek >= 0)
        {
            GameGlobal.HexGridVisibility = _hexGridBeforePeek;
            _hexGridBeforePeek = -1;
            MapManager.UpdateHexGridVisibility();
        }
    }

    // The command panel's hotkeys press its buttons where the panel shows them usable; S and T
    // belong to the unit panel with stacks selected and to the air panel with an airfield.
    private void CheckOrderHotkeys()
    {
        PanelCommand panel = _panelCommand;
        if (panel.PanelUnit.gameObject.activeInHierarchy && SelectedStacks.Count > 0)
        {
            if (Util.CheckHotkeyDown(GameGlobal.Hotkey_UnitHalt) && IsUsable(panel.BtnUnitHalt))
            {
                panel.BtnUnitHalt_Click();
            }
            else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_UnitSplit) && IsUsable(panel.BtnUnitSplit))
            {
                panel.BtnUnitSplit_Click();
            }
            else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_UnitTarget) && panel.TglUnitTarget.gameObject.activeInHierarchy)
            {
                panel.TglUnitTarget_Click();
            }
            else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_UnitArtilleryStrike) && IsUsable(panel.BtnUnitArtillery))
            {
                panel.BtnUnitArtillery_Click();
            }
        }
        else if (panel.PanelAirfield.gameObject.activeInHierarchy)
        {
            if (Util.CheckHotkeyDown(GameGlobal.Hotkey_AirStrike) && IsUsable(panel.BtnAirStrike))
            {
                panel.BtnAirStrike_Click();
            }
            else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_AirRecon) && IsUsable(panel.BtnAirRecon))
            {
                panel.BtnAirRecon_Click();
            }
            else if (Util.CheckHotkeyDown(GameGlobal.Hotkey_AirFerry) && IsUsable(panel.BtnAirFerry))
            {
                panel.BtnAirFerry_Click();
            }
        }
        else if (panel.PanelBattlePrep.gameObject.activeInHierarchy && Util.CheckHotkeyDown(GameGlobal.Hotkey_UnitSplit) && IsUsable(panel.BtnPrepSplit))
        {
            panel.BtnPrepSplit_Click();
        }
    }

    private static bool IsUsable(UnityEngine.UI.Button button)
    {
        return button.gameObject.activeInHierarchy && button.interactable;
    }

    #endregion

    #region Selection

    // Left click: the order's target when an order is being given, else a selection.
    private void LeftClick(HexCoordinates hex)
    {
        if (_orderMode != OrderMode.None)
        {
            ExecuteOrder(hex);
            return;
        }

        Stack current = SelectedStacks.Count == 1 ? SelectedStacks[0] : null;
        // Again on the same hex: the next stack there.
        Stack stack = Util.NextStackInHex(null, hex, true, current != null && current.InHex(hex) ? current : null);
        if (stack != null && IsAddToSelectionHeld() && SelectedStacks.Count > 0 && stack.IsAxis == SelectedStacks[0].IsAxis)
        {
            StackList stacks = new StackList(SelectedStacks);
            if (stacks.Contains(stack))
            {
                stacks.Remove(stack);
            }
            else
            {
                stacks.Add(stack);
            }
            SetSelected(stacks, null);
        }
        else if (stack != null)
        {
            SetSelected(new StackList { stack }, null);
        }
        else
        {
            SetSelected(new StackList(), (object)ScenarioData.Airfields.InHex(hex) ?? (object)ScenarioData.Objectives.InHex(hex.Col, hex.Row) ?? ScenarioData.SupplySources.InHex(hex.Col, hex.Row));
        }
    }

    /// <summary>
    /// Selects the airfield (its button on PanelAirfields): PanelInfo shows its air units and
    /// PanelCommand the air missions.
    /// </summary>
    public void SetSelected(Airfield airfield)
    {
        SetSelected(new StackList(), airfield);
    }

    /// <summary>
    /// Selects the group's stacks (its button on PanelGroups); the group's button pressed again
    /// with the group selected centres the camera on it.
    /// </summary>
    public void SetSelected(Group group)
    {
        if (group == null)
        {
            return;
        }
        StackList stacks = new StackList(group.Stacks.Where(x => ScenarioData.Stacks.Contains(x)).ToList());
        if (stacks.Count > 0 && SelectedStacks.Count == stacks.Count && stacks.All(x => SelectedStacks.Contains(x)))
        {
            Vector3 centre = Util.GetCentroid(stacks).Position;
            GameGlobal.CameraController.JumpToPosition(centre.x, centre.y);
        }
        SetSelected(stacks, null);
    }

    // The one place the selection changes: the markers follow it and a pending order ends.
    private void SetSelected(StackList stacks, object selectedObject)
    {
        foreach (Stack stack in SelectedStacks)
        {
            if (stack != null && !stacks.Contains(stack))
            {
                stack.ShowSelect(false);
            }
        }
        foreach (Stack stack in stacks)
        {
            stack.ShowSelect(true);
        }
        ShowSelect(SelectedObject, false);
        ShowSelect(selectedObject, true);
        SelectedStacks = stacks;
        SelectedObject = selectedObject;
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
        ChangeOrder(OrderMode.None);
    }

    // An objective's or a supply source's marker follows the selection as a stack's does.
    private static void ShowSelect(object selectedObject, bool show)
    {
        if (selectedObject is Objective objective && objective != null)
        {
            objective.ShowSelect(show);
        }
        else if (selectedObject is SupplySource supplySource && supplySource != null)
        {
            supplySource.ShowSelect(show);
        }
    }

    /// <summary>
    /// Sets the order being given; the cursor shows whether a map click will pick a target. Any
    /// order ends the one given before it.
    /// </summary>
    public void ChangeOrder(OrderMode orderMode)
    {
        _orderMode = orderMode;
        _orderTarget = null;
        GameGlobal.SetCursor(orderMode == OrderMode.None ? CursorType.Default : CursorType.Target);
    }

    /// <summary>
    /// The selected stacks, or the stacks under the mouse when nothing is selected.
    /// </summary>
    public StackList GetSelectedHoverStacks()
    {
        // NullHex: the mouse is over no hex (nor is the map built yet while a game loads).
        if (SelectedStacks.Count > 0 || SelectedObject != null || _hoverHexCoordinates.Equals(GameGlobal.NullHex))
        {
            return SelectedStacks;
        }
        return GameGlobal.GetStacksInHex(_hoverHexCoordinates, null, true) ?? new StackList();
    }

    /// <summary>
    /// The selected map object, or the one under the mouse when nothing is selected.
    /// </summary>
    public object GetSelectedHoverObject()
    {
        if (SelectedObject != null || SelectedStacks.Count > 0 || _hoverHexCoordinates.Equals(GameGlobal.NullHex))
        {
            return SelectedObject;
        }
        int col = _hoverHexCoordinates.Col;
        int row = _hoverHexCoordinates.Row;
        return (object)ScenarioData.Airfields.InHex(col, row) ?? (object)ScenarioData.Objectives.InHex(col, row) ?? ScenarioData.SupplySources.InHex(col, row);
    }

    // The player's own stacks that take orders: none while a WeGo turn runs or of a locked group.
    private StackList OrderableStacks()
    {
        if (SelectedStacks.Count == 0 || SelectedStacks[0].IsAxis != ScenarioData.IsPlayerAxis || SelectedStacks.IsLocked() || ScenarioData.WeGoTurnActive)
        {
            return new StackList();
        }
        return SelectedStacks;
    }

    // A stack of the other side in the hex that the player sees.
    private static Stack EnemyStackInHex(HexCoordinates hex)
    {
        if (hex.Equals(GameGlobal.NullHex))
        {
            return null;
        }
        StackList stacks = GameGlobal.GetStacksInHex(hex, null, true);
        return stacks == null ? null : stacks.FirstOrDefault(x => x.IsAxis != ScenarioData.IsPlayerAxis && x.Units.Count > 0);
    }

    #endregion

    #region Orders

    // Right click: cancels an order being given; else moves the selected stacks there, fights the
    // enemy there, or in battle preparation places the stack there.
    private void RightClick(HexCoordinates hex)
    {
        if (_orderMode != OrderMode.None)
        {
            EventSystem.current.SetSelectedGameObject(null);
            ChangeOrder(OrderMode.None);
            return;
        }

        StackList stacks = OrderableStacks();
        if (stacks.Count == 0)
        {
            return;
        }

        if (GameGlobal.State == GameState.BattlePrep)
        {
            PlaceStack(stacks[0], hex);
        }
        else if (GameGlobal.State == GameState.Battle)
        {
            Stack enemy = EnemyStackInHex(hex);
            if (enemy != null && stacks.Any(x => Util.IsHexAdjacent(x.HexCoord, hex)))
            {
                DesignateTarget(stacks, enemy);
            }
            else
            {
                OrderMove(stacks, hex);
            }
        }
    }

    // Battle preparation: a stack of the first day stands anywhere free in its side's starting
    // area.
    private static void PlaceStack(Stack stack, HexCoordinates hex)
    {
        if (!ScenarioData.IsGameStart() || stack.InHex(hex) || !IsInStartingArea(stack.IsAxis, hex) || !Util.IsPassable(stack.IsAxis, hex))
        {
            return;
        }
        StackList stacksInHex = GameGlobal.GetStacksInHex(hex);
        if (stacksInHex != null && stacksInHex.Any(x => x.IsAxis != stack.IsAxis))
        {
            return;
        }
        TranslateStackPosition(stack, hex, true);
    }

    private static bool IsInStartingArea(bool isAxis, HexCoordinates hex)
    {
        return ScenarioData.StartingAreas.Any(x => x.IsAxis == isAxis && Util.IsInPoly(hex.Col, hex.Row, x.Poly));
    }

    // One stack gets its path; several move as a formation (a road column with the road-move
    // key). An impassable destination is refused; the stack's own checks refuse the rest.
    private static void OrderMove(StackList stacks, HexCoordinates hex)
    {
        if (!Util.IsPassable(stacks[0].IsAxis, hex))
        {
            return;
        }
        bool roadMove = IsRoadMoveHeld();
        if (stacks.Count == 1)
        {
            stacks[0].OrderMove(hex, null, true, true, roadMove, true, false, false);
        }
        else
        {
            AIFormation.CreateDefaultFormation(stacks[0].IsAxis, roadMove ? AIFormationType.Road : AIFormationType.Default, stacks, hex);
        }
    }

    // The adjacent selected stacks fire at the enemy stack first (TglUnitTarget clears it).
    private static void DesignateTarget(StackList stacks, Stack target)
    {
        foreach (Stack stack in stacks.Where(x => Util.IsHexAdjacent(x.HexCoord, target.HexCoord)).ToList())
        {
            if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
            {
                NetworkMessage.Send_DesignatedTarget(GameGlobal.Multiplayer_OpponentID, stack, target);
                continue;
            }
            stack.DesignatedTarget = target;
            CombatManager.DoCombat_Reset(stack);
            CombatManager.DoCombat_Attacker(stack, false);
        }
    }

    // The target click of the order being given. A target the order cannot take is refused and
    // the order waits for another click; a taken one ends the order.
    private void ExecuteOrder(HexCoordinates hex)
    {
        bool done;
        switch (_orderMode)
        {
            case OrderMode.ArtilleryStrike:
                done = OrderArtilleryStrike(hex);
                break;
            case OrderMode.AirMissionStrike:
            case OrderMode.AirMissionRecon:
            case OrderMode.AirMissionFerry:
                done = OrderAirMission(hex);
                break;
            case OrderMode.RemoveMinefield:
                done = OrderEngineers(hex, true);
                break;
            case OrderMode.RemoveBuildBridge:
                done = OrderEngineers(hex, false);
                break;
            case OrderMode.BuildMinefieldAX:
            case OrderMode.BuildMinefieldAL:
            case OrderMode.BuildBox:
            case OrderMode.BuildSupplyDump:
                // Placements go on until the order is cancelled.
                OrderPlacement(hex);
                done = false;
                break;
            default:
                done = true;
                break;
        }
        if (done)
        {
            EventSystem.current.SetSelectedGameObject(null);
            ChangeOrder(OrderMode.None);
        }
    }

    // The artillery unit PanelCommand chose fires at a seen enemy stack within its range.
    private bool OrderArtilleryStrike(HexCoordinates hex)
    {
        Unit artillery = _panelCommand._selectedArtilleryUnit;
        Stack target = EnemyStackInHex(hex);
        if (artillery == null || target == null || ScenarioData.WeGoTurnActive || Util.HexOffsetDistance(artillery.Hex, hex) > artillery.Range)
        {
            return false;
        }
        ArtilleryManager.ExecuteStrike(artillery, target);
        return true;
    }

    // The air units selected at the selected airfield fly to a seen enemy stack (strike), a hex
    // (recon), both within their combat radius, or to another own airfield with room (ferry).
    private bool OrderAirMission(HexCoordinates hex)
    {
        Airfield airfield = SelectedObject as Airfield;
        List<AirUnit> airUnits = _panelInfo.SelectedAirUnits.ToList();
        if (airfield == null || airUnits.Count == 0 || ScenarioData.WeGoTurnActive)
        {
            return false;
        }
        bool inRadius = Util.HexOffsetDistance(airfield.Hex, hex) <= _panelInfo.GetCombatRadius();

        if (_orderMode == OrderMode.AirMissionStrike)
        {
            Stack target = EnemyStackInHex(hex);
            if (target == null || !inRadius)
            {
                return false;
            }
            AirManager.CreateMission(airUnits, airfield.AirfieldId, AirMissionType.Strike, target.Units[0].UnitName, GameGlobal.NullHex, -1, ScenarioData.GameTime);
        }
        else if (_orderMode == OrderMode.AirMissionRecon)
        {
            if (!inRadius)
            {
                return false;
            }
            AirManager.CreateMission(airUnits, airfield.AirfieldId, AirMissionType.Recon, null, hex, -1, ScenarioData.GameTime);
        }
        else
        {
            Airfield ferryAirfield = ScenarioData.Airfields.InHex(hex);
            if (ferryAirfield == null || ferryAirfield == airfield || ferryAirfield.IsAxis != airfield.IsAxis
                || ferryAirfield.GetUnitCount() + airUnits.Count > AirManager.AirfieldCapacity)
            {
                return false;
            }
            AirManager.CreateMission(airUnits, airfield.AirfieldId, AirMissionType.Ferry, null, GameGlobal.NullHex, ferryAirfield.AirfieldId, ScenarioData.GameTime);
        }
        _panelInfo.ClearPanelAirfield();
        return true;
    }

    // The selected stack clears the minefield in or next to its hex, or builds a bridge over the
    // river next to it or removes the bridge there.
    private bool OrderEngineers(HexCoordinates hex, bool minefield)
    {
        StackList stacks = OrderableStacks();
        if (stacks.Count != 1 || !Util.IsHexAdjacent(stacks[0].HexCoord, hex, true))
        {
            return false;
        }
        if (minefield)
        {
            if (ScenarioData.Minefields.InHex(hex) == null)
            {
                return false;
            }
            MinefieldManager.StartRemoval(stacks[0], hex);
        }
        else
        {
            // A bridge spans a river: elsewhere there is nothing to build it over.
            if (ScenarioData.Bridges.InHex(hex) == null && !GameGlobal.LandMap.GetTileAt(hex).name.Contains("River"))
            {
                return false;
            }
            BridgeManager.StartAction(stacks[0], hex);
        }
        return true;
    }

    // Battle preparation's placements: the click takes away what stands in the hex, or places a
    // new one there.
    private static void OrderPlacement(HexCoordinates hex)
    {
        OrderMode orderMode = GameGlobal.GameManager._orderMode;
        bool isAxis = GameGlobal.State == GameState.ScenarioEditor ? orderMode != OrderMode.BuildMinefieldAL : ScenarioData.IsPlayerAxis;
        if (orderMode == OrderMode.BuildMinefieldAX || orderMode == OrderMode.BuildMinefieldAL)
        {
            if (ScenarioData.Minefields.InHex(hex) != null)
            {
                RemoveMinefield(isAxis, hex);
            }
            else
            {
                CreateMinefieldInitial(isAxis, hex);
            }
        }
        else if (orderMode == OrderMode.BuildBox)
        {
            if (ScenarioData.Boxes.InHex(hex.Col, hex.Row) != null)
            {
                RemoveBox(isAxis, hex);
            }
            else
            {
                CreateBox(isAxis, hex);
            }
        }
        else if (ScenarioData.SupplySources.InHex(hex.Col, hex.Row) != null)
        {
            RemoveSupplySource(isAxis, hex);
        }
        else
        {
            CreateSupplySource(isAxis, hex);
        }
    }

    /// <summary>
    /// Places a stack on a hex at once, without a move order (battle preparation, the AI's
    /// set-up, the other player's placements). allowJoining joins it with a friendly stack there.
    /// fromNetwork is true when the call carries out a message from the other player, so it is
    /// not sent back.
    /// </summary>
    public static void TranslateStackPosition(Stack stack, HexCoordinates targetHex, bool allowJoining, Vector3? targetPosition = null, bool fromNetwork = false)
    {
        if (stack == null)
        {
            return;
        }
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost && !fromNetwork)
        {
            NetworkMessage.Send_TranslateStackPosition(GameGlobal.Multiplayer_OpponentID, stack, targetHex, allowJoining);
            return;
        }
        Message_TranslateStackPosition message = new Message_TranslateStackPosition { StackId = stack.StackId, TargetHex = targetHex, AllowJoining = allowJoining };
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackTranslatePosition, stack.StackId, JsonUtility.ToJson(message));

        HexCoordinates oldHex = stack.HexCoord;
        stack.MovePath.Clear();
        stack.MovePathHex.Clear();
        stack.PlannedPath.Clear();
        stack.PlannedPathHex.Clear();
        stack.MoveProgress = 0f;
        stack.SetPosition(targetHex.Col, targetHex.Row, true);
        if (targetPosition.HasValue)
        {
            stack.transform.position = targetPosition.Value;
        }

        UnitModel.ResetModelsCountersInHex(oldHex, false, false, true);
        UnitModel.ResetModelsCountersInHex(targetHex, false, false, true);
        if (allowJoining)
        {
            Stack.JoinStacks(targetHex);
        }
        // Battle preparation shows the starting areas, the battle what each side sees.
        if (GameGlobal.State == GameState.Battle)
        {
            FOWManager.UpdateLOS();
        }
    }

    /// <summary>
    /// Steps the side's default fire mode (that of units left at Default): fire always, fire at
    /// active enemies, hold fire.
    /// </summary>
    public static void ToggleDefaultFireMode(bool isAxis)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ToggleDefaultFireMode(GameGlobal.Multiplayer_OpponentID, isAxis);
            return;
        }
        FireModeType mode = ScenarioData.DefaultFireMode(isAxis);
        FireModeType next = mode == FireModeType.FireAlways ? FireModeType.FireActive : mode == FireModeType.FireActive ? FireModeType.HoldFire : FireModeType.FireAlways;
        if (isAxis)
        {
            ScenarioData.DefaultFireModeAX = next;
        }
        else
        {
            ScenarioData.DefaultFireModeAL = next;
        }
        if (isAxis == ScenarioData.IsPlayerAxis)
        {
            PanelNotification.AddNotification(NotificationType.GameInfo, null, false, "Default Fire Mode: " + PanelMinimap.GetDefaultFireModeString(isAxis), GameGlobal.NullHex);
            GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
        }
    }

    #endregion

    #region Battle preparation

    // Battle preparation of a game (not the editor) counts placements against the scenario's
    // allowances and keeps them to the side's starting area.
    private static bool IsCountedPlacement()
    {
        return GameGlobal.State != GameState.ScenarioEditor;
    }

    private static bool CanPlace(bool isAxis, HexCoordinates hex)
    {
        if (!IsCountedPlacement())
        {
            return true;
        }
        return GameGlobal.State == GameState.BattlePrep && ScenarioData.IsGameStart() && IsInStartingArea(isAxis, hex) && Util.IsPassable(isAxis, hex);
    }

    /// <summary>
    /// A box for the side's stack in the hex, from the side's allowance.
    /// </summary>
    public static void CreateBox(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_CreateBox(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        StackList stacks = GameGlobal.GetStacksInHex(hex);
        if (!CanPlace(isAxis, hex) || ScenarioData.Boxes.InHex(hex.Col, hex.Row) != null || stacks == null || !stacks.Any(x => x.IsAxis == isAxis)
            || (IsCountedPlacement() && ScenarioData.AvailableBox(isAxis) <= 0))
        {
            return;
        }
        Box.Create(ScenarioData.NextBoxId++, ScenarioData.ScenarioMap, hex.Col, hex.Row, isAxis, false);
        if (IsCountedPlacement())
        {
            ScenarioData.UpdateAvailableBox(-1, isAxis);
        }
    }

    /// <summary>
    /// Takes back the side's box in the hex, returning it to the allowance.
    /// </summary>
    public static void RemoveBox(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_RemoveBox(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        Box box = ScenarioData.Boxes.InHex(hex.Col, hex.Row);
        if (box == null || (IsCountedPlacement() && (box.CreatedByAxis != isAxis || !CanPlace(isAxis, hex))))
        {
            return;
        }
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_BoxDelete, box.BoxId);
        Box.DestroyBox(box);
        if (IsCountedPlacement())
        {
            ScenarioData.UpdateAvailableBox(1, isAxis);
        }
    }

    /// <summary>
    /// A supply dump of the side in the hex, from the side's allowance.
    /// </summary>
    public static void CreateSupplySource(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_CreateSupplySource(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        if (!CanPlace(isAxis, hex) || ScenarioData.SupplySources.InHex(hex.Col, hex.Row) != null
            || (IsCountedPlacement() && ScenarioData.AvailableSupplyDump(isAxis) <= 0))
        {
            return;
        }
        SupplySource.Create(ScenarioData.NextSupplySourceId++, "Supply Dump", isAxis, false, false, ScenarioData.ScenarioMap, 0, 0, hex.Col, hex.Row);
        if (IsCountedPlacement())
        {
            ScenarioData.UpdateAvailableSupplyDump(-1, isAxis);
        }
    }

    /// <summary>
    /// Takes back the side's supply dump in the hex (not an entry source), returning it to the
    /// allowance.
    /// </summary>
    public static void RemoveSupplySource(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_RemoveSupplySource(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        SupplySource supplySource = ScenarioData.SupplySources.InHex(hex.Col, hex.Row);
        if (supplySource == null || (IsCountedPlacement() && (supplySource.IsAxis != isAxis || supplySource.IsEntry || !CanPlace(isAxis, hex))))
        {
            return;
        }
        SupplySource.DestroySupplySource(supplySource);
        if (IsCountedPlacement())
        {
            ScenarioData.UpdateAvailableSupplyDump(1, isAxis);
        }
    }

    /// <summary>
    /// A minefield of the side laid before the battle, from the side's allowance.
    /// </summary>
    public static void CreateMinefieldInitial(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_CreateMinefieldInitial(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        StackList stacks = GameGlobal.GetStacksInHex(hex);
        if (!CanPlace(isAxis, hex) || ScenarioData.Minefields.InHex(hex) != null || (stacks != null && IsCountedPlacement())
            || (IsCountedPlacement() && ScenarioData.AvailableMinefield(isAxis) <= 0))
        {
            return;
        }
        Minefield.Create(ScenarioData.NextMinefieldId++, ScenarioData.ScenarioMap, hex.Col, hex.Row, isAxis, 100f, false);
        if (IsCountedPlacement())
        {
            if (isAxis)
            {
                ScenarioData.AvailableMinefieldAX--;
            }
            else
            {
                ScenarioData.AvailableMinefieldAL--;
            }
        }
        // The path finders weigh the new minefield.
        GameGlobal.InitMapsPathfinders();
    }

    /// <summary>
    /// Before the battle: the side takes back its own minefield (returned to the allowance) or
    /// clears one of the enemy's with an initial removal.
    /// </summary>
    public static void RemoveMinefield(bool isAxis, HexCoordinates hex)
    {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_RemoveMinefield(GameGlobal.Multiplayer_OpponentID, isAxis, hex);
            return;
        }
        Minefield minefield = ScenarioData.Minefields.InHex(hex);
        if (minefield == null || (IsCountedPlacement() && (GameGlobal.State != GameState.BattlePrep || !ScenarioData.IsGameStart())))
        {
            return;
        }
        if (IsCountedPlacement())
        {
            if (minefield.IsAxis == isAxis)
            {
                if (!IsInStartingArea(isAxis, hex))
                {
                    return;
                }
                if (isAxis)
                {
                    ScenarioData.AvailableMinefieldAX++;
                }
                else
                {
                    ScenarioData.AvailableMinefieldAL++;
                }
            }
            else if (ScenarioData.InitialMinefieldRemovals(isAxis) <= 0)
            {
                return;
            }
            else if (isAxis)
            {
                ScenarioData.InitialMinefieldRemovalsAX--;
            }
            else
            {
                ScenarioData.InitialMinefieldRemovalsAL--;
            }
        }
        // The message goes before the minefield is destroyed, while its id is still valid.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_MinefieldDelete, minefield.MinefieldId, "true");
        Minefield.DestroyMinefield(minefield, true);
    }

    #endregion
}
