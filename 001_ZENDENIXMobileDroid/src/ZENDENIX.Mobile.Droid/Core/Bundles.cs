namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Names of the values passed in fragment and activity bundles
    /// </summary>
    public static class Bundles
    {
        public static class Keys
        {
            public static class Constants
            {
                public const string FragmentBundle = "zendenix:fragment_data";
            }
        }
    }
}
