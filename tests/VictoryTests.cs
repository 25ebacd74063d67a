using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class VictoryTests
    {
        private const string InGame = "MainManager/_inGame/_gameManager";
        private const string Victory = "MainManager/_globalDialogs/_victoryDialog";
        private const string Maps = "MainManager/_globalDialogs/_battleMapsDialog";
        private const string Message = "MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage";

        // From the main menu (its welcome message closed) to the new game's battle preparation.
        private static readonly string[] NewGame =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnScenario_Click",
            "click DialogScenario.ButtonNewScenario_Click",
            "click ScreenScenario.ButtonPlay_Click",
            "wait 1.5",
        };

        private static readonly string[] Surrender =
        {
            "click PanelView.BtnMenu_Click",
            "click DialogGameMenu.ButtonSurrender_Click",
            "click DialogMessage.BtnOK_Click",
        };

        private static string Start(params string[] lines)
        {
            HostRun.NewDataFolder();
            return HostRun.Start(true, NewGame.Concat(lines).ToArray());
        }

        [Fact]
        public void TheStatsHotkeyAndButtonShowThePlayersSideWithTheClockStopped()
        {
            string screen = Start(
                "click PanelStartDay.ButtonStart_Click",
                "key KeypadPlus", "key KeypadPlus",
                "wait 1",
                "key F5",
                "show " + InGame + "/_panelView/TextGameTime",
                "wait 2",
                "show " + InGame + "/_panelView/TextGameTime",
                "show " + Victory + "/PanelStats/PanelAX/Objectives/FooterObjectives",
                "click DialogVictory.ButtonOOB_Click",
                "show " + Victory + "/PanelOOB",
                "key Escape",
                "wait 2",
                "show " + InGame + "/_panelView/TextGameTime",
                "click PanelView.BtnStats_Click",
                "show " + Victory + "/PanelStats/Title");

            // The hotkey opened the report during the battle, with the live standing of the
            // objectives, and the clock stood while it was open.
            Assert.Contains("FooterObjectives \"Captured: 1 of 3 (Defeat)\"", screen);
            string[] times = screen.Split('\n').Where(l => l.Contains("TextGameTime")).ToArray();
            Assert.Equal(3, times.Length);
            Assert.Equal(times[0], times[1]);
            // Closing it set the clock going again.
            Assert.NotEqual(times[1], times[2]);
            // During the battle the order of battle lists the player's side only.
            Assert.Contains("GroupName \"Kampfgruppe 15. Pz.Div.\"", screen);
            Assert.DoesNotContain("GroupName \"7th Armoured Brigade\"", screen);
            // The stats button opened it again; no result and no restart while the battle runs.
            Assert.Contains(Victory + "/PanelStats/Title/ScenarioName \"Scenario: Desert Crossroads\"", screen);
            Transform dialog = GameGlobal.VictoryDialog.transform;
            Assert.True(dialog.gameObject.activeSelf);
            Assert.False(dialog.Find("PanelStats/Title/Defeat").gameObject.activeSelf);
            Assert.False(dialog.Find("ButtonRestart").gameObject.activeSelf);
            Assert.Equal(0, ScenarioData.GameSpeed);
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void SurrenderOnTheSecondDayShowsTheReportCountsTheBattleAndReplaysTheDays()
        {
            // Two battles fought before: the third makes the Axis veteran.
            SteamUserStats.Stats["BattlesFoughtAX"] = 2;
            SteamUserStats.Achievements.Remove("ACH_AX_VETERAN");
            SteamUserStats.StoredAchievements.Remove("ACH_AX_VETERAN");
            SteamUserStats.GetStat("BattlesWonAX", out int wonBefore);
            string desktop = Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(desktop);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);

            string screen = Start(new[]
            {
                "click PanelStartDay.ButtonStart_Click",
                "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus",
                "wait 150",
                "click PanelStartDay.ButtonStart_Click",
                "wait 5",
            }.Concat(Surrender).Concat(new[]
            {
                "show " + Victory + "/PanelStats",
                "click DialogVictory.ButtonLosses_Click",
                "show " + Victory + "/PanelLosses",
                "click DialogVictory.ButtonOOB_Click",
                "show " + Victory + "/PanelOOB/Scroll",
                "key Escape",
                "wait 0.1",
                "show " + Maps + "/Subtitle",
                "key RightArrow", "wait 0.1",
                "show " + Maps + "/Subtitle",
                "key RightArrow", "wait 0.1",
                "show " + Maps + "/Subtitle",
                "key LeftArrow", "wait 0.1",
                "show " + Maps,
                "key Space", "wait 3.5",
                "show " + Maps + "/Subtitle",
                "click DialogBattleMaps.ButtonScreenshotToDesktop_Click",
                "wait 0.1",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "click DialogBattleMaps.ButtonScreenshotAllMaps_Click",
                "wait 1",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "click DialogBattleMaps.ButtonExit_Click",
                "wait 0.1",
                "show MainManager/_preGame/_mainScreen/TextVersion",
            }).ToArray());
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);

            // The result and the battle's numbers: the Axis player gave up; the losses are out of each side's strength.
            Assert.True(GameGlobal.VictoryDialog.transform.Find("PanelStats/Title/Defeat").gameObject.activeSelf);
            Assert.Matches("PanelAX/Casualties/Infantry/Text \"[0-9]+ of 19640\"", screen);
            Assert.Matches("PanelAL/Casualties/Tank/Text \"[0-9]+ of 256\"", screen);
            Assert.Matches("PanelAX/Casualties/FooterCasualties \"[0-9]+% : ", screen);
            Assert.Contains("PanelLosses/Scroll/Viewport/Content/_lossesItemTemplate(Clone)/Group \"GROUP TOTAL:\"", screen);
            // The intelligence page: the scenario has no map of its own, so the blank one.
            Assert.Equal(1024, GameGlobal.VictoryDialog.transform.Find("PanelIntel/IntelMap").GetComponent<UnityEngine.UI.Image>().sprite.rect.width);
            // At the end the order of battle lists both sides.
            Assert.Contains("GroupName \"7th Armoured Brigade\"", screen);
            // The battle counted in the Steam stand-in: fought, not won, and the achievement.
            Assert.Equal(3, SteamUserStats.StoredStats["BattlesFoughtAX"]);
            SteamUserStats.GetStat("BattlesWonAX", out int wonAfter);
            Assert.Equal(wonBefore, wonAfter);
            Assert.Contains("ACH_AX_VETERAN", SteamUserStats.StoredAchievements);
            // The replay: the first day, the second (the last: forward stays), back to the first,
            // and played on to the second, where the slideshow stops.
            string[] subtitles = screen.Split('\n').Where(l => l.StartsWith(Maps + "/Subtitle")).ToArray();
            Assert.Equal(new[] { "18 November 1941", "19 November 1941", "19 November 1941", "18 November 1941", "19 November 1941" },
                subtitles.Select(l => l.Substring(l.IndexOf('"')).Trim('"')).ToArray());
            // Four slots a day, at sunrise, a third and two thirds of the daylight, and sunset: the
            // second day's first slot was the last; the next falls a third into that day.
            DateTime day2 = new DateTime(1941, 11, 19);
            Assert.Equal((1, 0), (ScenarioData.BattleMapsLastDay, ScenarioData.BattleMapsLastIndex));
            Assert.Equal(day2 + Util.GetSunrise(day2) + (Util.GetSunset(day2) - Util.GetSunrise(day2)) / 3,
                ScenarioData.BattleMapsNextTimestamp);
            // One icon a group where the day began (KG 15 with two German tank units: German
            // armour), one arrow a group, hidden as no group moved (the AI cannot plan here).
            Assert.Contains(Maps + "/Icons/3/TextName \"7 Armd\"", screen);
            Transform maps = GameGlobal.BattleMapsDialog.transform;
            Assert.True(maps.Find("Icons/1/GerT").gameObject.activeSelf);
            Assert.False(maps.Find("Icons/1/GerI").gameObject.activeSelf);
            Assert.Equal(4, maps.Find("Arrows").childCount);
            Assert.All(maps.Find("Arrows").Cast<Transform>(), a => Assert.False(a.gameObject.activeSelf));
            // Screenshots: one to the desktop, and a folder with one image per day.
            Assert.Contains("TextMessage \"Screenshot saved to Desktop\"", screen);
            Assert.Contains("TextMessage \"Screenshot series saved to Desktop folder\"", screen);
            Assert.Single(Directory.GetFiles(desktop, "*.jpg"));
            string series = Assert.Single(Directory.GetDirectories(desktop));
            string[] days = Directory.GetFiles(series).OrderBy(x => x).ToArray();
            Assert.Equal(2, days.Length);
            Assert.EndsWith("_0.jpg", days[0]);
            Assert.EndsWith("_1.jpg", days[1]);
            Texture2D image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(days[1])));
            // The image is the map's part of the screen: map 1's square art fills the height.
            Assert.Equal((Screen.height, Screen.height), (image.width, image.height));
            // Leaving the maps left the battle for the main menu.
            Assert.Contains("_mainScreen/TextVersion \"v.", screen);
            Assert.False(GameGlobal.GameManager.gameObject.activeSelf);
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void TheResultRestartsTheScenarioAndWithoutHistoryLeavesStraightForTheMainMenu()
        {
            string screen = Start(Surrender.Concat(new[]
            {
                "click DialogVictory.ButtonRestart_Click",
                "show " + Message,
                "click DialogMessage.BtnOK_Click",
                "wait 1.5",
                "show " + InGame + "/_panelStartDay/TextDay",
            }).Concat(Surrender).Concat(new[]
            {
                "key Escape",
                "wait 0.1",
                "show MainManager/_preGame/_mainScreen/TextVersion",
            }).ToArray());

            // Restart from the result loaded the battle again, at its first morning.
            Assert.Contains("TextMessage \"Do you want to restart scenario?\"", screen);
            Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", screen);
            // Surrendered before the clock ran: no battle maps, the result leads to the main menu.
            Assert.False(GameGlobal.BattleMapsDialog.gameObject.activeSelf);
            Assert.Contains("_mainScreen/TextVersion \"v.", screen);
            Assert.False(GameGlobal.GameManager.gameObject.activeSelf);
            Assert.DoesNotContain("error:", screen);
        }
    }
}
