/*
 * Holds a school search response and grows it page by page. CopyResponse takes over a response's
 * fields and makes sure Results is a list. LoadNextPage then asks the SDK for the page after the
 * current Paging, appends its schools and replaces Paging, which FullyLoaded reads to tell whether
 * more pages remain.
 */
namespace ZENDENIX.Mobile.Droid
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using ZENDENIX.Mobile.Shared;
	using ZENDENIX.Mobile.Shared.Sdk;

	/// <summary>
	/// School search results as the screens page through them
	/// </summary>
	public class SchoolSearchResponseView : SchoolSearchesViewModel, IPagedSearchResults
	{
		#region Fields
		/// <summary>
		/// Set while a page request is in flight, so a second LoadNextPage call returns at once
		/// instead of loading the same page twice.
		/// </summary>
		private bool isLoading;
		#endregion

		#region Constructors
		public SchoolSearchResponseView()
		{
		}

		public SchoolSearchResponseView(SchoolSearchesViewModel model)
		{
			CopyResponse(model);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Assigns references rather than copying contents, so Results is the very list of the
		/// given model and later appended pages show in it too; a null model leaves the fields as
		/// they are.
		/// </summary>
		public void CopyResponse(SchoolSearchesViewModel model)
		{
			if (model != null)
			{
				HasUserExceededFrequencyCapping = model.HasUserExceededFrequencyCapping;
				SearchCriteriaId = model.SearchCriteriaId;
				SearchType = model.SearchType;
				SourceSearchCriteriaId = model.SourceSearchCriteriaId;
				SourceSearchCriteriaType = model.SourceSearchCriteriaType;
				CurrentSortColumnId = model.CurrentSortColumnId;
				IsDefaultFilter = model.IsDefaultFilter;
				IsDefaultSort = model.IsDefaultSort;
				SearchArea = model.SearchArea;
				Paging = model.Paging;
				Results = model.Results;
				SearchCriteriaAsString = model.SearchCriteriaAsString;
				UserDisplayName = model.UserDisplayName;
				DebugData = model.DebugData;
			}

			if (Results == null)
			{
				Results = new List<SchoolViewModel>();
			}
		}

		/// <summary>
		/// Does nothing without a criteria id or paging, so a view built without a response can't
		/// load further pages.
		/// </summary>
		public async Task LoadNextPage(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (isLoading || !SearchCriteriaId.HasValue || Paging == null)
			{
				return;
			}

			isLoading = true;
			try
			{
				var criteria = SchoolSearchCriteriaUtilities.ForNextPageOfResults(SearchCriteriaId.Value, Paging.ToPagingInputModel());
				var response = await DataSdk.SchoolSearches.ReExecuteSearchForSchoolsAsync(SearchCriteriaId.Value, criteria, false, false, cancellationToken);

				if (response != null)
				{
					// A page without results adds nothing but still advances Paging below.
					Results.AddRange(response.Results ?? new List<SchoolViewModel>());
					Paging = response.Paging;

					// Hands the grown view to NextPageLoaded; in this class that only assigns
					// Results to itself, so the effect comes from overrides.
					NextPageLoaded(this);
				}
			}
			finally
			{
				// Clears the flag even when the call throws or is cancelled; the exception still
				// reaches the caller.
				isLoading = false;
			}
		}

		public virtual void NextPageLoaded(IPagedSearchResults response)
		{
			if (response is SchoolSearchResponseView schoolResponse)
			{
				schoolResponse.Results = Results;
			}
		}
		#endregion

		#region Properties
		public int ItemCount => (Results == null) ? 0 : Results.Count;

		public int PagingItemCount => (Paging == null) ? 0 : Paging.ItemsCount.GetValueOrDefault();

		/// <summary>
		/// With no paging or results there is nothing to load, so this reports true. ShowNextPage
		/// wins when set; otherwise page indexes decide, e.g. current 2 of last 2 gives true.
		/// </summary>
		public bool FullyLoaded
		{
			get
			{
				if (Paging == null || Results == null)
				{
					return true;
				}
				if (!Paging.ShowNextPage.HasValue)
				{
					return Paging.CurrentPageIndex >= Paging.LastPageIndex;
				}
				return !Paging.ShowNextPage.Value;
			}
		}
		#endregion
	}
}
