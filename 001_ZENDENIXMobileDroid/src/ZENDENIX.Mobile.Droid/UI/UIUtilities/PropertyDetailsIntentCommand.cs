/*
 * Turns integration metadata into navigation to a property's details or reports screens. Execute
 * runs the lookup in a background task wrapped by the activity's WaitForTask, and one cancellation
 * source is shared by that wait call, Task.Run and the SDK requests. A positive property id
 * navigates straight away. Otherwise the metadata address is standardized against a location and
 * the code branches on the returned action. Navigation and the matches dialog are posted to the UI
 * thread through RunOnUi, and RedirectToPropertyDetails uses Metadata.Section to choose the
 * destination.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class PropertyDetailsIntentCommand : IIntegrationIntentCommand
    {
        /// <summary>
        /// Stores the metadata as given; a null value is accepted here, and Execute then returns
        /// without doing anything.
        /// </summary>
        public PropertyDetailsIntentCommand(PropertyDetailsIntegrationMetadata metadata)
        {
            Metadata = metadata;
        }

        public PropertyDetailsIntegrationMetadata Metadata { get; private set; }
        
        public void Execute()
        {
            if (Metadata == null)
            {
                return;
            }
            
            // The same source is handed to WaitForTask as cancellationTokenSource, and its token
            // goes to Task.Run and to both SDK calls below.
            CancellationTokenSource cts = new CancellationTokenSource();

            var activity = ApplicationContext.Activity;
            activity.WaitForTask(TaskActionsDroid.LogExceptions(
                Task.Run(async () =>
                {
                    // With a known positive PropertyId no address lookup happens; only the id,
                    // OrgId and ListingId are copied into the view, and no recent location is
                    // passed on.
                    if (Metadata.PropertyId > 0)
                    {
                        var property = new PropertySearchResultView
                        {
                            PropertyId = Metadata.PropertyId,
                            OrgId = Metadata.OrgId,
                            ListingId = Metadata.ListingId
                        };
                        
                        activity.RunOnUi((() =>
                        {
                            RedirectToPropertyDetails(property, Metadata.IsCompAnalysisReport);
                        }));
                    }
                    else
                    {
                        // When GetCurrentLocation(false) returns null, the signed-in user's
                        // centroid supplies the latitude and longitude sent with the address
                        // criteria.
                        GeoPointModel currentLocation = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;
                        PropertySearchCriteriaModel criteria = PropertySearchCriteriaBuilder.BuildForUserQuery(Metadata.Address);

                        var details = new PropertyAddressStandardizationInputModel { Criteria = criteria  };
                        PropertyAddressStandardizationResultModel result = await DataSdk.PropertySearches.StandardizeUserQueryAsync(currentLocation.Latitude, currentLocation.Longitude, details, cts.Token);

                        // The polygon update runs before the null check, so a null result from
                        // either step ends in the error warning.
                        result = PropertySearchCriteriaUtilities.UpdateSingleMatchSearchAreaPolygon(result);

                        if (result != null)
                        {
                            // A non-empty metadata OrgId wins. For example, metadata OrgId "" and
                            // result OrgId "A" gives "A".
                            string orgId = !string.IsNullOrEmpty(Metadata.OrgId) ? Metadata.OrgId : result.OrgId;
                            string listingId = Metadata.ListingId;

                            if (!string.IsNullOrEmpty(listingId))
                            {
                                // The listing lookup runs only when a listing id was given, the
                                // result has a PropertyId and the metadata had no OrgId. A
                                // non-empty OrgId returned by the lookup replaces the result's,
                                // while a null or empty response keeps it.
                                if (result.PropertyId.HasValue && string.IsNullOrEmpty(Metadata.OrgId))
                                {
                                    OrgIdViewModel orgIdModel = await DataSdk.Properties.GetOrgIdFromListingIdAsync(result.PropertyId.Value, listingId, cts.Token);

                                    if (!string.IsNullOrEmpty(orgIdModel?.OrgId))
                                    {
                                        orgId = orgIdModel.OrgId;
                                    }
                                }
                            }
                            
                            switch (result.Action)
                            {
                            case LocationStandardizationAction.ViewProperty:
                            {
                                // PropertyMode falls back to AuthContext.PropertyMode and
                                // ZipPlaceId to 0. The filled view is then opened with SingleMatch
                                // passed as the recent property location.
                                PropertySearchResultView property = await PropertySearchHelper.FillPropertyDetailsAsync(new PropertySearchResultView
                                {
                                    PropertyMode = result.SingleMatch.PropertyMode ?? AuthContext.PropertyMode,
                                    ZipPlaceId = result.ZipPlaceId ?? 0,
                                    PropertyId = result.PropertyId.Value,
                                    OrgId = orgId,
                                    ListingId = listingId
                                });
                                    
                                activity.RunOnUi((() =>
                                {
                                    RedirectToPropertyDetails(property, Metadata.IsCompAnalysisReport, result.SingleMatch);
                                }));
                                    
                                break;
                            }
                            
                            case LocationStandardizationAction.ViewSeveralMatches:
                                // ShowMatches posts its own work to the UI thread, so it is called
                                // directly from the background task.
                                ShowMatches(result);
                                break;
                            
                            // None and NoResults share one warning; any action not listed falls
                            // through the switch without a message.
                            case LocationStandardizationAction.None:
                            case LocationStandardizationAction.NoResults:
                                activity?.NotificationDialogBuilder().Warning("We were not able to find any property matches", Android.Widget.ToastLength.Short);
                                break;
                            }
                        }
                        else
                        {
                            activity?.NotificationDialogBuilder().Warning("Error retrieving property results", Android.Widget.ToastLength.Short);
                        }
                    }
                    
                }, cts.Token)),
                waitMessage: "Retrieving property...",
                errorMessage: "Error retrieving property results",
                cancellationTokenSource: cts);
        }

        /// <summary>
        /// In the MyReports section, a set PropertyReportType creates the report directly with no
        /// navigation. Without a report type, the report list opens with the property bundle and
        /// its mode. Every other section opens property details with the section to show and the
        /// optional recent location.
        /// </summary>
        private void RedirectToPropertyDetails(PropertySearchResultView property, bool isCompAnalysisReport, LocationModel recentPropertyLocation = null)
        {
            var context = NavigationContext.Default();

            if (Metadata.Section == PropertyDetailsEnums.Section.MyReports)
            {
                if (Metadata.PropertyReportType != null)
                {
                    ReportHelper.CreateReport(property, null, null, null, null, null, Metadata.PropertyReportType, Metadata.ReportEmail, isCompAnalysisReport);
                    
                    return;
                }

                context.Data.PutObject
                (
                    "zendenix:fragment_data",

                    new NoteReportListFragmentBundle
                    {
                        Property = property
                    }
                );
                context.Data.PutEnum("zendenix:property_mode", property.PropertyMode);
                
                NavigationHelper.Redirect<ReportListFragment>(context);
                
                return;
            }
            
            context.Data.PutObject
            (
                "zendenix:fragment_data",

                new PropertyDetailsFragmentBundle
                {
                    Property = property,
                    VisibleSection = Metadata.Section,
                    RecentPropertyLocation = recentPropertyLocation
                }
            );

            // Only this partner value adds a feature-notification request entry next to the
            // details bundle.
            if (Metadata.Partner == CommonEnums.IntegrationPartner.SentriLock)
            {
                context.Data.PutEnum("zendenix:feature_notification_request", DialogKey.SentriLockIntegration);
            }
            
            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        }
        
        /// <summary>
        /// Builds the disambiguation dialog on the UI thread from the result and the original
        /// address, with both stock buttons hidden. MaxWidth is 80% of the screen's X dimension, so
        /// an X of 1080 gives 864.
        /// </summary>
        private void ShowMatches(PropertyAddressStandardizationResultModel result)
        {
            ApplicationContext.Activity.RunOnUi((() =>
            {
                var dialogContent = new SearchDisambiguationDialog(ApplicationContext.Activity, result, Metadata.Address);

                NotificationArgs notificationArgs = new NotificationArgs
                {
                    MessageContentView = dialogContent.ContentView,
                    HideNegativeButton = true,
                    HidePositiveButton = true,
                    MaxWidth = Convert.ToInt32(ScreenHelper.GetDimensions().X * 0.8)
                };

                ApplicationContext.Activity.CustomDialogBuilder().Show(notificationArgs, dialogContent);
            }));
        }
    }
}
