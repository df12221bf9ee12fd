namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Builds the relative api paths of the data services ("/properties/1?orgId=…").
    /// Mono on Android reads such a path as a file uri; .NET's System.UriBuilder refuses it, so here it is taken as the path.
    /// </summary>
    public class UriBuilder : System.UriBuilder
    {
        public UriBuilder(string path)
            : base(System.Uri.UriSchemeFile, string.Empty)
        {
            var parts = path.Split('?', 2);
            Path = parts[0];
            if (parts.Length > 1)
            {
                Query = parts[1];
            }
        }
    }
}
