using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// How property search results are to be shown when they arrive (and how the search is to be run)
	/// </summary>
	public class PropertySearchContext
	{
		/// <summary>
		/// Defaults move the map, clear the selection and scroll to the property. Every other flag
		/// starts false, and Property and Source start null until a sender sets them.
		/// </summary>
		public PropertySearchContext()
		{
			MoveMap = true;
			ClearSelection = true;
			ScrollToProperty = true;
		}

		/// <summary>Move the map to the bounds of the results</summary>
		public bool MoveMap { get; set; }

		public bool ClearSelection { get; set; }

		public bool ShowSearchAreaPolygon { get; set; }

		/// <summary>Ask the server for the search area with the results</summary>
		public bool IncludeSearchArea { get; set; }

		public bool ResetFilters { get; set; }

		public bool IsDrawingRequest { get; set; }

		public bool ShowingOffMarket { get; set; }

		public bool AddOffMarketMarkers { get; set; }

		/// <summary>The results are a further page of an earlier search</summary>
		public bool PagedResults { get; set; }

		/// <summary>The property to keep selected</summary>
		public PropertySearchResultView Property { get; set; }

		public bool ScrollToProperty { get; set; }

		/// <summary>The pane the search came from</summary>
		public CompositeFragmentType? Source { get; set; }
	}
}
