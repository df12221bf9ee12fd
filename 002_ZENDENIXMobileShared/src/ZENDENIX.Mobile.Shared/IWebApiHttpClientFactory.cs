/*
 * Supplies IWebApiHttpClient instances for each HttpAcceptValue; Get takes a recycleClient flag,
 * and the configuration can be reset.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface IWebApiHttpClientFactory
    {
        IWebApiHttpClient Create(CommonEnums.HttpAcceptValue acceptValue);
        IWebApiHttpClient Get(CommonEnums.HttpAcceptValue acceptValue, bool recycleClient = false);
        void ResetConfiguration();
    }
}
