/*
 * Removes a key from a concurrent dictionary and discards its value; a missing key does nothing.
 */
#region

using System.Collections.Concurrent;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class ConcurrentExtensions
	{

		public static void Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
		{
			dictionary.TryRemove(key, out var _);
		}
	}
}
