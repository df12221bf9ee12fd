/*
 * Keyed store of typed values; TryGet returns a bool and hands back the value through an out
 * parameter.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface IDurableStorage
    {
        bool TryGet<T>(string key, out T value);

        void Set<T>(string key, T value);

        void Remove(string key);
    }
}
