/*
 * Edits one air unit through a model dropdown, an airfield dropdown, and firepower and
 * combat-radius inputs. Initialize must run first, because it sets the tab order and fills the
 * model list that ModelToIndex and IndexToModel rely on. ShowDialog either builds a new unit with
 * the next id (blank, tied to an airfield, or copied from another unit) or edits the given unit in
 * place, then loads its values into the controls. Save validates the controls, writes them back,
 * derives name, side, country, type and mission fields from the model, and adds the unit to the
 * scenario only when it is new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameGlobal;

public class EditorAirUnit : EditorBase {

  /// <summary>
  /// Position 0 holds the none item, and every other position matches its dropdown row one to one.
  /// </summary>
  List<string> _modelOptions = new List<string>();
  List<string> _airfieldOptions = new List<string>();
  bool _isNew;
  AirUnit _airUnit;

  void Update() {
    CheckTabNavigation();
  }

  public void Initialize() {

    // Tab controls
    List<Selectable> selectableList = new List<Selectable>();
    AddTabDropdown(selectableList, GetPanel().Find("Model"));
    AddTabDropdown(selectableList, GetPanel().Find("Airfield"));
    AddTabInput(selectableList, GetPanel().Find("Firepower"));
    AddTabInput(selectableList, GetPanel().Find("CombatRadius"));
    InitializeTabOrder(selectableList);

    // Dropdown options
    _modelOptions = new List<string> { _noneItem, AirUnit.Model_B24, AirUnit.Model_B25, AirUnit.Model_B26, AirUnit.Model_Baltimore, AirUnit.Model_BlenIV, AirUnit.Model_Boston, AirUnit.Model_HurrIID, AirUnit.Model_Maryld, AirUnit.Model_Wellington, AirUnit.Model_Br20, AirUnit.Model_Ca309, AirUnit.Model_He111h, AirUnit.Model_Ju87b, AirUnit.Model_Ju87d, AirUnit.Model_Ju88, AirUnit.Model_SM79 };
    DialogDropdownFillOptions(GetPanel().Find("Model"), _modelOptions);

  }

  public override void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0) {

    try {

      // New object or edit existing one?
      if ((data == null || data is Airfield) || createDuplicate) {
        _isNew = true;
        // The id counter advances when the dialog opens, so a cancelled dialog still consumes an
        // id.
        int id = ScenarioData.NextAirUnitId; ScenarioData.NextAirUnitId = id + 1;
        if (data == null || data is Airfield) {
          _airUnit = new AirUnit(id, "", "", 0, true, UnitCountry.Britain, AirUnitType.Bomber, 0, 0, AirMissionState.Active, 0, 3, 0);
          // Opening from an airfield preselects it, because AirfieldId is matched back to a
          // dropdown row below.
          if (data != null && data is Airfield) _airUnit.AirfieldId = ((Airfield)data).AirfieldId;
        } else {
          AirUnit airunit = (AirUnit)data;
          // A duplicate keeps model, airfield, side, type and stats but starts with a blank name,
          // which Save rebuilds anyway.
          _airUnit = new AirUnit(id, "", airunit.Model, airunit.AirfieldId, airunit.IsAxis, airunit.Country, airunit.TypeOfUnit, airunit.Firepower, airunit.CombatRadius, AirMissionState.Active, 0, 3, 0);
        }
      } else {
        _isNew = false;
        // The scenario's own object is edited, but its fields change only on Save.
        _airUnit = (AirUnit)data;
      }

      // Prepare dialog
      GetPanel().Find("Airfield").Find("Dropdown").GetComponent<TMP_Dropdown>().ClearOptions();
      _airfieldOptions.Clear();

      // Airfields are sorted by name and later matched back by their position in that same
      // order, so two airfields with the same name stay apart.
      _airfieldOptions = ScenarioData.Airfields.OrderBy(x => x.AirfieldName).Select(x => x.AirfieldName).ToList();
      _airfieldOptions.Insert(0, _noneItem);
      DialogDropdownFillOptions(GetPanel().Find("Airfield"), _airfieldOptions);

      // An unknown or empty model maps to row 0, the none item, which validation then rejects.
      DialogDropdownSetValue(GetPanel().Find("Model"), ModelToIndex(_airUnit.Model));
      
      var airfield = ScenarioData.Airfields.Where(x => x.AirfieldId == _airUnit.AirfieldId).FirstOrDefault();
      // If no airfield has a matching id, airfield is null and the dropdown shows the none item.
      DialogDropdownSetValue(GetPanel().Find("Airfield"), AirfieldToIndex(airfield));

      DialogInputSetInt(GetPanel().Find("Firepower"), _airUnit.Firepower);
      DialogInputSetInt(GetPanel().Find("CombatRadius"), _airUnit.CombatRadius);

      // Open dialog
      this.gameObject.SetActive(true);
      SelectFirstControl();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
  }

  void SelectFirstControl() {
    EventSystem.current.SetSelectedGameObject(GetPanel().Find("Model").Find("Dropdown").gameObject, new BaseEventData(EventSystem.current));
  }

  Transform GetPanel() {
    return this.gameObject.transform.Find("Panel");
  }

  bool ValidateData() {

    try {

      // Validate data
      if (DialogDropdownGetValue<int>(GetPanel().Find("Model")) == 0) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Model is not defined");
        return false;
      }
      // The side comes from the model rather than a toggle, and the airfield check below compares
      // against it.
      bool isAxis = AirUnit.IsAxisModel(IndexToModel(DialogDropdownGetValue<int>(GetPanel().Find("Model"))));
      if (DialogDropdownGetValue<int>(GetPanel().Find("Airfield")) == 0) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Airfield is not defined");
        return false;
      }
      if (IndexToAirfield(DialogDropdownGetValue<int>(GetPanel().Find("Airfield"))).IsAxis != isAxis) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Airfield must be from the same side as Model");
        return false;
      }
      // Blank or non-numeric text reads as 0 and is rejected here, while firepower has no such
      // check.
      if (DialogInputGetInt(GetPanel().Find("CombatRadius")) == 0) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "CombatRadius is not defined");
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
      _airUnit.Model = IndexToModel(DialogDropdownGetValue<int>(GetPanel().Find("Model")));
      var airfield = IndexToAirfield(DialogDropdownGetValue<int>(GetPanel().Find("Airfield")));
      _airUnit.AirfieldId = airfield.AirfieldId;
      _airUnit.Firepower = DialogInputGetInt(GetPanel().Find("Firepower"));
      _airUnit.CombatRadius = DialogInputGetInt(GetPanel().Find("CombatRadius"));
      // Runs after the fields are written, since name, side, country and type all derive from the
      // chosen model; for model value M on unit 7 the name becomes M_7.
      CorrectAirUnitData(_airUnit);

      if (_isNew) ScenarioData.AirUnits.Add(_airUnit);

      CloseDialog();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
  }


  int ModelToIndex(string modelName) {
    // Returns the first matching position, or 0 when nothing matches.
    for (int i = 0; i < _modelOptions.Count; i++) if (_modelOptions[i] == modelName) return i;
    return 0;
  }

  string IndexToModel(int index) {
    return _modelOptions[index];
  }

  int AirfieldToIndex(Airfield airfield) {
    if (airfield == null) return 0;
    // Adds 1 to skip the none row, so the second airfield by name maps to row 2; an airfield not
    // in the list gives IndexOf -1, which becomes 0.
    return ScenarioData.Airfields.OrderBy(x => x.AirfieldName).ToList().IndexOf(airfield) + 1;
  }

  Airfield IndexToAirfield(int index) {
    if (index <= 0) return null;
    // Reverses AirfieldToIndex, so row 2 yields the element at position 1; a row past the end
    // yields null.
    return ScenarioData.Airfields.OrderBy(x => x.AirfieldName).ElementAtOrDefault(index - 1);
  }

  void CorrectAirUnitData(AirUnit airUnit) {
    airUnit.AirUnitName = airUnit.Model + "_" + airUnit.AirUnitId.ToString();
    airUnit.IsAxis = AirUnit.IsAxisModel(airUnit.Model);
    airUnit.Country = AirUnit.GetModelCountry(airUnit.Model);
    airUnit.TypeOfUnit = AirUnit.GetModelType(airUnit.Model);
    airUnit.State = AirMissionState.Active;
    airUnit.AirMissionId = -1;
    // Each save resets these mission fields to fixed values, for edited units as well as new ones.
    airUnit.AvailableMissions = 3;
    airUnit.ReadyInSeconds = 0;
  }

}
