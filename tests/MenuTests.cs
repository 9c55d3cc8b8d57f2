/*
 * Tests the menus by clicking labels and reading the screen text: options, exit, choosing armies
 * and levels, starting over, and spending stars on unit upgrades and skill shells. Progress is
 * written straight into Cache before the menus are opened, and Restart shows which choices
 * persist. rank fills the first army's level ranks in order from level 1, and openLevels goes from
 * the main menu to that army's levels.
 */
using Bravelio.Enums;
using Bravelio.Utils;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class MenuTests : PlayerTest
    {
        [Fact]
        public void OptionsSwitchTheSoundAndTheLanguageAndKeepThemAfterARestart()
        {
            // Sound starts on, so the button offers Sound off; after switching, the button reads
            // Sound on and English stays selected.
            Click("Options");
            Assert.NotNull(Line(Screen(), "Sound off"));
            Click("Sound off");
            Click("Back");
            Click("Options");
            Assert.NotNull(Line(Screen(), "Sound on"));
            Assert.Contains("(selected)", Line(Screen(), "English"));

            // Picking Russian moves the selection and relabels the screen at once, the sound
            // button included.
            Click("Русский");
            string options = Screen();
            Assert.Contains("(selected)", Line(options, "Русский"));
            Assert.DoesNotContain("(selected)", Line(options, "English"));
            Assert.NotNull(Line(options, "Включить звук"));
            Click("Назад");
            // After Restart the main menu, the armies menu and the options are still in Russian,
            // and the sound label is the one shown before the restart, so both settings were kept.
            Restart();

            Assert.NotNull(Line(Screen(), "Играть"));
            Click("Играть");
            Assert.NotNull(Line(Screen(), "Назад"));
            Click("Назад");
            Click("Настройки");
            Assert.NotNull(Line(Screen(), "Включить звук"));
        }

        [Fact]
        public void ExitAsksNoGoesBackYesEnds()
        {
            // Escape on the main menu opens the exit menu, and No goes back.
            Do("key escape");
            Assert.StartsWith("scene ExitMenu", Screen());
            Assert.NotNull(Line(Screen(), "Do you really want to exit?"));
            Click("No");
            Assert.StartsWith("scene MainMenu", Screen());

            Click("Exit");
            Click("Yes");
            // Yes ends the session.
            Assert.True(session.Ended);
        }

        [Fact]
        public void ArmiesShowNamesAndMedalsLockedOnesDoNotRespond()
        {
            // Three levels of the first army ranked Major, Captain and Lieutenant.
            rank(Rank.Major, Rank.Captain, Rank.Lieutenant);
            Click("Play");
            string armies = Screen();
            // The army's row shows the lieutenant medal, the lowest of the three ranks.
            Assert.EndsWith("(medal lieutenant)", Line(armies, "Red Alert"));
            Assert.Contains("(disabled)", Line(armies, "Call of Duty"));

            // Clicking the disabled army leaves the armies menu as it was.
            Click("Call of Duty");
            Assert.StartsWith("scene ArmiesMenu", Screen());
            Click("Red Alert");
            Assert.StartsWith("scene LevelsMenu", Screen());
            // Escape leaves the levels menu, and Back then leaves the armies menu for the main
            // menu.
            Do("key escape");
            Click("Back");
            Assert.StartsWith("scene MainMenu", Screen());
        }

        [Fact]
        public void LevelsOpenTheDoneOnesAndTheNextAndStartTheChosenOne()
        {
            // With two levels ranked, those two show their rank and medal, level 3 is open as the
            // next one, and level 4 is disabled.
            rank(Rank.Major, Rank.Captain);
            openLevels();
            string levels = Screen();
            Assert.Contains("\"Major\" at", LineWith(levels, "level 1 "));
            Assert.EndsWith("(medal major)", LineWith(levels, "level 1 "));
            Assert.Contains("\"Captain\"", LineWith(levels, "level 2 "));
            Assert.DoesNotContain("disabled", LineWith(levels, "level 3 "));
            Assert.Contains("(disabled)", LineWith(levels, "level 4 "));

            // Clicking the disabled level 4 stays on the levels menu.
            ClickOn("level 4 ");
            Assert.StartsWith("scene LevelsMenu", Screen());
            Click("Upgrade");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            Click("Back");
            Click("Back");
            Assert.StartsWith("scene ArmiesMenu", Screen());
            // Leaving the levels menu clears the current army.
            Assert.Null(PlayerInfo.Instance.CurrentArmy);

            Click("Red Alert");
            ClickOn("level 3 ");
            Assert.Contains("battle: level 3,", Screen());
        }

        [Fact]
        public void RetryClearsTheArmysRanksUpgradesAndShellsOnlyOnYes()
        {
            // Two levels at Major and 10 stars; the soldier upgrade and the artillery shells then
            // take 3 each.
            rank(Rank.Major, Rank.Major);
            Cache.Instance.ChangeXP(10);
            openLevels();
            Click("Upgrade");
            ClickOn("UpgradeButton Soldier");
            Click("Buy");
            ClickOn("SkillUpgradeButton Artillery");
            Click("Buy");
            Click("Back");

            Click("Start over");
            Assert.NotNull(Line(Screen(), "Start the campaign over? Progress will be lost."));
            // No keeps everything: the medal, the soldier at two stars and the 20 shells.
            Click("No");
            Assert.Contains("(medal major)", LineWith(Screen(), "level 2 "));
            Click("Upgrade");
            Assert.Contains("Soldier stars 2 ", Screen());
            Assert.Contains("Artillery \"You have 20\"", Screen());
            Click("Back");

            Click("Start over");
            // Yes resets the army: only level 1 is open, the soldier is back to one star and the
            // shells to 0.
            Click("Yes");
            string levels = Screen();
            Assert.StartsWith("scene LevelsMenu", levels);
            Assert.DoesNotContain("disabled", LineWith(levels, "level 1 "));
            Assert.Contains("(disabled)", LineWith(levels, "level 2 "));
            Click("Upgrade");
            string upgrade = Screen();
            Assert.Contains("Soldier stars 1 ", upgrade);
            Assert.Contains("Artillery \"You have 0\"", upgrade);
        }

        [Fact]
        public void BuyingAUnitUpgradeSpendsStarsAndIsKept()
        {
            // Five stars, shown as 5 when the soldier is chosen, against an upgrade price of 3.
            Cache.Instance.ChangeXP(5);
            openLevels();
            Click("Upgrade");
            Assert.Contains("Soldier stars 1 ", Screen());
            ClickOn("UpgradeButton Soldier");
            string chosen = Screen();
            foreach (string text in new[] { "Rifleman", "Level 2", "Attack: +3 | Health: +30", "5" })
            {
                Assert.NotNull(Line(chosen, text));
            }
            Assert.Contains("text \"3\"", chosen);
            // Buying leaves 2 stars, which cannot pay for Level 3, so Buy is disabled and a second
            // click changes nothing.
            Click("Buy");
            string bought = Screen();
            Assert.Contains("Soldier stars 2 ", bought);
            Assert.NotNull(Line(bought, "Level 3"));
            Assert.NotNull(Line(bought, "2"));
            Assert.Contains("(disabled)", Line(bought, "Buy"));
            Click("Buy");
            Assert.Contains("Soldier stars 2 ", Screen());

            // The bought upgrade survives Restart.
            Restart();
            openLevels();
            Click("Upgrade");
            Assert.Contains("Soldier stars 2 ", Screen());
            // Six more stars, 8 in all, pay for the last upgrade; at three stars the soldier is at
            // the top and Buy stays disabled.
            Cache.Instance.ChangeXP(6);
            ClickOn("UpgradeButton Soldier");
            Click("Buy");
            string top = Screen();
            Assert.Contains("Soldier stars 3 ", top);
            Assert.Contains("(disabled)", Line(top, "Buy"));
        }

        [Fact]
        public void BuyingSkillShellsAddsTwentyShownOnTheButtonAndKept()
        {
            // Four stars; Rage is disabled, and clicking it only shows the menu's hint.
            Cache.Instance.ChangeXP(4);
            openLevels();
            Click("Upgrade");
            Assert.Contains("(disabled)", LineWith(Screen(), "SkillUpgradeButton Rage"));
            ClickOn("SkillUpgradeButton Rage");
            Assert.NotNull(Line(Screen(), "Choose a unit to upgrade or a skill to buy shells for. Stars are won in battle."));

            ClickOn("SkillUpgradeButton Artillery");
            string chosen = Screen();
            foreach (string text in new[] { "Artillery", "3", "You have 0", "Shells rain down around | the chosen spot." })
            {
                Assert.NotNull(Line(chosen, text));
            }
            // Shells cost 3 and come in twenties: 4 - 3 leaves 1, too little for another, so Buy
            // is disabled.
            Click("Buy");
            string bought = Screen();
            Assert.NotNull(Line(bought, "You have 20"));
            Assert.Contains("Artillery \"You have 20\" \"+20\"", bought);
            Assert.NotNull(Line(bought, "1"));
            Assert.Contains("(disabled)", Line(bought, "Buy"));

            // The shells survive Restart.
            Restart();
            openLevels();
            Click("Upgrade");
            Assert.Contains("Artillery \"You have 20\"", Screen());
        }

        [Fact]
        public void AfterNextLevelTheUpgradeMenuPlaysTheNextLevelWithTheBoughtShells()
        {
            openLevels();
            ClickOn("level 1 ");
            Click("Start");
            // Buys a soldier every 3 s, for up to 80 rounds, until the win popup's Next level
            // shows.
            for (int i = 0; i < 80 && Line(Screen(), "Next level") == null; i++)
            {
                ClickOn("PurchaseButton Soldier");
                Do("wait 3");
            }
            Click("Next level");
            string upgrade = Screen();
            Assert.StartsWith("scene UpgradeMenu", upgrade);
            Assert.NotNull(Line(upgrade, "Back"));
            // The stars won pay for artillery shells, and Play in the upgrade menu opens level 2
            // with all 20 shells on its skill button.
            ClickOn("SkillUpgradeButton Artillery");
            Click("Buy");

            Click("Play");
            string battle = Screen();
            Assert.Contains("battle: level 2,", battle);
            Assert.Contains("SkillButton Artillery \"20\"", battle);
        }

        [Fact]
        public void TheNextArmyOpensOnlyWhenEveryLevelOfTheOneBeforeHasARank()
        {
            // Four Major ranks are not enough; ranking the fifth level opens the second army,
            // whose level 2 is still disabled, while the army after it stays locked.
            rank(Rank.Major, Rank.Major, Rank.Major, Rank.Major);
            Click("Play");
            Assert.Contains("(disabled)", Line(Screen(), "Call of Duty"));
            Click("Back");

            Cache.Instance.SetLevelRank(Army.RedAlert, 4, Rank.Major);
            Click("Play");
            string armies = Screen();
            Assert.EndsWith("(medal major)", Line(armies, "Red Alert"));
            Assert.DoesNotContain("disabled", Line(armies, "Call of Duty"));
            Assert.Contains("(disabled)", Line(armies, "Jhikhad Army"));
            Click("Call of Duty");
            Assert.Contains("(disabled)", LineWith(Screen(), "level 2 "));
        }

        #region Helpers

        // Red Alert's levels done with these ranks, as battles leave them.
        private static void rank(params Rank[] inRanks)
        {
            for (int i = 0; i < inRanks.Length; i++)
            {
                Cache.Instance.SetLevelRank(Army.RedAlert, i, inRanks[i]);
            }
        }

        private void openLevels()
        {
            Click("Play");
            Click("Red Alert");
        }

        #endregion
    }
}
