/*
 * Runs the search screen: a search box with voice input, a filter button and a radius-search
 * button, and recent, saved and advanced search lists shown as tabs. Initialize wires up the views
 * and adapters. BuildDataTasks then loads recent searches, saved searches and market areas into
 * the bundle, and Display pushes them into the adapters and hides the progress bar. A refresh
 * message that arrives while this screen is not on top sets the matching bundle list to null,
 * which makes RefreshRequired true so that list reloads. Row taps go through SearchClick, which
 * toggles market areas, opens their management screen, or runs the search and records analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using TabType = ZENDENIX.Mobile.Shared.CommonEnums.TabType;
using RefreshType = ZENDENIX.Mobile.Shared.CommonEnums.RefreshType;
using CombinedSearchResultType = ZENDENIX.Mobile.Shared.SearchEnums.CombinedSearchResultType;
using LocationSearchType = ZENDENIX.Mobile.Shared.Sdk.LocationSearchType;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class SearchFragment : DataFragmentBase<SearchFragmentBundle>
	{
		private ListView recentList;

		private ListView savedList;

		private ListView advancedList;

		private global::ZENDENIX.Mobile.Droid.Adapters.SearchBuilder searchBuilder;

		private SearchListAdapter recentAdapter;

		private SearchListAdapter savedAdapter;

		private SearchListAdapter advancedAdapter;

		/// <summary>
		/// The field is static, so the tab chosen last carries over to the next SearchFragment
		/// created in the same process.
		/// </summary>
		private static TabType defaultVisibleTab = TabType.SearchAdvanced;

		public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
		{
			if (data == null)
			{
				data = new SearchFragmentBundle
				{
					VisibleTab = defaultVisibleTab
				};
			}
			base.OnCreate(savedInstanceState);
			layoutResourceId = 2131427606;
			analyticsView = "Search";
			showLoadingDialog = false;
		}

		public override void SubscribeToMessages()
		{
			base.SubscribeToMessages();
			base.Subscriptions.Add<FragmentRefreshMessage>(delegate(FragmentRefreshMessage m)
			{
				// The screen's data is cleared only when it is not on top, so the visible screen
				// keeps its lists. MarketAreaChanged leaves the switch and clears the market
				// areas; any other type is ignored.
				if (!IsTopFragment)
				{
					switch (m.Content)
					{
					default:
						return;
					case RefreshType.RecentSearchChanged:
					case RefreshType.RecentSearchesAndProperties:
						data.RecentSearches = null;
						return;
					case RefreshType.SavedSearchChanged:
					case RefreshType.SavedSearchesAndProperties:
						data.SavedSearches = null;
						return;
					case RefreshType.MarketAreaChanged:
						break;
					}
					data.MarketAreas = null;
				}
			});
		}

		protected override void Initialize(global::Android.OS.Bundle savedInstanceState)
		{
			recentList = layoutView.FindViewById<ListView>(2131231630);
			savedList = layoutView.FindViewById<ListView>(2131231763);
			advancedList = layoutView.FindViewById<ListView>(2131230806);
			searchBuilder = new global::ZENDENIX.Mobile.Droid.Adapters.SearchBuilder(layoutView, 2131231929, 2131232202, 2131231897, 2131231874, 2131231931, 1111, "Speak address to search", LocationSearchType.Property, null, null);
			searchBuilder.Initialize();
			SetupSearchBox();
			SetupSearchTabs();
			SetupLists();
			layoutView.FindViewById<EditText>(2131231929).ShowKeyboard(Activity);
		}

		private void SetupSearchTabs()
		{
			TabManager tabManager = new TabManager(delegate(int index, TabType tabType)
			{
				// Stores the chosen tab in both the bundle and the static default, so it survives
				// rebuilding the screen.
				data.VisibleTab = (defaultVisibleTab = tabType);
			}, true);
			// On extra-large landscape screens no tabs are registered and the visible tab is not
			// applied. On tablets the advanced tab is left out.
			if (!ScreenHelper.IsXLarge || !ScreenHelper.IsLandscape)
			{
				tabManager.AddTab(new Tab
				{
					Type = TabType.SearchRecent,
					ButtonView = layoutView.FindViewById<Button>(2131231628),
					ContainerView = layoutView.FindViewById<View>(2131231629),
					ListView = recentList
				});
				tabManager.AddTab(new Tab
				{
					Type = TabType.SearchSaved,
					ButtonView = layoutView.FindViewById<DrawableButton>(2131231761),
					ContainerView = layoutView.FindViewById<View>(2131231762),
					ListView = savedList
				});
				if (!ScreenHelper.IsTablet)
				{
					tabManager.AddTab(new Tab
					{
						Type = TabType.SearchAdvanced,
						ButtonView = layoutView.FindViewById<Button>(2131230804),
						ContainerView = layoutView.FindViewById<View>(2131230805),
						ListView = advancedList
					});
				}
				tabManager.UpdateVisibleTab(data.VisibleTab);
			}
		}

		private void SetupLists()
		{
			CreateRecentList();
			CreateSavedList();
			CreateAdvancedList();
		}

		private void CreateRecentList()
		{
			// When the list is rebuilt, rows from the earlier adapter are carried over, except
			// default searches. On first setup the adapter is null, so the list starts empty.
			List<CombinedSearchResultView> results = ((recentAdapter != null) ? recentAdapter.Results.Where((CombinedSearchResultView s) => !s.IsDefaultSearch).ToList() : new List<CombinedSearchResultView>());
			recentAdapter = new SearchListAdapter(2131427616, 2131427550, new List<CombinedSearchResultView>(), showMarketAreas: false, allowEdit: true);
			if (results.Any())
			{
				recentAdapter.UpdateResults(results);
			}
			recentAdapter.PropertySelected = delegate(PropertySearchResultView property)
			{
				NavigationContext navigationContext = NavigationContext.Default();
				navigationContext.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle
				{
					Property = property
				});
				NavigationHelper.Redirect<PropertyDetailsFragment>(navigationContext);
			};
			// The list view gets the swipe-wrapped adapter, not recentAdapter itself, which is why
			// SetupListEvents unwraps it. When a swipe action reports false, rows with the same
			// criteria id are removed from the saved list.
			Android.Widget.BaseAdapter adapter = SetupListViewSwipe(recentAdapter, recentList, delegate(long id, bool s)
			{
				if (!s)
				{
					RemoveSavedSearches(savedAdapter, id);
				}
			});
			recentList.Adapter = adapter;
			SetupListEvents(recentList);
		}

		private void CreateSavedList()
		{
			List<CombinedSearchResultView> results = ((savedAdapter != null) ? savedAdapter.Results.Where((CombinedSearchResultView s) => !s.IsDefaultSearch).ToList() : new List<CombinedSearchResultView>());
			savedAdapter = new SearchListAdapter(2131427616, 2131427550, new List<CombinedSearchResultView>(), showMarketAreas: false, allowEdit: true);
			if (results.Any())
			{
				savedAdapter.UpdateResults(results);
			}
			savedAdapter.PropertySelected = delegate(PropertySearchResultView property)
			{
				NavigationContext navigationContext = NavigationContext.Default();
				navigationContext.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle
				{
					Property = property
				});
				NavigationHelper.Redirect<PropertyDetailsFragment>(navigationContext);
			};
			Android.Widget.BaseAdapter adapter = SetupListViewSwipe(savedAdapter, savedList, delegate(long id, bool s)
			{
				// The saved list always removes rows with the swiped criteria id, whatever the
				// flag says.
				RemoveSavedSearches(savedAdapter, id);
			});
			savedList.Adapter = adapter;
			SetupListEvents(savedList);
		}

		private void CreateAdvancedList()
		{
			// The advanced list is bound directly, with no swipe wrapper. ShowMarketAreas comes
			// from the bundle, so the expanded state survives a rebuild.
			advancedAdapter = new SearchListAdapter(2131427616, 2131427550, new List<CombinedSearchResultView>(), data.ShowMarketAreas, allowEdit: true);
			advancedAdapter.AddAdvancedSearches();
			advancedList.Adapter = advancedAdapter;
			SetupListEvents(advancedList);
		}

		private void RemoveSavedSearches(SearchListAdapter adapter, long searchCriteriaId)
		{
			if (adapter != null)
			{
				// Removes every row whose saved search has this criteria id; rows with no saved
				// search compare as null and stay. The change notification is posted through
				// RunOnUi.
				adapter.Results.RemoveAll((CombinedSearchResultView sc) => sc.SavedSearch?.SearchCriteriaId == searchCriteriaId);
				Activity.RunOnUi(delegate
				{
					adapter.NotifyDataSetChanged();
				});
			}
		}

		private void SetupSearchBox()
		{
			layoutView.FindViewById<Button>(2131230940).Click += delegate
			{
				ZENDENIX.Mobile.Shared.SearchCriteriaSettings searchCriteriaSettings = ZENDENIX.Mobile.Shared.SearchCriteriaSettings.Get();
				NavigationContext navigationContext = NavigationContext.Default();
				// The filter screen is added on top of this one instead of replacing it. It edits
				// the stored default settings.
				navigationContext.AddInsteadOfReplace = true;
				navigationContext.Data.PutObject(EXTRA_DATA, new PropertyFilterFragmentBundle
				{
					Settings = searchCriteriaSettings,
					SavingUserDefaults = true
				});
				NavigationHelper.Redirect<PropertyFilterFragment>(navigationContext);
			};
			layoutView.FindViewById<CachedImageView>(2131231902).Click += delegate
			{
				// The radius search runs on a worker task, and WaitForTask shows the progress text
				// and the error text.
				ApplicationContext.Activity.WaitForTask(Task.Run(async delegate
				{
					await PropertySearchHelper.ExecuteSearchByRadiusAsync();
				}).LogExceptions(), "Searching for properties...", "Error searching for properties");
			};
		}

		private void SetupListEvents(ListView listView)
		{
			listView.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs e)
			{
				// Swipe-enabled lists hold a SwipeBehaviorDecoratorAdapter, so the
				// SearchListAdapter is taken from its BaseAdapter. The tap position indexes
				// Results directly.
				SearchListAdapter searchListAdapter = listView.Adapter as SearchListAdapter;
				if (searchListAdapter == null)
				{
					searchListAdapter = ((listView.Adapter as SwipeBehaviorDecoratorAdapter).BaseAdapter as SearchListAdapter);
				}
				CombinedSearchResultView search = searchListAdapter.Results[e.Position];
				SearchClick(search);
			};
		}

		private void SearchClick(CombinedSearchResultView search)
		{
			if (search == null)
			{
				return;
			}
			switch (search.Type)
			{
			// Tapping the market-areas row flips their visibility and rebuilds the advanced rows
			// from the current areas.
			case CombinedSearchResultType.MarketAreas:
				data.ShowMarketAreas = !data.ShowMarketAreas;
				advancedAdapter.AddAdvancedSearches(data.MarketAreas, data.ShowMarketAreas);
				break;
			case CombinedSearchResultType.ManageMarketAreas:
			{
				NavigationContext navigationContext = NavigationContext.Default();
				navigationContext.Data.PutObject(EXTRA_DATA, new SearchAdvancedMarketAreasFragmentBundle
				{
					MarketAreas = data.MarketAreas
				});
				NavigationHelper.Redirect<SearchAdvancedMarketAreasFragment>(navigationContext);
				break;
			}
			default:
				// The search can be cancelled through cts. The analytics event below is sent as
				// soon as the search starts, without waiting for its result.
				Activity.WaitForTask(Task.Run(async delegate
				{
					await PropertySearchHelper.SearchAsync(search);
				}, cts.Token).LogExceptions(), "Searching...", "Error retrieving search results", null, cts);
				// Recent-search rows are logged as recent activity, and property rows as saved or
				// recent depending on IsSaved. Other rows send no event.
				if (search.RecentSearch != null)
				{
					Analytics.Event(new AnalyticsEvent
					{
						Action = "Recent Activity Viewed",
						Attributes = new Dictionary<string, string>
						{
							{ "Type", "Search" },
							{ "Source", "Search" }
						}
					});
				}
				else if (search.Property != null)
				{
					Analytics.Event(new AnalyticsEvent
					{
						Action = (search.Property.IsSaved ? "Saved Viewed" : "Recent Activity Viewed"),
						Attributes = new Dictionary<string, string>
						{
							{ "Type", "Property" },
							{ "Source", "Search" }
						}
					});
				}
				break;
			}
		}

		private BaseAdapter SetupListViewSwipe(SearchListAdapter adapter, ListView listView, Action<long, bool> postSavedAction = null)
		{
			// The row lookups return null past the end of Results. The third callback ignores the
			// swipe direction and returns 1 only for SearchCriteria rows, and 0 for all others.
			return adapter.AddMixedSearchRowViewSwipeBehavior(listView, (int position) => (position < adapter.Results.Count) ? adapter.Results[position].Property.ToPropertySearchResultView() : null, delegate(int position)
			{
				return (position < adapter.Results.Count) ? adapter.Results[position] : null;
			}, delegate(SwipeDirection direction, int position)
			{
				if (adapter.Results[position].Type == CombinedSearchResultType.SearchCriteria)
				{
					return 1;
				}
				return 0;
			}, postSavedAction, "Search");
		}

		protected override List<DataTask> BuildDataTasks()
		{
			List<DataTask> list = new List<DataTask>();
			// Each call is made while the list is built, and its TaskFactory returns that
			// already-created task. Error handlers hide the progress bar, which Display otherwise
			// hides.
			Task<List<CombinedSearchResultView>> recentSearchesTask = RecentAndSavedUtilities.GetRecentsAsync(base.PropertyMode, 50, 0, cts.Token);
			list.Add(new DataTask
			{
				TaskFactory = () => recentSearchesTask,
				Success = delegate
				{
					data.RecentSearches = recentSearchesTask.Result;
				},
				Error = delegate
				{
					HideProgress();
				}
			});
			Task<List<CombinedSearchResultView>> savedSearchesTask = RecentAndSavedUtilities.GetSavedAsync(base.PropertyMode, cts.Token);
			list.Add(new DataTask
			{
				TaskFactory = () => savedSearchesTask,
				Success = delegate
				{
					data.SavedSearches = savedSearchesTask.Result;
				},
				Error = delegate
				{
					HideProgress();
				}
			});
			Task<List<MarketAreaModel>> marketAreasTask = DataSdk.MarketAreas.GetMarketAreasAsync(cts.Token);
			list.Add(new DataTask
			{
				TaskFactory = () => marketAreasTask,
				Success = delegate
				{
					// A null result becomes an empty list, so MarketAreas no longer keeps
					// RefreshRequired true.
					data.MarketAreas = marketAreasTask.Result ?? new List<MarketAreaModel>();
				},
				Error = delegate
				{
					HideProgress();
				}
			});
			return list;
		}

		protected override void Display()
		{
			// Null lists are skipped, so the adapters keep their current rows. Market areas are
			// passed even when null.
			if (data.RecentSearches != null)
			{
				recentAdapter.UpdateResults(data.RecentSearches);
			}
			if (data.SavedSearches != null)
			{
				savedAdapter.UpdateResults(data.SavedSearches);
			}
			advancedAdapter.AddAdvancedSearches(data.MarketAreas);
			HideProgress();
		}

		private void HideProgress()
		{
			RunOnUi(delegate
			{
				// Goes through RunOnUi because the task error handlers call it as well as Display.
				layoutView.FindViewById<ProgressBar>(2131231904).Visibility = ViewStates.Gone;
			});
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Voice-recognition results go to the SearchBuilder first, and base still receives
			// every result.
			searchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
			base.OnActivityResult(requestCode, resultCode, data);
		}

		protected override void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(2131427403);
			SetTitle("Search");
		}

		/// <summary>
		/// Any one of the three lists being null rebuilds all three load tasks.
		/// </summary>
		protected override bool RefreshRequired => data == null || data.RecentSearches == null || data.SavedSearches == null || data.MarketAreas == null;

		public SearchFragment()
		{
		}
	}
}
