/*
 * Refresh signal whose content is always true. The refreshSearchResults argument, default true, is
 * stored only in RefreshSearchResults.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class PropertyModeRefreshMessage : GenericTinyMessage<bool>
	{
		public PropertyModeRefreshMessage (object sender, bool refreshSearchResults = true)
			: base (sender, true) {  RefreshSearchResults = refreshSearchResults; }

		public bool RefreshSearchResults { get; set; }
	}
}
