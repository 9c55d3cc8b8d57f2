// Stands in for OpenIAB (OnePF), the billing plug-in: a store that supports billing, knows the four SKUs
// and answers every purchase unpaid, unless a test called SucceedNextPurchase for the next one.
using System.Collections.Generic;

namespace OnePF
{
    public class OpenIAB
    {
        #region Private variables

        // The store's catalogue: store SKU -> title (the game reads the stars from the title).
        private static readonly Dictionary<string, string> titles = new Dictionary<string, string>
        {
            { "stars.pack_30", "30 Stars" },
            { "stars.pack_50", "50 Stars" },
            { "stars.pack_100", "100 Stars" },
            { "ads.0ff", "Ads Off" }
        };

        // Game SKU -> store SKU, as mapSku was told.
        private static readonly Dictionary<string, string> storeSkus = new Dictionary<string, string>();

        private static bool isNextPurchasePaid;

        #endregion


        #region Test hooks

        /// <summary>What the account owns (bought and not consumed), kept in memory. Tests may add or clear.</summary>
        public static readonly List<Purchase> Owned = new List<Purchase>();

        /// <summary>Test only: the next purchase is paid.</summary>
        public static void SucceedNextPurchase()
        {
            isNextPurchasePaid = true;
        }

        #endregion


        #region Public methods

        public static void mapSku(string inSku, string inStoreName, string inStoreSku)
        {
            storeSkus[inSku] = inStoreSku;
        }

        public static void init(Options inOptions)
        {
            OpenIABEventManager.OnBillingSupported();
        }

        public static void queryInventory(string[] inSkus)
        {
            var details = new Dictionary<string, SkuDetails>();
            foreach (var sku in inSkus)
            {
                string storeSku;
                if (storeSkus.TryGetValue(sku, out storeSku) && titles.ContainsKey(storeSku))
                {
                    details[sku] = new SkuDetails(titles[storeSku]);
                }
            }
            OpenIABEventManager.OnQueryInventorySucceeded(new Inventory(details, Owned));
        }

        public static void purchaseProduct(string inSku, string inDeveloperPayload)
        {
            if (isNextPurchasePaid)
            {
                isNextPurchasePaid = false;
                var purchase = new Purchase(inSku);
                Owned.Add(purchase);
                OpenIABEventManager.OnPurchaseSucceeded(purchase);
            }
            else
            {
                OpenIABEventManager.OnPurchaseFailed("Purchase not paid: " + inSku);
            }
        }

        public static void consumeProduct(Purchase inPurchase)
        {
            if (Owned.Remove(inPurchase))
            {
                OpenIABEventManager.OnConsumePurchaseSucceeded(inPurchase);
            }
            else
            {
                OpenIABEventManager.OnConsumePurchaseFailed("Item not owned: " + inPurchase.Sku);
            }
        }

        #endregion
    }

    public class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
