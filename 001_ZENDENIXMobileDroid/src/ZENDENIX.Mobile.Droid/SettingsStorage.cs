using Android.App;
using Android.Content;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Read/write for durable storage to a device's local key/value store, accessible even when the app is closed.
	/// </summary>
	public class SettingsStorage : IDurableStorage
	{
		/// <summary>The name of the local ISharedPreferences file used for storing settings.</summary>
		const string PreferencesFilename = "com.pr.mobile.preferences";
		/// <summary>
		/// One private-mode preferences file, opened once in the constructor and shared by all
		/// reads and writes.
		/// </summary>
		readonly ISharedPreferences preferences;

	    /// <summary>
	    /// Initializes a new instannce of the class that provides reading and writing on a device's local key/value store.
	    /// </summary>
	    public SettingsStorage()
	    {
            preferences = Application.Context.GetSharedPreferences(PreferencesFilename, FileCreationMode.Private);
	    }

		/// <summary>
		/// Gets a value by key from local durable storage.
		/// </summary>
		/// <returns><c>true</c>, if get was tryed, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
	    public bool TryGet<T> (string key, out T value)
        {
            // value is default(T) whenever false is returned.
            value = default(T);

            var jsonString = preferences.GetString(key, string.Empty);

            // A missing key and a stored empty string are both reported as absent.
            if (string.IsNullOrEmpty(jsonString))
            {
                return false;
            }

            value = ObjectSerializer.Default.JsonDeserialize<T>(jsonString);

            return true;
        }

		/// <summary>Sets the value of a key in local durable storage.</summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
	    public void Set<T> (string key, T value)
        {
            // Null values are skipped without touching the store, so Set never clears a key; use
            // Remove for that. Value types are never null here.
            if (null == value)
            {
                return;
            }
            
            var jsonString = ObjectSerializer.Default.JsonSerialize(value);

            using (var editor = preferences.Edit())
            {
                editor.PutString(key, jsonString);
                // Commit writes synchronously, so the value is persisted before Set returns.
                editor.Commit();
            }
        }

		/// <summary>Removes the key and value from local durable storage.</summary>
		/// <param name="key">The key to remove.</param>
	    public void Remove(string key)
        {
            using (var editor = preferences.Edit())
            {
                editor.Remove(key);
                editor.Commit();
            }
        }
    }
}
