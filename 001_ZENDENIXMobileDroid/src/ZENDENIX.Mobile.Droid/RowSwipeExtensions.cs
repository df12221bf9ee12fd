/*
 * Adds swipe-to-reveal menus to list rows by wrapping an adapter in a
 * SwipeBehaviorDecoratorAdapter. Its GenericSwipeBehaviorInvoker is driven by two delegates:
 * CanSwipe decides per row and direction whether a swipe is allowed and which background it shows,
 * and OnSwipeMenuItemClick handles a tap on a menu item. The saved-search list gets a left swipe
 * that removes the search, and the mixed search list gets a left swipe that toggles a search's
 * saved state. Each click handler resets the row's swipe container afterwards.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Droid;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public static class RowSwipeExtensions
	{
		#region 

		private static SwipeBehaviorDecoratorAdapter AddListViewSwipeBehavior(this BaseAdapter adapter, ListView listView, SwipeBehaviorInvokerArgs args)
		{
			var decoratorAdapter = new SwipeBehaviorDecoratorAdapter(adapter);
			decoratorAdapter
				.SetSwipeActionListener(new GenericSwipeBehaviorInvoker(args))
				.SetListView(listView);

			return decoratorAdapter;
		}
		private static SwipeViewContainerBuilder AddViewSwipeBehavior(this View view, SwipeBehaviorInvokerArgs args)
		{
			var viewSwipeBuilder = new SwipeViewContainerBuilder(view);
			viewSwipeBuilder
				.SetSwipeActionListener(new GenericSwipeBehaviorInvoker(args));

			return viewSwipeBuilder;
		}

		/// <summary>
		/// searchGetter maps a row position to its search; searchSavedAction, when given, runs
		/// after a removal completes.
		/// </summary>
		public static SwipeBehaviorDecoratorAdapter AddSavedSearchRowSwipeBehavior(this BaseAdapter adapter, ListView listView, Func<int, SavedPropertySearchDetailViewModel> searchGetter, Action<SavedPropertySearchDetailViewModel> searchSavedAction = null)
		{
			var args = CreateSavedSearchRowSwipeArgs(searchGetter, searchSavedAction);
			return AddListViewSwipeBehavior(adapter, listView, args)
				.AddBackground(SwipeDirection.Left, CreateSavedSearchRowSwipeMenu());
		}

		#endregion

		#region Menus

		private static SwipeMenu CreateSavedSearchRowSwipeMenu()
		{
			return SwipeMenu.Create(
				new SwipeMenuItem {
					BackgroundResourceId = Resource.Color.RepublicBlue,
					PressedBackgroundResourceId = Resource.Color.RepublicLightBlue,
					TextResourceId = Resource.String.btnSaveSearch_Saved,
					IconResourceId = Resource.Drawable.saved_x_24_white,
					TextColorResourceId = Resource.Color.White,
					WidthResourceId = Resource.Dimension.saveRowWidth
				});
		}
		private static SwipeMenu CreateSearchRowSwipeMenu(Func<int, CombinedSearchResultView> searchGetter)
		{
			return SwipeMenu.Create(
				new SwipeMenuItem {
					BackgroundResourceId = Resource.Color.RepublicBlue,
					PressedBackgroundResourceId = Resource.Color.RepublicLightBlue,
					TextResourceIdFactory = position =>
					{
						var search = searchGetter(position);
						return search == null ? Resource.String.btnSaveSearch_Saving : search.IsSaved ? Resource.String.btnSaveSearch_Saved : Resource.String.btnSaveSearch_Saving;
					},
					IconResourceIdFactory = position =>
					{
						var search = searchGetter(position);
						return search == null ? Resource.Drawable.save_x_24_white : search.IsSaved ? Resource.Drawable.saved_x_24_white : Resource.Drawable.save_x_24_white;
					},
					TextColorResourceId = Resource.Color.White,
					WidthResourceId = Resource.Dimension.saveRowWidth
				});
		}

		#endregion

		#region Args

		private static SwipeBehaviorInvokerArgs CreateSavedSearchRowSwipeArgs(Func<int, SavedPropertySearchDetailViewModel> searchGetter, Action<SavedPropertySearchDetailViewModel> searchSavedAction = null)
		{
			return new SwipeBehaviorInvokerArgs {
				CanSwipe = (position, direction, view) =>
				{
					// Only left swipes are allowed, and each reveals background 0, the single
					// Saved item.
					var result = (SwipeabilityResult)(direction == SwipeDirection.Left);
					result.Background = new IndexedBackground(direction, 0);
					return result;
				},
				OnSwipeMenuItemClick = (view, indexedBackground, index, position) =>
				{
					var search = searchGetter(position);
					// Removal runs only for item 0 of the left menu, its only item.
					if (indexedBackground.Direction == SwipeDirection.Left && index == 0)
					{
						SavedHelper.RemoveSearch(search.SearchCriteriaId, (result) =>
						{
							if(searchSavedAction != null)
								searchSavedAction(search);
						});
					}

					// Resetting the parent container returns the row to its unswiped position
					// after any tap.
					var swipeContainerView = ((View)view).Parent as SwipeContainerView;
					if (swipeContainerView != null)
						swipeContainerView.Reset();
				}
			};
		}

		/// <summary>
		/// Only item 0 acts; other indexes do nothing.
		/// </summary>
		private static void ProcessSearchRowAction(SwipeMenuView view, CombinedSearchResultView search, int index, string source = null, Action<long, bool> searchSavedAction = null)
		{
			if (index == 0)
			{
				// The criteria id comes from the saved search when present, otherwise from the
				// recent search.
				var searchCriteriaId = search.SavedSearch?.SearchCriteriaId ?? search.RecentSearch?.SearchCriteriaId;

				var criteria = new PropertySearchCriteriaModel { SourceSearchCriteriaId = searchCriteriaId.Value };
				// The callback copies the new state back: a recent search gets the saved flag and
				// the display name, while a saved search gets the display name only when it is
				// non-empty.
				SavedHelper.ToggleSearch(criteria, search.IsSaved, (result) => {
					if(search.RecentSearch != null)
					{
						search.RecentSearch.IsSaved = result.IsSaved;
						search.RecentSearch.UserDisplayName = result.UserDisplayName;
					}
					else if(search.SavedSearch != null && !string.IsNullOrEmpty(result.UserDisplayName))
					{
						search.SavedSearch.Name = result.UserDisplayName;
					}
					// The menu is redrawn on the UI thread after the update; the caller's action
					// then receives the saved id (0 when none) and the saved flag.
					ApplicationContext.Activity.RunOnUi(() => view.UpdateMenu());
					if(searchSavedAction != null)
						searchSavedAction(result.SavedSearchCriteriaId.GetValueOrDefault(), result.IsSaved);
				}, null, source);
			}
		}

		public static SwipeBehaviorDecoratorAdapter AddMixedSearchRowViewSwipeBehavior(this BaseAdapter adapter, ListView listView, Func<int, PropertySearchResultView> propertyGetter, Func<int, CombinedSearchResultView> searchGetter, Func<SwipeDirection, int, int> indexedBackgroundFunction, Action<long, bool> searchSavedAction = null, string source = null)
		{
			// source and searchSavedAction reach the save toggle through the click handler.
			var args = CreateMixedSearchRowSwipeArgs(propertyGetter, searchGetter, indexedBackgroundFunction, searchSavedAction, source);
			return AddListViewSwipeBehavior(adapter, listView, args)
				.AddBackground(SwipeDirection.Left, 0, CreateSearchRowSwipeMenu(searchGetter));
		}

		private static SwipeBehaviorInvokerArgs CreateMixedSearchRowSwipeArgs(Func<int, PropertySearchResultView> propertyGetter, Func<int, CombinedSearchResultView> searchGetter, Func<SwipeDirection, int, int> indexedBackgroundFunction, Action<long, bool> searchSavedAction = null, string source = null)
		{
			return new SwipeBehaviorInvokerArgs {
				CanSwipe = (position, direction, view) =>
				{
					var search = searchGetter(position);
					// Rows without a search, rows that are not property searches and unsaved
					// searches cannot be swiped, so the toggle menu only appears on saved property
					// rows.
					if (search == null || search.Type != SearchEnums.CombinedSearchResultType.Property || !search.IsSaved)
						return (SwipeabilityResult)false;

					var result = (SwipeabilityResult)(direction == SwipeDirection.Left);
					result.Background = new IndexedBackground(direction, 0);
					return result;
				},
				OnSwipeMenuItemClick = (view, indexedBackground, index, position) =>
				{
					var search = searchGetter(position);
					if (indexedBackground.Direction == SwipeDirection.Left)
					{
						ProcessSearchRowAction(view, search, index, source, searchSavedAction);
					}

					var swipeContainerView = ((View)view).Parent as SwipeContainerView;
					if (swipeContainerView != null)
						swipeContainerView.Reset();
				}
			};
		}

		#endregion
	}
}
