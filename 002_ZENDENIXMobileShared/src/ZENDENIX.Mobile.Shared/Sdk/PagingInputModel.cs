/*
 * Carries a paging state: current page index and size, first, last, previous and next indices, an
 * item count, a has-items flag, a display character count and the current item range.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PagingInputModel
	{
		public int CurrentPageIndex { get; set; }
		public int CurrentPageSize { get; set; }
		public int DisplayCharCount { get; set; }
		public int FirstPageIndex { get; set; }
		public int LastPageIndex { get; set; }
		public bool HasItems { get; set; }
		/// <summary>
		/// The count and previous/next indices are nullable, so ToString prints an absent one as
		/// empty text, while the int fields always print a number, 0 when unset.
		/// </summary>
		public int? ItemsCount { get; set; }
		public int? NextPageIndex { get; set; }
		public int? PreviousPageIndex { get; set; }
		/// <summary>
		/// Printed only as "&lt;object&gt;" or "null", not by its bounds.
		/// </summary>
		public RangeOfInt32 CurrentItemsRange { get; set; }

		public override string ToString()
		{
			return "PagingInputModel { DisplayCharCount: " + DisplayCharCount + ", CurrentPageSize: " + CurrentPageSize + ", ItemsCount: " + ItemsCount + ", CurrentPageIndex: " + CurrentPageIndex + ", HasItems: " + HasItems + ", FirstPageIndex: " + FirstPageIndex + ", LastPageIndex: " + LastPageIndex + ", PreviousPageIndex: " + PreviousPageIndex + ", NextPageIndex: " + NextPageIndex + ", CurrentItemsRange: " + (CurrentItemsRange != null ? "<object>" : "null") + " }";
		}
	}
}
