/*
 * Drives the historical campaign through the host and checks both the text it prints and the files
 * it writes under each test's fresh data folder. Tests start the program with lists of typed
 * steps, read Campaign.cmp back as a CampaignSave, and compare battle files with the shipped
 * scenarios. Some tests skip the fighting: EndBattle sets the scenario dates and ends the battle
 * directly, and Continue then reopens the campaign screen to show the result. MapObject looks at
 * the screen's map as the last run left it, so it is only called after a run that reached the
 * campaign screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The historical campaign: the shipped template "Crossroads Campaign" is two battles. Desert
    /// Crossroads leads on an Axis victory to Ridge Counterattack and ends on an Allied one in the
    /// Allies' victory; Ridge Counterattack ends in the Axis' victory or in a draw.
    /// </summary>
    public class CampaignTests
    {
        /// <summary>
        /// Path of the campaign screen, used both in "show" steps and as the prefix of the printed
        /// lines the tests look for.
        /// </summary>
        private const string Screen = "MainManager/_preGame/_campaignScreen";
        private const string InGame = "MainManager/_inGame/_gameManager";
        /// <summary>
        /// The two battle names also name the battle files (.icg) in the campaign folder and the
        /// shipped scenarios (.ics).
        /// </summary>
        private const string First = "Desert Crossroads";
        private const string Second = "Ridge Counterattack";

        /// <summary>
        /// Allies and Hard are set on the screen before Play, and the screen is printed so the
        /// first test can read its texts.
        /// </summary>
        private static readonly string[] NewCampaignAsAllies =
        {
            "click ScreenMain.BtnHistoricalCampaign_Click",
            "click DialogCampaign.ButtonNewCampaign_Click",
            "show " + Screen,
            "set " + Screen + "/ToggleGroupSide/ToggleAllies true",
            "set " + Screen + "/ToggleGroupDifficulty/ToggleHard true",
            "click ScreenCampaign.ButtonPlay_Click",
        };

        /// <summary>
        /// No toggles are set, so the screen's own defaults are played; the tests that use these
        /// steps check the outcome as the Axis player's campaign.
        /// </summary>
        private static readonly string[] NewCampaignAsAxis =
        {
            "click ScreenMain.BtnHistoricalCampaign_Click",
            "click DialogCampaign.ButtonNewCampaign_Click",
            "click ScreenCampaign.ButtonPlay_Click",
        };

        /// <summary>
        /// For a data folder "D" the live campaign is D/Campaign/Campaign.cmp.
        /// </summary>
        private static string CampaignFile(string folder)
        {
            return Path.Combine(folder, "Campaign", "Campaign.cmp");
        }

        /// <summary>
        /// The battle's file sits beside the campaign file, e.g. D/Campaign/Desert Crossroads.icg.
        /// </summary>
        private static string BattleFile(string folder, string battle)
        {
            return Path.Combine(folder, "Campaign", battle + ".icg");
        }

        private static string ShippedScenario(string battle)
        {
            // Read as whole text so a battle file freshly copied from it can be compared with it
            // exactly.
            return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Scenarios", battle + ".ics"));
        }

        // The map's own child by name: Find on the scene's placeholder objects would make a missing one.
        private static Transform MapObject(string name)
        {
            // Only direct children of MapObjects are searched, and the first one with a matching
            // name is returned.
            foreach (Transform child in GameGlobal.CampaignScreen.transform.Find("MapObjects"))
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            // Null here lets a test assert that an arrow or marker was never created, as opposed
            // to created but hidden.
            return null;
        }

        private static CampaignSave ReadCampaign(string file)
        {
            // Unity's JsonUtility fills only the serialized fields of CampaignSave.
            return JsonUtility.FromJson<CampaignSave>(File.ReadAllText(file));
        }

        // The battle that ends, as the victory dialog ends it: the campaign reads its dates from the
        // scenario data.
        private static void EndBattle(bool axisVictory, string startTime, string endTime)
        {
            // Both times must be set before the battle ends, because the campaign records them.
            // For example, 1941-11-18 06:00 to 1941-11-19 12:00 is recorded as 1941-11-18 00:00:00
            // to 1941-11-19 00:00:00, and the campaign date moves to 1941-11-19 00:00:00.
            ScenarioData.GameStartTime = DateTime.Parse(startTime);
            ScenarioData.GameTime = DateTime.Parse(endTime);
            CampaignData.EndCampaignBattle(axisVictory);
        }

        private static string Continue()
        {
            // The live campaign is reopened from the main menu, and the returned text is the
            // printed campaign screen that later Contains checks search.
            return HostRun.Start(true,
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonContinueCampaign_Click",
                "show " + Screen);
        }

        [Fact]
        public void NewCampaignShowsTheTemplateAndWritesTheCampaignWithItsFirstBattle()
        {
            // The returned folder is the root under which the program writes its "Campaign" folder
            // for this test.
            string folder = HostRun.NewDataFolder();

            string screen = HostRun.Start(true, NewCampaignAsAllies);

            // The template's map, texts and the side chosen on the screen.
            Assert.Contains(Screen + "/ScrollCampaigns/Viewport/Content/_campaignItemTemplate(Clone)/ItemText \"Crossroads Campaign\"", screen);
            Assert.Contains(Screen + "/TextTitle \"Crossroads Campaign\"", screen);
            Assert.Contains(Screen + "/TextPeriod \"November 1941-November 1941\"", screen);
            Assert.Contains(Screen + "/Description/TextDescription \"The Axis battle groups strike", screen);
            // No battle has been fought yet, so the counter starts at "0".
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"0\"", screen);
            // Only the first battle's arrow exists on the map; the Ridge arrow is not created
            // until the campaign reaches that battle.
            Assert.True(MapObject("ArrowCrossroads").gameObject.activeSelf);
            Assert.Null(MapObject("ArrowRidge"));

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(First, saved.CurrentScenario);
            Assert.Equal("Crossroads Campaign", saved.CampaignName);
            Assert.Equal("1941-11-21 00:00:00", saved.CampaignEnd);
            Assert.False(saved.IsPlayerAxis);
            // Playing the Allies gives no Axis players and one Allied player.
            Assert.Equal(0, saved.NumberOfPlayersAX);
            Assert.Equal(1, saved.NumberOfPlayersAL);
            Assert.Equal(AILevelType.Hard, saved.AILevel);
            // Links keep the template's order: the first battle, then the one its Axis victory
            // leads to.
            Assert.Equal(new[] { First, Second }, saved.Links.Select(x => x.Scenario));
            // The timeline stays empty until a battle ends.
            Assert.Empty(saved.Timeline);
            // Only the current battle is copied from the shipped scenarios; the second battle's
            // file is written only when the campaign moves on to it.
            Assert.Equal(ShippedScenario(First), File.ReadAllText(BattleFile(folder, First)));
            Assert.False(File.Exists(BattleFile(folder, Second)));
            Assert.Equal(GameModeType.NewCampaign, GameGlobal.GameMode);
            // Nothing was logged as an error during the whole run.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheCampaignRunsFromTheStartThroughABattleToANamedSaveThatLoadsBack()
        {
            string folder = HostRun.NewDataFolder();

            // New campaign as the Allies; the first battle opens and loads.
            string run = HostRun.Start(true, new[] { "click DialogMessage.BtnOK_Click" }.Concat(NewCampaignAsAllies).Concat(new[]
            {
                "show MainManager/_preGame/_scenarioScreen/TextTitle",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "show " + InGame + "/_panelStartDay/TextDate",
                // The Allied player surrenders: the Axis win. Closing the result records it and
                // goes back to the campaign screen.
                "key Escape",
                "click DialogGameMenu.ButtonSurrender_Click",
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_globalDialogs/_victoryDialog/PanelStats/Title/ScenarioName",
                "key Escape",
                "show " + Screen,
                // The next battle opens; from its game menu the campaign is saved under a name.
                "click ScreenCampaign.ButtonPlay_Click",
                "show MainManager/_preGame/_scenarioScreen/TextTitle",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "show " + InGame + "/_panelStartDay/TextDate",
                "key Escape",
                "click DialogGameMenu.ButtonSave_Click",
                "set MainManager/_globalDialogs/_panelSaveLoad/InputScenarioName Cairo Road",
                "click DialogSave.ButtonSave_Click",
                "show MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage",
                "click DialogMessage.BtnOK_Click",
            }).ToArray());

            // The run first closes the welcome message and then plays through both battles in one
            // host session, so every check below reads this single output.
            Assert.DoesNotContain("error:", run);
            Assert.Contains("_scenarioScreen/TextTitle \"" + First + "\"", run);
            // The first battle's start day is printed day first: 18/11/1941.
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"18/11/1941\"", run);
            Assert.Contains("/ScenarioName \"Scenario: " + First + "\"", run);
            // The campaign moved on along the Axis link: the map shows the battle fought, its Axis
            // arrow and the next battle's arrow.
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"1\"", run);
            // The Allied player's surrender counts as one battle fought and one lost.
            Assert.Contains(Screen + "/Stats/TextBattlesLost \"1\"", run);
            Assert.True(MapObject("ArrowAxisAdvance").gameObject.activeSelf);
            Assert.True(MapObject("ArrowRidge").gameObject.activeSelf);
            // The Allied advance arrow never exists, because the Allies did not win.
            Assert.Null(MapObject("ArrowAlliedAdvance"));
            // The marker for the fought battle is a clone of the map's battle template.
            Transform marker = MapObject("CampaignBattle(Clone)");
            Assert.Equal(new Vector2(120, -80), marker.GetComponent<RectTransform>().anchoredPosition);
            // The tooltip is filled only when shown, so ShowTooltip runs before its texts are
            // read.
            marker.GetComponent<CampaignBattle>().ShowTooltip();
            Assert.Equal(First, marker.Find("Battle1/TextScenario").GetComponent<TMPro.TextMeshProUGUI>().text);
            // ControlAX is shown because the Axis won this battle.
            Assert.True(marker.Find("Battle1/ControlAX").gameObject.activeSelf);
            Assert.Contains("_scenarioScreen/TextTitle \"" + Second + "\"", run);
            // The second battle opens on 20/11/1941.
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"20/11/1941\"", run);
            Assert.Contains("TextMessage \"Campaign saved.\"", run);

            // The named save holds the campaign and the battle as it stood.
            string saveFolder = Path.Combine(folder, "Campaign", "Cairo Road");
            // A named save is written to its own subfolder, Campaign/<name>, beside the live
            // campaign.
            CampaignSave saved = ReadCampaign(Path.Combine(saveFolder, "Campaign.cmp"));
            Assert.Equal(new[] { "Cairo Road", Second }, new[] { saved.SaveName, saved.CurrentScenario });
            // Fought, won and lost, in that order: 1, 0 and 1 after the surrender.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { saved.BattlesFought, saved.BattlesWon, saved.BattlesLost });
            Assert.Equal("AX", Assert.Single(saved.Timeline).Victory);
            // The saved battle text is kept so it can be compared with the file that loading
            // writes back.
            string battleSave = File.ReadAllText(Path.Combine(saveFolder, Second + ".icg"));
            // The saved battle file parses back to a scenario save that names the second battle.
            Assert.Equal(Second, DialogSave.GetScenarioSave(ScreenScenario.GetScenarioJson(Path.Combine(saveFolder, Second + ".icg"))).ScenarioName);
            // The finished first battle's live file has already been removed.
            Assert.False(File.Exists(BattleFile(folder, First)));

            // The live campaign is gone; loading the named save brings it back and opens its battle.
            ScreenCampaign.DeleteCampaignFiles();
            string load = HostRun.Start(true,
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonLoadCampaign_Click",
                "show " + Screen,
                "click ScreenCampaign.ButtonPlay_Click",
                "show MainManager/_preGame/_scenarioScreen",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "show " + InGame + "/_panelStartDay/TextDate");

            Assert.DoesNotContain("error:", load);
            // The load list shows the save by its name rather than by the template name.
            Assert.Contains(Screen + "/ScrollCampaigns/Viewport/Content/_campaignItemTemplate(Clone)/ItemText \"Cairo Road\"", load);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"1\"", load);
            // Side and difficulty come back from the save, and the scenario screen prints them as
            // set toggles.
            Assert.Contains("_scenarioScreen/ToggleGroupSide/ToggleAllies [x]", load);
            Assert.Contains("_scenarioScreen/ToggleGroupDifficulty/ToggleHard [x]", load);
            Assert.Contains(InGame + "/_panelStartDay/TextDate \"20/11/1941\"", load);
            Assert.Equal(new[] { "Cairo Road", Second }, new[] { CampaignData.SaveName, CampaignData.CurrentScenario });
            // Loading writes the live campaign file again from the named save.
            Assert.Equal(1, ReadCampaign(CampaignFile(folder)).BattlesFought);
            // The battle file is restored exactly as it was saved.
            Assert.Equal(battleSave, File.ReadAllText(BattleFile(folder, Second)));
            Assert.False(ScenarioData.IsPlayerAxis);
            Assert.Equal(GameModeType.LoadCampaign, GameGlobal.GameMode);
            // The one error of each battle: the AI cannot set up its areas, whose map art is not written.
            Assert.All(Engine.Errors, e => Assert.Contains("AIStratManager.Initialize", e.StackTrace));
        }

        [Fact]
        public void AnAxisWinLeadsToTheRidgeWhereALossEndsTheCampaignInADraw()
        {
            string folder = HostRun.NewDataFolder();
            // The campaign is started with the default steps, and the fighting is then skipped
            // with EndBattle.
            HostRun.Start(true, NewCampaignAsAxis);
            File.WriteAllText(BattleFile(folder, First), "state saved during the battle");

            // An Axis win at the crossroads takes the campaign along the link to the Ridge.
            EndBattle(true, "1941-11-18 06:00", "1941-11-19 12:00");

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(Second, saved.CurrentScenario);
            Assert.Equal("1941-11-19 00:00:00", saved.CampaignDate);
            CampaignTimelineSave first = Assert.Single(saved.Timeline);
            // One timeline entry holding the battle, its start and end days (times dropped) and
            // the winning side.
            Assert.Equal(new[] { First, "1941-11-18 00:00:00", "1941-11-19 00:00:00", "AX" }, new[] { first.Scenario, first.FromDate, first.ToDate, first.Victory });
            // The finished battle's file goes; the next starts afresh from the shipped scenario.
            Assert.False(File.Exists(BattleFile(folder, First)));
            Assert.Equal(ShippedScenario(Second), File.ReadAllText(BattleFile(folder, Second)));

            // An Allied win at the Ridge ends the campaign in a draw.
            EndBattle(false, "1941-11-20 06:00", "1941-11-21 20:00");
            // Shown twice: the second showing reuses the first one's battle markers.
            string screen = HostRun.Start(true,
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonContinueCampaign_Click",
                "click ScreenCampaign.ButtonBack_Click",
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonContinueCampaign_Click",
                "show " + Screen);

            saved = ReadCampaign(CampaignFile(folder));
            // A finished campaign stores its ending, here "Draw", where a battle name would
            // otherwise be.
            Assert.Equal("Draw", saved.CurrentScenario);
            // The Axis player has now fought 2, won 1 and lost 1.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { saved.BattlesFought, saved.BattlesWon, saved.BattlesLost });
            Assert.Equal("AL", saved.Timeline[1].Victory);
            Assert.False(File.Exists(BattleFile(folder, Second)));
            // The end is shown instead of a next battle; the map holds both battles.
            Assert.True(GameGlobal.CampaignVictoryDialog.transform.Find("ImageDraw").gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignVictoryDialog.transform.Find("ImageVictoryAX").gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignScreen.transform.Find("ButtonPlay").gameObject.activeSelf);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"2\"", screen);
            Assert.True(MapObject("ArrowAlliedRetake").gameObject.activeSelf);
            // Exactly two markers after the screen was shown twice, so the second showing did not
            // add copies.
            Assert.Equal(2, GameGlobal.CampaignScreen.transform.Find("MapObjects").Cast<Transform>().Count(x => x.name == "CampaignBattle(Clone)"));

            // A finished campaign is not offered for loading.
            CampaignData.SaveName = "Finished";
            // Both saves must succeed, which puts the finished campaign into Campaign/Finished.
            Assert.True(ScreenCampaign.SaveCurrentCampaign() && ScreenCampaign.SaveCampaignToSubfolder());
            string load = HostRun.Start(true, "click ScreenMain.BtnHistoricalCampaign_Click", "click DialogCampaign.ButtonLoadCampaign_Click", "show " + Screen);
            Assert.True(File.Exists(Path.Combine(folder, "Campaign", "Finished", "Campaign.cmp")));
            // The file exists, yet the load list has no entry, because finished campaigns are left
            // out.
            Assert.DoesNotContain("_campaignItemTemplate(Clone)", load);
        }

        // An Axis player's campaign ends in victory at the ridge held, in defeat at the crossroads lost.
        [Theory]
        [InlineData(true, "VictoryAX", "ImageVictoryAX")]
        [InlineData(false, "VictoryAL", "ImageDefeatAX")]
        public void TheCampaignEndsInVictoryOrDefeat(bool axisWins, string end, string image)
        {
            string folder = HostRun.NewDataFolder();
            HostRun.Start(true, NewCampaignAsAxis);
            // The stat is read before the run so the check below depends only on the change and
            // not on earlier runs.
            Steamworks.SteamUserStats.GetStat("CampaignsWonAX", out int campaignsWon);

            // A loss at the crossroads ends the campaign at once with VictoryAL; a win leads to
            // the Ridge, where a second win ends it with VictoryAX.
            EndBattle(axisWins, "1941-11-18 06:00", "1941-11-19 23:00");
            if (axisWins)
            {
                EndBattle(true, "1941-11-20 06:00", "1941-11-21 23:00");
            }
            string screen = Continue();

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(end, saved.CurrentScenario);
            // With a win, 2 battles are won and none lost; with a loss, none are won and 1 is
            // lost.
            Assert.Equal(axisWins ? 2 : 0, saved.BattlesWon);
            Assert.Equal(axisWins ? 0 : 1, saved.BattlesLost);
            // No battle file is left once the campaign has ended.
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "Campaign"), "*.icg"));
            Steamworks.SteamUserStats.GetStat("CampaignsWonAX", out int campaignsWonAfter);
            // The Axis campaigns-won stat rises by one only when the Axis player wins.
            Assert.Equal(campaignsWon + (axisWins ? 1 : 0), campaignsWonAfter);
            Assert.False(GameGlobal.CampaignScreen.transform.Find("ButtonPlay").gameObject.activeSelf);
            // Exactly one of the five end images is active: the one this case expects.
            foreach (string name in new[] { "ImageVictoryAX", "ImageVictoryAL", "ImageDefeatAX", "ImageDefeatAL", "ImageDraw" })
            {
                Assert.Equal(name == image, GameGlobal.CampaignVictoryDialog.transform.Find(name).gameObject.activeSelf);
            }
            // Two battles were fought on the win path and one on the loss path.
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"" + (axisWins ? 2 : 1) + "\"", screen);
        }
    }
}
