/*
 * Checks the game's validate command: over the shipped data it must report every test and no
 * problems, and once a unit body points at an atlas path that does not exist, its report must name
 * that path.
 */
using System;
using System.Linq;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class DataTests : PlayerTest
    {
        [Fact]
        public void EveryTestOfTheGameOverTheShippedDataFindsNothing()
        {
            // The number of concrete ITest classes in that assembly, less one, is the count
            // validate must report.
            int tests = typeof(ITest).Assembly.GetTypes().Count(t => typeof(ITest).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract) - 1;
            Assert.Equal("validate: " + tests + " tests, 0 problems", Do("validate").Trim());
            // A mistake: validate takes no word; nothing is run.
            Assert.DoesNotContain("validate:", Do("validate all"));
        }

        [Fact]
        public void ValidateFindsAUnitBodyInNoAtlas()
        {
            RestartOnData(xml => xml.Replace("body src=\"images/units/cod/mercenary\"", "body src=\"images/units/cod/nowhere\""));

            string found = Do("validate");
            Assert.Contains("images/units/cod/nowhere", found);
            Assert.DoesNotMatch("validate: \\d+ tests, 0 problems", found);
        }
    }
}
