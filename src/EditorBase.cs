/*
 * Shared base for the scenario editor dialogs. It opens and closes them, and reads and writes
 * controls found by child name (Input, Toggle, Dropdown) under a field transform. It also handles
 * keyboard tab order, searches for a free hex when placing new map objects, and deletes the
 * current selection. Subclasses collect their controls into a list, pass it to InitializeTabOrder,
 * and call CheckTabNavigation from Update, so Tab and Shift+Tab cycle through that list.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameGlobal;

public class EditorBase : MonoBehaviour {

  /// <summary>
  /// Label for dropdown row 0, which the editors treat as nothing chosen.
  /// </summary>
  protected string _noneItem = "<None>";


  public virtual void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0) {
    this.gameObject.SetActive(true);
  }

  public virtual void CloseDialog() {
    this.gameObject.SetActive(false);
  }



  public virtual void DialogInputSetText(Transform t, string text) {
    // Null text shows as an empty box.
    t.Find("Input").GetComponent<TMP_InputField>().text = text ?? "";
  }

  public virtual string DialogInputGetText(Transform t) {
    return t.Find("Input").GetComponent<TMP_InputField>().text;
  }

  public virtual void DialogInputSetInt(Transform t, int value) {
    t.Find("Input").GetComponent<TMP_InputField>().text = value.ToString();
  }

  public virtual int DialogInputGetInt(Transform t) {
    // Empty or non-numeric text reads as 0, so callers cannot tell a typed 0 from a blank field.
    return (int.TryParse(t.Find("Input").GetComponent<TMP_InputField>().text, out var value) ? value : 0);
  }

  public virtual HexMap.HexCoordinates DialogInputGetHex(Transform tCol, Transform tRow) {
    int col = DialogInputGetInt(tCol);
    int row = DialogInputGetInt(tRow);
    return HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
  }

  public virtual void DialogToggleSetOn(Transform t, bool isOn) {
    t.Find("Toggle").GetComponent<Toggle>().isOn = isOn;
  }

  public virtual bool DialogToggleGetOn(Transform t) {
    return t.Find("Toggle").GetComponent<Toggle>().isOn;
  }

  public virtual void DialogDropdownFillOptions(Transform t, List<string> options) {
    // Options are appended to any already present, so callers that refill must clear first.
    t.Find("Dropdown").GetComponent<TMP_Dropdown>().AddOptions(options);
  }

  public virtual void DialogDropdownSetValue<T>(Transform t, T value) {
    // The cast through object requires T to be int at run time; any other type throws
    // InvalidCastException.
    t.Find("Dropdown").GetComponent<TMP_Dropdown>().value = (int)(object)value;
  }

  public virtual T DialogDropdownGetValue<T>(Transform t) {
    // Same rule as the setter: T must be int, or the unboxing cast throws.
    return (T)(object)t.Find("Dropdown").GetComponent<TMP_Dropdown>().value;
  }

  public virtual void AddTabInput(List<Selectable> selectableList, Transform t) {
    selectableList.Add(t.Find("Input").GetComponent<TMP_InputField>());
  }

  public virtual void AddTabToggle(List<Selectable> selectableList, Transform t) {
    selectableList.Add(t.Find("Toggle").GetComponent<Toggle>());
  }

  public virtual void AddTabDropdown(List<Selectable> selectableList, Transform t) {
    selectableList.Add(t.Find("Dropdown").GetComponent<TMP_Dropdown>());
  }

  public virtual void InitializeTabOrder(List<Selectable> selectableList) {
    for (int i = 0; i < selectableList.Count; i++) {
      // Explicit mode replaces automatic layout-based navigation with only the links set here.
      Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
      // Links wrap at both ends; with three controls, the first goes up to the third and the third
      // goes down to the first.
      if (i > 0) navigation.selectOnUp = selectableList[i - 1];
      else navigation.selectOnUp = selectableList[selectableList.Count - 1];
      if (i + 1 < selectableList.Count) navigation.selectOnDown = selectableList[i + 1];
      else navigation.selectOnDown = selectableList[0];
      selectableList[i].navigation = navigation;
    }
  }

  public virtual void CheckTabNavigation() {
    if (Input.GetKeyDown(KeyCode.Tab)) {
      EventSystem current = EventSystem.current;
      GameObject tabGameObject = current.currentSelectedGameObject;
      GameObject tabNextGameObject = null;
      // With nothing selected, Tab jumps to the event system's first selected object, if one is
      // set.
      if (!tabGameObject) {
        tabNextGameObject = current.firstSelectedGameObject;
      } else {
        // Shift+Tab follows the up link and plain Tab the down link, both set by
        // InitializeTabOrder.
        Selectable tabNextSelectable = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? tabGameObject.GetComponent<Selectable>().FindSelectableOnUp() : tabGameObject.GetComponent<Selectable>().FindSelectableOnDown());
        if (tabNextSelectable) tabNextGameObject = tabNextSelectable.gameObject;
      }
      if (tabNextGameObject) {
        current.SetSelectedGameObject(tabNextGameObject, new BaseEventData(current));
      }
    }
  }

  /// <summary>
  /// Looks for a hex passable for data's side, starting at col,row, that holds no object of data's
  /// own kind; with null data, only passability counts. A start of 0,0 means unset and is replaced
  /// by data's own hex. Returns true with col,row set to the hex found; on failure col,row keep the
  /// clamped start.
  /// </summary>
  protected bool GetFreeHex(object data, ref int col, ref int row) {

    // Get nationality
    bool isAxis = true;
    if (data is Unit) {
      isAxis = ((Unit)data).IsAxis;
      // If no hex has been specified, it refers to the current selected hex
      if (col == 0 && row == 0) {
        col = ((Unit)data).Hex.Col;
        row = ((Unit)data).Hex.Row;
      }
    } else if (data is Objective) {
      isAxis = ((Objective)data).IsAxis;
      // If no hex has been specified, it refers to the current selected hex
      if (col == 0 && row == 0) {
        col = ((Objective)data).Hex.Col;
        row = ((Objective)data).Hex.Row;
      }
    } else if (data is SupplySource) {
      isAxis = ((SupplySource)data).IsAxis;
      // If no hex has been specified, it refers to the current selected hex
      if (col == 0 && row == 0) {
        col = ((SupplySource)data).Hex.Col;
        row = ((SupplySource)data).Hex.Row;
      }
    } else if (data is Airfield) {
      isAxis = ((Airfield)data).IsAxis;
      // If no hex has been specified, it refers to the current selected hex
      if (col == 0 && row == 0) {
        col = ((Airfield)data).Hex.Col;
        row = ((Airfield)data).Hex.Row;
      }
    }

    // Limit hex
    if (col < 0) col = 0;
    if (col >= MapManager.MapCols) col = MapManager.MapCols - 1;
    if (row < 0) row = 0;
    if (row >= MapManager.MapRows) row = MapManager.MapRows - 1;

    // Start search in provided Hex
    for (int r = row; r < MapManager.MapRows; r++) {
      for (int c = col; c < MapManager.MapCols; c++) {

        // Hex must be passable
        if (Util.IsPassable(isAxis, c, r)) {
          // Hex must not have Units in it
          if (!(data is Unit && ScenarioData.Units.Where(x => x.Hex.Col == c && x.Hex.Row == r).Any())) {
            // Hex must not have Objectives in it
            if (!(data is Objective && ScenarioData.Objectives.Where(x => x.Hex.Col == c && x.Hex.Row == r).Any())) {
              // Hex must not have SupplySources in it
              if (!(data is SupplySource && ScenarioData.SupplySources.Where(x => x.Hex.Col == c && x.Hex.Row == r).Any())) {
                // Hex must not have Airfield  in it
                if (!(data is Airfield && ScenarioData.Airfields.Where(x => x.Hex.Col == c && x.Hex.Row == r).Any())) {
                  // Ok
                  col = c;
                  row = r;
                  return true;
                }
              }
            }
          }
        }

      }
    }

    // Not found
    return false;
  }

  /// <summary>
  /// Removes the first unit of a single selected stack, deleting the stack once it is empty, or
  /// else the selected objective or supply source. With an airfield selected, it first removes the
  /// first selected air unit, and deletes the airfield only when no air unit refers to it.
  /// </summary>
  public static void DeleteSelected() {
    if (GameGlobal.GameManager.SelectedStacks.Count == 1 && GameGlobal.GameManager.SelectedStacks[0].Units.Count > 0) {
      Unit unit = GameGlobal.GameManager.SelectedStacks[0].Units[0];
      // The stack is captured before RemoveUnit, so the emptiness check uses the stack the unit
      // was in.
      Stack parentStack = unit.ParentStack;
      unit.ParentStack.RemoveUnit(unit, true);
      if (parentStack.Units.Count == 0) Stack.DeleteStack(parentStack);
      Unit.DestroyUnit(unit);
    } else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Objective) {
      Objective.DestroyObjective((Objective)GameGlobal.GameManager.SelectedObject);
    } else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is SupplySource) {
      SupplySource.DestroySupplySource((SupplySource)GameGlobal.GameManager.SelectedObject);
    } else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield && GameGlobal.GameManager._panelInfo.SelectedAirUnits.Count > 0) {
      ScenarioData.AirUnits.Remove(GameGlobal.GameManager._panelInfo.SelectedAirUnits[0]);
    } else if (GameGlobal.GameManager.SelectedObject != null && GameGlobal.GameManager.SelectedObject is Airfield) {
      var airfield = (Airfield)GameGlobal.GameManager.SelectedObject;
      if (ScenarioData.AirUnits.Where(x => x.AirfieldId == airfield.AirfieldId).Any()) {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "All air units must be removed from the Airfield before deleting the Airfield.");
        return;
      }
      Airfield.DestroyAirfield(airfield);
    }
  }

}
