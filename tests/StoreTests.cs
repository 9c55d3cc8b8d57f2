/*
 * Checks the store, paid and unpaid purchases, items owned at start, banner and interstitial ads,
 * and the rate-us menu. OpenIAB.Owned and AdMobProvider.Calls are static lists read and changed by
 * the tests, so Dispose clears them for the next test. Event handlers are attached inside try and
 * detached in finally. The win helper seeds finished levels, then fast-forwards a battle buying
 * Mercenary units until "Next level" shows. The stars a purchase gives are read back as
 * Cache.Instance.XP.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Bravelio.Ads;
using Bravelio.Enums;
using Bravelio.IAB;
using Bravelio.Utils;
using OnePF;
using Xunit;

namespace Bravelio.Tests.Jobs
{
    /// <summary>The store, a paid purchase, owned items at start, the ads and the rate-us menu.</summary>
    public class StoreTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Because the class lists IDisposable again, xUnit calls this method rather than
        /// PlayerTest's Dispose, so it calls that at the end to still delete the progress file and
        /// restore the data.
        /// </summary>
        void IDisposable.Dispose()
        {
            OpenIAB.Owned.Clear();
            AdMobProvider.Calls.Clear();
            Dispose();
        }

        [Fact]
        public void TheStoreShowsThePacksAndAnUnpaidPurchaseChangesNothing()
        {
            string during = null;
            // Takes the screen inside the failure event, while the purchase is still open, so the
            // disabled buttons can be seen.
            Action<string> look = m => during = Screen();
            OpenIABEventManager.purchaseFailedEvent += look;
            try
            {
                string store = openStore();
                foreach (string stars in new[] { "30", "50", "100" })
                {
                    Assert.Contains("object StoreButton \"" + stars + "\"", store);
                }
                Assert.Contains("object StoreButton ads_off", store);

                string answer = Click("50");

                // The failure message may be printed during the event or in the click's answer, so
                // both are searched.
                Assert.Contains("!!! PURCHASE FAILED !!! Purchase not paid: stars_50", during + answer);
                // All four store buttons, the three packs and ads_off, are disabled while the
                // purchase is open, and enabled again afterwards.
                Assert.Equal(4, Regex.Matches(during, @"StoreButton .*\(disabled\)").Count);
                Assert.DoesNotContain("(disabled)", Screen());
                Assert.Equal(0, Cache.Instance.XP);

                Click("Back");
                Assert.StartsWith("scene UpgradeMenu", Screen());
                // Opens the store again to check that escape also returns to the Upgrade menu.
                ClickOn("CommonButton add");
                Do("key escape");
                Assert.StartsWith("scene UpgradeMenu", Screen());
            }
            finally
            {
                OpenIABEventManager.purchaseFailedEvent -= look;
            }
        }

        [Fact]
        public void APaidPackAddsItsStarsOnceAndAPaidAdsOffTurnsTheAdsOffForGood()
        {
            bool recorded = false;
            // Records whether the signature is already stored as purchased when the success event
            // fires, before the purchase is consumed.
            Action<Purchase> look = p => recorded = Cache.Instance.IsPurchased(p.Signature);
            OpenIABEventManager.purchaseSucceededEvent += look;
            try
            {
                openStore();
                OpenIAB.SucceedNextPurchase();
                // The wait lets the consume step run and print its line into the answer.
                string answer = Click("50") + Do("wait 1");

                string signature = Regex.Match(answer, "purchased stars_50 (\\w+)").Groups[1].Value;
                Assert.True(recorded);
                Assert.Contains("purchse consumed stars_50 " + signature, answer);
                // Once consumed, the signature is no longer stored as purchased, and the stars are
                // added a single time.
                Assert.False(Cache.Instance.IsPurchased(signature));
                Assert.Empty(OpenIAB.Owned);
                Assert.Equal(50, Cache.Instance.XP);

                OpenIAB.SucceedNextPurchase();
                ClickOn("StoreButton ads_off");
                Do("wait 1");
                string store = Screen();
                Assert.DoesNotContain("ads_off", store);
                // Only the three star packs remain after ads_off is bought.
                Assert.Equal(3, Regex.Matches(store, "object StoreButton").Count);
                Assert.False(AdsManager.Enabled);

                // After a restart the stars stay at 50 and ads_off is still missing, so both
                // results are kept in the progress.
                Restart();
                Assert.Equal(50, Cache.Instance.XP);
                Assert.DoesNotContain("ads_off", openStore());
            }
            finally
            {
                OpenIABEventManager.purchaseSucceededEvent -= look;
            }
        }

        [Fact]
        public void OwnedAdsOffTurnsTheAdsOffAndOwnedPacksAreConsumedAtStart()
        {
            OpenIAB.Owned.Add(new Purchase(InAppBilling.ADS_OFF));
            OpenIAB.Owned.Add(new Purchase(InAppBilling.STARS_30));

            Restart();
            Do("wait 1");

            Assert.False(AdsManager.Enabled);
            // At start the star pack leaves the owned list while ads_off stays, and XP is still 0.
            Assert.Equal(InAppBilling.ADS_OFF, OpenIAB.Owned.Single().Sku);
            Assert.Equal(0, Cache.Instance.XP);

            // Cleared so only calls made from this point on are checked; with ads off none may
            // follow.
            AdMobProvider.Calls.Clear();
            win(Army.RedAlert, "Red Alert", 2);
            Click("Next level");
            Click("Play");
            Assert.Empty(AdMobProvider.Calls);
        }

        [Fact]
        public void TheBannerShowsOnTheMainMenuAndHidesOnTheOthers()
        {
            Assert.EndsWith("ShowBannerView True", AdMobProvider.Calls.Last());
            Click("Play");
            Assert.EndsWith("ShowBannerView False", AdMobProvider.Calls.Last());
            Do("key escape");
            Assert.EndsWith("ShowBannerView True", AdMobProvider.Calls.Last());
            Click("Options");
            Assert.EndsWith("ShowBannerView False", AdMobProvider.Calls.Last());
        }

        [Fact]
        public void AnInterstitialIsPreparedBeforeAnAdsLevelAndShownWhenItStarts()
        {
            win(Army.RedAlert, "Red Alert", 2);
            // Joined into one string because this call's entry holds more than its name; the later
            // checks need an entry equal to the name alone.
            Assert.Contains("CreateInterstital", string.Join("|", AdMobProvider.Calls));

            Click("Next level");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            Assert.DoesNotContain("ShowInterstital", AdMobProvider.Calls);
            Click("Play");
            Assert.Contains("ShowInterstital", AdMobProvider.Calls);
            // win(Army.RedAlert, "Red Alert", 2) played level 3, so Next level and Play open level
            // 4.
            Assert.Contains("battle: level 4", Screen());
        }

        [Fact]
        public void RateUsShowsAfterNextLevelAndLaterAsksAgainAfterTheDelay()
        {
            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            string rate = Screen();
            Assert.StartsWith("scene RateUsMenu", rate);
            Assert.NotNull(Line(rate, "Enjoying Bravelio? Please rate it!"));
            Assert.EndsWith("ShowBannerView True", AdMobProvider.Calls.Last());

            Do("key escape");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            // Escape puts off the question for 2 days, stored as the ticks of today's date plus 2
            // days.
            Assert.Equal(2, Cache.Instance.RateUsDialogDelay);
            Assert.Equal(DateTime.Now.Date.AddDays(2).Ticks, Cache.Instance.RateUsDialogTime);

            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            // Within that delay a win goes straight on to the Upgrade menu.
            Assert.StartsWith("scene UpgradeMenu", Screen());

            // The delay has passed.
            Cache.Instance.RateUsDialogTime = DateTime.Now.Date.AddDays(-1).Ticks;
            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            Click("Later");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            // Later puts it off again, with the delay raised from 2 to 4.
            Assert.Equal(4, Cache.Instance.RateUsDialogDelay);
        }

        [Fact]
        public void RateNowOpensTheStorePageAndNeverAsksAgain()
        {
            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            string answer = Click("Rate now");
            // Rate now opens the game's store page, which the answer records as an OpenURL call.
            Assert.Contains("OpenURL market://details?id=com.example.strategygame", answer);
            Assert.StartsWith("scene UpgradeMenu", Screen());

            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            Assert.StartsWith("scene UpgradeMenu", Screen());
        }

        [Fact]
        public void RateNeverGoesOnAndNeverAsksAgain()
        {
            win(Army.COD, "Call of Duty", 0);
            Click("Next level");
            Click("Never");
            Assert.StartsWith("scene UpgradeMenu", Screen());
            // -1 marks the question as never to be asked again.
            Assert.Equal(-1, Cache.Instance.RateUsDialogTime);
        }

        // Wins the level (levels before it done): machine gunners upgraded in the progress, bought until the level is complete.
        private void win(Army inArmy, string inArmyName, int inLevel)
        {
            // For RedAlert the levels before inLevel are marked done; for other armies all five
            // RedAlert levels are, so the chosen army's first level is open.
            for (int i = 0; i < (inArmy == Army.RedAlert ? inLevel : 5); i++)
            {
                Cache.Instance.SetLevelRank(Army.RedAlert, i, Rank.Lieutenant);
            }
            Cache.Instance.SetUnitsUpgrades(inArmy, Unit.Mercenary, 2);
            Restart();
            Click("Play");
            Click(inArmyName);
            ClickOn("LevelButton level " + (inLevel + 1) + " ");
            Click("Start");
            ClickOn("CommonButton ff");
            string screen;
            // Up to 200 one-second rounds: a Mercenary is bought each round until "Level
            // complete!" shows, and the loop stops when "Next level" appears; if it never does,
            // the test's next Click fails.
            for (int i = 0; i < 200 && Line(screen = Screen(), "Next level") == null; i++)
            {
                if (Line(screen, "Level complete!") == null)
                {
                    ClickOn("PurchaseButton Mercenary");
                }
                Do("wait 1");
            }
        }

        /// <summary>
        /// Play, the first army, Upgrade, then the add button opens the store; returns the store
        /// screen.
        /// </summary>
        private string openStore()
        {
            Click("Play");
            Click("Red Alert");
            Click("Upgrade");
            ClickOn("CommonButton add");
            return Screen();
        }
    }
}
