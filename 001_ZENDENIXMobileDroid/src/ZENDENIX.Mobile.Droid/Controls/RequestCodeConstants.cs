namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Request codes of activities started for a result.
    /// </summary>
    public static class RequestCodeConstants
    {
        /// <summary>
        /// Speech recognition for the home screen's search box.
        /// </summary>
        public const int AmbientSearchVoiceThenRecent = 1111;
    }
}
