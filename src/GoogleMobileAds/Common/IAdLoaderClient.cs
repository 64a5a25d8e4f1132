namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    // The client as seen from the common level that is for internal use only.
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Raised when a request made through LoadAd fails.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Raised when a custom template native ad is loaded.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }
}
