using System;
using System.IO;
using System.Linq;
using Bravelio.Player;
using UnityEngine;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class DataTests : PlayerTest
    {
        [Fact]
        public void EveryTestOfTheGameOverTheShippedDataFindsNothing()
        {
            int tests = typeof(ITest).Assembly.GetTypes().Count(t => typeof(ITest).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract) - 1;
            Assert.Equal("validate: " + tests + " tests, 0 problems", Do("validate").Trim());
            // A mistake: validate takes no word; nothing is run.
            Assert.DoesNotContain("validate:", Do("validate all"));
        }

        [Fact]
        public void ValidateFindsAUnitBodyInNoAtlas()
        {
            string original = Host.ResourcesPath;
            string copy = Path.Combine(Path.GetTempPath(), "bravelio-data-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (string file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(copy, Path.GetRelativePath(original, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                string game = Path.Combine(copy, "data", "game.xml");
                File.WriteAllText(game, File.ReadAllText(game).Replace("body src=\"images/units/cod/mercenary\"", "body src=\"images/units/cod/nowhere\""));
                Host.ResourcesPath = copy;
                session = Session.Start(prefsPath);

                string found = Do("validate");
                Assert.Contains("images/units/cod/nowhere", found);
                Assert.DoesNotMatch("validate: \\d+ tests, 0 problems", found);
            }
            finally
            {
                Host.ResourcesPath = original;
                Directory.Delete(copy, true);
            }
        }
    }
}
