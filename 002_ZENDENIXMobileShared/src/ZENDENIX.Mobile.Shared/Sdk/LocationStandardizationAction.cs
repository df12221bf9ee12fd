namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum LocationStandardizationAction
    {
        /// <summary>
        /// No results were found.
        /// </summary>
        NoResults = 0,
        /// <summary>
        /// View only one property
        /// </summary>
        ViewProperty = 1,
        /// <summary>
        /// View search results (may be none, or any number)
        /// </summary>
        ViewSearchResults = 2,
        /// <summary>
        /// View several matches even though we have no search results.
        /// </summary>
        ViewSeveralMatches = 3,
        /// <summary>
        /// None is 4, not 0. The default value of this enum is therefore NoResults.
        /// </summary>
        None = 4
    }
}
