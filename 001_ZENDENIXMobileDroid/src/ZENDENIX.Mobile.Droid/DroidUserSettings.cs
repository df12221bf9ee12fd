/*
 * Extends the shared user settings with Android-only values stored under extra keys. Both
 * constructors register those keys in the static ClientKeys collection, and each property reads or
 * writes through the base Get and Set by key. The default list gains a MapShowTraffic entry, and
 * DroidSettingsFactory lets shared code build this subclass from server settings.
 */
using System.Collections.Generic;
using System.Threading;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class DroidUserSettings : UserSettings
    {
        public DroidUserSettings() : base()
        {
            AddKeys();
        }

        public DroidUserSettings(List<UserSettingViewModel> serverSettings, bool updateClientSettings = true) : base(serverSettings, updateClientSettings)
        {
            AddKeys();
        }

        /// <summary>
        /// This runs after the base constructor on every construction, so the keys are added each
        /// time an instance is created; the lock on the shared collection stops concurrent
        /// constructions from adding at the same time.
        /// </summary>
        private void AddKeys()
        {
            Monitor.Enter(UserSettings.Keys.ClientKeys);
            UserSettings.Keys.ClientKeys.Add(DroidKeys.MapShowTraffic);
            UserSettings.Keys.ClientKeys.Add(DroidKeys.FingerprintContent);
            UserSettings.Keys.ClientKeys.Add(DroidKeys.FingerprintIv);
            UserSettings.Keys.ClientKeys.Add(DroidKeys.PreventPropertyModeSwitchPrompt);
            UserSettings.Keys.ClientKeys.Add(DroidKeys.PreventPropertyModeSwitchBackPrompt);
            Monitor.Exit(UserSettings.Keys.ClientKeys);
        }

        /// <summary>
        /// These key strings are shared by the properties, AddKeys and the defaults list; renaming
        /// one changes which stored value it reads.
        /// </summary>
        public static class DroidKeys
        {
            public const string MapShowTraffic = "MapShowTraffic";
            public const string FingerprintContent = "FingerprintContent";
            public const string FingerprintIv = "FingerprintIv";
            public const string PreventPropertyModeSwitchPrompt = "PreventPropertyModeSwitchPrompt";
            public const string PreventPropertyModeSwitchBackPrompt = "PreventPropertyModeSwitchBackPrompt";
            public const string PreventPropertyModeUpdatePrompt = "PreventPropertyModeUpdatePrompt";
        }
        
        public bool MapShowTraffic
        {
            get => Get<bool>(DroidKeys.MapShowTraffic);
            set => Set(DroidKeys.MapShowTraffic, value);
        }

        public string FingerprintContent
        {
            get => Get<string>(DroidKeys.FingerprintContent);
            set => Set(DroidKeys.FingerprintContent, value);
        }

        public string FingerprintIv
        {
            get => Get<string>(DroidKeys.FingerprintIv);
            set => Set(DroidKeys.FingerprintIv, value);
        }

        public bool PreventPropertyModeSwitchPrompt
        {
            get => Get<bool>(DroidKeys.PreventPropertyModeSwitchPrompt);
            set => Set(DroidKeys.PreventPropertyModeSwitchPrompt, value);
        }

        public bool PreventPropertyModeSwitchBackPrompt
        {
            get => Get<bool>(DroidKeys.PreventPropertyModeSwitchBackPrompt);
            set => Set(DroidKeys.PreventPropertyModeSwitchBackPrompt, value);
        }

        public bool PreventPropertyModeUpdatePrompt
        {
            get => Get<bool>(DroidKeys.PreventPropertyModeUpdatePrompt);
            set => Set(DroidKeys.PreventPropertyModeUpdatePrompt, value);
        }
        
        /// <summary>
        /// Starts from the base defaults and appends MapShowTraffic with false for both residential
        /// and commercial users.
        /// </summary>
        protected override List<UserSettingViewModel> GetClientSettingDefaults()
        {
            var settings = base.GetClientSettingDefaults();
            
            settings.Add(new UserSettingViewModel()
            {
                Key = DroidKeys.MapShowTraffic, ResidentialDefaultValue = "false", CommercialDefaultValue = "false"
            });
            
            return settings;
        }
    }

    public class DroidSettingsFactory : ISettingsFactory
    {
        /// <summary>
        /// Passes the server settings on, with updateClientSettings left at its default of true.
        /// </summary>
        public UserSettings Create(List<UserSettingViewModel> settings)
        {
            return new DroidUserSettings(settings);
        }
    }
}
