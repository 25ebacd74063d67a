using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Player picks a scenario, a saved game, a tutorial or the next campaign battle and starts it.
public class ScreenScenario : MonoBehaviour
{
    public GameObject _scenarioItemTemplate;
    public GameObject _historyItemTemplate;
    private bool _isMultiplayer;
    private bool _isHost;
    private string _filePath = "";
    private GameObject _selectedItem;
    private ScenarioSave _scenarioSave;
    // The file behind each list item (its ItemText object): an original and a custom scenario may
    // share a name, so the item's text alone does not tell the file.
    private readonly Dictionary<GameObject, string> _itemPaths = new Dictionary<GameObject, string>();

    #region Unity Events Handling

    private void Start()
    {
        UpdateResolution();
        GameGlobal.Sound.InitializeUISounds(transform);

        // The orders and the difficulty text depend on the chosen side and AI level, so the form
        // follows the toggles.
        Transform side = transform.Find("ToggleGroupSide");
        Transform difficulty = transform.Find("ToggleGroupDifficulty");
        foreach (Transform toggle in new[] { side.Find("ToggleAxis"), side.Find("ToggleAllies"), difficulty.Find("ToggleEasy"), difficulty.Find("ToggleNormal"), difficulty.Find("ToggleHard") })
        {
            toggle.GetComponent<Toggle>().onValueChanged.AddListener((isOn) => { UpdateFormData(); });
        }
    }

    private void Update()
    {
        // Keyboard navigation and Escape are ignored while a dialog is open, so Escape does not
        // close this screen underneath a message.
        if (GameGlobal.IsDialogVisible())
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            SelectPreviousItem();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            SelectNextItem();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonBack_Click();
        }

        GameManager.CheckResolutionKeys();
        Util.CheckScroll(transform.Find("ScrollScenarios"), 100);
        UpdateResolution();
    }

    private void SelectPreviousItem()
    {
        Transform tr = transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;

        for (int i = 1; i < tr.childCount; ++i)
        {
            if (tr.GetChild(i).Find("ItemText").gameObject.Equals(_selectedItem))
            {
                SelectScrollItem(tr.GetChild(i - 1).Find("ItemText").gameObject);
                break;
            }
        }
    }

    private void SelectNextItem()
    {
        Transform tr = transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;

        for (int i = 0; i < tr.childCount - 1; ++i)
        {
            if (tr.GetChild(i).Find("ItemText").gameObject.Equals(_selectedItem))
            {
                SelectScrollItem(tr.GetChild(i + 1).Find("ItemText").gameObject);
                break;
            }
        }
    }

    private void UpdateResolution()
    {
        // Back is pinned to the bottom-left screen corner and Play to the bottom-right.
        Vector3 v3 = GameGlobal.Camera.ViewportToScreenPoint(new Vector3(1, 1, 0));
        transform.Find("ButtonBack").GetComponent<RectTransform>().position = new Vector3(0, 0);
        transform.Find("ButtonPlay").GetComponent<RectTransform>().position = new Vector2(v3.x, 0);
    }

    #endregion

    /// <summary>
    /// isHost is true for the player who creates a multiplayer game; DialogScenario passes its
    /// multiplayer flag for both.
    /// </summary>
    public void Show(GameModeType gameModeType, bool isMultiplayer, bool isHost)
    {
        GameGlobal.GameMode = gameModeType;
        _isMultiplayer = isMultiplayer;
        _isHost = isHost;

        // Filled before the screen shows, so a list that cannot be read leaves the previous
        // screen in place.
        ClearFormData();
        FillScrollList();

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // The files the list offers in the current game mode.
    private List<string> GetScenarioFiles()
    {
        switch (GameGlobal.GameMode)
        {
            case GameModeType.NewScenario:
                // Originals first, then the player's own scenarios, each in order of start date.
                return GetFilesByStart(GameGlobal.ScenarioFolder).Concat(GetFilesByStart(GameGlobal.CustomScenarioFolder)).ToList();
            case GameModeType.LoadScenario:
                return GetSavedGames();
            case GameModeType.Tutorial:
                // The tutorials are assets of the game, named as their files: the path is the
                // asset's name with the tutorial extension, and GetScenarioJson gives its text.
                return GetTutorials().Select(x => x.name + GameGlobal.TutorialExtension).ToList();
            default:
                // A campaign offers its next battle only: the copy in the campaign folder, saved
                // there when the battle was left or saved.
                return new List<string> { ScreenCampaign.GetScenarioPath(CampaignData.CurrentScenario) };
        }
    }

    // The saved games, the latest first.
    private static List<string> GetSavedGames()
    {
        if (!Directory.Exists(GameGlobal.SaveFolder))
        {
            return new List<string>();
        }
        return Directory.GetFiles(GameGlobal.SaveFolder, "*" + GameGlobal.SaveGameExtension)
            .OrderByDescending(x => File.GetLastWriteTimeUtc(x)).ThenBy(x => Path.GetFileName(x)).ToList();
    }

    private static List<TextAsset> GetTutorials()
    {
        return new[] { GameGlobal.FileTutorial1, GameGlobal.FileTutorial2, GameGlobal.FileTutorial3 }.Where(x => x != null).ToList();
    }

    private static List<string> GetFilesByStart(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return new List<string>();
        }

        List<CampaignFileInfo> files = new List<CampaignFileInfo>();
        foreach (string file in Directory.GetFiles(folder, "*" + GameGlobal.ScenarioFileExtension))
        {
            // A file that cannot be read is left out, so one broken custom scenario does not hide
            // the others.
            try
            {
                ScenarioSave save = DialogSave.GetScenarioSave(GetScenarioJson(file));
                files.Add(new CampaignFileInfo(file, DateTime.Parse(save.GameStartTime)));
            }
            catch (Exception e)
            {
                Debug.Log("Scenario file skipped: " + file + ": " + e.Message);
            }
        }
        // Ties keep the name order, so the list does not depend on the file system's order.
        return files.OrderBy(x => x.Start).ThenBy(x => Path.GetFileName(x.Name)).Select(x => x.Name).ToList();
    }

    // Filling the list with the scenarios; the first one is selected.
    private void FillScrollList()
    {
        List<string> files = GetScenarioFiles();

        Transform tr = transform.Find("ScrollScenarios").GetComponent<ScrollRect>().content.transform;
        foreach (Transform t in tr)
        {
            // Destroy takes effect at the end of the frame, so old items still exist while new
            // ones are added below them.
            Destroy(t.gameObject);
        }
        _itemPaths.Clear();
        _selectedItem = null;

        foreach (string file in files)
        {
            GameObject go = Instantiate(_scenarioItemTemplate, tr);
            GameObject itemText = go.transform.Find("ItemText").gameObject;
            itemText.GetComponent<TextMeshProUGUI>().text = Path.GetFileNameWithoutExtension(file);
            _itemPaths[itemText] = file;

            EventTrigger trigger = go.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((data) => { ScenarioItem_Click((PointerEventData)data); });
            trigger.triggers.Add(entry);

            if (_selectedItem == null)
            {
                SelectScrollItem(itemText);
            }
        }
    }

    #region Item Events

    private void ScenarioItem_Click(PointerEventData data)
    {
        GameObject itemClicked = null;
        if (data != null)
        {
            itemClicked = data.pointerCurrentRaycast.gameObject;
        }
        SelectScrollItem(itemClicked);
    }

    private void SelectScrollItem(GameObject selectedObject)
    {
        if (_selectedItem != null)
        {
            // Only the parent's background image marks the selection.
            _selectedItem.transform.parent.GetComponent<Image>().enabled = false;
        }
        string filePath = "";
        if (selectedObject != null && _itemPaths.ContainsKey(selectedObject))
        {
            selectedObject.transform.parent.GetComponent<Image>().enabled = true;
            _selectedItem = selectedObject;
            filePath = _itemPaths[selectedObject];
        }
        SetScenario(filePath);
        GameGlobal.Sound.PlayButtonHover(null);
    }

    #endregion

    // Load the scenario from its file and update the form.
    private void SetScenario(string filePath)
    {
        // Cleared first, so a file that cannot be read leaves no scenario selected and Play
        // reports that a scenario must be selected.
        _scenarioSave = null;
        _filePath = "";
        if (filePath != "")
        {
            try
            {
                _scenarioSave = DialogSave.GetScenarioSave(GetScenarioJson(filePath));
                _filePath = filePath;
                // A saved game goes on, and a tutorial is played, with the side and AI level its
                // file holds.
                if (GameGlobal.GameMode == GameModeType.LoadScenario || GameGlobal.GameMode == GameModeType.Tutorial)
                {
                    SetSideAndAILevel(_scenarioSave.IsPlayerAxis, _scenarioSave.AILevel);
                }
            }
            catch (Exception e)
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
            }
        }

        UpdateFormData();
        FillTabs();
    }

    #region Update UI Data

    // Clear the screen before the list is filled.
    private void ClearFormData()
    {
        _scenarioSave = null;
        _filePath = "";

        SetSideAndAILevel(true, AILevelType.Normal);
        // The computer plays no side in a multiplayer game.
        transform.Find("ToggleGroupDifficulty").gameObject.SetActive(!_isMultiplayer);
        if (GameGlobal.IsGameModeCampaign)
        {
            // A campaign keeps the side and AI level chosen when it began.
            SetSideAndAILevel(CampaignData.IsPlayerAxis, CampaignData.AILevel);
        }

        UpdateFormData();
        FillTabs();
    }

    private void SetSideAndAILevel(bool isAxis, AILevelType aiLevel)
    {
        transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().isOn = isAxis;
        transform.Find("ToggleGroupSide").Find("ToggleAllies").GetComponent<Toggle>().isOn = !isAxis;
        transform.Find("ToggleGroupDifficulty").Find("ToggleEasy").GetComponent<Toggle>().isOn = aiLevel == AILevelType.Easy;
        transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().isOn = aiLevel == AILevelType.Normal;
        transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().isOn = aiLevel == AILevelType.Hard;
    }

    // Fill the screen with the selected scenario's data, for the chosen side and AI level.
    private void UpdateFormData()
    {
        if (_scenarioSave == null)
        {
            transform.Find("TextTitle").GetComponent<TextMeshProUGUI>().text = "";
            transform.Find("TextPeriod").GetComponent<TextMeshProUGUI>().text = "";
            transform.Find("TextDifficulty").GetComponent<TextMeshProUGUI>().text = "";
            transform.Find("Description").Find("TextDescription").GetComponent<TextMeshProUGUI>().text = "";
            transform.Find("Orders").Find("TextOrders").GetComponent<TextMeshProUGUI>().text = "";
            return;
        }

        bool isAxis = GetIsAxis();
        transform.Find("TextTitle").GetComponent<TextMeshProUGUI>().text = _scenarioSave.ScenarioName;
        transform.Find("TextPeriod").GetComponent<TextMeshProUGUI>().text = DateTime.Parse(_scenarioSave.GameStartTime).ToString("d MMMM yyyy") + " - " + DateTime.Parse(_scenarioSave.GameEndTime).ToString("d MMMM yyyy");
        transform.Find("TextDifficulty").GetComponent<TextMeshProUGUI>().text = "Difficulty: " + GetScenarioDifficultyString(_scenarioSave.DifficultyAX, _scenarioSave.DifficultyAL, isAxis, GetAILevel());
        transform.Find("Description").Find("TextDescription").GetComponent<TextMeshProUGUI>().text = _scenarioSave.Description;
        transform.Find("Orders").Find("TextOrders").GetComponent<TextMeshProUGUI>().text = isAxis ? _scenarioSave.OrdersAX : _scenarioSave.OrdersAL;
    }

    // The scenario's map on the Scenario tab, and its history, where it has one, on the History
    // tab; the battle maps of a saved game. A newly selected scenario opens on the Scenario tab.
    private void FillTabs()
    {
        string name = _scenarioSave != null ? _scenarioSave.ScenarioName : "";
        string mapPath = (_scenarioSave != null && _scenarioSave.IsOriginal ? GameGlobal.ScenarioMapsFolder : GameGlobal.CustomScenarioMapsFolder) + "/" + name + ".png";
        Transform map = transform.Find("PanelScenario").Find("ImageMap");
        map.gameObject.SetActive(_scenarioSave != null && File.Exists(mapPath));
        if (map.gameObject.activeSelf)
        {
            map.GetComponent<Image>().sprite = LoadSprite(mapPath);
        }

        Transform tr = transform.Find("PanelHistory").Find("ScrollHistory").GetComponent<ScrollRect>().content.transform;
        foreach (Transform t in tr)
        {
            Destroy(t.gameObject);
        }
        string historyPath = GameGlobal.ScenarioHistoryFolder + "/" + name + ".json";
        bool hasHistory = _scenarioSave != null && File.Exists(historyPath);
        if (hasHistory)
        {
            foreach (ScenarioHistoryItem item in JsonUtility.FromJson<ScenarioHistory>(File.ReadAllText(historyPath)).History)
            {
                GameObject go = Instantiate(_historyItemTemplate, tr);
                go.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = item.Text;
                go.transform.Find("ItemImage").GetComponent<Image>().sprite = LoadSprite(GameGlobal.ScenarioHistoryFolder + "/" + item.Image);
            }
        }
        transform.Find("ButtonHistory").gameObject.SetActive(hasHistory);
        transform.Find("ButtonBattleMaps").gameObject.SetActive(_scenarioSave != null && GameGlobal.GameMode == GameModeType.LoadScenario);
        ShowTab(ScreenScenarioTab.Scenario);
    }

    private void ShowTab(ScreenScenarioTab tab)
    {
        transform.Find("PanelScenario").gameObject.SetActive(tab == ScreenScenarioTab.Scenario);
        transform.Find("PanelHistory").gameObject.SetActive(tab == ScreenScenarioTab.History);
    }

    // An image file as a sprite, as the campaign screen loads its arrows.
    private static Sprite LoadSprite(string path)
    {
        Texture2D texture2D = new Texture2D(2, 2);
        texture2D.LoadImage(File.ReadAllBytes(path));
        return Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(.5f, .5f), 100);
    }

    #endregion

    public void ButtonScenario_Click()
    {
        ShowTab(ScreenScenarioTab.Scenario);
    }

    public void ButtonHistory_Click()
    {
        ShowTab(ScreenScenarioTab.History);
    }

    // The battle maps of the selected saved game; closing them returns to this screen.
    public void ButtonBattleMaps_Click()
    {
        GameGlobal.BattleMapsDialog.Show(_filePath, false);
    }

    public void ButtonBack_Click()
    {
        if (_isMultiplayer)
        {
            GameGlobal.MultiplayerScreen.Show();
        }
        else if (GameGlobal.IsGameModeCampaign)
        {
            GameGlobal.CampaignScreen.Show(GameModeType.ContinueCampaign, true);
        }
        else
        {
            GameGlobal.MainScreen.Show();
        }
        Hide();
    }

    // Play the selected scenario.
    public void ButtonPlay_Click()
    {
        if (_scenarioSave == null)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Scenario must be selected.");
            return;
        }

        if (_isMultiplayer)
        {
            // The host's game is opened in the lobby browser, where it waits for a player to join.
            GameGlobal.MultiplayerScreen.CreateGame(_scenarioSave.ScenarioName, _filePath, GameGlobal.GameMode, GetIsAxis());
            GameGlobal.MultiplayerScreen.Show();
            Hide();
            return;
        }

        PreGameManager.LoadInGame(_filePath, null, GetIsAxis(), GetAILevel(), false, false, CSteamID.Nil, GameGlobal.GameMode);
        Hide();
    }

    #region Working with Data

    private bool GetIsAxis()
    {
        return transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().isOn;
    }

    private AILevelType GetAILevel()
    {
        // Normal is the fallback when neither Easy nor Hard is on.
        AILevelType result = AILevelType.Normal;
        if (transform.Find("ToggleGroupDifficulty").Find("ToggleEasy").GetComponent<Toggle>().isOn)
        {
            result = AILevelType.Easy;
        }
        else if (transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().isOn)
        {
            result = AILevelType.Hard;
        }
        return result;
    }

    /// <summary>
    /// The text of a scenario or saved game file, encrypted or plain; DialogSave.GetScenarioSave
    /// reads it.
    /// </summary>
    public static string GetScenarioJson(string scenarioPath)
    {
        if (Path.GetExtension(scenarioPath) == GameGlobal.TutorialExtension)
        {
            string name = Path.GetFileNameWithoutExtension(scenarioPath);
            TextAsset tutorial = GetTutorials().FirstOrDefault(x => x.name == name);
            if (tutorial == null)
            {
                throw new FileNotFoundException("Tutorial not found: " + name);
            }
            return tutorial.text;
        }
        return File.ReadAllText(scenarioPath);
    }

    /// <summary>
    /// The text shown after "Difficulty: " for the player's side and AI level, e.g. "Very Hard
    /// (AI Normal)": the scenario's difficulty is given for each side.
    /// </summary>
    public static string GetScenarioDifficultyString(ScenarioDifficulty difficultyAX, ScenarioDifficulty difficultyAL, bool isPlayerAxis, AILevelType aiLevel)
    {
        string difficulty;
        switch (isPlayerAxis ? difficultyAX : difficultyAL)
        {
            case ScenarioDifficulty.VeryEasy:
                difficulty = "Very Easy";
                break;
            case ScenarioDifficulty.Easy:
                difficulty = "Easy";
                break;
            case ScenarioDifficulty.Balanced:
                difficulty = "Balanced";
                break;
            case ScenarioDifficulty.Hard:
                difficulty = "Hard";
                break;
            case ScenarioDifficulty.VeryHard:
                difficulty = "Very Hard";
                break;
            default:
                difficulty = "Not rated";
                break;
        }
        return difficulty + " (AI " + aiLevel + ")";
    }

    #endregion
}
