using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Provides a representation of devices based on device id, along with helper methods for listing them.
    /// </summary>
    public class DevicesView : List<DeviceViewModel>
    {
        /// <summary>
        /// Starts with an empty list. Callers fill it later through Populate.
        /// </summary>
        public DevicesView(string deviceId)
        {
            ThisDeviceId = deviceId;
        }

        public DevicesView(string deviceId, IEnumerable<DeviceViewModel> devices) : base(devices)
        {
            ThisDeviceId = deviceId;
        }

        public string ThisDeviceId { get; private set; }
        
        public string Title { get; set; }

        public void Populate(List<DeviceViewModel> devices)
        {
            // Appends without clearing, so calling this twice lists the same devices twice.
            AddRange(devices);
        }

        public DeviceViewModel ThisDevice
        {
            get
            {
                // When this device is not in the list, a new placeholder is built on every read
                // with the local device name. It is never added to the list, so changes to it are
                // not kept.
                var thisDevice = this.FirstOrDefault(i => i.DeviceId == ThisDeviceId);
                if (thisDevice == null)
                {
                    thisDevice = new DeviceViewModel();
                    thisDevice.DeviceId = ThisDeviceId;
                    thisDevice.DeviceName = DeviceHelper.DeviceName;
                }
                return thisDevice;
            }
        }

        /// <summary>
        /// Gets a list of devices excluding this device, linked devices first, then ordered by expiration date descending.
        /// </summary>
        public List<DeviceViewModel> OtherDevices => this
            .Where(i => i.DeviceId != ThisDeviceId)
            .OrderByDescending(i => i.IsLinked)
            .ThenByDescending(d => d.ExpirationDateTime)
            .ToList();
        
        /// <summary>
        /// The linked device among the other devices with the earliest expiration date.
        /// </summary>
        public DeviceViewModel OldestActiveDevice =>
            OtherDevices
                .Where(d => d.IsLinked)
                .OrderBy(d => d.ExpirationDateTime)
                .FirstOrDefault();
        
        /// <summary>
        /// OtherDevices excludes this device by id, so this device is counted once here. With two
        /// linked other devices and a linked current device, the count is 3.
        /// </summary>
        public int ActiveCount => OtherDevicesActiveCount + (ThisDevice.IsLinked ? 1 : 0);

        public int OtherDevicesActiveCount => OtherDevices.Count(d => d.IsLinked);
    }
    
    public static class DeviceExtensions
    {
        /// <summary>
        /// Create a new DeviceViewModel instance that has a exact replication of property values given from target.
        /// </summary>
        public static DeviceViewModel DeepClone(this DeviceViewModel device)
        {
            // Only these five properties are copied into the new instance.
            return new DeviceViewModel
            {
                DeviceId = device.DeviceId,
                DeviceName = device.DeviceName,
                IsLinked = device.IsLinked,
                ExpirationDateTime = device.ExpirationDateTime,
                CreatedDateTime = device.CreatedDateTime
            };
        }
    }

}
