using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScenarioScreenTests
    {
        private const string Screen = "MainManager/_preGame/_scenarioScreen";

        [Fact]
        public void NewScenarioListsTheShippedScenarioAndStartsLoadingIt()
        {
            string folder = HostRun.NewDataFolder();
            // A custom scenario of the player's is listed after the originals.
            Directory.CreateDirectory(Path.Combine(folder, "CustomScenarios"));
            File.Copy(Path.Combine(Application.streamingAssetsPath, "Scenarios", "Desert Crossroads.ics"), Path.Combine(folder, "CustomScenarios", "My Crossroads.ics"));

            string screen = HostRun.Start(true,
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "show " + Screen,
                "set " + Screen + "/ToggleGroupSide/ToggleAllies true",
                "set " + Screen + "/ToggleGroupDifficulty/ToggleHard true",
                "show " + Screen + "/TextDifficulty",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5");

            // The list holds the shipped scenario, selected, with its texts for the Axis side.
            Assert.Contains("/ItemText \"Desert Crossroads\"", screen);
            Assert.True(screen.IndexOf("/ItemText \"Desert Crossroads\"") < screen.IndexOf("/ItemText \"My Crossroads\""));
            Assert.Contains(Screen + "/TextTitle \"Desert Crossroads\"", screen);
            Assert.Contains(Screen + "/TextPeriod \"18 November 1941 - 19 November 1941\"", screen);
            Assert.Contains(Screen + "/Description/TextDescription \"Two battle groups meet", screen);
            Assert.Contains(Screen + "/Orders/TextOrders \"Take the crossroads", screen);
            Assert.Contains(Screen + "/TextDifficulty \"Difficulty: Hard (AI Normal)\"", screen);
            // Switching to the Allies and a hard AI changes the difficulty text.
            Assert.Contains(Screen + "/TextDifficulty \"Difficulty: Easy (AI Hard)\"", screen);
            Assert.DoesNotContain("error:", screen);

            // Play hands the file, side and AI level to the loading dialog, and the battle starts as the Allies.
            Assert.Equal(GameModeType.NewScenario, GameGlobal.GameMode);
            Assert.Equal(Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "Scenarios", "Desert Crossroads.ics")), Path.GetFullPath(GameGlobal.NewGameScenario));
            Assert.False(GameGlobal.NewGameIsAxis);
            Assert.Equal(AILevelType.Hard, GameGlobal.NewGameAILevel);
            Assert.False(GameGlobal.NewGameMultiplayer);
            Assert.False(GameGlobal.ScenarioScreen.gameObject.activeSelf);
            Assert.True(GameGlobal.GameManager.gameObject.activeSelf);
            Assert.False(ScenarioData.IsPlayerAxis);
            Assert.Empty(Engine.Errors);

            // The file is what the game's loading reads back.
            ScenarioSave save = DialogSave.GetScenarioSave(ScreenScenario.GetScenarioJson(GameGlobal.NewGameScenario));
            Assert.Equal("Desert Crossroads", save.ScenarioName);
            Assert.Equal(17, save.Units.Count);
            Assert.Equal(4, save.Groups.Count);
            Assert.Equal(3, save.Objectives.Count);
            Assert.Equal(2, save.SupplySources.Count);
            Assert.Equal(2, save.Airfields.Count);
            Assert.Equal(4, save.AirUnits.Count);
            Assert.Equal(6, save.Units[0].Hex.Col);
        }

        // Which of the screen's tabs and buttons are shown, and whether the map and each history
        // entry have their image.
        private static string Tabs()
        {
            Transform screen = GameGlobal.ScenarioScreen.transform;
            Transform content = screen.Find("PanelHistory/ScrollHistory/Viewport/Content");
            return string.Join(" ", new[] { "PanelScenario", "PanelHistory", "ButtonHistory", "ButtonBattleMaps" }.Where(x => screen.Find(x).gameObject.activeSelf))
                + (screen.Find("PanelScenario/ImageMap").gameObject.activeSelf && screen.Find("PanelScenario/ImageMap").GetComponent<UnityEngine.UI.Image>().sprite != null ? " map" : "")
                + " " + content.Cast<Transform>().Count(x => x.Find("ItemImage").GetComponent<UnityEngine.UI.Image>().sprite != null) + " images";
        }

        [Fact]
        public void TheHistoryTabShowsTheScenariosEntriesAndTheScenarioTabItsMap()
        {
            HostRun.NewDataFolder();
            List<string> tabs = new List<string>();
            string screen = HostRun.Start(true, line => tabs.Add(Tabs()),
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "#",
                "click ScreenScenario.ButtonHistory_Click",
                "show " + Screen + "/PanelHistory",
                "#",
                "click ScreenScenario.ButtonScenario_Click",
                "#",
                "key DownArrow",
                "wait 0.1",
                "show " + Screen + "/TextTitle",
                "#");

            // The crossroads opens on its Scenario tab with its map, and offers its history: both
            // entries, each with its text and image. The ridge has no history: its Scenario tab only.
            Assert.Equal(new[]
            {
                "PanelScenario ButtonHistory map 2 images",
                "PanelHistory ButtonHistory map 2 images",
                "PanelScenario ButtonHistory map 2 images",
                "PanelScenario map 0 images",
            }, tabs);
            Assert.Contains("/ItemText \"On the morning of 18 November 1941 two battle groups", screen);
            Assert.Contains("/ItemText \"By the next evening the tanks", screen);
            Assert.Contains(Screen + "/TextTitle \"Ridge Counterattack\"", screen);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ASavedGamesBattleMapsOpenFromTheLoadListAndCloseBackToIt()
        {
            HostRun.NewDataFolder();
            const string Maps = "MainManager/_globalDialogs/_battleMapsDialog";
            List<string> shown = new List<string>();
            string screen = HostRun.Start(true, line => shown.Add(GameGlobal.ScenarioScreen.gameObject.activeSelf + " "
                + GameGlobal.ScenarioScreen.transform.Find("ButtonBattleMaps").gameObject.activeSelf + " " + GameGlobal.BattleMapsDialog.gameObject.activeSelf),
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "#",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "click PanelStartDay.ButtonStart_Click",
                "wait 1",
                "key Escape",
                "click DialogGameMenu.ButtonSave_Click",
                "set MainManager/_globalDialogs/_panelSaveLoad/InputScenarioName First Light",
                "click DialogSave.ButtonSave_Click",
                "click DialogMessage.BtnOK_Click",
                "click DialogGameMenu.ButtonExit_Click",
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonLoadScenario_Click",
                "#",
                "click ScreenScenario.ButtonBattleMaps_Click",
                "wait 0.1",
                "show " + Maps,
                "#",
                "click DialogBattleMaps.ButtonExit_Click",
                "wait 0.1",
                "show " + Screen + "/TextTitle",
                "#");

            // The screen, its battle-maps button and the battle maps at each step: the button is offered
            // in the load list only; the maps open over the screen at the saved game's first day, with
            // its groups, and close back to it.
            Assert.Equal(new[] { "True False False", "True True False", "True True True", "True True False" }, shown);
            Assert.Contains(Maps + "/Subtitle \"18 November 1941\"", screen);
            Assert.Contains(Maps + "/Icons/3/TextName \"7 Armd\"", screen);
            Assert.Contains(Screen + "/TextTitle \"Desert Crossroads\"", screen);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }
    }
}
