using System;
using System.Linq;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.PropertyDetailsEnums;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A property search result as the app shows it: the API's search detail plus the state the
    /// screens keep on it (mode, report selection, photo pager position, comp analysis values).
    /// </summary>
    public class PropertySearchResultView : PropertySearchDetailViewModel
    {
        #region Properties

        public PropertyMode PropertyMode { get; set; }

        #endregion

        #region Report selection

        public bool IsCompAnalysis { get; set; }

        public bool IsBuyerTour { get; set; }

        public bool IsSelectedForReport { get; set; }

        public PropertySearchResultView SubjectProperty { get; set; }

        #endregion

        #region Comp analysis

        public int? ComparisonIndex { get; set; }

        public int? SortOrder { get; set; }

        public bool IsNotePublic { get; set; }

        public string Note { get; set; }

        #endregion

        #region Display state

        public int? PhotoPosition { get; set; }

        public PhotoPagerDisplay? PhotoPagerDisplay { get; set; }

        public bool ShowingMoreContainer { get; set; }

        #endregion

        #region Computed

        /// <summary>
        /// The first photo of the property, the one shown in lists.
        /// </summary>
        [JsonIgnore]
        public string ThumbnailPhotoUrl => ImageUrls?.FirstOrDefault();

        /// <summary>
        /// Days since the property was listed.
        /// </summary>
        [JsonIgnore]
        public int? DaysInZendenix
        {
            get
            {
                if (!ListDate.HasValue)
                {
                    return null;
                }

                // Uses the local date. A list date in the future gives 0; listed yesterday gives
                // 1.
                var days = (int)(DateTime.Now.Date - ListDate.Value.Date).TotalDays;
                return days < 0 ? 0 : days;
            }
        }

        /// <summary>
        /// True when the view holds a search result, false when it holds only a property's key
        /// (e.g. built from a note, a recent search or a deep link).
        /// </summary>
        [JsonIgnore]
        public bool IsPopulated => ImageUrls != null || !string.IsNullOrEmpty(StatusAsString);

        #endregion

        #region Methods

        /// <summary>
        /// Moves the photo position to the page of the given display that shows the same photo:
        /// the grouped display shows four photos a page, the other displays one.
        /// Pages start at 1 (0 is the wrap-around page of the pager).
        /// </summary>
        public void UpdatePhotoPosition(PhotoPagerDisplay display)
        {
            // Nothing changes without a position, without a current display, or when the display
            // is unchanged. This method never updates PhotoPagerDisplay itself, so a second call
            // still converts from the old display.
            if (!PhotoPosition.HasValue || !PhotoPagerDisplay.HasValue || PhotoPagerDisplay.Value == display)
            {
                return;
            }

            // Position 0 is treated as page 1.
            var position = Math.Max(PhotoPosition.Value, 1);
            var wasGrouped = PhotoPagerDisplay.Value == PropertyDetailsEnums.PhotoPagerDisplay.FourWay;
            var isGrouped = display == PropertyDetailsEnums.PhotoPagerDisplay.FourWay;

            if (wasGrouped && !isGrouped)
            {
                // Example: four-way page 3 becomes single photo 9, the first photo of that page.
                PhotoPosition = ((position - 1) * 4) + 1;
            }
            else if (!wasGrouped && isGrouped)
            {
                // Integer division: photos 5 to 8 all map to four-way page 2. Changing between two
                // displays that are not four-way leaves the position unchanged.
                PhotoPosition = ((position - 1) / 4) + 1;
            }
        }

        /// <summary>
        /// Copies the search detail and the view's own state to the destination.
        /// </summary>
        public void CopyTo(PropertySearchResultView destination)
        {
            ((PropertySearchDetailViewModel)this).CopyTo(destination);

            // SubjectProperty is assigned by reference, so both views share the same subject
            // instance.
            destination.PropertyMode = PropertyMode;
            destination.IsCompAnalysis = IsCompAnalysis;
            destination.IsBuyerTour = IsBuyerTour;
            destination.IsSelectedForReport = IsSelectedForReport;
            destination.SubjectProperty = SubjectProperty;
            destination.ComparisonIndex = ComparisonIndex;
            destination.SortOrder = SortOrder;
            destination.IsNotePublic = IsNotePublic;
            destination.Note = Note;
            destination.PhotoPosition = PhotoPosition;
            destination.PhotoPagerDisplay = PhotoPagerDisplay;
            destination.ShowingMoreContainer = ShowingMoreContainer;
        }

        #endregion
    }
}
