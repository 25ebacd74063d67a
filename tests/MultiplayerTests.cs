using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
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

        // Bert picks the first open game in his list, refreshes the list, and asks to join it.
        private static string Join(Instance bert)
        {
            string games = bert.Run("wait 1", "show " + Lobby + "/Games");
            string item = Regex.Match(games, "Content/[0-9]+/ItemText").Value;
            return games + bert.Run("point " + Lobby + "/Games/ScrollView/Viewport/" + item, "click ScreenMultiplayer.ButtonRefresh_Click", "wait 0.5",
                "click ScreenMultiplayer.ButtonJoinGame_Click");
        }

        // Anna hosts the shipped scenario as Axis, Bert joins; both load it and start the first day.
        private static void StartBattle(out Instance anna, out Instance bert)
        {
            Meet(out anna, out bert);
            anna.Run(CreateGame);
            Join(bert);
            anna.Run("wait 1.5");
            bert.Run("wait 2.5", "click PanelStartDay.ButtonStart_Click");
            anna.Run("click PanelStartDay.ButtonStart_Click", "wait 0.5");
            bert.Run("wait 0.5");
            Assert.Equal(GameState.Battle, GameGlobal.State);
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
                Assert.Empty(anna.Errors().Concat(bert.Errors()));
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
                // The one error on each side: the AI cannot set up its areas, whose map art is not written.
                Assert.All(anna.Errors().Concat(bert.Errors()), e => Assert.Contains("AIStratManager.Initialize", e));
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
            StartBattle(out Instance anna, out Instance bert);
            using (anna)
            using (bert)
            {
                // Bert splits one of his stacks as the split buttons split the selection: the order goes
                // to Anna's game.
                Stack stack = ScenarioData.Stacks.First(s => !s.IsAxis && s.Units.Count > 1);
                string hex = "Stack at " + stack.HexCoord.Col + "," + stack.HexCoord.Row;
                int stacks = ScenarioData.Stacks.Count;
                PanelCommand.SplitStack(new StackList { stack });
                bert.Run("wait 0.1");
                Assert.Equal(stacks, ScenarioData.Stacks.Count);
                string annaScreen = anna.Run("wait 1", "show " + InGame + "/_dynamicFolder");
                string bertScreen = bert.Run("wait 1", "show " + InGame + "/_dynamicFolder");

                // Anna's game split it, and the split came back to Bert: both see the same stacks.
                Assert.Equal(2, Stacks(annaScreen).Count(x => x == hex));
                Assert.Equal(Stacks(annaScreen), Stacks(bertScreen));
                Assert.Equal(stacks + 1, ScenarioData.Stacks.Count);
                Assert.Single(stack.Units);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
                // The one error on each side: the AI cannot set up its areas, whose map art is not written.
                Assert.All(anna.Errors().Concat(bert.Errors()), e => Assert.Contains("AIStratManager.Initialize", e));
            }
        }

        [Fact]
        public void AChatLineInTheBattleReachesTheOpponent()
        {
            StartBattle(out Instance anna, out Instance bert);
            using (anna)
            using (bert)
            {
                string annaScreen = anna.Run(
                    "key Tab",
                    "set " + InGame + "/_panelChat/Chat/Input good luck",
                    "key Return click PanelChat.ChatInput_OnEndEdit good luck",
                    "show " + InGame + "/_panelChat");
                string bertScreen = bert.Run("wait 0.1", "show " + InGame + "/_panelChat");

                // Anna's line is in her open chat; Bert's closed chat shows it in the message strip.
                Assert.Matches("_panelChat/Chat/.*/ItemText \"\\[Anna\\] good luck\"", annaScreen);
                Assert.Contains(InGame + "/_panelChat/Chat/Input []", annaScreen);
                Assert.Contains(InGame + "/_panelChat/Message/Text \"[Anna] good luck\"", bertScreen);
                Assert.False(GameGlobal.GameManager._panelChat.IsOpen);
                Assert.DoesNotContain("error:", annaScreen + bertScreen);
                // The one error on each side: the AI cannot set up its areas, whose map art is not written.
                Assert.All(anna.Errors().Concat(bert.Errors()), e => Assert.Contains("AIStratManager.Initialize", e));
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
                Assert.Empty(anna.Errors().Concat(bert.Errors()));
            }
        }

        // The next packet waiting for this user: its message type, its body's start, its bytes.
        private static byte[] ReadPacket(out NetworkMessageType type, out int index)
        {
            Assert.True(SteamNetworking.IsP2PPacketAvailable(out uint size));
            byte[] buffer = new byte[size];
            Assert.True(SteamNetworking.ReadP2PPacket(buffer, size, out uint read, out CSteamID sender));
            Assert.Equal(SteamUser.GetSteamID(), sender);
            index = 0;
            type = NetworkMessage.Read_NetworkMessageType(ref index, buffer);
            return buffer;
        }

        [Fact]
        public void TheMessageRecordsReadBackAsWritten()
        {
            Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N")));
            CSteamID me = SteamUser.GetSteamID();
            GameGlobal.TimeMode = TimeModeType.WeGo;

            // A status is its type byte alone.
            NetworkMessage.Send(me, NetworkMessageType.Status_StartDayClicked);
            byte[] status = ReadPacket(out NetworkMessageType statusType, out int statusIndex);
            Assert.Equal(NetworkMessageType.Status_StartDayClicked, statusType);
            Assert.Single(status);

            // The scenario travels as JSON inside the setup record, accents and all.
            string scenario = "{\"ScenarioName\":\"Désert \\\"Crossroads\\\"\",\"Units\":[1,2]}";
            NetworkMessage.Send_SetupData(me, scenario);
            byte[] setup = ReadPacket(out NetworkMessageType setupType, out int setupIndex);
            Message_SetupData setupData = NetworkMessage.GetMessageObject<Message_SetupData>(setup, setupIndex);
            Assert.Equal(NetworkMessageType.Status_SetupData, setupType);
            Assert.Equal(scenario, setupData.JsonScenario);
            Assert.Equal(TimeModeType.WeGo, setupData.TimeMode);

            // An order: the stack, the target hex, the path and each switch.
            Message_OrderMove order = new Message_OrderMove
            {
                StackId = 7,
                Hex = HexMap.HexCoordinates.FromOffsetCoordinates(12, 5),
                MovePath = new System.Collections.Generic.List<UnityEngine.Vector3> { new UnityEngine.Vector3(1.5f, -2f, 0f), new UnityEngine.Vector3(3f, 4.25f, 0f) },
                RoadMove = true,
                MoveToPlanned = true
            };
            NetworkMessage.SendDataObject(me, NetworkMessageType.Command_OrderMove, order);
            byte[] move = ReadPacket(out NetworkMessageType moveType, out int moveIndex);
            Message_OrderMove moveData = NetworkMessage.GetMessageObject<Message_OrderMove>(move, moveIndex);
            Assert.Equal(NetworkMessageType.Command_OrderMove, moveType);
            Assert.Equal(7, moveData.StackId);
            Assert.Equal(12, moveData.Hex.Col);
            Assert.Equal(5, moveData.Hex.Row);
            Assert.Equal(order.MovePath, moveData.MovePath);
            Assert.Equal(new[] { false, false, true, false, false, true },
                new[] { moveData.DropFromFormation, moveData.CheckExistingOrder, moveData.RoadMove, moveData.MoveNonJoined, moveData.OverrideBypass, moveData.MoveToPlanned });
            Assert.False(SteamNetworking.IsP2PPacketAvailable(out uint _));
        }

        [Fact]
        public void TheDataCycleRecordsReadBackAsWritten()
        {
            Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N")));
            GameGlobal.Multiplayer_OpponentID = SteamUser.GetSteamID();
            GameGlobal.MultiplayerDataList.Clear();

            // Nothing queued: nothing is sent.
            NetworkData.SendDataCycle();
            Assert.False(SteamNetworking.IsP2PPacketAvailable(out uint _));

            DateTime time = new DateTime(1941, 11, 18, 10, 31, 17);
            ScenarioData.GameTime = time;
            GameGlobal.GameTimeElapsed = 12345.5f;
            ScenarioData.ScoreAX = 12;
            ScenarioData.ScoreAL = 7;
            ScenarioData.StrengthLossBrit_Tank = 3;
            GameGlobal.MultiplayerDataList.Add(new DataItem(NetworkMessageType.Data_ScenarioDataFrequent, 0, null, 0));
            // A box that is gone still has its delete record sent, by its id.
            GameGlobal.MultiplayerDataList.Add(new DataItem(NetworkMessageType.Data_BoxDelete, 41, null, 0));
            NetworkData.SendDataCycle();
            Assert.Empty(GameGlobal.MultiplayerDataList);

            byte[] cycle = ReadPacket(out NetworkMessageType type, out int index);
            Assert.Equal(NetworkMessageType.LongDataStream, type);
            // Each record: its type byte, its length, its JSON.
            Assert.Equal(NetworkMessageType.Data_ScenarioDataFrequent, (NetworkMessageType)cycle[index]);
            int first = index + 1;
            int length = NetworkData.GetMessageLength(ref first, cycle);
            int second = first + length;
            Assert.Equal(NetworkMessageType.Data_BoxDelete, (NetworkMessageType)cycle[second]);
            second++;
            int secondLength = NetworkData.GetMessageLength(ref second, cycle);
            Assert.Equal(41, UnityEngine.JsonUtility.FromJson<Data_Id>(System.Text.Encoding.ASCII.GetString(cycle, second, secondLength)).Id);
            Assert.Equal(cycle.Length, second + secondLength);

            // Read back, the records put the values in place again.
            ScenarioData.GameTime = time.AddHours(3);
            GameGlobal.GameTimeElapsed = 0;
            ScenarioData.ScoreAX = 0;
            ScenarioData.ScoreAL = 0;
            ScenarioData.StrengthLossBrit_Tank = 0;
            NetworkData.ReadDataCycle(index, cycle);
            Assert.Equal(time, ScenarioData.GameTime);
            Assert.Equal(12345.5f, GameGlobal.GameTimeElapsed);
            Assert.Equal(12, ScenarioData.ScoreAX);
            Assert.Equal(7, ScenarioData.ScoreAL);
            Assert.Equal(3, ScenarioData.StrengthLossBrit_Tank);
        }
    }
}
