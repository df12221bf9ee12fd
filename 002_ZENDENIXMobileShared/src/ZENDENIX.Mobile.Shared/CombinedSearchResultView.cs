/*
 * Models one row of a combined search list, which wraps either a stored item (recent or saved
 * property, recent or saved search, market area, location) or a fixed menu entry, with Type naming
 * the kind. The derived properties Property, IsSaved, DateLastUsed and Description check the
 * source references in a fixed order and answer from the first one that is set. If more than one
 * source is set, the earlier one in that order wins. The static factories build menu rows by
 * setting only Type and DescriptionOverride, or Type and MarketArea.
 */
using System;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.SearchEnums;

namespace ZENDENIX.Mobile.Shared
{
    public class CombinedSearchResultView
    {
        #region Properties

        public CombinedSearchResultType Type { get; set; }

        public RecentPropertyDetailViewModel RecentProperty { get; set; }
        public PropertySearchDetailViewModel SavedProperty { get; set; }
        public RecentSearchViewModel RecentSearch { get; set; }
        public SavedPropertySearchDetailViewModel SavedSearch { get; set; }
        public MarketAreaModel MarketArea { get; set; }
        public LocationModel Location { get; set; }

        /// <summary>
        /// A recent property wins over a saved one, and the recent one is returned through its
        /// PropertySearchDetailViewModel type; returns null when neither is set.
        /// </summary>
        public PropertySearchDetailViewModel Property
        {
            get
            {
                if (RecentProperty != null)
                {
                    return RecentProperty;
                }
                if (SavedProperty != null)
                {
                    return SavedProperty;
                }
                return null;
            }
        }

        /// <summary>
        /// Recent items report their own flag, while saved items count as saved by definition.
        /// Market areas, locations and menu entries fall through to false.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                if (RecentProperty != null)
                {
                    return RecentProperty.IsSaved;
                }
                if (SavedProperty != null)
                {
                    return true;
                }
                if (RecentSearch != null)
                {
                    return RecentSearch.IsSaved;
                }
                if (SavedSearch != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True for every Type except SearchCriteria and Property, so all menu entries and
        /// market-area rows count as default searches.
        /// </summary>
        public bool IsDefaultSearch => Type != CombinedSearchResultType.SearchCriteria && Type != CombinedSearchResultType.Property;

        /// <summary>
        /// A saved property has no date source here, so a row holding only a SavedProperty gives
        /// null, as do market areas, locations and menu entries.
        /// </summary>
        public DateTime? DateLastUsed
        {
            get
            {
                if (RecentProperty != null)
                {
                    return RecentProperty.ViewDateTime;
                }
                if (RecentSearch != null)
                {
                    return RecentSearch.SearchDateTime;
                }
                if (SavedSearch != null)
                {
                    return SavedSearch.LastModifiedDateTime;
                }
                return null;
            }
        }

        /// <summary>
        /// A non-empty override beats all source text. A property shows its custom name, or its
        /// street address when that is empty. A recent search shows its user display name, or else
        /// its Type, ": " and its Description joined. A saved search, market area or location each
        /// supply one field, and with nothing set the result is null.
        /// </summary>
        public string Description
        {
            get
            {
                if (!string.IsNullOrEmpty(DescriptionOverride))
                {
                    return DescriptionOverride;
                }

                if (Property != null)
                {
                    if (string.IsNullOrEmpty(Property.CustomName))
                    {
                        return Property.StreetAddress;
                    }
                    return Property.CustomName;
                }
                if (RecentSearch != null)
                {
                    if (string.IsNullOrEmpty(RecentSearch.UserDisplayName))
                    {
                        return RecentSearch.Type + ": " + RecentSearch.Description;
                    }
                    return RecentSearch.UserDisplayName;
                }
                if (SavedSearch != null)
                {
                    return SavedSearch.Name;
                }
                if (MarketArea != null)
                {
                    return MarketArea.MarketName;
                }
                if (Location != null)
                {
                    return Location.Description;
                }

                return null;
            }
        }

        /// <summary>
        /// Set by the menu factories. Because Description checks it first, it hides any source
        /// text.
        /// </summary>
        public string DescriptionOverride { get; set; }

        #endregion

        #region Constructors

        public static CombinedSearchResultView ForNearbySearch()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Search Nearby",
                Type = CombinedSearchResultType.Nearby
            };
        }

        public static CombinedSearchResultView ForMyListings()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "My Listings",
                Type = CombinedSearchResultType.MyListings
            };
        }

        public static CombinedSearchResultView ForMarketAreas()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Market Areas",
                Type = CombinedSearchResultType.MarketAreas
            };
        }

        /// <summary>
        /// Sets no override, so Description falls through to MarketArea.MarketName.
        /// </summary>
        public static CombinedSearchResultView ForMarketArea(MarketAreaModel marketArea)
        {
            return new CombinedSearchResultView
            {
                MarketArea = marketArea,
                Type = CombinedSearchResultType.MarketArea
            };
        }

        /// <summary>
        /// The text depends on the flag: true gives "+ Add/delete a market area", false gives "+
        /// Add a new market area".
        /// </summary>
        public static CombinedSearchResultView ForManageMarketAreas(bool hasMarketAreas)
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "+ Add" + (hasMarketAreas ? "/delete a" : " a new") + " market area",
                Type = CombinedSearchResultType.ManageMarketAreas
            };
        }

        public static CombinedSearchResultView ForAdvancedSchoolSearch()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Schools",
                Type = CombinedSearchResultType.Schools
            };
        }

        public static CombinedSearchResultView ForAdvancedKeywordSearch()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Keyword Search",
                Type = CombinedSearchResultType.Keyword
            };
        }

        public static CombinedSearchResultView ForAdvancedOwnerNameSearch()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Owner Name Search",
                Type = CombinedSearchResultType.OwnerName
            };
        }

        public static CombinedSearchResultView ForChangeSearchDefaults()
        {
            return new CombinedSearchResultView
            {
                DescriptionOverride = "Change Search Defaults",
                Type = CombinedSearchResultType.ChangeSearchDefaults
            };
        }

        /// <summary>
        /// Used by the factories' object initializers; every source reference starts null and Type
        /// starts at its enum default.
        /// </summary>
        public CombinedSearchResultView()
        {

        }

        #endregion Constructors
    }
}
