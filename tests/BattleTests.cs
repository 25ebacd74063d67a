using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BattleTests : IDisposable
    {
        private const string InGame = "MainManager/_inGame/_gameManager";

        // A battle leaves its map objects in the game's static lists, which the next test's start
        // of the program (in this same process) would find destroyed; a real start has them empty.
        public void Dispose()
        {
            ScenarioData.ClearLists();
        }

        // From the main menu (its welcome message closed) to the new game's battle preparation.
        private static readonly string[] NewGame =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnScenario_Click",
            "click DialogScenario.ButtonNewScenario_Click",
            "click ScreenScenario.ButtonPlay_Click",
            "wait 1.5",
        };

        private static string Start(params string[] lines)
        {
            return Start(null, lines);
        }

        private static string Start(Action<string> onComment, params string[] lines)
        {
            HostRun.NewDataFolder();
            string[] all = new string[NewGame.Length + lines.Length];
            NewGame.CopyTo(all, 0);
            lines.CopyTo(all, NewGame.Length);
            return HostRun.Start(true, onComment, all);
        }

        // The buttons a panel shows: those being destroyed are inactive until the frame ends.
        private static int ActiveButtons(Component panel)
        {
            return panel.transform.Cast<Transform>().Count(x => x.gameObject.activeSelf);
        }

        [Fact]
        public void TheDayRunsWithTheAIMovingItsStacksPauseHoldsTheClockAndSurrenderEndsTheBattle()
        {
            string screen = Start(
                "show " + InGame + "/_panelStartDay",
                "show " + InGame + "/_dynamicFolder",
                "click PanelStartDay.ButtonStart_Click",
                "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus",
                "wait 20",
                "show " + InGame + "/_panelView",
                "key P",
                "wait 1",
                "show " + InGame + "/_panelView/TextGameTime",
                "key Escape",
                "click DialogGameMenu.ButtonSurrender_Click",
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_globalDialogs/_victoryDialog/PanelStats/Title");

            // Battle preparation: the first day's panel, the map loaded from the scenario.
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", screen);
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"18/11/1941\"", screen);
            Assert.Contains(InGame + "/_dynamicFolder/_stackTemplate(Clone) Stack at 6,9", screen);
            Assert.Equal(13, System.Text.RegularExpressions.Regex.Matches(screen, "/_dynamicFolder/_stackTemplate\\(Clone\\) Stack at").Count);
            // Four speed-ups make x256; 20 s of it is 85 game minutes after sunrise (06:55).
            Assert.Contains(InGame + "/_panelView/TextGameTime \"08:20 <size=14>(17:24)\"", screen);
            Assert.Contains(InGame + "/_panelView/TextGameSpeed \"x256\"", screen);
            // P paused the clock after its cycle: a second later it still shows the same minute.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(screen, "TextGameTime \"08:20 ").Count);
            // The Axis player surrendered: the Allies win and the result shows.
            Assert.Contains("/Title/ScenarioName \"Scenario: Desert Crossroads\"", screen);
            Assert.True(GameGlobal.VictoryDialog.transform.Find("PanelStats/Title/Defeat").gameObject.activeSelf);
            Assert.Equal(0, ScenarioData.GameSpeed);
            // The computer's Allies moved their stacks in the day's first hours; the player's Axis,
            // given no orders, stayed.
            ScenarioSave scenario = DialogSave.GetScenarioSave(ScreenScenario.GetScenarioJson(GameGlobal.NewGameScenario));
            Func<Stack, bool> onStartHex = s => scenario.Units.Any(u => u.IsAxis == s.IsAxis && u.Hex.Col == s.HexCoord.Col && u.Hex.Row == s.HexCoord.Row);
            Assert.Contains(ScenarioData.Stacks, s => !s.IsAxis && !onStartHex(s));
            Assert.All(ScenarioData.Stacks.Where(s => s.IsAxis), s => Assert.True(onStartHex(s)));
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheGameMenuRestartsTheScenarioAndExitsToTheMainMenu()
        {
            var buttons = new System.Collections.Generic.List<(int, int)>();
            string screen = Start(
                line => buttons.Add((ActiveButtons(GameGlobal.GameManager._panelGroups), ActiveButtons(GameGlobal.GameManager._panelAirfields))),
                "#buttons",
                "click PanelStartDay.ButtonStart_Click",
                "wait 2",
                "key Escape",
                "click DialogGameMenu.ButtonRestart_Click",
                "click DialogMessage.BtnOK_Click",
                "wait 1.5",
                "#buttons",
                "show " + InGame + "/_panelStartDay/TextDay",
                "show " + InGame + "/_panelView/TextGameTime",
                "click PanelView.BtnMenu_Click",
                "click DialogGameMenu.ButtonExit_Click",
                "show MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage",
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_preGame/_mainScreen/TextVersion");

            // The restart loaded the scenario afresh: the first morning again, each stack once.
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", screen);
            Assert.Contains(InGame + "/_panelView/TextGameTime \"06:55", screen);
            // The player's two groups and one airfield have their buttons again.
            Assert.Equal(new[] { (2, 1), (2, 1) }, buttons);
            Assert.Contains("TextMessage \"Do you want to leave the current game? All unsaved progress will be lost.\"", screen);
            // The exit left for the main menu and cleared the battle.
            Assert.Contains("_mainScreen/TextVersion \"v.", screen);
            Assert.False(GameGlobal.GameManager.gameObject.activeSelf);
            Assert.Empty(ScenarioData.Stacks);
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }
    }
}
