using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bravelio.Player;
using Xunit;

// The engine stand-in, like Unity, is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bravelio.Tests.Jobs
{
    /// <summary>
    /// A test plays the game as a user does: it starts the player on a progress file of its own,
    /// types commands and reads what the player prints.
    /// </summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "bravelio-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        protected Session session;
        protected string startOutput;

        protected PlayerTest()
        {
            start();
        }

        public void Dispose()
        {
            File.Delete(prefsPath);
        }

        /// <summary>Types one command; gives back what the player printed.</summary>
        protected string Do(string inCommand)
        {
            return session.Execute(inCommand);
        }

        protected string Screen()
        {
            return Do("screen");
        }

        /// <summary>Quits the game and starts it again on the same progress file.</summary>
        protected void Restart()
        {
            Do("quit");
            start();
        }

        private void start()
        {
            session = Session.Start(prefsPath);
            startOutput = session.TakeOutput();
        }

        /// <summary>The screen line that shows inText (quoted), or null.</summary>
        protected string Line(string inScreen, string inText)
        {
            return inScreen.Split('\n').FirstOrDefault(l => l.Contains("\"" + inText + "\""));
        }

        /// <summary>Clicks the thing on the screen that shows inText, at the X Y the screen gives for it.</summary>
        protected string Click(string inText)
        {
            string line = Line(Screen(), inText);
            Assert.True(line != null, "nothing shows \"" + inText + "\" on the screen:\n" + Screen());
            Match at = Regex.Match(line, @" at (-?[\d.]+) (-?[\d.]+)");
            return Do("click " + at.Groups[1].Value + " " + at.Groups[2].Value);
        }
    }
}
