using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// An analytics event: the action the user took and the attributes that describe it.
    /// </summary>
    public class AnalyticsEvent
    {
        public AnalyticsEvent()
        {
        }

        public AnalyticsEvent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Dictionary<string, string> Attributes { get; set; }

        public override string ToString()
        {
            return Action;
        }
    }
}
