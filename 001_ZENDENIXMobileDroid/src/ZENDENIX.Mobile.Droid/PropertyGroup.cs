/*
 * Holds the search results behind one map marker together with the rectangle they cover. Two
 * groups are equal when the four edges of that rectangle match, even if their items differ.
 * IsGroup, Property and PropertyStatusIcon are worked out from Items on each read and are left out
 * of JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The properties shown by one map marker, and the area they stand in
    /// </summary>
    public class PropertyGroup
    {
        public PropertyGroup()
        {
            Items = new List<PropertySearchResultView>();
        }

        public List<PropertySearchResultView> Items { get; set; }

        public GeoRectangleModel Area { get; set; }

        [JsonIgnore]
        public bool IsGroup => Items.Count > 1;

        [JsonIgnore]
        public PropertySearchResultView Property => Items.FirstOrDefault();

        /// <summary>
        /// The status icon the items share; a group of mixed statuses has none
        /// </summary>
        [JsonIgnore]
        public PropertyStatusIcon PropertyStatusIcon
        {
            get
            {
                var icons = Items.Select(i => i.PropertyStatusIcon).Distinct().ToList();
                // One distinct icon is returned as is. Two or more distinct icons, or an empty
                // Items list, give the enum's default value.
                return icons.Count == 1 ? icons[0] : default(PropertyStatusIcon);
            }
        }

        public static PropertyGroup WithProperty(PropertySearchResultView property, GeoRectangleModel area)
        {
            var group = new PropertyGroup { Area = area };
            group.Items.Add(property);
            return group;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PropertyGroup;

            // Without an area on both sides there is nothing to compare, so a group equals only
            // itself.
            if (other == null || Area == null || other.Area == null)
            {
                return ReferenceEquals(this, obj);
            }

            return Area.WestLongitude == other.Area.WestLongitude
                && Area.EastLongitude == other.Area.EastLongitude
                && Area.NorthLatitude == other.Area.NorthLatitude
                && Area.SouthLatitude == other.Area.SouthLatitude;
        }

        public override int GetHashCode()
        {
            if (Area == null)
            {
                return base.GetHashCode();
            }

            // Hashes the same four edges that Equals compares, so equal groups hash alike; without
            // an area it falls back to the instance hash, as Equals falls back to the reference.
            return (Area.WestLongitude, Area.EastLongitude, Area.NorthLatitude, Area.SouthLatitude).GetHashCode();
        }
    }
}
