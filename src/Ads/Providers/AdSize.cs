namespace Bravelio.Ads.Providers {

	public enum AdSize {
		SmartBanner
	}
}
