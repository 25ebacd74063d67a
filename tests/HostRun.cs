using System;
using System.IO;
using Steamworks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program through the host, in a data folder of the test's own, and returns what the
    /// screen printed. The engine and the game keep static state, so tests run one at a time.
    /// </summary>
    public static class HostRun
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
            return folder;
        }

        /// <summary>
        /// Runs the program with these lines as its typed input. Only a test sets the Steam stand-in
        /// to subscribed.
        /// </summary>
        public static string Start(bool subscribed, params string[] lines)
        {
            return Start(subscribed, (Action<string>)null, lines);
        }

        /// <summary>
        /// As Start; onComment is called with each comment line ("#...") as the host reads it, so
        /// that the test acts, or notes the game's state, at that point of the run.
        /// </summary>
        public static string Start(bool subscribed, Action<string> onComment, params string[] lines)
        {
            SteamApps.Subscribed = subscribed;
            // A program starts with no scenario loaded; in one test process a battle's lists outlive its run.
            ScenarioData.ClearLists();
            StringWriter output = new StringWriter();
            Host.Program.Run(new CommentHook(string.Join("\n", lines), onComment), output);
            return output.ToString();
        }

        private sealed class CommentHook : StringReader
        {
            private readonly Action<string> _onComment;

            public CommentHook(string text, Action<string> onComment) : base(text)
            {
                _onComment = onComment;
            }

            public override string ReadLine()
            {
                string line = base.ReadLine();
                if (line != null && line.StartsWith("#") && _onComment != null)
                {
                    _onComment(line);
                }
                return line;
            }
        }
    }
}
