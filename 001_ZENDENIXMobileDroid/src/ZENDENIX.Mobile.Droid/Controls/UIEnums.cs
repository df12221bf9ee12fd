/*
 * Holds shared UI enums and constants: list row types, seek bar and toggle colors, map action bar
 * modes, settings groups, service types, permission request codes and dialog keys.
 */
namespace ZENDENIX.Mobile.Droid
{
    public static class UIEnums
    {
        public enum ChildViewType
        {
            /// <summary>
            /// Record starts at 1, so LoadingIndicator is 2.
            /// </summary>
            Record = 1,
            LoadingIndicator,
        }

        public enum SeekBarColor
        {
            Black = 0,
            Blue,
            Red,
        }

        public enum PropertyMapActionBar
        {
            Default = 0,
            Draw       = 1,
            Traffic    = 2,
            MapView    = 3,
            Schools    = 4,
        }

        public enum SettingsGroupType
        {
            /// <summary>
            /// The settings group values skip 3.
            /// </summary>
            Welcome_Guide = 0,
            Profile = 1,
            User_Settings = 2,
            Access_To_ZENDENIX = 4,
            MLS_CIE_Sources = 5,
            FAQs = 6,
            Legal = 7,
            Testing = 8,
        }
    }

    public enum ServiceType
    {
        ReportPollingService = 1,
    }

    public static class PermissionRequestCodes
    {
        /// <summary>
        /// Request codes run from 511 to 522, each distinct, so a permission result can be matched
        /// to the request that caused it.
        /// </summary>
        public const int CallPhone = 511;
        public const int GetLocation = 512;
        public const int WriteExternalStorage = 513;
        public const int ReadContacts = 514;
        public const int WriteContacts = 515;
        public const int RecordAudioNote = 516;
        public const int PlayAudioNote = 517;
        public const int TakeCameraPhoto = 518;
        public const int DownloadReport = 519;
        public const int AddProfilePhoto = 520;
        public const int AddProfileLogo = 521;
        public const int DownloadPlatMap = 522;
    }

    /// <summary>
    /// The implicit values run from 0 for White to 7 for Orange.
    /// </summary>
    public enum CustomToggleSwitchColor
    {
        White = 0,
        Black,
        Blue,
        Red,
        Gray,
        WhiteWithRedStroke,
        BlackWithTransparency,
        Orange
    }

    public enum DialogKey
    {
        /// <summary>
        /// The dialog key values skip 1 after None.
        /// </summary>
        None = 0,
        SentriLockIntegration = 2,
        PropertyDetailsInvestorAnalysis = 3,
        SharingReports = 4,
        MapActionsDistance = 5,
        MapActionsTravelTime = 6,
    }
}
