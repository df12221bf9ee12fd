/*
 * Wraps whichever map item was chosen (a property, a property group, a school or a traffic point)
 * behind one type. Each constructor fills exactly one of them, and Centroid finds the item's map
 * point. The derived members carry JsonIgnore, so serialized JSON holds only the four items.
 */
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// An item chosen on a map: a property, a group of properties, a school or a traffic count point
    /// </summary>
    public class SearchResultView
    {
        public SearchResultView()
        {
        }

        public SearchResultView(PropertySearchResultView property)
        {
            Property = property;
        }

        public SearchResultView(PropertyGroup propertyGroup)
        {
            PropertyGroup = propertyGroup;
        }

        public SearchResultView(SchoolViewModel school)
        {
            School = school;
        }

        public SearchResultView(TrafficPointViewModel trafficPoint)
        {
            TrafficPoint = trafficPoint;
        }

        public PropertySearchResultView Property { get; set; }

        public PropertyGroup PropertyGroup { get; set; }

        public SchoolViewModel School { get; set; }

        public TrafficPointViewModel TrafficPoint { get; set; }

        [JsonIgnore]
        public bool IsProperty => Property != null;

        [JsonIgnore]
        public GeoPointModel Centroid
        {
            get
            {
                if (Property != null)
                {
                    return Property.Centroid;
                }

                if (PropertyGroup != null)
                {
                    // A group's point is the center of its area; without an area it falls back to
                    // the group's single property, which may be null too.
                    return PropertyGroup.Area != null ? PropertyGroup.Area.Center() : PropertyGroup.Property?.Centroid;
                }

                if (School != null)
                {
                    return School.Centroid;
                }

                // Checked last: when several items are set, the earlier checks win, and with none
                // set the result is null.
                return TrafficPoint?.Point;
            }
        }
    }
}
