/*
 * Edits one airfield through a name, side and entry toggles, and a hex column and row. Initialize
 * sets the tab order once. ShowDialog either prepares a new airfield with the next id on a free
 * hex, optionally copied from a given one, or edits the given airfield in place. Save requires a
 * name and a hex passable for the chosen side, writes the values back, and registers only new
 * airfields in the scenario.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameGlobal;

public class EditorAirfield : EditorBase {

  bool _isNew;
  Airfield _airfield;

  void Update() {
    CheckTabNavigation();
  }

  public void Initialize() {

    // Tab controls
    List<Selectable> selectableList = new List<Selectable>();
    AddTabInput(selectableList, GetPanel().Find("AirfieldName"));
    AddTabToggle(selectableList, GetPanel().Find("IsAxis"));
    AddTabToggle(selectableList, GetPanel().Find("IsEntry"));
    AddTabInput(selectableList, GetPanel().Find("HexCol"));
    AddTabInput(selectableList, GetPanel().Find("HexRow"));
    InitializeTabOrder(selectableList);

  }

  public override void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0) {

    try {

      // New object or edit existing one?
      if (data == null || createDuplicate) {
        _isNew = true;
        int id = ScenarioData.NextAirfieldId; ScenarioData.NextAirfieldId = id + 1;
        // On failure the search restarts at -1,-1 instead of 0,0, so GetFreeHex does not swap in
        // the source object's hex; its clamping turns the start into 0,0 and scans from the first
        // column. If that also fails, col and row stay 0,0.
        if (!GetFreeHex(data, ref col, ref row)) {
          col = -1;
          row = -1;
          GetFreeHex(data, ref col, ref row);
        }
        // A blank new airfield starts on the Axis side and not as an entry.
        if (data == null) _airfield= Airfield.Create(id, "", true, false, col, row);
        else {
          Airfield airfield = (Airfield)data;
          _airfield = Airfield.Create(id, airfield.AirfieldName, airfield.IsAxis, airfield.IsEntry, col, row);
        }
      } else {
        _isNew = false;
        _airfield = (Airfield)data;
      }

      // Prepare dialog
      DialogInputSetText(GetPanel().Find("AirfieldName"), _airfield.AirfieldName);
      DialogToggleSetOn(GetPanel().Find("IsAxis"), _airfield.IsAxis);
      DialogToggleSetOn(GetPanel().Find("IsEntry"), _airfield.IsEntry);
      DialogInputSetInt(GetPanel().Find("HexCol"), _airfield.Hex.Col);
      DialogInputSetInt(GetPanel().Find("HexRow"), _airfield.Hex.Row);

      // Open dialog
      this.gameObject.SetActive(true);
      SelectFirstControl();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
    
  }

  void SelectFirstControl() {
    EventSystem.current.SetSelectedGameObject(GetPanel().Find("AirfieldName").Find("Input").gameObject, new BaseEventData(EventSystem.current));
  }

  Transform GetPanel() {
    return this.gameObject.transform.Find("Panel");
  }

  bool ValidateData() {

    try {

      // Validate data
      if ((DialogInputGetText(GetPanel().Find("AirfieldName")) ?? "") == "") {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "AirfieldName is not defined");
        return false;
      }
      var hex = HexMap.HexCoordinates.FromOffsetCoordinates(DialogInputGetInt(GetPanel().Find("HexCol")), DialogInputGetInt(GetPanel().Find("HexRow")));
      // Only passability for the chosen side is checked here; occupancy is considered only when
      // ShowDialog picks a hex for a new airfield.
      if (!Util.IsPassable(DialogToggleGetOn(GetPanel().Find("IsAxis")), hex)) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Hex Position is not allowed");
        return false;
      }

      // Valid
      return true;

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
      return false;
    }

  }


  public void ButtonCancel_Click() {
    CloseDialog();
  }

  public void ButtonSave_Click() { 

    try {

      if (!ValidateData()) return;

      // Save output
      _airfield.AirfieldName = DialogInputGetText(GetPanel().Find("AirfieldName"));
      _airfield.IsAxis = DialogToggleGetOn(GetPanel().Find("IsAxis"));
      _airfield.IsEntry = DialogToggleGetOn(GetPanel().Find("IsEntry"));
      HexMap.HexCoordinates hex = DialogInputGetHex(GetPanel().Find("HexCol"), GetPanel().Find("HexRow"));
      // The world position is derived from the hex, so the two always match after a save.
      var position = Util.Position(hex);
      _airfield.SetPosition(hex, position);

      // An edited airfield is already in the list, so only new ones are added.
      if (_isNew) ScenarioData.Airfields.Add(_airfield);

      CloseDialog();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
  }

}
