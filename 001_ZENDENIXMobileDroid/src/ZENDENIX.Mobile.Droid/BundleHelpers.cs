/*
 * Bundle extensions that store Guids, enums and whole objects as strings and read them back with
 * fallbacks. Objects are serialized to JSON through ObjectSerializerDroid.Default. The overloads
 * without a key use the type's full name as the key, so a Put and a Get of the same T match
 * without naming a key. The RestoreTo helpers read a value and hand it to an out reference or a
 * setter.
 */
#region

using System;
using Android.OS;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class OSExtensions
	{
		public static void PutGuid(this Bundle bundle, string key, Guid guid)
		{
			bundle.PutString(key, guid.ToString());
		}


		/// <summary>
		/// Returns Guid.Empty when the key is missing, empty, or holds a string that is not a valid
		/// Guid.
		/// </summary>
		public static Guid GetGuid(this Bundle bundle, string key)
		{
			var guid = bundle.GetString(key, string.Empty);
			if (!string.IsNullOrEmpty(guid) && Guid.TryParse(guid, out var droidGuid))
			{
				return droidGuid;
			}

			return Guid.Empty;
		}


		public static Guid GetGuid(this Bundle bundle, string key, Guid fallback)
		{
			var guid = bundle.GetString(key, string.Empty);
			if (!string.IsNullOrEmpty(guid) && Guid.TryParse(guid, out var droidGuid))
			{
				return droidGuid;
			}

			return fallback;
		}


		public static void PutObject<T>(this Bundle bundle, string key, T graph)
		{
			bundle.PutString(key, ObjectSerializerDroid.Default.JsonSerialize(graph));
		}


		public static void PutObject<T>(this Bundle bundle, T graph)
		{
			bundle.PutObject(typeof(T).FullName, graph);
		}


		/// <summary>
		/// Returns true whenever the key exists, even when the stored JSON deserializes to null.
		/// </summary>
		public static bool TryGetObject<T>(this Bundle bundle, string key, out T value) where T : class
		{
			value = default;

			if (bundle.ContainsKey(key))
			{
				value = bundle.GetObject<T>(key);
				return true;
			}

			return false;
		}


		public static bool TryGetObject<T>(this Bundle bundle, out T value) where T : class
		{
			return bundle.TryGetObject(typeof(T).FullName, out value);
		}


		public static T GetObject<T>(this Bundle bundle, string key) where T : class
		{
			return ObjectSerializerDroid.Default.JsonDeserialize<T>(bundle.GetString(key), true);
		}


		public static T GetObject<T>(this Bundle bundle) where T : class
		{
			return bundle.GetObject<T>(typeof(T).FullName);
		}


		public static void PutEnum<T>(this Bundle bundle, string key, T value) where T : struct
		{
			bundle.PutString(key, value.ToString());
		}


		/// <summary>
		/// Parses the stored name case-insensitively through ToEnum; a missing or empty value gives
		/// fallback, but a name that matches no member makes Enum.Parse throw.
		/// </summary>
		public static T GetEnum<T>(this Bundle bundle, string key, T fallback = default) where T : struct
		{
			var rawValue = bundle.GetString(key, string.Empty);
			if (!string.IsNullOrEmpty(rawValue))
			{
				return rawValue.ToEnum<T>();
			}

			return fallback;
		}


		public static void RestoreToReference<T>(this Bundle bundle, string key, out T instance) where T : class
		{
			instance = bundle.GetObject<T>(key);
		}


		public static void RestoreToReference<T>(this Bundle bundle, out T reference) where T : class
		{
			reference = bundle.GetObject<T>();
		}


		/// <summary>
		/// The default is used when the key is absent; the setter is called in every case.
		/// </summary>
		public static void RestoreToProperty(this Bundle bundle, string key, Action<int> assignment, int @default = default)
		{
			var value = bundle.GetInt(key, @default);
			assignment(value);
		}


		public static void RestoreToProperty(this Bundle bundle, string key, Action<string> assignment,
				string @default = "")
		{
			var value = bundle.GetString(key, @default);
			assignment(value);
		}


		public static void RestoreToProperty(this Bundle bundle, string key, Action<bool> assignment, bool @default = default)
		{
			var value = bundle.GetBoolean(key, @default);
			assignment(value);
		}
	}
}
