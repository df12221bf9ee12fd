/*
 * Contract for an analytics recorder covering sign-in, sign-out, mode changes, screen views,
 * events and exceptions. Screen and Event upload by default, and Referrer and IsDisabled are
 * settable.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public interface IAnalyticsService
    {
        void UpdateSettings();
        void SignIn();
        void SignOut();
        void ChangeApplicationMode(PropertyMode propertyMode);
        void Screen(string name, string propertyMode = null, bool upload = true);
        
        void Event(AnalyticsEvent evt, bool upload = true);
        void Exception(Exception ex);

        string Referrer { get; set; }
        bool IsDisabled { get; set; }
    }
}
