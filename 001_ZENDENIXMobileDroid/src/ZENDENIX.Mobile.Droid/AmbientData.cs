using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// What the home (ambient) screen shows about the user's surroundings
    /// </summary>
    public class AmbientData
    {
        /// <summary>
        /// The place the user stands in
        /// </summary>
        public LocationModel NearbyLocation { get; set; }

        /// <summary>
        /// The place whose market data is shown
        /// </summary>
        public LocationModel MarketDataLocation { get; set; }

        /// <summary>
        /// Property counts near the user, one per kind of search
        /// </summary>
        public List<AmbientSearchIndicator> Searches { get; set; }

        public List<IndicatorViewModel> MarketActivityIndicators { get; set; }
    }
}
