using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// How school search results are to be shown when they arrive
	/// </summary>
	public class SchoolSearchContext
	{
		/// <summary>
		/// The three flags start true, so a plain search resets the view. The polygon and paging
		/// flags start false, and School starts null.
		/// </summary>
		public SchoolSearchContext()
		{
			MoveMap = true;
			ClearSelection = true;
			ScrollToSchool = true;
		}

		/// <summary>Move the map to the bounds of the results</summary>
		public bool MoveMap { get; set; }

		public bool ClearSelection { get; set; }

		public bool ShowSearchAreaPolygon { get; set; }

		/// <summary>The results are a further page of an earlier search</summary>
		public bool PagedResults { get; set; }

		/// <summary>The school to keep selected</summary>
		public SchoolViewModel School { get; set; }

		public bool ScrollToSchool { get; set; }
	}
}
