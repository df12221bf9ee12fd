using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    public static class AnalyticsConstants
    {
        private const string ProductionTrackingId = "UA-00000000-1";
        private const string TestTrackingId = "UA-00000000-2";
        private const string DevelopmentTrackingId = "UA-00000000-3";

        /// <summary>
        /// Google Analytics custom dimensions, by index.
        /// </summary>
        public enum CustomDimensions
        {
            /// <summary>
            /// The value is the dimension's index in the Analytics property, so Mode is sent as
            /// index 1.
            /// </summary>
            Mode = 1
        }

        /// <summary>
        /// The Google Analytics property that the API environment in use reports to.
        /// </summary>
        public static string GetGATrackingId()
        {
            // Until settings are loaded, events go to the production property.
            var environment = AuthContext.HasSettings ? AuthContext.Settings.ApiEnvironment : BuildEnvironment.Prod;
            switch (environment)
            {
                case BuildEnvironment.Dev:
                    return DevelopmentTrackingId;
                case BuildEnvironment.Test:
                    return TestTrackingId;
                // Prod and any environment other than Dev and Test report to the production
                // property.
                default:
                    return ProductionTrackingId;
            }
        }
    }
}
