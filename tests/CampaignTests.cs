using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The historical campaign: the shipped template "Crossroads Campaign" is one battle (Desert
    /// Crossroads, the one scenario that ships) whose Axis and Allied victories end the campaign.
    /// Longer campaigns are the same template with its link moved on to a further battle, here
    /// Desert Crossroads fought again.
    /// </summary>
    public class CampaignTests
    {
        private const string Screen = "MainManager/_preGame/_campaignScreen";
        private const string Battle = "Desert Crossroads";

        private static readonly string[] NewCampaignAsAllies =
        {
            "click ScreenMain.BtnHistoricalCampaign_Click",
            "click DialogCampaign.ButtonNewCampaign_Click",
            "show " + Screen,
            "set " + Screen + "/ToggleGroupSide/ToggleAxis false",
            "set " + Screen + "/ToggleGroupSide/ToggleAllies true",
            "set " + Screen + "/ToggleGroupDifficulty/ToggleNormal false",
            "set " + Screen + "/ToggleGroupDifficulty/ToggleHard true",
            "click ScreenCampaign.ButtonPlay_Click",
        };

        private static string CampaignFile(string folder)
        {
            return Path.Combine(folder, "Campaign", "Campaign.cmp");
        }

        private static string BattleFile(string folder)
        {
            return Path.Combine(folder, "Campaign", Battle + ".icg");
        }

        private static string ShippedScenario()
        {
            return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Scenarios", Battle + ".ics"));
        }

        // The map's own child by name: Find on the scene's placeholder objects would make a missing one.
        private static Transform MapObject(string name)
        {
            foreach (Transform child in GameGlobal.CampaignScreen.transform.Find("MapObjects"))
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        private static CampaignSave ReadCampaign(string file)
        {
            return JsonUtility.FromJson<CampaignSave>(File.ReadAllText(file));
        }

        // The battle that ends: the campaign reads its dates from the scenario data.
        private static void EndBattle(bool axisVictory, string endTime)
        {
            ScenarioData.GameStartTime = DateTime.Parse("1941-11-18 06:00");
            ScenarioData.GameTime = DateTime.Parse(endTime);
            CampaignData.EndCampaignBattle(axisVictory);
        }

        private static string Continue()
        {
            return HostRun.Start(true,
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonContinueCampaign_Click",
                "show " + Screen);
        }

        [Fact]
        public void NewCampaignWritesTheCampaignAndCopiesItsFirstBattle()
        {
            string folder = HostRun.NewDataFolder();

            string screen = HostRun.Start(true, NewCampaignAsAllies);

            // The template's map, texts and the side chosen on the screen.
            Assert.Contains(Screen + "/ScrollCampaigns/Viewport/Content/_campaignItemTemplate(Clone)/ItemText \"Crossroads Campaign\"", screen);
            Assert.Contains(Screen + "/TextTitle \"Crossroads Campaign\"", screen);
            Assert.Contains(Screen + "/TextPeriod \"November 1941-November 1941\"", screen);
            Assert.Contains(Screen + "/Description/TextDescription \"The Axis battle groups strike", screen);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"0\"", screen);
            Assert.True(MapObject("ArrowCrossroads").gameObject.activeSelf);

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(Battle, saved.CurrentScenario);
            Assert.Equal("Crossroads Campaign", saved.CampaignName);
            Assert.False(saved.IsPlayerAxis);
            Assert.Equal(0, saved.NumberOfPlayersAX);
            Assert.Equal(1, saved.NumberOfPlayersAL);
            Assert.Equal(AILevelType.Hard, saved.AILevel);
            Assert.Single(saved.Links);
            Assert.Empty(saved.Timeline);
            Assert.Equal(ShippedScenario(), File.ReadAllText(BattleFile(folder)));
            Assert.Equal(GameModeType.NewCampaign, GameGlobal.GameMode);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NewCampaignOpensItsFirstBattle()
        {
            string folder = HostRun.NewDataFolder();

            string battle = HostRun.Start(true, NewCampaignAsAllies.Concat(new[] { "show MainManager/_preGame/_scenarioScreen", "click ScreenScenario.ButtonPlay_Click" }).ToArray());

            Assert.DoesNotContain("error:", battle);
            // The campaign's battle, for the side and AI level the campaign keeps.
            Assert.Contains("_scenarioScreen/TextTitle \"Desert Crossroads\"", battle);
            Assert.Contains("_scenarioScreen/TextDifficulty \"Difficulty: Easy (AI Hard)\"", battle);
            Assert.Equal(Path.GetFullPath(BattleFile(folder)), Path.GetFullPath(GameGlobal.NewGameScenario));
            Assert.False(GameGlobal.NewGameIsAxis);
            Assert.Equal(AILevelType.Hard, GameGlobal.NewGameAILevel);
            Assert.Equal(GameModeType.NewCampaign, GameGlobal.GameMode);
            Assert.True(GameGlobal.LoadingGameDialog.gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignScreen.gameObject.activeSelf);
        }

        [Fact]
        public void ContinueShowsTheMapAndStatsAndLoadRestoresANamedSave()
        {
            string folder = HostRun.NewDataFolder();
            HostRun.Start(true, NewCampaignAsAllies);
            // The Allies win the first battle, and the link leads to the next one.
            CampaignData.Links[0].AL = Battle;
            EndBattle(false, "1941-11-19 18:00");

            string screen = Continue();

            Assert.Contains(Screen + "/TextPeriod \"November 1941-November 1941\"", screen);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"1\"", screen);
            Assert.Contains(Screen + "/Stats/TextBattlesWon \"1\"", screen);
            Assert.Contains(Screen + "/Stats/TextBattlesLost \"0\"", screen);
            Assert.Contains(Screen + "/ToggleGroupSide/ToggleAllies [x]", screen);
            Assert.Contains(Screen + "/ToggleGroupSide/ToggleAxis [ ]", screen);
            Assert.Contains(Screen + "/ToggleGroupDifficulty/ToggleNormal [ ]", screen);
            Assert.Contains(Screen + "/ToggleGroupDifficulty/ToggleHard [x]", screen);
            Assert.True(MapObject("ArrowCrossroads").gameObject.activeSelf);
            Assert.True(MapObject("ArrowAlliedAdvance").gameObject.activeSelf);
            Assert.Null(MapObject("ArrowAxisAdvance"));
            Transform marker = MapObject("_campaignBattleTemplate(Clone)");
            Assert.Equal(new Vector2(120, -80), marker.GetComponent<RectTransform>().anchoredPosition);
            marker.GetComponent<CampaignBattle>().ShowTooltip();
            Assert.Equal("Desert Crossroads", marker.Find("Battle1/TextScenario").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("18/11/1941-19/11/1941", marker.Find("Battle1/TextPeriod").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(marker.Find("Battle1/ControlAL").gameObject.activeSelf);
            Assert.True(GameGlobal.CampaignScreen.transform.Find("ButtonPlay").gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignVictoryDialog.gameObject.activeSelf);

            // Saved under a name as the save dialog's campaign branch does it, then the live
            // campaign is gone: Load brings the named save back into the campaign folder.
            CampaignData.SaveName = "Cairo Road";
            Assert.True(ScreenCampaign.SaveCurrentCampaign() && ScreenCampaign.SaveCampaignToSubfolder());
            ScreenCampaign.DeleteCampaignFiles();
            CampaignData.BattlesFought = 0;

            string load = HostRun.Start(true,
                "click ScreenMain.BtnHistoricalCampaign_Click",
                "click DialogCampaign.ButtonLoadCampaign_Click",
                "show " + Screen,
                "click ScreenCampaign.ButtonPlay_Click");

            Assert.Contains(Screen + "/ScrollCampaigns/Viewport/Content/_campaignItemTemplate(Clone)/ItemText \"Cairo Road\"", load);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"1\"", load);
            Assert.Equal(1, CampaignData.BattlesFought);
            Assert.Equal("Cairo Road", CampaignData.SaveName);
            Assert.False(CampaignData.IsPlayerAxis);
            Assert.Equal(AILevelType.Hard, CampaignData.AILevel);
            Assert.Equal(1, ReadCampaign(CampaignFile(folder)).BattlesFought);
            Assert.Equal(ShippedScenario(), File.ReadAllText(BattleFile(folder)));
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(true, true, "VictoryAX", "ImageVictoryAX")]
        [InlineData(true, false, "VictoryAL", "ImageDefeatAX")]
        [InlineData(false, false, "VictoryAL", "ImageVictoryAL")]
        public void TheLastBattleEndsTheCampaignInVictoryOrDefeat(bool playerAxis, bool axisVictory, string end, string image)
        {
            string folder = HostRun.NewDataFolder();
            HostRun.Start(true, playerAxis ? new[] { "click ScreenMain.BtnHistoricalCampaign_Click", "click DialogCampaign.ButtonNewCampaign_Click", "click ScreenCampaign.ButtonPlay_Click" } : NewCampaignAsAllies);

            string stat = playerAxis ? "CampaignsWonAX" : "CampaignsWonAL";
            Steamworks.SteamUserStats.GetStat(stat, out int campaignsWon);

            EndBattle(axisVictory, "1941-11-19 23:00");
            string screen = Continue();

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(end, saved.CurrentScenario);
            Assert.Equal(playerAxis == axisVictory ? 1 : 0, saved.BattlesWon);
            Assert.Equal(playerAxis == axisVictory ? 0 : 1, saved.BattlesLost);
            Assert.Equal(axisVictory ? "AX" : "AL", Assert.Single(saved.Timeline).Victory);
            Assert.False(File.Exists(BattleFile(folder)));
            Steamworks.SteamUserStats.GetStat(stat, out int campaignsWonAfter);
            Assert.Equal(campaignsWon + (playerAxis == axisVictory ? 1 : 0), campaignsWonAfter);
            // The end is shown instead of the next battle.
            Assert.False(GameGlobal.CampaignScreen.transform.Find("ButtonPlay").gameObject.activeSelf);
            Assert.True(GameGlobal.CampaignVictoryDialog.gameObject.activeSelf);
            foreach (string name in new[] { "ImageVictoryAX", "ImageVictoryAL", "ImageDefeatAX", "ImageDefeatAL", "ImageDraw" })
            {
                Assert.Equal(name == image, GameGlobal.CampaignVictoryDialog.transform.Find(name).gameObject.activeSelf);
            }
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"1\"", screen);
        }

        [Fact]
        public void AWinAndALossFollowTheirLinksAndADrawEndsTheCampaign()
        {
            string folder = HostRun.NewDataFolder();
            HostRun.Start(true, "click ScreenMain.BtnHistoricalCampaign_Click", "click DialogCampaign.ButtonNewCampaign_Click", "click ScreenCampaign.ButtonPlay_Click");
            // A longer campaign: an Axis win leads to the battle fought again, an Allied win to a draw.
            CampaignData.Links[0].AX = Battle;
            CampaignData.Links[0].AL = "Draw";
            File.WriteAllText(BattleFile(folder), "state saved during the battle");

            EndBattle(true, "1941-11-19 12:00");

            CampaignSave saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal(Battle, saved.CurrentScenario);
            Assert.Equal("1941-11-19 00:00:00", saved.CampaignDate);
            CampaignTimelineSave first = Assert.Single(saved.Timeline);
            Assert.Equal(new[] { Battle, "1941-11-18 00:00:00", "1941-11-19 00:00:00", "AX" }, new[] { first.Scenario, first.FromDate, first.ToDate, first.Victory });
            // The next battle starts afresh from the shipped scenario.
            Assert.Equal(ShippedScenario(), File.ReadAllText(BattleFile(folder)));

            EndBattle(false, "1941-11-19 20:00");
            string screen = Continue();

            saved = ReadCampaign(CampaignFile(folder));
            Assert.Equal("Draw", saved.CurrentScenario);
            Assert.Equal(new[] { 2, 1, 1 }, new[] { saved.BattlesFought, saved.BattlesWon, saved.BattlesLost });
            Assert.Equal("AL", saved.Timeline[1].Victory);
            Assert.False(File.Exists(BattleFile(folder)));
            Assert.True(GameGlobal.CampaignVictoryDialog.transform.Find("ImageDraw").gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignVictoryDialog.transform.Find("ImageVictoryAX").gameObject.activeSelf);
            Assert.False(GameGlobal.CampaignScreen.transform.Find("ButtonPlay").gameObject.activeSelf);
            Assert.Contains(Screen + "/Stats/TextBattlesFought \"2\"", screen);

            // A finished campaign is not offered for loading.
            CampaignData.SaveName = "Finished";
            Assert.True(ScreenCampaign.SaveCurrentCampaign() && ScreenCampaign.SaveCampaignToSubfolder());
            string load = HostRun.Start(true, "click ScreenMain.BtnHistoricalCampaign_Click", "click DialogCampaign.ButtonLoadCampaign_Click", "show " + Screen);
            Assert.True(File.Exists(Path.Combine(folder, "Campaign", "Finished", "Campaign.cmp")));
            Assert.DoesNotContain("_campaignItemTemplate(Clone)", load);
        }
    }
}
