/*
 * Reset signal whose bool content is always true; VisiblePage can optionally name the page being
 * shown.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class AmbientResetDefaultPageMessage : GenericTinyMessage<bool>
	{
		public AmbientResetDefaultPageMessage(object sender)
			: base(sender, true) { }

		public AmbientEnums.AmbientPage? VisiblePage { get; set; }
	}
}
