/*
 * Carries a new GeoPointModel location to event handlers; the parameterless constructor leaves
 * Location null until it is set.
 */
using System;

using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class LocationChangedEventArgs : EventArgs
    {
        public GeoPointModel Location { get; set; }

        public LocationChangedEventArgs()
        {
        }

        public LocationChangedEventArgs(GeoPointModel location)
        {
            Location = location;
        }
    }
}
