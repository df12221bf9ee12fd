/*
 * Adapter for recently noted properties; each row shows a note-type icon, the note count, the
 * street address and the time of the latest note. A view holder is stored as a wrapped tag on each
 * row view, so FindViewById runs once per view rather than on every bind. When the list is empty,
 * a message and a tip with an inline menu icon are shown.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class RecentNoteListAdapter : BaseListAdapter<PropertyWithNotesViewModel>
    {
        public RecentNoteListAdapter(int rowResourceId, List<PropertyWithNotesViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "You haven't added\nany notes to a\nproperty recently";
            noResultsTip = new SpannableStringBuilder();
            noResultsTip.Append("(Try the  ");
            // The span covers the last character of "(Try the  ", the second trailing space, and
            // replaces it with the icon, leaving one space before it and the two appended spaces
            // after; ExclusiveExclusive keeps the appended text out of the span.
            noResultsTip.SetSpan(new ImageSpan(ApplicationContext.Activity, Resource.Drawable.ic_nav_showmenu, SpanAlign.Baseline), noResultsTip.Length() - 1, noResultsTip.Length(), SpanTypes.ExclusiveExclusive);
            noResultsTip.Append("  button\nat the bottom of any\nproperty details screen)");
        }

        protected override void UpdateView(View view, PropertyWithNotesViewModel recentNote, int position, ViewGroup parent)
        {
            // The raw value is cast to NoteType?; null or any unlisted value falls back to the
            // cloud-up icon.
            var noteIconTypeId = GetNoteTypeImage((NoteType?)recentNote.UniformNoteType);
            // No tag exists on a view's first bind, so the holder is created and stored; recycled
            // views reuse it.
            var holder = view.GetTag(Resource.Id.show_details).UnWrap<RecentNotesViewHolder>();

            if (holder == null)
            {
                holder = new RecentNotesViewHolder
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.property_header_divider),
                    TypeIcon = view.FindViewById<FrameLayout>(Resource.Id.show_details_type_icon),
                    Count = view.FindViewById<TextView>(Resource.Id.show_details_recent_notes),
                    Address1 = view.FindViewById<TextView>(Resource.Id.show_details_title),
                    Date = view.FindViewById<TextView>(Resource.Id.show_details_note_date)
                };
                view.SetTag(Resource.Id.show_details, JavaObjectWrapper<RecentNotesViewHolder>.Create(holder));
            }

            holder.Divider.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;
            holder.TypeIcon.SetBackgroundResource(noteIconTypeId);
            holder.Count.Text = recentNote.NoteCount.ToString();
            holder.Address1.Text = recentNote.StreetAddress;
            // Month, day and hour are not zero-padded, and the time is 12-hour with an AM/PM
            // marker.
            holder.Date.Text = recentNote.LastNoteCreatedDateTime.ToString("M/d/yyyy h:mm tt");
        }

        private int GetNoteTypeImage(NoteType? noteType)
        {
            var noteTypeIconServerId = Resource.Drawable.ic_cloud_up;

            if (noteType.HasValue)
            {
                switch (noteType.Value)
                {
                    case NoteType.Device:
                        noteTypeIconServerId = Resource.Drawable.ic_phone_sm;
                        break;
                    case NoteType.Server:
                        noteTypeIconServerId = Resource.Drawable.ic_server_sm;
                        break;
                    case NoteType.Local:
                        noteTypeIconServerId = Resource.Drawable.ic_cloud_down;
                        break;
                }
            }

            return noteTypeIconServerId;
        }
    }

    /// <summary>
    /// Caches a row's child views between binds so recycled rows skip the view lookups.
    /// </summary>
    public class RecentNotesViewHolder
    {
        public CachedImageView Divider { get; set; }
        public FrameLayout TypeIcon { get; set; }
        public TextView Count { get; set; }
        public TextView Address1 { get; set; }
        public TextView Date { get; set; }
    }
}
