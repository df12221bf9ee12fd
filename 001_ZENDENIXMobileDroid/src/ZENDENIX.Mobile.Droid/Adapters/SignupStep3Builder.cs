/*
 * Runs the third step of signup or profile editing, where the user picks a state and an
 * organization from spinners, may enter an agent ID, and adds the choice to the listing sources
 * kept in Data.Step3. State and organization lookups are fetched in the background and cached on
 * Data.Step3. Each spinner adapter puts a placeholder at position 0, so a selected position is one
 * more than its index in those cached lists. Submitting validates the form, checks the agent ID
 * remotely unless the organization's status is Cie, then adds the source. After that it either
 * resets the form in signup mode or saves the profile in profile mode. Signup mode, where
 * SignupActivity is present, creates the account at the end; profile mode saves after each change
 * and reports whether any sources remain through the refresh callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ListExtensions = ZENDENIX.Mobile.Shared.ListExtensions;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Works in two modes chosen by IsSignup; every handler and save path checks that flag rather
    /// than keeping a separate mode field.
    /// </summary>
    public sealed class SignupStep3Builder : SignupStepBuilderBase
    {
        /// <summary>
        /// Shown in place of addContainer once at least one listing source exists, so the entry
        /// form stays collapsed until the user asks to add another.
        /// </summary>
        private Button addAnotherButton;
        private ViewGroup addContainer;
        private Spinner stateSpinner;
        private Spinner organizationSpinner;
        private EditText agentIdText;
        private Button addButton;
        private ListView listingSourcesListView;
        /// <summary>
        /// Remembered whenever the source list is built or saved, so ResetForm can bring back
        /// exactly one preferred source.
        /// </summary>
        private ListingSource preferredListingSource;
        private Button nextButton;
        private Button skipButton;
        private Button cancelButton;
        /// <summary>
        /// Receives whether any listing sources exist after a change; stays null with the first
        /// constructor, so those calls are skipped.
        /// </summary>
        private Action<Boolean> refresh;

        /// <summary>
        /// Finds the step layout in the activity itself and wires no refresh callback.
        /// </summary>
        public SignupStep3Builder(ActivityBase activity) : base(activity)
        {
            View = activity.FindViewById<ViewGroup>(Resource.Id.ll_step_3);
            Create();
        }

        /// <summary>
        /// Looks the step layout up inside the given view, and keeps the callback that is told
        /// whether sources exist.
        /// </summary>
        public SignupStep3Builder(ActivityBase activity, View view, SignupContext data, Action<Boolean> refresh) : base(activity, data)
        {
            View = view.FindViewById<ViewGroup>(Resource.Id.ll_step_3);
            this.refresh = refresh;
            Create();
        }

        private void Create()
        {
            addAnotherButton = View.FindViewById<Button>(Resource.Id.v_agent_id_add_another_container);
            addContainer = View.FindViewById<ViewGroup>(Resource.Id.v_agent_id_add_container);
            stateSpinner = View.FindViewById<Spinner>(Resource.Id.v_state_select);
            organizationSpinner = View.FindViewById<Spinner>(Resource.Id.v_organization_select);
            agentIdText = View.FindViewById<EditText>(Resource.Id.v_agent_id_text);
            addButton = View.FindViewById<Button>(Resource.Id.v_listing_source_add);
            listingSourcesListView = View.FindViewById<ListView>(Resource.Id.v_listing_sources);
            nextButton = View.FindViewById<Button>(Resource.Id.v_step_3_next);
            skipButton = View.FindViewById<Button>(Resource.Id.v_step_3_skip);
            cancelButton = View.FindViewById<Button>(Resource.Id.v_step_3_cancel);

            // The null-conditional comparison is false for both a null and an empty list, so
            // cached states fill the spinner only when there is at least one state.
            if (Data.Step3.States?.Any() == true)
                PopulateStates();

            // Passing true also sets the add-another button and form container from the current
            // sources, giving the first layout.
            UpdateVisibility(true);

            var scrollView = View.FindViewById<ScrollView>(Resource.Id.scroll_step_3);
            var editTexts = new List<EditText> { agentIdText };
            SetupEvents(scrollView, editTexts);
        }

        /// <summary>
        /// Invoked when the step view is shown.
        /// </summary>
        public override void Init(Boolean isNext = true)
        {
            base.Init(isNext);

            // Only forward navigation loads data. States are fetched only when never loaded, so an
            // empty list from an earlier load is not fetched again.
            if (isNext)
            {
                if (Data.Step3.States == null)
                    GetStates();

                if (Data.Step3.ListingSources.Any())
                {
                    listingSourcesListView.Adapter = new ListingSourceListAdapter(Resource.Layout.li_listing_source, Data.Step3.ListingSources, ChangedListingSource);
                    // Phones cap the list height at 80% of the screen's X dimension, for example a
                    // width of 1080 gives Convert.ToInt32(864.0) = 864; tablets pass null and get
                    // no cap.
                    listingSourcesListView.SetHeightBasedOnChildren(null, ScreenHelper.IsTablet ? null : (int?)Convert.ToInt32(ScreenHelper.GetDimensions().X * .8));
                    preferredListingSource = Data.Step3.ListingSources.FirstOrDefault(m => m.IsPreferred);
                }
            }
        }

        protected override void SetupEvents(ScrollView scrollView, List<EditText> editTexts = null)
        {
            base.SetupEvents(scrollView, editTexts);

            // Changing the state always drops the organization back to its placeholder, because an
            // organization list belongs to a single state.
            stateSpinner.ItemSelected += (sender, e) =>
            {
                var textview = stateSpinner.GetChildAt(0) as TextView;
                // Position 0 is the placeholder and keeps text_color; any real item gets
                // dark_gray.
                textview?.SetTextColor(e.Position > 0 ? Resource.Color.dark_gray : Resource.Color.text_color);

                organizationSpinner.SetSelection(0);
                UpdateVisibility();

                if (SelectedState != null)
                {
                    // Cached organizations are reused only when the newly picked state matches the
                    // state they were loaded for; any other state fetches again.
                    if (Data.Step3.Organizations?.Any() == true && Data.Step3.SelectedState != null && SelectedState.Value == Data.Step3.SelectedState.Value)
                    {
                        // The stored organization's index is shifted by one for the placeholder,
                        // so index 2 selects position 3. When there is no stored organization, -1
                        // + 1 gives 0, the placeholder.
                        var index = Data.Step3.SelectedOrganization != null ? ListExtensions.IndexOf(Data.Step3.Organizations, o => o.OrgId == Data.Step3.SelectedOrganization.OrgId) : -1;
                        PopulateOrganizations(index + 1);
                    }
                    else
                        GetOrganizations();
                }

                // Stored after the comparison above, which needs the state that was selected
                // before this change.
                Data.Step3.SelectedState = SelectedState;
            };

            organizationSpinner.ItemSelected += (sender, e) =>
            {
                var textview = organizationSpinner.GetChildAt(0) as TextView;
                textview?.SetTextColor(e.Position > 0 ? Resource.Color.dark_gray : Resource.Color.text_color);

                UpdateVisibility();

                // A hidden agent ID (no organization, or a Cie one) is cleared so stale text can't
                // make EnteredFormData true or reach submission.
                if (agentIdText.Visibility == ViewStates.Gone)
                    agentIdText.Text = "";

                Data.Step3.SelectedOrganization = SelectedOrganization;
            };

            agentIdText.KeyPress += (sender, e) =>
            {
                // Other keys stay unhandled so normal typing still reaches the field; only Enter
                // on key-down submits.
                e.Handled = false;
                if ((e.Event.Action == KeyEventActions.Down) && (e.KeyCode == Keycode.Enter))
                {
                    SubmitForm();
                    e.Handled = true;
                }
            };

            addAnotherButton.Click += (sender, e) =>
            {
                addAnotherButton.Visibility = ViewStates.Gone;
                addContainer.Visibility = ViewStates.Visible;
            };

            addButton.Click += (sender, e) => { SubmitForm(); };

            // Next becomes the step's submit action, so it chooses between adding the typed
            // source, asking to confirm an empty skip, and saving.
            SubmitAction = Next;

            // The next, skip, cancel and confirmation controls are wired only in signup mode;
            // profile mode saves through SubmitForm and ChangedListingSource.
            if (IsSignup)
            {
                nextButton.Click += (sender, e) => Next();
                skipButton.Click += (sender, e) =>
                {
                    // The footer sits in the parent of this step's view, so it is found there and
                    // hidden together with the scroll and bottom containers while the confirmation
                    // panel shows.
                    var bottomContainer = (View.Parent as ViewGroup).FindViewById<ViewGroup>(Resource.Id.v_footer_container);
                    View.FindViewById<ViewGroup>(Resource.Id.scroll_step_3).Visibility = View.FindViewById<ViewGroup>(Resource.Id.bottom_container).Visibility = bottomContainer.Visibility = ViewStates.Gone;
                    View.FindViewById<ViewGroup>(Resource.Id.ll_step_3_confirm_skip).Visibility = ViewStates.Visible;
                };

                cancelButton.Click += (sender, e) =>
                {
                    SignupActivity.NavigateToPreviousStep();
                };

                View.FindViewById<ViewGroup>(Resource.Id.v_no_board_mls_container).Click += (sender, e) =>
                {
                    ZENDENIXHelper.CallZENDENIX("Registration");
                };

                // Closes the confirmation panel and brings the form back without saving.
                View.FindViewById<Button>(Resource.Id.v_step_3_confirm_yes).Click += (sender, e) =>
                {
                    View.FindViewById<ViewGroup>(Resource.Id.ll_step_3_confirm_skip).Visibility = ViewStates.Gone;
                    var bottomContainer = (View.Parent as ViewGroup).FindViewById<ViewGroup>(Resource.Id.v_footer_container);
                    View.FindViewById<ViewGroup>(Resource.Id.scroll_step_3).Visibility = View.FindViewById<ViewGroup>(Resource.Id.bottom_container).Visibility = bottomContainer.Visibility = ViewStates.Visible;
                };

                // Closes the confirmation panel, restores the form, then saves the user with
                // whatever sources exist, possibly none.
                View.FindViewById<Button>(Resource.Id.v_step_3_confirm_no).Click += (sender, e) =>
                {
                    View.FindViewById<ViewGroup>(Resource.Id.ll_step_3_confirm_skip).Visibility = ViewStates.Gone;
                    var bottomContainer = (View.Parent as ViewGroup).FindViewById<ViewGroup>(Resource.Id.v_footer_container);
                    View.FindViewById<ViewGroup>(Resource.Id.scroll_step_3).Visibility = View.FindViewById<ViewGroup>(Resource.Id.bottom_container).Visibility = bottomContainer.Visibility = ViewStates.Visible;

                    SaveUser();
                };
            }
        }

        /// <summary>
        /// The skip button shows only while no sources exist. The organization picker needs a
        /// state, and the agent ID field needs both a state and a non-Cie organization.
        /// </summary>
        private void UpdateVisibility(Boolean updateAddContainer = false)
        {
            if (IsSignup)
            {
                skipButton.Visibility = !Data.Step3.ListingSources.Any() ? ViewStates.Visible : ViewStates.Gone;
            }

            View.FindViewById<ViewGroup>(Resource.Id.v_listing_sources_container).Visibility = View.FindViewById<CachedImageView>(Resource.Id.v_listing_sources_image).Visibility = Data.Step3.ListingSources.Any() ? ViewStates.Visible : ViewStates.Gone;
            View.FindViewById<ViewGroup>(Resource.Id.v_organization_select_container).Visibility = SelectedState != null ? ViewStates.Visible : ViewStates.Gone;
            agentIdText.Visibility = SelectedState != null && SelectedOrganization != null && SelectedOrganization.StatusType != OrgStatusType.Cie ? ViewStates.Visible : ViewStates.Gone;

            // Only callers that changed the source list pass true, so picking from the spinners
            // doesn't collapse a form the user opened through add-another.
            if (updateAddContainer)
            {
                addAnotherButton.Visibility = Data.Step3.ListingSources.Any() ? ViewStates.Visible : ViewStates.Gone;
                addContainer.Visibility = !Data.Step3.ListingSources.Any() ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Does nothing in profile mode. In signup mode, Next is enabled and shown only when at
        /// least one listing source exists, and the flag goes on to the base overload.
        /// </summary>
        protected override void UpdateNextButton()
        {
            if (!IsSignup)
                return;

            var enabled = Data.Step3.ListingSources.Any();

            nextButton.Enabled = enabled;
            nextButton.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;

            UpdateNextButton(enabled);
        }

        /// <summary>
        /// Runs the lookup off the UI thread. On a null result it shows an error and leaves States
        /// null, so a later forward Init tries again.
        /// </summary>
        private void GetStates()
        {
            Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var states = await DataSdk.Orgs.GetOrgStateLookupsAsync();
                if (states == null)
                {
                    Activity.NotificationDialogBuilder().Error("Error retrieving states");
                    return;
                }

                Data.Step3.States = states;

                PopulateStates();
            })), "Loading states...", "Error retrieving states");
        }

        private void PopulateStates()
        {
            // Built on the calling thread. Each state's nullable Value is unwrapped as the item
            // key, and the placeholder uses key 0.
            var items = Data.Step3.States.Select(s => new KeyValuePair<String, Int32>(s.Description, s.Value.Value)).ToList();
            items.Insert(0, new KeyValuePair<String, Int32>("Select a State:", 0));

            // Adapter and view changes go through RunOnUi because this is also reached from the
            // background task in GetStates.
            Activity.RunOnUi(() =>
            {
                var adapter = new KeyValuePairListSpinnerAdapter<Int32>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, items, true);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                stateSpinner.Adapter = adapter;

                var textview = stateSpinner.GetChildAt(0) as TextView;
                textview?.SetTextColor(Resource.Color.text_color);

                stateSpinner.RequestFocus();
            });
        }

        /// <summary>
        /// Stores the state before fetching, so a later reselection of the same state can reuse the
        /// cached organizations in the state handler.
        /// </summary>
        private void GetOrganizations()
        {
            Data.Step3.SelectedState = SelectedState;

            Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var orgs = await DataSdk.Orgs.GetOrgLookupsAsync(SelectedState.Value.Value);
                if (orgs == null)
                {
                    Activity.NotificationDialogBuilder().Error("Error retrieving organizations");
                    return;
                }

                Data.Step3.Organizations = orgs;

                PopulateOrganizations();

            })), "Loading organizations...", "Error retrieving organizations");
        }

        /// <summary>
        /// selectedPosition is a spinner position that already counts the placeholder; when it is
        /// null, no selection is set.
        /// </summary>
        private void PopulateOrganizations(Int32? selectedPosition = null)
        {
            var items = Data.Step3.Organizations.Select(s => new KeyValuePair<String, String>(s.Name, s.OrgId)).ToList();
            // The placeholder key is an empty string, while real items use their OrgId as key.
            items.Insert(0, new KeyValuePair<String, String>("Select an Organization:", ""));

            Activity.RunOnUi(() =>
            {
                var adapter = new KeyValuePairListSpinnerAdapter<String>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, items, true);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                organizationSpinner.Adapter = adapter;

                var textview = organizationSpinner.GetChildAt(0) as TextView;
                textview?.SetTextColor(Resource.Color.text_color);

                if (selectedPosition.HasValue)
                    organizationSpinner.SetSelection(selectedPosition.Value);

                organizationSpinner.RequestFocus();
            });
        }

        /// <summary>
        /// The agent ID is checked remotely only when step 1's NrdsId parses to a positive integer.
        /// Text such as "abc" or "0" gives 0 and is treated as invalid without any call.
        /// </summary>
        private void ValidateAgentId(Action callback)
        {
            Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                Int32 nrdsId = 0;
                Int32.TryParse(Data.Step1.NrdsId, out nrdsId);
                var valid = nrdsId > 0;
                if (valid)
                    valid = await DataSdk.Orgs.IsAgentIdValidAsync(SelectedOrganization.OrgId, agentIdText.Text, nrdsId, Data.Step1.LastName ?? "");

                // The step may be disposed while the check is awaited; it then stops before
                // showing dialogs or touching views.
                if (Disposed)
                    return;

                if (!valid)
                {
                    var errorString = "Error validating Agent ID";
                    Activity.NotificationDialogBuilder().ValidationFailure(errorString);

                    Analytics.Event(new AnalyticsEvent
                    {
                        Action = "Registration Failure",
                        Attributes = new Dictionary<String, String>
                        {
                            {"Error Message", errorString},
                        },
                    });
                }

                Activity.RunOnUi(() =>
                {
                    // The source is added whether or not the ID passed, with the result recorded
                    // in IsAgentIdValid. A failure only adds the validation dialog and analytics
                    // event above.
                    AddListingSource(valid);

                    if (IsSignup)
                    {
                        ResetForm();
                        callback?.Invoke();
                    }
                    else
                    {
                        SaveUser();
                    }
                });
            })), "Validating...", "Error validating Agent ID");
        }


        /// <summary>
        /// Needs a selected state. A source with the same state value, organization ID and agent ID
        /// is replaced rather than duplicated, so its validity flag updates and it moves to the
        /// end.
        /// </summary>
        private void AddListingSource(Boolean isValid)
        {
            if (SelectedState == null)
                return;

            var sources = Data.Step3.ListingSources;
            var existingSource = sources.FirstOrDefault(s => s.State != null && s.State.Value == SelectedState.Value && s.Organization != null && s.Organization.OrgId == SelectedOrganization.OrgId && s.AgentId == agentIdText.Text);
            if (existingSource != null) sources.Remove(existingSource);

            sources.Add(new ListingSource
            {
                State = SelectedState,
                Organization = SelectedOrganization,
                AgentId = agentIdText.Text,
                IsAgentIdValid = isValid,
                IsPreferred = !sources.Any(),
            });
            preferredListingSource = sources.FirstOrDefault(m => m.IsPreferred);

            // The adapter is created on the first add and updated in place afterwards.
            if (listingSourcesListView.Adapter == null)
                listingSourcesListView.Adapter = new ListingSourceListAdapter(Resource.Layout.li_listing_source, sources, ChangedListingSource);
            else
                (listingSourcesListView.Adapter as ListingSourceListAdapter).Update(sources);

            listingSourcesListView.SetHeightBasedOnChildren();
            UpdateVisibility(true);

            // Sources whose organization has Secondary or BoardDirect status still count, with an
            // added warning.
            if (SelectedOrganization.StatusType == OrgStatusType.Secondary || SelectedOrganization.StatusType == OrgStatusType.BoardDirect)
                Activity.NotificationDialogBuilder().Warning("Thanks, your MLS isn't live yet so you will only see a partial data set");

            refresh?.Invoke(sources.Any());

            Analytics.Event(new AnalyticsEvent
            {
                Action = "MLS/CIE Sources Added",
                Attributes = new Dictionary<String, String>
                {
                    {"State", SelectedState.Description},
                    {"Organization", SelectedOrganization.Name},
                }
            });
        }

        /// <summary>
        /// Given to the list adapter as its change callback; it resizes the list and updates the
        /// controls. In profile mode it also saves every change at once.
        /// </summary>
        private void ChangedListingSource()
        {
            listingSourcesListView.SetHeightBasedOnChildren();
            UpdateVisibility(true);

            if (!IsSignup)
                SaveUser();

            refresh?.Invoke(Data.Step3.ListingSources.Any());
            UpdateNextButton();
        }

        /// <summary>
        /// Copies the current selections into Data.Step3 so the model's own Validate sees them,
        /// then shows errors for state and organization on their text fields rather than on the
        /// spinners.
        /// </summary>
        protected override Boolean Validate(Boolean showErrors = true)
        {
            var stateText = View.FindViewById<EditText>(Resource.Id.v_state_text);
            var organizationText = View.FindViewById<EditText>(Resource.Id.v_organization_text);
            stateText.Error = null;
            organizationText.Error = null;
            agentIdText.Error = null;

            Data.Step3.SelectedState = SelectedState;
            Data.Step3.SelectedOrganization = SelectedOrganization;
            Data.Step3.AgentId = agentIdText.Text;

            var results = Data.Step3.Validate();
            if (showErrors)
            {
                agentIdText.SetErrorIfFailedValidation(nameof(Data.Step3.AgentId), results);
                organizationText.SetErrorIfFailedValidation(nameof(Data.Step3.SelectedOrganization), results);
                stateText.SetErrorIfFailedValidation(nameof(Data.Step3.SelectedState), results);
            }

            // Valid only when the model returns no validation results at all.
            return !results.Any();
        }

        /// <summary>
        /// callback runs only in signup mode after a successful add. In profile mode the profile is
        /// saved instead, and the callback is ignored.
        /// </summary>
        private void SubmitForm(Action callback = null)
        {
            if (!Validate())
                return;

            Blur();

            // Cie organizations have no agent ID field, so the source is added as valid without a
            // remote check.
            if (SelectedOrganization.StatusType == OrgStatusType.Cie)
            {
                AddListingSource(true);

                if (IsSignup)
                {
                    ResetForm();
                    callback?.Invoke();
                }
                else
                {
                    SaveUser();
                }
            }
            else
                ValidateAgentId(callback);
        }

        /// <summary>
        /// Invokes the appropriate action based on what state the step and app are in when submitted
        /// </summary>
        private void Next()
        {
            // With a complete form the typed source is added first, then SaveUser runs as the
            // callback. If any field is missing but sources exist, the partial input is ignored
            // and the user is saved. With no sources, a confirmation panel is shown.
            if (EnteredFormData)
                SubmitForm(SaveUser);
            else if (!Data.Step3.ListingSources.Any())
            {
                // Unlike the skip button, this path leaves the footer in the parent view visible.
                View.FindViewById<ViewGroup>(Resource.Id.scroll_step_3).Visibility = View.FindViewById<ViewGroup>(Resource.Id.bottom_container).Visibility = ViewStates.Gone;
                View.FindViewById<ViewGroup>(Resource.Id.ll_step_3_confirm_skip).Visibility = ViewStates.Visible;
            }
            else
                SaveUser();
        }

        private void SaveUser()
        {
            if (IsSignup)
                CreateUser();
            else
                UpdateProfile();
        }

        /// <summary>
        /// Builds the request from step 3 using step 2, and on success signs in with step 2's email
        /// and password. Missing required data sends the user to login; otherwise signup moves on
        /// to the next step.
        /// </summary>
        private void CreateUser()
        {
            Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var request = Data.Step3.ToRequest(Data.Step2);

                var status = await DataService.Auth.CreateUserAsync(request);
                if (status == AuthEnums.SignUpStatus.Success)
                {
                    SigninDataResponse result;
                    try
                    {
                        result = await DataService.Auth.SignInAndGetRequiredDataAsync(Data.Step2.EmailAddress, Data.Step2.Password, false);
                        Activity.RunOnUi(() =>
                        {
                            ResetForm();
                            if (result.IsMissingData)
                                SignupActivity.RedirectToLogin();
                            else
                                SignupActivity.NavigateToNextStep();
                        });
                    }
                    catch (Exception e)
                    {
                        TaskActionsDroid.ProcessError(e);
                        TaskActionsDroid.ToastError("Error signing in");

                        SignupActivity.RedirectToLogin();
                    }
                }
                else
                {
                    Activity.RunOnUi(() =>
                    {
                        // Only the UnsupportedClientVersion and Error statuses go back a step;
                        // every non-success status shows its description as a toast.
                        if (status == AuthEnums.SignUpStatus.UnsupportedClientVersion || status == AuthEnums.SignUpStatus.Error)
                            SignupActivity.NavigateToPreviousStep();

                        TaskActionsDroid.ToastError(status.ToDescription());
                    });
                }
            })), "Signing up...", "Error signing up");
        }

        /// <summary>
        /// Merges the listing sources into the current profile with AddOrgAgents, saves it, and
        /// reports through the application's current activity.
        /// </summary>
        private void UpdateProfile()
        {
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var user = AuthContext.Profile;
                user = Data.Step3.AddOrgAgents(user, Data.Step3.ListingSources);
                await AuthContext.SaveProfileAsync(user);

                // Refreshed after saving so the following ResetForm keeps the preferred flag on
                // this source.
                preferredListingSource = Data.Step3.ListingSources.FirstOrDefault(m => m.IsPreferred);

                Activity.RunOnUi(ResetForm);
                ApplicationContext.Activity.NotificationDialogBuilder().Ok("Your profile has been updated");
            })), "Saving profile...", "Error saving profile");
        }

        public void ResetForm()
        {
            if (preferredListingSource != null)
            {
                // in case multiple were saved as preferred
                Data.Step3.ListingSources.ForEach(m => m.IsPreferred = false);
                // Only the remembered instance keeps the flag, so the list ends with exactly one
                // preferred source.
                preferredListingSource.IsPreferred = true;

                if (listingSourcesListView.Adapter is ListingSourceListAdapter adapter)
                    adapter.NotifyDataSetChanged();
            }

            // Both spinners go back to their placeholders and the agent ID is cleared.
            // UpdateVisibility(true) then collapses the entry form whenever sources exist.
            stateSpinner.SetSelection(0);
            organizationSpinner.SetSelection(0);
            agentIdText.Text = String.Empty;

            UpdateVisibility(true);
            UpdateNextButton();
            Blur();
        }

        /// <summary>
        /// Returns true to consume the back press while the confirmation panel is visible and
        /// restores the form. Returns false so the caller handles back otherwise.
        /// </summary>
        public override Boolean HandleBackButton()
        {
            var step3NoMlsConfirmation = View.FindViewById<ViewGroup>(Resource.Id.ll_step_3_confirm_skip);
            if (step3NoMlsConfirmation.Visibility == ViewStates.Visible)
            {
                step3NoMlsConfirmation.Visibility = ViewStates.Gone;
                var bottomContainer = (View.Parent as ViewGroup).FindViewById<ViewGroup>(Resource.Id.v_footer_container);
                View.FindViewById<ViewGroup>(Resource.Id.scroll_step_3).Visibility = View.FindViewById<ViewGroup>(Resource.Id.bottom_container).Visibility = bottomContainer.Visibility = ViewStates.Visible;
                return true;
            }

            return false;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (!Disposed && isDisposing)
            {
                // The adapter is detached from the list before being disposed, so the list no
                // longer holds a disposed adapter.
                if (listingSourcesListView.Adapter is ListingSourceListAdapter adapter)
                {
                    listingSourcesListView.Adapter = null;
                    adapter.Dispose();
                }
            }

            base.Dispose(isDisposing);
        }

        #region Properties

        /// <summary>
        /// Maps the spinner position to the cached list: position 0, or -1 when nothing is
        /// selected, gives null, and position 3 gives States[2]. This assumes States hasn't changed
        /// since the adapter was built.
        /// </summary>
        private LookupViewModelOfNullableInt32 SelectedState
        {
            get
            {
                if (stateSpinner.SelectedItemPosition < 1)
                    return null;

                return Data.Step3.States[stateSpinner.SelectedItemPosition-1];
            }
        }

        /// <summary>
        /// Same offset as SelectedState, applied to the cached Organizations list.
        /// </summary>
        private OrgLookupViewModel SelectedOrganization
        {
            get
            {
                if (organizationSpinner.SelectedItemPosition < 1)
                    return null;

                return Data.Step3.Organizations[organizationSpinner.SelectedItemPosition-1];
            }
        }

        /// <summary>
        /// A Cie organization hides and clears the agent ID, so this is false whenever a Cie
        /// organization is selected.
        /// </summary>
        private Boolean EnteredFormData =>
            SelectedState != null && SelectedOrganization != null && !String.IsNullOrEmpty(agentIdText.Text);

        /// <summary>
        /// Signup mode is simply the presence of a SignupActivity; profile editing runs without
        /// one.
        /// </summary>
        private Boolean IsSignup =>
            SignupActivity != null;

        #endregion
    }
}
