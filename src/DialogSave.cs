/*
 * Shows a save dialog that lists existing saves from a folder chosen by the save type. The player
 * picks an entry by click or arrow keys, or types a name, and the current scenario or campaign is
 * written under that name. Show sets the folder and extension, fills the scroll list from disk and
 * activates the panel; Hide empties the list and input and raises OnPanelClosed. ButtonSave_Click
 * validates the name and asks for confirmation through the shared message dialog when the target
 * exists, finishing in MessageDialog_OnPanelClosed. The static methods convert ScenarioSave to and
 * from JSON, encrypting save-game files unless readable saves are enabled.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class DialogSave : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Receives a success flag and a path; Hide is the only raiser here and passes false and null.
    /// </summary>
    public delegate void DialogSaveClosedEvent(bool isOK, string filePath);
    public event DialogSaveClosedEvent OnPanelClosed;

    /// <summary>
    /// Cloned once per listed entry; it needs an EventTrigger, a child named ItemText with a
    /// TextMeshProUGUI, and an Image on its root that serves as the selection highlight.
    /// </summary>
    public GameObject _scenarioItemTemplate;

    /// <summary>
    /// Show sets the type, folder and extension before the list is filled, because FillScenarioList
    /// and GetFilePath read them.
    /// </summary>
    private DialogSaveType _dialogSaveType = DialogSaveType.SaveGame;
    private string _folder = "";
    private string _extension = "";
    /// <summary>
    /// Holds the ItemText object of the highlighted row, or null before anything is selected.
    /// </summary>
    private GameObject _selectedItemText;
    /// <summary>
    /// Passed to SaveScenario so an existing save object is reused instead of a new one.
    /// </summary>
    private ScenarioSave _originalScenarioSave;

    #endregion Variables

    #region UI events

    /// <summary>
    /// Joins folder, typed name and extension by plain concatenation: folder F, name Game1 and
    /// extension .x give F/Game1.x; for campaigns the extension is empty, so this is the folder
    /// path.
    /// </summary>
    private string GetFilePath()
    {
        string name = this.gameObject.transform.Find("InputScenarioName").GetComponent<TMP_InputField>().text;
        return _folder + "/" + name + _extension;
    }

    // Use this for initialization
    void Start()
    {
        GameGlobal.Sound.InitializeUISounds(this.transform);
    }

    // Update is called once per frame
    void Update()
    {
        // exit if the dialog is not visible
        if (!GameGlobal.IsTopmostDialog(this.gameObject))
        {
            // A dialog that is not topmost returns here, skipping key handling, resolution keys
            // and scrolling alike.
            return;
        }
        else if (Input.GetKeyDown(KeyCode.Escape)) // cancel
        {
            ButtonCancel_Click();
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) // save
        {
            // Enter runs the same validation and overwrite prompt as the Save button.
            ButtonSave_Click();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow)) // previous scenario
        {
            SelectPreviousItem();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow)) // next scenario
        {
            SelectNextItem();
        }

        // checking resolution shortcut keys        
        GameManager.CheckResolutionKeys();

        //scroll
        Util.CheckScroll(this.gameObject.transform.Find("ScrollScenarios"), 100);
    }

    private void SelectPreviousItem()
    {
        var content = this.gameObject.transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;
        // Starts at the second row because the first has no predecessor; with the first row or
        // nothing selected, no row matches and the selection stays.
        for (var i = 1; i < content.childCount; i++)
        {
            if (content.GetChild(i).transform.Find("ItemText").gameObject.Equals(_selectedItemText))
            {
                SelectScenarioItem(content.GetChild(i - 1).transform.Find("ItemText").gameObject);
                FitInsideScroll();
                return;
            }
        }
    }

    private void SelectNextItem()
    {
        var content = this.gameObject.transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;
        // Stops before the last row, which has no successor.
        for (var i = 0; i < content.childCount - 1; i++)
        {
            if (content.GetChild(i).transform.Find("ItemText").gameObject.Equals(_selectedItemText))
            {
                SelectScenarioItem(content.GetChild(i + 1).transform.Find("ItemText").gameObject);
                FitInsideScroll();
                return;
            }
        }
    }

    /// <summary>
    /// Shifts the content vertically so the selected row is inside the viewport. Bottom check
    /// example: viewport height 300, content y 0, row y -320, row height 30 gives 300+0-320-30 =
    /// -50, so content moves to y 50. Top check example: content y 200, row y -150 gives 50, so
    /// content moves to 150 and the row sits on the top edge. The top check runs second, so it wins
    /// when both apply.
    /// </summary>
    private void FitInsideScroll()
    {
        var viewport = this.gameObject.transform.Find("ScrollScenarios").Find("Viewport");
        var content = viewport.Find("Content");

        // bottom
        var yBottomOut = viewport.GetComponent<RectTransform>().rect.height + content.localPosition.y + _selectedItemText.transform.parent.localPosition.y - _selectedItemText.GetComponent<RectTransform>().rect.height;
        if (yBottomOut < 0)
        {
            content.localPosition = new Vector3(content.localPosition.x, content.localPosition.y - yBottomOut);
        }

        // top
        var yTopOut = content.localPosition.y + _selectedItemText.transform.parent.localPosition.y;
        if (yTopOut > 0)
        {
            content.localPosition = new Vector3(content.localPosition.x, content.localPosition.y - yTopOut);
        }
    }

    #endregion

    #region Show/hide methods

    /// <summary>
    /// The list is only emptied by ClearForm in Hide, so each Show relies on the previous Hide. A
    /// null originalSaveName leaves the input as ClearForm left it.
    /// </summary>
    public void Show(DialogSaveType dialogSaveType, string originalSaveName, ScenarioSave originalScenarioSave = null)
    {
        _dialogSaveType = dialogSaveType;
        _originalScenarioSave = originalScenarioSave;

        switch (dialogSaveType)
        {
            case DialogSaveType.SaveGame:
                _folder = GameGlobal.SaveFolder;
                _extension = GameGlobal.SaveGameExtension;
                break;
            case DialogSaveType.SaveCustomScenario:
                _folder = GameGlobal.CustomScenarioFolder;
                _extension = GameGlobal.ScenarioFileExtension;
                break;
            case DialogSaveType.SaveCampaign:
                _folder = GameGlobal.CampaignFolder;
                // Campaigns are folders, so there is no extension to append or filter on.
                _extension = "";
                break;
        }

        FillScenarioList();
        if (originalSaveName != null)
        {
            this.gameObject.transform.Find("InputScenarioName").GetComponent<TMP_InputField>().text = originalSaveName;
        }
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        // clean up procs
        ClearForm();

        // Raised with false and null even after a successful save, since both save paths finish by
        // calling Hide.
        this.gameObject.SetActive(false);

        // raise event
        if (OnPanelClosed != null)
        {
            OnPanelClosed(false, null);
        }
    }

    #endregion

    private void FillScenarioList()
    {
        string[] files = null;
        // Campaigns are listed by directory name; other types by files matching *extension in the
        // folder.
        if (_dialogSaveType == DialogSaveType.SaveCampaign)
        {
            files = Util.GetDirectoryNames(_folder);
        }
        else
        {
            files = Directory.GetFiles(_folder, "*" + _extension);
        }

        var contentPanel = this.gameObject.transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;

        // Populate list with game objects that have the ItemText script attached
        foreach (var file in files)
        {
            var scenarioItem = (GameObject)Instantiate(_scenarioItemTemplate, contentPanel);
            var itemText = scenarioItem.transform.Find("ItemText").GetComponent<TextMeshProUGUI>();
            // File entries show the bare name so that selecting one puts text in the input that
            // GetFilePath can turn back into the same path.
            itemText.text = _dialogSaveType == DialogSaveType.SaveCampaign ? file : Path.GetFileNameWithoutExtension(file);

            // attach click event
            var trigger = scenarioItem.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            // The clicked row is not captured here; ScenarioItem_Click takes it from the pointer
            // raycast.
            entry.callback.AddListener((data) => { ScenarioItem_Click((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
    }

    // select scenario item
    private void ScenarioItem_Click(PointerEventData data)
    {
        GameObject selectedObject = null;
        if (data != null)
        {
            // The raycast hit becomes the selection, so SelectScenarioItem expects it to have a
            // TextMeshProUGUI and a parent with an Image.
            selectedObject = data.pointerCurrentRaycast.gameObject;
        }

        SelectScenarioItem(selectedObject);
    }

    private void SelectScenarioItem(GameObject selectedObject)
    {
        // deselect previous
        if (_selectedItemText != null)
        {
            // Highlighting is the parent row's Image being enabled.
            _selectedItemText.transform.parent.GetComponent<Image>().enabled = false;
        }

        // select new one
        if (selectedObject != null)
        {
            selectedObject.transform.parent.GetComponent<Image>().enabled = true;
            _selectedItemText = selectedObject;

            // Copying the row text into the input makes Save target that entry.
            this.gameObject.transform.Find("InputScenarioName").GetComponent<TMP_InputField>().text = selectedObject.GetComponent<TextMeshProUGUI>().text;
        }
    }

    private void ClearForm()
    {
        // clear text
        this.gameObject.transform.Find("InputScenarioName").GetComponent<TMP_InputField>().text = string.Empty;

        // clear selection list
        var contentPanel = this.gameObject.transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;
        foreach (Transform child in contentPanel)
        {
            Destroy(child.gameObject);
        }
    }

    // cancel button
    public void ButtonCancel_Click()
    {
        Hide();
    }

    // save button
    public void ButtonSave_Click()
    {
        // validations

        var filePath = GetFilePath();

        // Campaign names use ScreenCampaign's own validation, and the overwrite check looks for a
        // directory rather than a file.
        if (_dialogSaveType == DialogSaveType.SaveCampaign)
        {
            if (!ScreenCampaign.ValidateCampaignName(filePath))
            {
                return;
            }

            if (Directory.Exists(filePath))
            {
                // prompt if user wants to override
                GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
                GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Folder with this name already exists. Do you want to replace it?");
                return;
            }
            else if (!SaveCampaignDetail(filePath))
            {
                return;
            }
        }
        else
        {
            // On failure the validator has already shown its message.
            var result = ValidateScenarioFilename(filePath);
            if (!result)
            {
                return;
            }

            if (File.Exists(filePath))
            {
                // prompt if user wants to override
                GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
                GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "File with this name already exists. Do you want to replace it?");
                return;
            }
            else
            {
                // update inner name for custom scenario to the new one
                if (_folder == GameGlobal.CustomScenarioFolder)
                {
                    // The custom scenario's inner name follows the file name only on this path;
                    // the overwrite path through MessageDialog_OnPanelClosed saves without
                    // changing ScenarioName.
                    ScenarioData.ScenarioName = Path.GetFileNameWithoutExtension(filePath);
                }

                if (!SaveScenario(filePath, _originalScenarioSave))
                {
                    return;
                }
            }
        }

        // Hide raises OnPanelClosed before the confirmation message appears.
        Hide();
        GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, _dialogSaveType == DialogSaveType.SaveCampaign ? "Campaign saved." : "Game saved.");
    }
    /// <summary>
    /// Runs scenario write, SaveName, SaveCurrentCampaign and SaveCampaignToSubfolder in order; the
    /// first false stops the chain and returns false, leaving earlier writes on disk.
    /// </summary>
    private static bool SaveCampaignDetail(string filePath)
    {
        // The active scenario is written into the campaign's scenario path before the campaign
        // itself. If that write fails, the campaign is not saved.
        if (!SaveScenario(ScreenCampaign.GetScenarioPath(ScenarioData.ScenarioName)))
        {
            return false;
        }

        // For a campaign path such as C/My Campaign this gives My Campaign.
        CampaignData.SaveName = Path.GetFileNameWithoutExtension(filePath);
        if (!ScreenCampaign.SaveCurrentCampaign())
        {
            return false;
        }

        if (!ScreenCampaign.SaveCampaignToSubfolder())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rereads the path from the input when the prompt closes; any button other than OK leaves the
    /// dialog open with nothing saved.
    /// </summary>
    private void MessageDialog_OnPanelClosed(DialogMessageButton button)
    {
        var filePath = GetFilePath();

        // Detached before saving, so the message dialogs shown afterwards do not call back into
        // this handler.
        GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;

        if (button == DialogMessageButton.OK)
        {
            if (_dialogSaveType == DialogSaveType.SaveCampaign)
            {
                if (!SaveCampaignDetail(filePath))
                {
                    return;
                }
            }
            else
            {
                if (!SaveScenario(filePath, _originalScenarioSave))
                {
                    return;
                }
            }

            Hide();
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, _dialogSaveType == DialogSaveType.SaveCampaign ? "Campaign saved." : "Game saved.");
        }
    }



    // SAVE/LOAD METHODS

    public static bool SaveScenario(string filePath, ScenarioSave originalSave = null)
    {
        // Validation failures show their own messages; any exception from preparing, serializing
        // or writing is shown as an error and yields false.
        try
        {
            if (!ValidateScenarioFilename(filePath))
            {
                return false;
            }

            ScenarioSave save = originalSave;
            if (save == null)
            {
                save = new ScenarioSave();
            }

            if (!ScenarioData.ValidateScenario(false))
            {
                return false;
            }

            // Recalculation and data preparation must precede serialization, since JsonUtility
            // writes the object as it stands.
            save.RecalculateScenario();
            save.PrepareData();

            // The extension is compared case-insensitively; scenario files are written without
            // their Script.
            if (Path.GetExtension(filePath).ToUpper() == GameGlobal.ScenarioFileExtension.ToUpper())
            {
                save.Script = null;
            }

            // write JSON
            var json = JsonUtility.ToJson(save, true);

            // remove empty JSON values
            json = Util.JsonRemoveEmpty(json);

            // encrypt game
            if (!GameGlobal.ReadableSavegames && Path.GetExtension(filePath).ToUpper() == GameGlobal.SaveGameExtension.ToUpper())
            {
                json = StringCipher.Encrypt(json, GameGlobal.EncryptKey);
            }

            // WriteAllText replaces an existing file, so the confirmation prompt is the only guard
            // against overwriting.
            File.WriteAllText(filePath, json);

            return true;
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
            return false;
        }
    }

    public static bool LoadScenario()
    {
        try
        {
            ScenarioSave save = null;

            // In the editor a null or empty NewScenarioPath starts a blank scenario on
            // NewScenarioMap named NEW SCENARIO; otherwise the chosen scenario is loaded. Both
            // mark it as not original.
            if (GameGlobal.GameMode == GameModeType.ScenarioEditor)
            {
                save = new ScenarioSave();

                if (GameGlobal.NewScenarioPath == null || GameGlobal.NewScenarioPath == "")
                {
                    save.ScenarioMap = GameGlobal.NewScenarioMap;
                    save.LoadData(GameGlobal.NewGameIsAxis, GameGlobal.NewGameAILevel, GameGlobal.NewGameMultiplayer);
                    ScenarioData.ScenarioName = "NEW SCENARIO";
                }
                else
                {
                    save = GetScenarioSave(ScreenScenario.GetScenarioJson(GameGlobal.NewScenarioPath));
                    save.LoadData(GameGlobal.NewGameIsAxis, GameGlobal.NewGameAILevel, GameGlobal.NewGameMultiplayer);
                }

                ScenarioData.IsOriginal = false;
            }
            else
            {
                // for client scenario will be synced over the network
                var json = "";
                // A multiplayer client that is not host uses the JSON received from the host; the
                // host and single player read the scenario from disk.
                if (GameGlobal.NewGameMultiplayer && !GameGlobal.Multiplayer_IsHost)
                {
                    json = GameGlobal.NewGameScenarioJSON;
                }
                else
                {
                    json = ScreenScenario.GetScenarioJson(GameGlobal.NewGameScenario);
                }

                save = GetScenarioSave(json);
                save.LoadData(GameGlobal.NewGameIsAxis, GameGlobal.NewGameAILevel, GameGlobal.NewGameMultiplayer);
                // The validation result is not checked on this path.
                ScenarioData.ValidateScenario(false);
            }

            // Set only after loading succeeded; an exception leaves the previous SaveData in
            // place.
            ScenarioData.SaveData = save;

            return true;
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
            return false;
        }
    }

    public static ScenarioSave GetScenarioSave(string json)
    {
        // check if json is encrypted
        try
        {
            // Every input is passed to Decrypt; if it throws, json keeps its original text and is
            // parsed as plain JSON, so encrypted and readable saves both load.
            json = StringCipher.Decrypt(json, GameGlobal.EncryptKey);
        }
        catch { }

        return JsonUtility.FromJson<ScenarioSave>(json);
    }

    // generic scenario name validation
    public static bool ValidateScenarioFilename(string filePath)
    {
        // Only the name without folder or extension is checked; its length must be 1 to 50
        // characters.
        var scenarioName = Path.GetFileNameWithoutExtension(filePath);
        if (scenarioName.Length == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Scenario name can't be blank.");
            return false;
        }
        else if (scenarioName.Length > 50)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Scenario name must be 50 characters or less.");
            return false;
        }
        // only allow A-Z, 0-9, _, space, brackets and -
        else if (!Regex.IsMatch(scenarioName, "^[A-Za-z0-9_ ()\\-]+$"))
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Invalid characters in scenario name.");
            return false;
        }

        return true;
    }
}
