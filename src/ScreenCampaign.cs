/*
 * Drives the campaign selection screen: it lists campaign templates, saved campaign subfolders or
 * campaign files, depending on the game mode, and shows the selected campaign's map, stats and
 * casualties. A click or an arrow key goes through SelectScrollItem to SetCampaign, which reads
 * the JSON into _campaignSave, and then UpdateFormData redraws the form from it. _campaignSave,
 * _selectedItem and the side and difficulty toggles form the shared state that Play later reads.
 * Playing copies files into the campaign folder, applies the toggle choices, writes the active
 * campaign file and hands over to the scenario screen. Static helpers delete, save and copy the
 * campaign files, and several of them are public.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Player can select previously saved campaign or new campaign.
public class ScreenCampaign : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned by ActivateOneArrow when no arrow object with the wanted name exists yet under
    /// the map folder.
    /// </summary>
    public GameObject _campaignArrowTemplate;
    /// <summary>
    /// Prefab for battle markers; clones stay under the map folder and are reused by position, or
    /// because they are inactive.
    /// </summary>
    public GameObject _campaignBattleTemplate;
    /// <summary>
    /// Prefab for one list row; it needs an EventTrigger and an ItemText child with a
    /// TextMeshProUGUI, and the row's own Image serves as the selection highlight.
    /// </summary>
    public GameObject _campaignItemTemplate;
    /// <summary>
    /// File name, without extension, of the active campaign file, both in the campaign folder and
    /// inside each saved campaign subfolder.
    /// </summary>
    private static string _defaultCampaignName = "Campaign";
    /// <summary>
    /// Path built by the last SetCampaign call for the current mode; ClearFormData resets it to
    /// empty.
    /// </summary>
    private string _filePath = "";
    /// <summary>
    /// The ItemText child of the selected row, not the row itself; the highlight and scroll code
    /// work on its parent.
    /// </summary>
    private GameObject _selectedItem;
    /// <summary>
    /// Campaign read from the selected file; null when nothing is selected or the file was missing.
    /// </summary>
    private CampaignSave _campaignSave;

    #region Unity Events Handling

    private void Start()
    {
        // Places the corner buttons before the first frame; Update repeats this every frame.
        UpdateResolution();
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        // While a dialog is open, keys, scrolling and layout are all skipped, so arrow keys and
        // Escape can't act behind the dialog.
        if (GameGlobal.IsDialogVisible())
        {
            return;
        }

        // Because of the else-if chain only one of the three keys is handled per frame; Up wins
        // over Down, and Down wins over Escape.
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
        Util.CheckScroll(transform.Find("ScrollCampaigns"), 100);
        // Repeating the layout every frame keeps the buttons on the screen corners after a
        // resolution change.
        UpdateResolution();
    }

    /// <summary>
    /// Moves the selection one row up. The loop starts at index 1, so on the first row, or when the
    /// selection isn't found in the list, nothing changes.
    /// </summary>
    private void SelectPreviousItem()
    {
        Transform tr = transform.Find("ScrollCampaigns").GetComponent<ScrollRect>().content.transform;

        for (int i = 1; i < tr.childCount; ++i)
        {
            if (tr.GetChild(i).transform.Find("ItemText").gameObject.Equals(_selectedItem))
            {
                SelectScrollItem(tr.GetChild(i - 1).transform.Find("ItemText").gameObject);
                FitInsideScroll();
                break;
            }
        }
    }

    /// <summary>
    /// Mirror of SelectPreviousItem; the loop stops before the last row, which has no successor.
    /// </summary>
    private void SelectNextItem()
    {
        Transform tr = transform.Find("ScrollCampaigns").GetComponent<ScrollRect>().content.transform;

        for (int i = 0; i < tr.childCount - 1; ++i)
        {
            if (tr.GetChild(i).transform.Find("ItemText").gameObject.Equals(_selectedItem))
            {
                SelectScrollItem(tr.GetChild(i + 1).transform.Find("ItemText").gameObject);
                FitInsideScroll();
                break;
            }
        }
    }

    /// <summary>
    /// Scrolls the content so the selected row is fully visible: first it pulls the row up if its
    /// bottom is below the viewport, then down if its top is above. With viewport height 300,
    /// content y 0, row y -320 and text height 40, slack is 300 + 0 - 320 - 40 = -60, so content y
    /// becomes 60; then 60 - 320 = -260 is not above 0, and the second step does nothing.
    /// </summary>
    private void FitInsideScroll()
    {
        Transform tr = transform.Find("ScrollCampaigns").Find("Viewport");
        Transform content = tr.Find("Content");

        float slack = tr.GetComponent<RectTransform>().rect.height + content.localPosition.y + _selectedItem.transform.parent.localPosition.y - _selectedItem.GetComponent<RectTransform>().rect.height;
        if (slack < 0)
        {
            content.localPosition = new Vector3(content.localPosition.x, content.localPosition.y - slack);
        }

        // A positive sum means the row top lies above the viewport top; content y 200 and row y
        // -100 give 100, so the content moves to 100 and the row sits at the top edge.
        float item_position = content.localPosition.y + _selectedItem.transform.parent.localPosition.y;
        if (item_position > 0)
        {
            content.localPosition = new Vector3(content.localPosition.x, content.localPosition.y - item_position);
        }
    }

    private void UpdateResolution()
    {
        // The viewport point (1, 1) maps to the top-right screen corner. Only its x, the screen
        // width, is used, to pin Play to the bottom-right while Back goes to the origin.
        Vector3 v3 = GameGlobal.Camera.ViewportToScreenPoint(new Vector3(1, 1, 0));
        transform.Find("ButtonBack").GetComponent<RectTransform>().position = new Vector3(0, 0);
        transform.Find("ButtonPlay").GetComponent<RectTransform>().position = new Vector2(v3.x, 0);
        // there's no need to rearrange items, because the anchor position for all the items is right
    }

    #endregion

    /// <summary>
    /// Sets the global game mode first, because list filling, path building and form updates all
    /// branch on it. With resetForm false the earlier list and selection stay, and the
    /// finished-campaign check uses the earlier _campaignSave.
    /// </summary>
    public void Show(GameModeType gameModeType, bool resetForm)
    {
        GameGlobal.GameMode = gameModeType;

        gameObject.SetActive(true);

        if (resetForm)
        {
            // ClearFormData must run before FillScrollList, since filling selects the first row,
            // and that reloads _campaignSave and the form.
            ClearFormData();
            FillScrollList();
        }

        // A scenario name containing Victory or Draw marks a finished campaign: Play is hidden and
        // the result dialog opens instead. Load lists already drop such saves when filled, so
        // after a reset this can only trigger in Continue mode.
        bool isWonCampaign = (GameGlobal.GameMode == GameModeType.LoadCampaign || GameGlobal.GameMode == GameModeType.ContinueCampaign) && _campaignSave != null &&
            (_campaignSave.CurrentScenario.Contains("Victory") || _campaignSave.CurrentScenario.Contains("Draw"));
        transform.Find("ButtonPlay").gameObject.SetActive(!isWonCampaign);
        if (isWonCampaign)
        {
            // The exact name picks the winner: VictoryAX passes true, VictoryAL passes false, and
            // any other finished name, such as a Draw, passes null.
            switch (_campaignSave.CurrentScenario)
            {
                case "VictoryAX":
                    GameGlobal.CampaignVictoryDialog.Show(true, _campaignSave.IsPlayerAxis);
                    break;
                case "VictoryAL":
                    GameGlobal.CampaignVictoryDialog.Show(false, _campaignSave.IsPlayerAxis);
                    break;
                // no victor
                default:
                    GameGlobal.CampaignVictoryDialog.Show(null, _campaignSave.IsPlayerAxis);
                    break;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // Filling the list with available campaigns. List item contains only campaign's name.
    private void FillScrollList()
    {
        // Each branch yields full file paths: templates in New mode, the Campaign file inside each
        // subfolder in Load mode, and campaign files lying directly in the campaign folder
        // otherwise.
        List<string> campaigns = null;
        if (GameGlobal.GameMode == GameModeType.NewCampaign)
        {
            campaigns = new List<string>(Directory.GetFiles(GameGlobal.CampaignTemplatesFolder, "*" + GameGlobal.CampaignTemplateExtension));
        }
        else if (GameGlobal.GameMode == GameModeType.LoadCampaign)
        {
            campaigns = new List<string>(Util.GetDirectoryNames(GameGlobal.CampaignFolder));
            // Walks backwards so RemoveAt doesn't shift entries not yet visited; subfolders
            // without a Campaign file are dropped.
            for (int i = campaigns.Count - 1; i >= 0; i--)
            {
                string playFileName = GameGlobal.CampaignFolder + "/" + campaigns[i] + "/" + _defaultCampaignName + GameGlobal.CampaignExtension;
                if (File.Exists(playFileName))
                {
                    campaigns[i] = playFileName;
                }
                else
                {
                    campaigns.RemoveAt(i);
                }
            }
        }
        else
        {
            campaigns = new List<string>(Directory.GetFiles(GameGlobal.CampaignFolder, "*" + GameGlobal.CampaignExtension));
        }

        List<CampaignFileInfo> list = new List<CampaignFileInfo>();
        foreach (string file in campaigns)
        {
            // Every listed file is parsed only to get its display name and start date. A file that
            // fails to parse, or holds an unparsable start date, stops the fill with an exception.
            CampaignSave campaignSave = JsonUtility.FromJson<CampaignSave>(File.ReadAllText(file));

            // skip directories with completed campaigns
            if (GameGlobal.GameMode == GameModeType.LoadCampaign && (campaignSave.CurrentScenario.Contains("Victory") || campaignSave.CurrentScenario.Contains("Draw")))
            {
                continue;
            }

            // directory name of the campaign, name of the campaign file
            list.Add(new CampaignFileInfo(GameGlobal.GameMode == GameModeType.LoadCampaign ? campaignSave.SaveName : Path.GetFileNameWithoutExtension(file), System.DateTime.Parse(campaignSave.CampaignStart)));
        }
        // Rows are ordered by campaign start date, oldest first. Load rows show the SaveName
        // stored in the file, which SetCampaign later uses as the subfolder name; other rows show
        // the file name without extension, which SetCampaign turns back into a path.
        campaigns = list.OrderBy(x => x.Start).Select(x => x.Name).ToList();

        // Old rows are destroyed before the new ones are added; Unity removes them once the
        // current frame's update has finished.
        Transform tr = transform.Find("ScrollCampaigns").GetComponent<ScrollRect>().content.transform;
        foreach (Transform t in tr)
        {
            Destroy(t.gameObject);
        }
        if (campaigns.Count > 0)
        {
            // first stays false until the first row is created, so only the top row is selected
            // automatically; with no campaigns nothing is selected and the cleared form stays.
            bool first = false;
            foreach (string fileName in campaigns)
            {
                GameObject go = Instantiate(_campaignItemTemplate, tr);
                go.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = fileName;

                EventTrigger trigger = go.GetComponent<EventTrigger>();
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                // The lambda casts the event data; CampaignItem_Click relies on the raycast
                // hitting the ItemText child.
                entry.callback.AddListener((data) => { CampaignItem_Click((PointerEventData)data); });
                trigger.triggers.Add(entry);

                if (!first)
                {
                    SelectScrollItem(go.transform.Find("ItemText").gameObject);
                    first = true;
                }
            }
        }
    }

    #region Item Events

    /// <summary>
    /// The raycast target must be the ItemText object, because SelectScrollItem reads its
    /// TextMeshProUGUI and highlights its parent. Null data passes null, which deselects without
    /// choosing a new row.
    /// </summary>
    private void CampaignItem_Click(PointerEventData data)
    {
        GameObject itemClicked = null;
        if (data != null)
        {
            itemClicked = data.pointerCurrentRaycast.gameObject;
        }
        SelectScrollItem(itemClicked);
    }

    /// <summary>
    /// Turns off the old highlight, turns on the new one and loads the campaign named by the row
    /// text. With null, _selectedItem keeps pointing at the old row, and SetCampaign gets an empty
    /// name: that sets _campaignSave to null but leaves the form as it was, since UpdateFormData
    /// returns on null.
    /// </summary>
    private void SelectScrollItem(GameObject selectedObject)
    {
        if (_selectedItem != null)
        {
            _selectedItem.transform.parent.GetComponent<Image>().enabled = false;
        }
        string itemName = "";
        if (selectedObject != null)
        {
            selectedObject.transform.parent.GetComponent<Image>().enabled = true;
            _selectedItem = selectedObject;
            itemName = selectedObject.GetComponent<TextMeshProUGUI>().text;
        }
        SetCampaign(itemName);
        GameGlobal.Sound.PlayButtonHover(null);
    }

    #endregion

    // Load campaign from file and update form data.
    private void SetCampaign(string fileName)
    {
        // Cleared first, so a missing file or an empty name leaves no stale campaign behind for
        // Play.
        _campaignSave = null;
        if (fileName != null && fileName != "")
        {
            // The path is rebuilt from the row text, using the same per-mode layout FillScrollList
            // searched. For a name X, New reads template X, Load reads X/Campaign inside the
            // campaign folder, and Continue reads X directly in the campaign folder.
            if (GameGlobal.GameMode == GameModeType.NewCampaign)
            {
                _filePath = GameGlobal.CampaignTemplatesFolder + "/" + fileName + GameGlobal.CampaignTemplateExtension;
            }
            else if (GameGlobal.GameMode == GameModeType.LoadCampaign)
            {
                _filePath = GameGlobal.CampaignFolder + "/" + fileName + "/" + _defaultCampaignName + GameGlobal.CampaignExtension;
            }
            else
            {
                _filePath = GameGlobal.CampaignFolder + "/" + fileName + GameGlobal.CampaignExtension;
            }

            // On a missing file the form isn't updated, so it still shows the previous campaign
            // while _campaignSave is null and Play refuses to start.
            if (!File.Exists(_filePath))
            {
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Campaign file does not exist:\n" + _filePath);
                return;
            }

            string dataAsJson = File.ReadAllText(_filePath);
            _campaignSave = JsonUtility.FromJson<CampaignSave>(dataAsJson);
        }

        UpdateFormData();
    }

    #region Update UI Data

    // Just clear the screen if no campaign is selected.
    private void ClearFormData()
    {
        // Defaults are Axis and Normal; all five toggles stay locked until UpdateFormData sets
        // their interactability for the mode.
        _campaignSave = null;
        _filePath = "";

        transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().isOn = true;
        transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().isOn = true;

        transform.Find("ToggleGroupSide").Find("ToggleAllies").GetComponent<Toggle>().interactable = false;
        transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().interactable = false;
        transform.Find("ToggleGroupDifficulty").Find("ToggleEasy").GetComponent<Toggle>().interactable = false;
        transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().interactable = false;
        transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().interactable = false;

        // Description, stats and casualty texts are blanked; title and period are written only by
        // UpdateFormData.
        transform.Find("Description").Find("TextDescription").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Stats").Find("TextBattlesFought").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Stats").Find("TextBattlesWon").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Stats").Find("TextBattlesLost").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextOwnI").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextOwnT").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextOwnAT").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextOwnA").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextOwnAir").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextEnemyI").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextEnemyT").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextEnemyAT").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextEnemyA").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Casualties").Find("TextEnemyAir").GetComponent<TextMeshProUGUI>().text = "";
    }

    // Fill screen with campaign and stats data.
    private void UpdateFormData()
    {
        // Nothing is drawn without a campaign; clearing is left to ClearFormData.
        if (_campaignSave == null)
        {
            return;
        }

        transform.Find("TextTitle").GetComponent<TextMeshProUGUI>().text = _campaignSave.CampaignName;
        // New campaigns show their full span from start to end; others show start to the current
        // campaign date. Each date is formatted as month name and year in the current culture.
        if (GameGlobal.GameMode == GameModeType.NewCampaign)
        {
            transform.Find("TextPeriod").GetComponent<TextMeshProUGUI>().text = System.DateTime.Parse(_campaignSave.CampaignStart).ToString("MMMM yyyy") + "-" + System.DateTime.Parse(_campaignSave.CampaignEnd).ToString("MMMM yyyy");
        }
        else
        {
            transform.Find("TextPeriod").GetComponent<TextMeshProUGUI>().text = System.DateTime.Parse(_campaignSave.CampaignStart).ToString("MMMM yyyy") + "-" + System.DateTime.Parse(_campaignSave.CampaignDate).ToString("MMMM yyyy");
        }

        Transform mapFolder = transform.Find("MapObjects");
        foreach (Transform folder in mapFolder)
        {
            // Every arrow and battle object is hidden first. The Activate calls below switch back
            // on only those this campaign reaches, so objects from a previously shown campaign
            // don't linger.
            if (folder.name.Contains("Arrow") || folder.name.Contains("CampaignBattle"))
            {
                folder.gameObject.SetActive(false);
            }
        }
        // The current scenario has no timeline entry, so only its plain arrow shows; each past
        // scenario also gets the arrow for its recorded winner.
        ActivateArrows(mapFolder, _campaignSave.CurrentScenario, null);
        foreach (CampaignTimelineSave timeline in _campaignSave.Timeline)
        {
            ActivateArrows(mapFolder, timeline.Scenario, timeline);
        }
        // Battles are placed after all arrows and only from the timeline, so the current scenario
        // gets no battle marker.
        foreach (CampaignTimelineSave timeline in _campaignSave.Timeline)
        {
            ActivateBatles(mapFolder, timeline.Scenario, timeline);
        }

        // Saved campaigns force the side and difficulty they were played with; in New mode the
        // player's earlier toggle choice is kept.
        if (GameGlobal.GameMode == GameModeType.LoadCampaign || GameGlobal.GameMode == GameModeType.ContinueCampaign)
        {
            if (_campaignSave.IsPlayerAxis)
            {
                transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().isOn = true;
            }
            else
            {
                transform.Find("ToggleGroupSide").Find("ToggleAllies").GetComponent<Toggle>().isOn = true;
            }
            // Any level other than Easy or Normal shows as Hard.
            switch (_campaignSave.AILevel)
            {
                case AILevelType.Easy:
                    transform.Find("ToggleGroupDifficulty").Find("ToggleEasy").GetComponent<Toggle>().isOn = true;
                    break;
                case AILevelType.Normal:
                    transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().isOn = true;
                    break;
                default:
                    transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().isOn = true;
                    break;
            }
        }

        // Side and difficulty can be changed only for a new campaign.
        bool isNewSave = GameGlobal.GameMode == GameModeType.NewCampaign;
        transform.Find("ToggleGroupSide").Find("ToggleAllies").GetComponent<Toggle>().interactable = isNewSave;
        transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().interactable = isNewSave;
        transform.Find("ToggleGroupDifficulty").Find("ToggleEasy").GetComponent<Toggle>().interactable = isNewSave;
        transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().interactable = isNewSave;
        transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().interactable = isNewSave;

        transform.Find("Description").Find("TextDescription").GetComponent<TextMeshProUGUI>().text = _campaignSave.Description;
        transform.Find("Stats").Find("TextBattlesFought").GetComponent<TextMeshProUGUI>().text = _campaignSave.BattlesFought.ToString();
        transform.Find("Stats").Find("TextBattlesWon").GetComponent<TextMeshProUGUI>().text = _campaignSave.BattlesWon.ToString();
        transform.Find("Stats").Find("TextBattlesLost").GetComponent<TextMeshProUGUI>().text = _campaignSave.BattlesLost.ToString();
        // The own and enemy columns swap by the Axis toggle, which in Load and Continue mode was
        // just set from the save. The n0 format adds group separators and drops decimals, so 12345
        // shows as 12,345 in an English culture.
        bool isAxis = GetIsAxis();
        transform.Find("Casualties").Find("TextOwnI").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", isAxis ? _campaignSave.CasualtiesAX_Infantry : _campaignSave.CasualtiesAL_Infantry);
        transform.Find("Casualties").Find("TextOwnT").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", isAxis ? _campaignSave.CasualtiesAX_Tank : _campaignSave.CasualtiesAL_Tank);
        transform.Find("Casualties").Find("TextOwnAT").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", isAxis ? _campaignSave.CasualtiesAX_AntiTank : _campaignSave.CasualtiesAL_AntiTank);
        transform.Find("Casualties").Find("TextOwnA").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", isAxis ? _campaignSave.CasualtiesAX_Artillery : _campaignSave.CasualtiesAL_Artillery);
        transform.Find("Casualties").Find("TextOwnAir").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", isAxis ? _campaignSave.CasualtiesAX_Air : _campaignSave.CasualtiesAL_Air);
        transform.Find("Casualties").Find("TextEnemyI").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", !isAxis ? _campaignSave.CasualtiesAX_Infantry : _campaignSave.CasualtiesAL_Infantry);
        transform.Find("Casualties").Find("TextEnemyT").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", !isAxis ? _campaignSave.CasualtiesAX_Tank : _campaignSave.CasualtiesAL_Tank);
        transform.Find("Casualties").Find("TextEnemyAT").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", !isAxis ? _campaignSave.CasualtiesAX_AntiTank : _campaignSave.CasualtiesAL_AntiTank);
        transform.Find("Casualties").Find("TextEnemyA").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", !isAxis ? _campaignSave.CasualtiesAX_Artillery : _campaignSave.CasualtiesAL_Artillery);
        transform.Find("Casualties").Find("TextEnemyAir").GetComponent<TextMeshProUGUI>().text = string.Format("{0:n0}", !isAxis ? _campaignSave.CasualtiesAX_Air : _campaignSave.CasualtiesAL_Air);
    }

    // Activate map arrows (currentArrow and links to next scenarios).
    private void ActivateArrows(Transform mapFolder, string scenario, CampaignTimelineSave timeline)
    {
        // Only the first link whose Scenario matches is used; with none, no arrow is shown for
        // this scenario.
        CampaignLinkSave link = _campaignSave.Links.Where(x => x.Scenario == scenario).FirstOrDefault();
        if (link == null)
        {
            return;
        }

        // The plain arrow shows whatever the outcome. With a timeline entry, the AX or AL arrow is
        // added when Victory is exactly that code, and any other Victory value adds nothing.
        if (link.Arrow != null && link.Arrow != "")
        {
            ActivateOneArrow(mapFolder, link.Arrow);
        }
        if (timeline != null && timeline.Victory == "AX" && link.ArrowAX != null && link.ArrowAX != "")
        {
            ActivateOneArrow(mapFolder, link.ArrowAX);
        }
        else if (timeline != null && timeline.Victory == "AL" && link.ArrowAL != null && link.ArrowAL != "")
        {
            ActivateOneArrow(mapFolder, link.ArrowAL);
        }
    }

    // Activate one arrow.
    private void ActivateOneArrow(Transform mapFolder, string arrowName)
    {
        // The map object name is Arrow plus the link's arrow name, and the PNG file on disk uses
        // the same name.
        string objectName = "Arrow" + arrowName;

        // look for an existing arrow
        GameObject arrow = null;
        // The first child, in child order, whose name contains objectName is reused. Arrows
        // created below keep this name, so each PNG is read only while no object of that name
        // exists yet.
        foreach(Transform t in mapFolder)
        {
            if (t.name.Contains(objectName))
            {
                arrow = t.gameObject;
                break;
            }
        }
        if (arrow != null)
        {
            arrow.SetActive(true);
            return;
        }

        // create new arrow
        string path = GameGlobal.CampaignMapsFolder + "/" + objectName + ".png";
        // Without the PNG no arrow appears and no error is shown.
        if (File.Exists(path))
        {
            byte[] bytes = File.ReadAllBytes(path);
            // LoadImage replaces the 2x2 placeholder size with the image's own size, so the sprite
            // rect below covers the whole picture.
            Texture2D texture2D = new Texture2D(2, 2);
            texture2D.LoadImage(bytes);
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(.5f, .5f), 100);
            GameObject newarrow = Instantiate(_campaignArrowTemplate, mapFolder);
            // All created arrows share one anchored position, so they differ only by their
            // picture.
            newarrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(-738, 419);
            newarrow.GetComponent<Image>().sprite = sprite;
            newarrow.name = objectName;
        }
    }

    // Activate battles if players go to next scenario.
    private void ActivateBatles(Transform mapFolder, string scenario, CampaignTimelineSave timeline)
    {
        // Uses the same first-matching link lookup as ActivateArrows; a missing link or an empty
        // Battle means no marker for this timeline entry.
        CampaignLinkSave link = _campaignSave.Links.Where(x => x.Scenario == scenario).FirstOrDefault();
        if (link == null)
        {
            return;
        }

        if (link.Battle != null && link.Battle != "")
        {
            ActivateOneBattle(mapFolder, link.Battle, timeline);
        }
    }

    // Activate one battle.
    private void ActivateOneBattle(Transform mapFolder, string battleCoordinates, CampaignTimelineSave timeline)
    {
        // Battle holds coordinates as text: "120,-45" gives X 120 and Y -45. A missing comma or a
        // non-integer part throws.
        int anchoredPositionX = int.Parse(battleCoordinates.Split(',')[0]);
        int anchoredPositionY = int.Parse(battleCoordinates.Split(',')[1]);
        GameObject inactiveBattle = null;
        GameObject activeBattle = null;

        // look for a battle at the same position
        foreach (Transform t in mapFolder)
        {
            // A battle object at exactly these coordinates is taken, whether active or not.
            // Failing that, the first inactive battle seen during the scan is remembered for
            // reuse. The float positions compare equal to the ints because they were set from
            // them.
            if (t.name.Contains("CampaignBattle") && t.GetComponent<RectTransform>().anchoredPosition.x == anchoredPositionX && t.GetComponent<RectTransform>().anchoredPosition.y == anchoredPositionY)
            {
                activeBattle = t.gameObject;
                break;
            }
            else if (t.name.Contains("CampaignBattle") && !t.gameObject.activeSelf && inactiveBattle == null)
            {
                inactiveBattle = t.gameObject;
            }
        }

        // update timeline on active battle
        if (activeBattle != null)
        {
            // Several timeline entries at one position share a single marker, each adding its
            // entry through AddBattle.
            activeBattle.GetComponent<CampaignBattle>().AddBattle(timeline);
            activeBattle.SetActive(true);
            return;
        }

        // reuse old battle - update timeline and reset position
        if (inactiveBattle != null)
        {
            // Moving an inactive marker to the new position lets markers hidden by UpdateFormData
            // be recycled instead of cloned.
            inactiveBattle.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPositionX, anchoredPositionY);
            inactiveBattle.GetComponent<CampaignBattle>().AddBattle(timeline);
            inactiveBattle.SetActive(true);
            return;
        }

        // create a new battle at this position
        GameObject newBattle = Instantiate(_campaignBattleTemplate, mapFolder);
        newBattle.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPositionX, anchoredPositionY);
        newBattle.GetComponent<CampaignBattle>().AddBattle(timeline);
    }

    #endregion

    /// <summary>
    /// Escape in Update calls this too, so both paths show the main screen, play the menu music and
    /// hide this screen.
    /// </summary>
    public void ButtonBack_Click()
    {
        GameGlobal.MainScreen.Show();
        Hellmade.Sound.EazySoundManager.PlayMusic(GameGlobal.Sound.Music_Menu, 1.0f, GameGlobal.AudioMixerGroup_Music, true, false, 0, 0, -1, null);
        Hide();
    }

    // Play selected campaign.
    public void ButtonPlay_Click()
    {
        // check for playable campaign
        if (_campaignSave == null)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Campaign must be selected.");
            return;
        }

        // show confirmation dialog
        if ((GameGlobal.GameMode == GameModeType.NewCampaign || GameGlobal.GameMode == GameModeType.LoadCampaign) && IsCampaignActive())
        {
            // Only New and Load replace the active campaign files, so only they ask when a
            // Campaign file already exists; Continue plays on directly. The handler is subscribed
            // just before the dialog shows and removes itself on close, so it runs once per click.
            GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
            GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "<u>WARNING: this action will delete the currently active campaign.</u>\n\nAre you sure you want to proceed?", "New Campaign");
            return;
        }

        PlayCampaign();
    }

    /// <summary>
    /// Order matters: the copy step deletes and replaces the active files, then LoadData applies
    /// the toggle side and difficulty, and only after that is the Campaign file written and the
    /// scenario screen shown. In Continue mode no files are copied.
    /// </summary>
    private void PlayCampaign()
    {
        #region Copy Files

        if (GameGlobal.GameMode == GameModeType.NewCampaign)
        {
            // init new campaign - copy scenario to campaign folder and delete the rest of campaign files
            InitializeNewCampaign(_campaignSave);
        }
        else if (GameGlobal.GameMode == GameModeType.LoadCampaign)
        {
            // load campaign - copy loaded campaign into the folder
            InitializeLoadCampaign(_campaignSave);
        }

        #endregion

        _campaignSave.LoadData(GetIsAxis(), GetDifficulty());

        // Serializes a fresh CampaignSave filled by PrepareData, not _campaignSave itself.
        SaveCurrentCampaign();

        // go to the first battle
        GameGlobal.ScenarioScreen.Show(GameGlobal.GameMode, false, false);

        Hide();
    }

    #region Initialize Campaign Files

    private void MessageDialog_OnPanelClosed(DialogMessageButton button)
    {
        // Unsubscribing before checking the button detaches the handler after Cancel as well as
        // after OK.
        GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;
        if (button == DialogMessageButton.OK)
        {
            PlayCampaign();
        }
    }

    // Copy first scenario into campaign folder.
    private static void InitializeNewCampaign(CampaignSave campaignSave)
    {
        // Clearing first leaves the copied first scenario as the only campaign or save file in the
        // folder, until SaveCurrentCampaign writes the Campaign file.
        DeleteCampaignFiles();

        // source
        string sourceScenarioFile = GameGlobal.ScenarioFolder + "/" + campaignSave.CurrentScenario + GameGlobal.ScenarioFileExtension;
        // destination
        string newScenarioFile = GetScenarioPath(campaignSave.CurrentScenario);
        // The template's scenario file is copied under the save extension, to GetScenarioPath of
        // the scenario name, overwriting any file already there.
        File.Copy(sourceScenarioFile, newScenarioFile, true);
    }

    // Copy all files from campaign subfolder into campaign folder.
    private static void InitializeLoadCampaign(CampaignSave campaignSave)
    {
        DeleteCampaignFiles();

        // The subfolder is named by the save's SaveName. Each top-level file in it, including its
        // Campaign file, is copied flat into the campaign folder, overwriting same-named files.
        DirectoryInfo directoryInfoSource = new DirectoryInfo(GameGlobal.CampaignFolder + "/" + campaignSave.SaveName);
        foreach (var file in directoryInfoSource.GetFiles())
        {
            File.Copy(file.FullName, GameGlobal.CampaignFolder + "/" + file.Name, true);
        }
    }

    // Delete campaign and scenario files from campaign folder.
    public static void DeleteCampaignFiles()
    {
        // Only files lying directly in the campaign folder with the campaign or save extension,
        // compared case-insensitively, are removed; subfolders holding saved campaigns are
        // untouched.
        DirectoryInfo directoryInfo = new DirectoryInfo(GameGlobal.CampaignFolder);
        FileInfo[] files = directoryInfo.GetFiles();
        for (int i = files.Length - 1; i >= 0; i--)
        {
            FileInfo file = files[i];
            if (file.Extension.Equals(GameGlobal.CampaignExtension, System.StringComparison.OrdinalIgnoreCase) || file.Extension.Equals(GameGlobal.SaveGameExtension, System.StringComparison.OrdinalIgnoreCase))
            {
                file.Delete();
            }
        }
    }

    #endregion

    #region Working with Data

    private bool GetIsAxis()
    {
        // Reads the toggle rather than the save, so in New mode it reflects the player's choice.
        return transform.Find("ToggleGroupSide").Find("ToggleAxis").GetComponent<Toggle>().isOn;
    }

    private AILevelType GetDifficulty()
    {
        // Easy is the fallback when neither Normal nor Hard is on.
        AILevelType result = AILevelType.Easy;
        if (transform.Find("ToggleGroupDifficulty").Find("ToggleNormal").GetComponent<Toggle>().isOn)
        {
            result = AILevelType.Normal;
        }
        else if (transform.Find("ToggleGroupDifficulty").Find("ToggleHard").GetComponent<Toggle>().isOn)
        {
            result = AILevelType.Hard;
        }
        return result;
    }

    // Save campaign to campaign folder.
    public static bool SaveCurrentCampaign()
    {
        // Any exception, including a write failure, is shown in a dialog and turned into false
        // instead of propagating.
        try
        {
            CampaignSave cs = new CampaignSave();
            cs.PrepareData();
            // Pretty-printed JSON, the same format FillScrollList and SetCampaign read back.
            string data = JsonUtility.ToJson(cs, true);

            // destination
            File.WriteAllText(GetCampaignPath(), data);
            return true;
        }
        catch (System.Exception ex)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + ex.Message);
            return false;
        }
    }

    // Save campaign to campaign subfolder.
    public static bool SaveCampaignToSubfolder()
    {
        try
        {
            // The subfolder named by CampaignData.SaveName is deleted with its contents and then
            // recreated, so files no longer in the campaign folder don't survive in the copy. An
            // exception midway leaves the subfolder deleted or partly filled, reported through the
            // dialog.
            string destinationFolder = GameGlobal.CampaignFolder + "/" + CampaignData.SaveName;
            if (Directory.Exists(destinationFolder))
            {
                Directory.Delete(destinationFolder, true);
            }
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(GameGlobal.CampaignFolder);
            FileInfo[] files = directoryInfo.GetFiles();
            // Only the campaign and save files at the top of the campaign folder are copied, the
            // same set DeleteCampaignFiles removes and InitializeLoadCampaign restores.
            for (int i = files.Length - 1; i >= 0; i--)
            {
                FileInfo file = files[i];
                if (file.Extension.Equals(GameGlobal.CampaignExtension, System.StringComparison.OrdinalIgnoreCase) || file.Extension.Equals(GameGlobal.SaveGameExtension, System.StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(file.FullName, destinationFolder + "/" +  file.Name, true);
                }
            }
            return true;
        }
        catch (System.Exception ex)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + ex.Message);
            return false;
        }
    }

    public static string GetScenarioPath(string scenarioName)
    {
        // For scenario X the result is the campaign folder, a slash, X and the save extension;
        // InitializeNewCampaign copies the first scenario to this path.
        return GameGlobal.CampaignFolder + "/" + scenarioName + GameGlobal.SaveGameExtension;
    }

    private static string GetCampaignPath()
    {
        // The same location IsCampaignActive tests and SaveCurrentCampaign writes.
        return GameGlobal.CampaignFolder + "/" + _defaultCampaignName + GameGlobal.CampaignExtension;
    }

    // Check if campaign file exists in campaign folder.
    public static bool IsCampaignActive()
    {
        // ButtonPlay_Click treats the existence of this file as an active campaign.
        return File.Exists(GetCampaignPath());
    }

    #endregion

    #region Campaign Validations

    // Validating campaign name.
    public static bool ValidateCampaignName(string filePath)
    {
        // Directory and extension are stripped before checking, so for "Saves/My Run.v2" only "My
        // Run" is validated.
        string newCampaignName = Path.GetFileNameWithoutExtension(filePath);

        // check length
        if (newCampaignName.Length == 0)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Campaign name can't be blank.");
            return false;
        }
        // Exactly 50 characters still passes.
        if (newCampaignName.Length > 50)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Campaign name must be 50 characters or less.");
            return false;
        }

        // check characters
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9_ ()\-]+$");
        // Letters, digits, underscore, space, parentheses and hyphen are allowed, so "North Front
        // (2)" passes, while a name with a comma or an apostrophe fails.
        if (!regex.IsMatch(newCampaignName))
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Invalid characters in campaign name.");
            return false;
        }

        return true;
    }

    #endregion
}
