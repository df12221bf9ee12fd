/*
 * Builds the schools section: two tabbed lists, one for listing schools and one for location
 * schools, plus a button that opens the advanced school search. Create must run before Update,
 * because it stores the bundle, layout, list views and adapters in fields that Update refreshes
 * without null checks. The listing tab opens first when listing schools exist, and the location
 * tab otherwise. Switching tabs scrolls the section back to its top.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using System;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolsBuilder
    {
        private View layoutView;
        private PropertyDetailsAdapterBundle propertyDetailsAdapterBundle;
        private ListView listViewSchoolsListing;
        private ListView listViewSchoolsLocation;
        private PropertySchoolListAdapter adapterForSchoolsListing;
        private PropertySchoolListAdapter adapterForSchoolsLocation;

        public View Create(PropertyDetailsAdapterBundle bundle, int childPosition)
        {
            var data = bundle.Data;
            this.propertyDetailsAdapterBundle = bundle;

            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
            View view = null;
            // layoutView must be set before SetupTabs and SetSchools run, since both look up views
            // through it.
            this.layoutView = view = layoutInflater.Inflate(Resource.Layout.include_property_schools, null);

            // Tab index 0 is the listing schools and 1 the location schools. A null or empty
            // listing list selects 1.
            int visibleTab = data.SchoolsListing != null && data.SchoolsListing.Any() ? 0 : 1;
            SetupTabs(visibleTab);
            SetSchools();
            SetupEvents(view);

            return view;
        }

        private void SetupEvents(View view)
        {
            var goToAdvancedSearch = view.FindViewById<DrawableButton>(Resource.Id.goToAdvancedSearch);
            goToAdvancedSearch.Click += (sender, e) =>
            {
                NavigationHelper.Redirect<SearchAdvancedSchoolFragment>();
                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Schools Searched"), true);
            };
        }

        private void SetSchools()
        {
            this.listViewSchoolsListing = layoutView.FindViewById<ListView>(Resource.Id.include_schools_listing);
            this.listViewSchoolsLocation = layoutView.FindViewById<ListView>(Resource.Id.include_schools_location);

            

            // An adapter already attached to the list is reused. A new one is built from the
            // stored bundle only when none is attached.
            this.adapterForSchoolsListing = this.listViewSchoolsListing.Adapter as PropertySchoolListAdapter;
            if (this.adapterForSchoolsListing == null)
            {
                this.adapterForSchoolsListing =
                    new PropertySchoolListAdapter(Resource.Layout.include_property_schools_row, this.propertyDetailsAdapterBundle.Data.SchoolsListing, this.propertyDetailsAdapterBundle);
                this.listViewSchoolsListing.Adapter = this.adapterForSchoolsListing;
            }
            // Sized from its rows here and again in Update after every data change, so the height
            // follows the current row count.
            this.listViewSchoolsListing.SetHeightBasedOnChildren();

            this.adapterForSchoolsLocation = this.listViewSchoolsLocation.Adapter as PropertySchoolListAdapter;
            if (this.adapterForSchoolsLocation == null)
            {
                this.adapterForSchoolsLocation =
                    new PropertySchoolListAdapter(Resource.Layout.include_property_schools_row, this.propertyDetailsAdapterBundle.Data.SchoolsLocation, this.propertyDetailsAdapterBundle);
                this.listViewSchoolsLocation.Adapter = this.adapterForSchoolsLocation;
            }
            this.listViewSchoolsLocation.SetHeightBasedOnChildren();
        }

        private void SetupTabs(int visibleTab)
        {
            // The callback ignores its arguments and scrolls the section's ScrollView to the top,
            // skipping the scroll when the layout has no scrollView.
            var tabManager = new TabManager(
                (expandOrder, tabType) =>
                {
                    var scrollView = this.layoutView.FindViewById<ScrollView>(Resource.Id.scrollView);
                    if (scrollView != null)
                    {
                        scrollView.SmoothScrollTo(0, 0);
                    }
                },
                true);

            // Each tab pairs a button with a container. Here the containers are the same two list
            // views that SetSchools fills.
            tabManager.AddTab(new Tab
            {
                Type = CommonEnums.TabType.SchoolsListing,
                ButtonView = this.layoutView.FindViewById<Button>(Resource.Id.tab1),
                ContainerView = this.layoutView.FindViewById<View>(Resource.Id.include_schools_listing),
            });

            tabManager.AddTab(new Tab
            {
                Type = CommonEnums.TabType.SchoolsLocation,
                ButtonView = this.layoutView.FindViewById<Button>(Resource.Id.tab2),
                ContainerView = this.layoutView.FindViewById<View>(Resource.Id.include_schools_location),
            });

            tabManager.UpdateVisibleTab(visibleTab);
        }

        /// <summary>
        /// Ignores its arguments: it tells both stored adapters that their data may have changed,
        /// then resizes both lists to their new row counts.
        /// </summary>
        public void Update(PropertyDetailsAdapterBundle bundle, View view, int childPosition)
        {
            this.adapterForSchoolsListing.NotifyDataSetChanged();
            this.adapterForSchoolsLocation.NotifyDataSetChanged();

            this.listViewSchoolsListing.SetHeightBasedOnChildren();
            this.listViewSchoolsLocation.SetHeightBasedOnChildren();
        }
    }
}
