using Bravelio.Ads.Providers;
using UnityEngine;

namespace Bravelio.Ads
{
    /// <summary>
    /// The banner and the interstitial ads, through the plug-in's IAdsProvider. With the ads off
    /// (the "ads off" purchase) it does nothing.
    /// </summary>
    public static class AdsManager
    {
        #region Constants

        private const string ADS_ENABLED_KEY = "AdsEnabled";

        private const string PUBLISHER_ID = "YOUR_ADMOB_PUBLISHER_ID";
        private const string INTERSTITAL_ID = "YOUR_ADMOB_INTERSTITAL_ID";

        #endregion


        #region Private variables

        private static IAdsProvider provider = null;

        private static bool isInterstitalReady;

        #endregion


        #region Properties

        /// <summary>Ads on; kept in PlayerPrefs. Turning it off hides the banner.</summary>
        public static bool Enabled
        {
            get
            {
                return PlayerPrefs.GetInt(ADS_ENABLED_KEY, 1) == 1;
            }
            set
            {
                if (!value)
                {
                    Show(false);
                }
                PlayerPrefs.SetInt(ADS_ENABLED_KEY, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        #endregion


        #region Public methods

        /// <summary>Takes the provider from the plug-in's creator and makes the (hidden) banner.</summary>
        public static void Initialize(IAdsProviderCreator inCreator)
        {
            provider = inCreator.Create();
            isInterstitalReady = false;
            if (Enabled)
            {
                provider.CreateBannerView(PUBLISHER_ID, AdSize.SmartBanner, false);
                provider.RequestBannerAd(false);
            }
        }

        public static void Show(bool inShow)
        {
            if (Enabled && provider != null)
            {
                provider.ShowBannerView(inShow);
            }
        }

        /// <summary>Prepares an interstitial for ShowInterstital.</summary>
        public static void InitializeInterstital()
        {
            if (Enabled && provider != null)
            {
                provider.CreateInterstital(INTERSTITAL_ID);
                provider.RequestInterstitalAd();
                isInterstitalReady = true;
            }
        }

        /// <summary>Shows the prepared interstitial, once.</summary>
        public static void ShowInterstital()
        {
            if (Enabled && isInterstitalReady)
            {
                isInterstitalReady = false;
                provider.ShowInterstital();
            }
        }

        #endregion
    }
}
