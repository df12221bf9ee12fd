namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using System.Collections.Generic;
	using Android.Views;

	/// <summary>
	/// Base of the builders of the settings drawer's sections: the section's view, its switches and text fields bound to settings, and whether anything was changed.
	/// </summary>
	public abstract class SettingsViewBuilderBase : IDisposable
	{
		protected View view;
		protected List<SettingsSwitch> switches = new List<SettingsSwitch>();
		protected List<SettingsEditText> texts = new List<SettingsEditText>();

		/// <summary>
		/// Set while the builder fills its views from the settings, so that the views' events do not count as the user's changes.
		/// </summary>
		protected bool manualUpdate;

		/// <summary>
		/// Whether the section shows its fields for editing rather than for reading.
		/// </summary>
		protected bool editMode;

		public bool IsDirty { get; set; }

		public virtual void BuildSwitches()
		{
		}

		public virtual void BuildEditTexts()
		{
		}

		/// <summary>
		/// Passes each switch's changes by the user on to its setting.
		/// </summary>
		protected void SetupSwitches()
		{
			// A switch without an Input is skipped, so its setting stays unbound.
			foreach (var settingsSwitch in switches)
			{
				if (settingsSwitch.Input == null)
				{
					continue;
				}

				// A user's switch change reaches the setting but does not set IsDirty; only text
				// edits do.
				settingsSwitch.Input.CheckedChange += (sender, value) =>
				{
					if (!manualUpdate)
					{
						settingsSwitch.SetSetting(value);
					}
				};
			}
		}

		/// <summary>
		/// Passes each text field's changes by the user on to its setting.
		/// </summary>
		protected void SetupTexts()
		{
			foreach (var text in texts)
			{
				if (text.Input == null)
				{
					continue;
				}

				if (text.InputWatcher != null)
				{
					// The watcher gets its field before it is attached, so it can read the field
					// from its first callback.
					if (text.InputWatcher is TextWatcherBase watcher)
					{
						watcher.EditText = text.Input;
					}
					text.Input.AddTextChangedListener(text.InputWatcher);
				}

				text.Input.TextChanged += (sender, e) =>
				{
					if (!manualUpdate)
					{
						text.PopulateSetting(text.Input.Text);
						IsDirty = true;
					}
				};
			}
		}

		/// <summary>
		/// This drops only the lists and the view reference. Handlers already attached to the
		/// inputs stay attached.
		/// </summary>
		public void Dispose()
		{
			switches.Clear();
			texts.Clear();
			view = null;
		}
	}
}
