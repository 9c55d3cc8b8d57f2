/*
 * Static wrapper around OpenIAB for star packs and an ads-off purchase. Initialize must run first:
 * it fills Skus and maps each key to its store id for the iOS and Google stores. The On handlers
 * carry the flow: support enables queries, a successful query refreshes pack values and settles
 * owned items, and a purchase records its signature and consumes star packs. Stars are granted
 * only when a consumption matches a recorded signature.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Bravelio.Ads;
using Bravelio.Debug;
using Bravelio.Utils;
using OnePF;

namespace Bravelio.IAB
{

    public class InAppBilling
    {
        public const string STARS_30 = "stars_30";
        public const string STARS_50 = "stars_50";
        public const string STARS_100 = "stars_100";

        public const string ADS_OFF = "ads_0ff";

        [StructLayout(LayoutKind.Sequential)]
        public struct Sku
        {
            public Sku(string inSku, string inId, int inValue)
                : this()
            {
                SkuKey = inSku;
                Id = inId;
                Value = inValue;
            }

            public string SkuKey
            {
                get;
                private set;
            }

            public string Id
            {
                get;
                private set;
            }

            public int Value
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Stays false until OnBillingSupported; GetInventory and Purchase do nothing before then.
        /// </summary>
        private static bool isSupported;

        private static Dictionary<string, int> an;

        private static OpenIAB _inAppBilling = null;

        public static Sku[] Skus
        {
            get;
            private set;
        }

        public static void Initialize()
        {
			var skuList = new List<Sku>();

            skuList.Add(new Sku(STARS_30, "stars.pack_30", 30));
            skuList.Add(new Sku(STARS_50, "stars.pack_50", 50));
            skuList.Add(new Sku(STARS_100, "stars.pack_100", 100));

            skuList.Add(new Sku(ADS_OFF, "ads.0ff", 0));

			Skus = skuList.ToArray();

            foreach (var sku in Skus)
            {
				// Both stores receive the same product id for a key.
				OpenIAB.mapSku(sku.SkuKey, OpenIAB_iOS.STORE, sku.Id);
				OpenIAB.mapSku(sku.SkuKey, OpenIAB_Android.STORE_GOOGLE, sku.Id);
            }

			var options = new Options();
			options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
			options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			OpenIAB.init(options);
        }

        private static void addStars(int inStars)
        {
            Cache.Instance.IncreaseStars(inStars);
        }

        public static bool IsSupported
        {
            get
            {
                return isSupported;
            }
        }

        public static void GetInventory()
        {
            if (isSupported)
            {
                OpenIAB.queryInventory(new[] { STARS_30, STARS_50, STARS_100, ADS_OFF });
            }
        }

        public static void Purchase(string inPurchase)
        {
            if (isSupported)
            {
                OpenIAB.purchaseProduct(inPurchase, string.Empty);
            }
        }

        public static void OnBillingSupported()
        {
            isSupported = true;

			Tracer.Trace("billing supported");

            GetInventory();
        }

        public static void OnBillingNotSupported(string inMessage)
        {
            Tracer.Trace(new object[] { "!!! BILLING NOT SUPPORTED !!!", inMessage });
        }

        public static void OnQueryInventorySucceeded(Inventory inInventory)
        {
            // Each pack's Value is replaced by the first run of digits in its store title, so "35
            // Stars" gives 35. Writing Skus[i].Value changes the array element itself, whereas a
            // foreach copy of the struct would drop the change.
            for (var i = 0; i < Skus.Length; i++)
            {
                var details = inInventory.GetSkuDetails(Skus[i].SkuKey);

                if (details != null)
                {
                    var regex = new Regex(@"\d+");
                    var match = regex.Match(details.Title);

                    var value = 0;

                    // With no digits the match text is empty, TryParse fails, and the old value is
                    // kept.
                    if (int.TryParse(match.ToString(), out value))
                    {
                        Skus[i].Value = value;
                    }
                }
            }

            // An owned ads-off item stays owned and turns ads off. Every other owned item is
            // consumed.
            var items = inInventory.GetAllOwnedSkus();

            foreach (var item in items)
            {
                switch(item)
                {
                    case ADS_OFF:
                        if (AdsManager.Enabled)
                        {
                            AdsManager.Enabled = false;
                        }
                        break;

                    default:
                        OpenIAB.consumeProduct(inInventory.GetPurchase(item));
                        break;
                }
            }
        }

        public static void OnQueryInventoryFailed(string inMessage)
        {
			Tracer.Trace(new object[] { "!!! QUERY INVENTORY FAILED !!!", inMessage });
        }

        public static void OnPurchaseSucceded(Purchase inPurchase)
        {
			Tracer.Trace(new object[] { "purchased", inPurchase.Sku, inPurchase.Signature });

			// The signature is recorded before consuming, so the consume handler can match it.
			Cache.Instance.AddPurchase(inPurchase.Signature);

            switch (inPurchase.Sku)
            {
                case STARS_30:
                case STARS_50:
                case STARS_100:
					OpenIAB.consumeProduct(inPurchase);
                    break;

                case ADS_OFF:
                    AdsManager.Enabled = false;
                    break;

                default:
					Tracer.Trace("Unknown SKU: " + inPurchase.Sku);
                    break;
            }
        }

        public static void OnPurchaseFailed(string inMessage)
        {
			Tracer.Trace(new object[] { "!!! PURCHASE FAILED !!!", inMessage });
        }

        public static void OnConsumePurchaseSucceeded(Purchase inPurchase)
        {
			Tracer.Trace(new object[] { "purchse consumed", inPurchase.Sku, inPurchase.Signature });

			// Only a recorded signature grants stars. Removing it means a repeated consumption of
			// the same signature grants nothing.
			if (Cache.Instance.IsPurchased(inPurchase.Signature))
			{
				Cache.Instance.RemovePurchase(inPurchase.Signature);

				// getSku returns a default Sku with Value 0 for an unknown key, so that
				// consumption adds 0 stars.
				addStars(getSku(inPurchase.Sku).Value);
			}
			else
			{
				Tracer.Trace(new object[] { "TRYING TO CONSUME UNPURCHASED ITEM: ", inPurchase.Sku });
			}
        }

        public static void OnConsumePurchaseFailed(string inMessage)
        {
			Tracer.Trace(new object[] { "!!! CONSUME PURCHASE FAILED !!!", inMessage });
        }

        private static Sku getSku(string inSku)
        {
            // A linear scan that returns the first Sku whose key matches.
            foreach (var o in Skus)
            {
                if (o.SkuKey == inSku)
                {
                    return o;
                }
            }

            return default(Sku);
        }
    }
}
