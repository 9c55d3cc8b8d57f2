using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Bravelio.Controllers;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Game;
using Bravelio.Enums;
using Bravelio.Player;
using Bravelio.Utils;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class BattleTests : PlayerTest
    {
        #region Jobs

        [Fact]
        public void ALevelIntroducesWhatIsNewThenStartsWithItsButtonsBasesAndBlockers()
        {
            open(Army.RedAlert, 3, Unit.HeavyTransport);
            string intro = play("Red Alert", 3, false);
            foreach (string text in new[] { "Level 3:", "Minefield", "New units", "Kamikaze", "New obstacles", "Mines", "Hedgehogs" })
            {
                Assert.NotNull(Line(intro, text));
            }
            Assert.Contains("own: \n", intro.Replace("\r", ""));

            Click("Start");
            string battle = Screen();
            foreach (string text in new[] { "Level 3 | Minefield", "150", "00:00", "03:19" })
            {
                Assert.NotNull(Line(battle, text));
            }
            Assert.Contains("blocked", find(battle, "PurchaseButton HeavyTransport"));
            Assert.DoesNotContain("blocked", find(battle, "PurchaseButton Rocket"));
            foreach (string part in new[] { "SkillButton Artillery \"0\"", "SkillButton Mines", "CommonButton sound_off", "CommonButton pause", "CommonButton ff",
                "own: Base 1000hp x-480", "enemy: Base 1500hp x2400", "blockers: Mines x1120, Hadgehog x640" })
            {
                Assert.Contains(part, battle);
            }
            Do("wait 2");
            Assert.NotNull(Line(Screen(), "03:17"));

            // A level with nothing new begins at once.
            Do("key escape");
            Click("Yes");
            string next = play("Red Alert", 2, false);
            Assert.Null(Line(next, "Start"));
            Assert.NotNull(Line(next, "Level 2 | Outpost"));
        }

        [Fact]
        public void MoneyGrowsByTheLevelsMoneyEverySecond()
        {
            int before = balance(play("Red Alert", 1));
            Do("wait 10");
            int gain = balance(Screen()) - before;
            Assert.True(gain % 4 == 0 && gain >= 24 && gain <= 40, "gain " + gain);
        }

        [Fact]
        public void BuyingTakesThePriceQueuesAndTheUnitComesAfterItsCreateTime()
        {
            int before = balance(play("Red Alert", 1));
            for (int i = 0; i < 3; i++)
            {
                Click("$20");
            }
            string queued = Screen();
            Assert.Contains("Soldier stars 1 \"3\" \"$20\"", queued);
            Assert.InRange(before - balance(queued), 52, 60);
            Click("$20");
            Click("$20");
            string broke = Screen();
            Assert.True(balance(broke) < 20);
            Click("$20");
            Assert.Contains("Soldier stars 1 \"5\"", Screen());
            Assert.Equal(balance(broke), balance(Screen()));

            Assert.DoesNotContain("Soldier", find(Screen(), "own:"));
            Do("wait 2");
            Assert.Single(units(Screen(), "own"), u => u.Kind == "Soldier");
            Assert.Contains("Soldier stars 1 \"4\"", Screen());
        }

        [Fact]
        public void EnemiesComeStageByStageAndTheLastStageRepeats()
        {
            string screen = play("Red Alert", 1);
            float start = time(screen);
            Do("click 1090 50");
            foreach (int[] stage in new[] { new[] { 38, 2 }, new[] { 78, 5 }, new[] { 108, 8 }, new[] { 138, 11 } })
            {
                screen = waitFor(s => time(s) - start > stage[0], 60, 0.5f);
                int come = units(screen, "enemy").Count(u => u.Kind != "Base" && u.Hp > 0) + PlayerInfo.Instance.CurrentLevelStatistics.UnitsKilled;
                Assert.Equal(stage[1], come);
            }
        }

        [Fact]
        public void SoldiersWalkStopForAnEnemyInRangeShootAndTheKillGivesItsReward()
        {
            play("Red Alert", 1);
            Do("click 1090 50");
            Click("$20");
            Click("$20");
            Do("wait 2");
            int x = lead(Screen());
            Do("wait 2");
            Assert.True(lead(Screen()) > x + 100);

            waitFor(s => units(s, "enemy").Any(e => e.Kind == "Soldier" && e.X - lead(s) < 250), 40, 0.2f);
            Do("wait 0.5");
            int stop = lead(Screen());
            string shot = waitFor(s => s.Contains("Simple at"), 10, 0.1f);
            Assert.Equal(stop, lead(shot));
            waitFor(s => s.Contains("\"+8\""), 20, 0.2f);
            Assert.Equal(8, PlayerInfo.Instance.CurrentLevelStatistics.UnitsKilledBonus);
        }

        [Fact]
        public void RocketsFlyInAnArcAndExplode()
        {
            open(Army.RedAlert, 1, Unit.Rocket);
            play("Red Alert", 1);
            Do("click 1090 50");
            waitFor(s => balance(s) >= 150, 20);
            Click("$150");
            waitFor(s => s.Contains("Rocket at"), 60, 0.1f);
            List<int> heights = new List<int>();
            string screen;
            while ((screen = Screen()).Contains("Rocket at"))
            {
                heights.Add(int.Parse(Regex.Match(screen, @"Rocket at -?\d+ (-?\d+)").Groups[1].Value));
                Do("wait 0.1");
            }
            Assert.InRange(heights.Count, 3, 15);
            int top = heights.IndexOf(heights.Min());
            Assert.True(top > 0 && top < heights.Count - 1, string.Join(" ", heights));
            Assert.Contains("Explosion at", screen);
            Assert.Contains(units(screen, "enemy"), e => e.Kind == "Soldier" && e.Hp < 0);
        }

        [Fact]
        public void TankShellsExplodeAndHarmTheirTarget()
        {
            open(Army.RedAlert, 1, Unit.HeavyTransport);
            play("Red Alert", 1);
            Do("click 1090 50");
            waitFor(s => balance(s) >= 120, 20);
            Click("$120");
            string shot = waitFor(s => s.Contains("Tank at"), 60, 0.05f);
            string hit = waitFor(s => s.Contains("Explosion at"), 2, 0.05f);
            Assert.Contains(units(hit, "enemy"), e => e.Kind == "Soldier" && e.Hp == 20);
        }

        [Fact]
        public void FlamethrowersBurnOverTime()
        {
            Cache.Instance.SetSkillShells(Army.COD, Skill.UniqueUnit, 3);
            open(Army.RedAlert, 6);
            play("Call of Duty", 1);
            Do("click 1090 50");
            Do("click 80 80");
            string burning = waitFor(s => s.Contains("FireStream at") && units(s, "enemy").Any(e => e.Hp < 100 && e.Hp > 0), 40, 0.2f);
            int x = units(burning, "enemy").First(e => e.Hp < 100).X;
            Do("wait 1.5");
            int hp = units(Screen(), "enemy").First(e => e.X == x).Hp;
            Assert.True(hp % 20 == 0 && hp < 60, "hp " + hp);
        }

        [Fact]
        public void NextLevelAsksForARatingWhenItIsDue()
        {
            Cache.Instance.SetUnitsUpgrades(Army.COD, Unit.Soldier, 2);
            open(Army.RedAlert, 6);
            play("Call of Duty", 1);
            win();
            Click("Next level");
            Assert.StartsWith("scene RateUsMenu", Screen());
        }

        [Fact]
        public void AWinShowsItsStarsAndRankAddsTheXPAndOpensTheNextLevel()
        {
            open(Army.RedAlert, 1, Unit.Soldier);
            Cache.Instance.SetUnitsUpgrades(Army.RedAlert, Unit.Soldier, 2);
            Restart();
            play("Red Alert", 1);
            string won = win();
            foreach (string text in new[] { "Level complete!", "Enemy destroyed", "Intact base", "Rapid victory", "Major", "Restart", "Main menu" })
            {
                Assert.NotNull(Line(won, text));
            }
            Assert.Equal(3, Cache.Instance.XP);
            Assert.Equal(new[] { Rank.Major }, Cache.Instance.GetLevelRanks(Army.RedAlert));
            Click("Next level");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            Click("Back");
            Assert.DoesNotContain("(disabled)", find(Screen(), "LevelButton level 2 "));
        }

        [Fact]
        public void ABetterRankReplacesTheOldWithTheXPOfTheDifferenceAndRestartPlaysAgain()
        {
            Cache.Instance.SetLevelRank(Army.RedAlert, 0, Rank.Lieutenant);
            Cache.Instance.SetUnitsUpgrades(Army.RedAlert, Unit.Soldier, 2);
            Restart();
            play("Red Alert", 1);
            win();
            Assert.Equal(2, Cache.Instance.XP);
            Assert.Equal(new[] { Rank.Major }, Cache.Instance.GetLevelRanks(Army.RedAlert));
            Click("Restart");
            Assert.NotNull(Line(Screen(), "Level 1:"));
            Click("Start");
            Assert.Equal(new[] { "Base" }, units(Screen(), "own").Select(u => u.Kind));
        }

        [Fact]
        public void TheBaseLosesHealthAndDestroyedGivesGameOver()
        {
            play("Red Alert", 1);
            Do("click 1090 50");
            string harmed = waitFor(s => !s.Contains("own: Base 1000hp"), 60);
            Assert.DoesNotContain("health bar 100%", harmed);
            waitFor(s => Line(s, "Game over") != null, 60);
            Click("Main menu");
            Assert.StartsWith("scene MainMenu", Screen());
        }

        [Fact]
        public void PauseResumesByButtonOrEscapeSpeedGoesUpAndBackAndSoundMutes()
        {
            play("Red Alert", 1);
            Do("click 1160 50");
            string paused = Screen();
            Assert.Contains("speed 0,", paused);
            Do("wait 2");
            Assert.Equal(time(paused), time(Screen()));
            Click("Resume");
            Assert.Contains("speed 1,", Screen());
            Do("click 1160 50");
            Do("key escape");
            Assert.Null(Line(Screen(), "Resume"));

            Do("click 1090 50");
            Do("wait 2");
            Assert.Contains("speed 2.02,", Screen());
            Assert.Contains("CommonButton play", Screen());
            Do("click 1090 50");
            Assert.Contains("speed 1,", Screen());

            Do("click 1230 50");
            Assert.True(Bravelio.Entities.Sounds.Sounds.MuteSounds);
            Assert.Contains("CommonButton sound_on", Screen());
            Do("click 1230 50");
            Assert.False(Bravelio.Entities.Sounds.Sounds.MuteSounds);
        }

        [Fact]
        public void EscapeAsksToExitNoResumesYesLeaves()
        {
            play("Red Alert", 1);
            Do("key escape");
            string asked = Screen();
            Assert.NotNull(Line(asked, "Do you really want to exit?"));
            Assert.Contains("speed 0,", asked);
            Click("No");
            Assert.Contains("speed 1,", Screen());
            Do("key escape");
            Click("Yes");
            Assert.StartsWith("scene MainMenu", Screen());
        }

        [Fact]
        public void ADragPansTheBattlefieldWithinItsEndsAndAPinchZooms()
        {
            play("Red Alert", 1);
            Do("drag 1000 400 200 400");
            Assert.Contains("camera x 800 size 400", Screen());
            Do("drag 1000 400 200 400");
            Assert.Contains("camera x 1280 size 400", Screen());
            Do("drag 200 400 1200 400");
            Do("drag 200 400 1200 400");
            Assert.Contains("camera x 0 size 400", Screen());
            Do("pinch 200 400");
            Assert.Matches(@"camera x \d+ size 3[0-9]{2}", Screen());
        }

        [Fact]
        public void SoldiersTogetherShowOneArrowWithTheirCountEvenAfterALongIntro()
        {
            Click("Play");
            Click("Red Alert");
            clickAt(find(Screen(), "LevelButton level 1 "));
            Do("wait 12");
            Click("Start");
            Do("click 1090 50");
            for (int i = 0; i < 4; i++)
            {
                Click("$20");
            }
            Regex arrow = new Regex("text \"([2-4])\" at (?!1056 738)");
            string grouped = waitFor(s => arrow.IsMatch(s), 40);
            Assert.Single(arrow.Matches(grouped));
            int count = int.Parse(arrow.Match(grouped).Groups[1].Value);
            Assert.True(units(grouped, "own").GroupBy(u => u.X / 10).Max(g => g.Count()) >= count);
        }

        [Fact]
        public void AKilledEnemysDropsAreCollectedByAClickOrVanish()
        {
            open(Army.RedAlert, 1, Unit.Soldier);
            play("Red Alert", 1);
            Scenes.set(Scenes.get(GameCreator.Instance.Game, "level"), "randomizer", new Sure());
            Do("click 1090 50");
            Click("$20");
            Click("$20");
            waitFor(s => s.Contains("drop XP 1"), 40, 0.2f);
            Do("drag 1000 400 200 400");
            int before = balance(Screen());
            clickAt(find(Screen(), "drop Money 10"));
            Assert.InRange(balance(Screen()) - before, 10, 14);
            // A held button goes on to a drop that lay under the first.
            if (Screen().Contains("drop XP 1"))
            {
                clickAt(find(Screen(), "drop XP 1"));
            }
            Assert.Contains("xp 1,", Screen());
            Assert.DoesNotContain("drop", Screen());

            // Ten seconds (at double speed) after it fell the next one is gone.
            string left = find(waitFor(s => s.Contains("drop XP 1"), 30, 0.2f), "drop XP 1");
            string x = Regex.Match(left, " at (-?\\d+)").Value;
            Do("wait 4.5");
            Assert.Contains("drop XP 1" + x, Screen());
            Do("wait 0.5");
            Assert.DoesNotContain("drop XP 1" + x, Screen());
        }

        [Fact]
        public void AReplayedLevelSpawnsItsWavesAnew()
        {
            Level level = Armies.GetArmy(Army.RedAlert).GetLevel(0);
            // As the game asks: every half second once the time it was told has passed.
            Func<Level, float, int> spawn = (l, until) =>
            {
                int count = 0;
                float next, due = 0;
                for (float t = 0.5f; t < until; t += 0.5f)
                {
                    if (t > due)
                    {
                        count += l.GenerateUnit(t, out next) != null ? 1 : 0;
                        due = t + next;
                    }
                }
                return count;
            };
            Assert.Equal(1, spawn((Level)level.Clone(), 20));
            Assert.Equal(2, spawn((Level)level.Clone(), 40));
        }

        [Fact]
        public void BarbwireHoldsInfantryUntilAHeavyTransportBreaksIt()
        {
            open(Army.RedAlert, 5);
            play("Red Alert", 5);
            Do("click 1090 50");
            Func<string, bool> held = s => units(s, "enemy").Any(e => e.Kind == "Soldier" && Math.Abs(e.X - 1727) < 3);
            waitFor(held, 60);
            Do("wait 3");
            Assert.True(held(Screen()));
            string broken = waitFor(s => !s.Contains("Barbwire"), 60);
            Assert.Contains(units(broken, "enemy"), e => e.Kind == "HeavyTransport" && e.X < 1800);
            Do("wait 3");
            Assert.False(held(Screen()));
        }

        [Fact]
        public void UnitsThatMeetHarmEachOtherAtContact()
        {
            play("Red Alert", 1);
            GameController.Instance.CreateUnit(Unit.Soldier, false, new UnityEngine.Vector3(200, 0, 50));
            GameController.Instance.CreateUnit(Unit.Soldier, true, new UnityEngine.Vector3(264, 0, 50));
            string met = waitFor(s => units(s, "enemy")[0].Hp < 80, 2, 0.1f);
            Assert.DoesNotContain("Simple at", met);
            Assert.Equal(0, units(met, "enemy")[0].Hp % 10);
        }

        [Fact]
        public void AMineBlowsUpUnderAnEnemy()
        {
            open(Army.RedAlert, 3);
            play("Red Alert", 3);
            Do("click 1090 50");
            string blown = waitFor(s => !s.Contains("Mines x1120"), 60, 0.1f);
            Assert.Contains(units(blown, "enemy"), e => e.Kind == "Soldier" && e.Hp <= 0 && Math.Abs(e.X - 1120) < 60);
        }

        #endregion

        #region Helpers

        // Opens the army's levels up to inLevels (1-based) and the given units, as a player who got that far.
        private void open(Army inArmy, int inLevels, params Unit[] inUnits)
        {
            for (int i = 0; i < inLevels - 1; i++)
            {
                Cache.Instance.SetLevelRank(inArmy, i, Rank.Lieutenant);
            }
            foreach (Unit unit in inUnits)
            {
                Cache.Instance.SetUnitsUpgrades(inArmy, unit, 0);
            }
            Restart();
        }

        private string play(string inArmy, int inLevel, bool inStart = true)
        {
            Click("Play");
            Click(inArmy);
            clickAt(find(Screen(), "LevelButton level " + inLevel + " "));
            if (inStart && Line(Screen(), "Start") != null)
            {
                Click("Start");
            }
            return Screen();
        }

        // Wins the started level by soldiers at double speed; gives the level complete popup with its buttons.
        private string win()
        {
            Do("click 1090 50");
            for (int i = 0; i < 10; i++)
            {
                Click("$20");
                Do(i == 4 ? "wait 10" : "wait 0");
            }
            return waitFor(s => Line(s, "Main menu") != null, 60);
        }

        private string clickAt(string inLine)
        {
            Match at = Regex.Match(inLine, @" at (-?\d+) (-?\d+)");
            return Do("click " + at.Groups[1].Value + " " + at.Groups[2].Value);
        }

        private static string find(string inScreen, string inPart)
        {
            return inScreen.Split('\n').First(l => l.Contains(inPart));
        }

        // Waits (inStep seconds at a time, up to inSeconds) until the screen shows what inDone looks for.
        private string waitFor(Func<string, bool> inDone, float inSeconds, float inStep = 1)
        {
            for (float t = 0; t <= inSeconds; t += inStep)
            {
                string screen = Screen();
                if (inDone(screen))
                {
                    return screen;
                }
                Do("wait " + inStep.ToString(CultureInfo.InvariantCulture));
            }
            throw new Xunit.Sdk.XunitException("not seen in " + inSeconds + " s:\n" + Screen());
        }

        private static int balance(string inScreen)
        {
            return int.Parse(Regex.Match(inScreen, @"balance (-?\d+)").Groups[1].Value);
        }

        private static float time(string inScreen)
        {
            return float.Parse(Regex.Match(inScreen, @"time ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        // The x of the foremost own soldier.
        private static int lead(string inScreen)
        {
            return units(inScreen, "own").Where(u => u.Kind == "Soldier").Max(u => u.X);
        }

        private static List<(string Kind, int Hp, int X)> units(string inScreen, string inSide)
        {
            return Regex.Matches(find(inScreen, inSide + ": "), @"(\w+) (-?\d+)hp x(-?\d+)")
                .Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))).ToList();
        }

        #endregion

        // Dice that always fall for the drop.
        private class Sure : Random
        {
            public override double NextDouble()
            {
                return 0;
            }
        }
    }
}
