/*
 * Toast request whose bool content is always true; the text and the target fragment name travel in
 * properties.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	public class DisplayToastMessage : GenericTinyMessage<bool>
	{
		public DisplayToastMessage(object sender)
			: base(sender, true) { }

		public string FragmentName { get; set; }
		public string Message { get; set; }
	}
}
