using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public static class ModelListExtensions
    {
        /// <summary>
        /// Returns list of kvp's suitable for a DataContext on the Lease Details page, using the provided property model.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> LeaseDetailsToList(this PropertyFullDetailsViewModel property)
        {
            var items = new List<KeyValuePair<string, string>>();

            if (property == null || property.LeaseDetails == null)
                return items;

            items.AddIfNotEmpty("Lease Type", property.LeaseDetails.LeaseType);
            if (property.LeaseDetails.IsLeaseMonthToMonth != null)
                items.AddIfNotEmpty("Month-to-Month", (bool)property.LeaseDetails.IsLeaseMonthToMonth ? "Yes" : "No");
            items.AddIfNotEmpty("Lease Term Features", property.LeaseDetails.LeaseTermFeatures);
            items.AddIfNotEmpty("Date Available", property.LeaseDetails.LeaseDateAvailable.ToStringFormat("d"));
            items.AddIfNotEmpty("Deposit Amount", property.LeaseDetails.LeaseDepositAmount.ToUSCurrency("C0"));
            items.AddIfNotEmpty("Purchase Option", property.LeaseDetails.LeasePurchaseOption);
            if (!property.LeaseDetails.ForLeasePriceDisplay.ToString().IsEmptyOrZero())
                items.AddIfNotEmpty("Lease Price", property.LeaseDetails.ForLeasePriceDisplay.ToUSCurrency("C0"));
            if (!property.LeaseDetails.LeaseFinancePricePerSqFt.ToString().IsEmptyOrZero())
                items.AddIfNotEmpty("Lease Price Per Sq Ft", property.LeaseDetails.LeaseFinancePricePerSqFt.ToUSCurrency("C0"));
            if (!property.LeaseDetails.LeaseAnnualPricePerSqFt.ToString().IsEmptyOrZero())
                items.AddIfNotEmpty("Annual Price Per Sq Ft", property.LeaseDetails.LeaseAnnualPricePerSqFt.ToUSCurrency("C0"));
            if (property.LeaseDetails.IsLeaseAssociationDuesIncluded != null)
                items.AddIfNotEmpty("Association Dues", (bool)property.LeaseDetails.IsLeaseAssociationDuesIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseCableIncluded != null)
                items.AddIfNotEmpty("Cable", (bool)property.LeaseDetails.IsLeaseCableIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseElectricIncluded != null)
                items.AddIfNotEmpty("Electricity", (bool)property.LeaseDetails.IsLeaseElectricIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseTrashIncluded != null)
                items.AddIfNotEmpty("Trash", (bool)property.LeaseDetails.IsLeaseTrashIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseWaterIncluded != null)
                items.AddIfNotEmpty("Water", (bool)property.LeaseDetails.IsLeaseWaterIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseGardenerIncluded != null)
                items.AddIfNotEmpty("Gardener", (bool)property.LeaseDetails.IsLeaseGardenerIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseGasIncluded != null)
                items.AddIfNotEmpty("Gas", (bool)property.LeaseDetails.IsLeaseGasIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeaseMaidIncluded != null)
                items.AddIfNotEmpty("Maid", (bool)property.LeaseDetails.IsLeaseMaidIncluded ? "Yes" : "No");
            items.AddIfNotEmpty("Owner Paid Features", property.LeaseDetails.LeaseOwnerPaidFeatures);
            items.AddIfNotEmpty("Tenant Paid Features", property.LeaseDetails.LeaseTenantPaidFeatures);
            items.AddIfNotEmpty("Occupant Features", property.LeaseDetails.LeaseOccupantFeatures);
            if (property.LeaseDetails.IsLeaseFurnished != null)
                items.AddIfNotEmpty("Furnished", (bool)property.LeaseDetails.IsLeaseFurnished ? "Yes" : "No");
            if (property.LeaseDetails.IsLeasePoolIncluded != null)
                items.AddIfNotEmpty("Pool", (bool)property.LeaseDetails.IsLeasePoolIncluded ? "Yes" : "No");
            if (property.LeaseDetails.IsLeasePetFriendly != null)
                items.AddIfNotEmpty("Pet Friendly", (bool)property.LeaseDetails.IsLeasePetFriendly ? "Yes" : "No");
            items.AddIfNotEmpty("Pet Deposit Amount", property.LeaseDetails.LeasePetDepositAmount.ToUSCurrency("C0"));
            items.AddIfNotEmpty("Pet Restrictions", property.LeaseDetails.LeasePetSizeRestrictions);
            items.AddIfNotEmpty("Pet Features", property.LeaseDetails.LeasePetFeatures);

            return items;
        }

        /// <summary>
        /// Returns list of kvp's suitable for a DataContext on the Owner Details page, using the provided property model.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> HomeownerFactsToList(this PropertyFullDetailsViewModel property)
        {
            var items = new List<KeyValuePair<string, string>>();

            if (property == null || property.HomeownerFacts == null)
                return items;

            if (!string.IsNullOrEmpty(property.HomeownerFacts.AssesseeOwnerName) && !string.IsNullOrEmpty(property.HomeownerFacts.ListingOwnerName))
            {
                items.AddIfNotEmpty(NewKvp("Owner Name (Public)", property.HomeownerFacts.AssesseeOwnerName));
                items.AddIfNotEmpty(NewKvp("Owner Name (Listing)", property.HomeownerFacts.ListingOwnerName));
            }
            else if (!string.IsNullOrEmpty(property.HomeownerFacts.OwnerName))
                items.AddIfNotEmpty(NewKvp("Owner Name", property.HomeownerFacts.OwnerName));

            items.AddIfNotEmpty(NewKvp("Mailing Address", property.HomeownerFacts.OwnerMailingAddress));

            items.AddIfNotEmpty(NewKvp("Owner Occupied", string.IsNullOrEmpty(property.HomeownerFacts.OwnerOccupiedFlag) ? null : (property.HomeownerFacts.OwnerOccupiedFlag == "Y" || property.HomeownerFacts.OwnerOccupiedFlag == "Yes") ? "Yes" : "No"));

            return items;
        }

        public static HomeFactsList HomeFactsToList(this PropertyFullDetailsViewModel property, string state)
        {
            return HomeFactsToList(property.HomeFacts, state);
        }

        public static HomeFactsList HomeFactsToList(this List<HomeFactViewModel> homeFacts, string state)
        {
            var result = new HomeFactsList();

            if (homeFacts == null)
                return result;

            // We have to filter the facts that were returned in some way. For listings, they have built a filter 
            // that contains all values that they want displayed. However this doesn't work when they're possible
            // generated values that we might need - either MLS or public. We'll assume that because an item is in 
            // the list that they want displayed, that they don't have to do listing and make sure they always have mls 
            // and/or public. Instead, we'll assume that the API will filter it out if it doesn't meet any of the 
            // criteria for listing, mls or public, and disregard any listing results that exist to make sure that we can 
            // display at least one.
            homeFacts.ForEach(f =>
            {
                if (DisplayHomeFact(f, state))
                {
                    result.PublicRecords.Add(new HomeFactViewModel
                    {
                        FactTypeId = f.FactTypeId,
                        Description = f.Description,
                        PublicValue = FormatHomeFactValue(f.FactTypeId, f.PublicValue)
                    });
                    result.ListingRecords.Add(new HomeFactViewModel
                    {
                        FactTypeId = f.FactTypeId,
                        Description = f.Description,
                        ListingValue = FormatHomeFactValue(f.FactTypeId, f.ListingValue)
                    });
                    result.OverrideRecords.Add(new HomeFactViewModel
                    {
                        FactTypeId = f.FactTypeId,
                        Description = f.Description,
                        OverrideValue = f.OverrideValue
                    });
                }
            });


            // We need to make sure at least one of them have home facts.
            if (result.HasPublicRecords == false && result.HasListingRecords == false)
                return new HomeFactsList();
            return result;
        }

        private static bool DisplayHomeFact(HomeFactViewModel fact, string state)
        {
            // Tenure is only shown for Hawaii.
            if (state != "HI" && fact.Description == "Tenure") return false;

            var criticalFacts = new List<string>();
            criticalFacts.Add("Property Type");
            criticalFacts.Add("Bedrooms");
            criticalFacts.Add("Total Baths");
            criticalFacts.Add("Full Baths");
            criticalFacts.Add("Partial Baths");
            criticalFacts.Add("Living Area (sq ft)");
            criticalFacts.Add("Lot Size");
            criticalFacts.Add("Garage (spaces)");
            criticalFacts.Add("Pool");
            criticalFacts.Add("Year Built");

            // Home Facts that are on this list will always be shown.
            if (criticalFacts.Contains(fact.Description)) return true;

            // So if both values are 0 or empty, we won't use it.
            if (fact.ListingValue.IsEmptyOrZero() && fact.PublicValue.IsEmptyOrZero()) return false;

            return true;
        }

        private static string FormatHomeFactValue(int factTypeId, string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            switch (factTypeId)
            {
                case 1:
                    return ((PropertyType)Convert.ToInt32(value)).ToString();
                case 8:
                    return value + " sqft";
                case 6:
                    var sqft = Convert.ToInt64(value);
                    var acres = (double)sqft / 43560;
                    if (acres >= .25)
                    {
                        return acres.ToString("0.##") + " acre" + (acres == 1 ? "" : "s");
                    }
                    else
                    {
                        return sqft.AsFormattedSqFt() + " sqft";
                    }
                default:
                    return value;
            }
        }

        /// <summary>
        /// Returns list of kvp's suitable for a DataContext on the Homeowner Association page, using the provided property model.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> HomeownerAssociationInfoToList(this PropertyFullDetailsViewModel property)
        {
            var items = new List<KeyValuePair<string, string>>();

            if (property == null || property.HomeownerAssociationInfo == null)
                return items;

            if (!string.IsNullOrEmpty(property.HomeownerAssociationInfo.HomeownersAssociationYN))
                items.AddIfNotEmpty("Association", string.Compare(property.HomeownerAssociationInfo.HomeownersAssociationYN, "y", StringComparison.OrdinalIgnoreCase) == 0 ? "Yes" : "No");
            if (property.HomeownerAssociationInfo.HomeownersAssociationDues != null)
                items.AddIfNotZero("Dues", property.HomeownerAssociationInfo.HomeownersAssociationDues.Value, "C");
            if (property.HomeownerAssociationInfo.HomeownersAssociationDuesPeriod != null)
                items.AddIfNotZero("Payments per Year", property.HomeownerAssociationInfo.HomeownersAssociationDuesPeriod.Value, "g");
            if (property.HomeownerAssociationInfo.Features != null && property.HomeownerAssociationInfo.Features.Any())
            {
                foreach (var feature in property.HomeownerAssociationInfo.Features)
                    items.AddIfNotEmpty(feature.Name, feature.Description);
            }

            return items;
        }

        public static PriorSalesList PriorSalesToList(this PropertyFullDetailsViewModel property, PropertyMode propertyMode)
        {
            var listToReturn = new PriorSalesList();

            if (property.PriorSalesTransactions == null) return listToReturn;

            #region Public Records
            var pubList = property.PriorSalesTransactions.ListingRecords;

            pubList.Sort((i1, i2) => (i2.Year ?? 0).CompareTo(i1.Year ?? 0));

            int unknownCount = 1;
            int dupeKeyCount = 1;
            const int HUNDRED_BASIS_POINTS = 100;

            pubList.ForEach(l =>
            {
                string key = (l.Year == null) ? $"Unknown {unknownCount++}" : l.Year.ToString();
                if (listToReturn.PublicRecords.ContainsKey(key))
                    key = $"{key} {dupeKeyCount++}";

                //Items that are determined by RecordingDate
                if (pubList.Exists(lr => !lr.Year.ToString().IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Recording Date", l.RecordingDate.ToStringFormat("d")));

                //Items that are determined by RecordType
                if (pubList.Exists(lr => !lr.RecordType.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Document Type", l.RecordType));

                //Items that are determined by SalesPrice
                if (pubList.Exists(lr => !lr.SalesPrice.ToString().IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Sale Price", l.SalesPrice.ToUSCurrency("C0")));

                //Items that are determined by BuyerName
                if (pubList.Exists(lr => !lr.BuyerName.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Buyer Name", l.BuyerName));

                //Items that are determined by BuyerVesting
                if (pubList.Exists(lr => !lr.BuyerVesting.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Buyer Vesting", l.BuyerVesting));

                //Items that are determined by SellerName
                if (pubList.Exists(lr => !lr.SellerName.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Seller Name", l.SellerName));

                //Items that are determined by LoanAmount
                if (pubList.Exists(lr => !lr.LoanAmount.ToString().IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Loan Amount", l.LoanAmount.ToUSCurrency("C0")));

                //Items that are determined by LoanAmount2ndTD
                if (pubList.Exists(lr => !lr.LoanAmount2nd.ToString().IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Loan Amount (2nd TD)", l.LoanAmount2nd.ToUSCurrency("C0")));

                //Items that are determined by LoanType
                if (pubList.Exists(lr => !lr.LoanType.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Loan Type", l.LoanType));

                //Items that are determined by InterestRate
                if (pubList.Exists(lr => !lr.InterestRate.ToString().IsEmptyOrZero()))
                {
                    var value = l.InterestRate == 0 ? "—" : $"{(l.InterestRate * HUNDRED_BASIS_POINTS):0.##}%";
                    listToReturn.PublicRecords.Add(key, NewKvp("Interest Rate", value));
                }

                //Items that are determined by TDDueDate
                if (pubList.Exists(lr => lr.TDDueDate.HasValue && lr.TDDueDate.Value > DateTime.MinValue))
                {
                    var value = l.TDDueDate == null || l.TDDueDate == DateTime.MinValue ? "—" : ((DateTime)l.TDDueDate).ToUniversalTime().ToStringFormat("d");
                    listToReturn.PublicRecords.Add(key, NewKvp("Due Date", value));
                }

                //Items that are determined by FixedStep
                if (pubList.Exists(lr => !lr.FixedStep.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Fixed/Step", l.FixedStep));

                //Items that are determined by AdjustableRateRider
                if (pubList.Exists(lr => !lr.AdjRateRider.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Adjustable Rate Rider", l.AdjRateRider));

                //Items that are determined by AdjustableRateIndex
                if (pubList.Exists(lr => !lr.AdjRateIndex.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Adjustable Rate Index", l.AdjRateIndex));

                //Items that are determined by InterestOnlyPeriod
                if (pubList.Exists(lr => !lr.InterestOnlyPeriod.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Interest Only Period", l.InterestOnlyPeriod));

                //Items that are determined by RateChangeFrequency
                if (pubList.Exists(lr => !lr.RateChangeFrequency.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Rate Change Frequency", l.RateChangeFrequency));

                //Items that are determined by FixedToAdjRateRiderFirstChangeDate
                if (pubList.Exists(lr => lr.FixedToAdjustableRateRiderFirstChangeDate.HasValue && lr.FixedToAdjustableRateRiderFirstChangeDate.Value > DateTime.MinValue))
                {
                    var value = l.FixedToAdjustableRateRiderFirstChangeDate == null || l.FixedToAdjustableRateRiderFirstChangeDate == DateTime.MinValue ? "—" : ((DateTime)l.FixedToAdjustableRateRiderFirstChangeDate).ToUniversalTime().ToStringFormat("d");
                    listToReturn.PublicRecords.Add(key, NewKvp("Fixed to Adj. Rate Rider First Change Date", value));
                }


                //Items that are determined by ChangeIndex
                if (pubList.Exists(lr => lr.ChangeIndex != null && !lr.ChangeIndex.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Change Index", l.ChangeIndex));

                //Items that are determined by MaximumInterest
                if (pubList.Exists(lr => lr.MaximumInterest != null && !lr.MaximumInterest.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Max Interest Rate", l.MaximumInterest));

                //Items that are determined by PrepaymentRider
                if (pubList.Exists(lr => !lr.PrepaymentRider.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Prepayment Rider", l.PrepaymentRider));

                //Items that are determined by PrepaymentPenaltyRiderTerm
                if (pubList.Exists(lr => !lr.PrepaymentPenaltyRiderTerm.IsEmptyOrZero()))
                    listToReturn.PublicRecords.Add(key, NewKvp("Prepayment Penalty Rider (Term)", l.PrepaymentPenaltyRiderTerm));

                //Items that are on or off are listed only when shown (no Yes,no No)
                if (pubList.Exists(lr => lr.CashPurchase == true))
                    listToReturn.PublicRecords.Add(key, NewKvp("Cash Purchase", "Yes"));

                if (pubList.Exists(lr => lr.InterFamily == true))
                    listToReturn.PublicRecords.Add(key, NewKvp("Inter-family Transfer", "Yes"));

                if (pubList.Exists(lr => lr.EquityCreditLine == true))
                    listToReturn.PublicRecords.Add(key, NewKvp("Equity Credit Line", "Yes"));

                if (pubList.Exists(lr => lr.StandAloneRefinance == true))
                    listToReturn.PublicRecords.Add(key, NewKvp("Stand Alone Refinance", "Yes"));

            });
            #endregion

            //Set the active facet to the most recent Public record
            listToReturn.PublicRecords.ActiveFacet = listToReturn.PublicRecords.Keys.LastOrDefault();

            #region Org Records

            var mlsList = property.PriorSalesTransactions.OrgRecords;

            mlsList.Sort((i1, i2) => (i2.Year ?? 0).CompareTo(i1.Year ?? 0));

            unknownCount = 1;
            dupeKeyCount = 1;

            mlsList.ForEach(l =>
            {
                string key = (l.Year == null) ? $"Unknown {unknownCount++}" : l.Year.ToString();
                if (listToReturn.MlsRecords.ContainsKey(key))
                    key = $"{key} {dupeKeyCount++}";

                //Items that are determined by Org Name
                if (mlsList.Exists(mt => !mt.Year.ToString().IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp($"{(propertyMode == PropertyMode.Residential ? "MLS" : "CIE/MLS")}", l.OrgName));

                //Items that are determined by Listing Id
                if (mlsList.Exists(mt => !mt.ListingId.IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Listing ID", l.ListingId));

                //Items that are determined by MLS Sale Price
                if (mlsList.Exists(mt => !mt.SalePrice.ToString().IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Sale Price", l.SalePrice.ToUSCurrency("C0")));

                //Items that are determined by MLS SaleDate
                if (mlsList.Exists(mt => mt.SaleDate > DateTime.MinValue))
                    listToReturn.MlsRecords.Add(key, NewKvp("Sale Date", l.SaleDate.ToString("d")));

                //Items that are determined by Agent
                if (mlsList.Exists(mt => !mt.Agent.IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Agent", l.Agent));

                //Items that are determined by Office
                if (mlsList.Exists(mt => !mt.Office.IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Office", l.Office));

                //Items that are determined by Selling Agent
                if (mlsList.Exists(mt => !mt.SellingAgent.IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Selling Agent", l.SellingAgent));

                //Items that are determined by SellingOffice
                if (mlsList.Exists(mt => !mt.SellingOffice.IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Selling Office", l.SellingOffice));

                //Items that are determined by MLS Original List Price
                if (mlsList.Exists(mt => !mt.OriginalListPrice.ToString().IsEmptyOrZero()))
                    listToReturn.MlsRecords.Add(key, NewKvp("Original List Price", l.OriginalListPrice.ToUSCurrency("C0")));
            });

            listToReturn.MlsRecords.ActiveFacet = listToReturn.MlsRecords.Keys.LastOrDefault();

            listToReturn.SalesTransactionsDataSourceType = (property.PriorSalesTransactions.OrgRecords.Any()
                ? PropertyDetailsEnums.SalesTransactionsDataSourceType.MlsRecord
                : PropertyDetailsEnums.SalesTransactionsDataSourceType.PublicRecord);

            #endregion Org Records            

            return listToReturn;
        }

        /// <summary>
        /// Returns a list of school record dictionaries from the assessor recordset
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<List<SchoolViewModel>> SchoolsToList(this PropertyFullDetailsViewModel property)
        {
            if (property.SchoolsFromListing == null && property.SchoolsFromLocation == null)
                return new List<List<SchoolViewModel>>();

            var schoolsList = new List<List<SchoolViewModel>>();

            var subList = new List<SchoolViewModel>();

            if (property.SchoolsFromListing != null)
            {
                foreach (var school in property.SchoolsFromListing)
                {
                    if (((school.SchoolLevel == SchoolLevelFlag.Unknown) || (school.SchoolLevel == SchoolLevelFlag.NotAssigned))
                        && !string.IsNullOrEmpty(school.SchoolDistrictName))
                    {
                        subList.Add(school);
                    }
                    else //add all other schools
                    {
                        if (!string.IsNullOrEmpty(school.SchoolName))
                            subList.Add(school);
                    }
                }
            }
            schoolsList.Add(subList);

            subList = new List<SchoolViewModel>();

            if (property.SchoolsFromLocation != null)
            {
                foreach (var school in property.SchoolsFromLocation)
                {
                    if (((school.SchoolLevel == SchoolLevelFlag.Unknown) || (school.SchoolLevel == SchoolLevelFlag.NotAssigned)) &&
                        (!string.IsNullOrEmpty(school.SchoolDistrictName)))
                    {

                        subList.Add(school);
                    }
                    else //add all other schools
                    {
                        if (!string.IsNullOrEmpty(school.SchoolName))
                            subList.Add(school);
                    }
                }
            }
            schoolsList.Add(subList);

            return schoolsList;
        }

        /// <summary>
        /// Returns a list of school records from the assessor recordset
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<SchoolViewModel> SchoolsToListDistinct(this PropertyFullDetailsViewModel property)
        {
            if (property.SchoolsFromListing == null && property.SchoolsFromLocation == null)
                return new List<SchoolViewModel>();

            var schoolsList = new List<SchoolViewModel>();

            if (property.SchoolsFromListing != null)
            {
                foreach (var school in property.SchoolsFromListing)
                    if (((school.SchoolLevel == SchoolLevelFlag.Unknown) || (school.SchoolLevel == SchoolLevelFlag.NotAssigned)) &&
                        !string.IsNullOrEmpty(school.SchoolDistrictName) ||
                        !string.IsNullOrEmpty(school.SchoolName))
                    {
                        schoolsList.Add(school);
                    }
            }

            if (property.SchoolsFromLocation != null)
            {
                foreach (var school in property.SchoolsFromLocation)
                    if (((school.SchoolLevel == SchoolLevelFlag.Unknown) || (school.SchoolLevel == SchoolLevelFlag.NotAssigned)) &&
                        (!string.IsNullOrEmpty(school.SchoolDistrictName)) ||
                        !string.IsNullOrEmpty(school.SchoolName))
                    {
                        schoolsList.Add(school);
                    }
            }

            return schoolsList.Where(x => x.SchoolId > 0)
            .DistinctBy(s => s.SchoolId)
            .ToList();
        }

        public static DistressedRecordsList DistressedRecordsToList(this PropertyFullDetailsViewModel property)
        {
            var listToReturn = new DistressedRecordsList();

            if (property.DistressedInfo == null)
                return listToReturn;

            var drList = property.DistressedInfo;

            //Sort most recent to oldest
            drList.Sort((i1, i2) => (i2.RecordingDate ?? DateTime.MinValue).CompareTo(i1.RecordingDate ?? DateTime.MinValue));

            int unknownCount = 1;
            int dupeKeyCount = 1;

            drList.ForEach(d =>
            {
                //Single facet is Recording Date
                string key = (d.RecordingDate == null) ? $"Unknown {unknownCount++}" : ((DateTime)d.RecordingDate).ToString("d");

                if (listToReturn.ContainsKey(key))
                    key = $"{key} {dupeKeyCount++}";

                //Items that are determined by RecordingDate
                if (drList.Exists(di => !di.RecordingDate.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Recording Date", key));

                //Items that are determined by AuctionInformationAuctionCityName
                if (drList.Exists(di => !di.AuctionCityName.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Auction City", d.AuctionCityName));

                //Items that are determined by AuctionInformationAuctionDate
                if (drList.Exists(di => !di.AuctionDate.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Auction Date", d.AuctionDate.ToStringFormat("d")));

                //Items that are determined by AuctionInformationAuctionTime
                if (drList.Exists(di => !di.AuctionTime.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Auction Time", d.AuctionTime));

                //Items that are determined by AuctionInformationAuctionLocation
                if (drList.Exists(di => !di.AuctionLocation.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Auction Location", d.AuctionLocation));

                //Items that are determined by ContactName
                if (drList.Exists(di => !di.ContactName.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Contact Name", d.ContactName));

                //Items that are determined by ContractDate
                if (drList.Exists(di => di.ContractDate.HasValue))
                    listToReturn.Add(key, NewKvp("Contract Date", d.ContractDate.ToStringFormat("d")));

                //Items that are determined by DocumentNumber
                if (drList.Exists(di => !di.DocumentNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Document #", d.DocumentNumber));

                //Items that are determined by DocumentType
                if (drList.Exists(di => !di.DocumentType.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Document Type", d.DocumentType));

                //Items that are determined by LoanNumber
                if (drList.Exists(di => !di.LoanNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Loan #", d.LoanNumber));

                //Items that are determined by TelephoneNumber
                if (drList.Exists(di => !di.TelephoneNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Telephone #", d.TelephoneNumber));

                //Items that are determined by TrusteeName
                if (drList.Exists(di => !di.TrusteeName.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Trustee Name", d.TrusteeName));

                //Items that are determined by TrusteeSalesNumber
                if (drList.Exists(di => !di.TrusteeSalesNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Trustee Sales #", d.TrusteeSalesNumber));

                //Items that are determined by TrusteeTelephoneNumber
                if (drList.Exists(di => !di.TrusteeTelephoneNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Trustee Phone #", d.TrusteeTelephoneNumber));

                //Items that are determined by TrustorBorrower1
                if (drList.Exists(di => !di.TrustorBorrower1.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Trustor Borrower", d.TrustorBorrower1));

                //Items that are determined by TrustorBorrower2
                if (drList.Exists(di => !di.TrustorBorrower2.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Trustor Borrower 2", d.TrustorBorrower2));

                //Items that are determined by UnPaidBalance
                if (drList.Exists(di => !di.UnPaidBalance.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Unpaid Balance", d.UnPaidBalance.ToUSCurrency("C0")));
            });

            listToReturn.ActiveFacet = listToReturn.Keys.FirstOrDefault();

            return listToReturn;
        }

        public static MortgageRecordsList MortgageRecordsToList(this PropertyFullDetailsViewModel property)
        {
            var listToReturn = new MortgageRecordsList();

            if (property.MortgageRecords == null) return listToReturn;

            var mortgageRecords = property.MortgageRecords;

            //Sort most recent to oldest
            mortgageRecords.Sort((i1, i2) => (i2.RecordingDate ?? DateTime.MinValue).CompareTo(i1.RecordingDate ?? DateTime.MinValue));

            int dupeKeyCount = 1;

            mortgageRecords.ForEach(record =>
            {
                //Single facet is Recording Date
                string key = record.RecordingDate.ToStringFormat("d");

                if (listToReturn.ContainsKey(key))
                    key = $"{key} {dupeKeyCount++}";

                //Items that are determined by RecordingDate
                if (mortgageRecords.Exists(mr => !mr.RecordingDate.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Recording Date", key));

                //Items that are determined by LoanType
                if (mortgageRecords.Exists(mr => !mr.LoanType.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Loan Type", record.LoanType));

                //Items that are determined by BorrowerName
                if (mortgageRecords.Exists(mr => !mr.BorrowerName.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Borrower Name", record.BorrowerName));

                //Items that are determined by BorrowerID
                if (mortgageRecords.Exists(mr => !mr.Borrower1ID.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Borrower ID", record.Borrower1ID));

                //Items that are determined by VestingType
                if (mortgageRecords.Exists(mr => !mr.VestingType.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Vesting Type", record.VestingType));

                //Items that are determined by LoanAmount
                if (mortgageRecords.Exists(mr => !mr.LoanAmount.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Loan Amount", record.LoanAmount.ToUSCurrency("C0")));

                //Items that are determined by DueDate
                if (mortgageRecords.Exists(mr => !mr.TotalDueDate.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Due Date", record.TotalDueDate.ToStringFormat("d")));

                //Items that are determined by LenderName
                if (mortgageRecords.Exists(mr => !mr.LenderName.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Lender Name", record.LenderName));

                //Items that are determined by LenderType
                if (mortgageRecords.Exists(mr => !mr.LenderType.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Lender Type", record.LenderType));

                //Items that are determined by LoanNumber (not currently in data)
                if (mortgageRecords.Exists(mr => !mr.LoanNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Loan Number", record.LoanNumber));

                //Items that are determined by DocumentNumber (not currently in data)
                if (mortgageRecords.Exists(mr => !mr.DocumentNumber.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Document #", record.DocumentNumber));

                //Items that are determined by ContractDate (not currently in data)
                if (mortgageRecords.Exists(mr => !mr.ContractDate.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Contract Date", record.ContractDate.ToStringFormat("d")));

                //Items that are determined by TitleCompany (not currently in data)
                if (mortgageRecords.Exists(mr => !mr.TitleCompany.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Title Company", record.TitleCompany));

                //Items that are determined by RateChangeFrequency
                if (mortgageRecords.Exists(mr => !mr.RateChangeFreq.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Rate Change Frequency", record.RateChangeFreq));

                //Items that are determined by EquityCreditLine
                if (mortgageRecords.Exists(mr => mr.EquityCreditLine == true))
                    listToReturn.Add(key, NewKvp("Equity Credit Line", "Yes"));

                //Items that are determined by TypeFinance
                if (mortgageRecords.Exists(mr => !mr.FinanceType.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Type of Financing", record.FinanceType));

                //Items that are determined by InterestRate
                if (mortgageRecords.Exists(mr => !mr.InterestRate.ToString().IsEmptyOrZero()))
                {
                    var value = $"{record.InterestRate:0.##}%";
                    if (record.InterestRate == 0) value = "—";
                    listToReturn.Add(key, NewKvp("Interest Rate", value));
                }

                //Items that are determined by LoanTermYear
                if (mortgageRecords.Exists(mr => !mr.LoanTermYear.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Loan Term", record.LoanTermYear));
            });

            listToReturn.ActiveFacet = listToReturn.Keys.FirstOrDefault();

            return listToReturn;
        }

        /// <summary>
        /// Formats the tax records for display and sorts/categorizes the listed taxes
        /// </summary>
        /// <param name="property"></param>
        /// <param name="state"></param>
        public static TaxRecordsList TaxRecordsToList(this PropertyFullDetailsViewModel property, string state)
        {
            var listToReturn = new TaxRecordsList();

            //No need to continue if nothing in the list
            if (property.TaxInfo == null) return listToReturn;

            var taxInfo = property.TaxInfo;

            //Sort most recent to oldest
            taxInfo.Sort((i1, i2) => i2.AssessmentYear.CompareTo(i1.AssessmentYear));

            int dupeKeyCount = 1;

            taxInfo.ForEach(t =>
            {
                //Single facet is assessment date year
                string key = t.AssessmentYear.ToString();

                if (listToReturn.ContainsKey(key))
                    key = $"{key} {dupeKeyCount++}";

                //Items that are determined by AssessmentYear
                if (taxInfo.Exists(td => !td.AssessmentYear.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessment Year", key));

                //Items that are determined by AssessedLandValue
                if (taxInfo.Exists(td => !td.AssessedLandValue.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessment Value - Land", t.AssessedLandValue.ToUSCurrency("C0")));

                //Items that are determined by AssessedLandImprovement
                if (taxInfo.Exists(td => !td.AssessedLandImprovement.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessment Value - Improvements", t.AssessedLandImprovement.ToUSCurrency("C0")));

                //Items that are determined by TotalAssessedValue
                if (taxInfo.Exists(td => !td.TotalAssessedValue.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Total Assessed Value", t.TotalAssessedValue.ToUSCurrency("C0")));

                //Items that are determined by MarketValueYear
                if (taxInfo.Exists(td => !td.MarketValueYear.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessor Market Value Year", t.MarketValueYear.ToString()));

                //Items that are determined by MarketLandValue
                if (taxInfo.Exists(td => !td.MarketLandValue.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessor Market Value - Land", t.MarketLandValue.ToUSCurrency("C0")));

                //Items that are determined by MarketImprovementValue
                if (taxInfo.Exists(td => !td.MarketImprovementValue.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Assessor Market Value - Improvements", t.MarketImprovementValue.ToUSCurrency("C0")));

                //Items that are determined by TotalAssessorMarketValue
                if (taxInfo.Exists(td => !td.TotalAssessorMarketValue.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Total Assessor Market Value", t.TotalAssessorMarketValue.ToUSCurrency("C0")));

                //Items that are determined by TaxRateCodeArea
                if (taxInfo.Exists(td => !td.TaxRateCodeArea.IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Tax Rate Code Area", t.TaxRateCodeArea));

                //Items that are determined by TaxYear
                if (taxInfo.Exists(td => !td.TaxYear.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Tax Year", t.TaxYear.ToString()));

                //Items that are determined by TotalTaxAmount
                if (taxInfo.Exists(td => !td.TotalTaxAmount.ToString().IsEmptyOrZero()))
                    listToReturn.Add(key, NewKvp("Total Tax Amount", t.TotalTaxAmount.ToUSCurrency("C0")));

                //California State Items
                if (state == "CA")
                {
                    //Items that are determined by CAHomeOwnerExemption
                    if (taxInfo.Exists(td => !td.CAHomeOwnerExemption.IsEmptyOrZero()))
                        listToReturn.Add(key, NewKvp("CA Home Owner Exemption", t.CAHomeOwnerExemption));
                }
            });

            listToReturn.ActiveFacet = listToReturn.Keys.FirstOrDefault();

            return listToReturn;
        }

        /// <summary>
        /// Returns list of kvp's suitable for a DataContext on the Legal Description page, using the provided property model.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> LegalDescriptionToList(this PropertyFullDetailsViewModel property)
        {
            var items = new List<KeyValuePair<string, string>>();

            if (property == null || property.LegalDescription == null) return items;

            items.AddIfNotEmpty("Parcel Number", property.LegalDescription.Apn);
            items.AddIfNotEmpty("Zoning", property.LegalDescription.Zoning);
            items.AddIfNotEmpty("Census Tract", property.LegalDescription.CensusTract);
            items.AddIfNotEmpty("Abbreviated Description", property.LegalDescription.LegalAbbrDescription);
            items.AddIfNotEmpty("City/Municipality/Township", property.LegalDescription.LegalTownship);
            items.AddIfNotEmpty("Carrier Route", property.LegalDescription.CarrierRoute);

            return items;
        }

        public static List<KeyValuePair<string, string>> FeaturesToList(this List<FeatureViewModel> features)
        {
            if (features == null)
                return new List<KeyValuePair<string, string>>();

            return features.Select(f => new KeyValuePair<string, string>(f.Name, f.Description)).ToList();
        }

        private static KeyValuePair<string, string> NewKvp(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
