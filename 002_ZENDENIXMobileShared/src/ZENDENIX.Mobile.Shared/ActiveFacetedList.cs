using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Key/value rows grouped by facet (e.g. a year or a recording date), one facet being the active one.
    /// </summary>
    /// <typeparam name="T">The type of the facet keys.</typeparam>
    public class ActiveFacetedList<T> : Dictionary<T, List<KeyValuePair<string, string>>>, IActiveFacetedList
    {
        /// <summary>
        /// The facet being shown.
        /// </summary>
        public T ActiveFacet { get; set; }

        /// <summary>
        /// The number of rows of the active facet.
        /// </summary>
        public int ActiveListCount => ActiveFacet != null && TryGetValue(ActiveFacet, out var list) ? list.Count : 0;

        /// <summary>
        /// The number of facets that have rows.
        /// </summary>
        public int ListsWithValuesCount => Values.Count(v => v != null && v.Count > 0);

        /// <summary>
        /// Adds a row to the given facet, creating the facet if needed.
        /// </summary>
        public void Add(T facet, KeyValuePair<string, string> item)
        {
            if (!TryGetValue(facet, out var list))
            {
                list = new List<KeyValuePair<string, string>>();
                Add(facet, list);
            }

            list.Add(item);
        }

        /// <summary>
        /// The rows of each facet, in facet order.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> ToLists()
        {
            return Values.Select(v => v.ToList()).ToList();
        }
    }
}
