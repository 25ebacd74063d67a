using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules a battle rests on, each through the host on a custom scenario of the shipped
    /// one's: a WeGo turn, the end of the battle by time and by immediate victory, and the
    /// scenario screen's refusal of a wrong pick.
    /// </summary>
    public class BattleRulesTests : IDisposable
    {
        private const string InGame = "MainManager/_inGame/_gameManager";
        private const string Message = "MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage";

        // A battle leaves its map objects in the game's static lists, which the next test's start
        // of the program (in this same process) would find destroyed; a real start has them empty.
        public void Dispose()
        {
            ScenarioData.ClearLists();
        }

        // Writes a custom scenario: the shipped one under another name, with text replacements.
        private static string WriteScenario(string folder, string name, params string[] replacements)
        {
            string json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Scenarios", "Desert Crossroads.ics")).Replace("Desert Crossroads", name);
            for (int i = 0; i < replacements.Length; i += 2)
            {
                json = json.Replace(replacements[i], replacements[i + 1]);
            }
            Directory.CreateDirectory(Path.Combine(folder, "CustomScenarios"));
            string path = Path.Combine(folder, "CustomScenarios", name + ".ics");
            File.WriteAllText(path, json);
            return path;
        }

        [Fact]
        public void AWeGoTurnStopsAtItsLengthAndSunsetEndsTheDay()
        {
            // The two days begin at half past four, so the first sunset (17:24) comes soon.
            string folder = HostRun.NewDataFolder();
            WriteScenario(folder, "Last Light", "1941-11-18 00:00:00", "1941-11-18 16:30:00");

            string screen = HostRun.Start(true,
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "key DownArrow",
                "key DownArrow",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                // Turn-based from the start; the turn length steps down to its shortest.
                "click PanelView.BtnTimeMode_Click",
                "click PanelStartDay.ButtonStart_Click",
                "key KeypadMinus",
                "wait 1",
                "show " + InGame + "/_panelView",
                "key Return",
                // 30 game minutes at the WeGo speed x64 take 28 s; two more pass with the clock stopped.
                "wait 30",
                "show " + InGame + "/_panelView",
                // Back to real time at x256: the rest of the day takes under 6 s.
                "click PanelView.BtnTimeMode_Click",
                "key P",
                "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus",
                "wait 8",
                "show " + InGame + "/_panelStartDay");

            // A WeGo day waits for its first turn.
            Assert.Contains(InGame + "/_panelView/TextGameTime \"16:30 <size=14>(17:24)\"", screen);
            Assert.Contains(InGame + "/_panelView/TextGameSpeed \"30 min\"", screen);
            // The turn stopped at its length, to the minute, and the clock stood after it.
            Assert.Contains(InGame + "/_panelView/TextGameTime \"17:00 <size=14>(17:24)\"", screen);
            // At sunset the day ended: the next morning waits behind the start-day panel.
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 2/2\"", screen);
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"19/11/1941\"", screen);
            Assert.Equal(new DateTime(1941, 11, 19) + Util.GetSunrise(new DateTime(1941, 11, 19)), ScenarioData.GameTime);
            Assert.Equal(0, ScenarioData.GameSpeed);
            Assert.False(ScenarioData.WeGoTurnActive);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheBattleEndsAtTheLastSunsetOrAtOnceWhenTheAttackerHoldsEveryObjective()
        {
            // "Dusk": one day from five o'clock; the end time clamps to its sunset (17:24).
            string folder = HostRun.NewDataFolder();
            WriteScenario(folder, "Dusk", "1941-11-18 00:00:00", "1941-11-18 17:00:00", "1941-11-19 23:00:00", "1941-11-18 23:00:00");
            // "Gone", listed before it, is deleted while the list shows it.
            string gone = WriteScenario(folder, "Gone");

            string screen = Run(() => File.Delete(gone),
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "#delete",
                "key DownArrow",
                "key DownArrow",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "click ScreenScenario.ButtonPlay_Click",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_preGame/_scenarioScreen/ScrollScenarios",
                "key DownArrow",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "click PanelStartDay.ButtonStart_Click",
                "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus",
                "wait 7",
                "show MainManager/_globalDialogs/_victoryDialog/PanelStats/Title/ScenarioName");

            // A pick that cannot be read leaves no scenario selected, and Play refuses it: the
            // screen stays, with its list.
            Assert.Contains(Message + " \"Error: ", screen);
            Assert.Contains(Message + " \"Scenario must be selected.\"", screen);
            Assert.True(screen.IndexOf("Scenario must be selected.") < screen.IndexOf("/ItemText \"Gone\""));
            // The last sunset ended the battle: the Allies held their objectives and win.
            Assert.Contains("ScenarioName \"Scenario: Dusk\"", screen);
            Assert.Equal(new DateTime(1941, 11, 18) + Util.GetSunset(new DateTime(1941, 11, 18)), ScenarioData.GameTime);
            Assert.True(GameGlobal.VictoryDialog.transform.Find("PanelStats/Title/Defeat").gameObject.activeSelf);
            Assert.True(GameGlobal.VictoryDialog.transform.Find("FlagVictory/FlagVictoryAL").gameObject.activeSelf);
            Assert.Equal(0, ScenarioData.GameSpeed);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);

            // "Coup": the Axis stacks of the attack start on the two Allied objectives.
            folder = HostRun.NewDataFolder();
            WriteScenario(folder, "Coup",
                "\"Hex\": { \"Col\": 6, \"Row\": 9 }", "\"Hex\": { \"Col\": 15, \"Row\": 10 }",
                "\"Hex\": { \"Col\": 7, \"Row\": 11 }", "\"Hex\": { \"Col\": 17, \"Row\": 13 }");
            screen = HostRun.Start(true,
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "key DownArrow",
                "key DownArrow",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "click PanelStartDay.ButtonStart_Click",
                "wait 1",
                "show MainManager/_globalDialogs/_victoryDialog/PanelStats/Title/ScenarioName");

            // The first cycle took both: the attacker holds every objective and wins at once.
            Assert.Contains("ScenarioName \"Scenario: Coup\"", screen);
            Assert.All(ScenarioData.Objectives, o => Assert.True(o.IsAxis));
            Assert.True(GameGlobal.VictoryDialog.transform.Find("FlagVictory/FlagVictoryAX").gameObject.activeSelf);
            Assert.False(GameGlobal.VictoryDialog.transform.Find("PanelStats/Title/Defeat").gameObject.activeSelf);
            Assert.True(ScenarioData.GameTime < new DateTime(1941, 11, 18, 7, 0, 0));
            Assert.Equal(0, ScenarioData.GameSpeed);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        // Runs the program as HostRun.Start does, doing the test's own action (what a user does
        // outside the program) when the input reaches the line "#delete".
        private static string Run(Action action, params string[] lines)
        {
            return HostRun.Start(true, line => { if (line == "#delete") { action(); } }, lines);
        }
    }
}
