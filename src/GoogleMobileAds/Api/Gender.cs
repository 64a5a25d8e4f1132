namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the testing gender to be used when making an ad request.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Represents an unknown gender used for testing an ad request.
        /// </summary>
        Unknown,

        /// <summary>
        /// Represents a male gender used for testing an ad request.
        /// </summary>
        Male,

        /// <summary>
        /// Represents a female gender used for testing and ad request.
        /// </summary>
        Female,
    }
}
