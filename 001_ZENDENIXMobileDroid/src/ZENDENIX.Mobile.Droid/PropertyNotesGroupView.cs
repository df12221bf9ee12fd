using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// One row of a property's note list: a text or voice note on its own, or the photos added together (one batch).
    /// </summary>
    public class PropertyNotesGroupView
    {
        public NoteType NoteType { get; set; }

        public List<PropertyNoteView> Notes { get; set; } = new List<PropertyNoteView>();

        /// <summary>
        /// True when the notes were made in the app rather than on the website.
        /// </summary>
        public bool IsMobile => Notes.Any(n => n.Product != Product.Website);

        /// <summary>
        /// True when the notes are included in reports.
        /// </summary>
        public bool IsNotePublic => Notes.Any(n => n.IsNotePublic);

        /// <summary>
        /// The property's notes in rows, the latest change first.
        /// </summary>
        public static List<PropertyNotesGroupView> Get(int propertyId, List<PropertyNoteView> notes)
        {
            var groups = new List<PropertyNotesGroupView>();
            if (notes == null)
            {
                return groups;
            }

            foreach (var note in notes.Where(n => n.PropertyId == propertyId))
            {
                var batch = note.NoteType == NoteType.Photo && note.BatchId != Guid.Empty
                    ? groups.FirstOrDefault(g => g.NoteType == NoteType.Photo && g.Notes[0].BatchId == note.BatchId)
                    : null;

                if (batch != null)
                {
                    batch.Notes.Add(note);
                }
                else
                {
                    groups.Add(new PropertyNotesGroupView { NoteType = note.NoteType, Notes = new List<PropertyNoteView> { note } });
                }
            }

            return groups.OrderByDescending(g => g.Notes.Max(n => n.LastModifiedDateTime)).ToList();
        }
    }
}
