using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bravelio.Player;
using UnityEngine;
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
        /// <summary>
        /// Each test instance gets its own progress file, named with a fresh GUID.
        /// </summary>
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "bravelio-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        protected Session session;
        protected string startOutput;
        private string shippedData;

        protected PlayerTest()
        {
            // xUnit builds a new instance for each test, so each test starts its own session.
            start();
        }

        public void Dispose()
        {
            File.Delete(prefsPath);
            // Set only after RestartOnData. The copied data is deleted and the shipped path is put
            // back.
            if (shippedData != null)
            {
                Directory.Delete(Host.ResourcesPath, true);
                Host.ResourcesPath = shippedData;
            }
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

        /// <summary>Quits the game and starts it again on a copy of the shipped data whose game XML inEdit changed.</summary>
        protected void RestartOnData(Func<string, string> inEdit)
        {
            Do("quit");
            // The shipped path is kept so that Dispose can restore it.
            shippedData = Host.ResourcesPath;
            Host.ResourcesPath = Path.Combine(Path.GetTempPath(), "bravelio-data-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(shippedData, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Host.ResourcesPath, Path.GetRelativePath(shippedData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string game = Path.Combine(Host.ResourcesPath, "data", "game.xml");
            File.WriteAllText(game, inEdit(File.ReadAllText(game)));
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
            // Matching with the quotes finds only a line showing exactly that text, so "50" does
            // not match "150".
            return inScreen.Split('\n').FirstOrDefault(l => l.Contains("\"" + inText + "\""));
        }

        /// <summary>The first screen line that holds inPart anywhere; fails if none does.</summary>
        protected static string LineWith(string inScreen, string inPart)
        {
            string line = inScreen.Split('\n').FirstOrDefault(l => l.Contains(inPart));
            Assert.True(line != null, "no line holds \"" + inPart + "\" on the screen:\n" + inScreen);
            return line;
        }

        /// <summary>Clicks the thing on the screen that shows inText, at the X Y the screen gives for it.</summary>
        protected string Click(string inText)
        {
            string line = Line(Screen(), inText);
            Assert.True(line != null, "nothing shows \"" + inText + "\" on the screen:\n" + Screen());
            return ClickAt(line);
        }

        /// <summary>Clicks the thing whose screen line holds inPart (for objects that show no text of their own).</summary>
        protected string ClickOn(string inPart)
        {
            return ClickAt(LineWith(Screen(), inPart));
        }

        /// <summary>Clicks at the X Y a screen line gives.</summary>
        protected string ClickAt(string inLine)
        {
            // Coordinates may be negative or decimal, and are passed on as printed.
            Match at = Regex.Match(inLine, @" at (-?[\d.]+) (-?[\d.]+)");
            return Do("click " + at.Groups[1].Value + " " + at.Groups[2].Value);
        }

        /// <summary>Waits (inStep seconds at a time, up to inSeconds) until the screen shows what inDone looks for; gives that screen.</summary>
        protected string WaitFor(Func<string, bool> inDone, float inSeconds, float inStep = 1)
        {
            // The bound is inclusive. For example, 8 seconds in steps of 0.5 gives 17 looks.
            for (float t = 0; t <= inSeconds; t += inStep)
            {
                string screen = Screen();
                if (inDone(screen))
                {
                    return screen;
                }
                // InvariantCulture keeps a decimal point in the command, such as "wait 0.5",
                // whatever the current culture.
                Do("wait " + inStep.ToString(CultureInfo.InvariantCulture));
            }
            throw new Xunit.Sdk.XunitException("not seen:\n" + Screen());
        }

        /// <summary>The units of a side ("own" or "enemy") on the battle screen, from left to right.</summary>
        protected static List<(string Kind, int Hp, int X)> Units(string inScreen, string inSide)
        {
            // For example, "Soldier 45hp x-120" gives ("Soldier", 45, -120). Health may be
            // negative for a dying unit.
            return Regex.Matches(LineWith(inScreen, inSide + ": "), @"(\w+) (-?\d+)hp x(-?\d+)")
                .Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))).ToList();
        }
    }
}
