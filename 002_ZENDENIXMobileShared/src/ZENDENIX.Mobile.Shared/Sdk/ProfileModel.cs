/*
 * Carries a user profile: name, title, office and brand names and addresses, contact numbers and
 * links, photo and logo as raw bytes with extensions and full-size links, NRDS id and
 * designations, licenses, org agents, permissions, co-brand settings, preferences and several
 * capability flags. Members are plain public properties; ToString is the only behaviour and prints
 * every one of the 35 properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ProfileModel
	{
		public bool CanOverrideBrandProfile { get; set; }
		public bool CanOverrideOfficeProfile { get; set; }
		public bool HasMlsOfficeBrokerOptInVotes { get; set; }
		public bool IsRealtorUser { get; set; }
		/// <summary>
		/// Nullable flags keep three states, so null differs from false; ToString prints null as
		/// empty text.
		/// </summary>
		public bool? HasAgreedToTermsOfUseAndPrivacyPolicy { get; set; }
		public bool? IsOnZendenixUpdatesMailingList { get; set; }
		public bool UnlimitedDevices { get; set; }
		/// <summary>
		/// Both ids are nullable; HomeSearchAreaId is a long, so it can exceed int range unlike
		/// NrdsId.
		/// </summary>
		public int? NrdsId { get; set; }
		public long? HomeSearchAreaId { get; set; }
		public List<string> NrdsDesignationCodes { get; set; }
		public List<RealEstateLicenseModel> RealEstateLicenses { get; set; }
		public List<WebOrgAgentModel> OrgAgents { get; set; }
		public PropertyMode? PreferredPropertyMode { get; set; }
		public List<string> OrgNamesForMlsOfficeBrokerOptOuts { get; set; }
		/// <summary>
		/// Bytes are held as List&lt;byte&gt;, not byte[]; ToString prints only the count, e.g.
		/// 2048 bytes give "&lt;list with count 2048&gt;".
		/// </summary>
		public List<byte> PhotoBytes { get; set; }
		public List<byte> LogoBytes { get; set; }
		public string BrandName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		/// <summary>
		/// Extension strings sit beside the byte lists and full-size links; nothing here keeps them
		/// consistent.
		/// </summary>
		public string LogoExtension { get; set; }
		public string LogoFullSizeUrl { get; set; }
		public string MobilePhoneNumber { get; set; }
		public string NrdsLastName { get; set; }
		public string OfficeName { get; set; }
		public string OfficePhoneNumber { get; set; }
		public string PhotoExtension { get; set; }
		public string PhotoFullSizeUrl { get; set; }
		public string PrimaryEmailAddress { get; set; }
		public string PrimaryFaxNumber { get; set; }
		public string PrimaryWebsiteUrl { get; set; }
		public string Title { get; set; }
		public ProfileAddressViewModel BrandAddress { get; set; }
		public ProfileAddressViewModel OfficeAddress { get; set; }
		public ProfileCoBrandViewModel CoBrand { get; set; }
		/// <summary>
		/// Permission entries print only as a count.
		/// </summary>
		public List<Permission> Permissions { get; set; }

		/// <summary>
		/// Nested addresses and CoBrand print as "&lt;object&gt;" or "null" and lists as counts,
		/// while names and contact strings print verbatim as stored.
		/// </summary>
		public override string ToString()
		{
			return "ProfileModel { FirstName: " + FirstName + ", LastName: " + LastName + ", Title: " + Title + ", OfficeName: " + OfficeName + ", OfficeAddress: " + (OfficeAddress != null ? "<object>" : "null") + ", BrandName: " + BrandName + ", BrandAddress: " + (BrandAddress != null ? "<object>" : "null") + ", MobilePhoneNumber: " + MobilePhoneNumber + ", OfficePhoneNumber: " + OfficePhoneNumber + ", PrimaryFaxNumber: " + PrimaryFaxNumber + ", PrimaryEmailAddress: " + PrimaryEmailAddress + ", PrimaryWebsiteUrl: " + PrimaryWebsiteUrl + ", HasAgreedToTermsOfUseAndPrivacyPolicy: " + HasAgreedToTermsOfUseAndPrivacyPolicy + ", IsOnZendenixUpdatesMailingList: " + IsOnZendenixUpdatesMailingList + ", OrgAgents: " + (OrgAgents != null ? "<list with count " + OrgAgents.Count + ">" : "null") + ", PreferredPropertyMode: " + PreferredPropertyMode + ", OrgNamesForMlsOfficeBrokerOptOuts: " + (OrgNamesForMlsOfficeBrokerOptOuts != null ? "<list with count " + OrgNamesForMlsOfficeBrokerOptOuts.Count + ">" : "null") + ", HasMlsOfficeBrokerOptInVotes: " + HasMlsOfficeBrokerOptInVotes + ", PhotoBytes: " + (PhotoBytes != null ? "<list with count " + PhotoBytes.Count + ">" : "null") + ", LogoBytes: " + (LogoBytes != null ? "<list with count " + LogoBytes.Count + ">" : "null") + ", PhotoExtension: " + PhotoExtension + ", LogoExtension: " + LogoExtension + ", IsRealtorUser: " + IsRealtorUser + ", NrdsId: " + NrdsId + ", NrdsLastName: " + NrdsLastName + ", CanOverrideOfficeProfile: " + CanOverrideOfficeProfile + ", CanOverrideBrandProfile: " + CanOverrideBrandProfile + ", CoBrand: " + (CoBrand != null ? "<object>" : "null") + ", PhotoFullSizeUrl: " + PhotoFullSizeUrl + ", LogoFullSizeUrl: " + LogoFullSizeUrl + ", Permissions: " + (Permissions != null ? "<list with count " + Permissions.Count + ">" : "null") + ", HomeSearchAreaId: " + HomeSearchAreaId + ", RealEstateLicenses: " + (RealEstateLicenses != null ? "<list with count " + RealEstateLicenses.Count + ">" : "null") + ", UnlimitedDevices: " + UnlimitedDevices + ", NrdsDesignationCodes: " + (NrdsDesignationCodes != null ? "<list with count " + NrdsDesignationCodes.Count + ">" : "null") + " }";
		}
	}
}
