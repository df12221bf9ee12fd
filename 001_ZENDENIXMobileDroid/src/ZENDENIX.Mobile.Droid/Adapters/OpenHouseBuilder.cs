/*
 * Builds the open-house section of a property detail screen: a list that starts with only the
 * first open house and a button that expands it to all of them or collapses it back to one. Create
 * inflates the layout, DisplayList binds or rebinds an OpenHouseListAdapter on the list view, and
 * SetupEvents wires the toggle, which calls DisplayList again with the new state. The adapter
 * fills each row through a cached view holder. Each row's calendar link adds that open house to
 * the device calendar, with the property's address and deep link.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class OpenHouseBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            var property = bundle.Data.Property;
            var openHouses = bundle.Data.FullDetails.OpenHouses;

            // Inflating with a null root returns the layout's own root view, unattached; the
            // caller places it.
            var openHousesView = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.view_property_detail_open_houses, null);
            // The section starts collapsed (showingMore false), so only the first open house is
            // bound before the toggle is wired.
            DisplayList(openHousesView, property, openHouses, false);
            SetupEvents(openHousesView, property, openHouses);

            return openHousesView;
        }

        private static void DisplayList(View view, PropertySearchResultView property, 
            System.Collections.Generic.List<OpenHouseViewModel> openHouses, bool showingMore)
        {
            var openHouseListView = view.FindViewById<ListView>(Resource.Id.PropertyDetailOpenHouseListView);
            // The adapter is created only when the ListView has none, and that first binding
            // always takes one item. Later calls from the toggle find the adapter and swap its
            // data instead. Example with 3 open houses: 1 row, then 3 after expanding, then 1
            // after collapsing. An empty list gives an adapter with no rows.
            var openHouseAdapter = openHouseListView.Adapter as OpenHouseListAdapter;
            if (openHouseAdapter == null)
            {
                openHouseAdapter = new OpenHouseListAdapter(Resource.Layout.view_open_house_row, property, openHouses.Take(1).ToList());
                openHouseListView.Adapter = openHouseAdapter;
            }
            else
            {
                openHouseAdapter.UpdateResults(showingMore ? openHouses : openHouses.Take(1).ToList());
            }
            // The row count changes between one and all, so the list is resized from its rows
            // after every data change.
            openHouseListView.SetHeightBasedOnChildren();
        }

        private static void SetupEvents(View view, PropertySearchResultView property, 
            System.Collections.Generic.List<OpenHouseViewModel> openHouses)
        {
            var showMore = view.FindViewById<DrawableButton>(Resource.Id.PropertyDetailOpenHouseShowMore);
            // The toggle is shown only when there are two or more open houses; with zero or one
            // there is nothing to expand.
            showMore.Visibility = openHouses.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
            showMore.Click += (sender, e) =>
            {
                // The button's own label holds the state. If it reads "Show more times", showing
                // is true: the label becomes "Show fewer times", the icon switches to
                // peekArrowBlack, and every open house is listed. Any other label switches back
                // and lists one.
                var showing = showMore.Text == "Show more times";
                showMore.Text = !showing ? "Show more times" : "Show fewer times";
                showMore.DrawableRight = !showing ? Resource.Drawable.showMoreStack : Resource.Drawable.peekArrowBlack;
                DisplayList(view, property, openHouses, showing);
            };
        }
    }

    /// <summary>
    /// Binds OpenHouseViewModel rows on top of BaseListAdapter and keeps the property, so a row's
    /// calendar click can include its address and deep link.
    /// </summary>
    public class OpenHouseListAdapter : BaseListAdapter<OpenHouseViewModel>
    {
        protected override void UpdateView(View view, OpenHouseViewModel openHouse, int position, ViewGroup parent)
        {
            // Rows are recycled. A holder stored under viewHolderTag is reused, and only a row
            // without one gets its child lookups and click handler, so each row view gets the
            // handler once rather than on every bind.
            var viewHolder = view.GetTag(Resource.Id.viewHolderTag).UnWrap<OpenHouseDetailsViewHolder>();
            if (viewHolder == null)
            {
                viewHolder = new OpenHouseDetailsViewHolder
                {
                    Time = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseTime),
                    Type = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseType),
                    Refreshments = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseRefreshments),
                    Remarks = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseRemarks),
                    GateCode = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseGateCode),
                    Calendar = view.FindViewById<TextView>(Resource.Id.PropertyDetailOpenHouseAddToCalendar),
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.PropertyDetailOpenHouseRowDivider),
                };
                view.SetTag(Resource.Id.viewHolderTag, JavaObjectWrapper<OpenHouseDetailsViewHolder>.Create(viewHolder));
                SetupEvents(view, viewHolder);
            }
            // The current item is stored on the row on every bind. A recycled row shows different
            // open houses over time, and the calendar handler reads the item from this tag when
            // clicked.
            view.SetTag(Resource.Id.dataItemTag, JavaObjectWrapper<OpenHouseViewModel>.Create(openHouse));

            viewHolder.Time.TextFormatted = ("<b>Time:</b> " + openHouse.TimeRangeText()).ToHtml();

            // Each optional field follows the same pattern: hidden when null or empty, otherwise
            // shown as a bold label plus the value, rendered from HTML.
            viewHolder.Type.Visibility = !string.IsNullOrEmpty(openHouse.Type) ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Type.TextFormatted = ("<b>Type:</b> " + openHouse.Type).ToHtml();

            viewHolder.Refreshments.Visibility = !string.IsNullOrEmpty(openHouse.Refreshments) ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Refreshments.TextFormatted = ("<b>Refreshments:</b> " + openHouse.Refreshments).ToHtml();

            viewHolder.Remarks.Visibility = !string.IsNullOrEmpty(openHouse.Remarks) ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Remarks.TextFormatted = ("<b>Remarks:</b> " + openHouse.Remarks).ToHtml();

            viewHolder.GateCode.Visibility = !string.IsNullOrEmpty(openHouse.GateCode) ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.GateCode.TextFormatted = ("<b>Gate Code:</b> " + openHouse.GateCode).ToHtml();

            // Every row shows its divider whenever the adapter holds more than one item, so a
            // single collapsed row shows none.
            viewHolder.Divider.Visibility = results.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetupEvents(View view, OpenHouseDetailsViewHolder viewHolder)
        {
            // The item is read from the row tag at click time, not captured, so the click adds the
            // open house the row shows now.
            viewHolder.Calendar.Click += (sender, e) =>
            {
                var openHouse = view.GetTag(Resource.Id.dataItemTag).UnWrap<OpenHouseViewModel>();
                var address = property.FullAddress();
                var url = property.DeepLink();
                // The remarks field carries the open-house remarks followed by the property's deep
                // link. The full address fills two of the AddToCalendar arguments, and start and
                // end are converted to UTC first.
                var remarks = openHouse.Remarks + " " + url;
                var loc = property.FullAddress();
                var startDate = openHouse.StartDateTime().ToUniversalTime();
                var endDate = openHouse.EndDateTime().ToUniversalTime();
                IntentHelper.AddToCalendar(startDate, endDate, address, remarks, loc);
                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Open House Calendar Event Created"), true);
            };
        }

        /// <summary>
        /// Starts at -1; each set of SelectedIndex refreshes all rows through NotifyDataSetChanged.
        /// </summary>
        private int selectedIndex = -1;
        private Shared.PropertySearchResultView property;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                this.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Stores the property for calendar events and sets the base adapter's noResultsMessage to
        /// the open-house wording.
        /// </summary>
        public OpenHouseListAdapter(int rowResourceId, Shared.PropertySearchResultView property, System.Collections.Generic.List<OpenHouseViewModel> results) : base(rowResourceId, results)
        {
            this.property = property;
            noResultsMessage = "No open houses found";
        }
    }

    /// <summary>
    /// Holds a row's child views so UpdateView looks them up once per row view instead of on every
    /// bind.
    /// </summary>
    public class OpenHouseDetailsViewHolder
    {
        public TextView Time { get; set; }

        public TextView Type { get; set; }

        public TextView Refreshments { get; set; }

        public TextView Remarks { get; set; }

        public TextView GateCode { get; set; }

        public TextView Calendar { get; set; }

        public CachedImageView Divider { get; set; }
    }
}
