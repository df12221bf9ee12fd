/*
 * Lists a property's note groups, with rows built and filled by NoteHelper and a prompt to add a
 * note when there are none.
 */
using System.Collections.Generic;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class NoteListAdapter : BaseListAdapter<PropertyNotesGroupView>
    {
        int propertyId;
        public PropertyMode PropertyMode { get; set; }

        /// <summary>
        /// The row resource id is 0 because CreateView here never inflates it.
        /// </summary>
        public NoteListAdapter(int propertyId, List<PropertyNotesGroupView> results) : base(0, results)
        {
            this.propertyId = propertyId;
            noResultsMessage = "Tap one of the buttons\nabove to add a note for\nthis property";
        }

        protected override bool ReuseView(View convertView, PropertyNotesGroupView noteGroup, int position)
        {
            // A recycled row is reused only when its noteTemplateType tag reads as the same text
            // as this group's NoteType; an untagged row gets a new view.
            return convertView != null && noteGroup.NoteType.ToString() == convertView.GetTag(Resource.Id.noteTemplateType)?.ToString();
        }

        protected override View CreateView(PropertyNotesGroupView noteGroup, int position, ViewGroup parent)
        {
            return NoteHelper.CreateRow(noteGroup);
        }

        protected override void UpdateView(View view, PropertyNotesGroupView noteGroup, int position, ViewGroup parent)
        {
            // NotifyDataSetChanged is passed in so the row helper can make the list redraw.
            NoteHelper.PopulateRow(view, propertyId, noteGroup, NotifyDataSetChanged, PropertyMode);
        }
    }
}
