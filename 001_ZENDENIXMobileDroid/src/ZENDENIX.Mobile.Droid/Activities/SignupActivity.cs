/*
 * Hosts a four-step signup flow in a single activity. Builders for the steps are kept in an
 * ordered list, and UpdateStep hides every step view, initializes the current one, animates the
 * progress bar and logs the step. The SignupContext and step index come from the intent on first
 * launch, from the saved bundle on re-creation, and from OnNewIntent when the single-task activity
 * is reused. Back navigation lets the current step consume it first, and permission and activity
 * results meant for the last step are forwarded to the fourth builder.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTask)]
    public class SignupActivity : AccountActivityBase
    {
        /// <summary>
        /// Key for the SignupContext, used both in launching intents and in the saved instance
        /// bundle.
        /// </summary>
        public const string EXTRA_DATA = "zendenix:signup_data";
        /// <summary>
        /// Key for the step index, used in intents and in the saved bundle alike.
        /// </summary>
        public const string EXTRA_STEP = "zendenix:signup_step";

        public SignupContext Data { get; set; }
        /// <summary>
        /// List order sets the step indices 0–3 used by UpdateStep, OnBackPressed and the result
        /// forwarding to index 3.
        /// </summary>
        List<SignupStepBuilderBase> steps;
        /// <summary>
        /// Must stay within 0–3, because CurrentStep indexes the list directly.
        /// </summary>
        int currentStepIndex;

        #region Activity
        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Signup";
            base.OnCreate(bundle);

            // A fresh launch takes data from the intent, or a new context if none is given.
            // Re-creation takes it from the bundle written by OnSaveInstanceState.
            if (bundle == null)
                Data = Intent.GetObject<SignupContext>(EXTRA_DATA) ?? new SignupContext();
            else
                Data = bundle.GetObject<SignupContext>(EXTRA_DATA);

            // Falls back to step 0 when the intent has no step extra.
            var currentStep = bundle != null ? bundle.GetInt(EXTRA_STEP) : Intent.GetIntExtra(EXTRA_STEP, 0);

            SetContentView(Resource.Layout.SignupLayout);

            SetupActionBar();
            SetupSteps(currentStep);
            HandleKeyboard();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // On tablets the form containers are widened after the views exist. Ids not present in
            // the layout come back null and are skipped.
            if (ScreenHelper.IsTablet)
            {
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupAddressTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupAddress1TabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupAddress2TabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupCityTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupStateCodeTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupZipCodeTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupCountryTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupFirstNameTabletContainer));
                ResizeTabletContainer(FindViewById<ViewGroup>(Resource.Id.signupLastNameTabletContainer));
            }
        }

        void ResizeTabletContainer(ViewGroup view)
        {
            if (view != null)
            {
                var layoutParams = view.LayoutParameters;
                // GetDimension returns pixels as a float; Convert.ToInt32 rounds it to an int
                // width.
                layoutParams.Width = Convert.ToInt32(Resources.GetDimension(Resource.Dimension.tablet_form_width));
                view.LayoutParameters = layoutParams;
            }
        }
        #endregion

        #region View Setup
        void SetupSteps(int currentStep)
        {
            steps = new List<SignupStepBuilderBase>
            {
                new SignupStep1Builder(this),
                new SignupStep2Builder(this),
                new SignupStep3Builder(this),
                new SignupStep4Builder(this)
            };

            UpdateStep(currentStep);
        }

        /// <summary>
        /// The current step may consume back itself. From step 0 the user leaves to login;
        /// otherwise the previous step shows with isNext false, so the progress bar shrinks.
        /// </summary>
        public void NavigateToPreviousStep()
        {
            if (CurrentStep.HandleBackButton())
                return;

            if (currentStepIndex == 0)
            {
                RedirectToLogin();
                return;
            }

            UpdateStep(currentStepIndex - 1, false);
        }

        /// <summary>
        /// Hides the keyboard before the next step is shown.
        /// </summary>
        public void NavigateToNextStep()
        {
            this.HideKeyboard();
            UpdateStep(currentStepIndex + 1);
        }

        void UpdateStep(int stepIndex, bool isNext = true)
        {
            currentStepIndex = stepIndex;

            // Every step view is hidden before the current step initializes.
            steps.ForEach(s => s.View.Visibility = ViewStates.Gone);

            CurrentStep.Init(isNext);

            var progressBarPoint = FindViewById<View>(Resource.Id.signupProgressBarTopPoint);
            // Integer division into thirds. With a 1080 px screen, stepWidth is 360, so steps 0–3
            // end at widths 0, 360, 720 and 1080. Going forward to step 2 animates from 360 to
            // 720, and going back from step 3 to step 2 animates from 1080 to 720.
            var stepWidth = ScreenHelper.GetDimensions().X / 3;

            switch (stepIndex)
            {
                case 0:
                    if (!isNext)
                        AnimationHelper.Width(progressBarPoint, stepWidth, 0);

                    break;
                case 1:
                    AnimationHelper.Width(progressBarPoint, isNext ? 0 : stepWidth * 2, stepWidth);
                    break;
                case 2:
                    AnimationHelper.Width(progressBarPoint, isNext ? stepWidth : stepWidth * 3, stepWidth * 2);
                    break;
                case 3:
                    // Reaching the last step hides the action bar back button, and no branch shows
                    // it again.
                    HideActionBarPreviousButton();
                    AnimationHelper.Width(progressBarPoint, stepWidth * 2, stepWidth * 3);
                    break;
            }

            // Step numbers are logged 1-based, so index 0 is reported as "1".
            Analytics.Event(new AnalyticsEvent
            {
                Action = "Registration Step Viewed",
                Attributes = new Dictionary<string, string> { { "Step", (stepIndex + 1).ToString() } }
            }, true);
        }

        void HandleKeyboard()
        {
            // While the soft keyboard is open, the progress bar, custom action bar and footer are
            // hidden to free space. They are shown again when the keyboard closes.
            new SoftKeyboardLayoutListener(ContentView).SoftKeyboardChanged += (sender, e) =>
            {
                var customActionBar = ContentView.FindViewById<ViewGroup>(Resource.Id.signupCustomActionBar);
                ContentView.FindViewById<ViewGroup>(Resource.Id.signupProgress).Visibility =
                    customActionBar.Visibility =
                    ContentView.FindViewById<ViewGroup>(Resource.Id.signupFooterLayout).Visibility = e ? ViewStates.Gone : ViewStates.Visible;
            };
        }

        /// <summary>
        /// The hardware back button on steps 0 and 3 goes straight to login without asking the
        /// step. Steps 1 and 2 go through NavigateToPreviousStep.
        /// </summary>
        public override void OnBackPressed()
        {
            switch (currentStepIndex)
            {
                case 0:
                case 3:
                    RedirectToLogin();
                    break;
                default:
                    NavigateToPreviousStep();
                    break;
            }
        }

        #endregion

        #region Activity Override
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            Log("New intent received for SignupActivity: {0}".WithFormat(intent.Extras));

            // An intent with no extras leaves the current data and step unchanged.
            if (intent.Extras == null)
                return;

            // Update the existing instance status for when 'OnRestoreInstanceState' isn't called - e.g. app is in the background
            var passedData = intent.GetObject<SignupContext>(EXTRA_DATA) ?? new SignupContext();
            // Passes the incoming context to Update on the existing Data instance instead of
            // replacing the object.
            Data.Update(passedData);

            // Defaults to step 0 if the new intent carries no step.
            var currentStep = intent.GetIntExtra(EXTRA_STEP, 0);

            UpdateStep(currentStep);

            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Returns false on every path. Denied requests do nothing, code 511 places a call to the
        /// stored number, 518 goes to the fourth step, and any other code throws.
        /// </summary>
        protected override bool HandlePermissionResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            if (!grantResults.AllGranted())
                return false;

            switch (requestCode)
            {
                case 511:
                    CallHelper.Call(PermissionRequestData.PhoneNumber);
                    break;
                case 518:
                    (steps[3] as SignupStep4Builder).HandlePermissionResult(requestCode, permissions, grantResults);
                    break;
                default:
                    throw new NotSupportedException("HandlePermissionResult - requestCode: " + requestCode);
            }

            return false;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] global::Android.App.Result resultCode, Android.Content.Intent data)
        {
            // Request codes 100 and 101 are handed to the fourth step; the base class still
            // receives every result.
            if (requestCode == 100 || requestCode == 101)
                (steps[3] as SignupStep4Builder).OnActivityResult(requestCode, resultCode, data);

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Stores the data and current index under the same keys that OnCreate reads back on
        /// re-creation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutObject(EXTRA_DATA, Data);
            outState.PutInt(EXTRA_STEP, currentStepIndex);

            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            // Disposes every step builder before the activity is torn down.
            steps.ForEach(s => s.Dispose());

            base.OnDestroy();
        }

        void SetupActionBar()
        {
            ActionBar.Show();
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowCustomEnabled(true);
            ActionBar.SetDisplayShowTitleEnabled(false);
            ActionBar.SetDisplayUseLogoEnabled(false);
            ActionBar.SetCustomView(Resource.Layout.SignupActionBar);

            var customView = ActionBar.CustomView;
            customView.FindViewById<Android.Widget.ImageButton>(Resource.Id.signupHeaderBackButton).Click += (sender, e) => NavigateToPreviousStep();
            // The header continue button runs whichever step is current when it is tapped.
            customView.FindViewById<Android.Widget.Button>(Resource.Id.signupHeaderContinueButton).Click += (sender, e) => CurrentStep.SubmitAction();
        }
        void HideActionBarPreviousButton()
        {
            ActionBar.CustomView.FindViewById<Android.Widget.ImageButton>(Resource.Id.signupHeaderBackButton).Visibility = ViewStates.Gone;
        }
        #endregion

        // Abstractions
        SignupStepBuilderBase CurrentStep => steps[currentStepIndex];

        /// <summary>
        /// Exposes the same list instance that the activity uses, not a copy.
        /// </summary>
        public List<SignupStepBuilderBase> Steps => steps;
    }
}
