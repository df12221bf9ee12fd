/*
 * Describes one maintenance message: its text, link and id, an effective and expiration window,
 * dismissal options and show/skip counts, a breaking-update flag and an optional target app
 * version; ToString lists every property in its own order.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MaintenanceMessageViewModel
	{
		/// <summary>
		/// Held as text, not as a TimeSpan; nothing here parses it.
		/// </summary>
		public string AutoDismissTimeSpan { get; set; }
		/// <summary>
		/// Both window bounds are nullable; ToString prints a missing bound as empty text and a
		/// present one in the current culture's date format.
		/// </summary>
		public DateTime? EffectiveDateTime { get; set; }
		public DateTime? ExpirationDateTime { get; set; }
		public bool IsDismissable { get; set; }
		public bool? IsBreakingUpdate { get; set; }
		public string Message { get; set; }
		public string MessageUrl { get; set; }
		public int MessageId { get; set; }
		public int? ShowMessageCount { get; set; }
		public int? SkipMessageCount { get; set; }
		public string UpdateToMobileAppVersion { get; set; }

		public override string ToString()
		{
			return "MaintenanceMessageViewModel { MessageId: " + MessageId + ", Message: " + Message + ", MessageUrl: " + MessageUrl + ", IsDismissable: " + IsDismissable + ", AutoDismissTimeSpan: " + AutoDismissTimeSpan + ", ShowMessageCount: " + ShowMessageCount + ", SkipMessageCount: " + SkipMessageCount + ", EffectiveDateTime: " + EffectiveDateTime + ", ExpirationDateTime: " + ExpirationDateTime + ", UpdateToMobileAppVersion: " + UpdateToMobileAppVersion + ", IsBreakingUpdate: " + IsBreakingUpdate + " }";
		}
	}
}
