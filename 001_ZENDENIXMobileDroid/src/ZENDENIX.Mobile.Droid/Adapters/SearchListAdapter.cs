/*
 * Binds combined search entries to rows, using the divider layout for the market-areas header when
 * a divider resource is given and the row layout otherwise. Each created row carries a holder with
 * its widgets and the entry it shows. ReuseView accepts a recycled row only when its divider kind
 * matches, and UpdateView rebinds the text, the icon and, in editable lists, the search criteria
 * id. AddAdvancedSearches rebuilds the whole list, and showMarketAreas both adds the area rows and
 * picks the header's expand icon, so toggling it means calling that method again with the new
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.SearchEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Rows of searches: recent and saved searches and properties, location suggestions, and the advanced searches
    /// (with the user's market areas under an expandable "Market Areas" row).
    /// </summary>
    public class SearchListAdapter : BaseListAdapter<CombinedSearchResultView>
    {
        private readonly int dividerResourceId;
        /// <summary>
        /// Zero leaves rows with the layout's own background.
        /// </summary>
        private readonly int rowBackgroundId;
        private readonly bool allowEdit;
        /// <summary>
        /// Kept between AddAdvancedSearches calls, so a call without arguments rebuilds the same
        /// expanded state.
        /// </summary>
        private bool showMarketAreas;
        private List<MarketAreaModel> marketAreas;

        public SearchListAdapter(int rowResourceId, int dividerResourceId, List<CombinedSearchResultView> results, bool showMarketAreas = false, bool allowEdit = false)
            : base(rowResourceId, results)
        {
            this.dividerResourceId = dividerResourceId;
            this.showMarketAreas = showMarketAreas;
            this.allowEdit = allowEdit;
        }

        /// <summary>
        /// This constructor leaves allowEdit and showMarketAreas false and turns off the no-results
        /// message.
        /// </summary>
        public SearchListAdapter(int rowResourceId, int dividerResourceId, List<CombinedSearchResultView> results, int rowBackgroundId)
            : base(rowResourceId, results)
        {
            this.dividerResourceId = dividerResourceId;
            this.rowBackgroundId = rowBackgroundId;
            disableNoResultsMessage = true;
        }

        /// <summary>
        /// Called when the icon of a property row is tapped.
        /// </summary>
        public Action<PropertySearchResultView> PropertySelected { get; set; }

        /// <summary>
        /// Fills the list with the advanced searches. Market areas and whether they are shown are kept from the last call when not given.
        /// "Change Search Defaults" is left out of lists that allow editing: the search screen that shows them has its own button for it.
        /// </summary>
        public void AddAdvancedSearches(List<MarketAreaModel> marketAreas = null, bool? showMarketAreas = null)
        {
            if (marketAreas != null)
            {
                this.marketAreas = marketAreas;
            }

            if (showMarketAreas.HasValue)
            {
                this.showMarketAreas = showMarketAreas.Value;
            }

            var searches = new List<CombinedSearchResultView>();

            // The header row always comes first; its area rows follow only when expanded.
            searches.Add(CombinedSearchResultView.ForMarketAreas());
            if (this.showMarketAreas)
            {
                // When expanded with no known areas, the manage row is still added and told there
                // are none.
                var areas = this.marketAreas ?? new List<MarketAreaModel>();
                searches.AddRange(areas.Select(CombinedSearchResultView.ForMarketArea));
                searches.Add(CombinedSearchResultView.ForManageMarketAreas(areas.Any()));
            }

            searches.Add(CombinedSearchResultView.ForAdvancedSchoolSearch());
            searches.Add(CombinedSearchResultView.ForAdvancedKeywordSearch());
            searches.Add(CombinedSearchResultView.ForAdvancedOwnerNameSearch());

            // My Listings appears only when the profile has at least one org agent; a missing
            // profile or list counts as none.
            if (AuthContext.Profile?.OrgAgents?.Any() == true)
            {
                searches.Add(CombinedSearchResultView.ForMyListings());
            }

            if (!allowEdit)
            {
                searches.Add(CombinedSearchResultView.ForChangeSearchDefaults());
            }

            UpdateResults(searches);
        }

        protected override bool ReuseView(View convertView, CombinedSearchResultView search, int position)
        {
            // A row without a holder, including a null convertView, is never reused, and a divider
            // row never stands in for a normal row or the reverse.
            var viewHolder = convertView?.GetTag(Resource.Id.viewholder).UnWrap<SearchViewHolder>();
            return viewHolder != null && viewHolder.IsDivider == IsDivider(search);
        }

        protected override View CreateView(CombinedSearchResultView search, int position, ViewGroup parent)
        {
            var isDivider = IsDivider(search);
            // Example: with dividerResourceId 0 every entry, the header included, uses the row
            // layout.
            var view = layoutInflater.Inflate(isDivider ? dividerResourceId : rowResourceId, null);

            if (rowBackgroundId > 0)
            {
                view.SetBackgroundResource(rowBackgroundId);
            }

            var viewHolder = new SearchViewHolder
            {
                IsDivider = isDivider,
                Icon = view.FindViewById<CachedImageView>(Resource.Id.item_icon),
                Text = view.FindViewById<TextView>(Resource.Id.item_text)
            };
            view.SetTag(Resource.Id.viewholder, JavaObjectWrapper<SearchViewHolder>.Create(viewHolder));

            if (viewHolder.Icon != null)
            {
                // The handler reads the holder's current entry when tapped, so it follows
                // rebinding; taps on entries without a property do nothing.
                viewHolder.Icon.Click += (sender, e) =>
                {
                    var property = viewHolder.Search?.Property;
                    if (property != null && PropertySelected != null)
                    {
                        PropertySelected(property.ToPropertySearchResultView());
                    }
                };
            }

            return view;
        }

        protected override void UpdateView(View view, CombinedSearchResultView search, int position, ViewGroup parent)
        {
            var viewHolder = view.GetTag(Resource.Id.viewholder).UnWrap<SearchViewHolder>();
            viewHolder.Search = search;

            DisplaySearchText(search, viewHolder);

            if (viewHolder.Icon != null)
            {
                var iconResourceId = GetIconResourceId(search);
                viewHolder.Icon.Visibility = iconResourceId > 0 ? ViewStates.Visible : ViewStates.Gone;
                if (iconResourceId > 0)
                {
                    viewHolder.Icon.SetImageResource(iconResourceId);
                }
            }

            if (allowEdit)
            {
                var searchCriteriaId = search.SavedSearch?.SearchCriteriaId ?? search.RecentSearch?.SearchCriteriaId;
                // A saved search's id wins over a recent one's; rows with neither get a null tag,
                // which clears any id left from an earlier binding.
                view.SetTag(Resource.Id.main_edit_item, searchCriteriaId.HasValue ? (Java.Lang.Object)searchCriteriaId.Value : null);
            }
        }

        /// <summary>
        /// Subclasses override this to change how an entry's text is shown.
        /// </summary>
        protected virtual void DisplaySearchText(CombinedSearchResultView search, SearchViewHolder viewHolder)
        {
            viewHolder.Text.Text = search.Description;
        }

        private bool IsDivider(CombinedSearchResultView search)
        {
            // An entry counts as a divider only if it is the MarketAreas header and a divider
            // layout was given.
            return search.Type == CombinedSearchResultType.MarketAreas && dividerResourceId > 0;
        }

        private int GetIconResourceId(CombinedSearchResultView search)
        {
            // The listed types decide the icon directly; other types fall through to the property
            // check below.
            switch (search.Type)
            {
                case CombinedSearchResultType.MarketAreas:
                    return showMarketAreas ? Resource.Drawable.ic_expand_less_24dp : Resource.Drawable.ic_expand_more_24dp;
                case CombinedSearchResultType.MarketArea:
                case CombinedSearchResultType.Suggestion:
                case CombinedSearchResultType.Place:
                    return Resource.Drawable.poi_search;
                case CombinedSearchResultType.Nearby:
                    return Resource.Drawable.button_icon_nearby;
                case CombinedSearchResultType.ChangeSearchDefaults:
                    return Resource.Drawable.ic_action_action_settings;
                case CombinedSearchResultType.ManageMarketAreas:
                    // Zero makes UpdateView hide the icon view.
                    return 0;
            }

            if (search.Property != null)
            {
                // Saved properties show the heart and others a house; entries with neither a
                // listed type nor a property get the search icon.
                return search.IsSaved ? Resource.Drawable.ic_heart_black_red : Resource.Drawable.ic_list_house;
            }

            return Resource.Drawable.ic_search;
        }
    }

    /// <summary>
    /// Stored in a row's tag: IsDivider lets ReuseView match row kinds, and Search lets the icon
    /// click handler find the entry the row currently shows.
    /// </summary>
    public class SearchViewHolder
    {
        public bool IsDivider { get; set; }
        public CombinedSearchResultView Search { get; set; }
        public CachedImageView Icon { get; set; }
        public TextView Text { get; set; }
    }
}
