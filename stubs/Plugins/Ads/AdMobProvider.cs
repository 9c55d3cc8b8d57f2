// Stands in for the AdMob ads plug-in behind Bravelio.Ads.Providers.IAdsProvider: it shows nothing and
// records each call ("ShowBannerView True", "CreateInterstital <id>", "ShowInterstital") in Calls.
using System.Collections.Generic;
using Bravelio.Ads.Providers;

public class AdMobProvider : IAdsProvider
{
    #region Test hooks

    /// <summary>Every call asked of the ads, in order: the method's name and its arguments.</summary>
    public static readonly List<string> Calls = new List<string>();

    #endregion


    #region IAdsProvider

    public void SetCallbackHandlerName(string inCallbackHandlerName)
    {
        record("SetCallbackHandlerName", inCallbackHandlerName);
    }

    public void CreateBannerView(string inPublisherId, AdSize inAdSize, bool inPositionAtTop)
    {
        record("CreateBannerView", inPublisherId, inAdSize, inPositionAtTop);
    }

    public void RequestBannerAd(bool inIsTesting)
    {
        record("RequestBannerAd", inIsTesting);
    }

    public void RequestBannerAd(bool inIsTesting, string inExtras)
    {
        record("RequestBannerAd", inIsTesting, inExtras);
    }

    public void ShowBannerView(bool inIsShow)
    {
        record("ShowBannerView", inIsShow);
    }

    public void CreateInterstital(string inInterstitalAdId)
    {
        record("CreateInterstital", inInterstitalAdId);
    }

    public void RequestInterstitalAd()
    {
        record("RequestInterstitalAd");
    }

    public void ShowInterstital()
    {
        record("ShowInterstital");
    }

    #endregion


    private static void record(params object[] inCall)
    {
        Calls.Add(string.Join(" ", inCall));
    }
}

public class AdMobProviderCreator : IAdsProviderCreator
{
    public IAdsProvider Create()
    {
        return new AdMobProvider();
    }
}
