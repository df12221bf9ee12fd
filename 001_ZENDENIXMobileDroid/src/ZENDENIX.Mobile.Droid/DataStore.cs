/*
 * Keeps per-fragment bundles in a static dictionary keyed by Guid and moves them to and from the
 * cache service under the key Data-Storage-{id}. Serialize writes a bundle to the cache and drops
 * it from memory; Deserialize reads it back into memory and deletes the cached copy; Get restores
 * first and falls back to the supplied default.
 */
using System;
using System.Collections.Generic;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class DataStore
    {
		#region Static Fields
		private const string DATA_STORAGE_KEY = "Data-Storage-{0}";
		private static Dictionary<Guid, FragmentBundle> data = new Dictionary<Guid, FragmentBundle>();
		#endregion

		#region Static Properties
		private static ICacheService CacheService { get { return ServiceLocator.Get<ICacheService>(); } }
		#endregion

		#region Static Methods
		public static T Get<T>(Guid id, T defaultInstance = null) where T : FragmentBundle
		{
			lock (data)
			{
				Deserialize<T>(id);

				if (!data.ContainsKey(id))
					data[id] = defaultInstance;
			}

			return (T)data[id];
		}

		public static void Serialize(Guid id)
		{
			// bundle exists
			if(data.ContainsKey(id))
			{
				// and not in a locked process
				lock(data)
				{
					// and perform serialization
					if (data.ContainsKey(id))
					{
						var bundle = data[id];
						CacheService.Set(DATA_STORAGE_KEY.WithFormat(id), bundle);
						RemoveFromDictionary(id);
					}
				}
			}
		}

		/// <summary>
		/// A cache miss leaves memory unchanged and returns default(T), but the storage entry is
		/// removed either way.
		/// </summary>
		public static T Deserialize<T>(Guid id) where T : FragmentBundle
		{
			if (!data.ContainsKey(id))
			{
				lock (data)
				{
					if (!data.ContainsKey(id))
					{
						FragmentBundle bundle;
						CacheService.TryGet(DATA_STORAGE_KEY.WithFormat(id), out bundle);

						if (bundle != null)
							data[id] = bundle;

						RemoveFromStorage(id);
					}
				}
			}

			return data.ContainsKey(id) ? (T)data[id] : default(T);
		}

		/// <summary>
		/// Clears both memory and cache, so a later Get finds neither and uses its default.
		/// </summary>
		public static void Remove(Guid id)
		{
			lock (data)
			{
				RemoveFromDictionary(id);
				RemoveFromStorage(id);
			}
		}

		private static void RemoveFromDictionary(Guid id)
		{
			data.Remove(id);
		}

		private static void RemoveFromStorage(Guid id)
		{
			CacheService.Remove(DATA_STORAGE_KEY.WithFormat(id));
		}
		#endregion
	}
}
