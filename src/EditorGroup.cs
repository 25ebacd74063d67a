/*
 * Edits one unit group: its short and full names, side and mobility toggles, and command range.
 * New groups get the next id, and existing groups are edited in place. Saving and deleting both
 * renumber every group's Code per side and refresh the groups panel. Delete asks for confirmation
 * through the shared message dialog and subscribes a handler that removes itself when the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameGlobal;

public class EditorGroup : EditorBase {

  bool _isNew;
  Group _group;

  void Update() {
    CheckTabNavigation();
  }

  public void Initialize() {

    // Tab controls
    List<Selectable> selectableList = new List<Selectable>();
    AddTabInput(selectableList, GetPanel().Find("Name"));
    AddTabInput(selectableList, GetPanel().Find("FullName"));
    AddTabToggle(selectableList, GetPanel().Find("IsAxis"));
    AddTabToggle(selectableList, GetPanel().Find("IsMobile"));
    AddTabInput(selectableList, GetPanel().Find("CommandRange"));
    InitializeTabOrder(selectableList);

  }

  public override void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0) {

    try {

      // New object or edit existing one?
      if (data == null || createDuplicate) {
        _isNew = true;
        // The id is consumed when the dialog opens, even if the dialog is then cancelled.
        int id = ScenarioData.NextGroupId; ScenarioData.NextGroupId = id + 1;
        _group = new Group(id, "", "", null, true, false, 0, null, 4, "", "", "", "", 0, "", null);
      } else {
        _isNew = false;
        _group = (Group)data;
      }

      // Prepare dialog
      DialogInputSetText(GetPanel().Find("Name"), _group.Name);
      DialogInputSetText(GetPanel().Find("FullName"), _group.FullName);
      DialogToggleSetOn(GetPanel().Find("IsAxis"), _group.IsAxis);
      DialogToggleSetOn(GetPanel().Find("IsMobile"), _group.IsMobile);
      DialogInputSetInt(GetPanel().Find("CommandRange"), _group.CommandRange);
      // Delete is offered only for existing groups, since a new group is not yet in the scenario.
      GetPanel().Find("ButtonDelete").gameObject.SetActive(!_isNew);

      // Open dialog
      this.gameObject.SetActive(true);
      SelectFirstControl();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
  }

  void SelectFirstControl() {
    EventSystem.current.SetSelectedGameObject(GetPanel().Find("Name").Find("Input").gameObject, new BaseEventData(EventSystem.current));
  }

  Transform GetPanel() {
    return this.gameObject.transform.Find("Panel");
  }

  bool ValidateData() {

    try {

      // Validate data
      if ((DialogInputGetText(GetPanel().Find("Name")) ?? "") == "") {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Name is not defined");
        return false;
      }
      if ((DialogInputGetText(GetPanel().Find("FullName")) ?? "") == "") {
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "FullName is not defined");
        return false;
      }

      // Valid
      return true;

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
      return false;
    }

  }

  public void ButtonDelete_Click() {
    // Deletion is refused while any stack still belongs to the group.
    if (_group.Stacks.Count > 0) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "All units must be removed from the Group before deleting the Group.");
        return;
    }
    // Subscribing before Show ensures the handler sees this prompt's close.
    GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
    // The argument tag lets the handler tell this prompt apart from other uses of the same dialog.
    GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to delete selected object?", "DeleteGroup");
  }

  public void ButtonCancel_Click() {
    CloseDialog();
  }

  public void ButtonSave_Click() {

    try {

      if (!ValidateData()) return;

      // Save output
      _group.Name = DialogInputGetText(GetPanel().Find("Name"));
      _group.FullName = DialogInputGetText(GetPanel().Find("FullName"));
      _group.IsAxis = DialogToggleGetOn(GetPanel().Find("IsAxis"));
      _group.IsMobile = DialogToggleGetOn(GetPanel().Find("IsMobile"));
      _group.CommandRange = DialogInputGetInt(GetPanel().Find("CommandRange"));

      if (_isNew) ScenarioData.Groups.Add(_group);
      RecalculateGroupCodes();
      GameGlobal.GameManager._panelGroups.RefreshPanel(); 

      CloseDialog();

    } catch (Exception ex) {
      GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, $"Error: {ex.Message}");
    }
  }

  /// <summary>
  /// Codes are 1-based positions within each side in list order, so Axis groups A and B plus Allied
  /// group C get 1, 2 and 1; removing a group shifts later codes down.
  /// </summary>
  void RecalculateGroupCodes() {
    var groupsAxis = ScenarioData.Groups.Where(x => x.IsAxis).ToList();
    for (int i = 0; i < groupsAxis.Count; i++) {
      groupsAxis[i].Code = i + 1;
    }
    var groupsAllies = ScenarioData.Groups.Where(x => !x.IsAxis).ToList();
    for (int i = 0; i < groupsAllies.Count; i++) {
      groupsAllies[i].Code = i + 1;
    }
  }

  void MessageDialog_OnPanelClosed(DialogMessageButton button) {

    // Unsubscribes first, for any button, so a later delete prompt does not run this handler
    // twice.
    GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;

    // Delete Group
    if (GameGlobal.MessageDialog.Argument == "DeleteGroup" && button == DialogMessageButton.OK) {
      // The group is removed from both lists, since it may be in either one.
      ScenarioData.Groups.Remove(_group);
      ScenarioData.GroupsInactive.Remove(_group);
      RecalculateGroupCodes();
      GameGlobal.GameManager._panelGroups.RefreshPanel();
      CloseDialog();
    }

  }

}
