namespace ZENDENIX.Mobile.Droid
{
    public static class UIConstants
    {
        /// <summary>
        /// Key under which a fragment's bundle travels in the navigation data.
        /// </summary>
        public const string FragmentDataKeyName = "zendenix:fragment_data";
    }
}
