/*
 * Shows Android dialogs telling the user the property mode has changed, each one suppressible by
 * its own flag in the Droid user settings. Each method builds NotificationArgs for the current
 * activity's custom dialog. The negative button sets the matching flag and saves client settings,
 * so that prompt stops appearing. NotifyUpdate alone also changes the mode in AuthContext and
 * saves the profile before any prompt.
 */
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Text;

namespace ZENDENIX.Mobile.Droid
{
    public static class PropertyModeHelper
    {
        /// <summary>
        /// This only shows a prompt and does not change the mode; the message fills a resource
        /// format with the enum name of the mode.
        /// </summary>
        public static void NotifySwitch(PropertyMode propertyMode)
        {
            var settings = AuthContext.Settings as DroidUserSettings;

            if (!settings.PreventPropertyModeSwitchPrompt)
            {
                var activity = ApplicationContext.Activity;
                var notification = activity.CustomDialogBuilder();

                var args = new NotificationArgs();
                args.TitleResourceId = Resource.String.cdmt_audit_trail;
                args.Message = activity.GetString(Resource.String.msg_switching_property_mode).WithFormat(propertyMode.ToString());
                args.PositiveButtonText = "OK";
                args.NegativeButtonText = "Don't show again";
                // The lambda captures this settings instance, so a later button press sets the
                // flag on it and persists it.
                args.NegativeAction = () => { settings.PreventPropertyModeSwitchPrompt = true; settings.SaveClientSettings(); };
                args.CancelOnTouchOutside = false;

                notification.Show(args);
            }
        }

        public static void NotifySwitchBack(PropertySearchResultView property)
        {
            var settings = AuthContext.Settings as DroidUserSettings;

            if (!settings.PreventPropertyModeSwitchBackPrompt)
            {
                var activity = ApplicationContext.Activity;
                var notification = activity.CustomDialogBuilder();

                var args = new NotificationArgs();
                args.TitleResourceId = Resource.String.title_building_information;
                // The message uses the property's own street address and mode, not the current
                // AuthContext mode.
                args.Message = activity.GetString(Resource.String.msg_switching_property_mode_back).WithFormat(property.StreetAddress, property.PropertyMode.ToString());
                args.PositiveButtonText = "OK";
                args.NegativeButtonText = "Don't show again";
                args.NegativeAction = () => { settings.PreventPropertyModeSwitchBackPrompt = true; settings.SaveClientSettings(); };
                args.CancelOnTouchOutside = false;

                notification.Show(args);
            }
        }

        public static void NotifyUpdate(PropertyMode propertyMode, Action callback)
        {
            // The old mode is read before the overwrite so the message can name both the new and
            // the previous mode.
            var currentPropertyMode = AuthContext.PropertyMode;
            AuthContext.PropertyMode = propertyMode;
            // The callback runs after the mode is set, so it sees the new value, and before the
            // profile is saved.
            callback();

            AuthContext.SaveProfileAsync(AuthContext.Profile);

            var settings = AuthContext.Settings as DroidUserSettings;

            // The mode change and profile save have already happened whether or not this prompt is
            // suppressed.
            if (!settings.PreventPropertyModeUpdatePrompt)
            {
                var activity = ApplicationContext.Activity;
                var notification = activity.CustomDialogBuilder();

                var args = new NotificationArgs();
                args.Title = activity.GetString(Resource.String.alert_title_switch_property_mode);
                args.Message = activity.GetString(Resource.String.msg_update_property_mode).WithFormat(propertyMode.ToString(), currentPropertyMode.ToString());
                args.PositiveButtonText = "OK";
                args.NegativeButtonText = "Don't show again";
                args.NegativeAction = () => { settings.PreventPropertyModeUpdatePrompt = true; settings.SaveClientSettings(); };
                args.CancelOnTouchOutside = false;

                notification.Show(args);
            }
        }
    }
}
