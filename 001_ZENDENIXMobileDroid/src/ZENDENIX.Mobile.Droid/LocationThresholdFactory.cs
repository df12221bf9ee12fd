using System;
using Android.Gms.Location;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The location monitoring presets: how far the user must move, and how often the position is asked for.
    /// </summary>
    public class LocationThresholdFactory
    {
        /// <summary>
        /// The home screen: refreshes as far and as often as the user's settings say.
        /// </summary>
        public LocationMonitoringThresholds Ambient
        {
            // Built anew on every read, so a change to the user's settings shows up the next time
            // the preset is asked for.
            get
            {
                // Before any settings are loaded, a default UserSettings is used so the preset can
                // always be built.
                var settings = AuthContext.HasSettings ? AuthContext.Settings : new UserSettings();
                // Minutes are rounded up and never below 1: 2.5 gives 3, and 0.2, 0 or a negative
                // value all give 1, so the interval is never zero.
                return new LocationMonitoringThresholds
                {
                    Name = nameof(Ambient),
                    SmallestDisplacementMiles = settings.AmbientDataRefreshDistanceThresholdInMiles,
                    IntervalMinutes = Math.Max(1, (int)Math.Ceiling(settings.AmbientDataRefreshFrequencyInMinutes)),
                    LocationRequest = LocationRequest.PriorityBalancedPowerAccuracy
                };
            }
        }

        /// <summary>
        /// The result maps: follows the user closely.
        /// </summary>
        public LocationMonitoringThresholds Balanced => new LocationMonitoringThresholds
        {
            Name = nameof(Balanced),
            SmallestDisplacementMiles = 0.1m,
            IntervalMinutes = 1,
            LocationRequest = LocationRequest.PriorityBalancedPowerAccuracy
        };

        /// <summary>
        /// No screen needs the position: only large moves, seldom.
        /// </summary>
        public LocationMonitoringThresholds LowPower => new LocationMonitoringThresholds
        {
            Name = nameof(LowPower),
            SmallestDisplacementMiles = 1m,
            IntervalMinutes = 15,
            LocationRequest = LocationRequest.PriorityLowPower
        };
    }
}
