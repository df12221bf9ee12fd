/*
 * Holds the search screen state: the loaded recent searches, saved searches and market areas, the
 * visible tab, and whether market-area rows are expanded.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using TabType = ZENDENIX.Mobile.Shared.CommonEnums.TabType;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class SearchFragmentBundle : FragmentBundle
	{
		public List<CombinedSearchResultView> RecentSearches { get; set; }

		public List<CombinedSearchResultView> SavedSearches { get; set; }

		public List<MarketAreaModel> MarketAreas { get; set; }

		public TabType VisibleTab { get; set; }

		public bool ShowMarketAreas { get; set; }

		public SearchFragmentBundle()
		{
			// MarketAreas starts as an empty list rather than null. RefreshRequired is still true
			// while either search list is null.
			MarketAreas = new List<MarketAreaModel>();
		}
	}
}
