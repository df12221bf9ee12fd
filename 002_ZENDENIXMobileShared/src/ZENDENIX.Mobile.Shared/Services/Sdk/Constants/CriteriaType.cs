namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum CriteriaType
    {
        /// <summary>
        /// Not assigned/exact value not stored.
        /// </summary>
        NotAssigned = 0,
        /// <summary>
        /// The ad hoc search type
        /// </summary>
        AdHocSearch = 1,
        /// <summary>
        /// The saved search type
        /// </summary>
        SavedSearch = 2,
        /// <summary>
        /// The shared search
        /// </summary>
        SharedSearch = 3,
        /// <summary>
        /// The popular search
        /// </summary>
        PopularSearch = 4,
        /// <summary>
        /// Saved search filter criteria type
        /// </summary>
        SavedSearchFilter = 5,
        /// <summary>
        /// Shared search filter criteria type
        /// </summary>
        SharedSearchFilter = 6,
        /// <summary>
        /// Popular search filter criteria type
        /// </summary>
        PopularSearchFilter = 7,
        /// <summary>
        /// The unknown from checking a string and couldn't check given below enum.
        /// </summary>
        Unknown = -1,
    }
}
