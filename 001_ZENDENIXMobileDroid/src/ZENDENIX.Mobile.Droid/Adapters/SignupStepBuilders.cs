/*
 * Runs the first page of a multi-step sign-up form on Android. SignupStep1Builder binds the page's
 * views, copies the entered text into the shared Step1 model and submits it to the
 * account-creation service. SignupStepBuilderBase holds the wiring common to every step. The
 * step's constructor finds its views, fills them from the model and then calls SetupEvents, where
 * the base version adds focus scrolling and revalidation to each text box before the subclass adds
 * its own handlers. Submit validates, runs the server call off the UI thread, then applies the
 * returned status back on the UI thread.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Builds the first step, where the user gives a last name plus either an email address or an
    /// NRDS ID, chosen with two radio buttons.
    /// </summary>
    public sealed class SignupStep1Builder : SignupStepBuilderBase
    {
        /// <summary>
        /// These fields are looked up once in the constructor from the step1 layout and are reused
        /// by every handler afterwards.
        /// </summary>
        private EditText lastNameText;
        private CustomRadio byEmail;
        private CustomRadio byNrdsId;
        private ViewGroup emailAddressContainer;
        private EditText emailAddressText;
        private ViewGroup nrdsIdContainer;
        private EditText nrdsIdText;
        private ViewGroup errorContainer;
        private TextView errorMessageText;

        public SignupStep1Builder(SignupActivity activity) : base(activity)
        {
            // The step's root view must be set first, because every later lookup and the base
            // class's Init and UpdateNextButton go through this.View.
            this.View = activity.FindViewById<ViewGroup>(Resource.Id.step1);

            this.lastNameText = this.View.FindViewById<EditText>(Resource.Id.lastNameText);
            this.byEmail = this.View.FindViewById<CustomRadio>(Resource.Id.provideEmailAddressButton);
            this.byNrdsId = this.View.FindViewById<CustomRadio>(Resource.Id.provideNrdsIdButton);
            this.emailAddressContainer = this.View.FindViewById<ViewGroup>(Resource.Id.emailAddressContainer);
            this.emailAddressText = this.View.FindViewById<EditText>(Resource.Id.emailAddressText);
            this.nrdsIdContainer = this.View.FindViewById<ViewGroup>(Resource.Id.nrdsIdContainer);
            this.nrdsIdText = this.View.FindViewById<EditText>(Resource.Id.nrdsIdText);
            this.errorContainer = this.View.FindViewById<ViewGroup>(Resource.Id.errorContainer);
            this.errorMessageText = this.View.FindViewById<TextView>(Resource.Id.errorMessageText);


            // The boxes are filled before SetupEvents runs, so no AfterTextChanged handler exists
            // yet and this initial fill does not trigger UpdateNextButton. A null NrdsId becomes
            // an empty string.
            this.lastNameText.Text = this.Data.Step1.LastName;
            this.emailAddressText.Text = this.Data.Step1.EmailAddress;
            this.nrdsIdText.Text = Data.Step1.NrdsId != null ? this.Data.Step1.NrdsId.ToString() : "";

            var scrollView = this.View.FindViewById<ScrollView>(Resource.Id.scrollView);
            var editTexts = new List<EditText>() { this.lastNameText, this.emailAddressText, this.nrdsIdText };
            this.SetupEvents(scrollView, editTexts);
        }

        protected override void SetupEvents(ScrollView scrollView, List<EditText> editTexts = null)
        {
            // The base call comes first because it assigns a SubmitAction that validates and
            // navigates to the next step. The assignment further down replaces it with this step's
            // server-backed Submit, and swapping the order would let the base action win.
            base.SetupEvents(scrollView, editTexts);
            // Each radio passes a fixed value rather than the new checked state, so any checked
            // change on the email radio selects email mode and any on the other selects ID mode.
            this.byEmail.CheckedChange += (sender, e) => this.ToggleDisplay(true);
            this.byNrdsId.CheckedChange += (sender, e) => this.ToggleDisplay(false);
            this.emailAddressText.KeyPress += (sender, e) =>
            {
                // Other keys are left unhandled so they still reach the text box. Only an Enter
                // key-down submits and consumes the event, so the matching key-up does not submit
                // a second time.
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    this.Submit();
                    e.Handled = true;
                }
            };
            this.nrdsIdText.KeyPress += (sender, e) =>
            {
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    this.Submit();
                    e.Handled = true;
                }
            };
            this.View.FindViewById<Button>(Resource.Id.submitStep1).Click += (sender, e) => this.Submit();
            this.SubmitAction = this.Submit;

            this.View.FindViewById<Button>(Resource.Id.retrieveNrdsIdButton).Click += (sender, e) =>
            {
                // Opens an external page in the browser where the user can look up their ID.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://reg.realtor.org/roreg.nsf/retrieveID?OpenForm"));
                this.Activity.StartActivity(intent);
            };

            this.View.FindViewById<Button>(Resource.Id.cancelButton).Click += (sender, e) =>
            {
                SignupActivity.Finish();
            };

            this.View.FindViewById<ViewGroup>(Resource.Id.roundedCornersContainer).Click += (sender, e) =>
            {
                ZENDENIXHelper.CallZENDENIX("Registration");
            };
        }

        /// <summary>
        /// Stores the chosen mode in the model so it persists with the form data. It then syncs
        /// both radios and their borders, shows the matching input and revalidates. For example,
        /// ToggleDisplay(false) unchecks email, checks the ID radio, hides the email box and
        /// focuses the ID box.
        /// </summary>
        private void ToggleDisplay(bool emailChecked)
        {
            this.Data.Step1.DisplayingEmailAddress = emailChecked;

            // Show/hide toggler values
            this.byEmail.Checked = emailChecked;
            this.byEmail.SetBackgroundColor(emailChecked ? Resource.Color.colorSelectionIgnore : Resource.Color.colorOff);
            this.View.FindViewById<View>(Resource.Id.byEmailBorder).SetBackgroundColor(emailChecked ? Resource.Color.colorPinkBordered : Resource.Color.colorBorderOff);
            this.byNrdsId.Checked = !emailChecked;
            this.byNrdsId.SetBackgroundColor(!emailChecked ? Resource.Color.colorSelectionIgnore : Resource.Color.colorOff);
            this.View.FindViewById<View>(Resource.Id.byNrdsIdBorder).SetBackgroundColor(!emailChecked ? Resource.Color.colorPinkBordered : Resource.Color.colorBorderOff);

            this.UpdateDisplay();
            this.UpdateNextButton();
        }

        /// <summary>
        /// Exactly one of the two input containers is visible at a time, and the keyboard is raised
        /// on the visible one.
        /// </summary>
        private void UpdateDisplay()
        {
            // Show/hide text inputs
            this.emailAddressContainer.Visibility = this.Data.Step1.DisplayingEmailAddress ? ViewStates.Visible : ViewStates.Gone;
            this.nrdsIdContainer.Visibility = !this.Data.Step1.DisplayingEmailAddress ? ViewStates.Visible : ViewStates.Gone;

            if (this.Data.Step1.DisplayingEmailAddress)
            {
                this.emailAddressText.ShowKeyboard();
            }
            else
            {
                this.nrdsIdText.ShowKeyboard();
            }
        }

        /// <summary>
        /// Copies the boxes into the model before validating, so the result reflects the current
        /// text. Any validation result disables this step's submit button and hides the action-bar
        /// next button.
        /// </summary>
        protected override void UpdateNextButton()
        {
            this.PopulateFormData();

            var has_errors = this.Data.Step1.Validate().Any();
            this.View.FindViewById<Button>(Resource.Id.submitStep1).Enabled = !has_errors;
            this.UpdateNextButton(!has_errors);
        }

        /// <summary>
        /// NrdsId is stored as raw text here and is converted to a number only at submit time.
        /// </summary>
        private void PopulateFormData()
        {
            this.Data.Step1.LastName = this.lastNameText.Text;
            this.Data.Step1.EmailAddress = this.emailAddressText.Text;
            this.Data.Step1.NrdsId = this.nrdsIdText.Text;
        }

        /// <summary>
        /// Validates whatever is already in the model, so callers must run PopulateFormData first.
        /// With showErrors set, each box is marked only if a result names its key.
        /// </summary>
        protected override bool Validate(bool showErrors = true)
        {
            var results = this.Data.Step1.Validate();

            if (showErrors)
            {
                this.nrdsIdText.SetErrorIfFailedValidation("NrdsId", results);
                this.emailAddressText.SetErrorIfFailedValidation("EmailAddress", results);
                this.lastNameText.SetErrorIfFailedValidation("LastName", results);
            }

            return !results.Any();
        }

        /// <summary>
        /// Nothing is sent unless validation passes. Focus and the keyboard are cleared before the
        /// blocking wait begins.
        /// </summary>
        private void Submit()
        {
            this.PopulateFormData();

            if (this.Validate())
            {
                // No validation failures, hide any error message
                this.errorContainer.Visibility = ViewStates.Gone;

                this.Blur();
                // WaitForTask receives the task along with a progress text and an error text, and
                // the task is first passed through LogExceptions.
                this.Activity.WaitForTask(
                    TaskActionsDroid.LogExceptions(Task.Run(async () =>
                    {
                        var lastName = this.Data.Step1.LastName;
                        // The email or ID choice is read from the container's visibility, which
                        // UpdateDisplay keeps in step with DisplayingEmailAddress. Exactly one of
                        // email and nrdsId is sent; the other is null.
                        string email = this.emailAddressContainer.Visibility == ViewStates.Visible ? this.Data.Step1.EmailAddress : null;
                        // An empty ID in ID mode sends null. Non-numeric text makes
                        // Convert.ToInt32 throw inside the task.
                        int? nrdsId = this.emailAddressContainer.Visibility != ViewStates.Visible && !string.IsNullOrEmpty(this.Data.Step1.NrdsId) ? (int?)Convert.ToInt32(this.Data.Step1.NrdsId) : null;

                        var response = await DataService.Auth.CreateAccountStep1Async(nrdsId, lastName, email);


                        // UI changes must happen on the UI thread, so the response is applied
                        // inside RunOnUi.
                        this.Activity.RunOnUi(() =>
                        {
                            var errorMessage = "";
                            // A null response shows a dialog and returns early, so no analytics
                            // event is logged for it.
                            if (response == null)
                            {
                                this.Activity.NotificationDialogBuilder().ValidationFailure("Error retrieving NRDS Member data");
                                return;
                            }

                            // Only EmailSent counts as success. Every other status sets
                            // errorMessage and either shows the inline error box or opens a
                            // dialog.
                            if (response.SignupStatus != AuthEnums.SignUpStatus.EmailSent)
                            {
                                if (response.SignupStatus == AuthEnums.SignUpStatus.DuplicateNrds)
                                {
                                    this.errorMessageText.Text = errorMessage = "You indicated you are a new customer, but an account already exists with this NRDS ID.";
                                    this.errorContainer.Visibility = ViewStates.Visible;

                                    this.nrdsIdText.ShowKeyboard();
                                }
                                else if (response.SignupStatus == AuthEnums.SignUpStatus.DuplicateEmail)
                                {
                                    this.errorMessageText.Text = errorMessage = "You indicated you are a new customer, but an account already exists with this email.";
                                    this.errorContainer.Visibility = ViewStates.Visible;

                                    this.emailAddressText.ShowKeyboard();
                                }
                                else if (response.SignupStatus == AuthEnums.SignUpStatus.NrdsIdNotFound)
                                {
                                    this.errorMessageText.Text = errorMessage = "We couldn't find your REALTOR® credentials, try entering your NRDS ID (or look it up).";
                                    this.errorContainer.Visibility = ViewStates.Visible;

                                    // If email checked, uncheck
                                    if (this.Data.Step1.DisplayingEmailAddress)
                                    {
                                        // Forces ID mode because this status asks the user to
                                        // enter the ID instead.
                                        this.ToggleDisplay(false);
                                    }

                                    // Set focus and validate for the NRDS ID
                                    this.nrdsIdText.ShowKeyboard();

                                    // If NRDS ID entered, update next button validation to display
                                    this.UpdateNextButton();
                                }
                                else if (response.SignupStatus == AuthEnums.SignUpStatus.NrdsNoAccessStaff)
                                {
                                    errorMessage = "It looks like you are an MLS or Association staff member. In order to get your ZENDENIX account set up properly, please complete the form <a href='https://blog.example/staff-account-request'>here</a>. If you need additional help please call our Help Desk at: <a href='tel:8005550100'>800-555-0100</a>.";
                                    // The message contains HTML links, so it is set through
                                    // TextFormatted rather than Text.
                                    this.errorMessageText.TextFormatted = errorMessage.ToHtml();
                                    this.errorContainer.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    errorMessage = response.SignupStatus.ToDescription();
                                    this.Activity.NotificationDialogBuilder().ValidationFailure(errorMessage);
                                }
                                
                                // A failure is logged only when a message exists. The fallback
                                // branch uses the status description, which could be empty.
                                if (!string.IsNullOrEmpty(errorMessage))
                                {
                                    this.Analytics.Event(new AnalyticsEvent() { 
                                        Action = "Registration Failure",
                                        Attributes = new Dictionary<string, string>()
                                        {
                                            { "Error Message", errorMessage },
                                        }
                                    }, upload: true);
                                }
                            }
                            else
                            {
                                // no error, redirect
                                SignupActivity.RedirectToSignUpEmailSent(response.ActualNrdsEmailAddress);
                            }
                        });
                    })),
                    "Validating...",
                    "Error retrieving NRDS Member data");
            }
        }
    }

    // Abstract base class
    public abstract class SignupStepBuilderBase : DisposableBase
    {
        /// <summary>
        /// The analytics service is resolved once per builder through the service locator.
        /// </summary>
        protected IAnalyticsService Analytics;
        protected ActivityBase Activity;
        /// <summary>
        /// Holds the activity only when it is a SignupActivity and is null otherwise. Both the Data
        /// property and the event wiring in SetupEvents depend on it.
        /// </summary>
        protected SignupActivity SignupActivity;
        private SignupContext data;
        /// <summary>
        /// While true, text changes skip UpdateNextButton.
        /// </summary>
        protected bool updatingTextboxValues = false;

        protected SignupStepBuilderBase(ActivityBase activity)
        {
            this.Analytics = ServiceLocator.Get<IAnalyticsService>();
            this.Activity = activity;
            this.SignupActivity = activity as SignupActivity;
        }

        /// <summary>
        /// This overload stores its own context and leaves SignupActivity null, so Data returns
        /// this stored context instead of the activity's.
        /// </summary>
        protected SignupStepBuilderBase(ActivityBase activity, SignupContext data)
        {
            this.Analytics = ServiceLocator.Get<IAnalyticsService>();
            this.Activity = activity;
            this.data = data;
        }

        /// <summary>
        /// Shows the step and refreshes the next button. A terms link is optional, and its link
        /// underlines are stripped only if the layout has one.
        /// </summary>
        public virtual void Init(bool isNext = true)
        {
            this.View.Visibility = ViewStates.Visible;
            this.UpdateNextButton();
            var termsLink = this.View.FindViewById<TextView>(Resource.Id.termsTextView);
            if (termsLink != null)
            {
                termsLink.StripUnderlinesFromLinks();
            }
        }

        protected virtual void SetupEvents(ScrollView scrollView, List<EditText> editTexts = null)
        {
            // Focus and text-change handlers are attached only when a list is given and the
            // activity is a SignupActivity.
            if (editTexts != null && this.SignupActivity != null)
            {
                foreach (var editText in editTexts)
                {
                    editText.FocusChange += (s, e) =>
                    {
                        if (e.HasFocus)
                        {
                            // The 200 ms delay runs on a background task, and the scroll is then
                            // sent back to the UI thread.
                            Task.Run(async () =>
                            {
                                // Seems scrolling happens before keyboard pops up, giving it enough time to display
                                await Task.Delay(TimeSpan.FromMilliseconds(200));

                                // Scroll after keyboard is displayed
                                ApplicationContext.Activity.RunOnUi(() =>
                                {
                                    scrollView.ScrollToView(editText);
                                });
                            });
                        }
                    };

                    editText.AfterTextChanged += (s, e) =>
                    {
                        if (!this.updatingTextboxValues)
                        {
                            this.UpdateNextButton();
                        }
                    };
                }
            }

            // This default action assumes SignupActivity is non-null, because it calls
            // NavigateToNextStep on it.
            this.SubmitAction = () =>
            {
                if (this.Validate())
                {
                    this.SignupActivity.NavigateToNextStep();
                }
            };
        }

        /// <summary>
        /// Empty by default. Steps override it to copy input into the model and to drive the
        /// next-button state.
        /// </summary>
        protected virtual void UpdateNextButton()
        {
        }

        /// <summary>
        /// The action-bar next button is hidden with Gone rather than disabled.
        /// </summary>
        protected void UpdateNextButton(bool enabled)
        {
            this.Activity.ActionBar.CustomView.FindViewById<Button>(Resource.Id.nextButton).Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The default accepts any input, so steps without their own checks always proceed.
        /// </summary>
        protected virtual bool Validate(bool showErrors = true)
        {
            return true;
        }

        public View View { get; set; }

        public Action SubmitAction { get; set; }

        protected virtual void Blur()
        {
            this.Activity.ClearCurrentFocus();
            this.Activity.HideKeyboard();
        }

        public virtual bool HandleBackButton()
        {
            return false;
        }

        protected SignupContext Data
        {
            get
            {
                // Prefers the SignupActivity's shared context, so all steps built on the same
                // activity read and write one model.
                return this.SignupActivity != null ? this.SignupActivity.Data : this.data;
            }
        }
    }
}
