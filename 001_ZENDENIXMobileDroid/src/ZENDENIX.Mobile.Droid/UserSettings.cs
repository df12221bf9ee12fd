
/*
 * Plain property holder for location monitoring thresholds, with no behavior and no checks on its
 * values.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class LocationMonitoringThresholds //POCO
    {
        public string Name { get; set; }
		public decimal SmallestDisplacementMiles { get; set; }
        public int IntervalMinutes { get; set; }
       
        public int LocationRequest { get; set; }
    }
}
