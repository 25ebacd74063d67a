/*
 * Each test drives the program through HostRun with typed lines, in a new data folder, so every
 * test begins with the welcome message and no saved options. It then checks the printed screen
 * text, the engine's error list, the game's static state and the GameOptions.json written to that
 * folder. Several tests start the program twice in the same folder, to show that what the first
 * run saved is what the second run reads back.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main menu's jobs, run from the start through the host: options, credits, manual and quit;
    /// then the options' rules.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Scene path of the options dialog; "set" and "show" lines add a panel path after it.
        /// </summary>
        private const string Options = "MainManager/_globalDialogs/_optionsDialog/";

        // The first start in a new data folder shows the welcome message; the first line closes it.
        private static string Start(params string[] lines)
        {
            // One slot longer than the caller's lines, so that the welcome's OK click goes first
            // and a call with three lines runs four.
            string[] all = new string[lines.Length + 1];
            all[0] = "click DialogMessage.BtnOK_Click";
            lines.CopyTo(all, 1);
            return HostRun.Start(true, all);
        }

        /// <summary>
        /// Reads the options file the last run left in the folder; it throws if no run has written
        /// it there.
        /// </summary>
        private static GameOptionsSave Saved(string folder)
        {
            return JsonUtility.FromJson<GameOptionsSave>(File.ReadAllText(Path.Combine(folder, "GameOptions.json")));
        }

        /// <summary>
        /// Reads one mixer parameter in decibels, the unit the volume sliders are turned into.
        /// </summary>
        private static float MixerDecibels(string name)
        {
            GameGlobal.Mixer.GetFloat(name, out float value);
            return value;
        }

        [Fact]
        public void OptionsAreAppliedSavedAndReadBackOnTheNextStart()
        {
            // The second start below uses the same GAME_DATA_DIR, so it loads this run's save.
            string folder = HostRun.NewDataFolder();

            string output = Start(
                "click ScreenMain.BtnOptions_Click",
                "click DialogOptions.ButtonQualityPrevious_Click",
                "click DialogOptions.ButtonResolutionPrevious_Click",
                "set " + Options + "PanelMisc/Volume/SliderMasterVolume 0.5",
                "set " + Options + "PanelMisc/Volume/SliderEffectsVolume 0.1",
                "set " + Options + "PanelMisc/Misc/ToggleUIScale/ToggleUIScale5 true",
                "set " + Options + "PanelMisc/Misc/ToggleCustomLog false",
                "click DialogOptions.ButtonNotifications_Click",
                "set " + Options + "PanelNotifications/Unit/UnitRouted true",
                "set " + Options + "PanelNotifications/Misc/Unlock false",
                "click DialogOptions.ButtonApply_Click");

            Assert.DoesNotContain("error", output);
            Assert.Empty(Engine.Errors);
            Assert.False(GameGlobal.OptionsDialog.gameObject.activeSelf);
            // Slider values become decibels as 20·log10(v): 0.5 gives about -6.02 and 0.1 gives
            // -20. UI scale toggle 5 gives a UIScale of 2.
            Assert.Equal(-6.02f, MixerDecibels("VolumeMaster"), 2);
            Assert.Equal(-20f, MixerDecibels("VolumeSFX"), 2);
            Assert.Equal(2f, GameGlobal.UIScale);
            GameOptionsSave saved = Saved(folder);
            // One step back on quality and on resolution from the values the run started with
            // gives 4 and 1600 x 900. The next start shows these as "Very High" and "1600 x 900".
            Assert.Equal(4, saved.qualityLevel);
            Assert.Equal(1600, saved.resWidth);
            Assert.Equal(900, saved.resHeight);
            Assert.Equal(0.5f, saved.masterVolume, 3);
            Assert.Equal(0.1f, saved.effectsVolume, 3);
            // The music slider was not touched, so 0.8 is the shipped default, the same value
            // DefaultsAreRestored reads back.
            Assert.Equal(0.8f, saved.musicVolume, 3);
            Assert.Equal(5, saved.uiScaleLevel);
            Assert.False(saved.customLogActive);
            Assert.True(saved.notificationActive_UnitRouted);
            Assert.False(saved.notificationActive_Unlock);

            // No OK click is added here: the welcome was closed and saved by the first run, and
            // the next assertion checks that it does not come back.
            string screen = HostRun.Start(true, "click ScreenMain.BtnOptions_Click", "show " + Options + "PanelMisc");

            Assert.DoesNotContain("Welcome to", screen);
            Assert.Contains("TextQuality \"Very High\"", screen);
            Assert.Contains("TextResolution \"1600 x 900\"", screen);
            Assert.Contains("ToggleUIScale5 [x]", screen);
            Assert.Contains("ToggleUIScale3 [ ]", screen);
            Assert.Contains("ToggleCustomLog [ ]", screen);
            // The mixer already holds the saved volume when the program starts, before any Apply.
            Assert.Equal(-6.02f, MixerDecibels("VolumeMaster"), 2);
            Assert.True(GameGlobal.NotificationActive_UnitRouted);
        }

        [Fact]
        public void AnEngineErrorReachesTheDebugLogWhileTheOptionIsOn()
        {
            HostRun.NewDataFolder();
            int errors = 0;

            // Each "#" line runs this callback. ++errors counts up before the text is built, so
            // the first "#" logs "Supply line cut 1" while the log is on, and the second, after
            // Apply, logs "Supply line cut 2".
            HostRun.Start(true, line => Debug.LogError("Supply line cut " + ++errors),
                "click DialogMessage.BtnOK_Click",
                "#",
                "click ScreenMain.BtnOptions_Click",
                "set " + Options + "PanelMisc/Misc/ToggleCustomLog false",
                "click DialogOptions.ButtonApply_Click",
                "#");

            // The debug log is on at the first start; switched off, it hides its folder's link and logs no more.
            string log = File.ReadAllText(DialogOptions.CustomLogPath);
            // Shows the form in which the log file writes an engine error.
            Assert.Contains("GlobalExceptionHandler: type=Error , condition=Supply line cut 1 ,", log);
            Assert.DoesNotContain("Supply line cut 2", log);
            Assert.False(GameGlobal.OptionsDialog.transform.Find("PanelMisc/Misc/LinkCustomLog").gameObject.activeSelf);
        }

        [Fact]
        public void CreditsOpenAndEscapeClosesThem()
        {
            HostRun.NewDataFolder();

            Start("click ScreenMain.BtnCredits_Click");
            Assert.True(GameGlobal.CreditsDialog.gameObject.activeSelf);

            // The welcome was closed in the first run, so the credits click can be the first typed
            // line here.
            HostRun.Start(true, "click ScreenMain.BtnCredits_Click", "key Escape");
            Assert.False(GameGlobal.CreditsDialog.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ManualOpensTheManualsPath()
        {
            HostRun.NewDataFolder();
            // The manual opens through a printed "OpenURL:" line, so the console is captured for
            // the time of the run.
            StringWriter console = new StringWriter();
            TextWriter standardOut = Console.Out;
            Console.SetOut(console);
            try
            {
                Start("click ScreenMain.BtnManual_Click");
            }
            finally
            {
                // Restored in finally, so that a run that throws does not leave later tests
                // writing into this buffer.
                Console.SetOut(standardOut);
            }

            Assert.Contains("OpenURL: " + GameGlobal.GameManualPath, console.ToString());
            // Opening the manual does not end the program.
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void QuitAsksThenSavesTheOptionsAndEndsAndCancelKeepsItRunning()
        {
            string folder = HostRun.NewDataFolder();
            // File.WriteAllText does not create folders, and nothing has run yet to create this
            // one.
            Directory.CreateDirectory(folder);
            // Saved options without the welcome (so nothing saves at start) and with a combat bar setting.
            string original = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "GameOptionsOriginal.json"));
            File.WriteAllText(Path.Combine(folder, "GameOptions.json"),
                original.Replace("\"showWelcomeMessage_Main\": true", "\"showWelcomeMessage_Main\": false, \"showCombatBar\": 3"));

            // The first show catches the quit question, and the second shows the main screen after
            // Cancel. The last show comes after OK has ended the program, so it prints nothing.
            // Split then gives two pieces, which means one TextVersion line.
            string screen = HostRun.Start(true,
                "click ScreenMain.BtnQuit_Click",
                "show MainManager/_globalDialogs",
                "click DialogMessage.BtnCancel_Click",
                "show MainManager/_preGame/_mainScreen",
                "click ScreenMain.BtnQuit_Click",
                "click DialogMessage.BtnOK_Click",
                "show MainManager/_preGame/_mainScreen");

            Assert.True(Engine.QuitRequested);
            Assert.Contains("TextMessage \"Do you want to quit the game?\"", screen);
            // The main screen shows after cancel; the program has ended before the last show.
            Assert.Equal(2, screen.Split("_mainScreen/TextVersion").Length);
            // The shipped file holds no hotkeys, so these come from the save on quitting.
            GameOptionsSave saved = Saved(folder);
            // PageDown is not in the file that was loaded; quitting wrote it. The combat bar value
            // of 3, which was loaded, is written back unchanged.
            Assert.Equal("PageDown", saved.hotkey_ZoomIn);
            Assert.Equal(3, saved.showCombatBar);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TakenHotkeyIsRefusedAndAFreeOneIsTaken()
        {
            string folder = HostRun.NewDataFolder();

            // Escape ends the first Pause capture with P still set. The ZoomIn click then ends the
            // second one. PageUp belongs to ZoomOut, so it is refused with a message. After OK the
            // ZoomIn capture is still open, so Z is taken.
            string screen = Start(
                "click ScreenMain.BtnOptions_Click",
                "click DialogOptions.ButtonHotkeys_Click",
                // Escape, or another row, ends a capture with the key it had.
                "click DialogOptions.Hotkey_Click Time.Pause",
                "key Escape",
                "click DialogOptions.Hotkey_Click Time.Pause",
                "click DialogOptions.Hotkey_Click Camera.ZoomIn",
                "key PageUp",
                "show MainManager/_globalDialogs/_messageDialog",
                "click DialogMessage.BtnOK_Click",
                "key Z",
                "show " + Options + "PanelHotkeys/Camera",
                "click DialogOptions.ButtonApply_Click");

            Assert.Contains("TextMessage \"That key is already used\"", screen);
            Assert.Contains("Camera/ZoomIn/Value \"Z\"", screen);
            Assert.Contains("Camera/ZoomOut/Value \"PageUp\"", screen);
            Assert.Equal("Z", Saved(folder).hotkey_ZoomIn);
            Assert.Equal("PageUp", Saved(folder).hotkey_ZoomOut);
            Assert.Equal("P", Saved(folder).hotkey_Pause);
            // Apply also sets the hotkey in the game's running state, not only in the file.
            Assert.Equal("Z", GameGlobal.Hotkey_ZoomIn);
        }

        [Fact]
        public void DefaultsAreRestored()
        {
            string folder = HostRun.NewDataFolder();
            Start(
                "click ScreenMain.BtnOptions_Click",
                "set " + Options + "PanelMisc/Volume/SliderMusicVolume 0.2",
                "click DialogOptions.SliderScrollSpeed_ValueChanged 7",
                "click DialogOptions.ButtonHotkeys_Click",
                "click DialogOptions.Hotkey_Click Time.Pause",
                "key K",
                "click DialogOptions.ButtonApply_Click");
            Assert.Equal("K", Saved(folder).hotkey_Pause);
            Assert.Equal(7f, Saved(folder).scrollSpeed);

            // The dialog's default buttons put back one hotkey and the scroll values.
            HostRun.Start(true,
                "click ScreenMain.BtnOptions_Click",
                "click DialogOptions.ButtonScrollDefault_Click",
                "click DialogOptions.ButtonDefaultHotkey_Click Time.Pause",
                "click DialogOptions.ButtonApply_Click");
            // The default buttons reset only the Pause hotkey and the scroll speed; the music
            // volume of 0.2 set by the first run stays.
            Assert.Equal("P", Saved(folder).hotkey_Pause);
            Assert.Equal(4f, Saved(folder).scrollSpeed);
            Assert.Equal(0.2f, Saved(folder).musicVolume, 3);

            // Without the saved file, the next start takes the shipped GameOptionsOriginal.json again.
            File.Delete(Path.Combine(folder, "GameOptions.json"));
            // No OK click is added, because the deleted save brings the welcome back. "show
            // MainManager" prints it while it is still open.
            string screen = HostRun.Start(true, "show MainManager");
            Assert.Contains("Welcome to", screen);
            // The shipped music volume 0.8 gives 20·log10(0.8), about -1.94 dB.
            Assert.Equal(20f * Mathf.Log10(0.8f), MixerDecibels("VolumeMusic"), 2);
            // This start wrote the shipped values to a new GameOptions.json, so the file can be
            // read again.
            Assert.Equal(0.8f, Saved(folder).musicVolume, 3);
            Assert.Equal(1f, GameGlobal.UIScale);
        }
    }
}
