/*
 * Builds a table that pairs search-criteria property names with integer values listed as values to
 * serialize as null. Each entry holds one property name and its list of such values. The table is
 * exposed through one static property that builds a new list on every read, so readers share no
 * state and need no call order.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// One table row. Both members are settable and start as null until an initializer assigns
    /// them.
    /// </summary>
    public class PropertySearchCriteriaNullValues
    {
        /// <summary>
        /// Property name as a plain string literal. The compiler does not tie it to any member, so
        /// renaming a property does not update it.
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// A row can hold several values; the PriceTo row has three, so checks against this list
        /// must test membership, not equality with one value.
        /// </summary>
        public List<int> ValuesToSerializeAsNull { get; set; }

        /// <summary>
        /// The expression body builds a fresh list with fresh rows on each read, so changing the
        /// result does not affect later reads, but each read allocates eighteen rows. Every From
        /// row lists only 0. Each To row lists one or more upper values, some including
        /// int.MaxValue. YearBuiltTo takes its value from a constant in
        /// PropertySearchCriteriaUtilities.
        /// </summary>
        public static List<PropertySearchCriteriaNullValues> PropertiesWithNullValues =>
             new List<PropertySearchCriteriaNullValues>
            {
                new PropertySearchCriteriaNullValues
                {
                    // The From and To rows for each criterion come in adjacent pairs. A new
                    // criterion needs its own row; none is inferred from the others.
                    PropertyName = "PriceFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "PriceTo",
                    ValuesToSerializeAsNull = new List<int> { 3000001, 50000001, int.MaxValue }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LeasePriceFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LeasePriceTo",
                    ValuesToSerializeAsNull = new List<int> { 10001, int.MaxValue }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BedroomsFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BedroomsTo",
                    ValuesToSerializeAsNull = new List<int> { 5 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BathroomsFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BathroomsTo",
                    ValuesToSerializeAsNull = new List<int> { 5 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LivingAreaInSqFtFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LivingAreaInSqFtTo",
                    ValuesToSerializeAsNull = new List<int> { 10001 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LotSizeInSqFtFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "LotSizeInSqFtTo",
                    ValuesToSerializeAsNull = new List<int> { 4356001 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "YearBuiltFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "YearBuiltTo",
                    ValuesToSerializeAsNull = new List<int> { PropertySearchCriteriaUtilities.MAX_YEAR_BUILT }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BuildingSizeInSqFtFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "BuildingSizeInSqFtTo",
                    ValuesToSerializeAsNull = new List<int> { 100001 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "UnitsFrom",
                    ValuesToSerializeAsNull = new List<int> { 0 }
                },
                new PropertySearchCriteriaNullValues
                {
                    PropertyName = "UnitsTo",
                    ValuesToSerializeAsNull = new List<int> { 11, 251 }
                }
            };
    }
}
