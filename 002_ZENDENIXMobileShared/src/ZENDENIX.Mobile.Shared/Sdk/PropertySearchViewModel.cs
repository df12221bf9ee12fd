/*
 * Wraps one page of property search results with the area name, paging data and flags about sort,
 * filters and result volume. Results is a list of PropertySearchDetailViewModel items and may be
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertySearchViewModel
	{
		public PropertySearchViewModel ()
		{
		}

		public string AreaName { get; set; }

		/// <summary>
		/// A reference that may be null; ToString shows it only as &lt;object&gt; or null.
		/// </summary>
		public PagingViewModel Paging { get; set; }

		public List<PropertySearchDetailViewModel> Results { get; set; }

		public bool HasTooManyResults { get; set; }

		public bool  HasDefaultSort { get; set; }

		public bool  HasDefaultFilters { get; set; }

		/// <summary>
		/// Held as a reference; ToString prints only whether it is present.
		/// </summary>
		public PerformanceMonitor  PerformanceMonitor { get; set; }

		/// <summary>
		/// Plain text that ToString prints in full, unlike the object and list properties.
		/// </summary>
		public string SqlStatements { get; set; }

		public override string ToString ()
		{
			return $"{nameof (PropertySearchViewModel)} {{ {nameof (AreaName)}: {AreaName}, {nameof (Paging)}: {(Paging != null ? "<object>" : "null")}, {nameof (Results)}: {(Results != null ? "<list with count " + Results.Count + ">" : "null")}, {nameof (HasTooManyResults)}: {HasTooManyResults}, {nameof (HasDefaultSort)}: {HasDefaultSort}, {nameof (HasDefaultFilters)}: {HasDefaultFilters}, {nameof (PerformanceMonitor)}: {(PerformanceMonitor != null ? "<object>" : "null")}, {nameof (SqlStatements)}: {SqlStatements} }}";
		}
	}
}
