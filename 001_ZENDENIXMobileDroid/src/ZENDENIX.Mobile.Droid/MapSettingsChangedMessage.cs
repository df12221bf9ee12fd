/*
 * Carries updated DroidUserSettings as content; ResetMarkers is a separate flag that defaults to
 * false.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class MapSettingsChangedMessage : GenericTinyMessage<DroidUserSettings>
	{
		public MapSettingsChangedMessage (object sender, DroidUserSettings content, bool resetMarkers = false)
			: base (sender, content) { ResetMarkers = resetMarkers; }
		
		public bool ResetMarkers { get; set; }
	}
}
