using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HexMap;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's orders on the map, given through the host: clicks on hexes, the command
    /// panel's buttons and the hotkeys. The battle is a custom copy of the shipped scenario with
    /// the allowances, minefields, a bridge, a second Axis airfield with a third air unit, and two
    /// Allied units near the Axis lines. The AI does not act in these battles.
    /// </summary>
    public class OrdersTests : IDisposable
    {
        // The battle's lists are static: the next test (e.g. a main-menu one) must not find its
        // stacks, whose objects the next start destroys.
        public void Dispose()
        {
            ScenarioData.ClearLists();
        }

        private const string InGame = "MainManager/_inGame/_gameManager";
        private const string AirUnitButton = InGame + "/_panelInfo/PanelAirfield/AirUnitButton";

        // From the main menu to the custom scenario's battle preparation (it follows the shipped
        // scenario in the list).
        private static readonly string[] NewGame =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnScenario_Click",
            "click DialogScenario.ButtonNewScenario_Click",
            "key DownArrow",
            "key DownArrow",
            "click ScreenScenario.ButtonPlay_Click",
            "wait 1.5",
        };

        // Starts the day with the clock stopped.
        private static readonly string[] StartDayPaused = { "click PanelStartDay.ButtonStart_Click", "key P", "wait 0.1" };

        [Fact]
        public void BattlePrepPlacesWithinTheAllowancesAndSetsUpTheStacks()
        {
            string screen = Start(null,
                "show " + InGame + "/_panelCommand/PanelBattlePrep/ButtonMinefield/Available",
                "click PanelCommand.BtnPrepMinefield_Click",
                // An enemy minefield takes the one initial removal; the one own minefield goes
                // down, comes back up, goes down elsewhere; nothing is left for a third.
                "hex 12 11", "hex 13 6", "hex 5 6", "hex 5 6", "hex 14 6", "hex 5 7", "hex 5 8",
                "click PanelCommand.BtnPrepBox_Click",
                // A box goes over an own stack only, and back to the allowance when taken away.
                "hex 5 9", "hex 7 11", "hex 6 9", "hex 7 11", "hex 6 9",
                "click PanelCommand.BtnPrepSupply_Click",
                "hex 3 12", "hex 3 13", "hex 1 10",
                // Right click ends the placements; then it places the selected stack in its area.
                "hex 3 13 right", "hex 3 13",
                "hex 8 13", "hex 8 12 right", "hex 14 12 right",
                "hex 6 9", "click PanelCommand.BtnPrepSplit_Click",
                "hex 6 9", "show " + InGame + "/_panelInfo/PanelUnit/Header/TextUnitName",
                "click PanelCommand.BtnPrepHQ_Click");

            Assert.Contains("ButtonMinefield/Available \"1\"", screen);
            Assert.Equal(new[] { "13,6 AL", "5,7 AX", "8,11 AL" }, ScenarioData.Minefields.Select(x => Hex(x.Hex) + (x.IsAxis ? " AX" : " AL")).OrderBy(x => x));
            Assert.Equal(new[] { "6,9" }, ScenarioData.Boxes.Select(x => Hex(x.Hex)));
            Assert.Equal(new[] { "1,10", "28,10", "3,12" }, ScenarioData.SupplySources.Select(x => Hex(x.Hex)).OrderBy(x => x));
            Assert.Equal(0, ScenarioData.AvailableMinefieldAX + ScenarioData.InitialMinefieldRemovalsAX + ScenarioData.AvailableBoxAX + ScenarioData.AvailableSupplyDumpAX);
            // The stack stands in its new hex; outside the starting area it may not.
            Assert.Empty(Stacks(8, 13));
            Assert.Single(Stacks(8, 12));
            // The split made two stacks; the second click on the hex picked the other one, which
            // became its group's HQ.
            Assert.Equal(2, Stacks(6, 9).Count);
            Assert.Contains("TextUnitName \"II./Pz.Rgt.8\"", screen);
            Assert.Equal("II./Pz.Rgt.8", Stacks(6, 9)[0].Grp.HQUnit.UnitName);
            AssertNoErrors(screen);
        }

        [Fact]
        public void SelectionInspectsTheMapAndTheSelectedStacksMoveHaltAndTakeUnitOrders()
        {
            List<string> marked = new List<string>();
            string screen = Start(RiverAt9_13, Concat(StartDayPaused, new[]
            {
                "hex 15 10", "show " + InGame + "/_panelInfo/PanelObjective", "#hook",
                "hex 1 10", "show " + InGame + "/_panelInfo/PanelSupplySource", "#hook",
                "click PanelGroups.Btn_Click GroupKG 15", "show " + InGame + "/_panelInfo/PanelGroup", "#hook",
                // The river is refused; the stack then moves for 10 s at x256 and halts.
                "hex 8 14", "hex 9 13 right", "hex 12 14 right",
                "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click",
                "key P", "wait 10", "key Backspace", "key P", "wait 0.1",
                "hex 6 9", "key S", "click PanelCommand.BtnUnitFireMode_Click", "click PanelCommand.BtnUnitDetach_Click",
                "click PanelMinimap.BtnDefaultFireMode_Click",
                // The second click picks the other half of the split; it fights the Hussars first.
                "hex 6 9", "hex 7 9 right",
                "show " + InGame + "/_panelNotification",
            }), () => marked.Add(string.Join(" ", ScenarioData.Objectives.Where(x => x.IsSelected).Select(x => x.ObjectiveName)
                .Concat(ScenarioData.SupplySources.Where(x => x.IsSelected).Select(x => Hex(x.Hex))))));

            // The selected objective or supply source is marked until the selection moves on.
            Assert.Equal(new[] { "Crossroads", "1,10", "" }, marked);
            Assert.Contains("PanelObjective/TextObjective \"Crossroads\"", screen);
            Assert.Contains("PanelSupplySource/TextSupplySource \"<u>Axis Supply\"", screen);
            Assert.Contains("PanelGroup/TextGroup \"Kampfgruppe 15. Pz.Div.\"", screen);
            // Moved off its hex towards the east, then halted.
            Stack infantry = ScenarioData.GetUnitStack("II./61 Fanteria");
            Assert.True(infantry.HexCoord.Col > 8);
            Assert.Empty(infantry.MovePathHex);
            Stack first = ScenarioData.GetUnitStack("I./Pz.Rgt.8");
            Stack second = ScenarioData.GetUnitStack("II./Pz.Rgt.8");
            Assert.NotSame(first, second);
            Assert.Equal(FireModeType.FireAlways, first.Units[0].FireMode);
            Assert.True(first.Units[0].IsDetached);
            Assert.Equal(FireModeType.FireActive, ScenarioData.DefaultFireModeAX);
            Assert.Contains("Default Fire Mode: FIRE ACTIVE", screen);
            Assert.Equal("11 Hussars", second.DesignatedTarget.Units[0].UnitName);
            AssertNoErrors(screen);
        }

        [Fact]
        public void StrikesAirMissionsAndEngineersCarryOutTheirOrdersAsTheClockRuns()
        {
            bool reconSeen = false;
            bool ferried = false;
            string screen = Start(RiverAt9_13, Concat(StartDayPaused, new[]
            {
                // The Italian guns reach 4 hexes: the riflemen are out of range; the German guns
                // reach them.
                "hex 5 14", "click PanelCommand.BtnUnitArtillery_Click", "hex 9 10", "hex 5 14 right",
                "hex 4 10", "key A", "hex 9 10",
                "hex 7 11", "click PanelCommand.BtnUnitMinefield_Click", "hex 8 11",
                "hex 8 14", "click PanelCommand.BtnUnitBridge_Click", "hex 8 15",
                "hex 8 13", "click PanelCommand.BtnUnitBridge_Click", "hex 9 12", "hex 9 13",
                // The Stukas strike the riflemen (an unseen stack is refused).
                "click PanelAirfields.Btn_Click Airfield1",
                "set " + AirUnitButton + "1 true", "click PanelInfo.Tgl_Click " + AirUnitButton + "1",
                "key S", "hex 22 14", "hex 9 10",
                // The recon is sent, called back before it takes off, and sent again.
                "click PanelAirfields.Btn_Click Airfield1",
                "set " + AirUnitButton + "3 true", "click PanelInfo.Tgl_Click " + AirUnitButton + "3",
                "key R", "hex 22 14",
                "click PanelAirfields.Btn_Click Airfield1",
                "set " + AirUnitButton + "3 true", "click PanelInfo.Tgl_Click " + AirUnitButton + "3",
                "click PanelCommand.BtnAirCancel_Click",
                "key R", "hex 22 14",
                // The other Stukas move to the northern airfield.
                "click PanelAirfields.Btn_Click Airfield1",
                "set " + AirUnitButton + "2 true", "click PanelInfo.Tgl_Click " + AirUnitButton + "2",
                "key T", "hex 3 4",
                "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click", "click PanelView.BtnPlus_Click",
                "key P", "wait 10", "#hook", "wait 10", "#hook", "wait 10", "#hook", "wait 10", "#hook", "wait 10", "#hook", "wait 10", "#hook", "wait 10", "#hook",
                // The event log.
                "click PanelMinimap.BtnNotification_Click", "show " + InGame + "/_panelNotification",
            }), () =>
            {
                reconSeen |= ScenarioData.GetUnitStack("65 A/Tk Regt").VisibleToEnemy;
                // The enemy may take the northern airfield later in the day.
                ferried |= ScenarioData.AirUnits.Find("I./St.G.1").AirfieldId == 3;
            });

            Assert.Equal(3, ScenarioData.Units.Find("I./46 Artiglieria").ArtilleryStrikeAvailable);
            Assert.Equal(2, ScenarioData.Units.Find("I./A.R.33").ArtilleryStrikeAvailable);
            Unit riflemen = ScenarioData.Units.Find("1 KRRC");
            Assert.True(riflemen.StrengthFloat < 8);
            Assert.True(riflemen.Morale < 100);
            Assert.Null(ScenarioData.Minefields.InHex(HexCoordinates.FromOffsetCoordinates(8, 11)));
            Assert.Null(ScenarioData.Bridges.InHex(8, 15));
            Assert.True(ScenarioData.Bridges.InHex(9, 13).IsActive);
            Assert.Null(ScenarioData.Bridges.InHex(9, 12));
            Assert.True(reconSeen);
            Assert.True(ferried);
            Assert.Equal(2, ScenarioData.AirUnits.Find("Ricognizione 1").AvailableMissions);
            Assert.Contains("MINEFIELD CLEARED", screen);
            Assert.Contains("BRIDGE REMOVED", screen);
            Assert.Contains("BRIDGE BUILT", screen);
            AssertNoErrors(screen);
        }

        [Fact]
        public void OrdersWaitWhileAWeGoTurnRunsAndTheViewControlsChangeTheView()
        {
            Vector3 cameraBefore = Vector3.zero;
            string screen = Start(null, Concat(StartDayPaused, new[]
            {
                "click PanelView.BtnTimeMode_Click", "click PanelView.BtnMinus_Click", "click PanelView.BtnMinus_Click", "key Return",
                // In the turn: no move, split or artillery order is taken.
                "hex 8 14", "hex 12 14 right",
                "hex 6 9", "key S", "click PanelCommand.BtnUnitSplit_Click",
                "hex 4 10", "key A", "hex 9 10",
                "wait 30",
                // Between turns the orders are taken again.
                "hex 8 14", "hex 12 14 right",
                "key F2", "key F4", "key F3",
                "click PanelMinimap.BtnHexGrid_Click", "click PanelMinimap.BtnModelCounter_Click",
                "show " + InGame + "/_panelNotification",
                // The mouse away from the screen's edges, which scroll too (the stand-in's screen
                // is the world, and the map lies left and below its origin).
                "hex 150 100", "wait 2", "#hook", "key PageUp", "key RightArrow", "wait 2",
            }), () => cameraBefore = GameGlobal.CameraController.transform.position);

            Assert.False(ScenarioData.WeGoTurnActive);
            Assert.Equal(2, ScenarioData.GetUnitStack("I./Pz.Rgt.8").Units.Count);
            Assert.Null(ScenarioData.Units.Find("I./A.R.33").ArtilleryTargetName);
            Assert.Equal(3, ScenarioData.Units.Find("I./A.R.33").ArtilleryStrikeAvailable);
            Assert.NotEmpty(ScenarioData.GetUnitStack("II./61 Fanteria").MovePathHex);
            Assert.True(GameGlobal.GameManager.ShowSupplies && GameGlobal.GameManager.HideAllUnits && GameGlobal.GameManager.HideRoutedUnits);
            Assert.Contains("Hex Grid: ", screen);
            Assert.Contains("Unit View: COUNTERS", screen);
            Assert.Equal(4, GameGlobal.CameraController.CurrentZoomLevel);
            Assert.True(GameGlobal.CameraController.transform.position.x > cameraBefore.x);
            AssertNoErrors(screen);
        }

        [Fact]
        public void CtrlClickAddsAStackToTheSelectionAndShiftRightClickMovesItByRoad()
        {
            string screen = Start(null, Concat(StartDayPaused, new[]
            {
                "hex 7 11", "hold LeftControl", "hex 8 13", "release LeftControl",
                "hold LeftShift", "hex 12 12 right", "release LeftShift",
            }));

            Assert.Equal(new[] { "7,11", "8,13" }, GameGlobal.GameManager.SelectedStacks.Select(x => Hex(x.HexCoord)).OrderBy(x => x));
            Assert.Equal(AIFormationType.Road, Assert.Single(ScenarioData.Formations).TypeOfFormation);
            AssertNoErrors(screen);
        }

        // ---- the battle and its hooks ----

        // Makes the hex 9,13 a river (not passable; a bridge may span it): the map art is not
        // written, so the host's land is all clear.
        private static void RiverAt9_13()
        {
            GameGlobal.LandMap.SetTileAt(9, 13, new HexTile { name = "River" }, false);
            GameGlobal.InitMapsPathfinders();
        }

        private static string Start(Action afterLoad, params string[] lines)
        {
            return Start(afterLoad, lines, null);
        }

        // Runs the battle; afterLoad runs once the battle is loaded, hook at the line "#hook".
        private static string Start(Action afterLoad, string[] lines, Action hook)
        {
            string folder = HostRun.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(folder, "CustomScenarios"));
            File.WriteAllText(Path.Combine(folder, "CustomScenarios", "Test Crossroads.ics"), TestScenario());

            List<string> all = new List<string>(NewGame);
            all.Add("#load");
            all.AddRange(lines);
            return HostRun.Start(true, line => (line == "#load" ? afterLoad : line == "#hook" ? hook : null)?.Invoke(), all.ToArray());
        }

        private static string TestScenario()
        {
            string json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Scenarios", "Desert Crossroads.ics"));
            json = json.Replace("{\n", "{\n" +
                "\"InitialMinefieldRemovalsAX\": 1, \"AvailableSupplyDumpAX\": 1, \"AvailableBoxAX\": 1, \"AvailableBridgeAX\": 1,\n" +
                "\"DailyBridgeActionsAX\": 3, \"CurrentBridgeActionsAX\": 3, \"CurrentMineRemovalsAX\": 2,\n" +
                "\"Minefields\": [\n" +
                "{ \"MinefieldId\": 1, \"Map\": 1, \"Hex\": { \"Col\": 12, \"Row\": 11 }, \"IsAxis\": false, \"StatePercent\": 100 },\n" +
                "{ \"MinefieldId\": 2, \"Map\": 1, \"Hex\": { \"Col\": 8, \"Row\": 11 }, \"IsAxis\": false, \"StatePercent\": 100 },\n" +
                "{ \"MinefieldId\": 3, \"Map\": 1, \"Hex\": { \"Col\": 13, \"Row\": 6 }, \"IsAxis\": false, \"StatePercent\": 100 } ],\n" +
                "\"Bridges\": [ { \"BridgeId\": 1, \"Map\": 1, \"Hex\": { \"Col\": 8, \"Row\": 15 }, \"IsAxis\": true, \"StatePercent\": 100 } ],\n");
            json = json.Replace("\"Airfields\": [", "\"Airfields\": [\n" +
                "{ \"AirfieldId\": 3, \"AirfieldName\": \"LG North\", \"IsAxis\": true, \"IsEntry\": false, \"Hex\": { \"Col\": 3, \"Row\": 4 } },");
            json = json.Replace("\"AirUnits\": [", "\"AirUnits\": [\n" +
                "{ \"AirUnitId\": 5, \"AirUnitName\": \"I./St.G.2\", \"Model\": \"Ju.87b\", \"AirfieldId\": 1, \"IsAxis\": true, \"Country\": 1, \"TypeOfUnit\": 0, " +
                "\"Firepower\": 4, \"CombatRadius\": 40, \"State\": 0, \"AirMissionId\": -1, \"AvailableMissions\": 3, \"ReadyInSeconds\": 0 },");
            // The riflemen and the Hussars come up to the Axis lines.
            json = json.Replace("\"Hex\": { \"Col\": 22, \"Row\": 10 }", "\"Hex\": { \"Col\": 9, \"Row\": 10 }");
            json = json.Replace("\"Hex\": { \"Col\": 21, \"Row\": 6 }", "\"Hex\": { \"Col\": 7, \"Row\": 9 }");
            return json;
        }

        private static void AssertNoErrors(string screen)
        {
            Assert.DoesNotContain("error:", screen);
            Assert.Empty(Engine.Errors);
        }

        private static string[] Concat(string[] first, string[] second)
        {
            return first.Concat(second).ToArray();
        }

        private static StackList Stacks(int col, int row)
        {
            return GameGlobal.GetStacksInHex(HexCoordinates.FromOffsetCoordinates(col, row)) ?? new StackList();
        }

        private static string Hex(HexCoordinates hex)
        {
            return hex.Col + "," + hex.Row;
        }
    }
}
