/*
 * Holds co-brand details: an analytics id, a co-brand code, and full-size logo links for blue,
 * white and red backgrounds plus a preferred one.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ProfileCoBrandViewModel
	{
		public string AnalyticsId { get; set; }
		public string LogoBlueBackgroundFullSizeUrl { get; set; }
		public string LogoWhiteBackgroundFullSizeUrl { get; set; }
		public string LogoRedBackgroundFullSizeUrl { get; set; }
		/// <summary>
		/// A separate link, not derived from the three background-specific ones; choosing among
		/// them is left to the consumer.
		/// </summary>
		public string LogoPreferredFullSizeUrl { get; set; }
		public string CoBrandCode { get; set; }

		public override string ToString()
		{
			return "ProfileCoBrandViewModel { AnalyticsId: " + AnalyticsId + ", LogoBlueBackgroundFullSizeUrl: " + LogoBlueBackgroundFullSizeUrl + ", LogoWhiteBackgroundFullSizeUrl: " + LogoWhiteBackgroundFullSizeUrl + ", LogoRedBackgroundFullSizeUrl: " + LogoRedBackgroundFullSizeUrl + ", LogoPreferredFullSizeUrl: " + LogoPreferredFullSizeUrl + ", CoBrandCode: " + CoBrandCode + " }";
		}
	}
}
