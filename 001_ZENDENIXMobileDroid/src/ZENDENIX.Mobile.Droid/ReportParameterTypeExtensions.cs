using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class ReportParameterTypeExtensions
    {
        /// <summary>
        /// True when a report option of this input type shows its label beside its input
        /// </summary>
        public static bool ShowLabel(this ReportParameterType inputType)
        {
            // Every type except NotAssigned and Unknown shows a label, including types added
            // later.
            return inputType != ReportParameterType.NotAssigned && inputType != ReportParameterType.Unknown;
        }
    }
}
