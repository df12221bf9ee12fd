/*
 * Lists market areas with a delete button on each row. A delete removes the item from the shared
 * results list, redraws, and then hands the removed item to DeletedMarketArea; Add appends an item
 * and redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SearchMarketAreaListAdapter : BaseListAdapter<MarketAreaModel>
    {
        public Action<MarketAreaModel> DeletedMarketArea;

        public SearchMarketAreaListAdapter(int rowResourceId, List<MarketAreaModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "No market areas found";
        }

        protected override void UpdateView(View view, MarketAreaModel marketArea, int position, ViewGroup parent)
        {
            var vh = view.GetTag(Resource.Id.viewholder).UnWrap<SearchMarketAreaViewHolder>();
            // The holder and its click handler are created once per row view, so a recycled row
            // does not gather extra handlers.
            if (vh == null)
            {
                view.SetTag(Resource.Id.viewholder, JavaObjectWrapper<SearchMarketAreaViewHolder>.Create(vh = new SearchMarketAreaViewHolder()
                {
                    Text = view.FindViewById<TextView>(Resource.Id.Name),
                    Delete = view.FindViewById<Button>(Resource.Id.RemoveButton)
                }));
                vh.Delete.Click += (sender, e) =>
                {
                    // The handler finds its item through the id tag on the button's parent instead
                    // of capturing marketArea, because the row may since show another item. This
                    // relies on that parent being the row view tagged below.
                    var layout = (sender as Button).Parent as ViewGroup;
                    var id = Convert.ToInt32(layout.GetTag(Resource.Id.Tag));
                    var result = results.First(r => r.MarketAreaId == id);
                    results.Remove(result);
                    NotifyDataSetChanged();
                    // Invoked directly, so it must be assigned before any delete can happen.
                    DeletedMarketArea(result);
                };
            }

            vh.Text.Text = marketArea.MarketName;
            // A row for an area without an id gets a null tag.
            view.SetTag(Resource.Id.Tag, marketArea.MarketAreaId.HasValue ? (Java.Lang.Object)marketArea.MarketAreaId.Value : null);
        }

        public void Add(MarketAreaModel marketArea)
        {
            results.Add(marketArea);
            NotifyDataSetChanged();
        }
    }

    public class SearchMarketAreaViewHolder
    {
        public TextView Text { get; set; }
        public Button Delete { get; set; }
    }
}
