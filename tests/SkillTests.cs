using System.Collections.Generic;
using System.Diagnostics;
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
        private const string TIP = "\"Tap the battlefield to use it\"";

        #region Jobs

        [Fact]
        public void ArtilleryShellsBoughtWithStarsFallOnTheEnemyAndOneIsSpentAndKept()
        {
            Cache.Instance.IncreaseStars(5);
            Restart();
            Click("Play");
            Click("Red Alert");
            Click("Upgrade");
            clickObject("SkillUpgradeButton Artillery");
            Click("Buy");
            Assert.Contains("text \"You have 20\"", Screen());
            Click("Back");
            clickObject("LevelButton level 1 ");
            Click("Start");
            Assert.Contains("\"20\"", skill(Screen(), Skill.Artillery));

            string screen = clickObject("SkillButton Artillery");
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
            Assert.Contains(TIP, screen);
            var target = waitForEnemy(200, 600);
            screen = clickWorld(target.x - 100);
            Assert.Contains("\"19\" at 80 80 (reloading", skill(screen, Skill.Artillery));
            waitUntil(8, s => harmed(s, target));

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
            string screen = clickObject("SkillButton UniqueUnit", battle(Army.COD, 1, Skill.UniqueUnit));
            Assert.DoesNotContain(TIP, screen);
            Assert.Contains("\"19\" at 80 80 (reloading", skill(screen, Skill.UniqueUnit));
            Do("wait 6");
            Assert.Equal(3, count(own(Screen()), "Unique "));
        }

        [Fact]
        public void MinesAreLaidAtTheClickAndAnEnemySteppingOnOneBlowsItUp()
        {
            battle(Army.JhikhadArmy, 2, Skill.Mines);
            var target = waitForEnemy(300, 600);
            clickObject("SkillButton Mines");
            string blockers = line(clickWorld(target.x - 200), "blockers: ");
            Assert.Equal(4, count(blockers, "Mines x"));
            string screen = waitUntil(12, s => harmed(s, target));
            Assert.True(count(line(screen, "blockers: "), "Mines x") < 4, screen);
        }

        [Fact]
        public void BackupSoldiersJoinFromTheBaseAndTheButtonGlowsWhenReloaded()
        {
            string screen = clickObject("SkillButton Backup", battle(Army.RedAlert, 2, Skill.Backup));
            Assert.Contains("\"19\" at 80 180 (reloading", skill(screen, Skill.Backup));
            Do("wait 2");
            Assert.Equal(5, count(own(Screen()), "Soldier "));
            Do("wait 24");
            Assert.EndsWith("(ready)", skill(Screen(), Skill.Backup));
        }

        [Fact]
        public void AGasRocketLeavesACloudThatHarmsTheEnemiesInIt()
        {
            battle(Army.JhikhadArmy, 1, Skill.Gas);
            var target = waitForEnemy(500, 900);
            clickObject("SkillButton Gas");
            clickWorld(target.x - 480);
            string screen = waitUntil(25, s => s.Contains("effects: Cloud x") && harmed(s, target));
            Do("wait 12");
            Assert.DoesNotContain("Cloud x", Screen());
        }

        [Fact]
        public void ADeathRayHarmsTheEnemiesUnderItForItsDuration()
        {
            battle(Army.COD, 3, Skill.DeathRay);
            var target = waitForEnemy(100, 500);
            clickObject("SkillButton DeathRay");
            Assert.Contains("effects: DeathRay x" + (target.x - 20), clickWorld(target.x - 20));
            waitUntil(4, s => harmed(s, target));
            Do("wait 6");
            Assert.DoesNotContain("DeathRay x", Screen());
        }

        [Fact]
        public void RageDoublesTheOwnUnitsAttackPowerForItsDuration()
        {
            battle(Army.RedAlert, 4, Skill.Rage);
            Click("$20");
            Do("wait 3");
            Stopwatch clock = Stopwatch.StartNew();
            string screen = clickObject("SkillButton Rage");
            Assert.DoesNotContain(TIP, screen);
            Assert.Matches(@"effects: Soldier rage 20ap x-?\d+$", line(screen, "effects: "));
            Do("wait 5");
            Assert.Contains("Soldier rage 20ap", Screen());
            // The game ends the rage by a timer of real time.
            Thread.Sleep(System.Math.Max(0, 11000 - (int)clock.ElapsedMilliseconds));
            Do("wait 0.5");
            Assert.DoesNotContain("rage", Screen());
            Assert.Equal(10, GameBehaviour.AliveUnits.SelectMany(l => l).Single(u => u.Unit.Unit == Unit.Soldier).Unit.LevelInfo.AttackPower);
        }

        [Fact]
        public void BlackoutStopsAndDarkensTheEnemiesNearTheClickThenTheyRecover()
        {
            battle(Army.COD, 3, Skill.Blackout);
            var target = waitForEnemy(100, 500);
            clickObject("SkillButton Blackout");
            string screen = clickWorld(target.x);
            string dark = Regex.Match(line(screen, "effects: "), target.unit + @" dark x-?\d+").Value;
            Assert.NotEqual("", dark);
            Do("wait 3");
            Assert.Contains(dark, Screen());
            Do("wait 6");
            Assert.DoesNotContain("dark", Screen());
            Do("wait 1");
            Assert.DoesNotContain("hp " + dark.Split(' ')[2], line(Screen(), "enemy: "));
        }

        #endregion

        #region Common rules

        [Fact]
        public void ASkillWithNoShellsDoesNothing()
        {
            string screen = clickObject("SkillButton Backup", battle(Army.RedAlert, 2, Skill.Artillery));
            Assert.Equal("object SkillButton Backup \"0\" at 80 180", skill(screen, Skill.Backup));
            Do("wait 2");
            Assert.Equal(0, count(own(Screen()), "Soldier "));
        }

        [Fact]
        public void ATipTheFirstTwoTimesAndAUnitOrAnotherSkillCancelsTheSelectedOne()
        {
            battle(Army.RedAlert, 3, Skill.Artillery, Skill.Mines);
            string screen = clickObject("SkillButton Artillery");
            Assert.Contains(TIP, screen);
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
            screen = clickObject("SkillButton Mines");
            Assert.DoesNotContain("(checked)", skill(screen, Skill.Artillery));
            Assert.Contains("(checked)", skill(screen, Skill.Mines));
            Click("$20");
            Assert.DoesNotContain("(checked)", Screen());
            Do("wait 3");
            Assert.Contains(TIP, clickObject("SkillButton Artillery"));
            Click("$20");
            Do("wait 3");
            screen = clickObject("SkillButton Artillery");
            Assert.DoesNotContain(TIP, screen);
            Assert.Contains("(checked)", skill(screen, Skill.Artillery));
        }

        #endregion

        #region Helpers

        // Opens the level (1-based) of the army, the armies before it and the levels before it done, with 20 shells of each skill given.
        private string battle(Army inArmy, int inLevel, params Skill[] inShells)
        {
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
            string screen = clickObject("LevelButton level " + inLevel + " ");
            if (Line(screen, "Start") != null)
            {
                Click("Start");
            }
            return Screen();
        }

        private string clickObject(string inText, string inScreen = null)
        {
            Match at = Regex.Match(line(inScreen ?? Screen(), "object " + inText), @" at (\d+) (\d+)");
            Do("click " + at.Groups[1].Value + " " + at.Groups[2].Value);
            return Screen();
        }

        // A click on the ground of the battlefield at world x.
        private string clickWorld(int inX)
        {
            int camera = int.Parse(Regex.Match(Screen(), @"camera x (-?\d+)").Groups[1].Value);
            Do("click " + (inX - camera + 640) + " 550");
            return Screen();
        }

        private static string line(string inScreen, string inStart)
        {
            return inScreen.Split('\n').FirstOrDefault(l => l.StartsWith(inStart)) ?? "";
        }

        private static string skill(string inScreen, Skill inSkill)
        {
            return line(inScreen, "object SkillButton " + inSkill + " ").TrimEnd();
        }

        private static string own(string inScreen)
        {
            return line(inScreen, "own: ");
        }

        private static int count(string inText, string inPart)
        {
            return Regex.Matches(inText, Regex.Escape(inPart)).Count;
        }

        // The enemies but the base, from left to right.
        private static List<(string unit, int hp, int x)> enemies(string inScreen)
        {
            return Regex.Matches(line(inScreen, "enemy: "), @"(\w+) (\d+)hp x(-?\d+)")
                .Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)))
                .Where(e => e.Item1 != "Base").OrderBy(e => e.Item3).ToList();
        }

        // The leftmost enemy, once it walks between inFrom and inTo.
        private (string unit, int hp, int x) waitForEnemy(int inFrom, int inTo)
        {
            string screen = waitUntil(120, s => enemies(s).Any() && enemies(s)[0].x >= inFrom && enemies(s)[0].x <= inTo);
            return enemies(screen)[0];
        }

        // The enemy was harmed or killed: the leftmost enemy has less health, or is one that came after it.
        private static bool harmed(string inScreen, (string unit, int hp, int x) inTarget)
        {
            var first = enemies(inScreen).FirstOrDefault();
            return first.unit == null || first.hp < inTarget.hp || first.x > inTarget.x + 5;
        }

        private string waitUntil(int inSeconds, System.Func<string, bool> inCondition)
        {
            string screen = Screen();
            for (int i = 0; i < inSeconds * 2 && !inCondition(screen); i++)
            {
                Do("wait 0.5");
                screen = Screen();
            }
            Assert.True(inCondition(screen), screen);
            return screen;
        }

        #endregion
    }
}
