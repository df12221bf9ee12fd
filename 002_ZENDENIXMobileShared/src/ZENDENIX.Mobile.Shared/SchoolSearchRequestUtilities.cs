/*
 * Builds school search requests from a point and radius, from polygons or a rectangle, from a
 * place id, or from a saved SearchCriteriaId. New searches return a SchoolSearchInputModel that
 * carries default criteria, the Schools search type and a sort restored from settings. Known
 * searches return a SchoolSearchCriteriaModel that keeps the given id and sets SearchType to null.
 * When no radius is passed, circle searches use AuthContext.Settings.SearchRadiusInMiles. The
 * HashCode extension folds an input model's place, area, paging and sorting into one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Shared
{
    public static class SchoolSearchRequestUtilities
    {
        /// <summary>
        /// Only the SearchCriteriaId is taken from criteria, and it is read with .Value, so
        /// criteria must be non-null and its id must have a value. The circle uses the settings
        /// radius because none is passed.
        /// </summary>
        public static SchoolSearchCriteriaModel GetRequestForGeometry(GeoPointModel center, SchoolSearchCriteriaModel criteria = null)
        {
            return ForKnownSearch(center, criteria.SearchCriteriaId.Value);
        }

        /// <summary>
        /// This is the polygon counterpart of the point overload. It has the same precondition that
        /// criteria carries a SearchCriteriaId value.
        /// </summary>
        public static SchoolSearchCriteriaModel GetRequestForGeometry(List<GeoPolygonModel> polygons, SchoolSearchCriteriaModel criteria = null)
        {
            return ForKnownSearch(polygons, criteria.SearchCriteriaId.Value);
        }

        /// <summary>
        /// This version of the search request will do a search along with sort,
        /// ties request in with cache for future sort/paging requests
        /// Request will not have an unknown criteriatype like each page of results would do
        /// </summary>
        public static SchoolSearchInputModel ForNearbySearch(GeoPointModel location, decimal? radiusInMiles = null)
        {
            SchoolSearchInputModel request = new SchoolSearchInputModel();
            // The search area is attached first. The criteria are assigned next because
            // SetDefaultSort writes into request.UserEnteredCriteria.Sorting, and that would fail
            // if the criteria were still unset.
            ForNearbySearch(request, location, radiusInMiles);
            request.UserEnteredCriteria = SchoolSearchCriteriaUtilities.Default();
            request.UserEnteredCriteria.SearchType = SearchType.Schools;
            SetDefaultSort(request);
            return request;
        }

        /// <summary>
        /// This overload mutates the given request and returns the same instance. It replaces any
        /// existing CustomSearchArea with one circle and leaves UserEnteredCriteria untouched.
        /// </summary>
        public static SchoolSearchInputModel ForNearbySearch(SchoolSearchInputModel request, GeoPointModel location, decimal? radiusInMiles = null)
        {
            radiusInMiles ??= AuthContext.Settings.SearchRadiusInMiles;
            request.CustomSearchArea = new SearchAreaModel();
            request.CustomSearchArea.SearchAreaType = SearchAreaType.AdHocArea;
            request.CustomSearchArea.AddressDetails = new List<AddressDetailModel>();
            AddressDetailModel existingInfo = new AddressDetailModel();
            existingInfo.AddressType = AddressType.UserDefinedCircle;
            existingInfo.AddressDetailAddressType = AddressType.UserDefinedCircle;
            existingInfo.AddressDetailCentroid = location;
            // Convert.ToDecimal unwraps the nullable radius. After the fallback above, the value
            // is either the caller's radius or the settings radius.
            existingInfo.RadiusInMiles = Convert.ToDecimal(radiusInMiles);
            request.CustomSearchArea.AddressDetails.Add(existingInfo);
            return request;
        }

        /// <summary>
        /// This version of the search request will do a search along with sort,
        /// ties request in with cache for future sort/paging requests
        /// Request will not have an unknown criteriatype like each page of results would do
        /// </summary>
        public static SchoolSearchInputModel ForSearchByPlace(string originalQuery, int placeId)
        {
            SchoolSearchInputModel request = new SchoolSearchInputModel();
            // The same steps apply as in ForNearbySearch, except that the place id and query are
            // set in place of a custom search area.
            ForSearchByPlace(request, originalQuery, placeId);
            request.UserEnteredCriteria = SchoolSearchCriteriaUtilities.Default();
            request.UserEnteredCriteria.SearchType = SearchType.Schools;
            SetDefaultSort(request);
            return request;
        }

        /// <summary>
        /// Only PlaceId and OriginalQuery are written, and any search area already on the request
        /// is kept.
        /// </summary>
        public static SchoolSearchInputModel ForSearchByPlace(SchoolSearchInputModel request, string originalQuery, int placeId)
        {
            request.PlaceId = placeId;
            request.OriginalQuery = originalQuery;
            return request;
        }

        public static SchoolSearchInputModel ForSearchByRectangle(GeoRectangleModel rectangle)
        {
            // FromRectangle turns the rectangle into a single polygon, so the area is described
            // the same way as in a polygon search.
            var polygons = new List<GeoPolygonModel> {
                rectangle.FromRectangle()
            };

            SchoolSearchInputModel request = new SchoolSearchInputModel();
            request.UserEnteredCriteria = SchoolSearchCriteriaUtilities.Default();
            request.UserEnteredCriteria.SearchType = SearchType.Schools;
            SetDefaultSort(request);

            SearchAreaModel newArea = new SearchAreaModel();
            newArea.SearchAreaType = SearchAreaType.AdHocArea;
            newArea.AddressDetails = new List<AddressDetailModel>();
            AddressDetailModel existingInfo = new AddressDetailModel();
            existingInfo.AddressType = AddressType.UserDefinedPolygons;
            existingInfo.AddressDetailAddressType = AddressType.UserDefinedPolygons;
            existingInfo.ShownPolygons = new List<GeoPolygonModel>();
            existingInfo.ShownPolygons.AddRange(polygons);
            newArea.AddressDetails.Add(existingInfo);
            // Unlike ForNearbySearch, this area goes into UserEnteredCriteria.SearchArea and not
            // into CustomSearchArea. HashCode therefore sees it only through UserEnteredCriteria's
            // own hash.
            request.UserEnteredCriteria.SearchArea = newArea;

            return request;
        }

        /// <summary>
        /// This version of the search request will apply the sort and do no search.
        /// Request will have a known criteriatype.
        /// </summary>
        public static SchoolSearchCriteriaModel ForKnownSearch(long searchCriteriaId)
        {
            // These criteria carry only the saved id. CriteriaType and SearchType are cleared and
            // no search area is attached.
            SchoolSearchCriteriaModel request = SchoolSearchCriteriaUtilities.Default();
            request.SearchCriteriaId = searchCriteriaId;
            request.CriteriaType = null;
            request.SearchType = null;
            return request;
        }

        public static SchoolSearchCriteriaModel ForKnownSearch(GeoRectangleModel rectangle, long? searchCriteriaId)
        {
            // The rectangle is converted to a polygon and passed on to the list overload.
            return ForKnownSearch(rectangle.FromRectangle(), searchCriteriaId);
        }

        public static SchoolSearchCriteriaModel ForKnownSearch(GeoPolygonModel polygon, long? searchCriteriaId)
        {
            return ForKnownSearch(new List<GeoPolygonModel> { polygon }, searchCriteriaId);
        }

        /// <summary>
        /// This builds the same circle as ForNearbySearch, but on criteria that keep the given id.
        /// CriteriaType is left as Default() sets it, whereas ForKnownSearch(long) clears it.
        /// </summary>
        public static SchoolSearchCriteriaModel ForKnownSearch(GeoPointModel location, long searchCriteriaId, decimal? radiusInMiles = null)
        {
            radiusInMiles ??= AuthContext.Settings.SearchRadiusInMiles;
            SchoolSearchCriteriaModel request = SchoolSearchCriteriaUtilities.Default();
            SearchAreaModel newArea = new SearchAreaModel();
            newArea.SearchAreaType = SearchAreaType.AdHocArea;
            newArea.AddressDetails = new List<AddressDetailModel>();
            AddressDetailModel existingInfo = new AddressDetailModel();
            existingInfo.AddressType = AddressType.UserDefinedCircle;
            existingInfo.AddressDetailAddressType = AddressType.UserDefinedCircle;
            existingInfo.AddressDetailCentroid = location;
            existingInfo.RadiusInMiles = Convert.ToDecimal(radiusInMiles);
            newArea.AddressDetails.Add(existingInfo);
            request.SearchType = null;
            request.SearchArea = newArea;
            request.SearchCriteriaId = searchCriteriaId;
            return request;
        }

        public static SchoolSearchCriteriaModel ForKnownSearch(List<GeoPolygonModel> polygons, long? searchCriteriaId)
        {
            SchoolSearchCriteriaModel request = SchoolSearchCriteriaUtilities.Default();
            SearchAreaModel newArea = new SearchAreaModel();
            newArea.SearchAreaType = SearchAreaType.AdHocArea;
            newArea.AddressDetails = new List<AddressDetailModel>();
            AddressDetailModel existingInfo = new AddressDetailModel();
            existingInfo.AddressType = AddressType.UserDefinedPolygons;
            existingInfo.AddressDetailAddressType = AddressType.UserDefinedPolygons;
            existingInfo.ShownPolygons = new List<GeoPolygonModel>();
            // AddRange copies the caller's polygons into a new list, so later changes to the
            // caller's list do not reach the request. A null list throws ArgumentNullException.
            existingInfo.ShownPolygons.AddRange(polygons);
            newArea.AddressDetails.Add(existingInfo);
            // SearchType is cleared here as well, so a known search does not repeat the Schools
            // type that new searches set.
            request.SearchType = null;
            request.SearchArea = newArea;
            request.SearchCriteriaId = searchCriteriaId;
            return request;
        }

        /// <summary>
        /// The stored value is read as "column|direction". For example, "3|1" gives
        /// CurrentSortColumnId 3 and a direction cast from 1. A missing or empty value leaves the
        /// sorting from Default() in place. A value without '|' or with non-numeric parts throws.
        /// </summary>
        private static void SetDefaultSort(SchoolSearchInputModel request)
        {
            ISettingsService settings = ServiceLocator.Get<ISettingsService>();
            var key = "search-Residential-AllSchools";
            var sortInfo = settings.Get<string>(key);
            if (!string.IsNullOrEmpty(sortInfo))
            {
                var sortInfoItems = sortInfo.Split('|');
                request.UserEnteredCriteria.Sorting = new SortingModel()
                {
                    CurrentSortColumnId = Convert.ToInt32(sortInfoItems[0]),
                    CurrentSortDirection = (SortDirection)Convert.ToInt32(sortInfoItems[1])
                };
            }
        }

        /// <summary>
        /// Starting at 17, each present field multiplies the running value by 23 and adds that
        /// field's hash, so field order affects the result. With only PlaceId 5 set, the result is
        /// 17 * 23 + 5 = 396.
        /// </summary>
        public static int HashCode(this SchoolSearchInputModel model)
        {
            // The unchecked block lets the repeated multiplication wrap around on overflow instead
            // of throwing.
            unchecked
            {
                int hash = 17; //ODD PRIME applied below
                if (model.PlaceId != null)
                {
                    hash = (hash * 23) + model.PlaceId.GetHashCode();
                }
                if (model.CustomSearchArea != null)
                {
                    hash = (hash * 23) + model.CustomSearchArea.SearchAreaType.GetHashCode();
                    // Only the first address detail is hashed, and its centroid is dereferenced.
                    // An area built by ForNearbySearch has its centroid set to the given location,
                    // so it meets this condition.
                    if (model.CustomSearchArea.AddressDetails != null && model.CustomSearchArea.AddressDetails.Count > 0)
                    {
                        hash = (hash * 23) + model.CustomSearchArea.AddressDetails.First().AddressDetailCentroid.Latitude.GetHashCode();
                        hash = (hash * 23) + model.CustomSearchArea.AddressDetails.First().AddressDetailCentroid.Longitude.GetHashCode();
                        hash = (hash * 23) + model.CustomSearchArea.AddressDetails.First().RadiusInMiles.GetHashCode();
                    }
                }
                if (model.UserEnteredCriteria != null)
                {
                    // Paging and Sorting are each hashed when present. UserEnteredCriteria's own
                    // hash is then added on top of them.
                    if (model.UserEnteredCriteria.Paging != null)
                    {
                        hash = (hash * 23) + model.UserEnteredCriteria.Paging.GetHashCode();
                    }
                    if (model.UserEnteredCriteria.Sorting != null)
                    {
                        hash = (hash * 23) + model.UserEnteredCriteria.Sorting.GetHashCode();
                    }
                    hash = (hash * 23) + model.UserEnteredCriteria.GetHashCode();
                }
                return hash;
            }
        }
    }
}
