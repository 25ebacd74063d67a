using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HexMap;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Saved games and tutorials, run from the start through the host: a game saved from the game
    /// menu and loaded from the scenario screen, a plain save of the time before encryption, the
    /// tutorials; and the options and help opened from a running game.
    /// </summary>
    public class SaveTests
    {
        private const string InGame = "MainManager/_inGame/_gameManager";
        private const string SaveDialog = "MainManager/_globalDialogs/_panelSaveLoad";
        private const string Message = "MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage";
        private const string GameDialog = InGame + "/_panelGameDialog/ImageBack";
        private const string Scenario = "MainManager/_preGame/_scenarioScreen";
        private const string AirUnitButton = InGame + "/_panelInfo/PanelAirfield/AirUnitButton";

        // From the main menu (its welcome message closed) to the new game's battle preparation.
        private static readonly string[] NewGame =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnScenario_Click",
            "click DialogScenario.ButtonNewScenario_Click",
            "click ScreenScenario.ButtonPlay_Click",
            "wait 1.5",
        };

        private static string Run(Action<string> act, params string[] lines)
        {
            return HostRun.Start(true, act, lines);
        }

        // Each unit on the map with the hex it stands on.
        private static string[] Units()
        {
            return ScenarioData.UnitsActive.Select(x => x.UnitName + " at " + x.Hex.Col + "," + x.Hex.Row).OrderBy(x => x).ToArray();
        }

        // Each air mission in flight with its state, direction and the waypoints still ahead.
        private static string[] Missions()
        {
            return ScenarioData.AirMissions.Select(x => x.TypeOfMission + " " + x.State + " " + x.MissionDirection + " " + string.Join(" ", x.Waypoints.Select(w => w.Col + "," + w.Row))).ToArray();
        }

        [Fact]
        public void ASavedGameLoadsWithItsUnitsOnTheirHexesAtItsTime()
        {
            string folder = HostRun.NewDataFolder();
            string file = Path.Combine(folder, "SavedGames", "Evening Attack.icg");
            string[] saved = null;
            string[] loaded = null;
            string[] savedMissions = null;
            string[] loadedMissions = null;
            DateTime savedTime = DateTime.MinValue;
            DateTime loadedTime = DateTime.MinValue;
            string screen = Run(
                line =>
                {
                    if (line == "# saved")
                    {
                        saved = Units();
                        savedMissions = Missions();
                        savedTime = ScenarioData.GameTime;
                    }
                    else if (line == "# loaded")
                    {
                        loaded = Units();
                        loadedMissions = Missions();
                        loadedTime = ScenarioData.GameTime;
                    }
                },
                NewGame.Concat(new[]
                {
                    "click PanelStartDay.ButtonStart_Click",
                    // The tanks are sent east.
                    "hex 6 9", "hex 14 9 right",
                    // A recon flies out just east of its airfield.
                    "click PanelAirfields.Btn_Click Airfield1",
                    "set " + AirUnitButton + "2 true", "click PanelInfo.Tgl_Click " + AirUnitButton + "2",
                    "key R", "hex 4 17",
                    "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus",
                    "wait 6",
                    // An empty name is refused; the dialog offers the scenario's name first.
                    "key Escape",
                    "click DialogGameMenu.ButtonSave_Click",
                    "show " + SaveDialog + "/InputScenarioName",
                    "set " + SaveDialog + "/InputScenarioName ",
                    "click DialogSave.ButtonSave_Click",
                    "show " + Message,
                    "click DialogMessage.BtnOK_Click",
                    "set " + SaveDialog + "/InputScenarioName Evening Attack",
                    "click DialogSave.ButtonSave_Click",
                    "show " + Message,
                    "click DialogMessage.BtnOK_Click",
                    "show " + InGame + "/_panelView/TextGameTime",
                    "# saved",
                    // The same name again: the dialog asks first; Cancel keeps it open, OK replaces.
                    "click DialogGameMenu.ButtonSave_Click",
                    "set " + SaveDialog + "/InputScenarioName Evening Attack",
                    "click DialogSave.ButtonSave_Click",
                    "show " + Message,
                    "click DialogMessage.BtnCancel_Click",
                    "click DialogSave.ButtonSave_Click",
                    "click DialogMessage.BtnOK_Click",
                    "show " + Message,
                    "click DialogMessage.BtnOK_Click",
                    // Out to the main menu and back into the saved game.
                    "click DialogGameMenu.ButtonExit_Click",
                    "click DialogMessage.BtnOK_Click",
                    "click ScreenMain.BtnScenario_Click",
                    "click DialogScenario.ButtonLoadScenario_Click",
                    "show " + Scenario + "/ScrollScenarios",
                    "click ScreenScenario.ButtonPlay_Click",
                    "wait 1.5",
                    "show " + InGame + "/_panelStartDay/TextDay",
                    "show " + InGame + "/_panelView/TextGameTime",
                    "# loaded",
                    "click PanelStartDay.ButtonStart_Click",
                    "wait 6",
                    "show " + InGame + "/_panelView/TextGameTime",
                }).ToArray());

            // Saved: an empty name refused, an existing one replaced after asking.
            Assert.Contains(SaveDialog + "/InputScenarioName [Desert Crossroads]", screen);
            Assert.Contains(Message + " \"Scenario name can't be blank.\"", screen);
            Assert.Contains(Message + " \"File with this name already exists. Do you want to replace it?\"", screen);
            Assert.Equal(2, Regex.Matches(screen, "\"Game saved.\"").Count);
            Assert.Equal(new[] { "Evening Attack.icg" }, Directory.GetFiles(Path.Combine(folder, "SavedGames")).Select(Path.GetFileName));
            // The file is encrypted; it holds the game at its time and the history's first map, of
            // sunrise: KG 15 where its headquarters stood.
            string text = File.ReadAllText(file);
            Assert.DoesNotContain("Desert Crossroads", text);
            ScenarioSave save = DialogSave.GetScenarioSave(text);
            Assert.Equal(savedTime.ToString("yyyy-MM-dd HH:mm:ss"), save.GameTime);
            Assert.True(savedTime > DateTime.Parse("1941-11-18 07:00"));
            Assert.Equal(new[] { 1, 2, 3, 4 }, save.BattleMapsItems.Where(x => x.Day == 0 && x.Index == 0).Select(x => x.ItemId));
            HexSave kg15 = save.BattleMapsItems.Single(x => x.ItemId == 1).Hex;
            Assert.Equal((4, 10), (kg15.Col, kg15.Row));

            // Loaded: the same units on the same hexes, the same day and time; the move goes on.
            Assert.Contains("/ItemText \"Evening Attack\"", screen);
            Assert.Equal(17, saved.Length);
            string tanks = saved.Single(x => x.StartsWith("I./Pz.Rgt.8 at "));
            Assert.NotEqual("I./Pz.Rgt.8 at 6,9", tanks);
            Assert.Equal(saved, loaded);
            // The recon in flight comes back with its state and what is left of its route.
            Assert.Equal(savedMissions, loadedMissions);
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", screen);
            Assert.Equal(savedTime.ToString("yyyy-MM-dd HH:mm:ss"), loadedTime.ToString("yyyy-MM-dd HH:mm:ss"));
            string shownTime = "TextGameTime \"" + savedTime.ToString("HH:mm") + " ";
            Assert.Equal(2, Regex.Matches(screen, Regex.Escape(shownTime)).Count);
            Assert.Equal(GameModeType.LoadScenario, GameGlobal.GameMode);
            HexCoordinates goal = ScenarioData.Units.Find("I./Pz.Rgt.8").ParentStack.MovePathHex.Last();
            Assert.Equal((14, 9), (goal.Col, goal.Row));
            Assert.DoesNotContain(tanks, Units());
            // The computer's side goes on with the script it had: its groups' orders came back.
            Assert.Equal(new[] { "5 Ind", "7 Armd" }, AIStratManager.Script.GroupsAL.Select(x => x.Name).OrderBy(x => x));
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APlainSaveFromBeforeEncryptionLoadsWithItsSideAndAILevel()
        {
            string folder = HostRun.NewDataFolder();
            // The shipped scenario on its second morning, the Allies' game against a hard AI,
            // written as plain JSON, as the save wrote it before it encrypted.
            ScenarioSave old = DialogSave.GetScenarioSave(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Scenarios", "Desert Crossroads.ics")));
            old.GameTime = "1941-11-19 10:00:00";
            old.IsPlayerAxis = false;
            old.AILevel = AILevelType.Hard;
            old.Units.Single(x => x.UnitName == "2 RTR").Hex = new HexSave(18, 9);
            Directory.CreateDirectory(Path.Combine(folder, "SavedGames"));
            File.WriteAllText(Path.Combine(folder, "SavedGames", "Old Save.icg"), Util.JsonRemoveEmpty(JsonUtility.ToJson(old, true)));

            string screen = HostRun.Start(true,
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonLoadScenario_Click",
                "show " + Scenario,
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "show " + InGame + "/_panelStartDay",
                "show " + InGame + "/_panelView/TextGameTime",
                "show " + InGame + "/_dynamicFolder",
                "key Escape",
                "click DialogGameMenu.ButtonSave_Click",
                "click DialogSave.ButtonSave_Click",
                "click DialogMessage.BtnOK_Click");

            Assert.Contains(Scenario + "/ScrollScenarios/Viewport/Content/_scenarioItemTemplate(Clone)/ItemText \"Old Save\"", screen);
            Assert.Contains(Scenario + "/ToggleGroupSide/ToggleAllies [x]", screen);
            Assert.Contains(Scenario + "/ToggleGroupSide/ToggleAxis [ ]", screen);
            Assert.Contains(Scenario + "/ToggleGroupDifficulty/ToggleHard [x]", screen);
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 2/2\"", screen);
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"19/11/1941\"", screen);
            Assert.Contains(InGame + "/_panelView/TextGameTime \"10:00 ", screen);
            Assert.Contains("Stack at 18,9", screen);
            Assert.Contains("Stack at 23,8", screen);
            Assert.False(ScenarioData.IsPlayerAxis);
            Assert.Equal(AILevelType.Hard, ScenarioData.AILevel);
            // Saved again before the day starts, the game's history is brought up to its clock: the
            // second day's sunrise, the next slot later that day.
            Assert.True(File.Exists(Path.Combine(folder, "SavedGames", "Desert Crossroads.icg")));
            Assert.Equal((1, 0), (ScenarioData.BattleMapsLastDay, ScenarioData.BattleMapsLastIndex));
            Assert.Equal(4, ScenarioData.BattleMapsItems.Count(x => x.Day == 1 && x.Index == 0));
            Assert.Equal(DateTime.Parse("1941-11-19"), ScenarioData.BattleMapsNextTimestamp.Date);
            Assert.True(ScenarioData.BattleMapsNextTimestamp > ScenarioData.GameTime);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheTutorialsAreListedAndOnePagesForwardAndBack()
        {
            HostRun.NewDataFolder();
            List<string> pages = new List<string>();
            string screen = Run(
                line =>
                {
                    Transform buttons = GameGlobal.GameManager._panelGameDialog.transform.Find("ImageBack/Buttons");
                    pages.Add(buttons.parent.Find("TextMessage").GetComponent<TMPro.TextMeshProUGUI>().text
                        + (buttons.Find("ButtonPrev").gameObject.activeSelf ? " <" : "") + (buttons.Find("ButtonNext").gameObject.activeSelf ? " >" : ""));
                },
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnTutorial_Click",
                "show " + Scenario + "/ScrollScenarios",
                "key DownArrow",
                "key DownArrow",
                "show " + Scenario + "/TextTitle",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "#",
                "click PanelGameDialog.ButtonNext_Click",
                "#",
                "click PanelGameDialog.ButtonNext_Click",
                "click PanelGameDialog.ButtonNext_Click",
                "#",
                "click PanelGameDialog.ButtonNext_Click",
                "#",
                "click PanelGameDialog.ButtonPrev_Click",
                "#",
                "key Escape",
                "click DialogGameMenu.ButtonExit_Click",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_preGame/_mainScreen/TextVersion");

            // The three tutorials, named as their files; the arrow keys pick the third.
            Assert.Contains("/ItemText \"Tutorial 1 - Movement\"", screen);
            Assert.Contains("/ItemText \"Tutorial 2 - Combat\"", screen);
            Assert.Contains("/ItemText \"Tutorial 3 - Supply and Air\"", screen);
            Assert.Contains(Scenario + "/TextTitle \"Tutorial 3 - Supply and Air\"", screen);
            Assert.Equal(GameModeType.Tutorial, GameGlobal.GameMode);
            Assert.Equal("Tutorial 3 - Supply and Air", ScenarioData.ScenarioName);
            // Its four pages, forward and back: Previous from the second, Next up to the last,
            // where a further Next stays.
            string[] texts = DialogSave.GetScenarioSave(GameGlobal.FileTutorial3.text).GameDialogs.Select(x => x.Text).ToArray();
            Assert.Equal(4, texts.Length);
            Assert.Equal(new[] { texts[0] + " >", texts[1] + " < >", texts[3] + " <", texts[3] + " <", texts[2] + " < >" }, pages);
            // The tutorial's game menu offers no save, restart or surrender; exit asks first.
            Assert.False(GameGlobal.GameMenuDialog.transform.Find("ButtonSave").gameObject.activeSelf);
            Assert.False(GameGlobal.GameMenuDialog.transform.Find("ButtonRestart").gameObject.activeSelf);
            Assert.Contains(Message + " \"Do you want to leave the tutorial?\"", screen);
            Assert.Contains("_mainScreen/TextVersion \"v.", screen);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void OptionsAndHelpOpenFromARunningGame()
        {
            string folder = HostRun.NewDataFolder();
            List<string> states = new List<string>();
            string screen = Run(
                line => states.Add(ScenarioData.GameSpeed + " " + string.Join(" ", new MonoBehaviour[] { GameGlobal.GameMenuDialog, GameGlobal.OptionsDialog, GameGlobal.HelpDialog }.Select(x => x.gameObject.activeSelf ? x.GetType().Name : "-"))
                    + " " + GameGlobal.GameManager._panelView.transform.localScale.x),
                NewGame.Concat(new[]
                {
                    "click PanelStartDay.ButtonStart_Click",
                    "key KeypadPlus",
                    "#",
                    "key Escape",
                    "click DialogGameMenu.ButtonOptions_Click",
                    "set MainManager/_globalDialogs/_optionsDialog/PanelMisc/Misc/ToggleUIScale/ToggleUIScale5 true",
                    "click DialogOptions.ButtonApply_Click",
                    "#",
                    "click DialogGameMenu.ButtonReturn_Click",
                    "#",
                    "key F1",
                    "#",
                    "key Escape",
                    "#",
                    "click PanelView.BtnHelp_Click",
                    "#",
                }).ToArray());
            // The clock speed, the open dialogs and the panels' scale at each step: the options
            // applied under the game menu (which stopped the clock) scale the panels, and Return
            // resumes the clock; F1 and the help button open the help, and Escape closes just it.
            string speed = states[0].Split(' ')[0];
            Assert.NotEqual("0", speed);
            Assert.Equal(new[]
            {
                speed + " - - - 1",
                "0 DialogGameMenu - - 2",
                speed + " - - - 2",
                speed + " - - DialogHelp 2",
                speed + " - - - 2",
                speed + " - - DialogHelp 2",
            }, states);
            Assert.Contains("\"uiScaleLevel\": 5", File.ReadAllText(Path.Combine(folder, "GameOptions.json")));
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }
    }
}
