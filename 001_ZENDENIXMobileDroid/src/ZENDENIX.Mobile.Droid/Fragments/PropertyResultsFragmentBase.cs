/*
 * Base for Android fragments that show property search results, keeping the current search
 * response, filter and sort state and saved flag in its data bundle. Sort and filter screens are
 * opened as separate fragments tagged with this instance's id. Their results come back through
 * messages or overrides, are turned into a new search via data.ExecuteSearchAsync, and are then
 * handed to the subclass's Refresh. Long work runs through WaitForTask with the shared cts field,
 * and subclasses supply Refresh and ShowOverlayResults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;


namespace ZENDENIX.Mobile.Droid.Fragments {
	public abstract class PropertyResultsFragmentBase : SortingFragmentBase<PropertyResultsFragmentBundle> {
		public override void OnCreate(Bundle savedInstanceState) {
			// The bundle is created if missing both before and after base.OnCreate, so data is
			// non-null while the base runs and after it returns, whatever the base does with it.
			if (data == null) {
				data = new PropertyResultsFragmentBundle();
			}

			base.OnCreate(savedInstanceState);

			if (data == null) {
				data = new PropertyResultsFragmentBundle();
			}

			data.ContainerId = ContainerId;
		}

		public override void SubscribeToMessages() {
			base.SubscribeToMessages();

			Subscriptions.Add<SearchCriteriaSettingsChangedMessage>((m) => {
				// Only messages whose CorrelationId matches this instance are handled, so filter
				// results meant for another results fragment are ignored.
				if (m.Content != null && m.CorrelationId == InstanceId) {
					OnFiltersChanged(m.Content);
				}
			});

			Subscriptions.Add<FragmentRefreshMessage>((m) => {
				switch (m.Content) {
					case CommonEnums.RefreshType.SavedPropertyChanged: {
						// The matching property in the loaded results is updated in place; with no
						// search response the ?. gives null and nothing changes. A null CustomData
						// becomes an empty name.
						PropertySearchResultView sr = data.SearchResponse?.Properties.FirstOrDefault(p => p.PropertyId == m.PropertyId);
						
						if (sr != null) {
							sr.IsSaved = m.IsSaved;
							sr.CustomName = m.CustomData?.ToString() ?? "";
						}
						break;
					}

					case CommonEnums.RefreshType.SavedSearchChanged: {
						data.FilterSortingBundle.IsSaved = m.IsSaved;
						// When the search is unsaved, SavedSearchCriteriaId keeps its previous
						// value; only a save overwrites it.
						if (m.IsSaved) {
							data.FilterSortingBundle.SavedSearchCriteriaId = m.SearchCriteriaId;
						}
	
						break;
					}
				}
			});

			Subscriptions.Add<PropertyModeRefreshMessage>((m) => {
				// Marking the response unloaded makes RefreshRequired true, so the results are
				// fetched again on the next refresh check, without the old saved criteria id.
				if ((data != null) && (data.SearchResponse != null)) {
					data.SearchResponse.IsLoaded = false;
					data.SearchResponse.Criteria.SearchCriteriaId = null;
				}
			});
		}

		protected abstract void Refresh(PropertySearchResponseView response, PropertySearchContext context, Action callback = null);

		/// <summary>
		/// Prefers the original criteria in the bundle and otherwise builds a radius search around
		/// the current GPS fix. It returns null when neither exists, which callers must handle.
		/// </summary>
		protected virtual PropertySearchCriteriaModel GetInitialSearchCriteria() {
			PropertySearchCriteriaModel criteria = data.OriginalSearchCriteria;


			if (criteria == null) {
				GeoPointModel currentLocation = GpsHelper.GetCurrentLocation(true);

				if (currentLocation != null) {
					criteria = PropertySearchCriteriaBuilder.BuildForSearchByRadius(currentLocation);
				} else {
					return null;
				}
			}

			return criteria;
		}

		protected override void SetupBottomButtonEvents() {
			base.SetupBottomButtonEvents();

			// Each bottom button is wired only if the current layout contains it.
			AppliedButton filterBtn = layoutView.FindViewById<AppliedButton>(Resource.Id.filterButton);
			if (filterBtn != null) {
				filterBtn.Button.Click += (sender, e) => OpenFilterDialog();
			}

			CachedImageView savedBtn = layoutView.FindViewById<CachedImageView>(Resource.Id.savedButton);
			if (savedBtn != null) {
				savedBtn.Click += (sender, e) => OnSavedChanged();
			}

			Button reportBtn = layoutView.FindViewById<Button>(Resource.Id.reportButton);
			if (reportBtn != null) {
				reportBtn.Click += (s, e) => {
					// A report needs a loaded response with a report address; the criteria id
					// passed along may be null for an unsaved search.
					if (data.SearchResponse != null && !String.IsNullOrEmpty(data.SearchResponse.ReportSearchAddress)) {
						string reportSearchAddress = data.SearchResponse.ReportSearchAddress;
						long? searchCriteriaId = data.SearchResponse.Criteria.SearchCriteriaId;

						ReportHelper.CreateReport(null, reportSearchAddress, null, null, searchCriteriaId, "Property Search Results");
					} else {
						Activity.NotificationDialogBuilder().Error("You must execute a search before you can run a report");
					}
				};
			}
		}

		protected void UpdateBottomButtons() {
			// Buttons are updated only once the filter and sort bundle is initialized, which the
			// sort, filter and save handlers also require.
			if (data != null && data.FilterSortingBundle.Initialized) {
				UpdateFilterButton(data.FilterSortingBundle.HasDefaultFilters);
				UpdateSortButton(data.FilterSortingBundle.HasDefaultSort);
				UpdateSavedButton(data.FilterSortingBundle.IsSaved);
			}
		}

		protected void UpdateSavedButton(bool isSaved) {
			if (layoutView == null) {
				return;
			}

			CachedImageView savedBtn = layoutView.FindViewById<CachedImageView>(Resource.Id.savedButton);
			if (savedBtn != null) {
				// The filled heart shows a saved search, the outline an unsaved one.
				savedBtn.SetImageResource(isSaved ? Resource.Drawable.ic_heart_black_red : Resource.Drawable.ic_heart_outline_black_no_circle);
			}
		}

		protected void UpdateFilterButton(bool isDefaultFilter) {
			AppliedButton filterBtn = layoutView.FindViewById<AppliedButton>(Resource.Id.filterButton);
			if (filterBtn != null) {
				// The button shows as applied whenever the filters differ from the defaults.
				filterBtn.Applied = !isDefaultFilter;
			}
		}

		public void HideReportsButton() {
			layoutView.FindViewById<Button>(Resource.Id.reportButton).Visibility = Android.Views.ViewStates.Gone;
		}

		protected override void OpenSortDialog() {
			if (!data.FilterSortingBundle.Initialized) {
				Activity.NotificationDialogBuilder().Error("You must execute a search before you can sort");
				return;
			}

			// Sort options are fetched once and cached in the bundle. If the fetch fails, an error
			// toast is shown and SortOptions stays null, so no navigation happens and the next
			// open retries.
			cts = new CancellationTokenSource();
			ApplicationContext.Activity.WaitForTask(
				TaskActionsDroid.LogExceptions(Task.Run(async () => {
					if (data.FilterSortingBundle.SortOptions == null) {
						try {
							List<SortColumnViewModel> sortOptions = await DataSdk.PropertySearches.GetSortColumnsAsync(data.FilterSortingBundle.SearchType, PropertyMode, cts.Token);

							data.FilterSortingBundle.SortOptions = sortOptions;
						} catch (Exception ex) {
							TaskActionsDroid.ProcessError(ex);
							TaskActionsDroid.ToastError("Error retrieving sort data");
						}
					}

					if (data.FilterSortingBundle.SortOptions != null) {
						NavigationContext navContext = NavigationContext.Default();
						// The sort screen is added on top of this fragment and gets this
						// instance's id as caller.
						navContext.Data.PutObject(EXTRA_DATA, new SortFragmentBundle { Bundle = data.FilterSortingBundle, CallerId = InstanceId });
						navContext.AddInsteadOfReplace = true;

						NavigationHelper.Redirect<SortFragment>(navContext);
					}
				}, cts.Token)),
				"Getting sort data...",
				"Error getting sort data",
				null, cts);
		}

		protected override void OnSortChanged(SortColumnViewModel sortOption) {
			cts = new CancellationTokenSource();
			ApplicationContext.Activity.WaitForTask(
				TaskActionsDroid.LogExceptions(Task.Run(async () => {
					// The current criteria object itself gets the new Sorting, with the option's
					// default direction. ResetFilters is set and the search area left out of the
					// request.
					PropertySearchCriteriaModel searchCriteria = data.SearchResponse.Criteria;
					searchCriteria.Sorting = new SortingModel { CurrentSortColumnId = sortOption.SortColumnId, CurrentSortDirection = sortOption.DefaultSortDirection };

					PropertySearchRequestArgs requestArgs = new PropertySearchRequestArgs { Criteria = searchCriteria, IncludeSearchArea = false, ResetFilters = true };
					PropertySearchResponseView pv = await data.ExecuteSearchAsync(requestArgs, cts.Token);

					// Results are dropped if the fragment was destroyed while the search ran. The
					// area polygon is shown only when the location was not changed.
					if (!IsDestroyed) {
						Refresh(pv, new PropertySearchContext { ShowSearchAreaPolygon = !data.ChangedLocation });
					}
				}, cts.Token)),
				"Loading properties...",
				"Error retrieving search results",
				null, cts);

			Analytics.Event(new AnalyticsEvent { Action = "Properties Sorted", Attributes = new Dictionary<string, string> { { "Sort", sortOption.Description } } });
		}

		private void OpenFilterDialog() {
			// Opening the filter screen needs an initialized bundle and loaded criteria; otherwise
			// the error at the end is shown.
			if (data.FilterSortingBundle.Initialized && data.SearchResponse?.Criteria != null) {
				Action openDialog = () => {
					SearchCriteriaSettings filterCriteria = new SearchCriteriaSettings(data.SearchResponse.Criteria);

					NavigationContext navContext = NavigationContext.Default();
					navContext.AddInsteadOfReplace = true;
					navContext.Data.PutObject(EXTRA_DATA, new PropertyFilterFragmentBundle { Settings = filterCriteria, CallerId = InstanceId,
						IsCompSearch = data.IsCompSearch, IsBuyerTour = (data.ReportConfig != null && data.ReportConfig.State.IsBuyerTour) });

					NavigationHelper.Redirect<PropertyFilterFragment>(navContext);
				};

				cts = new CancellationTokenSource();
				Activity.WaitForTask(
					TaskActionsDroid.LogExceptions(Task.Run(async () => {
						// A saved search (id above zero) with no PropertyTypeIds is loaded in full
						// first. For example, id 42 with null types fetches criteria 42, updates
						// data, then opens the dialog; anything else opens it straight away.
						if (data.SearchResponse.Criteria.SearchCriteriaId != null && data.SearchResponse.Criteria.SearchCriteriaId > 0 && data.SearchResponse.Criteria.PropertyTypeIds == null) {
							await GetSearchCriteriaAsync((criteria) => {
								openDialog.Invoke();
							});
						} else {
							openDialog.Invoke();
						}
					})),
					"Getting filter data...",
					"Error retrieving filter data",
					null, cts);
				return;
			}

			Activity.NotificationDialogBuilder().Error("You must execute a search before you can filter");
		}
		/// <summary>
		/// The callback runs only if the fragment is still added and the token was not cancelled.
		/// The call in OpenFilterDialog passes no token, so that check is always false there.
		/// </summary>
		private async Task GetSearchCriteriaAsync(Action<PropertySearchCriteriaModel> callback, CancellationToken cancelToken = default) {
			PropertySearchCriteriaModel criteria = await DataSdk.PropertySearches.GetSearchCriteriaAsync(data.SearchResponse.Criteria.SearchCriteriaId.Value, cancelToken);

			if (IsAdded) {
				data.Update(criteria, true);
				if (!cancelToken.IsCancellationRequested) {
					callback(criteria);
				}
			}
		}

		protected virtual void OnFiltersChanged(SearchCriteriaSettings filterCriteria) {
			ApplicationContext.Activity.WaitForTask(
				TaskActionsDroid.LogExceptions(Task.Run(async () => {
					PropertySearchCriteriaModel searchCriteria = GetFilterCriteria(filterCriteria);

					// An unsaved search sends its search area with the request. A saved one is
					// sent by id with ResetFilters set.
					PropertySearchRequestArgs requestArgs = new PropertySearchRequestArgs { Criteria = searchCriteria, IncludeSearchArea = !searchCriteria.SearchCriteriaId.HasValue, ResetFilters = searchCriteria.SearchCriteriaId.HasValue };
					PropertySearchResponseView response = await data.ExecuteSearchAsync(requestArgs, cts.Token);

					if (!IsDestroyed) {
						Refresh(response, new PropertySearchContext());
					}
				}, cts.Token)),
				"Loading properties...",
				"Error retrieving search results",
				null, cts);
		}

		protected PropertySearchCriteriaModel GetFilterCriteria(SearchCriteriaSettings criteriaSettings) {
			// Starts from default criteria rather than the current ones. An unsaved search keeps
			// its area and type, a saved one only its id, and the chosen filter settings are
			// copied on top.
			PropertySearchCriteriaModel sc = PropertySearchCriteriaUtilities.Default();

			if (!data.SearchResponse.Criteria.SearchCriteriaId.HasValue) {
				sc.SearchArea = data.SearchResponse.Criteria.SearchArea;
				sc.SearchType = data.SearchResponse.Criteria.SearchType;
			} else {
				sc.SearchCriteriaId = data.SearchResponse.Criteria.SearchCriteriaId;
			}

			criteriaSettings.CopyToCriteria(sc);
			// The bundle records the new criteria before the result of ForUpdatedFilters is
			// returned.
			data.Update(sc, false);
			return PropertySearchCriteriaUtilities.ForUpdatedFilters(sc);
		}

		protected virtual void OnSavedChanged() {
			if (!data.FilterSortingBundle.Initialized) {
				Activity.NotificationDialogBuilder().Error("You must execute a search before you can save");
				return;
			}

			ToggleSavedSearch((bundle) => {
				// The heart is redrawn on the UI thread because the toggle result may arrive on
				// another thread.
				RunOnUi(() => {
					UpdateSavedButton(bundle.IsSaved);
				});
			});
		}

		protected void ToggleSavedSearch(Action<SearchFilterSortingBundle> callback) {
			PropertySearchCriteriaModel criteria = data.SearchResponse.Criteria;
			// The description is "Property " followed by the bundle's SearchResultsView.
			string description = String.Format("Property {0}", data.SearchResultsView);

			SavedHelper.ToggleSearch(criteria, data.FilterSortingBundle.IsSaved, (result) => {
				// The result is ignored if the bundle is gone by the time the toggle completes.
				if (data == null) {
					return;
				}
				SearchFilterSortingBundle filterSortingBundle = data.FilterSortingBundle;
				filterSortingBundle.IsSaved = result.IsSaved;
				filterSortingBundle.UserDisplayName = result.UserDisplayName;
				// Unsaving clears the saved criteria id, so it is only set while IsSaved is true.
				filterSortingBundle.SavedSearchCriteriaId = (result.IsSaved ? result.SavedSearchCriteriaId : null);

				ApplicationContext.Activity.RunOnUi(() => {
					ShowOverlayResults();
				});

				if (callback != null) {
					callback(filterSortingBundle);
				}
			}, null, description);
		}
		protected abstract void ShowOverlayResults();

		protected override bool RefreshRequired {
			get {
				// A refresh is needed when there is no bundle, no response, or the response was
				// marked unloaded, for example by a PropertyModeRefreshMessage.
				return data == null || data.SearchResponse == null || data.SearchResponse.IsLoaded == false;
			}
		}

		/// <summary>
		/// Only a nested fragment shares its data with the container.
		/// </summary>
		protected override bool SharesDataWithContainer => IsNested;
	}
}
