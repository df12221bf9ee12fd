/*
 * A tablet version of the property results list that passes row selection, map-settings taps and
 * sort, filter and saved-search changes up to its owner instead of handling them itself. It
 * listens on the message hub for search responses meant for its container, or for the current
 * composite fragment when results are paged. It refreshes unless the search came from the list,
 * then restores the selected row. Sort and filter changes go out as criteria messages tagged with
 * ContainerId, which the composite fragment turns into a new search; the response returns through
 * the same subscription. The selection is kept in data.SelectedProperty and copied into the
 * adapter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;
using Task = System.Threading.Tasks.Task;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletPropertyListFragment : PropertyListFragment
    {
        /// <summary>
        /// Argument key read in OnCreate: true picks the home layout, false or absent picks the
        /// search tray layout.
        /// </summary>
        public const string EXTRA_IS_HOMEPAGE = "zendenix:property_list_is_homepage";

        public event EventHandler<PropertySelectedEventArgs> PropertySelected;
        public event EventHandler ShowMapSettings;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetHasOptionsMenu(false);
            // Bundle.GetBoolean returns false when the key is missing, so the tray layout is the
            // default.
            bool isHomepage = Arguments.GetBoolean(EXTRA_IS_HOMEPAGE);
            layoutResourceId = isHomepage ? Resource.Layout.Fragment_Tablet_List_Home : Resource.Layout.Fragment_Tablet_PropertySearch_List_Tray;
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            Subscriptions.Add<PropertySearchResponseMessage>(m =>
            {
                // A response is accepted if its CorrelationId equals this ContainerId. It is also
                // accepted if it is paged and the current fragment is a composite fragment whose
                // InstanceId equals this ContainerId.
                if (m.CorrelationId == ContainerId || ((m.SearchContext.PagedResults && NavigationHelper.CurrentFragment is TabletPropertyResultsCompositeFragment && ((TabletPropertyResultsCompositeFragment)NavigationHelper.CurrentFragment).InstanceId == ContainerId)))
                { 
                    // Responses from a search that started in the list itself are not refreshed
                    // here.
                    if(m.SearchContext.Source != CompositeFragmentType.List)
                    {
                        // The selection is reapplied in the callback, after Refresh finishes, so
                        // the index lookup in UpdateSelection runs against the new results.
                        Refresh(m.PropertySearchResponse, context: m.SearchContext, callback: () => UpdateSelection(m.SearchContext.Property, m.SearchContext.ScrollToProperty));
                    }
                }
            });

            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                // Acts only on saved-search changes for the criteria shown here; a null
                // FilterSortingBundle means nothing has been searched yet, so the message is
                // ignored.
                if (m.Content == RefreshType.SavedSearchChanged && data.FilterSortingBundle != null && m.SearchCriteriaId == data.FilterSortingBundle.SearchCriteriaId)
                {
                    RunOnUi(() => 
                    { 
                        ShowOverlayResults();
                        UpdateSavedButton(m.IsSaved);
                    });
                }
            });
        }

        protected override void Initialized()
        {
            // Replays a selection already stored in data, so the row stays highlighted when the
            // list is built again.
            if (data.SelectedProperty != null)
                UpdateSelection(data.SelectedProperty, true);
        }

        public void UpdateSelection(PropertySearchResultView property, bool scrollToProperty = true)
        {
            // The property is stored before the adapter check, so a selection made while the
            // adapter is null is kept and later replayed by Initialized.
            data.SelectedProperty = property;

            if (property == null)
            {
                ClearSelection();
            }
            else if (Adapter != null)
            {
                // Matches by PropertyId, not by reference, so a property picked on the map still
                // finds its row; FindIndex gives -1 when it is absent, and then nothing is
                // highlighted or scrolled.
                var selectedIndex = data.SearchResponse.Properties.FindIndex(p => p.PropertyId == property.PropertyId);

                if(selectedIndex >= 0)
                {
                    Adapter.UpdateSelection(selectedIndex);
                    if (scrollToProperty)
                    {
                        // The scroll is posted to the list's UI queue 250 ms later; an offset of 0
                        // pins the selected row to the top edge.
                        ListView.PostDelayed(() =>
                        {
                            ListView.SetSelectionFromTop(selectedIndex, 0);
                        }, 250);
                    }
                }
            }
        }

        public void ClearSelection()
        {
            data.SelectedProperty = null;
            Adapter.ClearSelection();
        }

        protected override void OnPropertySelected(PropertySearchResultView property)
        {
            // Tags the event with the Row source context; the owning composite fragment subscribes
            // to PropertySelected.
            PropertySelected?.Invoke(this, new PropertySelectedEventArgs(property, ItemSelectedEventArgs<PropertySearchResultView>.ItemSelectedSourceContext.Row));
        }

        protected override void SetupBottomButtonEvents()
        {
            base.SetupBottomButtonEvents();

            // Enables the map settings button (clickable, full opacity) and forwards each click as
            // ShowMapSettings, with the button as sender.
            var mapSettingsButton = layoutView.FindViewById<CachedImageView>(Resource.Id.PropertyList_ToggleMapSettingsImageView);
            mapSettingsButton.Clickable = true;
            mapSettingsButton.Alpha = 1f;
            mapSettingsButton.Click += (sender, e) => ShowMapSettings?.Invoke(mapSettingsButton, new EventArgs());
        }

        protected override void OnSortChanged(SortColumnViewModel sortOption)
        {
            // Changes the sorting on the criteria of the current response in place, then sends
            // them back under ContainerId so the composite fragment with the matching InstanceId
            // runs the search.
            var criteria = data.SearchResponse.Criteria;
            criteria.Sorting = PropertySearchCriteriaUtilities.ToSortingModel(sortOption);

            var message = new PropertySearchCriteriaModelMessage(this, ContainerId, criteria);
            message.SearchContext.ShowSearchAreaPolygon = true;
            MessageHub.PublishAsync(message);
        }

        protected override void OnFiltersChanged(SearchCriteriaSettings filterCriteria)
        {
            var criteria = GetFilterCriteria(filterCriteria);

            var message = new PropertySearchCriteriaModelMessage(this, ContainerId, criteria);
            // The search-area polygon is shown only for criteria with a saved SearchCriteriaId;
            // ResetFilters is set only for filter changes, not sort changes.
            message.SearchContext.ShowSearchAreaPolygon = criteria.SearchCriteriaId.HasValue;
            message.SearchContext.ResetFilters = true;
            MessageHub.PublishAsync(message);
        }

        protected override void OnSavedChanged()
        {
            // Saving needs an initialized filter/sorting bundle, meaning a search has already run;
            // otherwise only an error toast appears.
            if(data.FilterSortingBundle.Initialized)
            { 
                ToggleSavedSearch((bundle) =>
                {
                    // This fragment's own FragmentRefreshMessage subscription also receives this,
                    // and updates the saved button when the SearchCriteriaId matches.
                    MessageHub.PublishAsync(new FragmentRefreshMessage(this, RefreshType.SavedSearchChanged){SearchCriteriaId = bundle.SearchCriteriaId, IsSaved = bundle.IsSaved, CustomData = bundle.UserDisplayName });
                });
            }
            else
            {
                Activity.NotificationDialogBuilder().Error("You must execute a search before you can save", ToastLength.Short);
            }
        }

        protected override void SetFragmentTag()
        {
        }
    }
}
