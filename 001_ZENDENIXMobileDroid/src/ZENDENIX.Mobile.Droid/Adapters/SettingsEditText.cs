namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using Android.Text;

	/// <summary>
	/// A settings text field, how it is filled from the setting and written back, and how its value is checked.
	/// </summary>
	public class SettingsEditText
	{
		public CustomEditText Input { get; set; }

		/// <summary>
		/// Formats the text while it is typed (such as a phone number).
		/// </summary>
		public ITextWatcher InputWatcher { get; set; }

		public Action<CustomEditText> PopulateInput { get; set; }

		public Action<string> PopulateSetting { get; set; }

		/// <summary>
		/// Checks a value that is not empty; an empty value is always accepted.
		/// </summary>
		public Func<string, bool> IsValid { get; set; }

		public string InvalidErrorMessage { get; set; }

		/// <summary>
		/// Checks the field's value: an invalid one is marked with the error message and keeps the focus; a valid one is written to the setting.
		/// </summary>
		public bool Validate()
		{
			// Null text counts as empty.
			var value = Input.Text ?? string.Empty;

			// An empty value skips IsValid and is accepted.
			if (IsValid != null && value.Length > 0 && !IsValid(value))
			{
				Input.Error = InvalidErrorMessage;
				Input.RequestFocus();
				return false;
			}

			Input.Error = null;
			// PopulateSetting must be set. It runs for every accepted value, including an empty
			// one.
			PopulateSetting(value);
			return true;
		}
	}
}
