/*
 * Static helpers for reports on Android. They bind report list rows and handle taps on those rows,
 * download and cache report PDFs before opening them, start the report creation flow, queue new
 * reports for polling, show status dialogs, and gather comparable and buyer tour property data.
 * PopulateRow keeps a view holder in the row's tag and wires its click handlers once. Each handler
 * reads the report from the view button's tag when clicked, so a recycled row acts on the report
 * it was last bound to. ViewReport, ShareReport and the retry button first go through
 * PromptForReportResubmitIfRequired, which stops the action for failed or missing documents and
 * offers a rerun instead. CreateReport fetches full property details when needed and then hands
 * off to RedirectToCreateReport, which builds the creation bundle and navigates.
 */
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;

namespace ZENDENIX.Mobile.Droid
{
    public static class ReportHelper
    {
        private static TimeSpan ReportDownloadTimeout = new TimeSpan(0, 0, 60);
        /// <summary>
        /// Intent extra key under which GenerateReportDialog stores the report when it starts
        /// SecureActivity.
        /// </summary>
        public const string EXTRA_REPORT_VIEW = "zendenix:report_view";
        /// <summary>
        /// Formatted with the report type name and the report id, e.g. type LongForm and id 42 give
        /// "report-LongForm-42.pdf". ViewReport uses this name to find a cached copy.
        /// </summary>
        private const string DefaultReportFileName = "report-{0}-{1}.pdf";

        /// <summary>
        /// Binds one report to a list row and returns its holder. The holder is built and its
        /// events are wired only the first time a given view is seen. Every later call only rebinds
        /// data and visibility.
        /// </summary>
        public static ReportViewHolder PopulateRow(View view, ReportBaseViewModel report, bool isRecent)
        {
            // The holder is wrapped in JavaObjectWrapper because view tags hold Java objects. A
            // null result means this view has not been bound before.
            var viewHolder = view.GetTag(Resource.Id.box_container).UnWrap<ReportViewHolder>();
            if (viewHolder == null)
            {
                viewHolder = new ReportViewHolder()
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.divider),
                    Address = view.FindViewById<Button>(Resource.Id.button8),
                    Icon = view.FindViewById<TextView>(Resource.Id.report_icon),
                    Type = view.FindViewById<TextView>(Resource.Id.report_description),
                    DateTime = view.FindViewById<TextView>(Resource.Id.report_created),
                    ViewButton = view.FindViewById<Button>(Resource.Id.report_view_button),
                    Status = view.FindViewById<TextView>(Resource.Id.report_status),
                    ShareButton = view.FindViewById<Button>(Resource.Id.shareButton),
                    RetryButton = view.FindViewById<Button>(Resource.Id.retryButton)
                };
                // The holder is stored before the events are wired, so the next PopulateRow call
                // on the same view takes the reuse path and adds no second set of handlers.
                view.SetTag(Resource.Id.box_container, JavaObjectWrapper<ReportViewHolder>.Create(viewHolder));
                // isRecent is captured by the handlers here, on first creation only. Later binds
                // of the same view with a different isRecent do not change what the view button's
                // handler does.
                SetupEvents(viewHolder, isRecent);
            }

            // Rebound on every call. The click handlers read this tag when clicked instead of
            // capturing the report, so a recycled row always acts on its current report.
            viewHolder.ViewButton.SetTag(Resource.Id.report_view_button, JavaObjectWrapper<ReportBaseViewModel>.Create(report));
            viewHolder.Icon.Text = ReportTypeUtilities.GetReportTypeIcon(report.ReportType);
            viewHolder.Type.Text = ReportTypeUtilities.GetReportDescription(report.ReportType);
            // View and Share are enabled only for Generated and Expired reports. In every other
            // status both buttons are disabled, even when visible.
            viewHolder.ViewButton.Enabled = viewHolder.ShareButton.Enabled = report.ReportStatus == ReportStatus.Generated || report.ReportStatus == ReportStatus.Expired;

            // While a report is queued, pending or generating, the status text replaces the view
            // button. Every other status, including the error states, shows the view button, whose
            // enabled state was set above.
            switch (report.ReportStatus)
            {
                case ReportStatus.Queued:
                case ReportStatus.Pending:
                case ReportStatus.Generating:
                    viewHolder.ViewButton.Visibility = ViewStates.Gone;
                    viewHolder.Status.Visibility = ViewStates.Visible;
                    break;
                default:
                    viewHolder.ViewButton.Visibility = ViewStates.Visible;
                    viewHolder.Status.Visibility = ViewStates.Gone;
                    break;
            }

            return viewHolder;
        }

        private static void SetupEvents(ReportViewHolder viewHolder, bool isRecent)
        {
            // The report is recorded in PermissionRequestData before the storage permission check.
            // ViewReport runs from this tap only when Check returns true.
            viewHolder.ViewButton.Click += (sender, e) =>
            {
                var report = viewHolder.ViewButton.GetTag(Resource.Id.report_view_button).UnWrap<ReportBaseViewModel>();
                PermissionRequestData.Report = report;
                if (PermissionHelper.Check(new[] { Android.Manifest.Permission.WriteExternalStorage }, PermissionRequestCodes.DownloadReport, Resource.String.ReportsStorageRationale, true))
                    ViewReport(report, () =>
                    {
                        // Recent activity analytics fire only for rows bound with isRecent, and
                        // only through ViewReport's post-download action, after the file has been
                        // obtained.
                        if (isRecent)
                        {
                            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent()
                            {
                                Action = "Recent Activity Viewed",
                                Attributes = new Dictionary<string, string>
                                {
                                    { "Type", "Report" },
                                    { "Source", "Recent Activity" }
                                }
                            }, true);
                        }
                    });
            };
            // The address button opens the report list for the report's property. Reports without
            // a PropertyId ignore the tap.
            viewHolder.Address.Click += (sender, e) =>
            {
                var report = viewHolder.ViewButton.GetTag(Resource.Id.report_view_button).UnWrap<ReportBaseViewModel>();
                if (report.PropertyId.HasValue)
                    ViewRecentReports(report.PropertyId.Value);
            };
            viewHolder.ShareButton.Click += (sender, e) =>
            {
                var report = viewHolder.ViewButton.GetTag(Resource.Id.report_view_button).UnWrap<ReportBaseViewModel>();
                // An empty ReportUrl means there is nothing to share, and the user gets the
                // offline warning toast instead.
                if (string.IsNullOrEmpty(report.ReportUrl))
                    ApplicationContext.Activity.NotificationDialogBuilder().Warning(ApplicationContext.Activity.Resources.GetString(Resource.String.WarningInternetOffline), ToastLength.Short);
                else
                {
                    var dialogBuilder = ApplicationContext.Activity.CustomDialogBuilder();
                    // The compliance notice appears on each share until the user picks "don't show
                    // again". Only DontShowAgainAction records the dialog as viewed, and Continue
                    // goes on to share.
                    if (!dialogBuilder.DialogViewed(DialogKey.SharingReports))
                    {
                        dialogBuilder.Show(new NotificationArgs
                        {
                            ImageResourceId = Resource.Mipmap.agreement,
                            Title = "Before sharing any reports online",
                            Message = "REALTORS should ensure compliance with MLS rules, license laws and NAR's IDX Display Rules.",
                            PositiveButtonText = "Continue",
                            PositiveAction = () => ShareReport(report),
                            DontShowAgainAction = () => dialogBuilder.AddDialogViewed(DialogKey.SharingReports)
                        });
                    }
                    else
                        ShareReport(report);
                }
            };
            // Retry does something only for the two error statuses handled by
            // PromptForReportResubmitIfRequired. For any other status the tap has no effect.
            viewHolder.RetryButton.Click += (sender, e) =>
            {
                var report = viewHolder.ViewButton.GetTag(Resource.Id.report_view_button).UnWrap<ReportBaseViewModel>();
                PromptForReportResubmitIfRequired(report);
            };
        }

        /// <summary>
        /// Entry point for creating a report from a property, search or area. When a property is
        /// given but not fully populated, its full search result is fetched by key first. A null
        /// property or a populated one goes straight to RedirectToCreateReport.
        /// </summary>
        public static void CreateReport(
            PropertySearchResultView property = null,
            string searchText = null,
            int? searchPlaceId = null,
            long? searchAreaId = null,
            long? searchCriteriaId = null,
            string source = null,
            ReportType? reportType = null,
            string reportEmail = null,
            bool isCompAnalysis = false,
            HomeFactsList homeFacts = null)
        {
            if (property != null && !property.IsPopulated)
            {
                var cts = new CancellationTokenSource();
                // WaitForTask shows the progress and error messages and gets the same token
                // source, so cancelling the wait also cancels the fetch.
                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    var key = new PropertyKeyInputModel
                    {
                        ZipPlaceId = property.ZipPlaceId,
                        PropertyId = property.PropertyId,
                        OrgId = property.OrgId,
                        ListingId = property.ListingId
                    };
                    var p = await DataSdk.PropertySearches.GetSearchResultByKeyAsync(key, AuthContext.PropertyMode, cts.Token);
                    // The fetch runs on a worker thread via Task.Run, so navigation is posted back
                    // to the UI thread.
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        RedirectToCreateReport(p.ToPropertySearchResultView(), searchText, searchPlaceId, searchAreaId, searchCriteriaId, source, reportType, reportEmail, isCompAnalysis, homeFacts);
                    });
                }, cts.Token).LogExceptions(), "Retrieving property details...", "Error retrieving property details", cancellationTokenSource: cts);
            }
            else
                RedirectToCreateReport(property, searchText, searchPlaceId, searchAreaId, searchCriteriaId, source, reportType, reportEmail, isCompAnalysis, homeFacts);
        }

        /// <summary>
        /// Builds the ReportConfigurationState for the creation flow. Delivery starts from the
        /// user's saved ReportDeliveryMethod, and the caller's options are applied on top before
        /// navigating.
        /// </summary>
        private static void RedirectToCreateReport(
            PropertySearchResultView property,
            string searchText = null,
            int? searchPlaceId = null,
            long? searchAreaId = null,
            long? searchCriteriaId = null,
            string source = null,
            ReportType? reportType = null,
            string reportEmail = null,
            bool isCompAnalysis = false,
            HomeFactsList homeFacts = null)
        {
            var nav = NavigationContext.Default();
            var fragmentData = new ReportCreateFragmentBundle
            {
                State = new ReportConfigurationState
                {
                    Property = property,
                    SearchText = searchText,
                    SearchPlaceId = searchPlaceId,
                    SearchAreaId = (int?)searchAreaId,
                    SearchCriteriaId = searchCriteriaId,
                    DefaultType = reportType,
                    Request = new ReportRequestInputModel
                    {
                        DeliveryMethod = AuthContext.Settings.ReportDeliveryMethod
                    }
                },
                Source = source
            };

            // A specific recipient email overrides the saved delivery method. The request then has
            // Email delivery with that one address as its only recipient.
            if (!string.IsNullOrEmpty(reportEmail))
            {
                fragmentData.State.Request.DeliveryRecipientEmails = new List<string> { reportEmail };
                fragmentData.State.Request.DeliveryMethod = ReportDeliveryMethod.Email;
            }
            // Comp analysis preselects that report type and carries any home facts into the comp
            // analysis state.
            if (isCompAnalysis)
            {
                fragmentData.State.SelectedType = ReportTypeView.CompAnalysis();
                fragmentData.State.CompAnalysis = new ReportConfigurationCompAnalysisState
                {
                    HomeFacts = homeFacts
                };
            }

            nav.Data.PutObject(NavigationExtras.FRAGMENT_BUNDLE, fragmentData);
            // The property's own mode is used when a property is present. Otherwise the current
            // AuthContext mode is used.
            nav.Data.PutEnum(NavigationExtras.PROPERTY_MODE, property != null ? property.PropertyMode : AuthContext.PropertyMode);

            // With home facts the flow starts by confirming them. Without them the user picks a
            // report type first.
            if (homeFacts == null)
                NavigationHelper.Redirect<ReportCreateTypeFragment>(nav);
            else
                NavigationHelper.Redirect<ConfirmHomeFactsFragment>(nav);
        }

        /// <summary>
        /// School overload. It preselects a School Report type built here, so the flow skips type
        /// selection and opens the configuration fragment directly.
        /// </summary>
        public static void CreateReport(SchoolViewModel school, string source = null)
        {
            var nav = NavigationContext.Default();
            var fragmentData = new ReportCreateFragmentBundle
            {
                State = new ReportConfigurationState
                {
                    SelectedType = new ReportTypeView {
                        Abbreviation = "Sc",
                        ReportType = ReportType.ResidentialSchoolReport,
                        Name = "School Report",
                        Description = "The School Report summarizes student population, testing outcomes and community information about a public or private school.",
                        SamplePageCount = 6
                    },
                    SelectedSchool = school,
                    Request = new ReportRequestInputModel
                    {
                        DeliveryMethod = AuthContext.Settings.ReportDeliveryMethod
                    }
                },
                Source = source
            };

            nav.Data.PutObject(NavigationExtras.FRAGMENT_BUNDLE, fragmentData);
            NavigationHelper.Redirect<ReportCreateConfigFragment>(nav);
        }

        /// <summary>
        /// Maps a report type to its promo image resource. Any type without its own case, including
        /// residential property report types not listed, falls back to the phr image.
        /// </summary>
        public static int GetReportTypePromoImage(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.ResidentialBuyerTourReport:
                    return Resource.Mipmap.btg;
                case ReportType.CommercialWithZoning:
                    return Resource.Mipmap.cpr;
                case ReportType.CommutePlanner:
                    return Resource.Mipmap.cmr;
                case ReportType.ResidentialSellersReport:
                    return Resource.Mipmap.ca;
                case ReportType.HomeValuation:
                    return Resource.Mipmap.ahvr;
                case ReportType.LongForm:
                    return Resource.Mipmap.phrlf;
                case ReportType.NeighborhoodBoundaries:
                    return Resource.Mipmap.phrnb;
                case ReportType.ResidentialSchoolReport:
                    return Resource.Mipmap.sr;
                case ReportType.AreaCommunity:
                    return Resource.Mipmap.areacomm;
                case ReportType.AreaDemographic:
                    return Resource.Mipmap.areademo;
                case ReportType.AreaMarket:
                    return Resource.Mipmap.areamarket;
                default:
                    return Resource.Mipmap.phr;
            }
        }

        /// <summary>
        /// Fetches the property by id alone, in the current AuthContext mode, behind a cancellable
        /// wait dialog. It then opens the report list for that property on the UI thread.
        /// </summary>
        public static void ViewRecentReports(int propertyId)
        {
            var cts = new CancellationTokenSource();
            ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
            {
                var key = new PropertyKeyInputModel
                {
                    PropertyId = propertyId
                };
                var result = await DataSdk.PropertySearches.GetSearchResultByKeyAsync(key, AuthContext.PropertyMode, cts.Token);
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    var nav = NavigationContext.Default();
                    nav.Data.PutObject(NavigationExtras.FRAGMENT_BUNDLE, new NoteReportListFragmentBundle
                    {
                        Property = result.ToPropertySearchResultView()
                    });
                    NavigationHelper.Redirect<ReportListFragment>(nav);
                });
            }, cts.Token).LogExceptions(), "Retrieving property details...", "Error retrieving property details", cancellationTokenSource: cts);
        }

        /// <summary>
        /// Opens a report PDF. Error statuses are diverted to the resubmit prompt. Otherwise a
        /// cached file named from the report type and id is used when present, and the report is
        /// downloaded into the file cache directory when not.
        /// </summary>
        public static void ViewReport(ReportBaseViewModel report, Action postDownloadAction = null)
        {
            if (PromptForReportResubmitIfRequired(report)) return;

            var reportUrl = report.ReportUrl.ToExternalUrl();
            Java.IO.File file = null;
            // The name depends only on type and id, so any later view of the same report reuses
            // the file written by the first download.
            var fileName = string.Format(DefaultReportFileName, report.ReportType.ToString(), report.ReportId);
            file = ContentHelper.GetFile(DirectoryCatalog.Current.FileCacheDirectory, fileName);

            // No cached copy. Download the PDF with the authenticated service, behind a
            // cancellable wait dialog that shares the token.
            if (!file.Exists())
            {
                var cts = new CancellationTokenSource();
                var activity = ApplicationContext.Activity;
                activity.WaitForTask(Task.Run(async () =>
                {
                    var rawData = await DataService.Auth.GetBytesAsync(reportUrl, Shared.CommonEnums.HttpAcceptValue.Pdf, cts.Token);
                    // A null or empty response writes no file and shows an error toast, and
                    // neither the post-download action nor LaunchReport runs.
                    if (rawData != null && rawData.Any())
                    {
                        file = ContentHelper.GetNewFileFromBytes(DirectoryCatalog.Current.FileCacheDirectory, fileName, rawData);
                        // Back on the UI thread, the post-download action runs only if the new
                        // file really exists, while LaunchReport is called either way.
                        activity.RunOnUi(() =>
                        {
                            if (file != null && file.Exists() && postDownloadAction != null)
                                postDownloadAction();
                            LaunchReport(file, reportUrl);
                        });
                    }
                    else
                        TaskActionsDroid.ToastError("Downloading the report failed");
                }, cts.Token).LogExceptions(), "Downloading report...", "Downloading the report failed", cancellationTokenSource: cts);
            }
            else
            {
                // Cached path. The file opens at once and the post-download action runs without
                // the existence check used after a download.
                LaunchReport(file.AbsoluteFile, reportUrl);
                postDownloadAction?.Invoke();
            }
        }

        /// <summary>
        /// True for the statuses ViewReport acts on: Generated and Expired are opened, and the two
        /// error statuses get the resubmit prompt. Any other status returns false.
        /// </summary>
        public static bool CanHandleReportStatus(ReportStatus status)
        {
            switch (status)
            {
                case ReportStatus.Generated:
                case ReportStatus.Expired:
                case ReportStatus.ErrorOccurredWhileGenerating:
                case ReportStatus.ReportDocumentNoLongerExists:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Opens the local PDF with ContentHelper. When the system throws
        /// TransactionTooLargeException, it falls back to an ACTION_VIEW intent for the remote
        /// report URL. Other exceptions are not caught here.
        /// </summary>
        private static void LaunchReport(Java.IO.File file, string reportUrl)
        {
            try
            {
                ContentHelper.OpenFile(file, "No PDF viewer was found.  Unable to view report.");
            }
            catch (Android.OS.TransactionTooLargeException)
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(reportUrl));
                ApplicationContext.Activity.StartActivity(intent);
            }
        }

        /// <summary>
        /// Shares the report's external URL as plain text through a chooser. The analytics event is
        /// sent once the chooser is launched, whether or not the user completes the share.
        /// </summary>
        private static void ShareReport(ReportBaseViewModel report)
        {
            if (PromptForReportResubmitIfRequired(report)) return;

            var intent = new Intent(Intent.ActionSend);
            intent.AddCategory(Intent.CategoryDefault);
            intent.PutExtra(Intent.ExtraText, report.ReportUrl.ToExternalUrl());
            intent.SetType("text/plain");
            ApplicationContext.Activity.TryLaunchIntent(Intent.CreateChooser(intent, "Share report via"));
            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent()
            {
                Action = "ZENDENIX Content Shared",
                Attributes = new Dictionary<string, string>
                {
                    { "Share Type", "Reports" },
                    { "Report Type", report.ReportType.ToString() }
                }
            }, true);
        }

        /// <summary>
        /// Returns true when the caller must stop because a resubmit prompt was shown instead. Only
        /// ErrorOccurredWhileGenerating and ReportDocumentNoLongerExists do this, each with its own
        /// message.
        /// </summary>
        private static bool PromptForReportResubmitIfRequired(ReportBaseViewModel report)
        {
            switch (report.ReportStatus)
            {
                case ReportStatus.ErrorOccurredWhileGenerating:
                    PromptForReportResubmit("This report failed during generation. Please try again.", report);
                    return true;
                case ReportStatus.ReportDocumentNoLongerExists:
                    PromptForReportResubmit("This report file no longer exists. Please resubmit.", report);
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Shows a confirmation dialog. On Resubmit it asks the server to rerun the report behind a
        /// cancellable wait dialog.
        /// </summary>
        private static void PromptForReportResubmit(string message, ReportBaseViewModel report)
        {
            // Created when the dialog is shown and shared by the rerun task and its wait dialog,
            // so cancelling the wait cancels the request.
            var cts = new CancellationTokenSource();

            ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs
            {
                Title = "Resubmit report",
                Message = message,
                PositiveButtonText = "Resubmit",
                PositiveAction = () => ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    await DataSdk.Reports.RerunPropertyReportTypesReportAsync(report.ReportId, cts.Token);
                    // Set only after the rerun call returns without throwing. From then on the
                    // report no longer matches the error cases above, and a row bound from it
                    // shows the status text instead of the view button.
                    report.ReportStatus = ReportStatus.Pending;
                }, cts.Token).LogExceptions(), "Resubmitting report...", "Unable to resubmit report", cancellationTokenSource: cts)
            });
        }

        /// <summary>
        /// Adds a newly requested report, with its property or school, to
        /// ReportPollingService.Reports as a summary holding only type and id.
        /// </summary>
        public static void AddToQueue(
            PropertySearchResultView property,
            SchoolViewModel school,
            ReportType reportType,
            long reportId)
        {
            var report = new ReportStatusSummary(property, school)
            {
                Report = new ReportBaseViewModel
                {
                    ReportType = reportType,
                    ReportId = reportId
                }
            };
            ReportPollingService.Reports.Add(report);
            // The service is started only when it is not running. Otherwise only the list entry is
            // added.
            if (!ReportPollingService.IsRunning)
                ApplicationContext.Activity.StartService(new Intent(ApplicationContext.Activity, typeof(ReportPollingService)));
        }

        /// <summary>
        /// Event-handler-shaped entry point. It shows the result dialog for the changed report.
        /// </summary>
        public static void ReportStatusChanged(object sender, ReportStatusSummary report)
        {
            GenerateReportDialog(report);
        }

        private static string GetReportNotificationDescription(ReportStatusSummary report)
        {
            return "A " + ReportTypeUtilities.GetReportDescription(report.Report.ReportType) + " " + GetReportStatus(report.Report.ReportStatus);
        }

        private static string GetReportStatus(ReportStatus status)
        {
            switch (status)
            {
                case ReportStatus.Expired:
                case ReportStatus.Delivered:
                case ReportStatus.Generated:
                case ReportStatus.Emailed:
                    return "is ready to view.";
                default:
                    return "is not available.  Please try again.";
            }
        }

        /// <summary>
        /// Shows the outcome dialog for a finished report. It expires report caches and publishes a
        /// ReportsChanged refresh first, so report lists reload whatever the outcome.
        /// </summary>
        public static void GenerateReportDialog(ReportStatusSummary reportStatus)
        {
            var isPropertyReport = reportStatus.Report.ReportType.IsPropertyReportType();
            var isGeographyReport = reportStatus.Report.ReportType.IsGeographyReportType();
            var isSchoolReport = reportStatus.Report.ReportType == ReportType.ResidentialSchoolReport;
            ReportUtilities.ExpireCaches();
            ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(new object(), CommonEnums.RefreshType.ReportsChanged));

            var reportContent = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.report_dialog_content, null);
            var address = reportContent.FindViewById<TextView>(Android.Resource.Id.Text1);
            // The first line shows the full address for property reports or the school name for
            // school reports. Other types, such as geography reports, get an empty string, and the
            // line is then hidden.
            address.Text = isPropertyReport ? AddressUtilities.FullAddress(reportStatus.Property) : isSchoolReport ? reportStatus.School.SchoolName : "";
            address.Visibility = address.Text.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            reportContent.FindViewById<TextView>(Android.Resource.Id.Text2).Text = ReportTypeUtilities.GetReportDescription(reportStatus.Report.ReportType);
            // Ready statuses (Generated, Delivered, Expired, Emailed) offer to open the report.
            // Any other status gets the not-processed dialog with a Try Again option.
            switch (reportStatus.Report.ReportStatus)
            {
                case ReportStatus.Generated:
                case ReportStatus.Delivered:
                case ReportStatus.Expired:
                case ReportStatus.Emailed:
                    ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs()
                    {
                        TitleResourceId = Resource.String.ReportProcessedTitle,
                        PositiveButtonText = "Download Now",
                        NegativeButtonText = "OK, I'll view it later",
                        PositiveAction = () =>
                        {
                            // The report travels to SecureActivity as an intent extra under
                            // EXTRA_REPORT_VIEW. NewTask is set on the intent before it starts.
                            var intent = new Intent(ApplicationContext.Activity, typeof(SecureActivity));
                            intent.PutObject(EXTRA_REPORT_VIEW, reportStatus.Report);
                            intent.SetFlags(ActivityFlags.NewTask);
                            ApplicationContext.Activity.StartActivity(intent);
                        },
                        MessageContentView = reportContent
                    });
                    break;
                default:
                    ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs()
                    {
                        TitleResourceId = Resource.String.ReportNotProcessedTitle,
                        PositiveButtonText = "Try Again",
                        NegativeButtonText = "OK",
                        PositiveAction = () =>
                        {
                            // Try Again restarts creation from the stored property for both
                            // property and geography reports, and from the school for school
                            // reports. Other report types do nothing.
                            if (isPropertyReport || isGeographyReport)
                                CreateReport(reportStatus.Property, source: "Report failed dialog");
                            else if (isSchoolReport)
                                CreateReport(reportStatus.School, source: "Report failed dialog");
                        },
                        MessageContentView = reportContent
                    });
                    break;
            }
        }

        /// <summary>
        /// Loads the subject property's valuation, then fetches full search results for its comps
        /// in one call by key. Each result is copied the comp's comparison index, note, note
        /// visibility and sort order. A missing valuation, no comps or a null search result all
        /// return an empty list.
        /// </summary>
        public static async Task<List<PropertySearchResultView>> GetPropertyValuationAsync(
            PropertySearchResultView subjectProperty,
            CancellationToken cancellationToken)
        {
            var propertyValuation = await DataSdk.Properties.GetPropertyValuationAsync(subjectProperty.PropertyId, subjectProperty.PropertyMode, cancellationToken);
            if (propertyValuation?.Comps != null)
            {
                var searchKeys = propertyValuation.Comps.Select(c => new PropertyKeyInputModel
                {
                    PropertyId = c.PropertyId,
                    OrgId = c.OrgId,
                    ListingId = c.ListingId
                }).ToList();

                var compProperties = await DataSdk.PropertySearches.GetSearchResultsByKeysAsync(searchKeys, subjectProperty.PropertyMode, cancellationToken);
                var compPropertiesView = compProperties?.Select(c => c.ToPropertySearchResultView()).ToList();
                if (compPropertiesView != null)
                {
                    foreach (var compProperty in compPropertiesView)
                    {
                        // Matches by PropertyId only. First throws if a returned property has no
                        // comp with that id, and when ids repeat the first comp wins.
                        var comp = propertyValuation.Comps.First(c => c.PropertyId == compProperty.PropertyId);
                        compProperty.ComparisonIndex = comp.ComparisonIndex;
                        compProperty.IsNotePublic = comp.IsNotePublic;
                        compProperty.SortOrder = comp.SortOrder;
                        compProperty.Note = comp.Note;
                    }
                    return compPropertiesView;
                }
            }
            return new List<PropertySearchResultView>();
        }

        /// <summary>
        /// Merges the comps into the search results without duplicating ids, then marks every entry
        /// against the subject. Example: search ids {1,2}, comps {2,3}, subject 1 gives list
        /// {1,2,3}, with IsCompAnalysis false for 1 and true for 2 and 3, and IsSelectedForReport
        /// true for 2 and 3.
        /// </summary>
        public static void UpdateCompSearchResults(
            PropertySearchResultView subjectProperty,
            List<PropertySearchResultView> searchProperties,
            List<PropertySearchResultView> compProperties)
        {
            searchProperties.AddRange(compProperties.Where(cp => !searchProperties.Exists(p => p.PropertyId == cp.PropertyId)));

            searchProperties.ForEach(property =>
            {
                property.IsCompAnalysis = property.PropertyId != subjectProperty.PropertyId;
                property.SubjectProperty = subjectProperty;
                property.IsSelectedForReport = compProperties.Select(cp => cp.PropertyId).Contains(property.PropertyId);
            });
        }

        /// <summary>
        /// Fills the bundle with buyer tour search results. A saved search criteria id has
        /// priority. Otherwise a search is built from the property, place or area in the report
        /// state, and when none is set no search runs and the bundle is left as it was.
        /// </summary>
        public static async Task GetBuyerTourDataAsync(
            PropertyResultsFragmentBundle data,
            PropertyMode propertyMode,
            CancellationToken cancellationToken)
        {
            PropertySearchResponseView searchResponse = null;
            // A null SearchCriteriaId compares as not greater than zero, so it goes to the else
            // branch like an id of 0.
            if (data.ReportConfig.State.SearchCriteriaId > 0)
            {
                var searchCriteria = await DataSdk.PropertySearches.GetSearchCriteriaAsync(data.ReportConfig.State.SearchCriteriaId.Value);
                // A saved search runs with its filters reset and without the search area.
                searchResponse = await PropertySearchUtilities.SearchForPropertiesAsync(
                    new PropertySearchRequestArgs
                    {
                        Criteria = searchCriteria,
                        IncludeSearchArea = false,
                        ResetFilters = true
                    },
                    cancellationToken);
            }
            else
            {
                // A property gives a radius search around its centroid. A place or area id gives
                // the default criteria, narrowed below by PlaceId and SearchAreaId. With none of
                // these the criteria stay null.
                var criteria = data.ReportConfig.State.Property != null
                    ? PropertySearchCriteriaBuilder.BuildForSearchByRadius(
                        data.ReportConfig.State.Property.Centroid)
                    : data.ReportConfig.State.SearchPlaceId.HasValue || data.ReportConfig.State.SearchAreaId.HasValue
                        ? PropertySearchCriteriaBuilder.GetDefaultCriteria()
                        : null;

                if (criteria != null)
                {
                    // Buyer tours cover listings for sale only, in Pending, Active or Active Under
                    // Contract status.
                    criteria.IncludeTransactionTypeForSale = true;
                    criteria.IncludeTransactionTypeForLease = false;
                    criteria.IncludeTransactionTypePublicRecord = false;
                    criteria.ListingStatusDateRanges = new List<ListingStatusDateRange>
                    {
                        new ListingStatusDateRange { ListingStatus = ListingStatus.Pending },
                        new ListingStatusDateRange { ListingStatus = ListingStatus.Active },
                        new ListingStatusDateRange { ListingStatus = ListingStatus.ActiveUnderContract }
                    };

                    searchResponse = await PropertySearchUtilities.SearchForPropertiesAsync(
                        new PropertySearchRequestArgs
                        {
                            Criteria = criteria,
                            PlaceId = data.ReportConfig.State.SearchPlaceId,
                            SearchAreaId = data.ReportConfig.State.SearchAreaId,
                            IncludeSearchArea = true
                        },
                        cancellationToken);
                }
            }

            if (searchResponse != null)
            {
                searchResponse.WarnIfTooManyResults();
                data.Update(searchResponse);
                // Results already in the report state's Properties come back preselected, and
                // every result is flagged as a buyer tour entry.
                var compPropertyIds = data.ReportConfig.State.Properties.Select(p => p.PropertyId).ToList();
                data.SearchResponse.Properties.ForEach(p =>
                {
                    p.IsBuyerTour = true;
                    p.IsSelectedForReport = compPropertyIds.Contains(p.PropertyId);
                });
            }
        }

        /// <summary>
        /// Edits a buyer tour name in the generic input layout. The dialog's own buttons are
        /// hidden, save is relabelled "Update", the cancel button is hidden, and the delete button
        /// closes the dialog without saving.
        /// </summary>
        public static void ShowNameDialog(string name, Action<string> saveAction)
        {
            var content = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.property_basic_input_dialog, null);
            var args = new NotificationArgs
            {
                ImageResourceId = Resource.Mipmap.report_generated_icon,
                Title = "Buyer Tour Name",
                MessageContentView = content,
                HidePositiveButton = true,
                HideNegativeButton = true,
                CustomDialogListener = new KeyboardCleanupCustomNotificationDialogListener()
            };

            var basicInput = content.FindViewById<EditText>(Resource.Id.basic_input_editbox);
            var saveButton = content.FindViewById<Button>(Resource.Id.basic_input_save_button);
            var cancelButton = content.FindViewById<Button>(Resource.Id.basic_input_cancel_button);
            var deleteButton = content.FindViewById<Button>(Resource.Id.basic_input_delete_button);
            basicInput.Text = name;

            ActivityExtensions.ShowKeyboard(basicInput, null);

            saveButton.Text = "Update";
            cancelButton.Visibility = ViewStates.Gone;

            saveButton.Click += (sender, e) =>
            {
                // The raw text is passed on, so an empty string reaches saveAction as is. Focus is
                // cleared before the dialog is dismissed.
                saveAction(basicInput.Text);
                basicInput.ClearFocus();
                args.CustomDialogListener.Dismiss();
            };
            deleteButton.Click += (sender, e) =>
            {
                basicInput.ClearFocus();
                // Cancels through the dialog listener without calling saveAction, so the name
                // stays unchanged.
                args.CustomDialogListener.Cancel();
            };

            ApplicationContext.Activity.CustomDialogBuilder().Show(args);
        }
    }
}
