/*
 * Dialog for the scenario-wide settings held in ScenarioData: name, flags, start and end dates,
 * briefing texts, map border hexes and per-side mine, bridge and fuel values. The inputs are
 * spread over Panel and Panel2, which Initialize joins into one tab order and annotates with
 * tooltips. ShowDialog copies ScenarioData into the inputs; ButtonSave_Click runs ValidateData,
 * then writes every value back, resets the game clock and running counters, rebuilds the map when
 * a border hex changed, and reinitialises fog of war and the AI HUD. The starting-area button
 * opens a separate dialog without closing this one.
 */
using HexMap;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorScenario : EditorBase
{
    void Update()
    {
        CheckTabNavigation();
    }
    /// <summary>
    /// Controls from both panels go into a single list, so Tab moves from the last Panel field into
    /// Panel2's border fields and on to AxisFuel.
    /// </summary>
    public void Initialize()
    {
        List<Selectable> tabOrder = new List<Selectable>();
        AddTabInput(tabOrder, GetPanel().Find("ScenarioName"));
        AddTabToggle(tabOrder, GetPanel().Find("IsHistorical"));
        AddTabToggle(tabOrder, GetPanel().Find("AxisOffensive"));
        AddTabInput(tabOrder, GetPanel().Find("GameStartTime"));
        AddTabInput(tabOrder, GetPanel().Find("GameEndTime"));
        AddTabInput(tabOrder, GetPanel().Find("Description"));
        AddTabInput(tabOrder, GetPanel().Find("OrdersAX"));
        AddTabInput(tabOrder, GetPanel().Find("OrdersAL"));
        AddTabInput(tabOrder, GetPanel2().Find("Border1Col"));
        AddTabInput(tabOrder, GetPanel2().Find("Border1Row"));
        AddTabInput(tabOrder, GetPanel2().Find("Border2Col"));
        AddTabInput(tabOrder, GetPanel2().Find("Border2Row"));
        AddTabInput(tabOrder, GetPanel2().Find("InitialMinefieldRemovalsAX"));
        AddTabInput(tabOrder, GetPanel2().Find("InitialMinefieldRemovalsAL"));
        AddTabInput(tabOrder, GetPanel2().Find("AvailableBridgeAX"));
        AddTabInput(tabOrder, GetPanel2().Find("AvailableBridgeAL"));
        AddTabInput(tabOrder, GetPanel2().Find("DailyMineRemovalsAX"));
        AddTabInput(tabOrder, GetPanel2().Find("DailyMineRemovalsAL"));
        AddTabInput(tabOrder, GetPanel2().Find("DailyBridgeActionsAX"));
        AddTabInput(tabOrder, GetPanel2().Find("DailyBridgeActionsAL"));
        AddTabInput(tabOrder, GetPanel2().Find("AxisFuel"));
        InitializeTabOrder(tabOrder);
        // The tooltips name the date format the fields expect, the same yyyy-MM-dd pattern
        // ShowDialog uses when writing the dates.
        GameGlobal.TooltipContainer.SetTooltip(GetPanel().Find("GameStartTime"), null, null, "Start date in format: yyyy-MM-dd", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel().Find("GameEndTime"), null, null, "End date in format: yyyy-MM-dd", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("Border1Col"), null, null, "Top-left map border hex", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("Border1Row"), null, null, "Top-left map border hex", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("Border2Col"), null, null, "Bottom-right map border hex", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("Border2Row"), null, null, "Bottom-right map border hex", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("InitialMinefieldRemovalsAX"), null, null, "Initial minefield removals AX", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("InitialMinefieldRemovalsAL"), null, null, "Initial minefield removals AL", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("AvailableBridgeAX"), null, null, "Available bridges AX", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("AvailableBridgeAL"), null, null, "Available bridges AL", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("DailyMineRemovalsAX"), null, null, "Daily mine removals AX", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("DailyMineRemovalsAL"), null, null, "Daily mine removals AL", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("DailyBridgeActionsAX"), null, null, "Daily bridge actions AX", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("DailyBridgeActionsAL"), null, null, "Daily bridge actions AL", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel2().Find("AxisFuel"), null, null, "Amount of Axis fuel on Map 3", gameObject);
        // The starting-area button sits under Buttons rather than under either panel.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonStartingArea"), null, null, "Set Starting Area", gameObject);
    }
    /// <summary>
    /// Inputs are refilled from ScenarioData on every opening, so edits left unsaved from an
    /// earlier opening are overwritten.
    /// </summary>
    override public void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0)
    {
        try
        {
            DialogInputSetText(GetPanel().Find("ScenarioName"), ScenarioData.ScenarioName);
            DialogToggleSetOn(GetPanel().Find("IsHistorical"), ScenarioData.IsHistorical);
            DialogToggleSetOn(GetPanel().Find("AxisOffensive"), ScenarioData.AxisOffensive);
            // Dates are shown without a time of day; GetGameStartTime and GetGameEndTime add fixed
            // times back when parsing.
            DialogInputSetText(GetPanel().Find("GameStartTime"), ScenarioData.GameStartTime.ToString("yyyy-MM-dd"));
            DialogInputSetText(GetPanel().Find("GameEndTime"), ScenarioData.GameEndTime.ToString("yyyy-MM-dd"));
            DialogInputSetText(GetPanel().Find("Description"), ScenarioData.Description);
            DialogInputSetText(GetPanel().Find("OrdersAX"), ScenarioData.OrdersAX);
            DialogInputSetText(GetPanel().Find("OrdersAL"), ScenarioData.OrdersAL);
            DialogInputSetInt(GetPanel2().Find("Border1Col"), ScenarioData.BorderHex1.Col);
            DialogInputSetInt(GetPanel2().Find("Border1Row"), ScenarioData.BorderHex1.Row);
            DialogInputSetInt(GetPanel2().Find("Border2Col"), ScenarioData.BorderHex2.Col);
            DialogInputSetInt(GetPanel2().Find("Border2Row"), ScenarioData.BorderHex2.Row);
            DialogInputSetInt(GetPanel2().Find("InitialMinefieldRemovalsAX"), ScenarioData.InitialMinefieldRemovalsAX);
            DialogInputSetInt(GetPanel2().Find("InitialMinefieldRemovalsAL"), ScenarioData.InitialMinefieldRemovalsAL);
            DialogInputSetInt(GetPanel2().Find("AvailableBridgeAX"), ScenarioData.AvailableBridgeAX);
            DialogInputSetInt(GetPanel2().Find("AvailableBridgeAL"), ScenarioData.AvailableBridgeAL);
            DialogInputSetInt(GetPanel2().Find("DailyMineRemovalsAX"), ScenarioData.DailyMineRemovalsAX);
            DialogInputSetInt(GetPanel2().Find("DailyMineRemovalsAL"), ScenarioData.DailyMineRemovalsAL);
            DialogInputSetInt(GetPanel2().Find("DailyBridgeActionsAX"), ScenarioData.DailyBridgeActionsAX);
            DialogInputSetInt(GetPanel2().Find("DailyBridgeActionsAL"), ScenarioData.DailyBridgeActionsAL);
            // The cast shows AxisFuel as a whole number, and saving writes that whole number back,
            // so any fractional part is lost once the dialog is saved.
            DialogInputSetInt(GetPanel2().Find("AxisFuel"), (int)ScenarioData.AxisFuel);

            gameObject.SetActive(true);

            SelectFirstControl();
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }

    private void SelectFirstControl()
    {
        EventSystem.current.SetSelectedGameObject(GetPanel().Find("ScenarioName").Find("Input").gameObject, new BaseEventData(EventSystem.current));
    }
    private Transform GetPanel()
    {
        return gameObject.transform.Find("Panel");
    }
    /// <summary>
    /// Second panel, holding the border hexes, the mine and bridge counters and AxisFuel.
    /// </summary>
    private Transform GetPanel2()
    {
        return gameObject.transform.Find("Panel2");
    }
    /// <summary>
    /// The end date is parsed with 23:00:00 appended; DateTime.Parse throws on text it cannot read,
    /// and ValidateData and ButtonSave_Click catch and report that.
    /// </summary>
    private DateTime GetGameEndTime()
    {
        return DateTime.Parse(DialogInputGetText(GetPanel().Find("GameEndTime")) + " 23:00:00");
    }
    /// <summary>
    /// The start date is parsed at midnight of the entered day.
    /// </summary>
    private DateTime GetGameStartTime()
    {
        return DateTime.Parse(DialogInputGetText(GetPanel().Find("GameStartTime")) + " 00:00:00");
    }
    private bool ValidateData()
    {
        try
        {
            // A null or empty name counts as missing; nothing else about the name is checked.
            if ((DialogInputGetText(GetPanel().Find("ScenarioName")) ?? "") == "")
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "ScenarioName is not defined");
                return false;
            }
            // The same day for both fields gives start 00:00 and end 23:00 on that day, which
            // passes; an end day before the start day fails.
            if (GetGameEndTime() <= GetGameStartTime())
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "GameEndTime must be after GameStartTime");
                return false;
            }

            HexCoordinates h1 = DialogInputGetHex(GetPanel2().Find("Border1Col"), GetPanel2().Find("Border1Row"));
            HexCoordinates h2 = DialogInputGetHex(GetPanel2().Find("Border2Col"), GetPanel2().Find("Border2Row"));
            // Border order is checked unless both hexes equal GameGlobal.NullHex; if only one of
            // them is NullHex, the pair is still compared.
            if (!h1.Equals(GameGlobal.NullHex) || !h2.Equals(GameGlobal.NullHex))
            {
                // Requires Col1 < Col2 and Row2 < Row1: Border1 at 2,10 with Border2 at 20,3
                // passes, while 5,3 with 5,8 fails because the columns are equal.
                if (h1.Col >= h2.Col || h2.Row >= h1.Row)
                {
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Border1 hex must be top-left\nBorder2 hex must be bottom-right\n(Col1 < Col2, Row2 < Row1)");
                    return false;
                }
            }

            return true;
        }
        catch (Exception e)
        {
            // Any exception while reading or parsing the inputs is reported and counts as invalid,
            // so nothing is saved.
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
            return false;
        }
    }
    /// <summary>
    /// Closes without writing anything back, so ScenarioData keeps its earlier values.
    /// </summary>
    public void ButtonCancel_Click()
    {
        CloseDialog();
    }
    public void ButtonSave_Click()
    {
        try 
        {
            // On failure ValidateData has already shown its message, and the dialog stays open
            // with its inputs.
            if (!ValidateData())
            {
                return;
            }

            ScenarioData.ScenarioName = DialogInputGetText(GetPanel().Find("ScenarioName"));
            ScenarioData.IsHistorical = DialogToggleGetOn(GetPanel().Find("IsHistorical"));
            ScenarioData.AxisOffensive = DialogToggleGetOn(GetPanel().Find("AxisOffensive"));
            ScenarioData.GameStartTime = GetGameStartTime();
            ScenarioData.GameEndTime = GetGameEndTime();
            // The game clock is reset to the new start time on every save.
            ScenarioData.GameTime = ScenarioData.GameStartTime;
            ScenarioData.Description = DialogInputGetText(GetPanel().Find("Description"));
            ScenarioData.OrdersAX = DialogInputGetText(GetPanel().Find("OrdersAX"));
            ScenarioData.OrdersAL = DialogInputGetText(GetPanel().Find("OrdersAL"));

            // The old borders are captured before being overwritten so the map is rebuilt only
            // when one of them actually changes.
            HexCoordinates ho1 = ScenarioData.BorderHex1;
            HexCoordinates ho2 = ScenarioData.BorderHex2;

            ScenarioData.BorderHex1 = DialogInputGetHex(GetPanel2().Find("Border1Col"), GetPanel2().Find("Border1Row"));
            ScenarioData.BorderHex2 = DialogInputGetHex(GetPanel2().Find("Border2Col"), GetPanel2().Find("Border2Row"));
            ScenarioData.InitialMinefieldRemovalsAX = DialogInputGetInt(GetPanel2().Find("InitialMinefieldRemovalsAX"));
            ScenarioData.InitialMinefieldRemovalsAL = DialogInputGetInt(GetPanel2().Find("InitialMinefieldRemovalsAL"));
            ScenarioData.AvailableBridgeAX = DialogInputGetInt(GetPanel2().Find("AvailableBridgeAX"));
            ScenarioData.AvailableBridgeAL = DialogInputGetInt(GetPanel2().Find("AvailableBridgeAL"));
            ScenarioData.DailyMineRemovalsAX = DialogInputGetInt(GetPanel2().Find("DailyMineRemovalsAX"));
            ScenarioData.DailyMineRemovalsAL = DialogInputGetInt(GetPanel2().Find("DailyMineRemovalsAL"));
            // The current mine and bridge counts are reset to the daily amounts on every save, not
            // only when those amounts change.
            ScenarioData.CurrentMineRemovalsAX = ScenarioData.DailyMineRemovalsAX;
            ScenarioData.CurrentMineRemovalsAL = ScenarioData.DailyMineRemovalsAL;
            ScenarioData.DailyBridgeActionsAX = DialogInputGetInt(GetPanel2().Find("DailyBridgeActionsAX"));
            ScenarioData.DailyBridgeActionsAL = DialogInputGetInt(GetPanel2().Find("DailyBridgeActionsAL"));
            ScenarioData.CurrentBridgeActionsAX = ScenarioData.DailyBridgeActionsAX;
            ScenarioData.CurrentBridgeActionsAL = ScenarioData.DailyBridgeActionsAL;
            ScenarioData.AxisFuel = DialogInputGetInt(GetPanel2().Find("AxisFuel"));
            if (!ho1.Equals(ScenarioData.BorderHex1) || !ho2.Equals(ScenarioData.BorderHex2))
            {
                // The map is restored and then initialised again, after ScenarioData already holds
                // the new border hexes.
                MapManager.RestoreMap();
                MapManager.InitializeMap();
            }

            // The player side follows AxisOffensive and is set before FOWManager.Initialize and
            // the AI HUD update run.
            ScenarioData.IsPlayerAxis = ScenarioData.AxisOffensive;
            FOWManager.Initialize();
            GameGlobal.GameManager.UpdateAIHUD(true);

            CloseDialog();
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }
    public void ButtonStartingArea_Click()
    {
        // Opens the starting-area editor without closing this dialog or saving its inputs.
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.StartingAreasEditorDialog, null, false, 0, 0);
    }
}
