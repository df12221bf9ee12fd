/*
 * Holds the user's settings as string key/value entries that carry residential and commercial
 * defaults, merging the server's list with client-only entries read from device storage. The typed
 * properties and Get/Set convert between these strings and values using the invariant culture. A
 * missing, null or unconvertible value falls back to a default chosen by AuthContext.PropertyMode:
 * first the entry's own default for that mode, then the built-in list, then default(T).
 * ServerSettings and SaveClientSettings split the entries by Keys.ClientKeys. One lock guards the
 * entry dictionary, and entries passed in or out are copies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.AmbientEnums;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The user's settings: the settings the server keeps for the user (LoginDataViewModel.UserSettings)
    /// plus the client-only settings kept on the device (see Keys.ClientKeys).
    /// A setting without a value takes the default of the current property mode.
    /// </summary>
    public class UserSettings
    {
        /// <summary>Key under which the client-only settings are kept through ISettingsService.</summary>
        public const string ClientSettingsStorageKey = "ZENDENIX.Mobile.Shared.UserSettings.ClientSettings";

        /// <summary>
        /// The key names. Lookups everywhere here ignore case, so "searchradiusinmiles" finds the
        /// same entry.
        /// </summary>
        public static class Keys
        {
            /// <summary>
            /// Keys in this first group are not in ClientKeys, so ServerSettings returns them for
            /// saving on the server.
            /// </summary>
            public const string SearchRadiusInMiles = "SearchRadiusInMiles";
            public const string SearchResultsPageSize = "SearchResultsPageSize";
            public const string SearchResultsShowPolygons = "SearchResultsShowPolygons";
            public const string SearchResultsShowParcelBoundaries = "SearchResultsShowParcelBoundaries";
            public const string AmbientDefaultPage = "AmbientDefaultPage";
            public const string AmbientSearchPageVisible = "AmbientSearchPageVisible";
            public const string AmbientNearbyPropertiesPageVisible = "AmbientNearbyPropertiesPageVisible";
            public const string AmbientLocalMarketDataPageVisible = "AmbientLocalMarketDataPageVisible";
            public const string AmbientOverrideLocation = "AmbientOverrideLocation";
            public const string AmbientOverrideLocationAddress = "AmbientOverrideLocationAddress";
            public const string AmbientOverrideLocationLatitude = "AmbientOverrideLocationLatitude";
            public const string AmbientOverrideLocationLongitude = "AmbientOverrideLocationLongitude";
            public const string AmbientDataRefreshFrequencyInMinutes = "AmbientDataRefreshFrequencyInMinutes";
            public const string AmbientDataRefreshDistanceThresholdInMiles = "AmbientDataRefreshDistanceThresholdInMiles";
            public const string ReportStatusPollingFrequencyInSeconds = "ReportStatusPollingFrequencyInSeconds";

            // client-only
            public const string ApiEnvironment = "ApiEnvironment";
            public const string WelcomeGuideViewed = "WelcomeGuideViewed";
            public const string ReportDeliveryMethod = "ReportDeliveryMethod";
            public const string MapDisplayMode = "MapDisplayMode";
            public const string LastSessionLogDate = "LastSessionLogDate";
            public const string PropertySearchResultsSortColumnId = "PropertySearchResultsSortColumnId";
            public const string PropertySearchResultsSortDirection = "PropertySearchResultsSortDirection";

            /// <summary>
            /// Keys kept on the device only (never sent to the server). Platforms add their own; lock it while changing it.
            /// </summary>
            public static readonly HashSet<string> ClientKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                ApiEnvironment,
                WelcomeGuideViewed,
                ReportDeliveryMethod,
                MapDisplayMode,
                LastSessionLogDate,
                PropertySearchResultsSortColumnId,
                PropertySearchResultsSortDirection
            };

            /// <summary>The settings of the user settings screen (home location, radius, home pages).</summary>
            internal static readonly string[] UserPreferenceKeys =
            {
                AmbientOverrideLocation,
                AmbientOverrideLocationAddress,
                AmbientOverrideLocationLatitude,
                AmbientOverrideLocationLongitude,
                SearchRadiusInMiles,
                AmbientSearchPageVisible,
                AmbientNearbyPropertiesPageVisible,
                AmbientLocalMarketDataPageVisible
            };
        }

        /// <summary>
        /// Guards the settings dictionary only. ClientKeys is guarded by locking the set itself,
        /// and the defaults cache is not locked.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Not readonly because Clone replaces it in the copy. Every entry stored here is created
        /// in this class, so Set changes no object that a caller passed in.
        /// </summary>
        private Dictionary<string, UserSettingViewModel> settings = new Dictionary<string, UserSettingViewModel>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled lazily by BuiltInDefaults. The MemberwiseClone in Clone shares this cache, and
        /// the sync lock, between a clone and its original.
        /// </summary>
        private Dictionary<string, UserSettingViewModel> defaults;

        /// <summary>
        /// Starts with no server settings, then reads the client-only settings from the device.
        /// </summary>
        public UserSettings() : this(null)
        {
        }

        /// <param name="serverSettings">The settings from the server (LoginDataViewModel.UserSettings).</param>
        /// <param name="updateClientSettings">Whether the client-only settings kept on the device are read into these settings.</param>
        public UserSettings(List<UserSettingViewModel> serverSettings, bool updateClientSettings = true)
        {
            // A null list leaves only the device settings. Entries with a null or empty key are
            // skipped. When keys differ only in case, the later entry wins.
            if (serverSettings != null)
            {
                foreach (var setting in serverSettings.Where(s => s != null && !string.IsNullOrEmpty(s.Key)))
                {
                    settings[setting.Key] = Copy(setting);
                }
            }

            // Runs after the server entries are stored, so the device values of client keys
            // replace any server values for the same keys.
            if (updateClientSettings)
            {
                LoadClientSettings();
            }
        }

        #region Settings

        /// <summary>
        /// Each property reads or writes the dictionary on every access through Get and Set;
        /// nothing is cached, so a change in property mode shows up in the defaults at once.
        /// </summary>
        public BuildEnvironment ApiEnvironment
        {
            get => Get<BuildEnvironment>(Keys.ApiEnvironment);
            set => Set(Keys.ApiEnvironment, value);
        }

        public bool WelcomeGuideViewed
        {
            get => Get<bool>(Keys.WelcomeGuideViewed);
            set => Set(Keys.WelcomeGuideViewed, value);
        }

        public ReportDeliveryMethod ReportDeliveryMethod
        {
            get => Get<ReportDeliveryMethod>(Keys.ReportDeliveryMethod);
            set => Set(Keys.ReportDeliveryMethod, value);
        }

        public MapType MapDisplayMode
        {
            get => Get<MapType>(Keys.MapDisplayMode);
            set => Set(Keys.MapDisplayMode, value);
        }

        /// <summary>
        /// Set writes this with the round-trip "o" format, and TryConvert parses it with
        /// RoundtripKind, so the DateTimeKind survives storage.
        /// </summary>
        public DateTime? LastSessionLogDate
        {
            get => Get<DateTime?>(Keys.LastSessionLogDate);
            set => Set(Keys.LastSessionLogDate, value);
        }

        public int? PropertySearchResultsSortColumnId
        {
            get => Get<int?>(Keys.PropertySearchResultsSortColumnId);
            set => Set(Keys.PropertySearchResultsSortColumnId, value);
        }

        public SortDirection? PropertySearchResultsSortDirection
        {
            get => Get<SortDirection?>(Keys.PropertySearchResultsSortDirection);
            set => Set(Keys.PropertySearchResultsSortDirection, value);
        }

        public decimal SearchRadiusInMiles
        {
            get => Get<decimal>(Keys.SearchRadiusInMiles);
            set => Set(Keys.SearchRadiusInMiles, value);
        }

        public int SearchResultsPageSize
        {
            get => Get<int>(Keys.SearchResultsPageSize);
            set => Set(Keys.SearchResultsPageSize, value);
        }

        public bool SearchResultsShowPolygons
        {
            get => Get<bool>(Keys.SearchResultsShowPolygons);
            set => Set(Keys.SearchResultsShowPolygons, value);
        }

        public bool SearchResultsShowParcelBoundaries
        {
            get => Get<bool>(Keys.SearchResultsShowParcelBoundaries);
            set => Set(Keys.SearchResultsShowParcelBoundaries, value);
        }

        public AmbientPage AmbientDefaultPage
        {
            get => Get<AmbientPage>(Keys.AmbientDefaultPage);
            set => Set(Keys.AmbientDefaultPage, value);
        }

        public bool AmbientSearchPageVisible
        {
            get => Get<bool>(Keys.AmbientSearchPageVisible);
            set => Set(Keys.AmbientSearchPageVisible, value);
        }

        public bool AmbientNearbyPropertiesPageVisible
        {
            get => Get<bool>(Keys.AmbientNearbyPropertiesPageVisible);
            set => Set(Keys.AmbientNearbyPropertiesPageVisible, value);
        }

        public bool AmbientLocalMarketDataPageVisible
        {
            get => Get<bool>(Keys.AmbientLocalMarketDataPageVisible);
            set => Set(Keys.AmbientLocalMarketDataPageVisible, value);
        }

        public bool AmbientOverrideLocation
        {
            get => Get<bool>(Keys.AmbientOverrideLocation);
            set => Set(Keys.AmbientOverrideLocation, value);
        }

        public string AmbientOverrideLocationAddress
        {
            get => Get<string>(Keys.AmbientOverrideLocationAddress);
            set => Set(Keys.AmbientOverrideLocationAddress, value);
        }

        public decimal? AmbientOverrideLocationLatitude
        {
            get => Get<decimal?>(Keys.AmbientOverrideLocationLatitude);
            set => Set(Keys.AmbientOverrideLocationLatitude, value);
        }

        public decimal? AmbientOverrideLocationLongitude
        {
            get => Get<decimal?>(Keys.AmbientOverrideLocationLongitude);
            set => Set(Keys.AmbientOverrideLocationLongitude, value);
        }

        public double AmbientDataRefreshFrequencyInMinutes
        {
            get => Get<double>(Keys.AmbientDataRefreshFrequencyInMinutes);
            set => Set(Keys.AmbientDataRefreshFrequencyInMinutes, value);
        }

        public decimal AmbientDataRefreshDistanceThresholdInMiles
        {
            get => Get<decimal>(Keys.AmbientDataRefreshDistanceThresholdInMiles);
            set => Set(Keys.AmbientDataRefreshDistanceThresholdInMiles, value);
        }

        public int ReportStatusPollingFrequencyInSeconds
        {
            get => Get<int>(Keys.ReportStatusPollingFrequencyInSeconds);
            set => Set(Keys.ReportStatusPollingFrequencyInSeconds, value);
        }

        #endregion

        /// <summary>
        /// The settings that are kept by the server (everything but the client keys), to save with AuthContext.SaveUserSettingsAsync.
        /// </summary>
        public List<UserSettingViewModel> ServerSettings
        {
            // Returns copies, so changing the returned entries leaves these settings as they are.
            // Entries cleared by ResetToDefaultValue are included with a null Value. Keys that
            // platforms add to ClientKeys are left out.
            get
            {
                lock (sync)
                {
                    return settings.Values.Where(s => !IsClientKey(s.Key)).Select(Copy).ToList();
                }
            }
        }

        /// <summary>
        /// The built-in defaults, used where the server gives neither a value nor a default for a key.
        /// </summary>
        protected virtual List<UserSettingViewModel> GetClientSettingDefaults()
        {
            // Each built-in default is the same for both modes. Enum defaults are written as
            // integer strings, the same form Set writes. A null default makes Get return
            // default(T), such as null for the nullable properties. This method is called at most
            // once per instance and its result is cached.
            return new List<UserSettingViewModel>
            {
                Default(Keys.ApiEnvironment, ((int)BuildEnvironment.Prod).ToString(CultureInfo.InvariantCulture)),
                Default(Keys.WelcomeGuideViewed, "false"),
                Default(Keys.ReportDeliveryMethod, ((int)ReportDeliveryMethod.DisplayNow).ToString(CultureInfo.InvariantCulture)),
                Default(Keys.MapDisplayMode, ((int)MapType.Standard).ToString(CultureInfo.InvariantCulture)),
                Default(Keys.LastSessionLogDate, null),
                Default(Keys.PropertySearchResultsSortColumnId, null),
                Default(Keys.PropertySearchResultsSortDirection, null),
                Default(Keys.SearchRadiusInMiles, "1"),
                Default(Keys.SearchResultsPageSize, "50"),
                Default(Keys.SearchResultsShowPolygons, "false"),
                Default(Keys.SearchResultsShowParcelBoundaries, "false"),
                Default(Keys.AmbientDefaultPage, ((int)AmbientPage.Search).ToString(CultureInfo.InvariantCulture)),
                Default(Keys.AmbientSearchPageVisible, "true"),
                Default(Keys.AmbientNearbyPropertiesPageVisible, "true"),
                Default(Keys.AmbientLocalMarketDataPageVisible, "true"),
                Default(Keys.AmbientOverrideLocation, "false"),
                Default(Keys.AmbientOverrideLocationAddress, null),
                Default(Keys.AmbientOverrideLocationLatitude, null),
                Default(Keys.AmbientOverrideLocationLongitude, null),
                Default(Keys.AmbientDataRefreshFrequencyInMinutes, "5"),
                Default(Keys.AmbientDataRefreshDistanceThresholdInMiles, "0.5"),
                Default(Keys.ReportStatusPollingFrequencyInSeconds, "60")
            };
        }

        /// <summary>
        /// Gets the value of a setting, or its default (of the current property mode) when it has none.
        /// </summary>
        public T Get<T>(string key)
        {
            // The value is read under the lock and converted outside it. For example, a stored
            // "\"25\"" read as int becomes 25; "abc" read as int fails to convert and the mode
            // default is returned, as it is for a key that is missing.
            string value;
            lock (sync)
            {
                value = settings.TryGetValue(key, out var setting) ? setting.Value : null;
            }

            if (value != null && TryConvert(value, out T result))
            {
                return result;
            }

            return GetDefaultValue<T>(key);
        }

        public void Set<T>(string key, T value)
        {
            // Converted before taking the lock. A null value is stored as null text, which Get
            // treats as no value, so Set(key, null) acts like ResetToDefaultValue but also creates
            // the entry if it is missing.
            var text = ToSettingString(value);
            lock (sync)
            {
                // An existing entry keeps its server defaults. A new entry has none, so
                // GetDefaultValue goes straight to the built-in defaults for it.
                if (settings.TryGetValue(key, out var setting))
                {
                    setting.Value = text;
                }
                else
                {
                    settings[key] = new UserSettingViewModel { Key = key, Value = text };
                }
            }
        }

        /// <summary>
        /// Clears the value of a setting, so that it takes its default again.
        /// </summary>
        public void ResetToDefaultValue(string key)
        {
            // The entry is kept so that its server defaults still apply. A key that is missing is
            // left alone.
            lock (sync)
            {
                if (settings.TryGetValue(key, out var setting))
                {
                    setting.Value = null;
                }
            }
        }

        public bool IsDefaultValue<T>(string key)
        {
            // Compares converted values, so the stored "1.0" and the default "1" for a decimal are
            // equal, and an unset key always counts as default.
            return EqualityComparer<T>.Default.Equals(Get<T>(key), GetDefaultValue<T>(key));
        }

        /// <summary>
        /// True when none of the settings of the user settings screen (home location, radius, home pages) has been changed.
        /// </summary>
        public bool HasDefaultValues()
        {
            // The method group resolves to the private string overload, because the generic
            // overload's T cannot be inferred here.
            return Keys.UserPreferenceKeys.All(IsDefaultValue);
        }

        /// <summary>
        /// A copy of these settings (of the same type), changed without changing these.
        /// </summary>
        public UserSettings Clone()
        {
            // MemberwiseClone keeps the runtime type, so a subclass's overridden defaults carry
            // over. Its copy of the settings field still points at the original dictionary, so
            // that field is replaced below.
            var clone = (UserSettings)MemberwiseClone();
            lock (sync)
            {
                // The source keys are already unique ignoring case, so ToDictionary cannot meet a
                // duplicate key here.
                clone.settings = settings.Values.Select(Copy).ToDictionary(s => s.Key, StringComparer.OrdinalIgnoreCase);
            }
            return clone;
        }

        /// <summary>
        /// Keeps the client-only settings on the device.
        /// </summary>
        public void SaveClientSettings()
        {
            // With no ISettingsService registered, nothing is saved and no error is raised.
            var settingsService = ServiceLocator.Get<ISettingsService>();
            if (settingsService == null)
            {
                return;
            }

            List<UserSettingViewModel> clientSettings;
            lock (sync)
            {
                // Copies are taken under the lock and saved outside it. Entries whose Value is
                // null are saved too, so their defaults survive a reload.
                clientSettings = settings.Values.Where(s => IsClientKey(s.Key)).Select(Copy).ToList();
            }

            // The list is never null, so SettingsService stores it rather than deleting the stored
            // entry.
            settingsService.Save(ClientSettingsStorageKey, clientSettings);
        }

        #region Privates

        private void LoadClientSettings()
        {
            var settingsService = ServiceLocator.Get<ISettingsService>();
            if (settingsService == null)
            {
                return;
            }

            // With no default generator, Get returns null when nothing has been stored under this
            // key.
            var clientSettings = settingsService.Get<List<UserSettingViewModel>>(ClientSettingsStorageKey);
            if (clientSettings == null)
            {
                return;
            }

            lock (sync)
            {
                foreach (var setting in clientSettings.Where(s => s != null && !string.IsNullOrEmpty(s.Key)))
                {
                    // The device is the authority for client keys; platform keys may not be registered yet, and the server does not know them.
                    if (IsClientKey(setting.Key) || !settings.ContainsKey(setting.Key))
                    {
                        // Stores a copy, so the list read from storage is not shared with this
                        // object.
                        settings[setting.Key] = Copy(setting);
                    }
                }
            }
        }

        private static bool IsClientKey(string key)
        {
            // Locks the set itself, the same object that platform code is told to lock when it
            // adds keys.
            lock (Keys.ClientKeys)
            {
                return Keys.ClientKeys.Contains(key);
            }
        }

        /// <summary>
        /// The fallback order is: the entry's default for the current mode, then the built-in
        /// default for that mode, then default(T). For example, in commercial mode an entry for
        /// SearchResultsPageSize with CommercialDefaultValue "25" gives 25; if that default is null
        /// it gives the built-in 50; for an unknown key it gives 0.
        /// </summary>
        private T GetDefaultValue<T>(string key)
        {
            // The mode is read once, so both lookups below use the same mode.
            var commercial = IsCommercialMode();
            UserSettingViewModel setting;
            lock (sync)
            {
                settings.TryGetValue(key, out setting);
            }

            var value = setting == null ? null : (commercial ? setting.CommercialDefaultValue : setting.ResidentialDefaultValue);
            // A server default that does not convert to T falls through to the built-in default.
            if (value != null && TryConvert(value, out T result))
            {
                return result;
            }

            if (BuiltInDefaults.TryGetValue(key, out var builtIn))
            {
                value = commercial ? builtIn.CommercialDefaultValue : builtIn.ResidentialDefaultValue;
                if (value != null && TryConvert(value, out result))
                {
                    return result;
                }
            }

            return default;
        }

        /// <summary>
        /// Follows the same order as GetDefaultValue but does no conversion, so a non-null server
        /// default wins here even when it would not parse.
        /// </summary>
        private string GetDefaultString(string key)
        {
            var commercial = IsCommercialMode();
            UserSettingViewModel setting;
            lock (sync)
            {
                settings.TryGetValue(key, out setting);
            }

            var value = setting == null ? null : (commercial ? setting.CommercialDefaultValue : setting.ResidentialDefaultValue);
            if (value == null && BuiltInDefaults.TryGetValue(key, out var builtIn))
            {
                value = commercial ? builtIn.CommercialDefaultValue : builtIn.ResidentialDefaultValue;
            }

            return value;
        }

        /// <summary>
        /// Compares the strings as stored, without knowing the type. An unset value counts as
        /// default. When there is no default, the value counts as default only if it is blank after
        /// unquoting, as "\" \"" is. Otherwise the two strings are unquoted and compared ignoring
        /// case, so "True" matches "true", and then as numbers, so "0.50" matches "0.5".
        /// </summary>
        private bool IsDefaultValue(string key)
        {
            string value;
            lock (sync)
            {
                value = settings.TryGetValue(key, out var setting) ? setting.Value : null;
            }

            if (value == null)
            {
                return true;
            }

            var defaultValue = GetDefaultString(key);
            if (defaultValue == null)
            {
                return Unquote(value).Length == 0;
            }

            value = Unquote(value);
            defaultValue = Unquote(defaultValue);
            if (string.Equals(value, defaultValue, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // NumberStyles.Any also accepts signs, thousands separators, exponents and currency
            // symbols in either string.
            return decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var number)
                && decimal.TryParse(defaultValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var defaultNumber)
                && number == defaultNumber;
        }

        /// <summary>
        /// Built on first use from GetClientSettingDefaults. A null list gives an empty map,
        /// entries without a key are skipped, and for duplicate keys the later entry wins.
        /// </summary>
        private Dictionary<string, UserSettingViewModel> BuiltInDefaults
        {
            get
            {
                if (defaults == null)
                {
                    var list = GetClientSettingDefaults() ?? new List<UserSettingViewModel>();
                    var map = new Dictionary<string, UserSettingViewModel>(StringComparer.OrdinalIgnoreCase);
                    foreach (var setting in list.Where(s => s != null && !string.IsNullOrEmpty(s.Key)))
                    {
                        map[setting.Key] = setting;
                    }
                    defaults = map;
                }
                return defaults;
            }
        }

        private static bool IsCommercialMode()
        {
            // Read on every call, so a change of property mode changes the defaults that Get
            // returns from then on.
            return AuthContext.PropertyMode == PropertyMode.Commercial;
        }

        private static UserSettingViewModel Default(string key, string value)
        {
            return new UserSettingViewModel { Key = key, ResidentialDefaultValue = value, CommercialDefaultValue = value };
        }

        /// <summary>
        /// Copies the four fields this class uses, so a stored entry and a returned entry never
        /// share an instance.
        /// </summary>
        private static UserSettingViewModel Copy(UserSettingViewModel setting)
        {
            return new UserSettingViewModel
            {
                Key = setting.Key,
                Value = setting.Value,
                ResidentialDefaultValue = setting.ResidentialDefaultValue,
                CommercialDefaultValue = setting.CommercialDefaultValue
            };
        }

        /// <summary>
        /// Trims the text and strips one pair of enclosing double quotes, then trims again. For
        /// example, "  \" 5 \" " becomes "5". A lone quote character is left as it is.
        /// </summary>
        private static string Unquote(string value)
        {
            var text = value.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2).Trim();
            }
            return text;
        }

        /// <summary>
        /// Produces the invariant forms that TryConvert reads back. Enum comes before IFormattable
        /// because enums are IFormattable and would otherwise be written by name; DateTime comes
        /// before it to get the "o" format. Numbers use the invariant culture, so 0.5m is written
        /// as "0.5" and never "0,5".
        /// </summary>
        private static string ToSettingString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case bool flag:
                    return flag ? "true" : "false";
                case Enum enumValue:
                    return Convert.ToInt64(enumValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static bool TryConvert<T>(string value, out T result)
        {
            result = default;
            var type = typeof(T);
            if (type == typeof(string))
            {
                // Strings are returned exactly as stored, quotes included; only the other types
                // are unquoted.
                result = (T)(object)value;
                return true;
            }

            var text = Unquote(value);
            var underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                // For a nullable T, an empty string or "null" in any case is a successful
                // conversion to null.
                if (text.Length == 0 || string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                type = underlyingType;
            }

            // For a non-nullable T, an empty string fails, so the caller falls back to the
            // default.
            if (text.Length == 0)
            {
                return false;
            }

            try
            {
                object converted;
                if (type.IsEnum)
                {
                    // Ignores case and accepts either a name or a number, for example "standard"
                    // or "1". A number with no named member still parses.
                    converted = Enum.Parse(type, text, true);
                }
                else if (type == typeof(bool))
                {
                    // bool.TryParse accepts "true" or "false" in any case, and the "1"/"0" branch
                    // handles numeric flags.
                    if (bool.TryParse(text, out var flag))
                    {
                        converted = flag;
                    }
                    else if (text == "1" || text == "0")
                    {
                        converted = text == "1";
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (type == typeof(DateTime))
                {
                    converted = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                else if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var number) && IsNumeric(type))
                {
                    converted = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Other types go through their IConvertible conversion from string. A type
                    // that string cannot convert to throws InvalidCastException, which is caught
                    // below.
                    converted = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }

                result = (T)converted;
                return true;
            }
            catch (Exception exc) when (exc is FormatException || exc is InvalidCastException || exc is OverflowException || exc is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// These are the types that the decimal branch of TryConvert may convert to. Char and the
        /// other types use the plain string conversion instead.
        /// </summary>
        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
