namespace ZENDENIX.Mobile.Shared.Sdk
{
   public enum FeaturedTagType
    {
        /// <summary>
        /// The open house tag
        /// </summary>
        OpenHouse = 1,
        /// <summary>
        /// The distressed property tag
        /// </summary>
        Distressed = 2,
        /// <summary>
        /// The coming soon property tag
        /// </summary>
        ComingSoon = 3,
        /// <summary>
        /// The new property tag
        /// </summary>
        New =4,
        /// <summary>
        /// The recently closed property tag
        /// </summary>
        RecentlyClosed =5,
        JustUpdated = 6,
        PricedReduced = 7,
        Pending = 8,
        InSchoolPrimarySchool = 9,
        InSchoolBoundary = 10,
        InSchoolHighSchool = 11,
    }
}
