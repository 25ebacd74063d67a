/*
 * Shows a day-by-day series of battle maps for a scenario, either the running one or one read from
 * a save file. The user can step through the days, play them as a timed slideshow, or save them as
 * JPG files on the Desktop. Show loads the data and draws the background. Update handles keys,
 * redraws on resize, and drives both the slideshow timer and the screenshot state machine. FillMap
 * rebuilds the scale, airfields, minefields, unit icons and movement arrows for the current _day.
 * Screenshots wait until every visible arrow reports it has rotated, then capture, crop and write
 * the frame.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogBattleMaps : MonoBehaviour
{
    /// <summary>
    /// Arrows created by the latest full FillMap. CheckArrowsRotated reads them to decide when a
    /// screenshot may be taken, so the list is cleared whenever the arrow objects are destroyed.
    /// </summary>
    private List<BattleMapsArrow> _arrows = new List<BattleMapsArrow>();
    /// <summary>
    /// Seconds each map stays on screen during the slideshow before Update calls Forward.
    /// </summary>
    private float _playingTimerDefault = 3.0f;

    /// <summary>
    /// Prefabs that FillMap instantiates under the matching folder transforms. The icon prefab is
    /// read for BattleMapsIcon and the arrow prefab for BattleMapsArrow.
    /// </summary>
    public GameObject _airfieldPrefab;
    public GameObject _minefieldPrefab;
    public GameObject _iconPrefab;
    public GameObject _arrowPrefab;

    /// <summary>
    /// Set by Initialize, which runs only on the first Show to look up child transforms and
    /// register tooltips.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// When true, Hide also leaves the game through GameManager.ExitInGame.
    /// </summary>
    private bool _exitGameOnClose = false;

    private ScenarioSave _scenarioSave;    
    private DateTime _gameStartTime;
    private DateTime _gameTime;
    /// <summary>
    /// Index of the final day that has maps; _day runs from 0 up to this value inclusive.
    /// </summary>
    private int _battleMapsLastDay;
    /// <summary>
    /// Highest Index recorded on the last day. FillMap uses it plus one as the number of points per
    /// arrow on that day, instead of four.
    /// </summary>
    private int _battleMapsLastIndex;
    /// <summary>
    /// Path points for every group and day; entries with Index 0 also place the group icon.
    /// </summary>
    private List<BattleMapsItem> _battleMapsItems;

    /// <summary>
    /// Day currently shown, counted from the scenario start date. The subtitle shows the start date
    /// plus this many days.
    /// </summary>
    int _day = 0;
    /// <summary>
    /// Last camera size seen; Update compares it with the camera to detect window resizes.
    /// </summary>
    int _screenWidth;
    int _screenHeight;

    Transform _folderMaps;
    Transform _folderAirfields;
    Transform _folderMinefields;
    Transform _folderIcons;
    Transform _folderArrows;

    /// <summary>
    /// Pixel size of the map area on screen, set by FillMap and used to crop screenshots. It equals
    /// the camera size unless the map is smaller than the screen on that axis.
    /// </summary>
    float _mapCropWidth;
    float _mapCropHeight;

    /// <summary>
    /// Screenshot state: Single saves the current map once, Folder steps through every day saving
    /// one file each, and None is idle.
    /// </summary>
    ScreenshotMode _screenshotMode = ScreenshotMode.None;
    string _screenshotFolder = null;
    /// <summary>
    /// _screenshotStarted is set inside SaveScreenshot after the frame ends, and
    /// _screenshotFinished after the file is written. Update uses both to avoid starting a second
    /// capture and to know when to move on.
    /// </summary>
    bool _screenshotStarted = false;
    bool _screenshotFinished = false;

    bool _isPlaying = false;
    /// <summary>
    /// Seconds left before the slideshow advances; only counted down while _isPlaying.
    /// </summary>
    float _playingTimer = 0;

    /// <summary>
    /// Looks up the icon folders under this object and registers button tooltips with their
    /// keyboard shortcuts. The folder lookups must happen before FillMap runs.
    /// </summary>
    private void Initialize()
    {
        // Get hook to UI scene elements     
        _folderMaps = transform.Find("Maps");
        _folderAirfields = transform.Find("Airfields");
        _folderMinefields = transform.Find("Minefields");
        _folderIcons = transform.Find("Icons");
        _folderArrows = transform.Find("Arrows");

        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonExit"), "Exit", null, "Exit Battle Maps", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonBackToStart"), "Back to Start", "DownArrow", "Show first map", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonBack"), "Back", "LeftArrow", "Show previous map", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonPlay"), "Play", "Space", "Start slideshow", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonStop"), "Stop", "Space", "Stop slideshow", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonForward"), "Forward", "RightArrow", "Show next map", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonForwardToEnd"), "Forward to End", "UpArrow", "Show last map", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonScreenshotToDesktop"), "Screenshot to Desktop", null, "Save map to Desktop", gameObject);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelBattleMaps").Find("ButtonScreenshotAllMaps"), "Screenshot all Maps", null, "Save all maps to Desktop folder", gameObject);

        _isInitialized = true;
    }

    /// <summary>
    /// A null scenarioPath means the running scenario's data in ScenarioData; otherwise the save is
    /// read from that path. Either way the dialog resets to day 0 and stops the slideshow.
    /// </summary>
    public void Show(string scenarioPath, bool exitGameOnClose)
    {
        _exitGameOnClose = exitGameOnClose;

        // Initialize scene the first time
        if (!_isInitialized)
        {
            Initialize();
        }
        
        // Load battle maps data
        if (scenarioPath == null)
        {
            _scenarioSave = ScenarioData.SaveData;            
            _gameStartTime = ScenarioData.GameStartTime;
            _gameTime = ScenarioData.GameTime;
            _battleMapsLastDay = ScenarioData.BattleMapsLastDay;
            _battleMapsLastIndex = ScenarioData.BattleMapsLastIndex;
            // ToList gives this dialog its own list, separate from the one held by ScenarioData.
            _battleMapsItems = ScenarioData.BattleMapsItems.ToList();
        }
        else
        {
            var json = ScreenScenario.GetScenarioJson(scenarioPath);
            _scenarioSave = DialogSave.GetScenarioSave(json);            
            // Start and current game times are parsed from the save's strings; they drive the
            // subtitle date and the choice of background.
            _gameStartTime = Util.ParseGameTime(_scenarioSave.GameStartTime, true);            
            _gameTime = Util.ParseGameTime(_scenarioSave.GameTime, true);
            _battleMapsLastDay = _scenarioSave.BattleMapsLastDay;
            _battleMapsLastIndex = _scenarioSave.BattleMapsLastIndex;
            _battleMapsItems = ScenarioSave.GetBattleMapsItems(_scenarioSave);
        }
               
        // Set page
        _day = 0;
        _isPlaying = false;
        UpdatePlayStopButtons();

        // Fill page        
        _screenWidth = GameGlobal.Camera.pixelWidth - 1;
        _screenHeight = GameGlobal.Camera.pixelHeight - 1;
        // Only the background, scale and captions are set here; icons and arrows follow on the
        // first Update.
        FillMap(true);

        // Show dialog
        gameObject.SetActive(true);
    }

    private void Update()
    {
        // All of Update, including the slideshow timer and pending screenshots, pauses while
        // another dialog is on top.
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        // Keyboard controls
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ButtonBack_Click();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ButtonForward_Click();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ButtonBackToStart_Click();
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ButtonForwardToEnd_Click();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ButtonPlayStop_Click();
        }

        GameManager.CheckResolutionKeys();

        // Refill maps on window resize
        if (_screenWidth != GameGlobal.Camera.pixelWidth || _screenHeight != GameGlobal.Camera.pixelHeight)
        {
            _screenWidth = GameGlobal.Camera.pixelWidth;
            _screenHeight = GameGlobal.Camera.pixelHeight;
            FillMap(false);
        }

        // Save to Desktop
        if (_screenshotMode == ScreenshotMode.Single)
        {
            // Capture waits until every active arrow reports ArrowRotated. Checking
            // _screenshotStarted stops a second coroutine from being started once one has begun.
            if (!_screenshotStarted && CheckArrowsRotated())
            {
                StartCoroutine(SaveScreenshot());
            }
            // Once the file is written, clears the flags, brings the control panel back and
            // reports success.
            if (_screenshotFinished)
            {
                _screenshotMode = ScreenshotMode.None;
                InitScreenshot();
                ShowPanel();
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Screenshot saved to Desktop", null);
            }
        }
        // Save all maps
        else if (_screenshotMode == ScreenshotMode.Folder)
        {
            if (!_screenshotStarted && CheckArrowsRotated())
            {
                // A new timestamped subfolder name is made on day 0, so every day of one run goes
                // into the same folder.
                if (_day == 0 || _screenshotFolder == null)
                {
                    _screenshotFolder = String.Format("attack_at_dawn_{0}", DateTime.Now.ToString("yyMMdd_HHmmss"));
                }
                StartCoroutine(SaveScreenshot(subfolderName: _screenshotFolder));                
            }
            if (_screenshotFinished)
            {                
                // Forward advances one day and rebuilds the map. Resetting both flags lets later
                // frames capture that day once its arrows have rotated. At the last day Forward
                // returns false and the series ends.
                if (Forward())
                {
                    _screenshotStarted = false;
                    _screenshotFinished = false;
                }
                else
                {
                    _screenshotMode = ScreenshotMode.None;
                    InitScreenshot();
                    ShowPanel();
                    GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Screenshot series saved to Desktop folder", null);
                }
            }
        }

        // Play / stop timer
        if (_isPlaying)
        {
            // Counts the timer down by frame time. At zero it advances one day, then either
            // restarts the timer or, on the last day, stops and swaps Stop back to Play.
            if (_playingTimer > 0)
            {
                _playingTimer -= Time.deltaTime;
            }
            else
            {
                Forward();
                if (_day < _battleMapsLastDay)
                {
                    _playingTimer = _playingTimerDefault;
                }
                else
                {
                    _isPlaying = false;
                    UpdatePlayStopButtons();
                    _playingTimer = 0;
                }
            }
        }
    }

    // Button events
    public void ButtonExit_Click()
    {
        // Every navigation and screenshot button stops the slideshow first, so the timer cannot
        // advance the day right after a manual step.
        StopPlaying();

        Hide();
    }
    public void ButtonBackToStart_Click()
    {
        StopPlaying();

        BackToStart();
    }
    public void ButtonBack_Click()
    {
        StopPlaying();

        Back();
    }

    public void ButtonPlayStop_Click()
    {
        // Refuses to start the slideshow when already on the last day, since there is no later day
        // to advance to. Starting gives the current map a full interval before the first step.
        if (!_isPlaying && _day == _battleMapsLastDay)
        {
            return;
        }

        _isPlaying = !_isPlaying;
        UpdatePlayStopButtons();

        if (_isPlaying)
        {
            _playingTimer = _playingTimerDefault;
        }
    }

    public void ButtonForward_Click()
    {
        StopPlaying();

        Forward();
    }
    public void ButtonForwardToEnd_Click()
    {
        StopPlaying();

        ForwardToEnd();
    }
    public void ButtonScreenshotToDesktop_Click()
    {
        StopPlaying();

        ScreenshotToDesktop();
    }
    public void ButtonScreenshotAllMaps_Click()
    {
        StopPlaying();

        ScreenshotAllMaps();
    }

    private void StopPlaying()
    {
        _isPlaying = false;
        UpdatePlayStopButtons();
    }

    private void UpdatePlayStopButtons()
    {
        // Only one of Play and Stop is visible at a time, matching _isPlaying.
        transform.Find("PanelBattleMaps").Find("ButtonPlay").gameObject.SetActive(!_isPlaying);
        transform.Find("PanelBattleMaps").Find("ButtonStop").gameObject.SetActive(_isPlaying);
    }

    private void ShowPanel()
    {
        // Hidden while screenshots are taken, so the buttons are not in the captured frame.
        transform.Find("PanelBattleMaps").gameObject.SetActive(true);
    }

    private void HidePanel()
    {
        transform.Find("PanelBattleMaps").gameObject.SetActive(false);
    }

    private bool CheckArrowsRotated()
    {
        // Returns true when there are no arrows or every active one has ArrowRotated set; inactive
        // arrows are ignored.
        foreach (var arrow in _arrows)
        {
            if (arrow.gameObject.activeSelf && !arrow.ArrowRotated)
            {
                return false;
            }            
        }
        return true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (_exitGameOnClose)
        {
            GameManager.ExitInGame(GameGlobal.IsGameModeCampaign, false);
        }
    }

    /// <summary>
    /// Lays out the map for _day. It picks the background and scales it so the region between the
    /// scenario's two border hexes fills the screen. It then shifts the map toward that region
    /// within the map's bounds, records the crop size and positions the captions. With fillMapOnly
    /// false it also destroys and recreates airfields, minefields, group icons and arrows, placing
    /// each through HexToVector with the same conversion factors and offsets.
    /// </summary>
    private void FillMap(bool fillMapOnly = false)
    {
        // Set backgrounds
        _folderMaps.Find("BattleMap1").gameObject.SetActive(_scenarioSave.ScenarioMap == 1);
        // Scenario map 2 has three backgrounds, chosen by the save's game time against
        // TobrukBypassDate and GazalaDate. Since _gameTime does not change with _day, every day
        // shown uses the same one.
        _folderMaps.Find("BattleMap2").gameObject.SetActive(_scenarioSave.ScenarioMap == 2 && _gameTime < GameGlobal.TobrukBypassDate);
        _folderMaps.Find("BattleMap2_Late").gameObject.SetActive(_scenarioSave.ScenarioMap == 2 && _gameTime >= GameGlobal.TobrukBypassDate && _gameTime < GameGlobal.GazalaDate);
        _folderMaps.Find("BattleMap2_LateRR").gameObject.SetActive(_scenarioSave.ScenarioMap == 2 && _gameTime >= GameGlobal.GazalaDate);
        _folderMaps.Find("BattleMap3").gameObject.SetActive(_scenarioSave.ScenarioMap == 3);

        // Same conditions as above, so mapTransform is the one background that was just activated.
        Transform mapTransform = null;
        if (_scenarioSave.ScenarioMap == 1)
        {
            mapTransform = _folderMaps.Find("BattleMap1");
        }
        if (_scenarioSave.ScenarioMap == 2 && _gameTime < GameGlobal.TobrukBypassDate)
        {
            mapTransform = _folderMaps.Find("BattleMap2");
        }
        if (_scenarioSave.ScenarioMap == 2 && _gameTime >= GameGlobal.TobrukBypassDate && _gameTime < GameGlobal.GazalaDate)
        {
            mapTransform = _folderMaps.Find("BattleMap2_Late");
        }
        if (_scenarioSave.ScenarioMap == 2 && _gameTime >= GameGlobal.GazalaDate)
        {
            mapTransform = _folderMaps.Find("BattleMap2_LateRR");
        }        
        if (_scenarioSave.ScenarioMap == 3)
        {
            mapTransform = _folderMaps.Find("BattleMap3");
        }
        var mapRect = mapTransform.GetComponent<RectTransform>();

        // Detect map columns and rows
        int colTotal = 0;
        int rowTotal = 0;
        if (_scenarioSave.ScenarioMap == 1)
        {            
            colTotal = 140;
            rowTotal = 160;           
        }
        else if (_scenarioSave.ScenarioMap == 2)
        {            
            colTotal = 166;
            rowTotal = 76;
        }
        else if (_scenarioSave.ScenarioMap == 3)
        {            
            colTotal = 200;
            rowTotal = 100;
        }

        // Adjust for zoom
        float zoomCol = 1;
        float zoomRow = 1;
        if (!_scenarioSave.BorderHex1.Equals(_scenarioSave.BorderHex2))
        {
            var borderCols = _scenarioSave.BorderHex2.Col - _scenarioSave.BorderHex1.Col;
            var borderRows = _scenarioSave.BorderHex1.Row - _scenarioSave.BorderHex2.Row;
            zoomCol = (float)colTotal / borderCols;
            zoomRow = (float)rowTotal / borderRows;
        }
        
        // Adjust for scale
        float scaleWidth = zoomCol * GameGlobal.Camera.pixelWidth / mapRect.sizeDelta.x;
        float scaleHeight = zoomRow * GameGlobal.Camera.pixelHeight / mapRect.sizeDelta.y;
        var scaleMap = Mathf.Min(scaleWidth, scaleHeight);        
        mapTransform.localScale = new Vector3(scaleMap, scaleMap, 1);

        // Calculate final width and height
        var mapWidth = scaleMap * mapRect.sizeDelta.x;
        var mapHeight = scaleMap * mapRect.sizeDelta.y;

        // Calculate icon width and height
        var conversionWidth = mapWidth / colTotal;
        var conversionHeight = mapHeight / rowTotal;

        // Base screen delta        
        var deltaIconX = (GameGlobal.Camera.pixelWidth - mapWidth) / 2;     // start maps
        var deltaIconY = (GameGlobal.Camera.pixelHeight - mapHeight) / 2;   // start maps

        // Calculate alignment
        float deltaMapX = 0;
        float deltaMapY = 0;
        if (!_scenarioSave.BorderHex1.Equals(_scenarioSave.BorderHex2))
        {
            var mapCenterCol = colTotal / 2f;            
            var borderCenterCol = (_scenarioSave.BorderHex1.Col + _scenarioSave.BorderHex2.Col) / 2f;
            var mapCenterRow = rowTotal / 2f;            
            var borderCenterRow = (_scenarioSave.BorderHex1.Row + _scenarioSave.BorderHex2.Row) / 2f;            
            deltaMapX = (mapCenterCol - borderCenterCol) * conversionWidth;
            deltaMapY = (mapCenterRow - borderCenterRow) * conversionHeight;
        }

        // Alignment adjust for zoom out
        var deltaMapXextraLeftRight = (mapWidth - GameGlobal.Camera.pixelWidth) / 2;
        var deltaMapYextraTopBottom = (mapHeight - GameGlobal.Camera.pixelHeight) / 2;        
        if (deltaMapXextraLeftRight > 0 && deltaMapX > deltaMapXextraLeftRight)
        {
            deltaMapX = deltaMapXextraLeftRight;
        }
        else if (deltaMapXextraLeftRight > 0 && deltaMapX < -deltaMapXextraLeftRight)
        {
            deltaMapX = -deltaMapXextraLeftRight;
        }
        if (deltaMapYextraTopBottom > 0 && deltaMapY > deltaMapYextraTopBottom)
        {
            deltaMapY = deltaMapYextraTopBottom;
        }
        else if (deltaMapYextraTopBottom > 0 && deltaMapY < -deltaMapYextraTopBottom)
        {
            deltaMapY = -deltaMapYextraTopBottom;
        }

        // Calculate center
        mapRect.anchoredPosition = new Vector2(deltaMapX, deltaMapY);

        // If map covers entire screen then can crop screenshot
        _mapCropWidth = GameGlobal.Camera.pixelWidth;
        _mapCropHeight = GameGlobal.Camera.pixelHeight;
        if (deltaMapXextraLeftRight < 0)
        {
            _mapCropWidth += deltaMapXextraLeftRight * 2;
        }
        if (deltaMapYextraTopBottom < 0)
        {
            _mapCropHeight += deltaMapYextraTopBottom * 2;
        }

        // Captions
        transform.Find("Title").GetComponent<TextMeshProUGUI>().text = "Scenario: " + _scenarioSave.ScenarioName;        
        transform.Find("Subtitle").GetComponent<TextMeshProUGUI>().text = _gameStartTime.Date.AddDays(_day).ToString("d MMMM yyyy");

        // Captions adjust for zoom out
        transform.Find("Title").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -10 + (deltaMapYextraTopBottom < 0 ? deltaMapYextraTopBottom : 0), 0);
        transform.Find("Subtitle").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -48 + (deltaMapYextraTopBottom < 0 ? deltaMapYextraTopBottom : 0), 0);
        transform.Find("Legend").GetComponent<RectTransform>().anchoredPosition = new Vector3((deltaMapXextraLeftRight < 0 ? deltaMapXextraLeftRight : 0), -(deltaMapYextraTopBottom < 0 ? deltaMapYextraTopBottom : 0), 0);
        transform.Find("Watermark").GetComponent<RectTransform>().anchoredPosition = new Vector3(-(deltaMapXextraLeftRight < 0 ? deltaMapXextraLeftRight : 0), -(deltaMapYextraTopBottom < 0 ? deltaMapYextraTopBottom : 0), 0);

        // Exit function if fill map only
        if (fillMapOnly)
        {
            return;        
        }

        // Fill airfields
        _folderAirfields.GetComponent<RectTransform>().sizeDelta = new Vector2(mapWidth, mapHeight);
        foreach (Transform child in _folderAirfields)
        {
            Destroy(child.gameObject);
        }
        foreach (var data in _scenarioSave.Airfields)
        {
            var iconTransform = Instantiate(_airfieldPrefab, HexToVector(data.Hex.Hex(), conversionWidth, conversionHeight, deltaIconX, deltaIconY, deltaMapX, deltaMapY),  Quaternion.identity, _folderAirfields);
            iconTransform.name = data.AirfieldId.ToString();
            iconTransform.GetComponent<RectTransform>().localScale = new Vector3(scaleMap, scaleMap, 1);
        }

        // Fill minefields
        _folderMinefields.GetComponent<RectTransform>().sizeDelta = new Vector2(mapWidth, mapHeight);
        foreach (Transform child in _folderMinefields)
        {
            Destroy(child.gameObject);
        }
        foreach (var data in _scenarioSave.Minefields)
        {
            var iconTransform = Instantiate(_minefieldPrefab, HexToVector(data.Hex.Hex(), conversionWidth, conversionHeight, deltaIconX, deltaIconY, deltaMapX, deltaMapY), Quaternion.identity, _folderMinefields);
            iconTransform.name = data.MinefieldId.ToString();
            iconTransform.GetComponent<RectTransform>().localScale = new Vector3(scaleMap, scaleMap, 1);
        }

        // Fill icons
        _folderIcons.GetComponent<RectTransform>().sizeDelta = new Vector2(mapWidth, mapHeight);
        foreach (Transform child in _folderIcons)
        {
            Destroy(child.gameObject);
        }
        // Only a day's Index 0 entries place a group icon, and entries at NullHex are skipped.
        var items = _battleMapsItems.Where(x => x.Day == _day && x.Index == 0).ToList();       
        foreach (var data in items)
        {
            if (!data.Hex.Equals(GameGlobal.NullHex))
            {
                var iconTransform = Instantiate(_iconPrefab, HexToVector(data.Hex, conversionWidth, conversionHeight, deltaIconX, deltaIconY, deltaMapX, deltaMapY), Quaternion.identity, _folderIcons);
                iconTransform.name = data.ItemId.ToString();
                var group = FindGroupById(data.ItemId);

                // Show unit type
                UnitCountry countryType = UnitCountry.Britain;
                UnitType groupUnitType = UnitType.Infantry;
                int italianCount = 0;
                int germanCount = 0;
                int tankCount = 0;
                foreach (var unitName in group.UnitNames)
                {
                    var unit = FindUnitByName(unitName);
                    if (unit != null)
                    {
                        if (unit.Country == UnitCountry.Germany)
                        {
                            germanCount++;
                        }
                        else if (unit.Country == UnitCountry.Italy)
                        {
                            italianCount++;
                        }
                        if (unit.TypeOfUnit == UnitType.Tank)
                        {
                            tankCount++;
                        }
                    }
                }
                if ((group.UnitNames.Count > 4 && germanCount >= 2) ||
                    (group.UnitNames.Count <= 4 && germanCount >= 1))
                {
                    countryType = UnitCountry.Germany;
                }
                else if (italianCount >= 1)
                {
                    countryType = UnitCountry.Italy;
                }
                if ((group.UnitNames.Count > 4 && tankCount >= 2) ||
                    (group.UnitNames.Count <= 4 && tankCount >= 1))
                {
                    groupUnitType = UnitType.Tank;
                }

                // Show unit size
                string size = "XX";
                if (group.UnitNames.Count <= 6)
                {
                    size = "X";
                }

                // Show unit name
                string name = "";
                if (group.ParentDivision != null)
                {
                    string[] words = group.ParentDivision.Split(new char[] { ' ' });
                    if (words.Length > 0)
                    {
                        name = words[0];
                    }
                }

                // Fill text
                iconTransform.GetComponent<BattleMapsIcon>().SetUnit(countryType, groupUnitType, size, group.Name, name);
            }            
        }

        // Fill paths
        foreach (Transform child in _folderArrows)
        {
            Destroy(child.gameObject);
        }
        _arrows.Clear();

        // Entries are sorted by group, then Index, and read in fixed chunks of arrowSize. That is
        // four points on normal days and _battleMapsLastIndex + 1 on the last day. Each chunk is
        // named after the ItemId of its first entry. With arrowSize 4 and two groups, items 0-3
        // form the first arrow and items 4-7 the second.
        items = _battleMapsItems.Where(x => x.Day == _day).OrderBy(x => x.ItemId).ThenBy(x => x.Index).ToList();
        int arrowSize = 4;
        if (_day == _battleMapsLastDay)
        {
            arrowSize = _battleMapsLastIndex + 1;
        }
        for (int i=0; i < items.Count; i += arrowSize)
        {
            // A chunk whose first point is NullHex draws no arrow.
            if (items[i].Hex.Equals(GameGlobal.NullHex))
            {
                continue;
            }

            // Set vector list
            var vectors = new Vector2[arrowSize];
            HexCoordinates hex;
            HexCoordinates lastHex = GameGlobal.NullHex;
            // An incomplete trailing chunk ends the loop.
            if (i + arrowSize - 1 >= items.Count)
            {
                break;
            }
            // A NullHex point inside the chunk repeats the last valid point, so the arrow holds
            // its position. The first point is valid because of the check above.
            for (int j = 0; j <= arrowSize - 1; j++)
            {
                hex = items[i + j].Hex;                
                vectors[j] = HexToVector(!hex.Equals(GameGlobal.NullHex) ? hex : lastHex, conversionWidth, conversionHeight, deltaIconX, deltaIconY, deltaMapX, deltaMapY);
                if (!hex.Equals(GameGlobal.NullHex))
                {
                    lastHex = hex;
                }
            }

            // Fill arrows
            var iconTransform = Instantiate(_arrowPrefab, Vector2.zero, Quaternion.identity, _folderArrows);
            iconTransform.name = items[i].ItemId.ToString();                
            var group = FindGroupById(items[i].ItemId);
            iconTransform.GetComponent<BattleMapsArrow>().SetArrow(group.IsAxis, vectors);            
            _arrows.Add(iconTransform.GetComponent<BattleMapsArrow>());
        }
    }

    /// <summary>
    /// Converts a hex to a pixel position. Odd rows sit half a column further along than even rows,
    /// and fixed fractional offsets apply before scaling and shifting. Example: column 10, row 3,
    /// 10 pixels per hex and no offsets give x = (-0.66 + 1 + 10) * 10 = 103.4 and y = (0.17 + 3) *
    /// 10 = 31.7.
    /// </summary>
    private Vector2 HexToVector(HexCoordinates hex, float conversionWidth, float conversionHeight, float deltaIconX, float deltaIconY, float deltaMapX, float deltaMapY)
    {
        float delta = Util.IsOdd(hex.Row) ? 1f : 0.5f;
        var deltaw = (-0.66f + (delta + hex.Col)) * conversionWidth + deltaIconX + deltaMapX;
        var deltah = (0.17f + hex.Row) * conversionHeight + deltaIconY + deltaMapY;

        return new Vector2(deltaw, deltah);
    }

    /// <summary>
    /// Linear search over the save's groups; returns null when no id matches.
    /// </summary>
    private GroupSave FindGroupById(int id)
    {
        foreach (var group in _scenarioSave.Groups)
        {
            if (group.GroupId == id)
            {
                return group;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search over the save's units by name; returns null when nothing matches.
    /// </summary>
    private UnitSave FindUnitByName(string unitName)
    {
        foreach (var unit in _scenarioSave.Units)
        {
            if (unit.UnitName == unitName)
            {
                return unit;
            }
        }
        return null;
    }

    /// <summary>
    /// Back and Forward move one day within 0 to _battleMapsLastDay and do a full redraw. At either
    /// end they return false without redrawing, which is how Update ends a screenshot series.
    /// </summary>
    private bool Back()
    {
        if (_day == 0)
        {
            return false;
        }
        _day -= 1;        
        FillMap();
        return true;
    }

    private bool Forward()
    {
        if (_day == _battleMapsLastDay)
        {
            return false;
        }
        _day += 1;        
        FillMap();
        return true;
    }

    private void BackToStart()
    {
        _day = 0;        
        FillMap();
    }

    private void ForwardToEnd()
    {
        _day = _battleMapsLastDay;        
        FillMap();
    }

    /// <summary>
    /// Clears the per-capture flags and the folder name; called when a screenshot run begins and
    /// when it ends.
    /// </summary>
    private void InitScreenshot()
    {
        _screenshotFolder = null;
        _screenshotStarted = false;
        _screenshotFinished = false;
    }

    private void ScreenshotToDesktop()
    {
        HidePanel();
        _screenshotMode = ScreenshotMode.Single;
        InitScreenshot();
    }

    private void ScreenshotAllMaps()
    {
        HidePanel();
        // Starts from day 0 so the series covers every day; Update captures each day once the
        // newly built arrows have rotated.
        BackToStart();
        _screenshotMode = ScreenshotMode.Folder;
        InitScreenshot();
    }

    /// <summary>
    /// Coroutine that waits for the end of the frame so the finished frame can be captured, then
    /// crops it to the map area and writes a JPG at quality 100 to the Desktop. With subfolderName
    /// the file goes into that subfolder and is named by day number; otherwise it goes straight to
    /// the Desktop with a timestamp name. Sets _screenshotFinished once the file is written.
    /// </summary>
    private System.Collections.IEnumerator SaveScreenshot(string subfolderName = null)
    {
        yield return new WaitForEndOfFrame();

        _screenshotStarted = true;
        var capture = ScreenCapture.CaptureScreenshotAsTexture();
        var tx = ResampleCropTexture2D(capture, (int)_mapCropWidth, (int)_mapCropHeight);
        // The capture texture is destroyed once the cropped copy exists, so no full-screen texture
        // is left per screenshot.
        Destroy(capture);

        string path = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        byte[] bytes;
        if (subfolderName != null)
        {
            var name = String.Format("attack_at_dawn_{0}.jpg", _day);
            var subfolderPath = Path.Combine(path, subfolderName);

            if (!Directory.Exists(subfolderPath))
            {
                Directory.CreateDirectory(subfolderPath);
            }
            path = Path.Combine(subfolderPath, name);
        }
        else
        {
            var name = String.Format("attack_at_dawn_{0}.jpg", DateTime.Now.ToString("yyMMdd_HHmmss"));
            path = Path.Combine(path, name);
        }
        bytes = tx.EncodeToJPG(100);
        Destroy(tx);
        File.WriteAllBytes(path, bytes);

        _screenshotFinished = true;
    }

    /// <summary>
    /// Scales a texture to the target size through a temporary RenderTexture, then reads the result
    /// back into a new Texture2D.
    /// </summary>
    public static Texture2D ResizeTexture2D(Texture2D originalTexture, int targetWidth, int targetHeight)
    {
        RenderTexture rt = new RenderTexture(targetWidth, targetHeight, 32);
        RenderTexture.active = rt;
        Graphics.Blit(originalTexture, rt);
        Texture2D output = new Texture2D(targetWidth, targetHeight);
        output.ReadPixels(new Rect(0, 0, targetWidth, targetHeight), 0, 0);
        output.Apply();

        return output;
    }

    /// <summary>
    /// Center-crops the source to the target aspect ratio, then resamples it bilinearly. Example: a
    /// 1920x1080 capture with a 1920x960 target is relatively narrower, so scale is 1920 / 1920 = 1
    /// and sourceY = (1080 - 1920 / 2) / 2 = 60. Rows 60 to 1019 are kept.
    /// </summary>
    public static Texture2D ResampleCropTexture2D(Texture2D originalTexture, int targetWidth, int targetHeight)
    {
        int originalWidth = originalTexture.width;
        int originalHeight = originalTexture.height;

        float originalAspectRatio = (float)originalWidth / originalHeight;
        float outputAspectRatio = (float)targetWidth / targetHeight;

        int sourceX = 0, sourceY = 0;
        float scale = 1;
        // A wider source fits the height and skips equal strips at left and right; otherwise it
        // fits the width and skips strips at top and bottom.
        if (originalAspectRatio > outputAspectRatio)
        {
            scale = (float)targetHeight / originalHeight;
            sourceX = (int)((originalWidth - (originalHeight * outputAspectRatio)) * 0.5f);
        }
        else
        {
            scale = (float)targetWidth / originalWidth;
            sourceY = (int)((originalHeight - (originalWidth / outputAspectRatio)) * 0.5f);
        }

        Color32[] originalPixels = originalTexture.GetPixels32();
        Color32[] newPixels = new Color32[targetWidth * targetHeight];

        for (int y = 0; y < targetHeight; y++)
        {
            for (int x = 0; x < targetWidth; x++)
            {
                // The sample position is clamped to the last pixel, so the Ceil neighbors below
                // stay in range.
                Vector2 samplePos = new Vector2(Mathf.Clamp(sourceX + (x / scale), 0, originalWidth - 1), Mathf.Clamp(sourceY + (y / scale), 0, originalHeight - 1));

                Color32 sample1 = originalPixels[Mathf.FloorToInt(samplePos.x) + (originalWidth * Mathf.FloorToInt(samplePos.y))];
                Color32 sample2 = originalPixels[Mathf.FloorToInt(samplePos.x) + (originalWidth * Mathf.CeilToInt(samplePos.y))];
                Color32 sample3 = originalPixels[Mathf.CeilToInt(samplePos.x) + (originalWidth * Mathf.FloorToInt(samplePos.y))];
                Color32 sample4 = originalPixels[Mathf.CeilToInt(samplePos.x) + (originalWidth * Mathf.CeilToInt(samplePos.y))];
                // The fractional parts weight the four surrounding pixels: interpolate along y in
                // each column, then across x.
                Vector2 frac = new Vector2(Mathf.Repeat(samplePos.x, 1), Mathf.Repeat(samplePos.y, 1));

                newPixels[x + (y * targetWidth)] = Color.Lerp(Color.Lerp(sample1, sample2, frac.y), Color.Lerp(sample3, sample4, frac.y), frac.x);
            }
        }

        Texture2D newTexture = new Texture2D(targetWidth, targetHeight);
        newTexture.SetPixels32(newPixels);
        // Apply(true) also updates mipmaps.
        newTexture.Apply(true);

        return newTexture;
    }
}
