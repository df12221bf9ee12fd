/*
 * Lists the states a listing can take; zero is the unassigned default and Unknown sits at -1.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ListingStatus
    {
        NotAssigned = 0,
        PublicRecord = 1,
        Active = 2,
        ActiveUnderContract = 3,
        Pending = 4,
        Closed = 5,
        Hold = 6,
        Withdrawn = 7,
        Canceled = 8,
        Expired = 9,
        Other = 10,
        ComingSoon = 11,
        Unknown = -1
    }
}
