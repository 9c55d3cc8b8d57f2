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
    }
}
