using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    /// <summary>
    /// This activity enables the user to see the devices linked to their account and remove/add up to four devices (or unlimited, based on the account configuration)
    /// </summary>
    [Activity(Theme = "@style/Theme.ZENDENIX.NoActionBar", WindowSoftInputMode = SoftInput.AdjustPan, NoHistory = true)]
    public class DeviceRegistrationActivity : AccountActivityBase
    {
        /// <summary>
        /// Request codes for the registration steps. Only the second is checked in
        /// OnActivityResult.
        /// </summary>
        public const int ACTIVITY_DEVICE_REGISTRATION_1 = 1001;
        private const int ACTIVITY_DEVICE_REGISTRATION_2 = 1002;

        //EXTRAS
        public const string EXTRA_EMAIL_ADDRESS = "zendenix:email_address";
        
        private DeviceRegistrationBundle data;

        /// <summary>
        /// Applies unless UnlimitedDevices is true.
        /// </summary>
        public const int MAX_DEVICES = 4;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            analyticsView = "Device Registration";
            base.OnCreate(savedInstanceState);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.DeviceRegistration);

            //create bundle
            data = new DeviceRegistrationBundle();

            //load extras, if any
            if (Intent.Extras != null && Intent.Extras.ContainsKey(EXTRA_EMAIL_ADDRESS))
            {
                data.EmailAddress = Intent.Extras.GetString(EXTRA_EMAIL_ADDRESS);
            }
            
            SetupEvents();

            GetDevices();

        }

        private void SetupEvents()
        {
            FindViewById<Button>(Resource.Id.buttonSave).Click += (sender, e) => { Save(); };
            FindViewById<Button>(Resource.Id.buttonSupport).Click += (sender, e) => { ZENDENIXHelper.CallZENDENIX("Device Registration"); };
            FindViewById<Button>(Resource.Id.buttonCancel).Click += (sender, e) => { Finish(); };
            FindViewById<Button>(Resource.Id.buttonClose).Click += (sender, e) =>
            {
                SetResult(Result.Canceled);
                Finish();
            };
        }

        private void GetDevices()
        {
            this.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                //fetch devices from the server
                var results = await DataSdk.Users.GetDevicesAsync();

                //create deep copy of the original devices
                data.OriginalDevices = results.Devices.Select(r => r.DeepClone()).ToList();
                //now sort it and show result
                data.Devices.Populate(results.Devices);

                //assume when page first loads we are editing (but only display short section view)
                data.EditMode = data.Devices.ThisDevice.IsLinked;

                //display as completed
                Display();
            })), waitMessage: "Fetching devices...", errorMessage: "Error retrieving devices");
        }

        private void Display()
        {
            //when not editing, we need to warn the user about max device restrictions and preselect the currently active device
            ZENDENIX.Mobile.Shared.Sdk.DeviceViewModel oldestActiveDevice = null;
            if (!data.EditMode)
            {
                //see if user has more than the allowed device count AND they don't have the option to select unlimited
                if (!data.UnlimitedDevices && data.Devices.ActiveCount >= MAX_DEVICES)
                {
                    //mark the oldest device as inactive
                    oldestActiveDevice = data.Devices.OldestActiveDevice;
                    // Assumes OldestActiveDevice is non-null whenever ActiveCount is at least
                    // MAX_DEVICES.
                    oldestActiveDevice.IsLinked = false;
                }
                //mark the current device as linked
                data.Devices.ThisDevice.IsLinked = true;
            }

            this.RunOnUi(() =>
            {
                //setup list view
                var adapter = new DeviceRegistrationListAdapter(Resource.Layout.DeviceRegistration_ListItem_Section, data);
                //update desc
                adapter.DataChanged += (sender, e) =>
                {
                    // The count header is not refreshed while AuthContext reports the device as
                    // not linked.
                    if (!AuthContext.IsDeviceNotLinked)
                    {
                        UpdateHeaderDescriptionWithCurrentCount();
                    }
                };

                var list = FindViewById<ExpandableListView>(Resource.Id.expandableList);
                list.SetAdapter(adapter);
                list.ExpandAllGroups();
                // Consuming the click keeps every group expanded.
                list.GroupClick += (object sender, ExpandableListView.GroupClickEventArgs e) => { e.Handled = true; }; //do nothing, cannot be closed



                //show desc immediately
                if (data.EditMode)
                {
                    UpdateHeaderDescriptionWithCurrentCount();
                }
                else
                {
                    if (oldestActiveDevice == null)
                    {
                        //just put in starting message
                        UpdateHeaderDescription(Resource.String.devices_desc_no_devices_linked);
                    }
                    else
                    {
                        //special message
                        var description = String.Format(Resources.GetString(Resource.String.devices_desc_device_overage), MAX_DEVICES, oldestActiveDevice.DeviceName);
                        UpdateHeaderDescription(description);
                    }

                }
            });
        }

        private void UpdateHeaderDescription(int resourceId)
        {
            UpdateHeaderDescription(Resources.GetString(resourceId));
        }

        private void UpdateHeaderDescription(string description)
        {
            this.RunOnUi(() =>
            {
                FindViewById<TextView>(Resource.Id.textViewDescription).Text = description;
            });
        }

        private void UpdateHeaderDescriptionWithCurrentCount()
        {
            // Shows active over total, where total is the other devices plus this one. Example: 3
            // others gives "x of 4".
            UpdateHeaderDescription(String.Format(Resources.GetString(Resource.String.devices_desc), data.Devices.ActiveCount, data.Devices.OtherDevices.Count() + 1));
        }

        void Save()
        {
            if (!IsValid()) { return; }
            
            //compose model: this device real model is add only
            var isDirty = (data.Devices.Any(d => data.IsDirty(d)) || data.IsDirty(data.Devices.ThisDevice));
            //has update
            if (isDirty)
            {
                // Sends the full set of linked device ids, not a diff. Devices left unlinked are
                // simply omitted.
                var devicesToBeUpdated = data.Devices.OtherDevices.Where(d => d.IsLinked).ToList();
                if (data.Devices.ThisDevice.IsLinked) { devicesToBeUpdated.Add(data.Devices.ThisDevice); }
                //update server
                if (devicesToBeUpdated.Any())
                {
                    //update server
                    this.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        var model = new LinkedDevicesInputModel { DeviceIds = devicesToBeUpdated.Select(d => d.DeviceId).ToList() };
                        var response = await DataSdk.Users.SetLinkedDevicesAsync(model);
                        if (response.Status == Shared.Sdk.SignInStatus.Success)
                        {
                            Analytics.Event(new AnalyticsEvent("Active Devices Updated"), true);
                            SetResult(Result.Ok);
                            Finish();
                        }
                        else
                        {
                            // Any non-success status is reported as the device-limit error.
                            this.NotificationDialogBuilder().Error(Resource.String.error_device_limit_reached);
                        }
                    })), waitMessage: "Updating devices...", errorMessage: "Error updating device registration");
                }
            }
            else
            {
                //safety mechanism just exit
                SetResult(Result.Ok);
                Finish();
            }
        }

        private bool IsValid()
        {
            //must always have at least 1 device
            if (!data.Devices.ThisDevice.IsLinked)
            {
                this.NotificationDialogBuilder().Warning(Resource.String.devices_invalid_this_device);
                return false;
            }

            //validate that user is not trying to save more than the current maximum unless they are a special user that can have unlimited devices
            if (!data.UnlimitedDevices)
            {
                // Uses > so exactly MAX_DEVICES active devices are allowed. Example: 4 passes, 5
                // is rejected.
                if (data.Devices.ActiveCount > MAX_DEVICES)
                {
                    this.NotificationDialogBuilder().Warning(Resource.String.devices_invalid_max_devices);
                    return false;
                }
            }
            return true;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The second step's result is passed back to the caller unchanged. The base method
            // still runs afterwards.
            if (requestCode == ACTIVITY_DEVICE_REGISTRATION_2)
            {
                SetResult(resultCode);
                Finish();
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }
        
    }

    /// <summary>
    /// Container for both the fetching of the user's devices, the segregation of the devices and the linking
    /// </summary>
    public class DeviceRegistrationBundle
    {
        public DeviceRegistrationBundle()
        {
            Devices = new DevicesView(DeviceHelper.DeviceId);
        }

        /// <summary>
        /// When true, view is shortened to just link/unlink the devices
        /// </summary>
        public bool EditMode { get; set; }

        public string EmailAddress { get; set; }
        

        public List<DeviceViewModel> OriginalDevices { get; set; }
        public DevicesView Devices { get; private set; }

        /// <summary>
        /// True only when the profile allows it and the sign-in email is absent or matches the
        /// profile's primary address. A null profile gives false.
        /// </summary>
        public bool UnlimitedDevices
        {
            get
            {
                //user original wishes to access their account
                var model = AuthContext.Profile;
                if (model != null)
                {
                    //that is, unless they are signing in with a secondary
                    if (String.IsNullOrEmpty(EmailAddress) || model.PrimaryEmailAddress == EmailAddress)
                    {
                        return model.UnlimitedDevices;
                    }
                }
                return false;
            }
        }
        public bool IsDirty(DeviceViewModel device)
        {
            return OriginalDevices.First(d => d.DeviceId == device.DeviceId).IsLinked != device.IsLinked;
        }

        public bool WasLinked(DeviceViewModel device)
        {
            // Throws like IsDirty when the device is missing from OriginalDevices.
            return OriginalDevices.First(d => d.DeviceId == device.DeviceId).IsLinked;
        }

    }


    
}
