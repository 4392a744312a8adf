/*
 * Stores extra key/value settings for an ad mediation network. Subclasses supply the names of the
 * Android and iOS builder classes for those extras, and this base class holds the settings as
 * string pairs.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    /// <summary>
    /// Base class for mediation network extras.
    /// </summary>
    public abstract class MediationExtras
    {
        /// <summary>
        /// Get mediation adapter network extras for Android.
        /// </summary>
        /// <value>The android mediation extra builder class.</value>
        public abstract string AndroidMediationExtraBuilderClassName { get; }

        /// <summary>
        /// Get mediation adapter network extras for iOS.
        /// </summary>
        /// <value>The iOS mediation extra builder class.</value>
        public abstract string IOSMediationExtraBuilderClassName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediationExtras"/> class
        /// with an empty set of extras.
        /// </summary>
        public MediationExtras()
        {
            // Extras starts empty, never null, so callers can add entries straight away.
            this.Extras = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the extras.
        /// </summary>
        /// <value> The extras. </value>
        public Dictionary<string, string> Extras { get; protected set; }
    }
}
