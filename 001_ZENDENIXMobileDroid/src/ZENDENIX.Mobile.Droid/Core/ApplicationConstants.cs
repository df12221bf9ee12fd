namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Values fixed for the whole application
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Request code of the speech recognizer started from a search box
        /// </summary>
        public const int VoiceResultRequestCode = 1010;
    }
}
