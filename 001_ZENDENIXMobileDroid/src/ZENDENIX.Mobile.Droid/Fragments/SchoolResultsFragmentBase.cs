/*
 * Shared base for school search result views, adding sorting on top of SortingFragmentBase. It
 * fetches sort columns on demand, opens SortFragment over the current screen, and re-runs the
 * stored search when a sort is chosen. Subclasses supply Refresh to redraw from the new response.
 * Each async step gets a new CancellationTokenSource in cts and runs behind a progress dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class SchoolResultsFragmentBase : SortingFragmentBase<SchoolResultsFragmentBundle>
    {
        protected abstract void Refresh(PagingSchoolSearchResponse response, SchoolSearchContext context, Action callback = null);

        protected void UpdateBottomButtons()
        {
            // The sort button state follows whether the default sort is still in effect.
            UpdateSortButton(data.FilterSortingBundle.HasDefaultSort);
        }

        protected override void OpenSortDialog()
        {
            // Sorting needs a prior search; until FilterSortingBundle is initialized, only an
            // error is shown.
            if (!data.FilterSortingBundle.Initialized)
            {
                var argsBuilder = Activity.NotificationDialogBuilder();
                argsBuilder.Error("You must execute a search before you can sort");
                return;
            }

            cts = new CancellationTokenSource();

            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // Sort columns are fetched once and cached on the bundle, and later opens reuse
                // them.
                if (data.FilterSortingBundle.SortOptions == null)
                {
                    var results = await DataSdk.PropertySearches.GetSortColumnsAsync(SearchType.Schools, PropertyMode, cts.Token);
                    data.FilterSortingBundle.SortOptions = results;
                }

                // A cancelled wait stops here, before any navigation.
                if (cts.IsCancellationRequested) return;

                if (data.FilterSortingBundle.SortOptions != null)
                {
                    var navContext = NavigationContext.Default();
                    navContext.Data.PutObject(EXTRA_DATA, new SortFragmentBundle
                    {
                        Bundle = data.FilterSortingBundle,
                        CallerId = InstanceId
                    });
                    // The sort screen is added on top of this fragment and receives this
                    // fragment's InstanceId as CallerId.
                    navContext.AddInsteadOfReplace = true;
                    NavigationHelper.Redirect<SortFragment>(navContext);
                }
            }, cts.Token)), "Getting sort data...", "Error retrieving sort data", null, cts);
        }

        protected override void OnSortChanged(SortColumnViewModel sortOption)
        {
            cts = new CancellationTokenSource();

            Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var sortingModel = sortOption.ToSortingModel();
                // The new sort is applied to the stored SearchCriteriaId, and the search runs
                // again with includeSearchArea set to false.
                var request = SchoolSearchCriteriaUtilities.ForUpdatedSort(sortingModel, data.FilterSortingBundle.SearchCriteriaId);
                var result = await data.ReexecuteSearchAsync(request, false, cts.Token);

                Refresh(result, new SchoolSearchContext());
            }, cts.Token)), "Loading schools...", "Error retrieving search results", null, cts);
        }

        protected override bool SharesDataWithContainer
        {
            // Data is shared with the container only when this fragment is nested.
            get { return IsNested; }
        }
    }
}
