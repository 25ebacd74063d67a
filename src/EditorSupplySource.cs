/*
 * Dialog for creating, duplicating or editing a supply source. ShowDialog picks the mode and fills
 * the name, side and entry toggles, DistanceToDump and hex inputs from _supplySource.
 * ButtonSave_Click validates, writes those inputs back onto the same object, moves it to the
 * entered hex and appends it to ScenarioData.SupplySources only when it is new. Initialize sets
 * the tab order that Update's CheckTabNavigation uses and adds the DistanceToDump tooltip.
 */
using HexMap;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorSupplySource : EditorBase
{
    /// <summary>
    /// True when _supplySource was created in ShowDialog and has not yet been added to the list.
    /// </summary>
    private bool _isNew;
    private SupplySource _supplySource;

    void Update()
    {
        CheckTabNavigation();
    }
    public void Initialize()
    {
        List<Selectable> tabOrder = new List<Selectable>();
        AddTabInput(tabOrder, GetPanel().Find("SupplySourceName"));
        AddTabToggle(tabOrder, GetPanel().Find("IsAxis"));
        AddTabToggle(tabOrder, GetPanel().Find("IsEntry"));
        AddTabInput(tabOrder, GetPanel().Find("DistanceToDump"));
        AddTabInput(tabOrder, GetPanel().Find("HexCol"));
        AddTabInput(tabOrder, GetPanel().Find("HexRow"));
        InitializeTabOrder(tabOrder);
        GameGlobal.TooltipContainer.SetTooltip(GetPanel().Find("DistanceToDump"), null, null, "Distance to actual Supply Source.\nUse this when Source is outside the visible map.", gameObject);
    }
    override public void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0)
    {
        try
        {
            // Null data or a duplicate request creates a new source; any other data is the
            // existing source, edited in place on save.
            if (data == null | createDuplicate)
            {
                _isNew = true;
                // The next id is reserved on opening, so a cancelled new source still advances
                // NextSupplySourceId.
                int newId = ScenarioData.NextSupplySourceId;
                ScenarioData.NextSupplySourceId = newId + 1;
                int id = newId;
                // When no free hex is found from the given position, the search runs again from
                // -1,-1, and the col and row it leaves are used whatever it returns.
                if (!GetFreeHex(data, ref col, ref row))
                {
                    col = -1;
                    row = -1;
                    GetFreeHex(data, ref col, ref row);
                }

                if (data == null)
                {
                    // Matching the argument order of the duplicate call, a fresh source starts
                    // with an empty name, IsAxis on, IsEntry and VisibleToEnemy off, and zero
                    // DistanceToDump and FuelSupply.
                    _supplySource = SupplySource.Create(id, "", true, false, false, ScenarioData.ScenarioMap, 0, 0, col, row, false);
                }
                else
                {
                    SupplySource ss = (SupplySource)data;
                    // A duplicate copies every listed field except position, which comes from the
                    // free-hex search.
                    _supplySource = SupplySource.Create(id, ss.SupplySourceName, ss.IsAxis, ss.IsEntry, ss.VisibleToEnemy, ScenarioData.ScenarioMap, ss.DistanceToDump, ss.FuelSupply, col, row, false);
                }
            }
            else
            {
                _isNew = false;
                _supplySource = (SupplySource)data;
            }

            DialogInputSetText(GetPanel().Find("SupplySourceName"), _supplySource.SupplySourceName);
            DialogToggleSetOn(GetPanel().Find("IsAxis"), _supplySource.IsAxis);
            DialogToggleSetOn(GetPanel().Find("IsEntry"), _supplySource.IsEntry);
            DialogInputSetInt(GetPanel().Find("DistanceToDump"), _supplySource.DistanceToDump);
            DialogInputSetInt(GetPanel().Find("HexCol"), _supplySource.Hex.Col);
            DialogInputSetInt(GetPanel().Find("HexRow"), _supplySource.Hex.Row);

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
        EventSystem.current.SetSelectedGameObject(GetPanel().Find("SupplySourceName").Find("Input").gameObject, new BaseEventData(EventSystem.current));
    }
    private Transform GetPanel()
    {
        return gameObject.transform.Find("Panel");
    }
    private bool ValidateData()
    {
        try
        {
            // A null name and an empty name both fail.
            if ((DialogInputGetText(GetPanel().Find("SupplySourceName")) ?? "") == "")
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "SupplySourceName is not defined");
                return false;
            }

            HexCoordinates hex = HexCoordinates.FromOffsetCoordinates(DialogInputGetInt(GetPanel().Find("HexCol")), DialogInputGetInt(GetPanel().Find("HexRow")));
            // Passability is checked for the side currently set in the IsAxis toggle, so switching
            // sides can reject a hex that was accepted before.
            if (!Util.IsPassable(DialogToggleGetOn(GetPanel().Find("IsAxis")), hex))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Hex Position is not allowed");
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
            return false;
        }
    }
    public void ButtonCancel_Click()
    {
        CloseDialog();
    }
    public void ButtonSave_Click()
    {
        try
        {
            if (!ValidateData())
            {
                return;
            }

            _supplySource.SupplySourceName = DialogInputGetText(GetPanel().Find("SupplySourceName"));
            _supplySource.IsAxis = DialogToggleGetOn(GetPanel().Find("IsAxis"));
            _supplySource.IsEntry = DialogToggleGetOn(GetPanel().Find("IsEntry"));
            // VisibleToEnemy and FuelSupply are not on the form and keep the values the source
            // already had.
            _supplySource.DistanceToDump = DialogInputGetInt(GetPanel().Find("DistanceToDump"));

            HexCoordinates hex = DialogInputGetHex(GetPanel().Find("HexCol"), GetPanel().Find("HexRow"));
            UnityEngine.Vector3 position = Util.Position(hex);
            // The hex and its world position from Util.Position are applied together through
            // SetPosition.
            _supplySource.SetPosition(hex, position);
            // Because a new source is added only on save, a cancelled new source never reaches
            // ScenarioData.SupplySources.
            if (_isNew)
            {
                ScenarioData.SupplySources.Add(_supplySource);
            }

            CloseDialog();
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }
}
