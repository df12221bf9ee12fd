/*
 * Pairs an organisation id and name with an OrgStatusType status; ToString prints the status by
 * enum name.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class OrgLookupViewModel
	{
		public OrgStatusType StatusType { get; set; }
		public string Name { get; set; }
		public string OrgId { get; set; }

		public override string ToString()
		{
			return "OrgLookupViewModel { OrgId: " + OrgId + ", Name: " + Name + ", StatusType: " + StatusType + " }";
		}
	}
}
