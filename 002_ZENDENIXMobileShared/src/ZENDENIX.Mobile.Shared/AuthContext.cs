/*
 * Keeps all sign-in state in one State object that is stored as a whole through ISettingsService
 * under StorageKey. Initialize must run first to load it. Every later change to State goes through
 * Change, which applies the change and saves under the lock. Getters read state without locking.
 * UserSettings is built lazily from the sign-in data and cached in settings. Update,
 * SaveProfileAsync, SaveUserSettingsAsync, Clear(true) and Initialize reset that cache so the next
 * read rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The signed-in user's tokens, profile and settings, kept on the device between starts
    /// </summary>
    public static class AuthContext
    {
        private const string StorageKey = "ZENDENIX.AuthContext";

        /// <summary>
        /// Change saves this whole object, so a field added here is kept across starts with the
        /// rest.
        /// </summary>
        private class State
        {
            public string EmailAddress;
            public string UserId;
            public Token AccessToken;
            public Token RefreshToken;
            public Token AccessTokenOfAssistantsRealtor;
            public bool IsDeviceNotLinked;
            public bool IsPasswordChangeRequired;
            public bool IsRealtorAssistant;
            /// <summary>
            /// Applies to a fresh State, on first start or when nothing was stored.
            /// </summary>
            public PropertyMode AnonymousPropertyMode = PropertyMode.Residential;
            public SigninDataResponse SigninData;
        }

        private static readonly object sync = new object();
        /// <summary>
        /// Never null: it starts as a new State and Initialize falls back to one.
        /// </summary>
        private static State state = new State();
        /// <summary>
        /// Cached UserSettings; null means Settings rebuilds it on the next read.
        /// </summary>
        private static UserSettings settings;

        public static event Action<string> EmailAddressChanged;

        /// <summary>
        /// Loads what the last session kept
        /// </summary>
        public static void Initialize()
        {
            // The stored value is read outside the lock and then swapped in. A missing entry
            // yields null, which becomes a fresh State.
            var stored = ServiceLocator.Get<ISettingsService>()?.Get<State>(StorageKey, () => null);
            lock (sync)
            {
                state = stored ?? new State();
                settings = null;
            }
        }

        public static string EmailAddress
        {
            get => state.EmailAddress;
            set
            {
                // Compared before the change so the event fires only for a real change. It is
                // raised after Change has released the lock.
                var changed = state.EmailAddress != value;
                Change(s => s.EmailAddress = value);
                if (changed)
                {
                    EmailAddressChanged?.Invoke(value);
                }
            }
        }

        public static string UserId { get => state.UserId; set => Change(s => s.UserId = value); }

        public static Token AccessToken { get => state.AccessToken; set => Change(s => s.AccessToken = value); }

        public static Token RefreshToken { get => state.RefreshToken; set => Change(s => s.RefreshToken = value); }

        public static Token AccessTokenOfAssistantsRealtor { get => state.AccessTokenOfAssistantsRealtor; set => Change(s => s.AccessTokenOfAssistantsRealtor = value); }

        public static bool IsDeviceNotLinked { get => state.IsDeviceNotLinked; set => Change(s => s.IsDeviceNotLinked = value); }

        public static bool IsPasswordChangeRequired { get => state.IsPasswordChangeRequired; set => Change(s => s.IsPasswordChangeRequired = value); }

        public static bool IsRealtorAssistant { get => state.IsRealtorAssistant; set => Change(s => s.IsRealtorAssistant = value); }

        /// <summary>
        /// Not part of State, so it is neither saved nor reset by Initialize or Clear.
        /// </summary>
        public static int? RemainingSigninAttempts { get; set; }

        public static bool IsAccessTokenExpired => IsExpired(AccessToken);

        public static bool IsRefreshTokenExpired => IsExpired(RefreshToken);

        public static SigninDataResponse SigninData => state.SigninData;

        /// <summary>
        /// The signed-in user's profile; an empty one before signing in
        /// </summary>
        public static ProfileModel Profile
        {
            // Without sign-in data this is a new empty profile on each read, so edits made to it
            // are not kept.
            get => state.SigninData?.Profile ?? new ProfileModel();
            // Creates the sign-in data on demand so a profile can be set before sign-in.
            set => Change(s => (s.SigninData ??= new SigninDataResponse()).Profile = value);
        }

        public static PropertyStatusDurationSettingsViewModel ResidentialPropertyStatusDurationSettings
        {
            get => state.SigninData?.ResidentialPropertyStatusDurationSettings;
            set => Change(s => (s.SigninData ??= new SigninDataResponse()).ResidentialPropertyStatusDurationSettings = value);
        }

        public static PropertyStatusDurationSettingsViewModel CommercialPropertyStatusDurationSettings
        {
            get => state.SigninData?.CommercialPropertyStatusDurationSettings;
            set => Change(s => (s.SigninData ??= new SigninDataResponse()).CommercialPropertyStatusDurationSettings = value);
        }

        /// <summary>
        /// For example, a profile preferring Commercial selects the commercial settings; any other
        /// mode selects the residential ones.
        /// </summary>
        public static PropertyStatusDurationSettingsViewModel PropertyStatusDurationSettings =>
            PropertyMode == PropertyMode.Commercial ? CommercialPropertyStatusDurationSettings : ResidentialPropertyStatusDurationSettings;

        /// <summary>
        /// The mode chosen before signing in
        /// </summary>
        public static PropertyMode AnonymousPropertyMode { get => state.AnonymousPropertyMode; set => Change(s => s.AnonymousPropertyMode = value); }

        /// <summary>
        /// The signed-in user's preferred mode, else the mode chosen before signing in
        /// </summary>
        public static PropertyMode PropertyMode
        {
            get => Profile?.PreferredPropertyMode ?? AnonymousPropertyMode;
            set
            {
                // The getter falls back to an empty profile, but the setter checks the real one:
                // before sign-in, the mode goes to AnonymousPropertyMode.
                if (state.SigninData?.Profile != null)
                {
                    Change(s => s.SigninData.Profile.PreferredPropertyMode = value);
                }
                else
                {
                    AnonymousPropertyMode = value;
                }
            }
        }

        public static bool HasSettings => state.SigninData?.UserSettings != null;

        public static UserSettings Settings
        {
            get
            {
                lock (sync)
                {
                    if (settings == null)
                    {
                        // The sign-in data's settings are used when present, otherwise an empty
                        // list; a registered ISettingsFactory is used when there is one.
                        var serverSettings = state.SigninData?.UserSettings ?? new List<UserSettingViewModel>();
                        var factory = ServiceLocator.Get<ISettingsFactory>();
                        settings = factory != null ? factory.Create(serverSettings) : new UserSettings(serverSettings);
                    }

                    return settings;
                }
            }
        }

        /// <summary>
        /// Shows token expiry times in round-trip format, not the token values.
        /// </summary>
        public static string DebugData =>
            $"User: {UserId}, Email: {EmailAddress}, AccessTokenExpiration: {AccessToken?.Expiration:o}, RefreshTokenExpiration: {RefreshToken?.Expiration:o}, " +
            $"DeviceNotLinked: {IsDeviceNotLinked}, PasswordChangeRequired: {IsPasswordChangeRequired}, RealtorAssistant: {IsRealtorAssistant}";

        /// <summary>
        /// Keeps the data gathered at sign-in
        /// </summary>
        public static void Update(SigninDataResponse signinData)
        {
            lock (sync)
            {
                // Cleared before the new data is stored so the next Settings read rebuilds from
                // it.
                settings = null;
            }

            Change(s => s.SigninData = signinData);
        }

        /// <summary>
        /// Forgets the access token; with <paramref name="all"/>, the refresh token and the user's data too
        /// </summary>
        public static void Clear(bool all)
        {
            Change(s =>
            {
                s.AccessToken = null;
                s.AccessTokenOfAssistantsRealtor = null;
                // With false, the refresh token, user id, flags and sign-in data stay. The email
                // address and anonymous mode stay in both cases.
                if (all)
                {
                    s.RefreshToken = null;
                    s.UserId = null;
                    s.IsDeviceNotLinked = false;
                    s.IsPasswordChangeRequired = false;
                    s.IsRealtorAssistant = false;
                    s.SigninData = null;
                }
            });

            if (all)
            {
                // The cached settings only go when the sign-in data they came from is dropped.
                lock (sync)
                {
                    settings = null;
                }
            }
        }

        public static async Task<ProfileModel> SaveProfileAsync(ProfileModel profile)
        {
            var saved = await DataSdk.Users.SaveProfileAsync(profile);
            if (saved != null)
            {
                // Profile replaced first so PropertyMode below reflects the saved profile's
                // preferred mode.
                Profile = saved;
                // the user settings are the profile's mode's, as the sign-in data brings them
                var userSettings = await DataSdk.Users.GetSettingsAsync(PropertyMode);
                lock (sync)
                {
                    settings = null;
                }

                // SigninData is non-null here because the Profile setter created it. A null answer
                // keeps the previous settings.
                Change(s => s.SigninData.UserSettings = userSettings ?? s.SigninData.UserSettings);
            }

            return saved;
        }

        public static async Task SaveUserSettingsAsync(List<UserSettingViewModel> userSettings)
        {
            var saved = await DataSdk.Users.SaveSettingsAsync(userSettings, PropertyMode);
            lock (sync)
            {
                settings = null;
            }

            // Keeps the server's returned list when there is one, otherwise the list that was
            // sent.
            Change(s => (s.SigninData ??= new SigninDataResponse()).UserSettings = saved ?? userSettings);
        }

        private static bool IsExpired(Token token)
        {
            // A token counts as expired if it is null, has no value, or its Expiration is at or
            // before the current UTC time, so Expiration is compared as UTC.
            return token == null || string.IsNullOrEmpty(token.Value) || token.Expiration <= DateTime.UtcNow;
        }

        private static void Change(Action<State> change)
        {
            // Mutation and save share the lock, so saves cannot interleave and each one includes
            // its change.
            lock (sync)
            {
                change(state);
                ServiceLocator.Get<ISettingsService>()?.Save(StorageKey, state);
            }
        }
    }
}
