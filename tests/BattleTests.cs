/*
 * Drives the game through its screen text to test battles: each test sets saved progress in Cache,
 * enters a level with the play helper, then clicks, waits and reads the screen back, parsing the
 * balance, clock, unit lists and camera from it. The helpers depend on order. open writes the
 * cache and restarts, play walks from the main menu into a level, and buy and win act only inside
 * a started battle. Some tests also reach into the running game through GameController,
 * UnitBehaviour and Unity objects to place units or read sprite frames directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Bravelio.Controllers;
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
        [Fact]
        public void ALevelIntroducesWhatIsNewThenStartsWithItsButtonsBasesAndBlockers()
        {
            // Ranks levels 1 and 2 so that level 3 is open, and owns the heavy transport so its
            // purchase button is listed, though marked blocked at the start.
            open(Army.RedAlert, 3, Unit.HeavyTransport);
            // Passing false leaves the intro up, so its texts can be checked before Start.
            string intro = play("Red Alert", 3, false);
            Assert.All(new[] { "Level 3:", "Minefield", "New units", "Kamikaze", "New obstacles", "Mines", "Hedgehogs" }, t => Assert.NotNull(Line(intro, t)));
            Click("Start");
            string battle = Screen();
            // Right after Start it checks the header, the balance, the elapsed and remaining
            // clocks, each purchase and skill button, both bases with health and x, and the
            // obstacles.
            Assert.All(new[] { "\"Level 3 | Minefield\"", "\"150\"", "\"00:00\"", "\"03:19\"", "HeavyTransport stars 1 \"0\" \"$120\" at 660 730 (blocked)",
                "Soldier stars 1 \"0\" \"$20\" at 240 730\n", "SkillButton Artillery \"0\"", "SkillButton Mines", "CommonButton sound_off",
                "CommonButton pause", "CommonButton ff", "own: Base 1000hp x-480", "enemy: Base 1500hp x2400", "blockers: Mines x1120, Hadgehog x640" },
                t => Assert.Contains(t, battle));
            // Two seconds later the remaining clock has counted down from 03:19 to 03:17.
            Do("wait 2");
            Assert.NotNull(Line(Screen(), "03:17"));

            // A level with nothing new begins at once.
            Do("key escape");
            // Escape asks to leave, and Yes returns to the main menu, so play can open level 2
            // from there.
            Click("Yes");
            // Even with inStart false no Start line appears, and level 2's battle header is
            // already on screen.
            Assert.Null(Line(play("Red Alert", 2, false), "Start"));
            Assert.NotNull(Line(Screen(), "Level 2 | Outpost"));
        }

        [Fact]
        public void ALevelThatNamesASkillTwiceShowsOneButtonForIt()
        {
            // Copies the first s element with id 1 that follows FirstBlood: $0 keeps the matched
            // text, one more element is appended, and the count 1 limits it to that one place.
            RestartOnData(xml => new Regex("name=\"FirstBlood\".*?<s id=\"1\"/>").Replace(xml, "$0<s id=\"1\"/>", 1));
            play("Red Alert", 1, false);
            // Start must not raise, and the doubled entry must give a single SkillButton.
            Assert.DoesNotContain("Exception", Click("Start"));
            Assert.Single(Regex.Matches(Screen(), "SkillButton "));
        }

        [Fact]
        public void MoneyGrowsByTheLevelsMoneyEverySecond()
        {
            int before = balance(play("Red Alert", 1));
            Do("wait 10");
            int gain = balance(Screen()) - before;
            // Money comes in steps of 4, so ten seconds should give about ten steps; 24 to 40 (6
            // to 10 steps) allows for timing slack.
            Assert.True(gain % 4 == 0 && gain >= 24 && gain <= 40, "gain " + gain);
        }

        [Fact]
        public void BuyingTakesThePriceQueuesAndTheUnitComesAfterItsCreateTime()
        {
            int before = balance(play("Red Alert", 1));
            // Three soldiers at $20 each take 60.
            buy(3);
            string queued = Screen();
            Assert.Contains("Soldier stars 1 \"3\" \"$20\"", queued);
            // 60 spent, less up to two money steps of 4 that arrive while clicking, gives a drop
            // of 52 to 60.
            Assert.InRange(before - balance(queued), 52, 60);
            buy(2);
            // After five soldiers, less than one soldier's price is left.
            string broke = Screen();
            Assert.True(balance(broke) < 20);
            // A sixth click is refused: the queue stays at 5 and nothing is taken.
            buy(1);
            Assert.Contains("Soldier stars 1 \"5\"", Screen());
            Assert.Equal(balance(broke), balance(Screen()));

            // No soldier is on the field yet, because one leaves the queue only after its create
            // time.
            Assert.DoesNotContain("Soldier", LineWith(Screen(), "own:"));
            Do("wait 2");
            // After two seconds one soldier is out and the queue shows 4.
            Assert.Single(Units(Screen(), "own"), u => u.Kind == "Soldier");
            Assert.Contains("Soldier stars 1 \"4\"", Screen());
        }

        [Fact]
        public void EnemiesComeStageByStageAndTheLastStageRepeats()
        {
            string screen = play("Red Alert", 1);
            float start = time(screen);
            // Clicking at 1090 50 switches to double speed, as the pause test shows.
            Do("click 1090 50");
            // Each pair is game seconds since the start and the enemies due by then: 30 s apart,
            // they rise by 3 each time from 2 to 11.
            foreach (int[] stage in new[] { new[] { 38, 2 }, new[] { 78, 5 }, new[] { 108, 8 }, new[] { 138, 11 } })
            {
                screen = WaitFor(s => time(s) - start > stage[0], 60, 0.5f);
                // Counts living non-base enemies plus those already killed, so deaths in between
                // do not lower the count.
                int come = Units(screen, "enemy").Count(u => u.Kind != "Base" && u.Hp > 0) + PlayerInfo.Instance.CurrentLevelStatistics.UnitsKilled;
                Assert.Equal(stage[1], come);
            }
        }

        [Fact]
        public void SoldiersWalkStopForAnEnemyInRangeShootAndTheKillGivesItsReward()
        {
            play("Red Alert", 1);
            Do("click 1090 50");
            // Over the second two seconds the foremost soldier must move more than 100.
            buy(2);
            Do("wait 2");
            int x = lead(Screen());
            Do("wait 2");
            Assert.True(lead(Screen()) > x + 100);

            // Waits until an enemy soldier is within 250 of the foremost own soldier, then gives
            // it half a second to stop.
            WaitFor(s => Units(s, "enemy").Any(e => e.Kind == "Soldier" && e.X - lead(s) < 250), 40, 0.2f);
            Do("wait 0.5");
            int stop = lead(Screen());
            // When a Simple object first shows up, the foremost soldier must still be at its
            // stopping x.
            Assert.Equal(stop, lead(WaitFor(s => s.Contains("Simple at"), 10, 0.1f)));
            // The +8 text marks the kill's reward, and the level statistics must hold the same 8.
            WaitFor(s => s.Contains("\"+8\""), 20, 0.2f);
            Assert.Equal(8, PlayerInfo.Instance.CurrentLevelStatistics.UnitsKilledBonus);
        }

        [Fact]
        public void RocketsFlyInAnArcAndExplode()
        {
            open(Army.RedAlert, 1, Unit.Rocket);
            play("Red Alert", 1);
            Do("click 1090 50");
            // $150 is the rocket's purchase button, pressed once the balance covers it.
            WaitFor(s => balance(s) >= 150, 20);
            Click("$150");
            WaitFor(s => s.Contains("Rocket at"), 60, 0.1f);
            List<int> heights = new List<int>();
            string screen;
            // Samples the rocket's y every 0.1 s while it exists; the loop ends on the first
            // screen without it, and that screen is kept for the checks below.
            while ((screen = Screen()).Contains("Rocket at"))
            {
                heights.Add(int.Parse(Regex.Match(screen, @"Rocket at -?\d+ (-?\d+)").Groups[1].Value));
                Do("wait 0.1");
            }
            // 3 to 15 samples means a flight of roughly 0.3 to 1.5 s.
            Assert.InRange(heights.Count, 3, 15);
            // The smallest y is taken as the peak, and it must lie strictly between the first and
            // last samples, so the rocket rose and came down.
            int top = heights.IndexOf(heights.Min());
            Assert.True(top > 0 && top < heights.Count - 1, string.Join(" ", heights));
            Assert.Contains("Explosion at", screen);
            Assert.Contains(Units(screen, "enemy"), e => e.Kind == "Soldier" && e.Hp < 0);
        }

        [Fact]
        public void TankShellsExplodeAndHarmTheirTarget()
        {
            open(Army.RedAlert, 1, Unit.HeavyTransport);
            play("Red Alert", 1);
            Do("click 1090 50");
            WaitFor(s => balance(s) >= 120, 20);
            Click("$120");
            WaitFor(s => s.Contains("Tank at"), 60, 0.05f);
            // After the first explosion, Hp 20 is a soldier of 80 hit once (80 - 60), and for the
            // base of 1000 any multiple of 60 lost, such as 940, counts.
            WaitFor(s => s.Contains("Explosion at"), 2, 0.05f);
            // Its target (a soldier, or the base when none is in sight) loses the shell's 60 (a shell may miss a walking one).
            WaitFor(s => Units(s, "enemy").Any(e => e.Hp == 20 || (e.Hp < 1000 && e.Hp > 0 && (1000 - e.Hp) % 60 == 0)), 10, 0.05f);
        }

        [Fact]
        public void FlamethrowersBurnOverTime()
        {
            // Gives the second army three unique-unit shells, and ranks five levels of the first
            // army, which is what opens the second army in the menu tests.
            Cache.Instance.SetSkillShells(Army.COD, Skill.UniqueUnit, 3);
            open(Army.RedAlert, 6);
            play("Call of Duty", 1);
            Do("click 1090 50");
            Do("click 80 80");
            // Waits for a fire stream and an enemy that is alive but below 100 hp.
            string burning = WaitFor(s => s.Contains("FireStream at") && Units(s, "enemy").Any(e => e.Hp < 100 && e.Hp > 0), 40, 0.2f);
            int x = Units(burning, "enemy").First(e => e.Hp < 100).X;
            Do("wait 1.5");
            // The same enemy, found by its x, is read 1.5 s later: hp in multiples of 20 and below
            // 60 shows the fire kept harming it.
            int hp = Units(Screen(), "enemy").First(e => e.X == x).Hp;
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
            // At this point the rating menu comes up instead of the next level.
            Assert.StartsWith("scene RateUsMenu", Screen());
        }

        [Fact]
        public void AWinGivesStarsRankAndXPOnceRestartPlaysAgainNextLevelUpgrades()
        {
            Cache.Instance.SetUnitsUpgrades(Army.RedAlert, Unit.Soldier, 2);
            open(Army.RedAlert, 1);
            play("Red Alert", 1);
            string won = win();
            // With the base intact and a quick win, all three win lines show and the rank is
            // Major.
            Assert.All(new[] { "Level complete!", "Enemy destroyed", "Intact base", "Rapid victory", "Major" }, t => Assert.NotNull(Line(won, t)));
            // Major is worth 3 XP, one for each line above, and it is the only rank stored for the
            // army.
            Assert.Equal(3, Cache.Instance.XP);
            Assert.Equal(new[] { Rank.Major }, Cache.Instance.GetLevelRanks(Army.RedAlert));

            // Again: the same rank brings no more XP.
            Click("Restart");
            // Restart returns to the level's intro rather than straight into battle.
            Assert.NotNull(Line(Screen(), "Level 1:"));
            Click("Start");
            // The new battle starts with only the own base, so the soldiers from the first win are
            // gone.
            Assert.Equal(new[] { "Base" }, Units(Screen(), "own").Select(u => u.Kind));
            win();
            Assert.Equal(3, Cache.Instance.XP);
            Click("Next level");
            // Next level leads to the upgrade menu, and after Back level 2 is no longer disabled.
            Assert.StartsWith("scene UpgradeMenu", Screen());
            Click("Back");
            Assert.DoesNotContain("(disabled)", LineWith(Screen(), "LevelButton level 2 "));
        }

        [Fact]
        public void TheBaseLosesHealthAndDestroyedGivesGameOver()
        {
            play("Red Alert", 1);
            Do("click 1090 50");
            // Waits for any loss from the own base's 1000 hp, after which the health bar must be
            // below full.
            string harmed = WaitFor(s => !s.Contains("own: Base 1000hp"), 60);
            Assert.DoesNotContain("health bar 100%", harmed);
            // With nothing bought, the enemies keep going until the base falls and Game over
            // shows.
            WaitFor(s => Line(s, "Game over") != null, 60);
            Click("Main menu");
            Assert.StartsWith("scene MainMenu", Screen());
        }

        [Fact]
        public void PauseResumesByButtonOrEscapeSpeedGoesUpAndBackAndSoundMutes()
        {
            play("Red Alert", 1);
            // Clicking at 1160 50 pauses, so the clock stays still through a two-second wait.
            Do("click 1160 50");
            float paused = time(Screen());
            Do("wait 2");
            Assert.Equal(paused, time(Screen()));
            Click("Resume");
            Assert.Contains("speed 1,", Screen());
            Do("click 1160 50");
            // Pausing again and pressing escape also resumes, so the Resume line is gone.
            Do("key escape");
            Assert.Null(Line(Screen(), "Resume"));

            Do("click 1090 50");
            Do("wait 2");
            // Double speed turns the button into play and raises the shown speed; a second click
            // returns to speed 1.
            Assert.Matches("CommonButton play(.|\n)*speed 2.02,", Screen());
            Do("click 1090 50");
            Assert.Contains("speed 1,", Screen());

            // Clicking at 1230 50 mutes and swaps the button to sound_on; clicking again unmutes.
            Do("click 1230 50");
            Assert.True(Bravelio.Entities.Sounds.Sounds.MuteSounds && Screen().Contains("CommonButton sound_on"));
            Do("click 1230 50");
            Assert.False(Bravelio.Entities.Sounds.Sounds.MuteSounds);
        }

        [Fact]
        public void EscapeAsksToExitNoResumesYesLeaves()
        {
            play("Red Alert", 1);
            Do("key escape");
            // While the exit question is up the game stands at speed 0, and No restores speed 1.
            Assert.Contains("speed 0,", Screen());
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
            // An 800-pixel drag to the left moves the camera 800 to the right.
            Do("drag 1000 400 200 400");
            Assert.Contains("camera x 800 size 400", Screen());
            Do("drag 1000 400 200 400");
            // Another 800 would reach 1600, but the camera stops at 1280.
            Assert.Contains("camera x 1280 size 400", Screen());
            Do("drag 200 400 1200 400");
            Do("drag 200 400 1200 400");
            // Two drags back of 1000 each run past the left end and stop at 0.
            Assert.Contains("camera x 0 size 400", Screen());
            Do("pinch 200 400");
            // A pinch zooms in, so the size falls from 400 into the 300s.
            Assert.Matches(@"camera x \d+ size 3[0-9]{2}", Screen());
        }

        [Fact]
        public void SoldiersTogetherShowOneArrowWithTheirCountEvenAfterALongIntro()
        {
            play("Red Alert", 1, false);
            // Twelve seconds spent on the intro before Start must not change what follows.
            Do("wait 12");
            Click("Start");
            Do("click 1090 50");
            buy(4);
            // Matches a count of 2 to 4 drawn as text anywhere except at 1056 738, which the
            // negative lookahead leaves out.
            Regex arrow = new Regex("text \"([2-4])\" at (?!1056 738)");
            string grouped = WaitFor(s => arrow.IsMatch(s), 40);
            // Soldiers standing together show one count, not one per soldier.
            Assert.Single(arrow.Matches(grouped));
            int count = int.Parse(arrow.Match(grouped).Groups[1].Value);
            // Own units are bucketed by x in steps of 10, and the largest bucket must hold at
            // least the shown count.
            Assert.True(Units(grouped, "own").GroupBy(u => u.X / 10).Max(g => g.Count()) >= count);
        }

        [Fact]
        public void AKilledEnemysDropsAreCollectedByAClickOrVanish()
        {
            play("Red Alert", 1);
            // Puts Sure in as the level's random source, so every kill's roll gives its drops.
            Scenes.set(Scenes.get(GameCreator.Instance.Game, "level"), "randomizer", new Sure());
            Do("click 1090 50");
            buy(2);
            WaitFor(s => s.Contains("drop XP 1"), 40, 0.2f);
            // Pans the camera 800 to the right, as in the drag test, before clicking the drops.
            Do("drag 1000 400 200 400");
            int before = balance(Screen());
            ClickOn("drop Money 10");
            // The money drop is 10, and one money step of 4 may arrive meanwhile, hence 10 to 14.
            Assert.InRange(balance(Screen()) - before, 10, 14);
            if (Screen().Contains("drop XP 1"))
            {
                ClickOn("drop XP 1"); // unless the held button took it as well
            }
            // Either way the XP drop ends as 1 XP, and no drop is left on screen.
            Assert.Contains("xp 1,", Screen());
            Assert.DoesNotContain("drop", Screen());

            // The next kill's: ten seconds (at double speed) after they fell they are gone.
            string x = Regex.Match(LineWith(WaitFor(s => s.Contains("drop XP 1"), 30, 0.2f), "drop XP 1"), " at -?\\d+").Value;
            // x pins the checks to the next XP drop alone: 4.5 s of real time is 9 game seconds at
            // double speed and the drop is still there, while at 5 s, 10 game seconds, it is gone.
            Do("wait 4.5");
            Assert.Contains("drop XP 1" + x, Screen());
            Do("wait 0.5");
            Assert.DoesNotContain("drop XP 1" + x, Screen());
        }

        [Fact]
        public void AReplayedLevelSpawnsItsWavesAnew()
        {
            // As the game asks: every half second once the time it was told has passed.
            Func<float, int> spawn = until =>
            {
                // Each call clones the level, so the two counts below do not share spawn progress.
                Level level = (Level)Armies.GetArmy(Army.RedAlert).GetLevel(0).Clone();
                int count = 0;
                // t runs in steps of 0.5 from 0.5, and due starts at 0, so the first ask is at t
                // 0.5; each ask sets the next due time from the delay GenerateUnit returns.
                for (float t = 0.5f, due = 0, next; t < until; t += 0.5f)
                {
                    if (t > due)
                    {
                        count += level.GenerateUnit(t, out next) != null ? 1 : 0;
                        due = t + next;
                    }
                }
                return count;
            };
            Assert.Equal(1, spawn(20.5f)); // the first of the two comes by 20 s, the second after
            Assert.Equal(2, spawn(40));
        }

        [Fact]
        public void BarbwireHoldsInfantryUntilAHeavyTransportBreaksIt()
        {
            open(Army.RedAlert, 5);
            play("Red Alert", 5);
            Do("click 1090 50");
            // An enemy soldier within 3 of x 1727 counts as held.
            Func<string, bool> held = s => Units(s, "enemy").Any(e => e.Kind == "Soldier" && Math.Abs(e.X - 1727) < 3);
            WaitFor(held, 60);
            Do("wait 3");
            Assert.True(held(Screen()));
            // Once the barbwire is gone, an enemy heavy transport must be below x 1800, and three
            // seconds later no soldier is held.
            string broken = WaitFor(s => !s.Contains("Barbwire"), 60);
            Assert.Contains(Units(broken, "enemy"), e => e.Kind == "HeavyTransport" && e.X < 1800);
            Do("wait 3");
            Assert.False(held(Screen()));
        }

        [Fact]
        public void UnitsThatMeetHarmEachOtherAtContact()
        {
            play("Red Alert", 1);
            // Places an own soldier at 200 and an enemy soldier at 264, 64 apart, without buying
            // them.
            GameController.Instance.CreateUnit(Unit.Soldier, false, new UnityEngine.Vector3(200, 0, 50));
            GameController.Instance.CreateUnit(Unit.Soldier, true, new UnityEngine.Vector3(264, 0, 50));
            // Within two seconds the enemy must fall below its 80 hp while no Simple object is on
            // screen, and it loses health in steps of 10.
            string met = WaitFor(s => Units(s, "enemy")[0].Hp < 80, 2, 0.1f);
            Assert.DoesNotContain("Simple at", met);
            Assert.Equal(0, Units(met, "enemy")[0].Hp % 10);
        }

        [Fact]
        public void AUnitKilledWhileAimingFallsFromItsDeathsFirstFrame()
        {
            play("Red Alert", 1);
            GameController.Instance.CreateUnit(Unit.Soldier, false, new UnityEngine.Vector3(200, 0, 50));
            GameController.Instance.CreateUnit(Unit.Soldier, true, new UnityEngine.Vector3(400, 0, 50));
            Do("wait 0.1");
            // The only own soldier among all UnitBehaviour objects.
            UnitBehaviour soldier = UnityEngine.Object.FindObjectsOfType(typeof(UnitBehaviour)).Cast<UnitBehaviour>().Single(u => !u.IsEnemy && u.Unit.Unit == Unit.Soldier);
            UnitBodyBehaviour body = soldier.GetComponentInChildren<UnitBodyBehaviour>();
            // The frame index is the texture offset's distance from Frame.x divided by the frame
            // width, so an offset one width past Frame.x gives 1.
            Func<int> frame = () => (int)Math.Round((body.GetComponent<SpriteBehaviour>().TextureOffset.x - body.Frame.x) / body.Frame.width);
            WaitFor(s => frame() == 4, 3, 0.05f); // aims (frames 4 and 5 shoot, 6 and 7 fall)
            // A quarter second into aiming it is killed; 0.05 s later it must already show frame
            // 6, not a shooting frame.
            Do("wait 0.25");
            soldier.Harm(1000);
            Do("wait 0.05");
            Assert.Equal(6, frame());
        }

        [Fact]
        public void AWalkingUnitsNextFramesLeaveNoMeshBehind()
        {
            play("Red Alert", 1);
            GameController.Instance.CreateUnit(Unit.Soldier, false, new UnityEngine.Vector3(200, 0, 50));
            Do("wait 0.1");
            UnityEngine.MeshFilter body = UnityEngine.Object.FindObjectsOfType(typeof(UnitBehaviour)).Cast<UnitBehaviour>()
                .Single(u => u.Unit.Unit == Unit.Soldier).GetComponentInChildren<UnitBodyBehaviour>().GetComponent<UnityEngine.MeshFilter>();
            // The first frame's mesh, kept for comparison after a second of walking.
            UnityEngine.Mesh first = body.sharedMesh;
            Do("wait 1");
            Assert.NotSame(first, body.sharedMesh);
            // Unity's == reports a destroyed object as null, so this checks that the old mesh was
            // destroyed and not only replaced.
            Assert.True(first == null, "the first frame's mesh is not destroyed");
        }

        [Fact]
        public void AMineBlowsUpUnderAnEnemy()
        {
            open(Army.RedAlert, 3);
            play("Red Alert", 3);
            Do("click 1090 50");
            // Waits for the mine at 1120 to leave the blocker list; an enemy soldier within 60 of
            // it must then be dead.
            string blown = WaitFor(s => !s.Contains("Mines x1120"), 60, 0.1f);
            Assert.Contains(Units(blown, "enemy"), e => e.Kind == "Soldier" && e.Hp <= 0 && Math.Abs(e.X - 1120) < 60);
        }

        // Opens the army's levels up to inLevels (1-based) and the given units, as a player who got that far.
        private void open(Army inArmy, int inLevels, params Unit[] inUnits)
        {
            // Ranks levels 0 to inLevels-2 as Lieutenant so that the next level opens; with
            // inLevels 1 none are ranked.
            for (int i = 0; i < inLevels - 1; i++)
            {
                Cache.Instance.SetLevelRank(inArmy, i, Rank.Lieutenant);
            }
            // Upgrade level 0 makes each given unit owned, against -1 before it is bought.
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
            ClickOn("LevelButton level " + inLevel + " ");
            // A level with nothing new has no Start, so Start is clicked only when it is shown.
            if (inStart && Line(Screen(), "Start") != null)
            {
                Click("Start");
            }
            return Screen();
        }

        // Wins the started level by soldiers at double speed; gives the level complete popup with its buttons.
        private string win()
        {
            // Doubles the speed, then buys ten soldiers in two rounds of five, ten seconds apart,
            // as the money allows.
            Do("click 1090 50");
            buy(5);
            Do("wait 10");
            buy(5);
            // Main menu is one of the win popup's buttons, so its line marks the end.
            return WaitFor(s => Line(s, "Main menu") != null, 60);
        }

        private void buy(int inSoldiers)
        {
            // Each click of $20 queues one soldier if the balance allows.
            for (int i = 0; i < inSoldiers; i++)
            {
                Click("$20");
            }
        }

        private static int balance(string inScreen) => int.Parse(Regex.Match(inScreen, @"balance (-?\d+)").Groups[1].Value);

        /// <summary>
        /// InvariantCulture parses the clock's decimal point the same way in any locale.
        /// </summary>
        private static float time(string inScreen) => float.Parse(Regex.Match(inScreen, @"time ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

        // The x of the foremost own soldier.
        private static int lead(string inScreen) => Units(inScreen, "own").Where(u => u.Kind == "Soldier").Max(u => u.X);

        // Dice that always fall for the drop.
        private class Sure : Random
        {
            public override double NextDouble() => 0;
        }
    }
}
