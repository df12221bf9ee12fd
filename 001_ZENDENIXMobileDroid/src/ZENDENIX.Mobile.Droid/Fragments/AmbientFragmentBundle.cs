/*
 * Holds the ambient screen state kept across reloads: ambient data, location, market areas, flags
 * and the selected page. Auto-refresh starts enabled, and SelectedIndex starts at -1, meaning no
 * page has been chosen yet.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class AmbientFragmentBundle : FragmentBundle
    {
        public AmbientData AmbientData { get; set; }
        public GeoPointModel Location { get; set; }
        public List<MarketAreaModel> MarketAreas { get; set; }
        public bool ShowMarketAreas { get; set; }
        public bool AutoRefreshEnabled { get; set; }
        public int SelectedIndex { get; set; }

        public AmbientFragmentBundle() : base()
        {
            AutoRefreshEnabled = true;
            SelectedIndex = -1;
        }
    }
}
