/*
 * Note record: optional id and sort order, content and note types, creation and modification
 * times, text, a binary flag, batch id, product, and public and cover-page flags.
 * PropertyNoteInputModel derives from it.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyNoteViewModel
    {
        /// <summary>
        /// Nullable, unlike the non-nullable date and Guid members, so it can be absent while they
        /// still hold their defaults; null prints as empty.
        /// </summary>
        public System.Nullable<int> NoteId { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.ContentType ContentType { get; set; }

        public NoteType NoteType { get; set; }

        public System.DateTime CreatedDateTime { get; set; }

        public System.DateTime LastModifiedDateTime { get; set; }

        public bool IsBinary { get; set; }

        public string NoteText { get; set; }

        public System.Guid BatchId { get; set; }

        public ZENDENIX.Mobile.Shared.Sdk.Product Product { get; set; }

        public bool IsNotePublic { get; set; }

        /// <summary>
        /// Nullable here, whereas the comp models use a plain int SortOrder, so an unset value is
        /// null rather than 0.
        /// </summary>
        public System.Nullable<int> SortOrder { get; set; }

        public bool IsNoteReportCoverPage { get; set; }

        public override string ToString()
        {
            // Uses the base-class format; a PropertyNoteInputModel overrides it with its own
            // shorter output.
            return $"PropertyNoteViewModel {{ NoteId: {NoteId}, ContentType: {ContentType}, NoteType: {NoteType}, " +
                   $"CreatedDateTime: {CreatedDateTime}, LastModifiedDateTime: {LastModifiedDateTime}, IsBinary: {IsBinary}, " +
                   $"NoteText: {NoteText}, BatchId: {BatchId}, Product: {Product}, IsNotePublic: {IsNotePublic}, " +
                   $"SortOrder: {SortOrder}, IsNoteReportCoverPage: {IsNoteReportCoverPage} }}";
        }
    }
}
