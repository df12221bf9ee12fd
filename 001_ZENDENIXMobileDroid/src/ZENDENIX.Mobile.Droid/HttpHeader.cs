namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Names of the HTTP headers the app sets itself.
    /// </summary>
    public static class HttpHeader
    {
        public const string AcceptKey = "Accept";
    }
}
