/*
 * Intent-extra versions of the Bundle helpers: objects are stored as JSON strings under a given
 * key or under the type's full name, and enums are stored by name.
 */
#region

using Android.Content;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class ContentExtensions
	{
		/// <summary>
		/// Skips the extra when intent or graph is null, and returns the intent so calls can be
		/// chained.
		/// </summary>
		public static Intent WithObject<T>(this Intent intent, string key, T graph) where T : class
		{
			if (intent != null && graph != null)
			{
				intent.PutObject(key, graph);
			}

			return intent;
		}


		public static void PutObject<T>(this Intent intent, T graph)
		{
			intent.PutObject(typeof(T).FullName, graph);
		}


		public static void PutObject<T>(this Intent intent, string key, T graph)
		{
			intent.PutExtra(key, ObjectSerializerDroid.Default.JsonSerialize(graph));
		}


		public static T GetObject<T>(this Intent intent, string key) where T : class
		{
			return ObjectSerializerDroid.Default.JsonDeserialize<T>(intent.GetStringExtra(key), true);
		}


		public static T GetObject<T>(this Intent intent) where T : class
		{
			return intent.GetObject<T>(typeof(T).FullName);
		}
		public static void PutEnum<T>(this Intent intent, string key, T value) where T : struct
		{
			intent.PutExtra(key, value.ToString());
		}

		/// <summary>
		/// A missing or empty extra gives fallback; otherwise the name is parsed
		/// case-insensitively.
		/// </summary>
		public static T GetEnum<T>(this Intent intent, string key, T fallback) where T : struct
		{
			var rawValue = intent.GetStringExtra(key);
			if (!string.IsNullOrEmpty(rawValue))
			{
				return rawValue.ToEnum<T>();
			}

			return fallback;
		}
	}
}
