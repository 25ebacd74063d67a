/*
 * Dialog for creating, duplicating or editing a map objective. ShowDialog picks the mode from its
 * arguments, keeps the objective in _objective and fills the name, side toggle and hex inputs from
 * it. ButtonSave_Click runs ValidateData, writes the inputs back onto that same object, refreshes
 * its UI and adds it to ScenarioData.Objectives only when it is new. Initialize builds the tab
 * order that Update's CheckTabNavigation walks each frame.
 */
using HexMap;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorObjective : EditorBase
{
    /// <summary>
    /// True when _objective was built in ShowDialog and is not yet in ScenarioData.Objectives;
    /// ButtonSave_Click reads it to decide whether to add.
    /// </summary>
    private bool _isNew;
    private Objective _objective;

    void Update()
    {
        CheckTabNavigation();
    }
    public void Initialize()
    {
        List<Selectable> tabOrder = new List<Selectable>();
        AddTabInput(tabOrder, GetPanel().Find("ObjectiveName"));
        AddTabToggle(tabOrder, GetPanel().Find("IsAxis"));
        AddTabInput(tabOrder, GetPanel().Find("HexCol"));
        AddTabInput(tabOrder, GetPanel().Find("HexRow"));
        InitializeTabOrder(tabOrder);
    }
    override public void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0)
    {
        try
        {
            // Null data or a duplicate request yields a new objective; any other data is the
            // existing objective, which is edited in place.
            if (data == null | createDuplicate)
            {
                _isNew = true;
                // The id is taken from the counter as soon as the dialog opens, so cancelling
                // still leaves NextObjectiveId advanced.
                int newId = ScenarioData.NextObjectiveId;
                ScenarioData.NextObjectiveId = newId + 1;
                int id = newId;
                // If no free hex is found from the given col and row, the search runs again from
                // -1,-1 and whatever it leaves in col and row is used.
                if (!GetFreeHex(data, ref col, ref row))
                {
                    col = -1;
                    row = -1;
                    GetFreeHex(data, ref col, ref row);
                }

                if (data == null)
                {
                    _objective = Objective.Create(id, "", true, false, null, ScenarioData.ScenarioMap, col, row);
                }
                else
                {
                    // A duplicate copies only the name and side; its position comes from the
                    // free-hex search.
                    Objective o = (Objective)data;
                    _objective = Objective.Create(id, o.ObjectiveName, o.IsAxis, false, null, ScenarioData.ScenarioMap, col, row);
                }
            }
            else
            {
                _isNew = false;
                _objective = (Objective)data;
            }

            DialogInputSetText(GetPanel().Find("ObjectiveName"), _objective.ObjectiveName);
            DialogToggleSetOn(GetPanel().Find("IsAxis"), _objective.IsAxis);
            DialogInputSetInt(GetPanel().Find("HexCol"), _objective.Hex.Col);
            DialogInputSetInt(GetPanel().Find("HexRow"), _objective.Hex.Row);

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
        EventSystem.current.SetSelectedGameObject(GetPanel().Find("ObjectiveName").Find("Input").gameObject, new BaseEventData(EventSystem.current));
    }
    private Transform GetPanel()
    {
        return gameObject.transform.Find("Panel");
    }
    private bool ValidateData()
    {
        try
        {
            // A null name and an empty name both count as missing.
            if ((DialogInputGetText(GetPanel().Find("ObjectiveName")) ?? "") == "")
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "ObjectiveName is not defined");
                return false;
            }

            HexCoordinates hex = HexCoordinates.FromOffsetCoordinates(DialogInputGetInt(GetPanel().Find("HexCol")), DialogInputGetInt(GetPanel().Find("HexRow")));
            // Passability is checked for the side currently set in the IsAxis toggle, not the side
            // stored on the objective.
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

            _objective.ObjectiveName = DialogInputGetText(GetPanel().Find("ObjectiveName"));
            _objective.IsAxis = DialogToggleGetOn(GetPanel().Find("IsAxis"));
            // Values go straight onto _objective, so an existing objective changes only here,
            // after validation, and Cancel leaves it as it was.
            HexCoordinates hex = DialogInputGetHex(GetPanel().Find("HexCol"), GetPanel().Find("HexRow"));
            UnityEngine.Vector3 position = Util.Position(hex);
            _objective.SetPosition(hex, position);
            _objective.InitializeUI();
            // A new objective joins the list only on save, so a cancelled new one is simply
            // dropped.
            if (_isNew)
            {
                ScenarioData.Objectives.Add(_objective);
            }

            CloseDialog();
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }
}
