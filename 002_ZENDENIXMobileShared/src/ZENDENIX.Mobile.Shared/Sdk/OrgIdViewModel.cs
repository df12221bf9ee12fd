/*
 * Wraps a single organisation id string, printed by ToString.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class OrgIdViewModel
	{
		public string OrgId { get; set; }

		public override string ToString()
		{
			return "OrgIdViewModel { OrgId: " + OrgId + " }";
		}
	}
}
