using System;
using System.Globalization;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A note on a property as the note screens hold it: the saved note, the property it belongs to,
    /// and the content not yet saved (a photo's local file, a recording's bytes).
    /// </summary>
    public class PropertyNoteView : PropertyNoteViewModel
    {
        public PropertyNoteView()
        {
        }

        public PropertyNoteView(int propertyId)
        {
            PropertyId = propertyId;
        }

        public PropertyNoteView(int propertyId, PropertyNoteViewModel note)
            : this(propertyId)
        {
            NoteId = note.NoteId;
            ContentType = note.ContentType;
            NoteType = note.NoteType;
            CreatedDateTime = note.CreatedDateTime;
            LastModifiedDateTime = note.LastModifiedDateTime;
            IsBinary = note.IsBinary;
            NoteText = note.NoteText;
            BatchId = note.BatchId;
            Product = note.Product;
            IsNotePublic = note.IsNotePublic;
            SortOrder = note.SortOrder;
            IsNoteReportCoverPage = note.IsNoteReportCoverPage;
        }

        public int PropertyId { get; set; }

        public string PropertyAddress { get; set; }

        /// <summary>
        /// The photo's file on the device, until the photo is read back from the server.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The photo or recording to upload with the note.
        /// </summary>
        public byte[] NoteBinary { get; set; }

        public PropertyNoteInputModel ToPropertyNoteInputModel()
        {
            return new PropertyNoteInputModel
            {
                NoteId = NoteId,
                ContentType = ContentType,
                NoteType = NoteType,
                CreatedDateTime = CreatedDateTime,
                LastModifiedDateTime = LastModifiedDateTime,
                IsBinary = IsBinary,
                NoteText = NoteText,
                BatchId = BatchId,
                Product = Product,
                IsNotePublic = IsNotePublic,
                SortOrder = SortOrder,
                IsNoteReportCoverPage = IsNoteReportCoverPage,
                PropertyId = PropertyId,
                PropertyAddress = PropertyAddress,
                NoteBinary = NoteBinary != null ? Convert.ToBase64String(NoteBinary) : null
            };
        }

        /// <summary>
        /// The address of the saved photo on the server, scaled down to the size given.
        /// </summary>
        public string GetImageUrl(int? width = null, int? height = null)
        {
            var configuration = HttpConfigurationFactory.Instance.Create();
            var url = string.Format(CultureInfo.InvariantCulture, "https://{0}/v{1}/properties/{2}/notes/{3}",
                configuration.HostName, configuration.ApiVersion, PropertyId, NoteId);

            var query = string.Empty;
            if (width.HasValue)
            {
                query += "&maxPhotoWidth=" + width.Value.ToString(CultureInfo.InvariantCulture);
            }
            if (height.HasValue)
            {
                query += "&maxPhotoHeight=" + height.Value.ToString(CultureInfo.InvariantCulture);
            }

            return query.Length == 0 ? url : url + "?" + query.Substring(1);
        }
    }
}
