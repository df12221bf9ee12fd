/*
 * Collects an email address for a password reset, prefilled from the intent extra stored under
 * EXTRA_EMAIL. Enter or the next button validates the address and sends the reset request off the
 * UI thread. On Success the app moves to the sent screen; any other result shows its description
 * as an error. Cancel and the top close button return to login.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using System;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Activities
{
	/// <summary>
	/// NoHistory drops this screen from the back stack once the user navigates away from it.
	/// </summary>
	[Activity(Label = "Reset Password Email", NoHistory = true, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.ZENDENIX.NoActionBar")]
	public class ResetPasswordEmailActivity : AccountActivityBase
	{
		public const string EXTRA_EMAIL = "zendenix:email";
		private EditText emailText;
		private Button nextButton;
		private Button cancelButton;
		private ImageButton closeButtonTop;

		protected override void OnCreate(Bundle bundle)
		{
			analyticsView = "Reset Password";

			base.OnCreate(bundle);

			SetContentView(Resource.Layout.ActivityResetPasswordEmail);

			string emailAddress = Intent.GetStringExtra(EXTRA_EMAIL);

			emailText = FindViewById<EditText>(Resource.Id.emailText);
			nextButton = FindViewById<Button>(Resource.Id.nextButton);
			cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
			closeButtonTop = FindViewById<ImageButton>(Resource.Id.closeTopButton);

			SetupForm(emailAddress);
			SetupEvents();
		}

		void SetupForm(string emailAddress)
		{
			emailText.Text = emailAddress;
			emailText.ShowKeyboard(this);
		}

		void SetupEvents()
		{
			emailText.KeyPress += (sender, e) =>
			{
				e.Handled = false;

				if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
				{
					Submit(null, null);
					e.Handled = true;
				}
			};

			nextButton.Click += Submit;

			FindViewById<ViewGroup>(Resource.Id.ribbonCallButton).Click += (sender, e) =>
			{
				ZENDENIXHelper.CallZENDENIX("Reset Password");
			};

			cancelButton.Click += (sender, e) =>
			{
				RedirectToLogin();
			};

			closeButtonTop.Click += (sender, e) =>
			{
				RedirectToLogin();
			};
		}

		void Submit(object sender, EventArgs args)
		{
			if (IsValid())
			{
				var task = Task.Run(async () =>
				{
					// The result is nullable, and null goes to the default branch along with every
					// status other than Success.
					AuthEnums.ForgotPasswordStatus? result = await DataService.Auth.RequestPasswordResetAsync(emailText.Text);

					this.RunOnUi(delegate
					{
						switch (result)
						{
							case AuthEnums.ForgotPasswordStatus.Success:
								RedirectToResetPasswordEmailSent();
								break;
							default:
								this.NotificationDialogBuilder().Error(result.ToDescription(), ToastLength.Short);
								break;
						}
					});
				});

				this.WaitForTask(TaskActionsDroid.LogExceptions(task),
								 "Submitting...", "Error requesting password reset");
			}
		}

		bool IsValid()
		{
			if (emailText.IsEmpty())
			{
				emailText.Error = "Your email address is required.";
				emailText.ShowKeyboard(this);
				return false;
			}

			if (!InputValidationUtilities.MatchesRegex(emailText.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z"))
			{
				emailText.Error = "Invalid email address.";
				emailText.ShowKeyboard(this);
				return false;
			}

			return true;
		}
	}
}
