namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Keys of the data passed to the next screen.
    /// </summary>
    public static class NavigationExtras
    {
        /// <summary>
        /// Used as keys of data passed between screens. Renaming one stops the receiver from
        /// finding data put under the old key.
        /// </summary>
        public const string FRAGMENT_BUNDLE = "zendenix:fragment_data";
        public const string PROPERTY_MODE = "zendenix:property_mode";
    }
}
