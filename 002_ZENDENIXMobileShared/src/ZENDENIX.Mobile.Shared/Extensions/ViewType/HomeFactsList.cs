using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The home facts of a property as three parallel lists (same facts, same order): the public record
    /// values, the listing values and the user's own values (overrides).
    /// </summary>
    public class HomeFactsList
    {
        /// <summary>
        /// The facts the user can change in "Your changes".
        /// </summary>
        private static readonly List<string> EditableFacts = new List<string>
        {
            "Property Type",
            "Bedrooms",
            "Total Baths",
            "Full Baths",
            "Partial Baths",
            "Living Area (sq ft)",
            "Lot Size",
            "Garage (spaces)",
            "Pool",
            "Year Built"
        };

        public HomeFactsList()
        {
            PublicRecords = new List<HomeFactViewModel>();
            ListingRecords = new List<HomeFactViewModel>();
            OverrideRecords = new List<HomeFactViewModel>();
        }

        private List<HomeFactViewModel> publicRecords, listingRecords, overrideRecords;

        // each list keeps the facts of "Your changes" first, so a row of OverrideRecordsInYourChanges has its own values at its position
        public List<HomeFactViewModel> PublicRecords { get => YourChangesFirst(publicRecords); set => publicRecords = value; }

        public List<HomeFactViewModel> ListingRecords { get => YourChangesFirst(listingRecords); set => listingRecords = value; }

        public List<HomeFactViewModel> OverrideRecords { get => YourChangesFirst(overrideRecords); set => overrideRecords = value; }

        public bool HasPublicRecords => PublicRecords.Any(r => !string.IsNullOrEmpty(r.PublicValue));

        public bool HasListingRecords => ListingRecords.Any(r => !string.IsNullOrEmpty(r.ListingValue));

        public bool HasOverrideRecords => OverrideRecords.Any(r => !string.IsNullOrEmpty(r.OverrideValue));

        /// <summary>
        /// The user's values of the facts that can be changed.
        /// </summary>
        public List<HomeFactViewModel> OverrideRecordsInYourChanges => OverrideRecords.Where(r => EditableFacts.Contains(r.Description)).ToList();

        public List<KeyValuePair<string, string>> PublicRecordsToKeyValuePairList()
        {
            return PublicRecords.Select(r => new KeyValuePair<string, string>(r.Description, r.PublicValue)).ToList();
        }

        public List<KeyValuePair<string, string>> ListingRecordsToKeyValuePairList()
        {
            return ListingRecords.Select(r => new KeyValuePair<string, string>(r.Description, r.ListingValue)).ToList();
        }

        /// <summary>
        /// True when the user's values are the same as those of the other list.
        /// </summary>
        public bool OverridesMatch(HomeFactsList other)
        {
            if (other == null || other.OverrideRecords.Count != OverrideRecords.Count)
            {
                return false;
            }

            for (var i = 0; i < OverrideRecords.Count; i++)
            {
                var record = OverrideRecords[i];
                var otherRecord = other.OverrideRecords[i];
                if (record.FactTypeId != otherRecord.FactTypeId || (record.OverrideValue ?? "") != (otherRecord.OverrideValue ?? ""))
                {
                    return false;
                }
            }

            return true;
        }

        private static List<HomeFactViewModel> YourChangesFirst(List<HomeFactViewModel> records)
        {
            var ordered = records.OrderBy(r => !EditableFacts.Contains(r.Description)).ToList();
            records.Clear();
            records.AddRange(ordered);
            return records;
        }

        public HomeFactsList Clone()
        {
            return new HomeFactsList
            {
                PublicRecords = PublicRecords.Select(Clone).ToList(),
                ListingRecords = ListingRecords.Select(Clone).ToList(),
                OverrideRecords = OverrideRecords.Select(Clone).ToList()
            };
        }

        private static HomeFactViewModel Clone(HomeFactViewModel fact)
        {
            return new HomeFactViewModel
            {
                FactTypeId = fact.FactTypeId,
                Description = fact.Description,
                PublicValue = fact.PublicValue,
                ListingValue = fact.ListingValue,
                OverrideValue = fact.OverrideValue
            };
        }
    }
}
