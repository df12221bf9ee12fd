/*
 * Extension helpers that derive display and classification values from property search results,
 * and that turn other property view models into PropertySearchResultView. The status checks read
 * the PropertyStatusIcon enum, either by the text of its name or by direct comparison. The parsers
 * pull square footage, state and zip out of preformatted strings such as " 2,232 sqft" and "Miami
 * Beach, FL 33140". GetStats builds the bullet-separated stats text and can split it over two
 * display lines. The conversions take their PropertyMode from an argument or from
 * AuthContext.PropertyMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public static class PropertyUtilities
    {
        public static bool IsOffMarket(this PropertySearchResultView property)
        {
            // This matches on the text of the enum member's name, so any status icon whose name
            // includes "Square" counts, and renaming a member changes the result.
            return property.PropertyStatusIcon.ToString().Contains("Square"); //Off Market Icons - Blue Square, Yellow Square, Gray Square
        }

        public static bool IsListed(this PropertySearchResultView property)
        {
            return property.PropertyStatusIcon.ToString().Contains("Circle");
        }

        /// <summary>
        /// Any icon with "Yellow" in its name matches, whatever its shape, so YellowSquare counts
        /// as both leased and off market.
        /// </summary>
        public static bool IsLeased(this PropertySearchResultView property)
        {
            return property.PropertyStatusIcon.ToString().Contains("Yellow");
        }

        public static bool IsRecentlyClosed(this PropertySearchResultView property)
        {
            // Only these two icons count, so other square icons are off market but not recently
            // closed.
            return property.PropertyStatusIcon == PropertyStatusIcon.BlueSquare
                || property.PropertyStatusIcon == PropertyStatusIcon.YellowSquare;
        }

        /// <summary>
        /// Transforms a given Properties LivingArea field into an integer suitable for sorting
        /// </summary>
        public static int? LivingAreaInSqFt(this PropertySearchResultView property)
        {
            // LivingArea is in the form of " 2,232 sqft", so we sanitize before parsing the input
            if (string.IsNullOrEmpty(property.LivingArea))
            {
                return null;
            }

            // For example, " 2,232 sqft" first loses the unit, then the comma, then the leading
            // space, leaving "2232", which parses to 2232. Text that is still not a plain integer
            // after this gives null.
            var input = property.LivingArea.Replace(" sqft", "").Replace(" sq ft", "").Replace(",", "").Trim();
            if (int.TryParse(input, out int result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Extracts a state abbreviation from an input in the form of "Miami Beach, FL 33140"
        /// </summary>
        public static string State(this PropertySearchResultView property)
        {
            if (string.IsNullOrEmpty(property.CityStateZip))
            {
                return null;
            }

            // Splitting on single spaces turns "Miami Beach, FL 33140" into four tokens, and the
            // state is the next-to-last one, "FL". Commas are stripped in case that token carries
            // one.
            var parts = property.CityStateZip.Split(' ');
            if (parts.Count() < 2)
            {
                return null;
            }

            return parts[parts.Count() - 2].Replace(",", "");
        }

        /// <summary>
        /// Extracts a zip from an input in the form of "Miami Beach, FL 33140"
        /// </summary>
        public static string Zip(this PropertySearchResultView property)
        {
            if (string.IsNullOrEmpty(property.CityStateZip))
            {
                return null;
            }

            // This returns the last space-separated token, "33140" in the example, and input with
            // no spaces comes back whole.
            return property.CityStateZip.Split(' ').LastOrDefault();
        }

        /// <summary>
        /// Converts the EstimatedValueConfidenceScore number into a icon count [1-5]
        /// </summary>
        public static int ConfidenceScoreStarCount(this PropertyHeaderDetailsViewModel headerDetails)
        {
            if (!headerDetails.EstimatedValueConfidenceScore.HasValue)
            {
                return 0;
            }

            // The thresholds are checked from the lowest upward, so each branch covers one band. A
            // score of 82 fails the checks for below 75 and below 80, passes the check for below
            // 85, and gives 3. A score of 90 or more gives 5, and a missing score gives 0.
            if (headerDetails.EstimatedValueConfidenceScore < 75)
            {
                return 1;
            }

            if (headerDetails.EstimatedValueConfidenceScore < 80)
            {
                //> = to 75 and less than 80 result in 2 icons;
                return 2;
            }

            if (headerDetails.EstimatedValueConfidenceScore < 85)
            {
                //>= 80 and less than 85 result in 3 icons;
                return 3;
            }

            if (headerDetails.EstimatedValueConfidenceScore < 90)
            {
                //>= 85 and < 90 results in 4 icons;
                return 4;
            }

            return 5;
        }

        /// <summary>
        /// Formatted bed/bath/sqft information
        /// </summary>
        public static string GetStats(this PropertySearchResultView property, int? line = null)
        {
            var stats = new List<string>();
            // Residential properties show beds, baths, living area and lot size, in that order.
            // Every other mode shows building size, lot size, units and year built. Zero counts
            // and empty strings are left out, so an item's position in the list depends on which
            // values are present.
            if (property.PropertyMode == PropertyMode.Residential)
            {
                if (property.Bedrooms > 0)
                {
                    stats.Add(property.Bedrooms + " bed" + (property.Bedrooms == 1 ? "" : "s"));
                }
                if (property.Bathrooms > 0)
                {
                    stats.Add(property.Bathrooms + " bath" + (property.Bathrooms == 1 ? "" : "s"));
                }
                if (!string.IsNullOrEmpty(property.LivingArea))
                {
                    stats.Add(property.LivingArea);
                }
                if (!string.IsNullOrEmpty(property.LotSize))
                {
                    stats.Add(property.LotSize);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(property.BuildingSize))
                {
                    stats.Add(property.BuildingSize);
                }
                if (!string.IsNullOrEmpty(property.LotSize))
                {
                    stats.Add(property.LotSize);
                }
                if (property.Units > 0)
                {
                    stats.Add(property.Units + " unit" + (property.Units == 1 ? "" : "s"));
                }
                if (property.YearBuilt > 0)
                {
                    stats.Add("Built in " + property.YearBuilt);
                }
            }
            if (line.HasValue)
            {
                if (line == 1)
                {
                    stats = stats.Take(Math.Min(stats.Count, 2)).ToList();
                }
                else if (line == 2 && stats.Count > 2)
                {
                    stats = stats.Skip(2).Take(stats.Count - 2).ToList();
                }
                else
                {
                    stats.Clear();
                }
            }
            return string.Join(" • ", stats);
        }

        public static string DeepLink(this PropertySearchResultView property)
        {
            return PropertyDetailsIntegrationMetadata.GenerateDeepLink(property.StreetAddress, property.ListingId);
        }

        /// <summary>
        /// This returns null for null input. The mode is set before copying, and the argument takes
        /// precedence over the signed-in context.
        /// </summary>
        public static PropertySearchResultView ToPropertySearchResultView(this PropertySearchDetailViewModel sourceProperty, PropertyMode? propertyMode = null)
        {
            if (sourceProperty is null)
            {
                return null;
            }

            var destinationProperty = new PropertySearchResultView
            {
                PropertyMode = propertyMode ?? AuthContext.PropertyMode
            };

            // The pattern match gives the source the static type PropertySearchResultView, so
            // overload resolution can pick a CopyTo written for that type. Any other source goes
            // through the base-typed call.
            if (sourceProperty is PropertySearchResultView sourceSearchProperty)
            {
                sourceSearchProperty.CopyTo(destinationProperty);
            }
            else
            {
                sourceProperty.CopyTo(destinationProperty);
            }

            return destinationProperty;
        }

        public static PropertySearchResultView ToPropertySearchResultView(this PropertyWithNotesViewModel propertyWithNotes)
        {
            // PropertyId.Value throws when the note's property has no id. CityStateZip is rebuilt
            // as "City, ST Zip", which is the layout that State() and Zip() parse.
            return new PropertySearchResultView
            {
                PropertyMode = AuthContext.PropertyMode,
                PropertyId = propertyWithNotes.PropertyId.Value,
                StreetAddress = propertyWithNotes.StreetAddress,
                CityStateZip = propertyWithNotes.City + ", " + propertyWithNotes.State + " " + propertyWithNotes.Zip
            };
        }

        public static PropertySearchResultView ToPropertySearchResultView(this SurroundingPropertyViewModel surroundingProperty)
        {
            // Only the identifiers, map position, status icon, pin label and saved flag are
            // carried over. PropertyType is fixed to Unknown, and the stats fields stay at their
            // defaults.
            return new PropertySearchResultView
            {
                PropertyMode = AuthContext.PropertyMode,
                ZipPlaceId = surroundingProperty.ZipPlaceId,
                PropertyId = surroundingProperty.PropertyId,
                OrgId = surroundingProperty.OrgId,
                ListingId = surroundingProperty.ListingId,
                Centroid = surroundingProperty.Centroid,
                PropertyStatusIcon = surroundingProperty.PropertyStatusIcon,
                MapPinLabel = surroundingProperty.MapPinLabel,
                IsSaved = surroundingProperty.IsSaved,
                PropertyType = PropertyType.Unknown
            };
        }
    }
}
