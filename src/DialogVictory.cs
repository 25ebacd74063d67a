/*
 * Builds and runs a results dialog for the end of a battle or for a mid-battle check. It has four
 * switchable panels: statistics, order of battle, losses and an intel map. Show stores the outcome
 * and display mode, fills every panel from the static ScenarioData, turns on only the requested
 * panel, plays victory or defeat music and makes the object visible. FillStats runs once per side,
 * sizes the casualty bars from the static CalculateStrengthLosses and returns a loss grade; Show
 * compares the two grades to choose between a major and a plain victory. Update and the restart
 * button decide when Hide may leave the battle.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Every panel and widget is looked up by child name each time it is used, so renaming a child in
/// the scene makes the matching Find chain fail with a null reference.
/// </summary>
public class DialogVictory : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned once per group into the order-of-battle scroll content; it must carry an
    /// OOBItem component.
    /// </summary>
    public GameObject _oobItemTemplate;
    /// <summary>
    /// Prefab cloned for each unit row, each group-total row and each spacer row in the losses
    /// list; it must carry a LossesItem component.
    /// </summary>
    public GameObject _lossesItemTemplate;
    /// <summary>
    /// Prefab cloned for each intel tooltip entry; it needs an Image component, which receives the
    /// entry's sprite, native size and tint.
    /// </summary>
    public GameObject _tooltipTemplate;
    /// <summary>
    /// Objective labels use this font when the objective is held by the side the column describes,
    /// and _fontOpaque otherwise.
    /// </summary>
    public TMP_FontAsset _fontWhite;
    public TMP_FontAsset _fontOpaque;

    /// <summary>
    /// Resting tint for intel tooltip images; FillIntel applies it on creation and Update restores
    /// it when the mouse leaves an image.
    /// </summary>
    Color32 _tooltipColor = new Color32(30, 110, 160, 255);
    Color32 _hoveredColor = new Color32(190, 40, 45, 255);

    /// <summary>
    /// Null means no outcome was supplied, and Hide then never leaves the battle. The EndBattle
    /// branches in Show and Update read .Value, so EndBattle mode needs a value here.
    /// </summary>
    private bool? _axisVictory = null;
    /// <summary>
    /// Set by Show before any Fill call, because FillOOB and FillLosses read it to decide whether
    /// the enemy side is hidden.
    /// </summary>
    private VictoryDisplayParam _victoryDisplayParam;

    /// <summary>
    /// Raised by Hide after the object is deactivated and before any move to the battle maps dialog
    /// or out of the game.
    /// </summary>
    public event DialogVictoryClosedEvent OnPanelClosed;

    public delegate void DialogVictoryClosedEvent();

    #region Internal

    /// <summary>
    /// Custom scenarios keep their intel maps in a separate folder. FillIntel builds the scenario
    /// subfolder from this result, but always takes its blank fallback image from the standard
    /// folder.
    /// </summary>
    private string GetIntelMapsFolder()
    {
        if (ScenarioData.IsOriginal)
        {
            return GameGlobal.IntelMapsFolder;
        }
        else
        {
            return GameGlobal.CustomIntelMapsFolder;
        }
    }

    /// <summary>
    /// Registers UI sounds for this dialog's hierarchy once, when the component first starts.
    /// </summary>
    private void Start()
    {
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        // While another dialog is stacked above, this one ignores all input, so Escape cannot
        // close it from underneath and hover tinting pauses.
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // In campaign mode the result is recorded before Hide(true), because Hide can go
            // straight on to the battle maps dialog or leave the game.
            if (_victoryDisplayParam == VictoryDisplayParam.EndBattle &&
                GameGlobal.IsGameModeCampaign)
            {
                CampaignData.EndCampaignBattle(_axisVictory.Value);
            }

            Hide(true);
        }

        // Resolution hotkeys keep working while this dialog is on top.
        GameManager.CheckResolutionKeys();

        // Only while the intel panel is showing, every child of Tooltips is re-tinted each frame.
        // It gets the hovered colour if the mouse is inside its rectangle and the resting colour
        // otherwise, so a highlight never sticks after the mouse moves away.
        if (transform.Find("PanelIntel").gameObject.activeSelf)
        {
            foreach (Transform tooltip in transform.Find("PanelIntel")
                                                   .Find("IntelMap")
                                                   .Find("Tooltips"))
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(
                        tooltip.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    tooltip.GetComponent<Image>().color = _hoveredColor;
                }
                else
                {
                    tooltip.GetComponent<Image>().color = _tooltipColor;
                }
            }
        }
    }

    /// <summary>
    /// axisVictory must be non-null when victoryDisplayParam is EndBattle, and isSurrender only
    /// matters when the player won. All four panels are filled whatever initialPanel is, so the tab
    /// buttons later only toggle visibility.
    /// </summary>
    public void Show(bool? axisVictory, bool isSurrender, VictoryDisplayParam victoryDisplayParam,
                     InitialPanel initialPanel)
    {
        _axisVictory = axisVictory;
        _victoryDisplayParam = victoryDisplayParam;

        // Each call returns a grade from 0 (no losses) to 4 (devastating losses), based on that
        // side's infantry loss percentage; a lower grade means lighter losses.
        var playerLosses = FillStats(ScenarioData.IsPlayerAxis, victoryDisplayParam);
        var enemyLosses = FillStats(!ScenarioData.IsPlayerAxis, victoryDisplayParam);
        // The offensive side goes on the left at x -297 and the defender on the right at x 297.
        // Each content panel sits 30 units below its background.
        if (!ScenarioData.AxisOffensive)
        {
            transform.Find("PanelStats").Find("BackAL").localPosition = new Vector3(-297, 0);
            transform.Find("PanelStats").Find("BackAX").localPosition = new Vector3(297, 0);
            transform.Find("PanelStats").Find("PanelAL").localPosition = new Vector3(-297, -30);
            transform.Find("PanelStats").Find("PanelAX").localPosition = new Vector3(297, -30);
        }
        else
        {
            transform.Find("PanelStats").Find("BackAX").localPosition = new Vector3(-297, 0);
            transform.Find("PanelStats").Find("BackAL").localPosition = new Vector3(297, 0);
            transform.Find("PanelStats").Find("PanelAX").localPosition = new Vector3(-297, -30);
            transform.Find("PanelStats").Find("PanelAL").localPosition = new Vector3(297, -30);
        }

        var panel = transform.Find("PanelStats").Find("Title");
        panel.Find("ScenarioName").GetComponent<TextMeshProUGUI>().text =
            "Scenario: " + ScenarioData.ScenarioName;
        panel.Find("ScenarioDifficulty").GetComponent<TextMeshProUGUI>().text =
            "Difficulty: " + ScreenScenario.GetScenarioDifficultyString(
                ScenarioData.DifficultyAX, ScenarioData.DifficultyAL, ScenarioData.IsPlayerAxis,
                ScenarioData.AILevel);

        // All outcome headings and both flags are switched off first because the same object is
        // reused across Show calls; otherwise an earlier result would stay visible.
        panel.Find("EnemySurrendered").gameObject.SetActive(false);
        panel.Find("VictoryMajor").gameObject.SetActive(false);
        panel.Find("Victory").gameObject.SetActive(false);
        panel.Find("Defeat").gameObject.SetActive(false);

        var flagVictory = transform.Find("FlagVictory");
        flagVictory.Find("FlagVictoryAX").gameObject.SetActive(false);
        flagVictory.Find("FlagVictoryAL").gameObject.SetActive(false);
        if (victoryDisplayParam == VictoryDisplayParam.EndBattle)
        {
            // The player won when axisVictory equals the player's side, e.g. an Allied player
            // (IsPlayerAxis false) with axisVictory false. Surrender takes priority. Otherwise a
            // strictly lower player grade, such as 1 against 3, gives a major victory, while equal
            // grades, such as 2 and 2, give a plain victory.
            if (axisVictory.Value == ScenarioData.IsPlayerAxis)
            {
                if (isSurrender)
                {
                    panel.Find("EnemySurrendered").gameObject.SetActive(true);
                }

                else if (playerLosses < enemyLosses)
                {
                    panel.Find("VictoryMajor").gameObject.SetActive(true);
                }

                else
                {
                    panel.Find("Victory").gameObject.SetActive(true);
                }
            }
            else
            {
                panel.Find("Defeat").gameObject.SetActive(true);
            }

            // The flag shows the winning side whichever side the player is on; in mid-battle modes
            // both flags stay hidden.
            flagVictory.Find("FlagVictoryAX").gameObject.SetActive(axisVictory.Value);
            flagVictory.Find("FlagVictoryAL").gameObject.SetActive(!axisVictory.Value);
        }

        // Each panel is filled before its visibility is set, so a panel chosen later by a tab
        // button already holds current data.
        transform.Find("PanelStats").gameObject.SetActive(initialPanel == InitialPanel.PanelStats);

        FillOOB();
        transform.Find("PanelOOB").gameObject.SetActive(initialPanel == InitialPanel.PanelOOB);

        FillLosses();
        transform.Find("PanelLosses").gameObject.SetActive(initialPanel == InitialPanel.PanelLosses);

        FillIntel();
        transform.Find("PanelIntel").gameObject.SetActive(initialPanel == InitialPanel.PanelIntel);

        // Music is chosen only at battle end; Hide stops all music when the dialog closes.
        if (victoryDisplayParam == VictoryDisplayParam.EndBattle)
        {
            if (axisVictory.Value == ScenarioData.IsPlayerAxis)
            {
                Hellmade.Sound.EazySoundManager.PlayMusic(GameGlobal.Sound.Music_Victory,
                                                          1.0f,
                                                          GameGlobal.AudioMixerGroup_SFX, false);
            }
            else
            {
                Hellmade.Sound.EazySoundManager.PlayMusic(GameGlobal.Sound.Music_Defeat, 1.0f,
                                                          GameGlobal.AudioMixerGroup_SFX, false);
            }
        }

        // Restarting is offered only at battle end, not in mid-battle views.
        transform.Find("ButtonRestart").gameObject.SetActive(
            victoryDisplayParam == VictoryDisplayParam.EndBattle);

        // The dialog becomes active only after every panel is filled and positioned.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills one side's column of PanelStats. The objectives block appears only for the offensive
    /// side, the casualty bars and text always, and the reinforcement forecast only for the
    /// player's side outside the scenario editor. Returns the casualty grade that Show compares
    /// between the two sides.
    /// </summary>
    private int FillStats(bool isAxis, VictoryDisplayParam victoryDisplayParam)
    {
        var panel = transform.Find("PanelStats").Find(isAxis ? "PanelAX" : "PanelAL").Find(
            "Objectives");

        // Only the attacking side's column lists objectives; the defender's block is hidden and
        // its tooltip removed.
        if (ScenarioData.AxisOffensive == isAxis)
        {
            // Records the lowest y of the filled objective labels, so the separator line and
            // footer can be placed under the last used row.
            var displayObjectivesMinY = Int32.MaxValue;
            var countObjectives = 0;
            var objectivesPlaced = 0;
            // There are four label slots, Objective1 to Objective4, and later objectives get no
            // slot. countObjectives counts the shown objectives held by this side;
            // objectivesPlaced counts all shown objectives.
            for (var i = 1; i <= 4; i++)
            {
                var objective =
                    panel.Find("Objective" + i.ToString()).GetComponent<TextMeshProUGUI>();
                if (ScenarioData.Objectives.Count >= i)
                {
                    objective.text = ScenarioData.Objectives[i - 1].ObjectiveName;
                    if (ScenarioData.Objectives[i - 1].IsAxis == isAxis)
                    {
                        objective.font = _fontWhite;
                        countObjectives++;
                    }
                    else
                    {
                        objective.font = _fontOpaque;
                    }

                    objectivesPlaced++;
                }
                else
                {
                    // Empty slots are blanked and skipped, so they do not lower the recorded
                    // minimum y.
                    objective.text = "";
                    continue;
                }

                if (objective.gameObject.GetComponent<RectTransform>().localPosition.y <
                    displayObjectivesMinY)
                {
                    displayObjectivesMinY =
                        (int)objective.gameObject.GetComponent<RectTransform>().localPosition.y;
                }
            }

            // Two-column layout: odd slots at x -135, even slots at x 135, and the last filled
            // slot centred at 0 when the count is odd. With three objectives, slots 1 and 2 sit at
            // -135 and 135, slot 3 is centred, and blank slot 4 sits at 135.
            for (var i = 1; i <= 4; i++)
            {
                var objective =
                    panel.Find("Objective" + i.ToString()).GetComponent<TextMeshProUGUI>();
                if ((objectivesPlaced % 2 == 1) && (i == objectivesPlaced))
                {
                    objective.transform.localPosition =
                        new Vector2(0, objective.transform.localPosition.y);
                }
                else if (i % 2 == 1)
                {
                    objective.transform.localPosition =
                        new Vector2(-135, objective.transform.localPosition.y);
                }
                else
                {
                    objective.transform.localPosition =
                        new Vector2(135, objective.transform.localPosition.y);
                }
            }

            // The separator goes 40 units and the footer 48 units below the lowest label.
            panel.Find("LineObjectives").localPosition =
                new Vector2(0, displayObjectivesMinY - 40);

            var footerText = "";
            // Mid-battle views append the current standing from VictoryManager.CheckVictory, for
            // example "Captured: 2 of 3 (Victory)". At battle end the heading already shows the
            // result.
            if (victoryDisplayParam != VictoryDisplayParam.EndBattle)
            {
                footerText += VictoryManager.CheckVictory().AxisVictory == isAxis
                    ? " (Victory)"
                    : " (Defeat)";
            }

            panel.Find("FooterObjectives").GetComponent<TextMeshProUGUI>().text =
                String.Format("Captured: {0} of {1}{2}", countObjectives, objectivesPlaced,
                              footerText);

            panel.Find("FooterObjectives").localPosition =
                new Vector2(0, displayObjectivesMinY - 48);

            panel.gameObject.SetActive(true);

            GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelStats").Find(
                                                       isAxis ? "PanelAX" : "PanelAL").Find(
                                                       "Objectives"), "Scenario Objectives", null,
                                                   "In order to win, the offensive player must capture\n" +
                                                   "all these objectives by the end of scenario.\n" +
                                                   "This list highlights the objectives under offensive player's control.",
                                                   gameObject);
        }
        else
        {
            panel.gameObject.SetActive(false);

            GameGlobal.TooltipContainer.RemoveTooltip(transform.Find("PanelStats").Find(
                                                          isAxis ? "PanelAX" : "PanelAL").Find(
                                                          "Objectives"));
        }

        var panelCasualties = transform.Find("PanelStats").Find(isAxis ? "PanelAX" : "PanelAL")
                                       .Find("Casualties");
        panelCasualties.Find("Title").GetComponent<TextMeshProUGUI>().text =
            isAxis ? "AXIS CASUALTIES" : "ALLIED CASUALTIES";
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("PanelStats").Find(
                                                   isAxis ? "PanelAX" : "PanelAL").Find(
                                                   "Casualties"), "Casualties", null,
                                               "This list shows the player's casualties for each type of unit.\n'Soldiers' include infantry, tank and gun crews.",
                                               gameObject);

        // Gets starting totals and losses per category for this side, with losses already capped
        // at the totals.
        CalculateStrengthLosses(isAxis, out var tanks, out var atGuns, out var artillery,
                                out var infantry, out var airforce, out var lossTanks,
                                out var lossATGuns, out var lossArtillery, out var lossInfantry,
                                out var lossAirforce);
        // A full loss gives a bar 200 units wide and 20 high, and the width is rounded up. Losing
        // 1 of 300 men gives CeilToInt(0.67) = 1. A zero total gives a zero-width bar instead of
        // dividing by zero.
        panelCasualties.Find("Infantry").Find("RectFront")
                       .GetComponent<RectTransform>().sizeDelta =
            new Vector2(infantry > 0 ? Mathf.CeilToInt(200f * lossInfantry / infantry) : 0, 20);
        panelCasualties.Find("Tank").Find("RectFront") .GetComponent<RectTransform>().sizeDelta =
            new Vector2(tanks > 0 ? Mathf.CeilToInt(200f * lossTanks / tanks) : 0, 20);
        panelCasualties.Find("AntiTank").Find("RectFront")
                       .GetComponent<RectTransform>().sizeDelta =
            new Vector2(atGuns > 0 ? Mathf.CeilToInt(200f * lossATGuns / atGuns) : 0, 20);
        panelCasualties.Find("Artillery").Find("RectFront")
                       .GetComponent<RectTransform>().sizeDelta =
            new Vector2(artillery > 0 ? Mathf.CeilToInt(200f * lossArtillery / artillery) : 0, 20);
        panelCasualties.Find("Airforce").Find("RectFront")
                       .GetComponent<RectTransform>().sizeDelta =
            new Vector2(airforce > 0 ? Mathf.CeilToInt(200f * lossAirforce / airforce) : 0, 20);

        panelCasualties.Find("Infantry").Find("Text").GetComponent<TextMeshProUGUI>().text =
            String.Format("{0} of {1}", lossInfantry, infantry);
        panelCasualties.Find("Tank").Find("Text").GetComponent<TextMeshProUGUI>().text =
            String.Format("{0} of {1}", lossTanks, tanks);
        panelCasualties.Find("AntiTank").Find("Text").GetComponent<TextMeshProUGUI>().text =
            String.Format("{0} of {1}", lossATGuns, atGuns);
        panelCasualties.Find("Artillery").Find("Text").GetComponent<TextMeshProUGUI>().text =
            String.Format("{0} of {1}", lossArtillery, artillery);
        panelCasualties.Find("Airforce").Find("Text").GetComponent<TextMeshProUGUI>().text =
            String.Format("{0} of {1}", lossAirforce, airforce);

        // The grade depends on infantry alone, and the percentage is rounded up, so any loss
        // counts as at least 1%. For example, 30 of 120 lost gives 25%, "Major losses", grade 3; 1
        // of 1000 lost gives 1%, "Minor losses", grade 1.
        var percent = infantry > 0 ? Mathf.CeilToInt(100f * lossInfantry / infantry) : 0;
        var losses = "No losses";
        var lossesVal = 0;
        if (percent >= 50)
        {
            losses = "Devastating losses";
            lossesVal = 4;
        }
        else if (percent >= 25)
        {
            losses = "Major losses";
            lossesVal = 3;
        }
        else if (percent >= 10)
        {
            losses = "Significant losses";
            lossesVal = 2;
        }
        else if (percent >= 1)
        {
            losses = "Minor losses";
            lossesVal = 1;
        }

        panelCasualties.Find("FooterCasualties").GetComponent<TextMeshProUGUI>().text = String.Format(
            "{0}% : {1}", percent, losses);

        var panelReinforce = transform.Find("PanelStats").Find(isAxis ? "PanelAX" : "PanelAL")
                                      .Find("Reinforcements");
        // Reinforcements are forecast only for the player's own side, and not in the scenario
        // editor.
        if (isAxis == ScenarioData.IsPlayerAxis && GameGlobal.State != GameState.ScenarioEditor)
        {
            panelReinforce.gameObject.SetActive(true);
            var i = 1;
            // Groups this side's inactive units by their activation-date string, counting units
            // per date, and orders the groups by that raw string.
            var orderedLines = ScenarioData.UnitsInactive
                                           .Where(x => x.IsAxis == isAxis)
                                           .GroupBy(x => x.ActivationDate)
                                           .Select(group =>
                                                       new
                                                       {
                                                           ActivationDate = group.Key,
                                                           Count = group.Count()
                                                       })
                                           .OrderBy(x => x.ActivationDate);

            foreach (var line in orderedLines)
            {
                // Units without a date neither get a slot nor use one up.
                if (line.ActivationDate == null || line.ActivationDate == "")
                    continue;

                // DateTime.Parse reads the stored string using the current culture.
                var textReinforce = panelReinforce.Find("Reinforcement" + i.ToString())
                                                  .GetComponent<TextMeshProUGUI>();
                var parsedDate =
                    DateTime.Parse(line.ActivationDate);

                // Compares the date with the game's current calendar date. The same day reads
                // "Today", exactly one day later reads "Tomorrow", and otherwise the day
                // difference is shown; a date three days after the game date with 5 units reads
                // "In 3 days - 5 units".
                if (parsedDate.Date.Equals(ScenarioData.GameTime.Date))
                {
                    textReinforce.text = String.Format("Today - {0} units", line.Count);
                }
                else if (parsedDate.Subtract(ScenarioData.GameTime.Date).Days == 1)
                {
                    textReinforce.text = String.Format("Tomorrow - {0} units", line.Count);
                }
                else
                {
                    textReinforce.text = String.Format("In {0} days - {1} units",
                                                       parsedDate.Subtract(ScenarioData.GameTime.Date)
                                                                 .Days, line.Count);
                }

                var lineDescription = "";
                // The slot's tooltip lists the unit names arriving on that date, sorted by parent,
                // regiment, company parent and name, one per line.
                foreach (var lineUnit in ScenarioData.UnitsInactive.Where(
                             x =>
                                 x.IsAxis == isAxis && x.ActivationDate == line.ActivationDate)
                                                     .OrderBy(x => x.ParentName)
                                                     .ThenBy(x => x.RegimentName)
                                                     .ThenBy(x => x.CompanyParent)
                                                     .ThenBy(x => x.UnitName).ToList())
                {
                    lineDescription += lineUnit.UnitName + "\n";
                }

                // Removes the trailing newline left by the last appended name.
                if (lineDescription.Length > 2)
                {
                    lineDescription = lineDescription.Substring(0, lineDescription.Length - 1);
                }

                GameGlobal.TooltipContainer.SetTooltip(
                    textReinforce.transform, "Expected Units", null, lineDescription, gameObject);

                // There are only three slots, so the loop stops once the third is filled.
                i++;
                if (i > 3)
                    break;
            }

            // If i is still 1, no dated reinforcements exist; the first slot shows a placeholder
            // and is kept.
            if (i == 1)
            {
                panelReinforce.Find("Reinforcement" + i.ToString())
                              .GetComponent<TextMeshProUGUI>().text =
                    "No reinforcements";
                i++;
            }

            // The remaining slots are blanked and their tooltips removed, so entries from an
            // earlier Show do not linger.
            for (var j = i; j <= 3; j++)
            {
                var textReinforce = panelReinforce.Find("Reinforcement" + j)
                                                  .GetComponent<TextMeshProUGUI>();
                textReinforce.text = "";

                GameGlobal.TooltipContainer.RemoveTooltip(textReinforce.transform);
            }
        }
        else
        {
            panelReinforce.gameObject.SetActive(false);
        }

        return lossesVal;
    }

    /// <summary>
    /// Rebuilds the order-of-battle list with one OOBItem per group, covering both active and
    /// inactive groups, and scrolls it back to the top.
    /// </summary>
    private void FillOOB()
    {
        var panel = transform.Find("PanelOOB").Find("Title");
        panel.Find("ScenarioName").GetComponent<TextMeshProUGUI>().text =
            "Scenario: " + ScenarioData.ScenarioName;
        panel.Find("ScenarioDifficulty").GetComponent<TextMeshProUGUI>().text =
            "Difficulty: " + ScreenScenario.GetScenarioDifficultyString(
                ScenarioData.DifficultyAX, ScenarioData.DifficultyAL, ScenarioData.IsPlayerAxis,
                ScenarioData.AILevel);

        // Layout is refreshed before the scroll position is set; 1 is the top of a vertical
        // ScrollRect.
        Canvas.ForceUpdateCanvases();

        transform.Find("PanelOOB").Find("Scroll").GetComponent<ScrollRect>().verticalNormalizedPosition =
            1f;

        var content = transform.Find("PanelOOB").Find("Scroll").GetComponent<ScrollRect>().content
                               .transform;
        // Destroy takes effect at the end of the frame, so the old items stay in the hierarchy
        // alongside the new ones until then.
        foreach (Transform go in content)
        {
            Destroy(go.gameObject);
        }

        // Union also drops any group that appears in both lists, under the group type's equality.
        var allGroups = ScenarioData.Groups.Union(ScenarioData.GroupsInactive).ToList();
        // In mid-battle views outside the editor, only the player's own groups are listed, so the
        // enemy's order of battle stays hidden.
        if (_victoryDisplayParam != VictoryDisplayParam.EndBattle &&
            GameGlobal.State != GameState.ScenarioEditor)
        {
            allGroups = allGroups.Where(x => x.IsAxis == ScenarioData.IsPlayerAxis).ToList();
        }

        // Descending on IsAxis puts Axis groups (true) first, then orders by group id.
        allGroups = allGroups.OrderByDescending(x => x.IsAxis).ThenBy(x => x.GroupId).ToList();

        foreach (var group in allGroups)
        {
            var itemOOB = Instantiate(_oobItemTemplate, content);
            itemOOB.GetComponent<OOBItem>().SetGroup(group, gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the losses table, with one row per unit and a total row plus a spacer after each
    /// group's run of rows.
    /// </summary>
    private void FillLosses()
    {
        var panel = transform.Find("PanelLosses").Find("Title");
        panel.Find("ScenarioName").GetComponent<TextMeshProUGUI>().text =
            "Scenario: " + ScenarioData.ScenarioName;
        panel.Find("ScenarioDifficulty").GetComponent<TextMeshProUGUI>().text =
            "Difficulty: " + ScreenScenario.GetScenarioDifficultyString(
                ScenarioData.DifficultyAX, ScenarioData.DifficultyAL, ScenarioData.IsPlayerAxis,
                ScenarioData.AILevel);

        Canvas.ForceUpdateCanvases();

        transform.Find("PanelLosses").Find("Scroll").GetComponent<ScrollRect>()
                 .verticalNormalizedPosition = 1f;

        var content = transform.Find("PanelLosses").Find("Scroll").GetComponent<ScrollRect>().content
                               .transform;
        foreach (Transform go in content)
        {
            Destroy(go.gameObject);
        }

        // Uses the same visibility rule as FillOOB: only the player's units in mid-battle views
        // outside the editor.
        var lines = _victoryDisplayParam != VictoryDisplayParam.EndBattle &&
                    GameGlobal.State != GameState.ScenarioEditor
            ? ScenarioData.Units.Where(x => x.IsAxis == ScenarioData.IsPlayerAxis).ToList()
            : ScenarioData.Units.ToList();

        // Ascending IsAxis puts Allied units first. A group's units must be adjacent for the total
        // rows below to be correct, and this sort on group name keeps them together within each
        // side and country.
        lines = lines.OrderBy(x => x.IsAxis).ThenBy(x => x.Country).ThenBy(x => x.GroupName)
                     .ThenBy(x => x.RegimentName).ThenBy(x => GetSortOrder(x)).ThenBy(x => x.UnitName).ToList();

        // SetUnit adds each unit's figures to these running sums through the ref arguments; they
        // are reset after each group's total row.
        var unitSum = 0;
        var damageSum = 0;
        var strengthSum = 0;
        for (var i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            var itemLosses = Instantiate(_lossesItemTemplate, content);
            itemLosses.GetComponent<LossesItem>()
                      .SetUnit(line, ref unitSum, ref damageSum, ref strengthSum);

            // A group ends at the last line or when the next line's group name differs. With names
            // A, A, B, totals follow indices 1 and 2.
            if (i + 1 >= lines.Count || lines[i + 1].GroupName != lines[i].GroupName)
            {
                itemLosses = Instantiate(_lossesItemTemplate, content);
                itemLosses.GetComponent<LossesItem>()
                          .SetTotal("GROUP TOTAL:", true, unitSum, damageSum, strengthSum);

                itemLosses = Instantiate(_lossesItemTemplate, content);
                itemLosses.GetComponent<LossesItem>().SetEmpty();

                unitSum = 0;
                damageSum = 0;
                strengthSum = 0;
            }
        }
    }

    /// <summary>
    /// Ranks unit kinds within a regiment: artillery 10, anti-tank 20, tank symbol 30, recon symbol
    /// 40, anything else 50. Type is tested before symbol, so an artillery unit with a tank symbol
    /// still ranks 10.
    /// </summary>
    private int GetSortOrder(Unit unit)
    {
        if (unit.TypeOfUnit == UnitType.Artillery)
        {
            return 10;
        }
        else if (unit.TypeOfUnit == UnitType.AntiTank)
        {
            return 20;
        }
        else if (unit.Symbol == UnitSymbol.Tank)
        {
            return 30;
        }
        else if (unit.Symbol == UnitSymbol.Recon)
        {
            return 40;
        }
        else
        {
            return 50;
        }
    }

    /// <summary>
    /// Loads the intel map image and hotspot tooltips for the player's side from disk. Any
    /// exception, such as a missing hotspot image, malformed JSON or a bad position, is reported in
    /// a message dialog instead of propagating. Hotspots created before the failure stay in place.
    /// </summary>
    private void FillIntel()
    {
        try
        {
            var panel = transform.Find("PanelIntel").Find("Title");
            panel.Find("ScenarioName").GetComponent<TextMeshProUGUI>().text =
                "Scenario: " + ScenarioData.ScenarioName;
            panel.Find("ScenarioDifficulty").GetComponent<TextMeshProUGUI>().text =
                "Difficulty: " + ScreenScenario.GetScenarioDifficultyString(
                    ScenarioData.DifficultyAX, ScenarioData.DifficultyAL,
                    ScenarioData.IsPlayerAxis,
                    ScenarioData.AILevel);

            // Files follow <folder>/<name>/IntelMap_<name><AX|AL>.png. For scenario S1 with an
            // Axis player that is S1/IntelMap_S1AX.png, and if it is absent the blank image is
            // loaded.
            var blankImage = GameGlobal.IntelMapsFolder + "/IntelMap_Blank.png";
            var dirScenario = GetIntelMapsFolder() + "/" + ScenarioData.ScenarioName;
            var sideLetter = ScenarioData.IsPlayerAxis ? "AX" : "AL";
            var image = dirScenario + "/IntelMap_" + ScenarioData.ScenarioName + sideLetter + ".png";

            var bytes = File.Exists(image)
                ? File.ReadAllBytes(image)
                : File.ReadAllBytes(blankImage);
            // The 2x2 texture is only a starting size; LoadImage resizes it to the decoded image.
            // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                                       new Vector2(0.5f, 0.5f), 100.0f);
            transform.Find("PanelIntel").Find("IntelMap").GetComponent<Image>().sprite = sprite;

            // Old hotspots are removed from the tooltip container as well as the hierarchy before
            // new ones are added.
            var tooltips = transform.Find("PanelIntel").Find("IntelMap").Find("Tooltips");
            foreach (Transform go in tooltips)
            {
                GameGlobal.TooltipContainer.RemoveTooltip(go);
                Destroy(go.gameObject);
            }

            // The optional JSON lists hotspots. Each entry's Name selects its own image,
            // IntelMap_<name><side>_<Name>.png, and Position is an "x,y" pair of integers in local
            // coordinates, so "120,-45" gives (120, -45).
            var intelData = dirScenario + "/IntelData_" + ScenarioData.ScenarioName + sideLetter +
                            ".json";
            if (File.Exists(intelData))
            {
                var text = File.ReadAllText(intelData);
                var result = JsonUtility.FromJson<IntelData>(text);
                foreach (var item in result.Tooltips)
                {
                    bytes = File.ReadAllBytes(
                        dirScenario + "/IntelMap_" + ScenarioData.ScenarioName + sideLetter + "_" +
                        item.Name + ".png");
                    texture = new Texture2D(2, 2);
                    texture.LoadImage(bytes);
                    sprite = Sprite.Create(texture,
                                           new Rect(0, 0, texture.width, texture.height),
                                           new Vector2(0.5f, 0.5f), 100.0f);

                    var itemTooltip = Instantiate(_tooltipTemplate, tooltips);
                    var tooltipImage = itemTooltip.GetComponent<Image>();
                    tooltipImage.sprite = sprite;
                    // Native size makes the rectangle match the image pixels, and Update's hover
                    // test uses that rectangle.
                    tooltipImage.SetNativeSize();

                    var posX = Int32.Parse(item.Position.Split(',')[0]);
                    var posY = Int32.Parse(item.Position.Split(',')[1]);
                    itemTooltip.transform.localPosition = new Vector2(posX, posY);

                    tooltipImage.color = _tooltipColor;

                    GameGlobal.TooltipContainer.SetTooltip(itemTooltip.transform, item.Title, null,
                                                           item.Text, gameObject);
                }
            }
        }
        catch (Exception ex)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + ex.Message, null);
        }
    }

    #endregion

    #region Public static methods

    /// <summary>
    /// Fills five category totals and five loss counts for one side. Losses come from scenario-wide
    /// strength-loss tallies per country; totals come from each non-inactive unit's starting
    /// strength. Both are converted to numbers by Unit.StrengthInNumbers, whose second accumulator
    /// is infantry, so crews are added to the soldier counts. Air strength is summed per air unit,
    /// and destroyed air units count as losses.
    /// </summary>
    public static void CalculateStrengthLosses(bool isAxis, out int tanks, out int atGuns,
        out int artillery, out int infantry, out int airforce, out int lossTanks,
        out int lossATGuns, out int lossArtillery, out int lossInfantry, out int lossAirforce)
    {
        tanks = 0;
        atGuns = 0;
        artillery = 0;
        infantry = 0;
        airforce = 0;
        lossTanks = 0;
        lossATGuns = 0;
        lossArtillery = 0;
        lossInfantry = 0;
        lossAirforce = 0;
        // Holds one air unit's size so it can be added to both the total and, if destroyed, the
        // losses.
        var lastAirUnit = 0;

        // The Axis side sums German and Italian tallies, and the Allied side only British tallies.
        if (isAxis)
        {
            Unit.StrengthInNumbers(UnitType.Tank, UnitCountry.Germany,
                                   ScenarioData.StrengthLossGer_Tank, ref lossTanks, ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.AntiTank, UnitCountry.Germany,
                                   ScenarioData.StrengthLossGer_AntiTank, ref lossATGuns,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Artillery, UnitCountry.Germany,
                                   ScenarioData.StrengthLossGer_Artillery, ref lossArtillery,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Infantry, UnitCountry.Germany,
                                   ScenarioData.StrengthLossGer_Infantry, ref lossInfantry,
                                   ref lossInfantry);

            Unit.StrengthInNumbers(UnitType.Tank, UnitCountry.Italy,
                                   ScenarioData.StrengthLossIta_Tank, ref lossTanks, ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.AntiTank, UnitCountry.Italy,
                                   ScenarioData.StrengthLossIta_AntiTank, ref lossATGuns,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Artillery, UnitCountry.Italy,
                                   ScenarioData.StrengthLossIta_Artillery, ref lossArtillery,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Infantry, UnitCountry.Italy,
                                   ScenarioData.StrengthLossIta_Infantry, ref lossInfantry,
                                   ref lossInfantry);
        }
        else
        {
            Unit.StrengthInNumbers(UnitType.Tank, UnitCountry.Britain,
                                   ScenarioData.StrengthLossBrit_Tank, ref lossTanks,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.AntiTank, UnitCountry.Britain,
                                   ScenarioData.StrengthLossBrit_AntiTank, ref lossATGuns,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Artillery, UnitCountry.Britain,
                                   ScenarioData.StrengthLossBrit_Artillery, ref lossArtillery,
                                   ref lossInfantry);
            Unit.StrengthInNumbers(UnitType.Infantry, UnitCountry.Britain,
                                   ScenarioData.StrengthLossBrit_Infantry, ref lossInfantry,
                                   ref lossInfantry);
        }

        // Inactive units and units of any other type add nothing to the totals.
        foreach (var unit in ScenarioData.Units.Where(x => x.IsAxis == isAxis && !(x.State == UnitState.Inactive)))
        {
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.StartingStrengthFloat,
                                       ref tanks, ref infantry);
            }
            else if (unit.TypeOfUnit == UnitType.AntiTank)
            {
                Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.StartingStrengthFloat,
                                       ref atGuns, ref infantry);
            }
            else if (unit.TypeOfUnit == UnitType.Artillery)
            {
                Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.StartingStrengthFloat,
                                       ref artillery, ref infantry);
            }
            else if (unit.TypeOfUnit == UnitType.Infantry)
            {
                Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.StartingStrengthFloat,
                                       ref infantry, ref infantry);
            }
        }

        foreach (var unit in ScenarioData.AirUnits.Where(x => x.IsAxis == isAxis))
        {
            lastAirUnit = AirUnit.StrengthInNumbers(unit.TypeOfUnit);
            airforce = airforce + lastAirUnit;
            if (unit.State == AirMissionState.Destroyed)
            {
                lossAirforce = lossAirforce + lastAirUnit;
            }
        }

        // Each loss count is capped at its total, which keeps bar widths within 200 and
        // percentages within 100. A tally of 12 tanks against 10 becomes 10 of 10.
        if (lossTanks > tanks)
        {
            lossTanks = tanks;
        }

        if (lossATGuns > atGuns)
        {
            lossATGuns = atGuns;
        }

        if (lossArtillery > artillery)
        {
            lossArtillery = artillery;
        }

        if (lossInfantry > infantry)
        {
            lossInfantry = infantry;
        }

        if (lossAirforce > airforce)
        {
            lossAirforce = airforce;
        }
    }

    #endregion

    #region Interactive

    /// <summary>
    /// Stops all music, deactivates the dialog and notifies listeners. Then, only when
    /// allowGameExit is true and an outcome exists, it opens the battle maps dialog if the scenario
    /// has battle map items, and otherwise leaves the game.
    /// </summary>
    public void Hide(bool allowGameExit)
    {
        Hellmade.Sound.EazySoundManager.StopAllMusic();
        gameObject.SetActive(false);

        if (OnPanelClosed != null)
        {
            OnPanelClosed();
        }

        if (allowGameExit && _axisVictory != null)
        {
            if (ScenarioData.BattleMapsItems != null && ScenarioData.BattleMapsItems.Count > 0)
            {
                GameGlobal.BattleMapsDialog.Show(null, true);
            }
            else
            {
                GameManager.ExitInGame(GameGlobal.IsGameModeCampaign, false);
            }
        }
    }

    /// <summary>
    /// Each tab button shows exactly one of the four panels; the content is not refilled.
    /// </summary>
    public void ButtonStats_Click()
    {
        transform.Find("PanelStats").gameObject.SetActive(true);
        transform.Find("PanelOOB").gameObject.SetActive(false);
        transform.Find("PanelLosses").gameObject.SetActive(false);
        transform.Find("PanelIntel").gameObject.SetActive(false);
    }

    public void ButtonOOB_Click()
    {
        transform.Find("PanelStats").gameObject.SetActive(false);
        transform.Find("PanelOOB").gameObject.SetActive(true);
        transform.Find("PanelLosses").gameObject.SetActive(false);
        transform.Find("PanelIntel").gameObject.SetActive(false);
    }

    public void ButtonLosses_Click()
    {
        transform.Find("PanelStats").gameObject.SetActive(false);
        transform.Find("PanelOOB").gameObject.SetActive(false);
        transform.Find("PanelLosses").gameObject.SetActive(true);
        transform.Find("PanelIntel").gameObject.SetActive(false);
    }

    public void ButtonIntel_Click()
    {
        transform.Find("PanelStats").gameObject.SetActive(false);
        transform.Find("PanelOOB").gameObject.SetActive(false);
        transform.Find("PanelLosses").gameObject.SetActive(false);
        transform.Find("PanelIntel").gameObject.SetActive(true);
    }

    /// <summary>
    /// The handler is subscribed before the shared message dialog opens, and "Restart" is passed so
    /// the handler can recognise this request.
    /// </summary>
    public void ButtonRestart_Click()
    {
        GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
        GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel,
                                      "Do you want to restart scenario?", "Restart");
    }

    private void MessageDialog_OnPanelClosed(DialogMessageButton button)
    {
        // Unsubscribing first means the handler runs once per confirmation, whichever button
        // closed the dialog.
        GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;
        if (GameGlobal.MessageDialog.Argument == "Restart")
        {
            if (button == DialogMessageButton.OK)
            {
                // Hide(false) follows the restart, so closing this dialog does not also move to
                // the battle maps or leave the game.
                GameManager.RestartScenario();
                Hide(false);
            }
        }
    }

    #endregion
}
