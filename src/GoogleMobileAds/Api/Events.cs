using System;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
    #region Event Args

    /// <summary>
    /// Native template ad event type.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the native template ad.
        /// </summary>
        /// <value>The native custom template ad.</value>
        public CustomNativeTemplateAd nativeAd { get; set; }
    }

    /// <summary>
    /// Ad failed to load event args.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }
    #endregion
}
