/*
 * Checks that the game starts to the main menu and that Play opens the armies, and that the game
 * data is read correctly while the current culture writes decimals with a comma.
 */
using System.Globalization;
using Bravelio.Enums;
using Bravelio.Utils;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class StartTests : PlayerTest
    {
        [Fact]
        public void TheGameStartsToTheMainMenuAndPlayOpensTheArmies()
        {
            string menu = Screen();
            Assert.StartsWith("scene MainMenu", menu);
            foreach (string button in new[] { "Play", "Options", "Exit" })
            {
                Assert.NotNull(Line(menu, button));
            }

            Click("Play");

            string armies = Screen();
            Assert.StartsWith("scene ArmiesMenu", armies);
            foreach (string army in new[] { "Red Alert", "Call of Duty", "Jhikhad Army" })
            {
                Assert.NotNull(Line(armies, army));
            }
        }

        [Fact]
        public void TheGameReadsItsDataUnderACultureWithADecimalComma()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // French formatting uses a comma as the decimal separator, so a culture-bound
                // parse of a value like "0.5" would misread it; the culture is set before the
                // restart so the game reads its data under it.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                for (int level = 0; level < 3; level++)
                {
                    // Levels 0 to 2 are done so that level 4 is open.
                    Cache.Instance.SetLevelRank(Army.RedAlert, level, Rank.Major);
                }
                Restart();
                Click("Play");
                Click("Red Alert");
                ClickOn("LevelButton level 4 ");
                Click("Start");
                // The hedgehog stands at half the way (pos="0.5") between the bases.
                Assert.Contains("blockers: Hadgehog x960", Screen());
            }
            finally
            {
                // Restored in finally so the following tests run under the culture they started
                // with.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
