/*
 * A smaller paging state used alongside result lists, with current index and size, last and next
 * index, an item count and an optional show-next-page flag.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PagingViewModel
	{
		/// <summary>
		/// Three-state: null prints as empty text, otherwise "True" or "False".
		/// </summary>
		public bool? ShowNextPage { get; set; }
		public int CurrentPageIndex { get; set; }
		public int CurrentPageSize { get; set; }
		public int LastPageIndex { get; set; }
		public int? ItemsCount { get; set; }
		public int? NextPageIndex { get; set; }

		public override string ToString()
		{
			return "PagingViewModel { CurrentPageSize: " + CurrentPageSize + ", CurrentPageIndex: " + CurrentPageIndex + ", ItemsCount: " + ItemsCount + ", ShowNextPage: " + ShowNextPage + ", LastPageIndex: " + LastPageIndex + ", NextPageIndex: " + NextPageIndex + " }";
		}
	}
}
