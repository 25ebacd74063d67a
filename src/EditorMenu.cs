/*
 * Editor menu whose buttons close the menu and open one scenario editor dialog through
 * GameManager.ShowScenarioPanel, passing no data so each dialog starts a new item. The objective,
 * supply source, airfield and unit dialogs receive the hex under the camera as a starting column
 * and row, while the group editor gets 0,0.
 */
using HexMap;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TMPro.TMP_Asset;

public class EditorMenu : EditorBase
{
    public void ButtonCancel_Click()
    {
        CloseDialog();
    }
    public void ButtonObjective_Click()
    {
        CloseDialog();
        // The hex under the camera's current position becomes the suggested placement handed to
        // the new objective.
        HexCoordinates h = Util.Hex(GameGlobal.Camera.transform.position);
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.ObjectiveEditorDialog, null, false, h.Col, h.Row);
    }
    public void ButtonSupplySource_Click()
    {
        CloseDialog();
        HexCoordinates h = Util.Hex(GameGlobal.Camera.transform.position);
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.SupplySourceEditorDialog, null, false, h.Col, h.Row);
    }
    public void ButtonAirfield_Click()
    {
        CloseDialog();
        HexCoordinates h = Util.Hex(GameGlobal.Camera.transform.position);
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.AirfieldEditorDialog, null, false, h.Col, h.Row);
    }
    public void ButtonGroup_Click()
    {
        CloseDialog();
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.GroupEditorDialog, null, false, 0, 0);
    }
    public void ButtonUnit_Click()
    {
        // Units need a Group, so when none exists the menu stays open and only a message is shown.
        if (ScenarioData.Groups.Count == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "You must create at least one Group before adding any units. Each unit must have a defined Group.", null);
            return;
        }
        CloseDialog();
        HexCoordinates h = Util.Hex(GameGlobal.Camera.transform.position);
        GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.UnitEditorDialog, null, false, h.Col, h.Row);
    }
}
