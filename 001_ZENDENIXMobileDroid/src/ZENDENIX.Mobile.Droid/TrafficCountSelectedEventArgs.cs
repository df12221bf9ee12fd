/*
 * Selection event data for a traffic point, with the source defaulting to a map marker and three
 * flags for the raiser and handlers to set; nothing in this class reads them.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class TrafficCountSelectedEventArgs : ItemSelectedEventArgs<TrafficPointViewModel>
    {
        public TrafficCountSelectedEventArgs(TrafficPointViewModel trafficPoint, ItemSelectedSourceContext context = ItemSelectedSourceContext.MapMarker) : base(trafficPoint, context) { }

        public bool ShowEmptyTrafficCountDetails { get; set; }

        public bool DeselectTrafficCount { get; set; }

        public bool DisableTrafficCounts { get; set; }
    }
}
