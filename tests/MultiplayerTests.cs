using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Multiplayer with two instances of the program (Instance), behind the ownership check: Anna hosts
    /// (in a load context of her own), Bert joins (in the test's own, so his game's state reads directly).
    /// </summary>
    public class MultiplayerTests
    {
        private const string Lobby = "MainManager/_preGame/_multiplayerScreen";
        private const string InGame = "MainManager/_inGame/_gameManager";
        private const string Message = "MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage";

        // From the main menu (its welcome message and the multiplayer note closed) into the lobby.
        private static readonly string[] ToLobby =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnMultiplayer_Click",
            "click DialogMessage.BtnOK_Click",
            "wait 2",
        };

        private static readonly string[] CreateGame =
        {
            "click ScreenMultiplayer.ButtonCreateGame_Click",
            "click DialogScenario.ButtonNewScenario_Click",
            "click ScreenScenario.ButtonPlay_Click",
            "wait 1",
        };

        // Both in the lobby, in a shared folder of this test's own.
        private static void Meet(out Instance anna, out Instance bert)
        {
            Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N")));
            // The game keeps this note's flag for the life of the process, beyond the engine's reset.
            GameGlobal.ShowWelcomeMessage_Multiplayer = true;
            anna = new Instance("Anna", 76561190000000011UL, true);
            bert = new Instance("Bert", 76561190000000022UL, false);
            anna.Run(ToLobby);
            bert.Run(ToLobby);
            anna.Run("wait 1");
        }

        // Bert picks the first open game in his list and asks to join it.
        private static string Join(Instance bert)
        {
            string games = bert.Run("wait 1", "show " + Lobby + "/Games");
            string item = Regex.Match(games, "Content/[0-9]+/ItemText").Value;
            return games + bert.Run("point " + Lobby + "/Games/ScrollView/Viewport/" + item, "click ScreenMultiplayer.ButtonJoinGame_Click");
        }

        // Anna hosts the shipped scenario as Axis, Bert joins; both load it and start the first day.
        private static void StartBattle(out Instance anna, out Instance bert, out string annaScreen, out string bertScreen)
        {
            Meet(out anna, out bert);
            anna.Run(CreateGame);
            bertScreen = Join(bert);
            annaScreen = anna.Run("wait 1.5", "show " + InGame + "/_panelStartDay/TextDay");
            bertScreen += bert.Run("wait 2.5", "show " + InGame + "/_panelStartDay/TextDay", "click PanelStartDay.ButtonStart_Click");
            annaScreen += anna.Run("show " + InGame + "/_panelStartDay/TextDay", "click PanelStartDay.ButtonStart_Click", "wait 0.5");
            bertScreen += bert.Run("wait 0.5");
        }

        [Fact]
        public void TheLobbyShowsThePlayersAndTheOpenGamesAndPassesChatLines()
        {
            Meet(out Instance anna, out Instance bert);
            using (anna)
            using (bert)
            {
                string bertScreen = bert.Run(
                    "set " + Lobby + "/Chat/Input hello Anna",
                    "key Return click ScreenMultiplayer.ChatInput_OnEndEdit hello Anna",
                    "show " + Lobby + "/Players");
                string annaScreen = anna.Run(CreateGame);
                annaScreen += anna.Run("show " + Lobby + "/Players", "show " + Lobby + "/Chat", "show " + Lobby + "/Info/Text3");
                bertScreen += bert.Run("wait 1", "show " + Lobby + "/Games", "show " + Lobby + "/Chat");

                // Each sees both players, each name in its own colour.
                Assert.Matches("Players/.*/76561190000000011/ItemText \"<color=#[0-9A-F]{6}>Anna</color>\"", annaScreen);
                Assert.Matches("Players/.*/76561190000000022/ItemText \"<color=#[0-9A-F]{6}>Bert</color>\"", annaScreen);
                Assert.Matches("Players/.*/76561190000000011/ItemText \"<color=#[0-9A-F]{6}>Anna</color>\"", bertScreen);
                // Bert's line reached Anna (and his own chat); the connection checks show nowhere.
                Assert.Matches("Chat/.*/ItemText \"<color=#[0-9A-F]{6}>\\[Bert\\]</color> hello Anna\"", annaScreen);
                Assert.Matches("Chat/.*/ItemText \"<color=#[0-9A-F]{6}>\\[Bert\\]</color> hello Anna\"", bertScreen);
                Assert.Contains(Lobby + "/Chat/Input []", bertScreen);
                Assert.DoesNotContain("!0", annaScreen + bertScreen);
                // Anna's new game is open in Bert's list, hosted by her.
                Assert.Contains("ItemText \"Desert Crossroads [Type: Scenario, Side: Axis , Host: Anna]\"", bertScreen);
                Assert.Contains(Lobby + "/Info/Text3 \"<size=28>HOSTED BY ME\"", annaScreen);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
            }
        }

        [Fact]
        public void AJoinedGameLoadsOnBothSidesAndTheDayStartsWhenBothHaveClicked()
        {
            Meet(out Instance anna, out Instance bert);
            using (anna)
            using (bert)
            {
                anna.Run(CreateGame);
                string bertScreen = Join(bert);
                bertScreen += bert.Run("show " + Lobby + "/Info");
                string annaScreen = anna.Run("wait 1.5", "show " + InGame + "/_panelStartDay/TextDay");
                bertScreen += bert.Run("wait 2.5", "show " + InGame + "/_panelStartDay/TextDay", "click PanelStartDay.ButtonStart_Click", "wait 1");
                // Bert's click alone does not start the day.
                Assert.Equal(GameState.BattlePrep, GameGlobal.State);
                annaScreen += anna.Run("click PanelStartDay.ButtonStart_Click", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "wait 10",
                    "show " + InGame + "/_panelView/TextGameTime");
                bertScreen += bert.Run("wait 0.5", "show " + InGame + "/_panelView/TextGameTime");

                Assert.Contains(Lobby + "/Info/Text3 \"HOST: <size=28>Anna\"", bertScreen);
                // Each loaded the scenario on its side: Anna from her file, Bert from what she sent.
                Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", annaScreen);
                Assert.Contains(InGame + "/_panelStartDay/TextDay \"DAY 1/2\"", bertScreen);
                Assert.True(ScenarioData.IsMultiplayer());
                Assert.False(GameGlobal.Multiplayer_IsHost);
                Assert.False(ScenarioData.IsPlayerAxis);
                Assert.Equal(76561190000000011UL, GameGlobal.Multiplayer_OpponentID.m_SteamID);
                // Both clicked: the day runs on Anna's side, and her clock reaches Bert.
                Assert.Equal(GameState.Battle, GameGlobal.State);
                string annaTime = Regex.Match(annaScreen, "TextGameTime \"([0-9:]+)").Groups[1].Value;
                Assert.NotEqual("06:55", annaTime);
                Assert.Contains("TextGameTime \"" + annaTime, bertScreen);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
            }
        }

        // The stacks on the map as the screen shows them, in a fixed order.
        private static string[] Stacks(string screen)
        {
            return Regex.Matches(screen, "Stack at [0-9]+,[0-9]+").Select(m => m.Value).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void TheClientsOrderReachesTheHostAndTheHostsStateReachesTheClient()
        {
            StartBattle(out Instance anna, out Instance bert, out string annaScreen, out string bertScreen);
            using (anna)
            using (bert)
            {
                // Bert splits one of his stacks, as the split buttons do: the order goes to Anna's game.
                Stack stack = ScenarioData.Stacks.First(s => !s.IsAxis && s.Units.Count > 1);
                string hex = "Stack at " + stack.HexCoord.Col + "," + stack.HexCoord.Row;
                int stacks = ScenarioData.Stacks.Count;
                PanelCommand.SplitStack(new StackList { stack });
                bert.Run("wait 0.1");
                Assert.Equal(stacks, ScenarioData.Stacks.Count);
                annaScreen = anna.Run("wait 1", "show " + InGame + "/_dynamicFolder");
                bertScreen = bert.Run("wait 1", "show " + InGame + "/_dynamicFolder");

                // Anna's game split it, and the split came back to Bert: both see the same stacks.
                Assert.Equal(2, Stacks(annaScreen).Count(x => x == hex));
                Assert.Equal(Stacks(annaScreen), Stacks(bertScreen));
                Assert.Equal(stacks + 1, ScenarioData.Stacks.Count);
                Assert.Single(stack.Units);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
            }
        }

        [Fact]
        public void AChatLineInTheBattleReachesTheOpponent()
        {
            StartBattle(out Instance anna, out Instance bert, out string annaScreen, out string bertScreen);
            using (anna)
            using (bert)
            {
                annaScreen = anna.Run(
                    "key Tab",
                    "set " + InGame + "/_panelChat/Chat/Input good luck",
                    "key Return click PanelChat.ChatInput_OnEndEdit good luck",
                    "show " + InGame + "/_panelChat");
                bertScreen = bert.Run("wait 0.1", "show " + InGame + "/_panelChat");

                // Anna's line is in her open chat; Bert's closed chat shows it in the message strip.
                Assert.Matches("_panelChat/Chat/.*/ItemText \"\\[Anna\\] good luck\"", annaScreen);
                Assert.Contains(InGame + "/_panelChat/Chat/Input []", annaScreen);
                Assert.Contains(InGame + "/_panelChat/Message/Text \"[Anna] good luck\"", bertScreen);
                Assert.False(GameGlobal.GameManager._panelChat.IsOpen);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
            }
        }

        [Fact]
        public void AJoinIsRefusedWhenTheGameIsLockedToAnotherPlayerOrNoLongerHosted()
        {
            Meet(out Instance anna, out Instance bert);
            using (anna)
            using (bert)
            {
                // Anna's game is for Carl only.
                anna.Run(CreateGame);
                anna.Run("set " + Lobby + "/Info/ToggleLock true", "set " + Lobby + "/Info/InputLock Carl");
                string bertScreen = Join(bert);
                string annaScreen = anna.Run("wait 1.5");
                bertScreen += bert.Run("wait 1.5", "show " + Message);
                Assert.Contains(Message + " \"Request denied\"", bertScreen);
                bertScreen = bert.Run("click DialogMessage.BtnOK_Click");

                // Anna leaves her game; Bert's request, sent before his list heard of it, finds none.
                bertScreen += Join(bert);
                annaScreen += anna.Run("click ScreenMultiplayer.ButtonLeaveGame_Click", "wait 1.5", "show " + Lobby);
                bertScreen += bert.Run("wait 1.5", "show " + Message, "show " + Lobby + "/Games");
                Assert.Contains(Message + " \"Request denied\"", bertScreen);
                Assert.DoesNotContain("Games/", bertScreen.Substring(bertScreen.LastIndexOf("Request denied")));
                // Neither went into a game.
                Assert.True(GameGlobal.MultiplayerScreen.gameObject.activeSelf);
                Assert.False(GameGlobal.GameManager.gameObject.activeSelf);
                Assert.Contains(Lobby + "/TextStatus \"STATUS: OK\"", annaScreen);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
            }
        }
    }
}
