using System.Threading.Tasks;

using Android.Runtime;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Fragments;
using Android.Content.Res;
using System;
using Android.Content;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using System.Collections.Generic;
using ZENDENIX.Mobile.Droid;
using System.Linq;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Initiate a new search in Blackstone
	/// </summary>
	public class RedirectPropertySearchCommand : IPropertySearchBehaviorCommand
	{
		/// <summary>
		/// Created once, eagerly. The class holds no other state, so one shared instance serves
		/// every caller.
		/// </summary>
		private static RedirectPropertySearchCommand instance = new RedirectPropertySearchCommand();
		/// <summary>The singleton instance of this command.</summary>
        public static RedirectPropertySearchCommand Instance
        {
            get { return instance; }
        }

		/// <summary>
		/// Asynchronous method for searching by OldPropertySearchCriteriaModel in a UI view.
		/// </summary>
		/// <returns>An async result.</returns>
		/// <param name="args">The search criteria from which to search in the UI.</param>
		/// <param name="defaultView">The list is used automatically on phone, on the tablet user is given a choice.</param>
		/// <param name="viewOffMarketProperties">Whether to view off-market properties during this search.</param>
		public async Task SearchAsync(PropertySearchRequestArgs args, CompositeFragmentType defaultView = CompositeFragmentType.Map, bool viewOffMarketProperties=false)
		{	
            // Keeps the criteria on its own as well as the full request args.
            var bundle = new PropertyResultsFragmentBundle
            {
				OriginalSearchCriteria = args.Criteria,
                OriginalSearchRequestArgs = args,
				SearchResultsView = defaultView,
				ViewOffMarketProperties = viewOffMarketProperties
            };
		
            await SearchAsync(bundle);
        }
		
		/// <summary>
		/// Asynchronous method for searching by OldPropertySearchCriteriaModel in a UI view.
		/// </summary>
		/// <returns>An async result.</returns>
		/// <param name="bundle">Passing the fragment bundle.</param>
		public Task SearchAsync(PropertyResultsFragmentBundle bundle)
		{	
			// A phone shows one screen: the list only when List is asked for, the map for any
			// other value.
			if (!ScreenHelper.IsTablet)
			{
				var redirect = NavigationContext.Default ();
				// Both branches attach the bundle under the same key.
				redirect.Data.PutObject("zendenix:fragment_data", bundle);
				if (bundle.SearchResultsView == CompositeFragmentType.List)
					NavigationHelper.Redirect<PropertyListFragment> (redirect);
				else
 					NavigationHelper.Redirect<PropertyMapFragment> (redirect);
			}
			else
			{	
				// A tablet shows the map, list, details and traffic-count panes together, so
				// SearchResultsView does not choose a screen here.
				var composition = new CompositionContext (Resource.Layout.originator_composite_tablet_container);
				composition.AddFragment<TabletPropertyMapFragment> (Resource.Id.fragmentFrame1);
				composition.AddFragment<TabletPropertyListFragment>(Resource.Id.fragmentFrame2);
				composition.AddFragment<TabletPropertyDetailsFragment> (Resource.Id.fragmentFrame3);
				composition.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.fragmentFrame4);

				var redirect =  NavigationContext.Default ();
				redirect.Data.PutObject("zendenix:fragment_data", bundle);
				NavigationHelper.Redirect<TabletPropertyResultsCompositeFragment, PropertyResultsFragmentBundle> (composition, redirect);
			}
			// Runs after the redirect is requested on both branches. PublishAsync is not awaited.
			UpdateFragmentHistory ();

			// All the work above is synchronous, so a task that has already completed is returned.
			return Task.CompletedTask;
		}

		private static void UpdateFragmentHistory()
		{
			ServiceLocator.Get<ITinyMessengerHub> ().PublishAsync(new FragmentRefreshMessage(new object(), RefreshType.Criteria));
		}
	}
}
