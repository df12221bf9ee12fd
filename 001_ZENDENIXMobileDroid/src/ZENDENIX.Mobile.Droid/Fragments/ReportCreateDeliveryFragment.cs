/*
 * Final step of the report wizard. The user picks email delivery or immediate display, and enters
 * recipients, a cc flag and a message, which all go into data.State.Request. For comp analysis
 * reports, BuildDataTasks recalculates the valuation and Display shows the averaged price summary.
 * Widget events write straight into the shared wizard state and Display copies that state back
 * into the widgets, so the two stay in step across redisplays. Next validates the request and
 * submits it on a background task; on success Submitted saves settings, queues the report, logs
 * analytics and moves to the submitted screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportCreateDeliveryFragment : ReportCreateFragmentBase
    {
        /// <summary>
        /// Request code for the contact picker activity; OnActivityResult only handles results that
        /// carry this code.
        /// </summary>
        private const int CONTACT_PICKER_RESULT = 5000;
        /// <summary>
        /// Permission request code passed to CheckPermissions and matched in the
        /// PermissionsChangedMessage handler, so the picker opens once the user answers the prompt.
        /// </summary>
        private const int READ_CONTACTS_REQUEST = 514;
        /// <summary>
        /// Id of the option that Submitted looks up among the report configuration options to
        /// decide whether the extra opt-in analytics event is sent.
        /// </summary>
        private const int LIVABILITY_INDEX_OPT_IN_OPTION_ID = 350;

        /// <summary>
        /// Used on phones only, where a single toggle picks the delivery method; tablets use the
        /// deliveryEmail/deliveryViewNow radio pair instead.
        /// </summary>
        private CustomToggleSwitch deliveryMethod;
        private CustomRadio deliveryEmail;
        private CustomRadio deliveryViewNow;
        private ViewGroup emailContainer;
        private CustomCheckBox cc;
        private EditText messageText;
        private EditText toText;
        private ImageButton toAddButton;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set after base.OnCreate, as the step's layout and analytics view name.
            layoutResourceId = Resource.Layout.fragment_report_create_delivery;
            analyticsView = "Report Step 3: Destination";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // A price change from the comp editing screen replaces the comp state and redraws; the
            // as-cast leaves CompAnalysis null if CustomData holds another type.
            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (m.Content == CommonEnums.RefreshType.ReportCompAnalysisPriceChanged)
                {
                    data.State.CompAnalysis = m.CustomData as ReportConfigurationCompAnalysisState;
                    Display();
                }
            });

            // Fires after a permission prompt completes; only the contacts request raised by
            // toAddButton reopens the picker, and it does so on the UI thread.
            Subscriptions.Add<PermissionsChangedMessage>(m =>
            {
                if (m.Content == READ_CONTACTS_REQUEST)
                {
                    RunOnUi(() =>
                    {
                        SendReadContactIntent();
                    });
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            deliveryMethod = layoutView.FindViewById<CustomToggleSwitch>(Resource.Id.delivery_method);
            deliveryEmail = layoutView.FindViewById<CustomRadio>(Resource.Id.delivery_email);
            deliveryViewNow = layoutView.FindViewById<CustomRadio>(Resource.Id.delivery_view_now);
            emailContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.email_container);
            cc = layoutView.FindViewById<CustomCheckBox>(Resource.Id.cc);
            messageText = layoutView.FindViewById<EditText>(Resource.Id.message);
            toText = layoutView.FindViewById<EditText>(Resource.Id.to);
            toAddButton = layoutView.FindViewById<ImageButton>(Resource.Id.toAdd);

            // Both TotalSteps and ActiveStepIndex are set to TotalSteps, which marks this as the
            // last wizard step in the header.
            SetupHeader(layoutView, new ReportWizardStepArgs
            {
                TotalSteps = data.State.TotalSteps,
                ActiveStepIndex = data.State.TotalSteps,
                SelectedTypeName = data.State.TypeName,
                IsCompAnalysis = data.State.IsCompAnalysis,
                IsBuyerTour = data.State.IsBuyerTour,
                PropertyCount = data.State.Properties?.Count ?? 0,
            });
            SetupEvents();
        }

        private void SetupEvents()
        {
            // On tablets the navigation buttons live inside the layout rather than the action bar,
            // so they are wired here; phones wire them in SetupCustomActionBarEvents.
            if (ScreenHelper.IsTablet)
            {
                LinearLayout progressState3 = layoutView.FindViewById<LinearLayout>(Resource.Id.report_progress_container);
                SetupNavigationEvents(progressState3);

                Button button = progressState3.FindViewById<Button>(Resource.Id.right_nav_button);
                // Only landscape or extra-large tablets show the right button as a red "Get
                // Report"; portrait tablets label it "Next".
                if (ScreenHelper.IsLandscape || ScreenHelper.IsXLarge)
                {
                    button.SetBackgroundResource(Resource.Drawable.red_button);
                }
                button.Text = ScreenHelper.IsLandscape || ScreenHelper.IsXLarge ? "Get Report" : "Next";
            }

            if (data.State.IsCompAnalysis)
            {
                ViewGroup compContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.comp_container);
                // Tapping the comp summary opens the price editor with the same bundle; its
                // changes come back through the ReportCompAnalysisPriceChanged message.
                compContainer.Click += (sender, e) =>
                {
                    NavigationContext parameters = NavigationContext.Default();
                    parameters.Data.PutObject(EXTRA_DATA, data);

                    NavigationHelper.Redirect<DeliveryPriceFragment>(parameters);
                };
            }

            if (!ScreenHelper.IsTablet)
            {
                deliveryMethod.CheckedChange += (sender, isChecked) =>
                {
                    data.State.Request.DeliveryMethod = isChecked
                        ? ReportDeliveryMethod.Email
                        : ReportDeliveryMethod.DisplayNow;
                    UpdateDeliveryOptions();
                };
            }
            else
            {
                // Each radio unchecks the other and writes the method, so the pair acts as one
                // exclusive choice and either event leaves DeliveryMethod consistent.
                deliveryEmail.CheckedChange += (sender, isChecked) =>
                {
                    deliveryViewNow.Checked = !isChecked;
                    data.State.Request.DeliveryMethod = isChecked
                        ? ReportDeliveryMethod.Email
                        : ReportDeliveryMethod.DisplayNow;
                    UpdateDeliveryOptions();
                };
                deliveryViewNow.CheckedChange += (sender, isChecked) =>
                {
                    deliveryEmail.Checked = !isChecked;
                    data.State.Request.DeliveryMethod = isChecked
                        ? ReportDeliveryMethod.DisplayNow
                        : ReportDeliveryMethod.Email;
                    UpdateDeliveryOptions();
                };
            }
            // Recipients are parsed into the model only when the field loses focus; Next clears
            // focus first so typed text is committed before validation.
            toText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                {
                    UpdateRecipientModel(toText.Text);
                }
            };
            toAddButton.Click += (sender, e) =>
            {
                // When permission is missing, CheckPermissions returns false and the click ends
                // here; the picker is then opened from the PermissionsChangedMessage handler.
                if (!this.CheckPermissions(Manifest.Permission.ReadContacts, READ_CONTACTS_REQUEST, Resource.String.permission_read_contacts))
                {
                    return;
                }

                SendReadContactIntent();
            };
            cc.CheckedChange += (sender, selected) =>
            {
                data.State.Request.DeliveryCCUser = selected;
            };
            // Like the recipients, the message is committed on focus loss, which Next and Back
            // force through ClearFocus.
            messageText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                {
                    data.State.Request.RecipientMessage = messageText.Text;
                }
            };
        }

        /// <summary>
        /// Only comp analysis reports need a data task: it saves the chosen comps and fetches a
        /// fresh valuation before Display runs.
        /// </summary>
        protected override List<DataTask> BuildDataTasks()
        {
            List<DataTask> tasks = new List<DataTask>();

            if (data.State.IsCompAnalysis)
            {
                PropertyAnalysisCompsInputModel requestAnalysis = new PropertyAnalysisCompsInputModel
                {
                    OrgId = data.State.Property.OrgId,
                    ListingId = data.State.Property.ListingId,
                    Comps = data.State.CompAnalysis.Properties.Select(p => new PropertyAnalysisPartialCompInputModel
                    {
                        IsNotePublic = p.IsNotePublic,
                        Note = p.Note,
                        ComparisonIndex = p.ComparisonIndex ?? 0,
                        SortOrder = p.SortOrder ?? 0,
                        CompPropertyId = p.PropertyId,
                        CompOrgId = p.OrgId,
                        CompListingId = p.ListingId,
                    }).ToList(),
                };
                // The service call starts here, while the task list is being built, and
                // TaskFactory just returns that task; both use cts.Token.
                Task<PropertyAnalysisValuationViewModel> calcTask = DataSdk.Properties.SavePropertyAnalysisPartialCompsAndCalculateValuationAsync(data.State.PropertyId, requestAnalysis, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => calcTask,
                    Success = () =>
                    {
                        // Success reads Result of the finished task; a null valuation leaves the
                        // previous valuation in place.
                        var result = calcTask.Result;
                        if (result != null)
                        {
                            data.State.CompAnalysis.Valuation = result;
                        }
                    }
                });
            }

            return tasks;
        }

        protected override void Display()
        {
            base.Display();

            if (data.State.IsCompAnalysis)
            {
                var compAnalysis = data.State.CompAnalysis;
                // Each figure falls back from the current value to the pre-override value and then
                // to 0, formatted as currency with no decimals; for example, Value null and
                // PreOverrideValue 412500 shows 412500 as whole currency.
                layoutView.FindViewById<TextView>(Resource.Id.comp_count_label).Text = $"Average of {compAnalysis.Properties.Count} Comps";
                layoutView.FindViewById<TextView>(Resource.Id.comp_avg_price).Text = (compAnalysis.Valuation.Value ?? compAnalysis.Valuation.PreOverrideValue ?? default).ToString("C0");
                layoutView.FindViewById<TextView>(Resource.Id.comp_range_price).Text = $"Range: {(compAnalysis.Valuation.ValueFrom ?? compAnalysis.Valuation.PreOverrideValueFrom ?? default).ToString("C0")} - {(compAnalysis.Valuation.ValueTo ?? compAnalysis.Valuation.PreOverrideValueTo ?? default).ToString("C0")}";
                layoutView.FindViewById<TextView>(Resource.Id.comp_per_sqft).Text = $"(or {(compAnalysis.Valuation.ValuePerSqFt ?? compAnalysis.Valuation.PreOverrideValuePerSqFt ?? default).ToString("C0")} per sqft)";
                layoutView.FindViewById<ViewGroup>(Resource.Id.comp_container).Visibility = ViewStates.Visible;
            }

            // Widgets are set from the model, then UpdateDeliveryOptions shows or hides the email
            // section to match.
            if (!ScreenHelper.IsTablet)
            {
                deliveryMethod.Checked = data.State.Request.DeliveryMethod == ReportDeliveryMethod.Email;
                UpdateDeliveryOptions();
            }
            else
            {
                deliveryEmail.Checked = data.State.Request.DeliveryMethod == ReportDeliveryMethod.Email;
                deliveryViewNow.Checked = data.State.Request.DeliveryMethod == ReportDeliveryMethod.DisplayNow;
                UpdateDeliveryOptions();
            }

            // Recipients are shown comma-joined, the same separator UpdateRecipientModel splits
            // on, so a redisplay round-trips the list.
            toText.Text = data.State.Request.DeliveryRecipientEmails != null ? string.Join(",", data.State.Request.DeliveryRecipientEmails) :  "";
            cc.Text = "cc this report to me (" + AuthContext.EmailAddress + ")";
            cc.Checked = data.State.Request.DeliveryCCUser;
            this.messageText.Text = data.State.Request.RecipientMessage;
        }

        private void UpdateDeliveryOptions()
        {
            // Email fields are visible only for email delivery; hiding them does not clear the
            // recipient data already in the request.
            emailContainer.Visibility = data.State.Request.DeliveryMethod == ReportDeliveryMethod.Email ? ViewStates.Visible : ViewStates.Gone;
        }

        protected void SendReadContactIntent()
        {
            // Picks from email entries rather than whole contacts, so the returned URI points at a
            // single email row.
            var intent = new Intent(Intent.ActionPick, ContactsContract.CommonDataKinds.Email.ContentUri);
            // A false result means the intent could not be launched, and the user gets a warning
            // instead.
            bool launched = this.TryLaunchIntentForResult(intent, CONTACT_PICKER_RESULT);

            if (!launched)
            {
                Activity.NotificationDialogBuilder().Warning("Unable to load contacts");
            }
        }

        /// <summary>
        /// Inside this method the parameter named data is the result Intent; it hides the bundle
        /// field of the same name.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == CONTACT_PICKER_RESULT && resultCode == Result.Ok)
            {
                if (data == null || data.Data == null)
                {
                    return;
                }

                var contactUri = data.Data;

                // Perform the query on the contact to get the email column
                ICursor cursor = null;
                try
                {
                    // The null projection returns every column of the picked row; Data1 holds the
                    // email address.
                    cursor = Activity.ContentResolver.Query(contactUri, null, null, null, null);
                    if (cursor == null)
                    {
                        return;
                    }
                    if (cursor.MoveToFirst())
                    {
                        var email = cursor.GetString(cursor.GetColumnIndexOrThrow(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data1));
                        if (!string.IsNullOrEmpty(email))
                        {
                            toText.Text = string.IsNullOrWhiteSpace(toText.Text) ? email : $"{toText.Text},{email}";
                            UpdateRecipientModel(toText.Text);
                        }
                    }
                }
                finally
                {
                    // Closed in finally so the cursor is released on every return path and also if
                    // reading the column throws.
                    cursor?.Close();
                }
                // Picker results are fully handled here and are not passed to the base class.
                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void UpdateRecipientModel(string to)
        {
            // Creates the list on first use so Clear and AddRange always have a target.
            if (this.data.State.Request.DeliveryRecipientEmails == null)
            {
                this.data.State.Request.DeliveryRecipientEmails = new List<string>();
            }
            data.State.Request.DeliveryRecipientEmails.Clear();

            data.State.Request.DeliveryRecipientEmails.AddRange(to.Split(',', StringSplitOptions.None).Select(i => i.Trim()).Where(j => !string.IsNullOrEmpty(j)));
        }

        protected override void Next()
        {
            // Clearing focus fires the FocusChange handlers, which write the recipients and
            // message into the request before it is validated.
            toText.ClearFocus();
            messageText.ClearFocus();

            if (IsValid())
            {
                // The request runs on a background task under a progress message; the reply leads
                // to success, a generic error toast, or a specific warning.
                ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    ReportRequestInputModel request = data.State.GetRequest();
                    ReportRequestViewModel result = await DataSdk.Reports.RequestReportAsync(request, cts.Token);

                    if (result == null)
                    {
                        TaskActionsDroid.ToastError("Error submitting report request");
                    }
                    else if (data != null && result.ReportId > 0)
                    {
                        Submitted(result);
                    }
                    else
                    {
                        // With no positive report id, the reply may flag an already queued similar
                        // report or a daily cap; any other case shows nothing more here.
                        if (result.IsReportAlreadyQueued)
                        {
                            Activity.NotificationDialogBuilder().Warning("You are running a similar report which will be delivered shortly. You can run a new report when it finishes.");
                        }
                        else if (result.IsReportFrequencyCapped)
                        {
                            Activity.NotificationDialogBuilder().Warning("You have requested too many reports today.");
                        }
                    }
                }, cts.Token)), "Submitting report request...", "Error submitting report request", null, cts);
            }
        }

        /// <summary>
        /// Only recipient and message errors are shown to the user, but any validation result at
        /// all blocks submission.
        /// </summary>
        private bool IsValid()
        {
            List<ValidationResult> result = ReportUtilities.ValidateRequest(data.State.Request);

            // check specific fields only
            if (result.TryGetValidationResult(nameof(ReportRequestInputModel.DeliveryRecipientEmails), out ValidationResult toResult))
            {
                Activity.NotificationDialogBuilder().ValidationFailure(toResult.ErrorMessage);
            }
            if (result.TryGetValidationResult("DeliveryRecipientMessage", out ValidationResult recipientMessageResult))
            {
                Activity.NotificationDialogBuilder().ValidationFailure(recipientMessageResult.ErrorMessage);
            }

            return !result.Any();
        }

        /// <summary>
        /// Runs on the background task started in Next, which is why navigation below is wrapped in
        /// RunOnUi.
        /// </summary>
        private void Submitted(ReportRequestViewModel result)
        {
            // persist the setting when report is created
            UserSettings settings = AuthContext.Settings;
            settings.ReportDeliveryMethod = data.State.Request.DeliveryMethod;
            settings.SaveClientSettings();

            // Next calls this only when ReportId is above zero, so Value holds a number here.
            ReportHelper.AddToQueue(data.State.Property, data.State.SelectedSchool, data.State.SelectedType.ReportType, result.ReportId.Value);

            // Tells other screens that show this property's reports to refresh.
            MessageHub.PublishAsync(new FragmentRefreshMessage(this, CommonEnums.RefreshType.ReportsChanged, data.State.PropertyId));

            RunOnUi(() =>
            {
                NavigationContext parameters = NavigationContext.Default();
                parameters.Data.PutObject(EXTRA_DATA, data);

                NavigationHelper.Redirect<ReportCreateSubmittedFragment>(parameters);
            });

            // The flags record whether sections or cover pages differ from the defaults, sent as
            // bool.TrueString or bool.FalseString.
            Analytics.Event(new AnalyticsEvent
            {
                Action = "Report Created",
                Attributes = new Dictionary<string, string>
                {
                    { "Source", data.Source },
                    { "Type", data.State.TypeName },
                    { "Customized report sections", !data.State.ConfigView.HasDefaultSections  ? bool.TrueString : bool.FalseString },
                    { "Customized cover elements", !data.State.ConfigView.HasDefaultCoverPages ? bool.TrueString : bool.FalseString },
                    { "Delivery", data.State.Request.DeliveryMethod.ToString() },
                }
            }, true);

            // Searches the grandchildren of the first option in the NotSet category for the opt-in
            // option id. Its string Value is compared with "True"; a missing option gives null and
            // no event.
            string isOptInUsed = data.State.ConfigView.Options
                .First(o => o.Category ==  ReportConfigurationOptionCategory.NotSet)
                .ChildOptions
                .SelectMany(o => o.ChildOptions)
                .FirstOrDefault(o => o.Id ==  LIVABILITY_INDEX_OPT_IN_OPTION_ID)?.Value;

            if (isOptInUsed == "True")
            {
                Analytics.Event(new AnalyticsEvent
                {
                    Action = "Report Created with AARP Livability Index Included",
                    Attributes = new Dictionary<string, string>
                    {
                        { "Type", data.State.TypeName }
                    }
                }, true);
            }

            // The comp analysis and buyer tour events are independent checks, so a report flagged
            // as both logs both.
            if (data.State.IsCompAnalysis)
            {
                Analytics.Event(new AnalyticsEvent("Comp Analysis Report Created"), true);
            }

            if (data.State.IsBuyerTour)
            {
                Analytics.Event(new AnalyticsEvent("Buyer Tour Report Created"), true);
            }
        }

        /// <summary>
        /// Clears message focus so the message is saved into the request before leaving the step.
        /// </summary>
        protected override void Back()
        {
            messageText.ClearFocus();
            NavigationHelper.Back(false, false);
        }

        /// <summary>
        /// On phones, once the base class has wired navigation, the right action bar button is
        /// restyled as the red "Get Report" button.
        /// </summary>
        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            base.SetupCustomActionBarEvents(actionBar);
            if (!ScreenHelper.IsTablet)
            {
                Button nextButton = actionBar.CustomView.FindViewById<Button>(Resource.Id.right_nav_button);
                nextButton.SetBackgroundResource(Resource.Drawable.red_button);
                nextButton.Text = "Get Report";
            }
        }

        /// <summary>
        /// A refresh is needed for comp analysis when neither a current nor a pre-override value is
        /// set, the case in which Display would otherwise show 0.
        /// </summary>
        protected override bool RefreshRequired => data.State.IsCompAnalysis && !(data.State.CompAnalysis.Valuation.Value.HasValue || data.State.CompAnalysis.Valuation.PreOverrideValue.HasValue);
    }
}
