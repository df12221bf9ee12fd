using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SchoolSearchesViewModel
    {
        [DataMember]
        public bool HasUserExceededFrequencyCapping { get; set; }

        /// <summary>
        /// Saved `SearchCriteriaId` (can be NULL for a WOW search).
        /// </summary>
        [DataMember]
        public long? SearchCriteriaId { get; set; }

        /// <summary>
        /// Type of the search (ie. `StreetAddress`, `Zip`).
        /// </summary>
        [DataMember]
        public SearchType SearchType { get; set; }

        /// <summary>
        /// If this search was created with the "Save As" command, this holds the Criteria ID of the Search that was used as the basis for this one.
        /// </summary>
        [DataMember]
        public Nullable<long> SourceSearchCriteriaId { get; set; }

        /// <summary>
        /// Compings from a saved search, it identifies the criteria type: Saved, Recent, MyFavs, News, Alerts.
        /// </summary>
        [DataMember]
        public Nullable<CriteriaType> SourceSearchCriteriaType { get; set; }

        /// <summary>
        /// This is a plain int, so a response that never sets a sort column carries 0.
        /// </summary>
        [DataMember]
        public int CurrentSortColumnId { get; set; }

        /// <summary>
        /// IsDefaultFilter and IsDefaultSort stay false when the payload omits them.
        /// </summary>
        [DataMember]
        public bool IsDefaultFilter { get; set; }

        [DataMember]
        public bool IsDefaultSort { get; set; }

        [DataMember]
        public SchoolSearchAreaViewModel SearchArea { get; set; }

        [DataMember]
        public PagingViewModel Paging { get; set; }

        /// <summary>
        /// Results may be null as well as empty, so check for null before reading Count, as
        /// ToString does.
        /// </summary>
        [DataMember]
        public List<SchoolViewModel> Results { get; set; }

        [DataMember]
        public string SearchCriteriaAsString { get; set; }

        [DataMember]
        public string UserDisplayName { get; set; }

        /// <summary>
        /// Only set when `Senario=devdebug` query parameter is passed in.
        /// </summary>
        [DataMember]
        public SchoolSearchDebugViewModel DebugData { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Unset nullable ids and an unset SourceSearchCriteriaType print as empty text.
            // Results shows only its count, and SearchArea, Paging and DebugData show only whether
            // they are set, so no school data reaches this text.
            return "SchoolSearchesViewModel { HasUserExceededFrequencyCapping: " + this.HasUserExceededFrequencyCapping.ToString() + ", SearchCriteriaId: " + this.SearchCriteriaId.ToString() + ", SearchType: " + this.SearchType.ToString() + ", SourceSearchCriteriaId: " + this.SourceSearchCriteriaId.ToString() + ", SourceSearchCriteriaType: " + this.SourceSearchCriteriaType.ToString() + ", CurrentSortColumnId: " + this.CurrentSortColumnId.ToString() + ", IsDefaultFilter: " + this.IsDefaultFilter.ToString() + ", IsDefaultSort: " + this.IsDefaultSort.ToString() + ", SearchArea: " + (this.SearchArea == null ? "null" : "<object>") + ", Paging: " + (this.Paging == null ? "null" : "<object>") + ", Results: " + (this.Results == null ? "null" : "<list with count " + this.Results.Count.ToString() + ">") + ", SearchCriteriaAsString: " + SearchCriteriaAsString + ", UserDisplayName: " + UserDisplayName + ", DebugData: " + (this.DebugData == null ? "null" : "<object>") + " }";
        }
    }
}
