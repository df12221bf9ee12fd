/*
 * Runs an Android screen for changing a password. It collects the current, new and confirmation
 * passwords, checks them locally, then sends the change through DataSdk.Users on a background task
 * and handles the returned status on the UI thread. At startup, a config fetch can reveal the
 * passwords, and a reload button fills both new-password fields with a suggestion from the server.
 * The three show buttons share one toggle, so pressing any of them flips every field. If the
 * fingerprint stage is active when the change succeeds, fingerprint enrollment restarts with the
 * new password instead of ProcessSuccess closing the screen.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Activities
{
	[Activity(Label = "Change Password", WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.ZENDENIX.NoActionBar")]
	public class ChangePasswordActivity : FingerprintActivityBase
	{
		private EditText currentPasswordText;
		private Button currentPasswordShowButton;
		private EditText newPasswordText;
		private Button newPasswordShowButton;
		/// <summary>
		/// Each edit of the new password is fed to this view. Its IsValid drives the confirm label
		/// colour and the final check in IsValid.
		/// </summary>
		private PasswordStrength passwordStrength; 
		private TextView newPasswordConfirmLabel;
		private Button newPasswordConfirmShowButton;
		private EditText newPasswordConfirmText;
		private Button updateButton;
		private Button closeButton;
		private ImageButton closeTopButton;

		protected override void OnCreate(Bundle bundle)
		{
			analyticsView = "Change Password";

			base.OnCreate(bundle);

			SetContentView(Resource.Layout.ActivityChangePassword);

			currentPasswordText = FindViewById<EditText>(Resource.Id.currentPasswordText);
			currentPasswordShowButton = FindViewById<Button>(Resource.Id.currentPasswordShowButton);
			newPasswordText = FindViewById<EditText>(Resource.Id.newPasswordText);
			newPasswordShowButton = FindViewById<Button>(Resource.Id.newPasswordShowButton);
			passwordStrength = FindViewById<PasswordStrength>(Resource.Id.passwordStrength);
			newPasswordConfirmLabel = FindViewById<TextView>(Resource.Id.newPasswordConfirmLabel);
			newPasswordConfirmText = FindViewById<EditText>(Resource.Id.newPasswordConfirmText);
			newPasswordConfirmShowButton = FindViewById<Button>(Resource.Id.newPasswordConfirmShowButton);
			updateButton = FindViewById<Button>(Resource.Id.updateButton);
			closeButton = FindViewById<Button>(Resource.Id.closeButton);
			closeTopButton = FindViewById<ImageButton>(Resource.Id.closeTopButton);

			// The fields are assigned above because every setup step below, and the later
			// callbacks from GetApplicationSettings, use them.
			SetupForm();
			SetupEvents();
			SetupFingerprint();
			GetApplicationSettings();
		}

		void SetupForm()
		{
			currentPasswordText.ShowKeyboard(this);
		}

		void SetupEvents()
		{
			Button reloadPasswordButton = FindViewById<Button>(Resource.Id.reloadPasswordButton);

			// All three buttons call the same method, so one press toggles the masking of every
			// field together.
			currentPasswordShowButton.Click += (sender, e) => ToggleShowPassword();
			newPasswordShowButton.Click += (sender, e) => ToggleShowPassword();
			newPasswordConfirmShowButton.Click += (sender, e) => ToggleShowPassword();

			reloadPasswordButton.Click += (sender, e) => GetStrongPassword();

			currentPasswordText.AfterTextChanged += (sender, e) =>
			{
				UpdateShowPasswordVisibility(true);
			};

			newPasswordText.AfterTextChanged += (sender, e) =>
			{
				passwordStrength.Password = newPasswordText.Text;
				// The confirm label shows the error colour while the strength meter rejects the
				// new password, and turns black once it accepts it.
				ColorExtensions.SetTextColor(newPasswordConfirmLabel, passwordStrength.IsValid ? Resource.Color.black : Resource.Color.theme_error);

				UpdateShowPasswordVisibility(true);
			};

			newPasswordConfirmText.KeyPress += (sender, e) =>
			{
				// The handler defaults to not handled so ordinary keys still reach the field. Only
				// an Enter key-down submits and is consumed.
				e.Handled = false;

				if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
				{
					// Submit ignores its arguments, so nulls are passed.
					Submit(null, null);
					e.Handled = true;
				}
				UpdateShowPasswordVisibility(true);
			};

			updateButton.Click += Submit;

			FindViewById<ViewGroup>(Resource.Id.ribbonCallButton).Click += (sender, e) =>
			{
				ZENDENIXHelper.CallZENDENIX("Change Password");
			};

			closeButton.Click += (sender, e) =>
			{
				Finish();
			};

			closeTopButton.Click += (sender, e) =>
			{
				Finish();
			};
		}

		private void ToggleShowPassword()
		{
			currentPasswordText.ToggleShowPassword(currentPasswordShowButton);
			newPasswordText.ToggleShowPassword(newPasswordShowButton);
			newPasswordConfirmText.ToggleShowPassword(newPasswordConfirmShowButton);
		}

		private void GetStrongPassword()
		{
			// The service call runs on the thread pool. Only the field update is marshalled back
			// to the UI thread.
			Task.Run(async () =>
			{
				try
				{
					string strongPassword = await DataSdk.Users.GenerateSamplePasswordAsync();

					if (strongPassword == null)
					{
						this.NotificationDialogBuilder().Error("Error retrieving strong password", ToastLength.Short);
						return;
					}

					this.RunOnUi(delegate
					{
						// Quote characters are stripped before both fields get the same value. For
						// example, a returned "\"Ab3x!k9\"" becomes Ab3x!k9.
						newPasswordText.Text = newPasswordConfirmText.Text = strongPassword.Replace("\"", "");

						// While the new-password button still reads "Show", the fields are toggled
						// so the generated password is visible.
						if (newPasswordShowButton.Text == "Show")
							ToggleShowPassword();
					});
				}
				catch (Exception ex)
				{
					TaskActionsDroid.ProcessError(ex);
					TaskActionsDroid.ToastError("Error retrieving strong password");
				}
			});
		}

		/// <summary>
		/// The checks run in order, and the first failure sets an error on its field, raises the
		/// keyboard there and returns false. For example, new "abc1234" (7 characters) with confirm
		/// "abc123" fails on the confirm length check before the match check. A matching password
		/// of 7 or more characters can still fail last as too weak.
		/// </summary>
		bool IsValid()
		{
			if (currentPasswordText.IsEmpty())
			{
				currentPasswordText.Error = "Your current password is required.";
				currentPasswordText.ShowKeyboard(this);
				return false;
			}

			if (newPasswordText.IsEmpty())
			{
				newPasswordText.Error = "Your new password is required.";
				newPasswordText.ShowKeyboard(this);
				return false;
			}

			if (newPasswordText.Text.Length < 7)
			{
				newPasswordText.Error = "Your new password must be at least 7 characters.";
				newPasswordText.ShowKeyboard(this);
				return false;
			}

			if (newPasswordConfirmText.IsEmpty())
			{
				newPasswordConfirmText.Error = "Your confirm new password is required.";
				newPasswordConfirmText.ShowKeyboard(this);
				return false;
			}

			if (newPasswordConfirmText.Text.Length < 7)
			{
				newPasswordConfirmText.Error = "Your confirm new password must be at least 7 characters.";
				newPasswordConfirmText.ShowKeyboard(this);
				return false;
			}

			if (newPasswordText.Text != newPasswordConfirmText.Text)
			{
				newPasswordConfirmText.Error = "Your new passwords don't match.";
				newPasswordConfirmText.ShowKeyboard(this);
				return false;
			}

			if (!passwordStrength.IsValid)
			{
				newPasswordText.Error = "Your new password is too weak.";
				newPasswordText.ShowKeyboard(this);
				return false;
			}

			return true;
		}

		void Submit(object sender, EventArgs args)
		{
			if (IsValid())
			{
				var task = Task.Run(async () =>
				{
					// The text of both fields is read inside the background task, after validation
					// has passed.
					ChangePasswordStatus status = await DataSdk.Users.ChangePasswordAsync(currentPasswordText.Text, newPasswordText.Text);

					this.RunOnUi(delegate
					{
						switch (status)
						{
							case ChangePasswordStatus.Success:
								// With the fingerprint stage active, the fingerprint is cleared
								// and enrollment restarts with the new password. ProcessSuccess is
								// not called on this path.
								if (fingerprintStage == LoginFingerprintStage.Fingerprint)
								{
									ClearFingerprint();
									fingerprintStage = LoginFingerprintStage.FingerprintEnrollment;
									TryFingerprintEnrollment(new SigninModel { Password = newPasswordText.Text }, "Confirm fingerprint for updated password");
								}
								else
								{
									ProcessSuccess();
								}
								break;
							case ChangePasswordStatus.CurrentPasswordInvalid:
								currentPasswordText.Error = "Your current password is invalid.";
								currentPasswordText.ShowKeyboard(this);
								break;
							case ChangePasswordStatus.NewPasswordNotAllowed:
								newPasswordText.Error = "Your new password is not allowed. Please try a different one.";
								newPasswordText.ShowKeyboard(this);
								break;
							default:
								this.NotificationDialogBuilder().Error("There was an error changing your password", ToastLength.Short);
								break;
						}

						// This refreshes the show buttons again once the status has been handled.
						UpdateShowPasswordVisibility();
					});
				});

				// The wrapped task runs under a progress message, with a failure message if it
				// faults.
				this.WaitForTask(TaskActionsDroid.LogExceptions(task),
								 "Changing password...",
								 "Error changing password");
			}

			// This runs straight after the task starts, without waiting for it, and also when
			// validation fails.
			UpdateShowPasswordVisibility();
		}

		/// <summary>
		/// The screen finishes first, then a toast message is published. Its target fragment type
		/// depends on whether the device is a tablet.
		/// </summary>
		protected override void ProcessSuccess(SigninDataResponse response = null, SigninModel model = null)
		{ 
			Analytics.Event(new AnalyticsEvent("Password Updated"), true);

			Finish();
			 
			ServiceLocator.Get<ITinyMessengerHub>().Publish(new DisplayToastMessage(this)
			{ 
				FragmentName = !ScreenHelper.IsTablet ? typeof(AmbientFragment).FullName : typeof(TabletAmbientCompositeFragment).FullName,
				Message = "Your password has been changed"
			});
		}

		/// <summary>
		/// A null isVisible is passed unchanged to each field's extension. The text-change and key
		/// handlers pass true.
		/// </summary>
		private void UpdateShowPasswordVisibility(bool? isVisible = null)
		{
			currentPasswordText.UpdateShowPasswordVisibility(currentPasswordShowButton, isVisible);
			newPasswordText.UpdateShowPasswordVisibility(newPasswordShowButton, isVisible);
			newPasswordConfirmText.UpdateShowPasswordVisibility(newPasswordConfirmShowButton, isVisible);
		}

		void GetApplicationSettings()
		{
			Task.Run(async () =>
			{
				try
				{
					ConfigViewModel config = await DataSdk.Settings.GetConfigAsync();

					// A null config is ignored silently. Exceptions are only passed to
					// ProcessError, with no toast, unlike GetStrongPassword.
					if (config == null)
						return;

					this.RunOnUi(delegate
					{
						if (config.AuthRevealPasswordByDefaultOnSignUp)
						{
							// One call toggles all three fields, because the toggle is shared.
							ToggleShowPassword();
						}
					});
				}
				catch (Exception ex)
				{
					TaskActionsDroid.ProcessError(ex);
				}
			});
		}
	}
}
