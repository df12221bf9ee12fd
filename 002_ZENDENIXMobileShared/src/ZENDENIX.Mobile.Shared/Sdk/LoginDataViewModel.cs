/*
 * Bundles a user profile, a settings list, a centroid point and two status-duration settings
 * objects (residential and commercial) into one carrier of public settable properties, with a
 * ToString that summarises it without expanding nested objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class LoginDataViewModel
	{
		public ProfileModel Profile { get; set; }
		public List<UserSettingViewModel> UserSettings { get; set; }
		public GeoPointModel UserCentroid { get; set; }

		public PropertyStatusDurationSettingsViewModel ResidentialPropertyStatusDurationSettings { get; set; }
		public PropertyStatusDurationSettingsViewModel CommercialPropertyStatusDurationSettings { get; set; }

		/// <summary>
		/// Nested objects print only as "&lt;object&gt;" or "null" and the list only by count, e.g.
		/// three settings give "&lt;list with count 3&gt;", so the output never walks into
		/// ProfileModel.
		/// </summary>
		public override string ToString()
		{
			return "LoginDataViewModel { Profile: " + (Profile != null ? "<object>" : "null") + ", UserSettings: " + (UserSettings != null ? "<list with count " + UserSettings.Count + ">" : "null") + ", UserCentroid: " + (UserCentroid != null ? "<object>" : "null") + ", ResidentialPropertyStatusDurationSettings: " + (ResidentialPropertyStatusDurationSettings != null ? "<object>" : "null") + ", CommercialPropertyStatusDurationSettings: " + (CommercialPropertyStatusDurationSettings != null ? "<object>" : "null") + " }";
		}
	}
}
