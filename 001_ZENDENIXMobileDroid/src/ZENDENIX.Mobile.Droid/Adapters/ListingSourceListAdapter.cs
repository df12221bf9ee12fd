/*
 * Shows listing sources one per row, each row tagged with the source it currently shows so that
 * its handlers act on that source. The radio and remove handlers are wired once when a row is
 * created, but they act only when a change callback was given; they edit the shared results list
 * in place, refresh the list, then call the callback. Without a callback the rows show only the
 * preferred source's radio, disabled, and no remove buttons, and admin-override sources never get
 * a remove button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Rows of the user's MLS/CIE listing sources: the organization and the agent ID. When a change handler is given the rows can be edited:
    /// a source can be made the preferred one or removed (the first remaining one then becomes preferred).
    /// </summary>
    public class ListingSourceListAdapter : BaseListAdapter<ListingSource>
    {
        private readonly Action changed;

        public ListingSourceListAdapter(int rowResourceId, List<ListingSource> results, Action changed = null) : base(rowResourceId, results)
        {
            this.changed = changed;
            disableNoResultsMessage = true;
        }

        /// <summary>
        /// Editing is enabled just by passing a callback; there is no separate flag.
        /// </summary>
        private bool IsEditable => changed != null;

        public void Update(List<ListingSource> sources)
        {
            UpdateResults(sources);
        }

        protected override View CreateView(ListingSource source, int position, ViewGroup parent)
        {
            var view = base.CreateView(source, position, parent);

            var preferred = view.FindViewById<CustomRadio>(Resource.Id.listing_source_preferred);
            // The null checks let row layouts without a radio or a remove button use this adapter.
            if (preferred != null)
            {
                preferred.CheckedChange += (sender, isChecked) =>
                {
                    // The source is read from the tag when the event fires, because the row can be
                    // rebound to another source.
                    var item = view.GetTag(Resource.Id.viewholder).UnWrap<ListingSource>();
                    if (item == null || !IsEditable)
                    {
                        return;
                    }

                    // Clearing every source first leaves the tapped one as the only preferred
                    // source in the list.
                    results.ForEach(s => s.IsPreferred = false);
                    item.IsPreferred = true;
                    NotifyDataSetChanged();
                    changed();
                };
            }

            var remove = view.FindViewById<Button>(Resource.Id.removeButton);
            if (remove != null)
            {
                remove.Click += (sender, e) =>
                {
                    var item = view.GetTag(Resource.Id.viewholder).UnWrap<ListingSource>();
                    if (item == null || !IsEditable)
                    {
                        return;
                    }

                    results.Remove(item);
                    // Example: removing the preferred A from [A, B, C] leaves [B, C] with B
                    // preferred; removing a source that is not preferred changes no flags.
                    if (item.IsPreferred && results.Any())
                    {
                        results[0].IsPreferred = true;
                    }

                    NotifyDataSetChanged();
                    changed();
                };
            }

            return view;
        }

        protected override void UpdateView(View view, ListingSource source, int position, ViewGroup parent)
        {
            view.SetTag(Resource.Id.viewholder, JavaObjectWrapper<ListingSource>.Create(source));

            view.FindViewById<TextView>(Resource.Id.item_label).Text = source.Organization?.Name;
            // A missing or empty agent id shows no text, and an id that fails IsAgentIdValid gets
            // the unverified marker.
            view.FindViewById<TextView>(Resource.Id.item_text).Text = string.IsNullOrEmpty(source.AgentId)
                ? string.Empty
                : "Agent ID: " + source.AgentId + (source.IsAgentIdValid ? string.Empty : " (not verified)");

            var preferred = view.FindViewById<CustomRadio>(Resource.Id.listing_source_preferred);
            if (preferred != null)
            {
                preferred.Checked = source.IsPreferred;
                preferred.Enabled = IsEditable;
                // A read-only list shows the radio only for the preferred source, as a disabled
                // marker.
                preferred.Visibility = IsEditable || source.IsPreferred ? ViewStates.Visible : ViewStates.Gone;
            }

            var remove = view.FindViewById<Button>(Resource.Id.removeButton);
            if (remove != null)
            {
                remove.Visibility = IsEditable && !source.IsAdminOverride ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
