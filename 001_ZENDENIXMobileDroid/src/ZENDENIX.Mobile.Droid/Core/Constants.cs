using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Fixed choices the screens offer
    /// </summary>
    public static class Constants
    {
        private static bool initialized;

        /// <summary>
        /// Builds the choices; called once at start, again with reset to rebuild them
        /// </summary>
        public static void Initialize(bool reset)
        {
            if (initialized && !reset)
            {
                return;
            }

            Search.Filters.DateRangeOptions = new List<KeyValuePair<string, int>>
            {
                new KeyValuePair<string, int>("Any Time", 0),
                new KeyValuePair<string, int>("Last 30 Days", 30),
                new KeyValuePair<string, int>("Last 60 Days", 60),
                new KeyValuePair<string, int>("Last 90 Days", 90),
                new KeyValuePair<string, int>("Last 6 Months", 180),
                new KeyValuePair<string, int>("Last 12 Months", 365),
                new KeyValuePair<string, int>("Last 2 Years", 730),
                new KeyValuePair<string, int>("Last 3 Years", 1095)
            };
            Search.Filters.OpenHouseOptions = new List<KeyValuePair<string, int>>(SearchCriteriaSettings.OpenHouseDateRangeOptions);
            initialized = true;
        }

        public static class Search
        {
            public static class Filters
            {
                internal static List<KeyValuePair<string, int>> DateRangeOptions;
                internal static List<KeyValuePair<string, int>> OpenHouseOptions;

                /// <summary>
                /// Closed-date choices: label and number of days back from today (0: any time)
                /// </summary>
                public static List<KeyValuePair<string, int>> DATE_RANGE_OPTIONS
                {
                    get
                    {
                        Initialize(false);
                        return DateRangeOptions;
                    }
                }

                /// <summary>
                /// Open-house choices: label and number of days ahead of today
                /// </summary>
                public static List<KeyValuePair<string, int>> OPEN_HOUSE_OPTIONS
                {
                    get
                    {
                        Initialize(false);
                        return OpenHouseOptions;
                    }
                }
            }
        }
    }
}
