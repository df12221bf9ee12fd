/*
 * Groups device registrations into this device (0) and other linked devices (1).
 */
using System;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public enum DeviceRegistrationGroupType
    {
        ThisDevice = 0,
        OtherLinkedDevices,
    }
}
