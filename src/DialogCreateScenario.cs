/*
 * Lists saved scenarios and lets the player open one, or start a blank one, in the scenario
 * editor. FillScrollScenario reads every scenario file in the folder chosen by the Original
 * toggle. It sorts the names by each file's stored start time, rebuilds the scroll list and
 * selects the first entry. Clicks on entries go through SelectScenarioItem, which keeps the one
 * highlighted item text in _selectedItemText. Both editor buttons set GameGlobal.NewScenarioMap
 * and NewScenarioPath before calling PreGameManager.LoadInGame, then hide the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogCreateScenario : MonoBehaviour
{
    public delegate void DialogCreateScenarioClosedEvent(bool isOK);
    public event DialogCreateScenarioClosedEvent OnPanelClosed;

    /// <summary>
    /// Prefab cloned once per scenario. It needs an ItemText child with a TextMeshPro component and
    /// an EventTrigger on its root.
    /// </summary>
    public GameObject _scenarioItemTemplate;
    /// <summary>
    /// ItemText object of the highlighted entry; its parent's Image is the highlight. Stays null
    /// when no entry was ever selected, and then Load does nothing.
    /// </summary>
    private GameObject _selectedItemText;

    #region Private voids

    /// <summary>
    /// When the Original toggle is on, the shipped scenario folder is used; otherwise the custom
    /// folder is used.
    /// </summary>
    private string GetFolder()
    {
        if (!GetIsOriginal())
        {
            return GameGlobal.CustomScenarioFolder;
        }
        else
        {
            return GameGlobal.ScenarioFolder;
        }
    }

    #endregion Private voids

    #region Events

    private void Update()
    {
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonClose_Click();
        }

        GameManager.CheckResolutionKeys();

        // Scroll handling runs only while this dialog is topmost, because of the early return
        // above.
        Util.CheckScroll(GetPanel2().Find("ScrollScenarios"), 100f);
    }

    #endregion Events

    #region Public voids

    public void Show()
    {
        // Any exception while reading files, such as a missing folder or an unparsable start time,
        // is shown in a message box, and this call does not activate the dialog.
        try
        {
            FillScrollScenario();
            gameObject.SetActive(true);
        }
        catch (Exception exception)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + exception.Message);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (OnPanelClosed != null)
        {
            // Always reports true, whichever button closed the dialog.
            OnPanelClosed(true);
        }
    }

    public void FillScrollScenario()
    {
        // Only the top level of the folder is searched, since Directory.GetFiles is called without
        // a search option.
        List<string> paths = new List<string>(Directory.GetFiles(GetFolder(), "*" + GameGlobal.ScenarioFileExtension));
        ScenarioSave save;
        var files = new List<CampaignFileInfo>();
        foreach (var path in paths)
        {
            save = DialogSave.GetScenarioSave(File.ReadAllText(path));
            // The stored start time must be parseable by DateTime.Parse. A bad value throws and
            // aborts the whole fill.
            files.Add(new CampaignFileInfo(Path.GetFileNameWithoutExtension(path), DateTime.Parse(save.GameStartTime)));
        }
        // Replaces the path list with bare file names ordered by start time, oldest first. OrderBy
        // is stable, so equal times keep the directory order.
        paths = Enumerable.ToList(Enumerable.Select(Enumerable.OrderBy(files, x => x.Start), x => x.Name));

        Transform scenarioContainer = GetPanel2().Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;
        // Destroy takes effect at the end of the frame, so the old entries still exist during the
        // rest of this call.
        foreach (Transform child in scenarioContainer) { Destroy(child.gameObject); }

        var selectedFirstItem = false;
        foreach (string path in paths)
        {
            GameObject scenarioItem = Instantiate(_scenarioItemTemplate, scenarioContainer);
            scenarioItem.transform.Find("ItemText").GetComponent<TMPro.TextMeshProUGUI>().text = path;
            var triggers = scenarioItem.GetComponent<EventTrigger>();
            var trigger = new EventTrigger.Entry();
            trigger.eventID = EventTriggerType.PointerClick;
            // The listener takes the clicked object from the pointer raycast rather than capturing
            // scenarioItem.
            trigger.callback.AddListener((data) => { ScenarioItem_Click(data as PointerEventData); });
            triggers.triggers.Add(trigger);
            if (!selectedFirstItem)
            {
                // The first entry is highlighted so Load has a target without a click. Any
                // previous highlight is switched off first.
                SelectScenarioItem(scenarioItem.transform.Find("ItemText").gameObject);
                selectedFirstItem = true;
            }
        }
    }

    private void ScenarioItem_Click(PointerEventData data)
    {
        GameObject selectedObject = null;
        if (data != null)
        {
            selectedObject = data.pointerCurrentRaycast.gameObject;
        }
        SelectScenarioItem(selectedObject);
    }

    private void SelectScenarioItem(GameObject selectedObject)
    {
        // With a null selection, the old highlight is switched off but _selectedItemText still
        // points to the old item, so Load still uses it.
        if (_selectedItemText != null)
        {
            _selectedItemText.transform.parent.GetComponent<Image>().enabled = false;
        }
        if (selectedObject != null)
        {
            selectedObject.transform.parent.GetComponent<Image>().enabled = true;
            _selectedItemText = selectedObject;
        }
    }

    private Transform GetPanel()
    {
        return gameObject.transform.Find("Panel");
    }

    private Transform GetPanel2()
    {
        return gameObject.transform.Find("Panel2");
    }

    #endregion Public voids

    #region Buttons

    public void ButtonClose_Click()
    {
        Hide();
    }

    public void ButtonNewScenario_Click()
    {
        // Map 1 is the default when neither the Map2 nor the Map3 toggle is on.
        int map = 1;
        if (GetPanel().Find("ToggleGroupMap").Find("ToggleMap2").GetComponent<Toggle>().isOn)
        {
            map = 2;
        }
        else if (GetPanel().Find("ToggleGroupMap").Find("ToggleMap3").GetComponent<Toggle>().isOn)
        {
            map = 3;
        }
        GameGlobal.NewScenarioMap = map;
        // A new scenario is requested with a map from 1 to 3 and an empty path. Loading an
        // existing file uses map 0 and a file path instead.
        GameGlobal.NewScenarioPath = "";
        PreGameManager.LoadInGame(null, null, true, AILevelType.Normal, false, true, Steamworks.CSteamID.Nil, GameModeType.ScenarioEditor);
        Hide();
    }

    public void ButtonLoadScenario_Click()
    {
        if (_selectedItemText == null)
        {
            return;
        }
        // The path is rebuilt from the item's displayed name and the folder picked by the current
        // toggle state. Example: name X becomes the folder, "/", X and the scenario extension.
        string name = _selectedItemText.transform.GetComponent<TMPro.TextMeshProUGUI>().text;
        string scenarioPath = GetFolder() + "/" + name + GameGlobal.ScenarioFileExtension;
        GameGlobal.NewScenarioMap = 0;
        GameGlobal.NewScenarioPath = scenarioPath;
        PreGameManager.LoadInGame(null, null, true, AILevelType.Normal, false, true, Steamworks.CSteamID.Nil, GameModeType.ScenarioEditor);
        Hide();
    }

    /// <summary>
    /// Rebuilds the list from the folder chosen by the current toggle state, which also moves the
    /// selection to the first entry.
    /// </summary>
    public void UpdateScreenType()
    {
        FillScrollScenario();
    }

    private bool GetIsOriginal()
    {
        return GetPanel2().Find("ToggleGroupScenarioType").Find("ToggleOriginal").GetComponent<Toggle>().isOn;
    }

    #endregion Buttons
}
