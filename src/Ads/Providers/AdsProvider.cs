/*
 * Ad-provider contracts: one interface for banner and interstitial ads, and one factory interface
 * that creates providers.
 */
namespace Bravelio.Ads.Providers {

	public interface IAdsProvider {

		void SetCallbackHandlerName(string callbackHandlerName);
		void CreateBannerView(string publisherId, AdSize adSize, bool positionAtTop);
		void RequestBannerAd(bool isTesting);
		/// <summary>
		/// Overload that also passes an extras string along with the testing flag.
		/// </summary>
		void RequestBannerAd(bool isTesting, string extras);
		void ShowBannerView(bool isShow);
		void CreateInterstital(string interstitalAdId);
		void RequestInterstitalAd();
		void ShowInterstital();

	}

	public interface IAdsProviderCreator {
		IAdsProvider Create();
	}
}
