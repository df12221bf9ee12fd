namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Remembers the name of the last document resource opened for reading, so a download that failed on its accepted content type can be retried with it.
    /// </summary>
    public static class DocumentReaderFragment
    {
        public static string LastResource { get; set; }
    }
}
