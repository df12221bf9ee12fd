/*
 * Plain settable holder for advanced search inputs such as area, parcel numbers, owner or tenant
 * name, keywords, school levels and names, and a school-search flag. It has no logic of its own;
 * callers fill it in and read it back.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.SearchEnums;

namespace ZENDENIX.Mobile.Shared
{
    public class AdvancedSearchCriteriaView
    {
        public AdvancedSearchCriteriaView()
        {
        }

        #region Properties

        public string Area { get; set; } /* MarketArea name or Place.Name */
        public string Apns { get; set; }
        public string OwnerNameOrCommercialTenantName { get; set; }

        public List<string> Keywords { get; set; }

        public bool IncludeElementarySchools { get; set; }
        public bool IncludeMiddleSchools { get; set; }
        public bool IncludeHighSchools { get; set; }
        public string PlaceName { get; set; }
        public string SchoolName { get; set; }

        /// <summary>
        /// Nullable, so it has three states; null means the kind of search was never set, not that
        /// it is a non-school search.
        /// </summary>
        public bool? IsSchoolSearch { get; set; }

        #endregion Properties
    }
}
