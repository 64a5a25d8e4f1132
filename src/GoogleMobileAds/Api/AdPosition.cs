namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Defines possible positions for an ad in an app.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Aligns the ad to the top and centered on the screen. 
        /// </summary>
        Top,

        /// <summary>
        /// Aligns the ad to the bottom and centered on the screen. 
        /// </summary>
        Bottom,

        /// <summary>
        /// Aligns the ad to the top and left of the screen.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Aligns the ad to the top and right of the screen.
        /// </summary>
        TopRight,

        /// <summary>
        /// Aligns the ad to the bottom and left of the screen.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Aligns the ad to the bottom and right of the screen.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Aligns the ad to the center of the screen.
        /// </summary>
        Center,
    }
}
