/*
 * Collects one feedback submission: enum-typed platform, format, feedback type and product, a
 * free-text comment, device and version strings, and an optional rating.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MobileFeedbackInputModel
	{
		public MobileDevicePlatform DevicePlatform { get; set; }
		public MobileDeviceFormat DeviceFormat { get; set; }
		public MobileFeedbackType FeedbackType { get; set; }
		public Product Product { get; set; }

		public string Comment { get; set; }
		public string DeviceName { get; set; }
		public string DeviceOSVersion { get; set; }
		public string ProductVersion { get; set; }

		/// <summary>
		/// Nullable, so a submission can omit the rating; ToString then prints "FeedbackRating: "
		/// with nothing after it, while the enums print by member name.
		/// </summary>
		public int? FeedbackRating { get; set; }

		public override string ToString()
		{
			return "MobileFeedbackInputModel { FeedbackRating: " + FeedbackRating + ", FeedbackType: " + FeedbackType + ", Comment: " + Comment + ", DevicePlatform: " + DevicePlatform + ", DeviceOSVersion: " + DeviceOSVersion + ", DeviceFormat: " + DeviceFormat + ", DeviceName: " + DeviceName + ", Product: " + Product + ", ProductVersion: " + ProductVersion + " }";
		}
	}
}
