namespace GoogleMobileAds.Api
{
    /// Type for Native Ad Formats.
    public enum NativeAdType
    {
        /// Native Ads Styled With Ad Manager's Custom Native Ads.
        CustomTemplate,
    }

}
