/*
 * Photo types; ReportCoverPage (1) is the only member, so zero matches none.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PropertyPhotoType
    {
        ReportCoverPage = 1
    }
}
