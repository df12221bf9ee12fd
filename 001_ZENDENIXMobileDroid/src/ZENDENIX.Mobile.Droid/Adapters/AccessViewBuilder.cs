/*
 * Builds the settings section about account access once, then fills it with the account's devices.
 * Create inflates the layout on its first call and wires two buttons: one opens device
 * registration for a result, passing the profile's primary e-mail address, and the other opens the
 * password screen. Populate fetches the devices on a background task, then moves to the UI thread
 * to write a count summary and the names of the linked devices, marking this device.
 */
namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System.Linq;
	using System.Threading.Tasks;
	using Activities;
	using Android.Content;
	using Android.Views;
	using Android.Widget;
	using ZENDENIX.Mobile.Shared;

	/// <summary>
	/// The "Access to ZENDENIX" section of the settings: the devices linked to the user's account, the way to link or unlink them, and changing the password.
	/// </summary>
	public class AccessViewBuilder : SettingsViewBuilderBase
	{
		public View Create()
		{
			// The view is inflated and its click handlers attached only on the first call; later
			// calls return the same view, so handlers are never attached twice.
			if (view == null)
			{
				var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
				view = inflater.Inflate(Resource.Layout.view_settings_access, null);

				view.FindViewById<Button>(Resource.Id.accessManageDevicesButton).Click += (sender, e) =>
				{
					var activity = ApplicationContext.Activity;
					var intent = new Intent(activity, typeof(DeviceRegistrationActivity));
					intent.PutExtra(DeviceRegistrationActivity.EXTRA_EMAIL_ADDRESS, AuthContext.Profile?.PrimaryEmailAddress);
					activity.StartActivityForResult(intent, DeviceRegistrationActivity.ACTIVITY_DEVICE_REGISTRATION_1);
				};

				view.FindViewById<Button>(Resource.Id.accessChangePasswordButton).Click += (sender, e) =>
					ApplicationContext.Activity.StartActivity(new Intent(ApplicationContext.Activity, typeof(ChangePasswordActivity)));
			}

			return view;
		}

		public void Populate(View view)
		{
			var description = view.FindViewById<TextView>(Resource.Id.accessDevicesDescription);
			var devicesText = view.FindViewById<TextView>(Resource.Id.accessDevicesList);

			// The fetch runs off the UI thread; the task goes through LogExceptions and is handed
			// to WaitForTask along with a waiting text and an error text.
			ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
			{
				var result = await DataSdk.Users.GetDevicesAsync();
				// A null result or null device list becomes an empty sequence, so the counts below
				// come out as zero instead of failing.
				var devices = new DevicesView(DeviceHelper.DeviceId, result?.Devices ?? Enumerable.Empty<Shared.Sdk.DeviceViewModel>());

				ApplicationContext.Activity.RunOnUi(() =>
				{
					var resources = view.Context.Resources;
					// The second argument counts the other devices plus this one; with ActiveCount
					// 2 and three other devices the arguments are 2 and 4.
					description.Text = devices.ActiveCount == 0
						? resources.GetString(Resource.String.devices_desc_no_devices_linked)
						: string.Format(resources.GetString(Resource.String.devices_desc), devices.ActiveCount, devices.OtherDevices.Count + 1);

					// Only linked devices are listed, one per line, and the one whose id equals
					// this device's id gets the suffix.
					var linked = devices.Where(d => d.IsLinked)
						.Select(d => d.DeviceId == devices.ThisDeviceId ? d.DeviceName + " (this device)" : d.DeviceName);
					devicesText.Text = string.Join("\n", linked);
				});
			})), "Fetching devices...", "Error retrieving devices");
		}
	}
}
