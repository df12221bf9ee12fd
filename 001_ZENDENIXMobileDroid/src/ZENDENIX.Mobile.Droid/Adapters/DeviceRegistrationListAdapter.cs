/*
 * Feeds an expandable list with groups built from the registration data: one group holding this
 * device, and a second holding the other devices, added only when there are any. Each child row is
 * inflated with its switch handler once, and every bind sets the row's tag to the device it shows,
 * so the handler edits whichever device the row currently displays. Toggling changes the device
 * model's IsLinked in place, redraws the status line and raises DataChanged; nothing is saved
 * here.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// The devices of the device registration screen: this device, then the other devices linked to the account, each with a switch that links or unlinks it.
    /// </summary>
    public class DeviceRegistrationListAdapter : BaseListExpandableAdapter<DeviceRegistrationGroupType>
    {
        private readonly int itemLayoutId;
        private readonly DeviceRegistrationBundle data;

        public DeviceRegistrationListAdapter(int itemLayoutId, DeviceRegistrationBundle data)
        {
            this.itemLayoutId = itemLayoutId;
            this.data = data;
        }

        /// <summary>
        /// Raised when the user links or unlinks a device.
        /// </summary>
        public event EventHandler DataChanged;

        protected override List<GroupHeader<DeviceRegistrationGroupType>> CreateGroups()
        {
            var groups = new List<GroupHeader<DeviceRegistrationGroupType>>
            {
                new GroupHeader<DeviceRegistrationGroupType>(DeviceRegistrationGroupType.ThisDevice, "This Device", 1)
            };

            var otherDevices = data.Devices.OtherDevices;
            if (otherDevices.Count > 0)
            {
                // This group's child count equals the number of other devices, so childPosition
                // indexes OtherDevices directly.
                groups.Add(new GroupHeader<DeviceRegistrationGroupType>(DeviceRegistrationGroupType.OtherLinkedDevices, "Other Devices", otherDevices.Count));
            }

            return groups;
        }

        protected override View CreateChildView(int groupPosition, int childPosition)
        {
            var view = LayoutInflater.Inflate(itemLayoutId, null);

            view.FindViewById<CustomToggleSwitch>(Resource.Id.checkbox).CheckedChange += (sender, isLinked) =>
            {
                // The device is read from the tag when the switch changes, not captured at
                // creation, because the row can be rebound to another device.
                var device = view.GetTag(Resource.Id.viewholder).UnWrap<DeviceViewModel>();
                // A row that has not been bound yet has no tag, so the change is ignored.
                if (device == null)
                {
                    return;
                }

                device.IsLinked = isLinked;
                UpdateStatus(view, device);
                DataChanged?.Invoke(this, EventArgs.Empty);
            };

            return view;
        }

        protected override void UpdateChildView(View view, int groupPosition, int childPosition)
        {
            // The ThisDevice group has a single child, so childPosition is not used there.
            var device = GetGroupTypeAt(groupPosition) == DeviceRegistrationGroupType.ThisDevice
                ? data.Devices.ThisDevice
                : data.Devices.OtherDevices[childPosition];

            view.SetTag(Resource.Id.viewholder, JavaObjectWrapper<DeviceViewModel>.Create(device));
            view.FindViewById<TextView>(Resource.Id.Title).Text = device.DeviceName;
            view.FindViewById<CustomToggleSwitch>(Resource.Id.checkbox).Checked = device.IsLinked;
            UpdateStatus(view, device);
        }

        private void UpdateStatus(View view, DeviceViewModel device)
        {
            var status = device.IsLinked ? "Linked" : "Not linked";
            // An expiry is added only for linked devices that have one, converted to local time
            // and shown as abbreviated month, day and four-digit year.
            if (device.IsLinked && device.ExpirationDateTime.HasValue)
            {
                status += $" (expires {device.ExpirationDateTime.Value.ToLocalTime():MMM d, yyyy})";
            }

            view.FindViewById<TextView>(Resource.Id.Subtitle).Text = status;
        }
    }
}
