/*
 * Starts the program with HostRun.Start on a fresh data folder, once with true and once with false
 * as the first argument, and checks the printed screen and the files left behind. The first test
 * starts twice on the same folder, so the second start reads the options the first one saved.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void OwnerReachesTheMainMenuAndTheWelcomeShowsOnce()
        {
            string folder = HostRun.NewDataFolder();

            string screen = HostRun.Start(true, "show MainManager");

            Assert.False(Engine.QuitRequested);
            Assert.Contains("TextVersion \"v.", screen);
            Assert.Contains("TextCopyright \"©", screen);
            Assert.Contains("Welcome to", screen);
            Assert.True(Directory.Exists(Path.Combine(folder, "SavedGames")));
            Assert.True(Directory.Exists(Path.Combine(folder, "CustomScenarios", "ScenarioMaps")));
            Assert.False(JsonUtility.FromJson<GameOptionsSave>(File.ReadAllText(Path.Combine(folder, "GameOptions.json"))).showWelcomeMessage_Main);

            // No new data folder is made here, so this start reads the GameOptions.json written
            // above, where the welcome flag is already false.
            string second = HostRun.Start(true, "show MainManager");

            Assert.Contains("TextVersion \"v.", second);
            Assert.Empty(Engine.Errors);
            Assert.DoesNotContain("Welcome to", second);
        }

        [Fact]
        public void NonOwnerQuitsInTheFirstFrame()
        {
            HostRun.NewDataFolder();

            string screen = HostRun.Start(false, "show MainManager");

            Assert.True(Engine.QuitRequested);
            // A frame count of 1 shows the quit was asked for during the first frame, which is why
            // nothing was printed.
            Assert.Equal(1, Time.frameCount);
            Assert.Equal("", screen);
        }
    }
}
