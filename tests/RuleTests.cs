/*
 * Checks game rules both through the menus and on game objects directly: the waves each level
 * hands out against its data file, the rank and stars a win keeps, how the balance is made up,
 * upgrade prices, and what Cache keeps across a new session. play asks a cloned level for enemies
 * every half second and sorts them into stage windows. startLevel enters the first army's first
 * level. win harms the own base, destroys the enemy base through live UnitBehaviour objects and
 * records the time for later checks.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Player;
using Bravelio.Utils;
using UnityEngine;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    public class RuleTests : PlayerTest
    {
        /// <summary>
        /// Time.time when win destroys the enemy base, used to bound the count of money steps.
        /// </summary>
        private float winTime;

        // Enemies the level hands out when the game asks (every half second), counted in the window of each stage end.
        private static int[] play(Level inLevel, float[] inEnds, float inUntil)
        {
            int[] counts = new int[inEnds.Length];
            float next = 0;
            for (float t = 0.5f; t <= inUntil; t += 0.5f)
            {
                // Asks only once the delay from the last answer has passed, so the first ask is at
                // t 0.5.
                if (t > next)
                {
                    float reload;
                    bool unit = inLevel.GenerateUnit(t, out reload) != null;
                    next = t + reload;
                    // The window is the first stage end at or after t: with ends 10 and 20, t 10.0
                    // counts in the first window and t 10.5 in the second.
                    counts[Array.FindIndex(inEnds, e => t <= e)] += unit ? 1 : 0;
                }
            }
            return counts;
        }

        private UnitBehaviour unit(bool inEnemy, Unit inUnit)
        {
            // The first living unit of the given side and kind among the host's objects.
            return Host.Objects.Select(o => o.GetComponent<UnitBehaviour>())
                .First(u => u != null && u.Unit != null && u.IsEnemy == inEnemy && u.Unit.Unit == inUnit && u.Health > 0);
        }

        private void startLevel()
        {
            Click("Play");
            Click("Red Alert");
            ClickOn("LevelButton level 1 ");
            Click("Start");
        }

        // Harms the own base by inHarm, destroys the enemy base; the screen with the level complete popup.
        private string win(int inHarm)
        {
            if (inHarm > 0)
            {
                unit(false, Unit.Base).Harm(inHarm);
            }
            winTime = Time.time;
            unit(true, Unit.Base).Harm(100000);
            // Twelve seconds for the win popup to come up.
            Do("wait 12");
            return Screen();
        }

        private static void assertProgress(Rank inRank, int inXP)
        {
            Assert.Equal(inRank, Cache.Instance.GetLevelRanks(Army.RedAlert)[0]);
            Assert.Equal(inXP, Cache.Instance.XP);
        }

        [Fact]
        public void StagesHandOutTheirUnitsOverTheirTimeAndTheLoopedStageRepeats()
        {
            XElement game = XElement.Load(System.IO.Path.Combine(Host.ResourcesPath, "data/game.xml"));
            foreach (XElement army in game.Element("armies").Elements("army"))
            {
                foreach (XElement l in army.Element("levels").Elements("l"))
                {
                    // Stages are sorted by id; their d values are summed as lengths, and the
                    // amounts of their u entries are what each stage must hand out.
                    XElement[] stages = l.Elements("stg").OrderBy(s => (int)s.Attribute("id")).ToArray();
                    XElement[] loop = stages.Where(s => (bool?)s.Attribute("loop") == true).ToArray();
                    // The stages, then the looped ones three times over.
                    XElement[] order = stages.Concat(loop).Concat(loop).Concat(loop).ToArray();
                    float end = 0;
                    // A running sum, so lengths 30, 40 and 30 give ends 30, 70 and 100.
                    float[] ends = order.Select(s => end += (int)s.Attribute("d")).ToArray();
                    int[] expected = order.Select(s => s.Elements("u").Sum(u => (int)u.Attribute("amount"))).ToArray();
                    Level level = Armies.GetArmy((Army)(int)army.Attribute("id")).GetLevel((int)l.Attribute("id"));

                    // Past its stages a level without a looped stage throws at every enemy the game asks for.
                    Assert.True(loop.Length > 0, l.Attribute("name").Value + " has no looped stage");
                    // A game left in a looped stage; the level played again (Restart) hands out all of each stage.
                    play((Level)level.Clone(), ends, ends[stages.Length] - 0.25f * (int)loop[0].Attribute("d"));
                    // The first run stops three quarters through the loop's first repeat, at its
                    // end less a quarter of the looped stage's length; the second run, on a new
                    // clone, must hand out exactly each stage's amount in each window up to the
                    // end of the third repeat.
                    Assert.Equal(expected, play((Level)level.Clone(), ends, end));
                }
            }
        }

        [Fact]
        public void AWonLevelKeepsOnlyABetterRankAndAddsTheStarsGained()
        {
            startLevel();
            // Enemy destroyed and a rapid victory, the base harmed: two stars.
            Assert.NotNull(Line(win(300), "Captain"));
            // Captain is worth 2 stars.
            assertProgress(Rank.Captain, 2);

            Click("Restart");
            Click("Start");
            // Major adds only the one star more, for 3 in all.
            Assert.NotNull(Line(win(0), "Major"));
            assertProgress(Rank.Major, 3);

            Click("Restart");
            Click("Start");
            // A picked star counts, a worse rank does not.
            DropInfo star = (DropInfo)Drops.GetDrop(Drop.XP).Clone();
            star.Amount = 1;
            PlayerInfo.Instance.CurrentLevelStatistics.AddDrop(star);
            // The picked star adds one, making 4, while the rank stays Major.
            Assert.NotNull(Line(win(300), "Captain"));
            assertProgress(Rank.Major, 4);
        }

        [Fact]
        public void TheBalanceIsTheMoneyDropsAndBonusesLessWhatWasSpent()
        {
            startLevel();
            float start = Time.time;
            Click("$20");
            Click("$20");
            Do("wait 4.5");
            unit(false, Unit.Soldier).Harm(1000);
            Do("wait 1");
            string end = win(0);

            LevelStatistics s = PlayerInfo.Instance.CurrentLevelStatistics;
            // Two soldiers at $20 each.
            Assert.Equal(40, s.SpentMoney);
            // The enemy base's reward; the fallen own soldier is no kill and not alive; the own base is no alive unit.
            Assert.Equal(new[] { 1, 100, 1, 20 }, new[] { s.UnitsKilled, s.UnitsKilledBonus, s.UnitsAlive, s.UnitsAliveBonus });
            // The level's money drop (4) about every second.
            int money = s.Balance - 100 - 20 + 40;
            // Taking off both bonuses and adding back the 40 spent leaves only money steps, and
            // their count must lie between the elapsed time over 1.1, less one, and the elapsed
            // time plus one.
            Assert.Equal(0, money % 4);
            Assert.InRange(money / 4, (winTime - start) / 1.1f - 1, winTime - start + 1);
            Assert.Contains("balance " + (100 + s.Balance) + ",", end);
        }

        [Fact]
        public void AnUpgradeCostsTheNextLevelsPriceUpToTheTopLevel()
        {
            // 20 stars: the rocket costs 6 to buy and 9 for its next level, leaving 20 - 6 - 9 =
            // 5.
            Cache.Instance.ChangeXP(20);
            Click("Play");
            Click("Red Alert");
            Click("Upgrade");
            Func<Unit, UnitInfo> info = u => Armies.GetArmy(Army.RedAlert).GetUnit(u);
            Func<Unit, int[]> levels = u => new[] { info(u).UpgradeLevel, info(u).NextUpgradeLevel, info(u).UpgradePrice };
            // A soldier is always had; a rocket launcher is not before it is bought.
            Assert.Equal(new[] { 0, 1, 3 }, levels(Unit.Soldier));
            Assert.Equal(new[] { -1, 0, 6 }, levels(Unit.Rocket));
            Assert.Null(info(Unit.Rocket).LevelInfo);

            ClickOn("UpgradeButton Rocket");
            Assert.NotNull(Line(Screen(), "6"));
            Click("Buy");
            Assert.NotNull(Line(Screen(), "14"));
            Assert.Equal(new[] { 0, 1, 9 }, levels(Unit.Rocket));
            Click("Buy");
            Assert.NotNull(Line(Screen(), "5"));
            Assert.True(info(Unit.Rocket).IsTopLevel());
            Assert.EndsWith("(disabled)", Line(Screen(), "Buy"));

            // After Restart the rocket is still at level 1 and 5 stars remain.
            Restart();
            Assert.Equal(1, info(Unit.Rocket).UpgradeLevel);
            Assert.Equal(112, info(Unit.Rocket).LevelInfo.AttackPower);
            Assert.Equal(5, Cache.Instance.XP);
        }

        [Fact]
        public void WhatTheCacheCommitsIsThereAfterTheGameIsKilledAndStartedAgain()
        {
            Cache c = Cache.Instance;
            c.ChangeXP(5);
            // Stars and XP are one count, so 5 plus 3 reads back as 8.
            c.IncreaseStars(3);
            c.SetLevelRank(Army.COD, 2, Rank.Major);
            c.SetUnitsUpgrades(Army.COD, Unit.Rocket, 1);
            c.SetSkillShells(Army.COD, Skill.Gas, 7);
            c.Locale = Locale.DE;
            c.MuteSounds = true;
            c.AddPurchase("a");
            c.AddPurchase("b");
            c.RemovePurchase("a");
            c.Commit();
            // This change comes after Commit, so it is gone once a new session starts.
            c.ChangeXP(100);

            session = Session.Start(prefsPath);

            Assert.Equal(8, c.XP);
            // Ranking the second army's third level fills the two before it with None, and the
            // first army, never set, has no ranks.
            Assert.Equal(new[] { Rank.None, Rank.None, Rank.Major }, c.GetLevelRanks(Army.COD));
            Assert.Empty(c.GetLevelRanks(Army.RedAlert));
            Assert.Equal(1, Armies.GetArmy(Army.COD).GetUnit(Unit.Rocket).UpgradeLevel);
            Assert.Equal(7, c.GetSkillShells(Army.COD)[Skill.Gas]);
            // Purchase a was removed again, so only b is kept.
            Assert.Equal(new object[] { Locale.DE, true, false, true }, new object[] { c.Locale, c.MuteSounds, c.IsPurchased("a"), c.IsPurchased("b") });
        }
    }
}
