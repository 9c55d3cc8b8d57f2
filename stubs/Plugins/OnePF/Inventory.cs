// Stands in for OpenIAB's Inventory, SkuDetails and Purchase: what the store answers a query and a purchase with.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory : IDisposable
    {
        #region Private variables

        private Dictionary<string, SkuDetails> skuDetails;
        private List<Purchase> purchases;

        #endregion


        #region Public methods

        internal Inventory(Dictionary<string, SkuDetails> inSkuDetails, List<Purchase> inPurchases)
        {
            skuDetails = inSkuDetails;
            purchases = new List<Purchase>(inPurchases);
        }

        public SkuDetails GetSkuDetails(string inSku)
        {
            SkuDetails result;
            skuDetails.TryGetValue(inSku, out result);
            return result;
        }

        public List<string> GetAllOwnedSkus()
        {
            return purchases.ConvertAll(purchase => purchase.Sku);
        }

        public Purchase GetPurchase(string inSku)
        {
            return purchases.Find(purchase => purchase.Sku == inSku);
        }

        public void Dispose()
        {
            skuDetails = null;
            purchases = null;
        }

        #endregion
    }

    public class SkuDetails
    {
        internal SkuDetails(string inTitle)
        {
            Title = inTitle;
        }

        public string Title { get; private set; }
    }

    public class Purchase
    {
        /// <summary>A purchase of the SKU, signed with a signature of its own.</summary>
        public Purchase(string inSku)
        {
            Sku = inSku;
            // The signature here is a fresh random GUID, not one the store issued for the
            // purchase, as OpenIAB's purchases carry.
            Signature = Guid.NewGuid().ToString("N");
        }

        public string Sku { get; private set; }

        public string Signature { get; private set; }
    }
}
