using UnityEngine;

/// <summary>
/// The scenario editor's part of the game manager: its dialogs, and opening them.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    // The editor's dialogs. They sit under MainManager's editor-dialog container, which
    // GameGlobal.HideDialogs and IsTopmostDialog walk.
    public EditorMenu _menuEditorDialog;
    public EditorScenario _scenarioEditorDialog;
    public EditorStartingAreas _startingAreasEditorDialog;
    public EditorObjective _objectiveEditorDialog;
    public EditorSupplySource _supplySourceEditorDialog;
    public EditorAirfield _airfieldEditorDialog;
    public EditorGroup _groupEditorDialog;
    public EditorUnit _unitEditorDialog;
    public EditorAirUnit _airUnitEditorDialog;

    // Hands the editor dialogs to GameGlobal and sets up their tab order and lists once: their
    // Initialize adds dropdown options, so a second call would list them twice.
    private void SetEditorDialogs()
    {
        GameGlobal.MenuEditorDialog = _menuEditorDialog;
        GameGlobal.ScenarioEditorDialog = _scenarioEditorDialog;
        GameGlobal.StartingAreasEditorDialog = _startingAreasEditorDialog;
        GameGlobal.ObjectiveEditorDialog = _objectiveEditorDialog;
        GameGlobal.SupplySourceEditorDialog = _supplySourceEditorDialog;
        GameGlobal.AirfieldEditorDialog = _airfieldEditorDialog;
        GameGlobal.GroupEditorDialog = _groupEditorDialog;
        GameGlobal.UnitEditorDialog = _unitEditorDialog;
        GameGlobal.AirUnitEditorDialog = _airUnitEditorDialog;

        _scenarioEditorDialog.Initialize();
        _startingAreasEditorDialog.Initialize();
        _objectiveEditorDialog.Initialize();
        _supplySourceEditorDialog.Initialize();
        _airfieldEditorDialog.Initialize();
        _groupEditorDialog.Initialize();
        _unitEditorDialog.Initialize();
        _airUnitEditorDialog.Initialize();
    }

    /// <summary>
    /// Opens an editor dialog on data (null: a new object; createDuplicate: a copy of data), at
    /// the hex col,row where the new object goes. A map order being given (minefield, box) ends.
    /// </summary>
    public void ShowScenarioPanel(EditorBase dialog, object data, bool createDuplicate, int col = 0, int row = 0)
    {
        ChangeOrder(OrderMode.None);
        dialog.ShowDialog(data, createDuplicate, col, row);
    }

    /// <summary>
    /// Shows or hides the AI's map overlays (its areas, links and engagements).
    /// </summary>
    public void UpdateAIHUD(bool show)
    {
        GameGlobal.AIAreaHUD.gameObject.SetActive(show);
        GameGlobal.AILinksHUD.gameObject.SetActive(show);
        GameGlobal.AIEngagementsHUD.gameObject.SetActive(show);
    }
}
