/*
 * Holds the state of a property search screen. This includes the current paged response, the
 * filter and sort settings, the sticky and surrounding results, map and traffic flags, and an
 * optional report configuration. ExecuteSearchAsync runs a search and passes the result to Update.
 * Every Update overload except the criteria-only one ends in the overload that takes a
 * PropertySearchResponseView, so that one place replaces the response, carries a drawn search area
 * forward and sets report flags on properties. UpdateOffMarket and UpdateReportPropertyChanged
 * keep the report selection flags on result and surrounding properties in step with
 * ReportConfig.State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments {
    public class PropertyResultsFragmentBundle : ListFragmentBundleBase {
        /// <summary>
        /// Starts with an empty filter bundle, an empty paged response and an empty sticky list.
        /// SurroundingProperties, ReportConfig and SubjectProperty stay null until a caller sets
        /// them.
        /// </summary>
        public PropertyResultsFragmentBundle() {
            FilterSortingBundle = new SearchFilterSortingBundle();
            SearchResponse = new PagingPropertySearchResponseView();
            StickyResults = new List<SearchResultView>();
        }

        /// <summary>
        /// The caller's args object is changed in place when off-market viewing is on. The response
        /// goes through Update, so the bundle state is replaced before the caller sees it.
        /// </summary>
        public async Task<PropertySearchResponseView> ExecuteSearchAsync(PropertySearchRequestArgs args, CancellationToken cancelToken = default(CancellationToken)) {
            if( ViewOffMarketProperties ) {
                args.IncludeSearchArea = false; // Hide comps so it's obvious user is changing the search
            }

            var response = await PropertySearchUtilities.SearchForPropertiesAsync( args, cancelToken );
            PropertySearchHelper.WarnIfTooManyResults( response );
            return Update( response );
        }

        /// <summary>
        /// A null criteria leaves everything unchanged. With preservePaging, the current response's
        /// paging is copied onto the new criteria first, so a criteria change keeps the user's
        /// page.
        /// </summary>
        public void Update(PropertySearchCriteriaModel criteria, bool preservePaging = false) {
            if( criteria != null ) {
                if (preservePaging) {
                    criteria.Paging = SearchResponse.Paging.ToPagingInputModel();
                }

                SearchResponse.Criteria = criteria;
            }
        }

        /// <summary>
        /// A null result becomes a null response, which the next Update returns without touching
        /// any state.
        /// </summary>
        public PropertySearchResponseView Update( CompPropertySearchViewModel result ) {
            var response = result != null ? new PropertySearchResponseView( result.Criteria, result ) : null;
            return Update( response );
        }

        /// <summary>
        /// A null response returns null with no state changed. The context only matters for
        /// deciding whether the search was drawn.
        /// </summary>
        public PropertySearchResponseView Update(PropertySearchResponseView response, PropertySearchContext context = null) {
            if( response != null ) {
                // UpdateFromSearchResponse rebuilds the filter bundle. On a buyer tour, the
                // earlier non-empty display name is written back so the rebuild cannot replace it.
                var preservedDisplayName = FilterSortingBundle.UserDisplayName;
                FilterSortingBundle = SearchFilterSortingBundle.UpdateFromSearchResponse( FilterSortingBundle, response );
                if( ReportConfig != null && ReportConfig.State.IsBuyerTour && !string.IsNullOrEmpty( preservedDisplayName ) ) {
                    FilterSortingBundle.UserDisplayName = preservedDisplayName;
                }

                // && binds tighter than ||, so this is (context marks a drawing request) or (the
                // criteria string contains "Drawn", case-sensitive).
                var pan = context != null && context.IsDrawingRequest || (response.Criteria.AsUnambiguousString != null && response.Criteria.AsUnambiguousString.IndexOf( "Drawn" ) > -1);
                // For a drawn search, a response with no search area takes the whole previous
                // area. One with an area but no polygons takes only the previous polygons.
                // Reaching the inner assignment implies the previous area exists, so the first
                // branch would have run if the new area were null.
                if( pan && response.Criteria.SearchArea == null &&  SearchResponse.Criteria.SearchArea != null) {
                    response.Criteria.SearchArea = SearchResponse.Criteria.SearchArea;
                } else {
                    if (pan && response.Criteria.SearchArea?.SearchAreaMapPolygons == null) {
                        if (SearchResponse.Criteria.SearchArea?.SearchAreaMapPolygons != null) {
                            response.Criteria.SearchArea.SearchAreaMapPolygons = SearchResponse.Criteria.SearchArea.SearchAreaMapPolygons;
                        }
                    }
                }

                // The response is wrapped in a new paged view rather than merged into the old one,
                // which drops the previous paging state.
                SearchResponse = new PagingPropertySearchResponseView( response );
                if( ReportConfig != null ) {
                    // Every property already in the report is marked selected. Incoming properties
                    // are selected only if their id appears in the report.
                    ReportConfig.State.Properties.ForEach( p => {
                        p.SubjectProperty = SubjectProperty;
                        // A property counts as a comp only in a comp analysis and only when it is
                        // not the subject. SubjectProperty is dereferenced only when
                        // IsCompAnalysis is true, so it must be set in that case.
                        p.IsCompAnalysis = ReportConfig.State.IsCompAnalysis && SubjectProperty.PropertyId != p.PropertyId;
                        p.IsBuyerTour = ReportConfig.State.IsBuyerTour;
                        p.IsSelectedForReport = true;
                    } );
                    if( response.Properties != null ) {
                        response.Properties.ForEach( p => {
                            p.SubjectProperty = SubjectProperty;
                            p.IsCompAnalysis = ReportConfig.State.IsCompAnalysis && SubjectProperty.PropertyId != p.PropertyId;
                            p.IsBuyerTour = ReportConfig.State.IsBuyerTour;
                            // The Contains over the projected ids scans the report list once for
                            // each result, so the cost is results times report entries.
                            p.IsSelectedForReport = ReportConfig.State.Properties.Select( a => a.PropertyId ).Contains( p.PropertyId );
                        } );
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// SurroundingProperties is replaced even with null. Flags are set only when both the list
        /// and ReportConfig are non-null.
        /// </summary>
        public void UpdateOffMarket(List<PropertySearchResultView> properties) {
            SurroundingProperties = properties;
            if (properties != null && ReportConfig != null) {
                properties.ForEach( p => {
                    p.SubjectProperty = SubjectProperty;
                    p.IsCompAnalysis = ReportConfig.State.IsCompAnalysis && SubjectProperty.PropertyId != p.PropertyId;
                    p.IsBuyerTour = ReportConfig.State.IsBuyerTour;
                    p.IsSelectedForReport = ReportConfig.State.Properties.Select( a => a.PropertyId ).Contains( p.PropertyId );
                } );
            }
        }

        /// <summary>
        /// The change goes into report state first. Then the selection flag is mirrored onto the
        /// first property with the same id in the results and in the surrounding list. ReportConfig
        /// and SearchResponse.Properties must be non-null here, but SurroundingProperties may be
        /// null.
        /// </summary>
        public void UpdateReportPropertyChanged(PropertySearchResultView property) {
            ReportConfig.State.UpdateProperty( property );

            var comp = SearchResponse.Properties.FirstOrDefault( p => p.PropertyId == property.PropertyId );
            if (comp != null) {
                comp.IsSelectedForReport = property.IsSelectedForReport;
            }

            comp = SurroundingProperties?.FirstOrDefault( p => p.PropertyId == property.PropertyId );
            if (comp != null) {
                comp.IsSelectedForReport = property.IsSelectedForReport;
            }
        }

        public Guid ContainerId { get; set; }
        public PropertySearchCriteriaModel OriginalSearchCriteria { get; set; }
        public PropertySearchRequestArgs OriginalSearchRequestArgs { get; set; }
        /// <summary>
        /// Read by ExecuteSearchAsync, which turns off IncludeSearchArea on the request args when
        /// this is true.
        /// </summary>
        public bool ViewOffMarketProperties { get; set; }

        public SearchFilterSortingBundle FilterSortingBundle { get; set; }
        public PagingPropertySearchResponseView SearchResponse { get; set; }
        public List<SearchResultView> StickyResults { get; set; }
        public List<PropertySearchResultView> SurroundingProperties { get; set; }
        public CompositeFragmentType SearchResultsView { get; set; }

        public PropertySearchResultView SelectedProperty { get; set; }
        public AmbientColumnDisplayMode AmbientColumnDisplay { get; set; }
        public Shared.Sdk.GeoPointModel CurrentLocation { get; set; }
        public bool ChangedLocation { get; set; }
        public bool ShowingMapActions { get; set; }
        public bool TrafficCountsEnabled { get; set; }
        public Shared.Sdk.TrafficPointViewModel SelectedTrafficPoint { get; set; }
        public List<Shared.Sdk.TrafficPointViewModel> TrafficPoints { get; set; }
        public bool IsCompSearch { get; set; }
        public PropertySearchResultView SubjectProperty { get; set; }
        /// <summary>
        /// When null, Update and UpdateOffMarket leave every property's report flags untouched.
        /// </summary>
        public ReportCreateFragmentBundle ReportConfig { get; set; }
    }
}
