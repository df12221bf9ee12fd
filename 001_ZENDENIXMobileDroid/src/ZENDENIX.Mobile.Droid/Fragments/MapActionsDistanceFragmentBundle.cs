/*
 * Carries the distance screen's inputs: the search kind, its identifiers and criteria, the map
 * centre and zoom, and the seek bar index that selects the radius.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class MapActionsDistanceFragmentBundle : FragmentBundle
    {
        public bool IsPropertySearch { get; set; }
        public Guid InstanceId { get; set; }
        public long SearchCriteriaId { get; set; }
        public PropertySearchCriteriaModel PropertySearchCriteria { get; set; }
        public GeoPointModel Location { get; set; }
        public float Zoom { get; set; }
        public int SeekBarIndex { get; set; }
    }
}
