/*
 * A single predicate that decides, for each LogMessage, whether it is filtered.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface ILogMessageFilter
    {
        bool IsFiltered(LogMessage message);
    }
}
