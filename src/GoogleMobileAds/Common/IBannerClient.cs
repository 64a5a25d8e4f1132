namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    // The client as seen from the common level that is for internal use only.
    public interface IBannerClient
    {
        // These are all the events a banner ad can send back to you.  The event
        // handlers should set in this interface.  Any new ad network should
        // implement this interface to send back events properly.
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates the view anchored to one of the preset screen positions.
        /// </summary>
        void CreateBannerView(
                string adUnitId,
                AdSize adSize,
                AdPosition position);

        /// <summary>
        /// Creates the view at explicit x and y coordinates instead of at a preset position.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        /// <summary>
        /// Releases the banner view; the show and hide calls apply to the view that was created.
        /// </summary>
        void DestroyBannerView();
    }
}
