/*
 * Turns map domain objects into marker images and Android resource ids. Each ToIcon overload asks
 * MapIconFactory for a bitmap, wraps it as a Google Maps BitmapDescriptor through a shared private
 * helper, optionally via a faded copy, and disposes the bitmap when done. The ToMapIconResource
 * family picks drawable pins from property status, off-market and saved flags, group status and
 * traffic level, with a fallback pin for any value without its own case. ToMapTextColorResourceId
 * picks the label color for group markers.
 */
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class SharedModelExtensions
    {
        public static BitmapDescriptor ToIcon(this Controls.MapIconFactory factory, PropertyGroup propertyGroup, bool isTransparent)
        {
            // A group gets the group icon; a single-property entry is drawn from its Property with
            // isOffMarketEstimate false, so this path never asks for the off-market estimate
            // bitmap.
            using (var bitmap = propertyGroup.IsGroup ? factory.CreateIcon(propertyGroup) : factory.CreateIcon(propertyGroup.Property, false))
            {
                // The using block disposes the factory bitmap once the descriptor has been made,
                // so the descriptor has to be created inside it.
                return ToIcon(bitmap, isTransparent);
            }
        }

        public static BitmapDescriptor ToIcon(this Controls.MapIconFactory factory, PropertySearchResultView property, bool isOffMarketEstimate, bool isTransparent)
        {
            // Same steps as the group overload, with the off-market flag passed through to the
            // factory.
            using (var bitmap = factory.CreateIcon(property, isOffMarketEstimate))
            {
                return ToIcon(bitmap, isTransparent);
            }
        }

        public static BitmapDescriptor ToIcon(this Controls.MapIconFactory factory, SchoolViewModel school, bool isTransparent)
        {
            // The school and search result overloads take no style option besides transparency.
            using (var bitmap = factory.CreateIcon(school))
            {
                return ToIcon(bitmap, isTransparent);
            }
        }

        public static BitmapDescriptor ToIcon(this Controls.MapIconFactory factory, SearchResultView searchResult, bool isTransparent)
        {
            using (var bitmap = factory.CreateIcon(searchResult))
            {
                return ToIcon(bitmap, isTransparent);
            }
        }

        public static BitmapDescriptor ToIcon(this Controls.MapIconFactory factory, TrafficCountLevel level)
        {
            using (var bitmap = factory.CreateIcon(level))
            {
                // Traffic count icons are never faded.
                return ToIcon(bitmap);
            }
        }

        /// <summary>
        /// isTransparent defaults to false so the traffic overload can call with the bitmap alone.
        /// </summary>
        private static BitmapDescriptor ToIcon(Android.Graphics.Bitmap bitmap, bool isTransparent = false)
        {
            // Opaque icons are made from the bitmap as it is; transparent ones from a copy at
            // alpha 70 of 255, about 27% opacity, which is disposed right after.
            if (!isTransparent)
                return BitmapDescriptorFactory.FromBitmap(bitmap);

            using (var transparentBitmap = bitmap.ToAlpha(70))
            {
                return BitmapDescriptorFactory.FromBitmap(transparentBitmap);
            }
        }

        /// <summary>
        /// Order decides the pin: an off-market estimate wins over everything, then a saved
        /// property, then the status icon; e.g. a saved property with isOffMarketEstimate true
        /// still gets the estimate pin.
        /// </summary>
        public static int ToMapIconResource(this PropertySearchResultView property, bool isOffMarketEstimate) =>
            isOffMarketEstimate ? Resource.Drawable.map_pin_propertyestimate :
            property.IsSaved ? Resource.Drawable.map_pin_usersaved :
            property.PropertyStatusIcon.ToMapIconResource();

        public static int ToMapIconResource(this PropertyStatusIcon propertyStatusIcon)
        {
            // Statuses without a case, such as PropRetailUnknown, fall to the property estimate
            // pin, the same pin used for off-market estimates.
            switch (propertyStatusIcon)
            {
                case PropertyStatusIcon.ComingSoon:
                    return Resource.Drawable.map_pin_comingsoon;

                case PropertyStatusIcon.Expired:
                    return Resource.Drawable.map_pin_expired;

                case PropertyStatusIcon.Leased:
                    return Resource.Drawable.map_pin_leased;

                case PropertyStatusIcon.PendingContingent:
                    return Resource.Drawable.map_pin_pendingcontingent;

                case PropertyStatusIcon.PropRetailActive:
                    return Resource.Drawable.map_pin_proretailactive;
                case PropertyStatusIcon.PropRetailBuyerAgentSideDeal:
                    return Resource.Drawable.map_pin_proretailbuyeragentsidedeal;
                case PropertyStatusIcon.PropRetailNew:
                    return Resource.Drawable.map_pin_proretailnew;
                case PropertyStatusIcon.PropRetailOldLeased:
                    return Resource.Drawable.map_pin_proretailoldleased;


                case PropertyStatusIcon.PropRetailOldSold:
                    return Resource.Drawable.map_pin_proretailoldsold;
                case PropertyStatusIcon.PropRetailOldSoldByListingAgent:
                    return Resource.Drawable.map_pin_proretailoldsoldbylistingagent;
                case PropertyStatusIcon.PropRetailOldSoldFower:
                    return Resource.Drawable.map_pin_proretailoldsoldfewer;
                case PropertyStatusIcon.PropRetailOldSoldMore:
                    return Resource.Drawable.map_pin_proretailoldsoldmore;


                case PropertyStatusIcon.PropRetailPending:
                    return Resource.Drawable.map_pin_proretailpending;
                case PropertyStatusIcon.PropRetailPendingBackup:
                    return Resource.Drawable.map_pin_proretailpendingbackup;
                case PropertyStatusIcon.PropRetailPendingContingent:
                    return Resource.Drawable.map_pin_proretailpendingcontingent;
                case PropertyStatusIcon.PropRetailPendingDue:
                    return Resource.Drawable.map_pin_proretailpendingdue;


                case PropertyStatusIcon.SoldActive:
                    return Resource.Drawable.map_pin_soldactive;
                case PropertyStatusIcon.SoldPending:
                    return Resource.Drawable.map_pin_soldpending;
                case PropertyStatusIcon.SoldSold:
                    return Resource.Drawable.map_pin_soldsold;

                case PropertyStatusIcon.Taken:
                    return Resource.Drawable.map_pin_taken;

                case PropertyStatusIcon.WithdrawnCanceled:
                    return Resource.Drawable.map_pin_withdrawncanceled;

                default:
                    return Resource.Drawable.map_pin_propertyestimate;
            }
        }

        public static int ToMapIconResource(this PropertyGroup propertyGroup)
        {
            // Only three retail statuses have group-specific pins; e.g. a group with status
            // PropRetailPendingBackup gets map_pin_group, although a single property with that
            // status would get map_pin_proretailpendingbackup.
            switch (propertyGroup.PropertyStatusIcon)
            {
                case PropertyStatusIcon.PropRetailActive:
                    return Resource.Drawable.map_pin_groupproretailactive;

                case PropertyStatusIcon.PropRetailPending:
                    return Resource.Drawable.map_pin_groupproretailpending;

                case PropertyStatusIcon.PropRetailOldSold:
                    return Resource.Drawable.map_pin_groupproretailoldsold;

                default:
                    return Resource.Drawable.map_pin_group;
            }
        }

        public static int ToMapTextColorResourceId(this PropertyGroup propertyGroup)
        {
            // Pending retail statuses get rf_green and the other listed statuses get white; any
            // status not listed also falls to rf_green, so white appears only for the listed set.
            switch (propertyGroup.PropertyStatusIcon)
            {
                case PropertyStatusIcon.ComingSoon:
                case PropertyStatusIcon.Expired:
                case PropertyStatusIcon.Leased:
                case PropertyStatusIcon.PendingContingent:
                case PropertyStatusIcon.SoldActive:
                case PropertyStatusIcon.SoldPending:
                case PropertyStatusIcon.SoldSold:
                case PropertyStatusIcon.Taken:
                case PropertyStatusIcon.WithdrawnCanceled:
                case PropertyStatusIcon.PropRetailActive:
                case PropertyStatusIcon.PropRetailBuyerAgentSideDeal:
                case PropertyStatusIcon.PropRetailNew:
                case PropertyStatusIcon.PropRetailOldLeased:
                case PropertyStatusIcon.PropRetailOldSold:
                case PropertyStatusIcon.PropRetailOldSoldByListingAgent:
                case PropertyStatusIcon.PropRetailOldSoldFower:
                case PropertyStatusIcon.PropRetailOldSoldMore:
                case PropertyStatusIcon.PropRetailUnknown:
                    return Resource.Color.white;

                case PropertyStatusIcon.PropRetailPending:
                case PropertyStatusIcon.PropRetailPendingBackup:
                case PropertyStatusIcon.PropRetailPendingContingent:
                case PropertyStatusIcon.PropRetailPendingDue:
                    return Resource.Color.rf_green;

                default:
                    return Resource.Color.rf_green;
            }
        }

        /// <summary>
        /// Builds the descriptor straight from the drawable resource, without MapIconFactory or
        /// transparency.
        /// </summary>
        public static BitmapDescriptor ToMapBitmapDescriptor(this PropertySearchResultView property, bool isOffMarketEstimate) => BitmapDescriptorFactory.FromResource(property.ToMapIconResource(isOffMarketEstimate));

        public static int ToMapIconResource(this TrafficCountLevel level)
        {
            // Any level without a case falls to the na pin.
            switch (level)
            {
                case TrafficCountLevel.High:
                    return Resource.Drawable.map_pin_trafficcount_high;
                case TrafficCountLevel.AboveAverage:
                    return Resource.Drawable.map_pin_trafficcount_aboveaverage;
                case TrafficCountLevel.BelowAverage:
                    return Resource.Drawable.map_pin_trafficcount_belowaverage;
                case TrafficCountLevel.NonQualifyingRoad:
                    return Resource.Drawable.map_pin_trafficcount_nonqualifyingroad;
                case TrafficCountLevel.Low:
                    return Resource.Drawable.map_pin_trafficcount_low;
                default:
                    return Resource.Drawable.map_pin_trafficcount_na;
            }
        }

        /// <summary>
        /// Mirrors ToMapIconResource for traffic levels, using the large drawable set and the same
        /// na fallback.
        /// </summary>
        public static int ToLargeMapIconResource(this TrafficCountLevel level)
        {
            switch (level)
            {
                case TrafficCountLevel.High:
                    return Resource.Drawable.map_pin_trafficcount_lrg_high;
                case TrafficCountLevel.AboveAverage:
                    return Resource.Drawable.map_pin_trafficcount_lrg_aboveaverage;
                case TrafficCountLevel.BelowAverage:
                    return Resource.Drawable.map_pin_trafficcount_lrg_belowaverage;
                case TrafficCountLevel.NonQualifyingRoad:
                    return Resource.Drawable.map_pin_trafficcount_lrg_nonqualifyingroad;
                case TrafficCountLevel.Low:
                    return Resource.Drawable.map_pin_trafficcount_lrg_low;
                default:
                    return Resource.Drawable.map_pin_trafficcount_lrg_na;
            }
        }
    }
}
