/*
 * Runs the scenario editor through Host.Program.Run and checks the printed output along with the
 * static ScenarioData lists it fills. A StepReader feeds the host one line at a time, and Action
 * steps run inside the test between typed lines, so they can read state or set the selection at
 * that exact point. Helper arrays and methods build the steps for each editor dialog, and Run
 * flattens them in order. SelectHex and SelectObject set the GameManager selection that map clicks
 * would otherwise set. The refusal tests collect each printed message-dialog line and compare them
 * in order with the expected messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HexMap;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scenario editor's jobs, run from the start through the host: a new scenario built, saved
    /// and played; a shipped scenario opened and its objects changed; then what the unit editor and
    /// ValidateScenario refuse.
    /// </summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Prefix of the editor dialogs' object paths, used in "set" steps.
        /// </summary>
        private const string EditorDialogs = "MainManager/_scenarioEditorDialogs/";
        private const string Unit = EditorDialogs + "_unitEditorDialog/Panel/";
        /// <summary>
        /// Path of the message dialog's text, used both to show it and to pick refusal lines out of
        /// the output.
        /// </summary>
        private const string Message = "MainManager/_globalDialogs/_messageDialog/ImageBack/TextMessage";

        // From the main menu (its welcome message closed) into the editor on a new scenario of map 1.
        private static readonly string[] NewScenario =
        {
            "click DialogMessage.BtnOK_Click",
            "click ScreenMain.BtnScenarioEditor_Click",
            "click DialogCreateScenario.ButtonNewScenario_Click",
            "wait 1.5",
        };

        // Each test ends in the editor: its scenario's lists, kept in statics, are cleared for the
        // tests that follow, as leaving the editor would.
        public void Dispose()
        {
            // xUnit calls Dispose after each test, so the statics start empty for the next one.
            ScenarioData.ClearLists();
        }

        /// <summary>
        /// Runs the program with these steps as its typed input: a string is a line, an Action runs
        /// in the test when the host reaches it. The map clicks that select objects are not the
        /// editor's (the map's input handling is), so the tests select in their place.
        /// </summary>
        private static string Run(params object[] steps)
        {
            HostRun.NewDataFolder();
            SteamApps.Subscribed = true;
            StringWriter output = new StringWriter();
            // Everything the host prints goes into output, and the whole text is returned for the
            // tests' Contains checks.
            Host.Program.Run(new StepReader(steps), output);
            return output.ToString();
        }

        private sealed class StepReader : TextReader
        {
            /// <summary>
            /// Steps are taken from the front, one per line the host reads.
            /// </summary>
            private readonly Queue<object> _steps;

            public StepReader(object[] steps)
            {
                // Arrays are flattened into their lines, and a lone string or Action stays one
                // step. For example, Run(NewScenario, action, "x") queues 4 + 1 + 1 = 6 steps.
                _steps = new Queue<object>(steps.SelectMany(s => s as string[] ?? new[] { s }));
            }

            public override string ReadLine()
            {
                // Null signals end of input to the host, as TextReader does at the end of a
                // stream.
                if (_steps.Count == 0)
                {
                    return null;
                }
                object step = _steps.Dequeue();
                // The action runs only when the host asks for the next line, so it sees the state
                // left by every earlier step.
                if (step is Action action)
                {
                    action();
                    // The host skips comment lines.
                    return "#";
                }
                // Each step must be a string, a string array (already flattened) or an Action;
                // anything else fails this cast.
                return (string)step;
            }
        }

        // Selects the stacks on a hex, as a click on it would.
        private static Action SelectHex(int col, int row)
        {
            return () =>
            {
                // The object selection is cleared first, so only the stacks are selected, as after
                // a click on a hex.
                GameGlobal.GameManager.SelectedObject = null;
                // Every stack whose hex matches both col and row is selected; on an empty hex the
                // list is empty.
                GameGlobal.GameManager.SelectedStacks = new StackList(ScenarioData.Stacks.Where(s => s.HexCoord.Col == col && s.HexCoord.Row == row).ToList());
            };
        }

        private static Action SelectObject(Func<object> find)
        {
            // find runs when the step is reached, not when it is built, so it can find objects
            // created by earlier steps; SelectObject(() => null) clears the whole selection.
            return () =>
            {
                GameGlobal.GameManager.SelectedStacks = new StackList();
                GameGlobal.GameManager.SelectedObject = find();
            };
        }

        // The unit editor's lines for a new unit: name, group (dropdown index), country, symbol, hex.
        private static string[] NewUnit(string name, int group, UnitCountry country, UnitSymbol symbol, int col, int row)
        {
            // Each unit starts from the New button and the menu's Unit entry, with movement 6 and
            // fuel and ammo 8 fixed. In the first test, group indexes 1 and 2 pick KG A and Bde B,
            // the groups made first and second.
            return new[]
            {
                "click PanelCommand.BtnScenarioNew_Click",
                "click EditorMenu.ButtonUnit_Click",
                "set " + Unit + "UnitName/Input " + name,
                "set " + Unit + "UnitNameShort/Input " + name,
                "set " + Unit + "Group/Dropdown " + group,
                "set " + Unit + "Country/Dropdown " + (int)country,
                "set " + Unit + "Symbol/Dropdown " + (int)symbol,
                "set " + Unit + "MovementFactor/Input 6",
                "set " + Unit + "SupplyFuel/Input 8",
                "set " + Unit + "SupplyAmmo/Input 8",
                "set " + Unit + "HexCol/Input " + col,
                "set " + Unit + "HexRow/Input " + row,
                "click EditorUnit.ButtonSave_Click",
            };
        }

        private static string[] NewGroup(string name, bool isAxis)
        {
            // isAxis is written as "true" or "false" in lowercase for the toggle step.
            return new[]
            {
                "click PanelCommand.BtnScenarioNew_Click",
                "click EditorMenu.ButtonGroup_Click",
                "set " + EditorDialogs + "_groupEditorDialog/Panel/Name/Input " + name,
                "set " + EditorDialogs + "_groupEditorDialog/Panel/FullName/Input " + name + " Group",
                "set " + EditorDialogs + "_groupEditorDialog/Panel/IsAxis/Toggle " + isAxis.ToString().ToLowerInvariant(),
                "click EditorGroup.ButtonSave_Click",
            };
        }

        private static string[] NewObjective(string name, int col, int row)
        {
            return new[]
            {
                "click PanelCommand.BtnScenarioNew_Click",
                "click EditorMenu.ButtonObjective_Click",
                "set " + EditorDialogs + "_objectiveEditorDialog/Panel/ObjectiveName/Input " + name,
                "set " + EditorDialogs + "_objectiveEditorDialog/Panel/HexCol/Input " + col,
                "set " + EditorDialogs + "_objectiveEditorDialog/Panel/HexRow/Input " + row,
                "click EditorObjective.ButtonSave_Click",
            };
        }

        private static string[] NewSupplySource(string name, bool isAxis, int col, int row)
        {
            // Every source made here is an entry source, which the first test counts as two.
            return new[]
            {
                "click PanelCommand.BtnScenarioNew_Click",
                "click EditorMenu.ButtonSupplySource_Click",
                "set " + EditorDialogs + "_supplySourceEditorDialog/Panel/SupplySourceName/Input " + name,
                "set " + EditorDialogs + "_supplySourceEditorDialog/Panel/IsAxis/Toggle " + isAxis.ToString().ToLowerInvariant(),
                "set " + EditorDialogs + "_supplySourceEditorDialog/Panel/IsEntry/Toggle true",
                "set " + EditorDialogs + "_supplySourceEditorDialog/Panel/HexCol/Input " + col,
                "set " + EditorDialogs + "_supplySourceEditorDialog/Panel/HexRow/Input " + row,
                "click EditorSupplySource.ButtonSave_Click",
            };
        }

        // The scenario's settings: its name and two days.
        private static readonly string[] Settings =
        {
            "click PanelCommand.BtnScenarioEdit_Click",
            "set " + EditorDialogs + "_scenarioEditorDialog/Panel/ScenarioName/Input My Battle",
            "set " + EditorDialogs + "_scenarioEditorDialog/Panel/GameStartTime/Input 1941-11-18",
            "set " + EditorDialogs + "_scenarioEditorDialog/Panel/GameEndTime/Input 1941-11-19",
            "click EditorScenario.ButtonSave_Click",
        };

        /// <summary>
        /// Saves under the name "My Battle", prints the confirmation and closes it.
        /// </summary>
        private static readonly string[] SaveAs =
        {
            "click PanelCommand.BtnScenarioSave_Click",
            "set MainManager/_globalDialogs/_panelSaveLoad/InputScenarioName My Battle",
            "click DialogSave.ButtonSave_Click",
            "show " + Message,
            "click DialogMessage.BtnOK_Click",
        };

        [Fact]
        public void ANewScenarioIsBuiltSavedAsCustomScenarioAndPlayed()
        {
            // Written by an Action run right after the new scenario loads, and read after the run
            // ends.
            bool menuShown = false;
            // The groups come before the units that pick them by dropdown index. After the save,
            // the game is left for the scenario list, where the two DownArrow keys reach My
            // Battle, and it is played.
            string screen = Run(
                NewScenario,
                (Action)(() => menuShown = GameGlobal.MenuEditorDialog.gameObject.activeSelf && GameGlobal.State == GameState.ScenarioEditor),
                NewGroup("KG A", true),
                NewGroup("Bde B", false),
                NewUnit("I./Pz.Rgt.5", 1, UnitCountry.Germany, UnitSymbol.Tank, 5, 8),
                NewUnit("3 RTR", 2, UnitCountry.Britain, UnitSymbol.Tank, 20, 8),
                NewObjective("Crossroads", 12, 8),
                NewSupplySource("Axis Supply", true, 1, 8),
                NewSupplySource("Allied Supply", false, 30, 8),
                Settings,
                SaveAs,
                "click PanelView.BtnMenu_Click",
                "click DialogGameMenu.ButtonExit_Click",
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenario_Click",
                "click DialogScenario.ButtonNewScenario_Click",
                "key DownArrow",
                "key DownArrow",
                "show MainManager/_preGame/_scenarioScreen/TextTitle",
                "click ScreenScenario.ButtonPlay_Click",
                "wait 1.5",
                "show MainManager/_inGame/_gameManager/_panelStartDay/TextDay",
                "show MainManager/_inGame/_gameManager/_dynamicFolder");

            // The editor opened on its menu, then each dialog in turn; the scenario was saved.
            Assert.True(menuShown);
            Assert.DoesNotContain("error:", screen);
            Assert.Contains(Message + " \"Game saved.\"", screen);
            string file = Path.Combine(GameGlobal.CustomScenarioFolder, "My Battle.ics");
            string json = File.ReadAllText(file);
            // The file is JSON text and is read back with JsonUtility.
            Assert.StartsWith("{", json);
            ScenarioSave save = JsonUtility.FromJson<ScenarioSave>(json);
            Assert.Equal("My Battle", save.ScenarioName);
            Assert.False(save.IsOriginal);
            Assert.Equal(new[] { "KG A", "Bde B" }, save.Groups.Select(g => g.Name));
            // The unit is listed by name in the first group, the one it picked.
            Assert.Equal(new[] { "I./Pz.Rgt.5" }, save.Groups[0].UnitNames);
            Assert.Equal(new[] { "I./Pz.Rgt.5", "3 RTR" }, save.Units.Select(u => u.UnitName));
            Assert.False(save.Units[1].IsAxis);
            Assert.Equal(20, save.Units[1].Hex.Col);
            Assert.Equal("Crossroads", save.Objectives.Single().ObjectiveName);
            // Both supply sources are stored as entry sources.
            Assert.Equal(2, save.SupplySources.Count(s => s.IsEntry));
            // It shows in the scenario screen after the shipped ones and plays.
            Assert.Contains("_scenarioScreen/TextTitle \"My Battle\"", screen);
            // The two days from the settings, 18 and 19 November, give "DAY 1/2" on the first day.
            Assert.Contains("_panelStartDay/TextDay \"DAY 1/2\"", screen);
            Assert.Contains("_dynamicFolder/_stackTemplate(Clone) Stack at 5,8", screen);
            Assert.Contains("_dynamicFolder/_stackTemplate(Clone) Stack at 20,8", screen);
            Assert.Contains("_dynamicFolder/_objectiveTemplate(Clone) Objective at 12,8", screen);
            // The game is left in battle preparation with the saved scenario loaded.
            Assert.Equal(GameState.BattlePrep, GameGlobal.State);
            Assert.Equal("My Battle", ScenarioData.ScenarioName);
            Assert.Equal(2, ScenarioData.Stacks.Count);
            // The one error: the AI cannot set up its areas, whose map art is not written.
            Assert.All(Engine.Errors, e => Assert.Contains("AIStratManager.Initialize", e.StackTrace));
        }
    
        [Fact]
        public void AShippedScenarioOpensInTheEditorAndItsObjectsAreChangedDuplicatedSplitAndDeleted()
        {
            // Each starts at the opposite of what the asserts expect, so a result the Action never
            // recorded fails the test.
            OrderMode minefieldOrder = OrderMode.None;
            bool splitOffered = true, splitOfferedSelected = false;
            // The Original toggle loads a shipped scenario in place of a new one, and Cancel
            // closes the editor menu so the command panel is used.
            string screen = Run(
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenarioEditor_Click",
                "set MainManager/_globalDialogs/_createScenarioDialog/Panel2/ToggleGroupScenarioType/ToggleOriginal true",
                "click DialogCreateScenario.ButtonLoadScenario_Click",
                "wait 1.5",
                "click EditorMenu.ButtonCancel_Click",
                (Action)(() => splitOffered = GameGlobal.GameManager._panelCommand.BtnScenarioSplit.interactable),
                // The first unit of the two on 6,9 moves to 9,9, weakened.
                SelectHex(6, 9),
                "click PanelCommand.BtnScenarioEdit_Click",
                (Action)(() => splitOfferedSelected = GameGlobal.GameManager._panelCommand.BtnScenarioSplit.interactable),
                "show " + Unit + "UnitName",
                "show " + Unit + "Group",
                "set " + Unit + "Strength/Input 6",
                "set " + Unit + "HexCol/Input 9",
                "set " + Unit + "HexRow/Input 9",
                "click EditorUnit.ButtonSave_Click",
                // A copy of the one left on 6,9 joins it there; the stack then splits in two.
                SelectHex(6, 9),
                "click PanelCommand.BtnScenarioDuplicate_Click",
                "set " + Unit + "UnitName/Input III./Pz.Rgt.8",
                "set " + Unit + "HexCol/Input 6",
                "set " + Unit + "HexRow/Input 9",
                "click EditorUnit.ButtonSave_Click",
                SelectHex(6, 9),
                (Action)(() => Assert.Equal(2, GameGlobal.GameManager.SelectedStacks[0].Units.Count)),
                "click PanelCommand.BtnScenarioSplit_Click",
                // The reconnaissance unit and an objective are deleted.
                SelectHex(21, 6),
                "click PanelCommand.BtnScenarioDelete_Click",
                "click DialogMessage.BtnOK_Click",
                SelectObject(() => ScenarioData.Objectives.Single(o => o.ObjectiveName == "Well")),
                "click PanelCommand.BtnScenarioDelete_Click",
                "click DialogMessage.BtnOK_Click",
                // A group is renamed through its button.
                "click PanelGroups.Btn_RightClick GroupKG 15",
                "set " + EditorDialogs + "_groupEditorDialog/Panel/FullName/Input Kampfgruppe Neumann",
                "click EditorGroup.ButtonSave_Click",
                // An airfield, and an air unit on it.
                "click PanelCommand.BtnScenarioNew_Click",
                "click EditorMenu.ButtonAirfield_Click",
                "set " + EditorDialogs + "_airfieldEditorDialog/Panel/AirfieldName/Input LG North",
                "set " + EditorDialogs + "_airfieldEditorDialog/Panel/HexCol/Input 3",
                "set " + EditorDialogs + "_airfieldEditorDialog/Panel/HexRow/Input 3",
                "click EditorAirfield.ButtonSave_Click",
                SelectObject(() => ScenarioData.Airfields.Single(a => a.AirfieldName == "LG North")),
                "click PanelCommand.BtnScenarioNew_Click",
                "set " + EditorDialogs + "_airUnitEditorDialog/Panel/Model/Dropdown 14",
                "set " + EditorDialogs + "_airUnitEditorDialog/Panel/CombatRadius/Input 30",
                "click EditorAirUnit.ButtonSave_Click",
                // The attacker's starting area gets a fifth corner.
                SelectObject(() => null),
                "click PanelCommand.BtnScenarioEdit_Click",
                "click EditorScenario.ButtonStartingArea_Click",
                "set " + EditorDialogs + "_startingAreasEditorDialog/Panel/HexCol/Input 1",
                "set " + EditorDialogs + "_startingAreasEditorDialog/Panel/HexRow/Input 10",
                "click EditorStartingAreas.ButtonAdd_Click",
                "click EditorStartingAreas.ButtonOK_Click",
                "click EditorScenario.ButtonCancel_Click",
                // The Axis minefield button makes map clicks lay Axis minefields.
                "click PanelCommand.BtnScenarioMinefieldAX_Click",
                (Action)(() => minefieldOrder = GameGlobal.GameManager._orderMode),
                "hex 12 3",
                "show " + Message);

            Assert.DoesNotContain("error:", screen);
            // The command panel follows the selection: Split only with stacks selected.
            Assert.False(splitOffered);
            // Split was disabled with nothing selected and enabled once stacks were selected.
            Assert.True(splitOfferedSelected);
            // The unit first selected on 6,9 is I./Pz.Rgt.8 in KG 15.
            Assert.Contains(Unit + "UnitName/Input [I./Pz.Rgt.8]", screen);
            Assert.Contains(Unit + "Group/Dropdown <KG 15>", screen);
            Assert.Equal(GameState.ScenarioEditor, GameGlobal.State);
            // The opened shipped scenario is no longer marked original.
            Assert.False(ScenarioData.IsOriginal);
            // Moved and weakened, on a stack of its own in its group.
            Unit moved = ScenarioData.Units.Find("I./Pz.Rgt.8");
            Assert.Equal(9, moved.Hex.Col);
            Assert.Equal(6f, moved.StrengthFloat);
            // Moving it alone to a new hex left it as the only unit of its stack.
            Assert.Equal(new[] { moved }, moved.ParentStack.Units);
            Assert.Equal("KG 15", moved.ParentStack.Grp.Name);
            // The copy and the unit it copied: each on its own stack on 6,9 after the split.
            Unit copy = ScenarioData.Units.Find("III./Pz.Rgt.8");
            Assert.Equal(UnitSymbol.Tank, copy.Symbol);
            // Only name and hex were changed on the duplicate, so its symbol and attack factor
            // come from the unit it copied.
            Assert.Equal(5, copy.AttackFactorSoft);
            // The split left the two units on 6,9 in two stacks of one unit each.
            Assert.Equal(2, ScenarioData.Stacks.Count(s => s.HexCoord.Col == 6 && s.HexCoord.Row == 9 && s.Units.Count == 1));
            // One unit added by duplicating and one deleted leaves the count at 17, the shipped
            // count.
            Assert.Equal(17, ScenarioData.Units.Count);
            Assert.Null(ScenarioData.Units.Find("11 Hussars"));
            // Deleting Well leaves the other two objectives in order.
            Assert.Equal(new[] { "Crossroads", "Ridge" }, ScenarioData.Objectives.Select(o => o.ObjectiveName));
            Assert.Equal("Kampfgruppe Neumann", ScenarioData.Groups.Single(g => g.Name == "KG 15").FullName);
            Airfield north = ScenarioData.Airfields.Single(a => a.AirfieldName == "LG North");
            Assert.True(north.IsAxis);
            AirUnit stuka = ScenarioData.AirUnits.Single(a => a.AirfieldId == north.AirfieldId);
            // Dropdown choice 14 gave the air unit this model, and the unit belongs to the new
            // airfield.
            Assert.Equal(AirUnit.Model_Ju87d, stuka.Model);
            // Adding one corner gives the Axis starting area 5.
            Assert.Equal(5, ScenarioData.StartingAreas.Single(a => a.IsAxis).Poly.Count);
            Assert.Equal(OrderMode.BuildMinefieldAX, minefieldOrder);
            // The map click at 12,3 laid an Axis minefield on that hex.
            Assert.True(ScenarioData.Minefields.InHex(HexCoordinates.FromOffsetCoordinates(12, 3)).IsAxis);
            Assert.Empty(Engine.Errors);
        }
    
        // A refused save: the message, closed; the dialog stays open.
        private static string[] Refused(string click)
        {
            // Each refused attempt prints exactly one message, so the collected messages line up
            // one to one with the attempts.
            return new[] { click, "show " + Message, "click DialogMessage.BtnOK_Click" };
        }

        [Fact]
        public void TheUnitEditorRefusesEmptyAndOutOfRangeFieldsThenSavesALaterArrival()
        {
            // The same three steps follow each change, so every save attempt shows what the editor
            // refuses next.
            string[] save = Refused("click EditorUnit.ButtonSave_Click");
            // The fields are filled one at a time, and each save attempt reports the next check
            // that fails. For example, Britain with group 1 (KG 15, an Axis group) is refused for
            // its side, while Morale 75, the top of its range, is accepted.
            string screen = Run(
                "click DialogMessage.BtnOK_Click",
                "click ScreenMain.BtnScenarioEditor_Click",
                "set MainManager/_globalDialogs/_createScenarioDialog/Panel2/ToggleGroupScenarioType/ToggleOriginal true",
                "click DialogCreateScenario.ButtonLoadScenario_Click",
                "wait 1.5",
                "click EditorMenu.ButtonUnit_Click",
                save,
                "set " + Unit + "UnitName/Input 2 RTR", save,
                "set " + Unit + "UnitName/Input I./A.R.75", save,
                "set " + Unit + "UnitNameShort/Input I/75", save,
                "set " + Unit + "Group/Dropdown 1", save,
                "set " + Unit + "Country/Dropdown " + (int)UnitCountry.Britain, save,
                "set " + Unit + "Country/Dropdown " + (int)UnitCountry.Germany, save,
                "set " + Unit + "Symbol/Dropdown " + (int)UnitSymbol.Artillery,
                "set " + Unit + "Strength/Input", save,
                "set " + Unit + "Strength/Input 6", save,
                "set " + Unit + "MovementFactor/Input 4",
                "set " + Unit + "DefenceFactor/Input -1", save,
                "set " + Unit + "DefenceFactor/Input 2", save,
                "set " + Unit + "Firepower/Input 4",
                "set " + Unit + "Range/Input 5",
                "set " + Unit + "Experience/Input 5", save,
                "set " + Unit + "Experience/Input 1", save,
                "set " + Unit + "Morale/Input 75",
                "set " + Unit + "SupplyAmmo/Input 9", save,
                "set " + Unit + "SupplyAmmo/Input 4",
                "set " + Unit + "WithdrawalDate/Input soon", save,
                "set " + Unit + "ActivationDate/Input 1941-11-19",
                "set " + Unit + "WithdrawalDate/Input 1941-11-18", save,
                "set " + Unit + "WithdrawalDate/Input",
                "set " + Unit + "HexCol/Input 500", save,
                "set " + Unit + "HexCol/Input 4",
                "set " + Unit + "HexRow/Input 12",
                "click EditorUnit.ButtonSave_Click",
                "show " + Message);

            Assert.DoesNotContain("error:", screen);
            // Each line starting with the message path is cut to the text after the path and its
            // space, with its quotes stripped; for example, TextMessage "UnitName is not defined"
            // gives UnitName is not defined.
            string[] refusals = screen.Split('\n').Where(l => l.StartsWith(Message)).Select(l => l.Substring(Message.Length + 1).Trim('"')).ToArray();
            Assert.Equal(new[]
            {
                "UnitName is not defined",
                "UnitName is not unique",
                "UnitNameShort is not defined",
                "Group is not defined",
                "Country is not defined",
                "Country must be from the same side as Group",
                "Symbol is not defined",
                "Strength is not defined",
                "MovementFactor is not defined",
                "DefenceFactor must not be negative",
                "Artillery needs Firepower and Range",
                "Experience must be from 1 to 4",
                "Morale must be from 1 to 75",
                "SupplyAmmo must be at most 4",
                "WithdrawalDate must be a date (yyyy-MM-dd)",
                "WithdrawalDate must not be before ActivationDate",
                "Hex Position is not allowed",
            }, refusals);
            // Only the last save made a unit: in KG 15, arriving on the second day.
            Assert.Equal(18, ScenarioData.Units.Count);
            Unit unit = ScenarioData.Units.Find("I./A.R.75");
            Assert.True(unit.IsAxis);
            // Its activation date of 1941-11-19 is after the start, so it begins inactive; the
            // empty withdrawal date was accepted.
            Assert.Equal(UnitState.Inactive, unit.State);
            Assert.Equal("KG 15", unit.ParentStack.Grp.Name);
            Assert.Equal(4, unit.Hex.Col);
            // The dialog closes only after the successful save; after a refused save it stays
            // open.
            Assert.False(GameGlobal.UnitEditorDialog.gameObject.activeSelf);
        }

        [Fact]
        public void SavingRefusesAScenarioThatCannotBePlayed()
        {
            // The command panel's Save checks the whole scenario before any save dialog opens.
            string[] save = Refused("click PanelCommand.BtnScenarioSave_Click");
            // Each save attempt follows one change and is refused by the next check that fails.
            // For example, borders from column 2 to 15 leave 3 RTR on column 20 outside; widening
            // to 40 lets it in, and Ridge on 12,8 then clashes with Crossroads.
            string screen = Run(
                NewScenario,
                "click EditorMenu.ButtonCancel_Click",
                save,
                Settings, save,
                NewObjective("Crossroads", 12, 8), save,
                NewSupplySource("Axis Supply", true, 1, 8), save,
                NewSupplySource("Allied Supply", false, 30, 8), save,
                NewGroup("KG A", true),
                NewGroup("Bde B", false), save,
                NewUnit("I./Pz.Rgt.5", 1, UnitCountry.Germany, UnitSymbol.Tank, 5, 8), save,
                NewUnit("3 RTR", 2, UnitCountry.Britain, UnitSymbol.Tank, 20, 8),
                NewGroup("KG C", true), save,
                SelectObject(() => null),
                "click PanelGroups.Btn_RightClick GroupKG C",
                "click EditorGroup.ButtonDelete_Click",
                "click DialogMessage.BtnOK_Click",
                // The map's borders leave the Allied unit outside.
                "click PanelCommand.BtnScenarioEdit_Click",
                "set " + EditorDialogs + "_scenarioEditorDialog/Panel2/Border1Col/Input 2",
                "set " + EditorDialogs + "_scenarioEditorDialog/Panel2/Border1Row/Input 30",
                "set " + EditorDialogs + "_scenarioEditorDialog/Panel2/Border2Col/Input 15",
                "set " + EditorDialogs + "_scenarioEditorDialog/Panel2/Border2Row/Input 5",
                "click EditorScenario.ButtonSave_Click", save,
                "click PanelCommand.BtnScenarioEdit_Click",
                "set " + EditorDialogs + "_scenarioEditorDialog/Panel2/Border2Col/Input 40",
                "click EditorScenario.ButtonSave_Click",
                NewObjective("Ridge", 12, 8), save,
                SelectObject(() => ScenarioData.Objectives.Single(o => o.ObjectiveName == "Ridge")),
                "click PanelCommand.BtnScenarioDelete_Click",
                "click DialogMessage.BtnOK_Click",
                // A box that no stack holds, as a scenario file may bring.
                (Action)(() => Box.Create(1, 1, 10, 8, true, false)), save);

            Assert.DoesNotContain("error:", screen);
            // Refusal lines are extracted as in the unit editor test and checked in the order the
            // attempts were made.
            string[] refusals = screen.Split('\n').Where(l => l.StartsWith(Message)).Select(l => l.Substring(Message.Length + 1).Trim('"')).ToArray();
            Assert.Equal(new[]
            {
                "Error: GameEndTime must be after GameStartTime",
                "Error: Scenario must have at least one Objective",
                "Error: Scenario must have one AXIS Primary SupplySource",
                "Error: Scenario must have one ALLIED Primary SupplySource",
                "Error: AXIS has no Groups",
                "Error: AXIS has no Units",
                "Error: ALLIED has no Units",
                "Error: Group has no Stacks: KG C",
                "Error: Unit outside area borders: 3 RTR",
                "Error: Two Objectives on same hex: 12, 8",
                "Error: Box is unoccupied: (10, 8)",
            }, refusals);
            // The save dialog never opened, and nothing was written.
            Assert.False(GameGlobal.SaveLoadDialog.gameObject.activeSelf);
            // The fresh data folder from Run holds no custom scenario, so nothing was written.
            Assert.Empty(Directory.GetFiles(GameGlobal.CustomScenarioFolder, "*.ics"));
        }
    }
}
