/*
 * How a finished report reaches the user: shown now or sent by email.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum ReportDeliveryMethod
    {
        DisplayNow = 1,
        Email = 2
    }
}
