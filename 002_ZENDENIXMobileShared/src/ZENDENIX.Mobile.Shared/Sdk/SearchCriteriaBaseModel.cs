using System;
using System.Runtime.Serialization;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// The DataContract namespace is part of the serialized form; data written under one namespace
    /// is not read by a contract that declares another, so both sides must use the same one.
    /// </summary>
    [DataContract(Namespace = "http://www.propertydata.example/Services/")]
    public class SearchCriteriaBaseModel
    {
        [DataMember]
        public Nullable<long> SearchCriteriaId { get; set; }

        /// <summary>
        /// If this Search was created with the "Save As" command, this holds the Search Criteria ID of the Search that was used as the basis for this one.
        /// </summary>
        [DataMember]
        public Nullable<long> SourceSearchCriteriaId { get; set; }

        [DataMember]
        public SearchAreaModel SearchArea { get; set; }

        [DataMember]
        public PagingInputModel Paging { get; set; }

        [DataMember]
        public SortingModel Sorting { get; set; }

        /// <summary>
        /// SearchType, CriteriaType and PropertyMode are nullable, so an unset value stays distinct
        /// from each enum's zero value.
        /// </summary>
        [DataMember]
        public Nullable<SearchType> SearchType { get; set; }

        /// <summary>
        /// Stored with the SearchCriteria.
        /// </summary>
        [DataMember]
        public Nullable<CriteriaType> CriteriaType { get; set; }

        /// <summary>
        /// Stored with the SearchCriteria.
        /// Original purpose is for the front-end to know what PropertyMode was being searched upon without having to fetch the actual saved search (Criteria) values first, to know how to show the UI.
        /// </summary>
        [DataMember]
        public Nullable<PropertyMode> PropertyMode { get; set; }

        [DataMember]
        public string SearchName { get; set; }

        /// <summary>
        /// `SearchName` if a 'named search', else `SearchArea.AsString`.
        /// </summary>
        [DataMember]
        public string SearchOrAreaName { get; set; }

        [DataMember]
        public string AsStringWithAddressType { get; set; }

        [DataMember]
        public string AsStringWithSearchAreaType { get; set; }

        [DataMember]
        public string AsUnambiguousString { get; set; }

        [DataMember]
        public string AsShortString { get; set; }

        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Nested objects print only as "null" or "<object>". A nullable without a value prints
            // as empty text, and so does a null string.
            return "SearchCriteriaBaseModel { SearchCriteriaId: " + this.SearchCriteriaId.ToString() + ", SourceSearchCriteriaId: " + this.SourceSearchCriteriaId.ToString() + ", SearchArea: " + (this.SearchArea == null ? "null" : "<object>") + ", Paging: " + (this.Paging == null ? "null" : "<object>") + ", Sorting: " + (this.Sorting == null ? "null" : "<object>") + ", SearchType: " + this.SearchType.ToString() + ", CriteriaType: " + this.CriteriaType.ToString() + ", PropertyMode: " + this.PropertyMode.ToString() + ", SearchName: " + SearchName + ", SearchOrAreaName: " + SearchOrAreaName + ", AsStringWithAddressType: " + AsStringWithAddressType + ", AsStringWithSearchAreaType: " + AsStringWithSearchAreaType + ", AsUnambiguousString: " + AsUnambiguousString + ", AsShortString: " + AsShortString + " }";
        }
    }
}
