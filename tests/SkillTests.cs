/*
 * Plays battles through the player's text screen to check what each skill visibly does and the
 * rules every skill button shares. Most tests call battle, which seeds the progress file with
 * finished levels and 20 shells of the chosen skills, restarts and enters a level. Then
 * waitForEnemy takes a snapshot of a target, ClickOn selects the skill and clickWorld turns a
 * world x into a screen click using the camera x the screen prints. Results are read from the
 * "effects:", "own:", "enemy:" and "blockers:" lines, and harmed compares the leftmost enemy with
 * the earlier snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Bravelio.Enums;
using Bravelio.Utils;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    /// <summary>The eight skills in battle, and what is common to all: selecting, the tip, a shell spent and kept, reload, cancel.</summary>
    public class SkillTests : PlayerTest
    {
        /// <summary>
        /// Kept with its quotes, because the screen prints texts quoted; its presence on a screen
        /// tells whether the tip is showing.
        /// </summary>
        private const string TIP = "\"Tap the battlefield to use it\"";

        #region Jobs

        [Fact]
        public void ArtilleryShellsBoughtWithStarsFallOnTheEnemyAndOneIsSpentAndKept()
        {
            // The stars are set before the restart so the game starts with them and the Buy below
            // can be paid; afterwards the menu reads "You have 20".
            Cache.Instance.IncreaseStars(5);
            Restart();
            Click("Play");
            Click("Red Alert");
            Click("Upgrade");
            ClickOn("SkillUpgradeButton Artillery");
            Click("Buy");
            Assert.Contains("text \"You have 20\"", Screen());
            Click("Back");
            ClickOn("LevelButton level 1 ");
            Click("Start");
            // The shells bought in the menu carry into the battle, so the skill button shows 20.
            Assert.Contains("\"20\"", skill(Screen(), Skill.Artillery));

            ClickOn("SkillButton Artillery");
            string screen = Screen();
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
            Assert.Contains(TIP, screen);
            // Polls until the leftmost live enemy stands between world x 200 and 600, and keeps
            // its kind, health and x as the snapshot that harmed compares against.
            var target = waitForEnemy(200, 600);
            screen = clickWorld(target.X - 100);
            // Using the skill spends one shell at once: the button drops to 19 and starts
            // reloading.
            Assert.Contains("\"19\" at 80 80 (reloading", skill(screen, Skill.Artillery));
            WaitFor(s => harmed(s, target), 8, 0.5f);

            // Escape and Yes leave the battle; the Upgrade menu then shows 19, so the spent shell
            // is saved to the progress, not just counted in the battle.
            Do("key escape");
            Click("Yes");
            Click("Play");
            Click("Red Alert");
            Click("Upgrade");
            Assert.Contains("Artillery \"You have 19\"", Screen());
        }

        [Fact]
        public void UniqueUnitsJoinTheBattleAtOnce()
        {
            battle(Army.COD, 1, Skill.UniqueUnit);
            ClickOn("SkillButton UniqueUnit");
            string screen = Screen();
            // Unique units need no target, so no tip shows and the shell is spent on the button
            // click itself.
            Assert.DoesNotContain(TIP, screen);
            Assert.Contains("\"19\" at 80 80 (reloading", skill(screen, Skill.UniqueUnit));
            Do("wait 6");
            // count counts each occurrence of "Unique " on the own line, so three means three such
            // units are alive.
            Assert.Equal(3, count(own(Screen()), "Unique "));
        }

        [Fact]
        public void MinesAreLaidAtTheClickAndAnEnemySteppingOnOneBlowsItUp()
        {
            battle(Army.JhikhadArmy, 2, Skill.Mines);
            var target = waitForEnemy(300, 600);
            ClickOn("SkillButton Mines");
            // One click lays four mines, each listed as "Mines x" on the blockers line of the
            // screen the click returns.
            Assert.Equal(4, mines(clickWorld(target.X - 200)));
            // The blown mine goes a moment after the blast harms the enemy.
            WaitFor(s => harmed(s, target) && mines(s) < 4, 12, 0.5f);
        }

        [Fact]
        public void BackupSoldiersJoinFromTheBaseAndTheButtonGlowsWhenReloaded()
        {
            battle(Army.RedAlert, 2, Skill.Backup);
            ClickOn("SkillButton Backup");
            string screen = Screen();
            // The Backup button sits at 80 180, not at 80 80 like Artillery, so the expected line
            // carries that position.
            Assert.Contains("\"19\" at 80 180 (reloading", skill(screen, Skill.Backup));
            Do("wait 2");
            Assert.Equal(5, count(own(Screen()), "Soldier "));
            Do("wait 24");
            // After 2 plus 24 seconds of waiting the reload has ended and the button line ends in
            // "(ready)"; skill trims the line so EndsWith is not upset by trailing spaces.
            Assert.EndsWith("(ready)", skill(Screen(), Skill.Backup));
        }

        [Fact]
        public void AGasRocketLeavesACloudThatHarmsTheEnemiesInIt()
        {
            battle(Army.JhikhadArmy, 1, Skill.Gas);
            var target = waitForEnemy(500, 900);
            ClickOn("SkillButton Gas");
            clickWorld(target.X - 480);
            // Both conditions are checked on the same screen: the cloud must be listed and the
            // target harmed while it is there.
            string screen = WaitFor(s => s.Contains("effects: Cloud x") && harmed(s, target), 25, 0.5f);
            Do("wait 12");
            Assert.DoesNotContain("Cloud x", Screen());
        }

        [Fact]
        public void ADeathRayHarmsTheEnemiesUnderItForItsDuration()
        {
            battle(Army.COD, 3, Skill.DeathRay);
            var target = waitForEnemy(100, 500);
            ClickOn("SkillButton DeathRay");
            // The ray is listed at exactly the clicked world x, so the effect is placed where the
            // click lands.
            Assert.Contains("effects: DeathRay x" + (target.X - 20), clickWorld(target.X - 20));
            WaitFor(s => harmed(s, target), 4, 0.5f);
            Do("wait 6");
            Assert.DoesNotContain("DeathRay x", Screen());
        }

        [Fact]
        public void RageDoublesTheOwnUnitsAttackPowerForItsDuration()
        {
            battle(Army.RedAlert, 4, Skill.Rage);
            // Buys a unit for $20; the wait lets it reach the battlefield so rage has a soldier to
            // act on.
            Click("$20");
            Do("wait 3");
            ClickOn("SkillButton Rage");
            string screen = Screen();
            Assert.DoesNotContain(TIP, screen);
            // The effects line must end with the soldier entry at 20 attack power; the regex
            // accepts a negative x.
            Assert.Matches(@"effects: Soldier rage 20ap x-?\d+$", LineWith(screen, "effects: "));
            Do("wait 5");
            Assert.Contains("Soldier rage 20ap", Screen());
            // The rage lasts its duration of game time: a pause, however long, does not end it.
            ClickOn("CommonButton pause");
            // Thread.Sleep passes real time while the game is paused, which rage must not count
            // toward its duration.
            Thread.Sleep(6000);
            Click("Resume");
            Assert.Contains("Soldier rage 20ap", Screen());
            Do("wait 6");
            Assert.DoesNotContain("rage", Screen());
            // Reads the live soldier straight from GameBehaviour.AliveUnits; Single fails unless
            // exactly one soldier is alive, and its attack power must be back to 10, half the 20
            // shown under rage.
            Assert.Equal(10, GameBehaviour.AliveUnits.SelectMany(l => l).Single(u => u.Unit.Unit == Unit.Soldier).Unit.LevelInfo.AttackPower);
        }

        [Fact]
        public void BlackoutStopsAndDarkensTheEnemiesNearTheClickThenTheyRecover()
        {
            battle(Army.COD, 3, Skill.Blackout);
            var target = waitForEnemy(100, 500);
            ClickOn("SkillButton Blackout");
            string screen = clickWorld(target.X);
            // The match is "<kind> dark x<n>" on the effects line; an empty match means the target
            // was not darkened.
            string dark = Regex.Match(LineWith(screen, "effects: "), target.Kind + @" dark x-?\d+").Value;
            Assert.NotEqual("", dark);
            Do("wait 3");
            Assert.Contains(dark, Screen());
            Do("wait 6");
            Assert.DoesNotContain("dark", Screen());
            Do("wait 1");
            // The third word of the match is the dark enemy's x, such as "x-40"; if an enemy line
            // still shows "hp x-40" one second after the dark ends, no enemy has moved from that
            // spot.
            Assert.DoesNotContain("hp " + dark.Split(' ')[2], LineWith(Screen(), "enemy: "));
        }

        [Fact]
        public void ABlackoutsEndLeavesNoTintedCopyOfTheUnitsMaterials()
        {
            battle(Army.COD, 3, Skill.Blackout);
            var target = waitForEnemy(100, 500);
            ClickOn("SkillButton Blackout");
            clickWorld(target.X);
            Do("wait 0.1");
            // Muzzles whose renderer material differs from their sprite's own material are the
            // tinted ones; for each, the muzzle's and its sibling body's current materials are
            // collected.
            List<UnityEngine.Material> tinted = UnityEngine.Object.FindObjectsOfType(typeof(UnitMuzzleBehaviour)).Cast<UnitMuzzleBehaviour>()
                .Where(m => m.renderer.sharedMaterial != m.GetComponent<SpriteBehaviour>().Material)
                .SelectMany(m => new[] { m.renderer, m.transform.parent.GetComponentInChildren<UnitBodyBehaviour>().renderer }).Select(r => r.sharedMaterial).ToList();
            Assert.NotEmpty(tinted);
            Do("wait 9");
            // Unity's overloaded == reports destroyed objects as null, so every collected material
            // must have been destroyed once the blackout ends.
            Assert.All(tinted, m => Assert.True(m == null, "a tinted copy is not destroyed"));
        }

        #endregion

        #region Common rules

        [Fact]
        public void ASkillWithNoShellsDoesNothing()
        {
            battle(Army.RedAlert, 2, Skill.Artillery);
            ClickOn("SkillButton Backup");
            string screen = Screen();
            // Only Artillery was given shells, so Backup shows "0" and the click leaves no
            // "(checked)" or "(reloading" on its line.
            Assert.Equal("object SkillButton Backup \"0\" at 80 180", skill(screen, Skill.Backup));
            Do("wait 2");
            Assert.Equal(0, count(own(Screen()), "Soldier "));
        }

        [Fact]
        public void ATipTheFirstTwoTimesAndAUnitOrAnotherSkillCancelsTheSelectedOne()
        {
            battle(Army.RedAlert, 3, Skill.Artillery, Skill.Mines);
            ClickOn("SkillButton Artillery");
            string screen = Screen();
            Assert.Contains(TIP, screen);
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
            // Selecting a second skill moves the check to it and clears the first.
            ClickOn("SkillButton Mines");
            screen = Screen();
            Assert.DoesNotContain("(checked)", skill(screen, Skill.Artillery));
            Assert.Contains("(checked)", skill(screen, Skill.Mines));
            // Buying a unit also cancels the selected skill; the waits let the purchase take
            // effect before the next step.
            Click("$20");
            Assert.DoesNotContain("(checked)", Screen());
            Do("wait 3");
            ClickOn("SkillButton Artillery");
            Assert.Contains(TIP, Screen());
            Click("$20");
            Do("wait 3");
            ClickOn("SkillButton Artillery");
            screen = Screen();
            // On the third selection the tip no longer shows, but the skill is still selected.
            Assert.DoesNotContain(TIP, screen);
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
        }

        #endregion

        #region Helpers

        // Opens the level (1-based) of the army, the armies before it and the levels before it done, with 20 shells of each skill given.
        private string battle(Army inArmy, int inLevel, params Skill[] inShells)
        {
            // Walks the armies by doubling the enum value from RedAlert, so Army values must be
            // successive powers of two. Earlier armies get all five levels done; the chosen army
            // gets levels before inLevel. Example: battle(Army.COD, 3) marks RedAlert levels 0 to
            // 4 and COD levels 0 and 1.
            for (Army army = Army.RedAlert; army <= inArmy; army = (Army)((int)army << 1))
            {
                for (int level = 0; level < (army == inArmy ? inLevel - 1 : 5); level++)
                {
                    Cache.Instance.SetLevelRank(army, level, Rank.Major);
                }
            }
            foreach (Skill skill in inShells)
            {
                Cache.Instance.SetSkillShells(inArmy, skill, 20);
            }
            Restart();
            Click("Play");
            Click(inArmy == Army.RedAlert ? "Red Alert" : inArmy == Army.COD ? "Call of Duty" : "Jhikhad Army");
            ClickOn("LevelButton level " + inLevel + " ");
            // Start is clicked only when the screen shows it, so the helper works whether or not
            // the level shows a Start button first.
            if (Line(Screen(), "Start") != null)
            {
                Click("Start");
            }
            return Screen();
        }

        // A click on the ground of the battlefield at world x.
        private string clickWorld(int inX)
        {
            // Screen x is world x minus the camera x plus 640, clicked at y 550; with camera 300,
            // world x 500 is clicked at 840 550.
            int camera = int.Parse(Regex.Match(Screen(), @"camera x (-?\d+)").Groups[1].Value);
            Do("click " + (inX - camera + 640) + " 550");
            return Screen();
        }

        private static string skill(string inScreen, Skill inSkill)
        {
            return LineWith(inScreen, "object SkillButton " + inSkill + " ").TrimEnd();
        }

        private static string own(string inScreen)
        {
            return LineWith(inScreen, "own: ");
        }

        // The mines laid on the battlefield (the screen has no blockers line when there are none).
        private static int mines(string inScreen)
        {
            // Without this check LineWith would fail the test on a screen with no mines, so that
            // case gives 0.
            return inScreen.Contains("blockers: ") ? count(LineWith(inScreen, "blockers: "), "Mines x") : 0;
        }

        private static int count(string inText, string inPart)
        {
            // Regex.Escape makes the part match literally, and the matches counted do not overlap.
            return Regex.Matches(inText, Regex.Escape(inPart)).Count;
        }

        // The enemies but the base and the dying (below zero health), from left to right.
        private static List<(string Kind, int Hp, int X)> enemies(string inScreen)
        {
            // The base and units at negative health are left out, so the first entry is the
            // nearest living enemy from the left.
            return Units(inScreen, "enemy").Where(e => e.Kind != "Base" && e.Hp >= 0).OrderBy(e => e.X).ToList();
        }

        // The leftmost enemy, once it walks between inFrom and inTo.
        private (string Kind, int Hp, int X) waitForEnemy(int inFrom, int inTo)
        {
            string screen = WaitFor(s => enemies(s).Any() && enemies(s)[0].X >= inFrom && enemies(s)[0].X <= inTo, 120, 0.5f);
            return enemies(screen)[0];
        }

        // The enemy was harmed or killed: the leftmost enemy has less health, or is one that came after it.
        private static bool harmed(string inScreen, (string Kind, int Hp, int X) inTarget)
        {
            var first = enemies(inScreen).FirstOrDefault();
            // A default tuple has a null Kind, so an emptied field counts as harmed; a leftmost
            // enemy more than 5 past the target's x means the target is gone, e.g. target at 400,
            // leftmost now at 410.
            return first.Kind == null || first.Hp < inTarget.Hp || first.X > inTarget.X + 5;
        }

        #endregion
    }
}
