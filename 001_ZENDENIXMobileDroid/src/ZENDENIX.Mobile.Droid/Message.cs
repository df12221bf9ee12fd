namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Fixed texts of the app.
    /// </summary>
    public static class Message
    {
        public static class Analytics
        {
            /// <summary>
            /// Screen names reported to analytics.
            /// </summary>
            public static class Ui
            {
                /// <summary>
                /// These texts are sent as they are. Changing one reports the screen under a new
                /// name.
                /// </summary>
                public const string NoteList = "Note List";
                public const string ReportList = "Report List";
                public const string Settings = "Settings";
            }
        }
    }
}
