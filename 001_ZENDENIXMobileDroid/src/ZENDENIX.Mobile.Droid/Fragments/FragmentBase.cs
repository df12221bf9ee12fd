/*
 * Base for the app's fragments: it resolves shared services at construction, gives each instance
 * Guid ids that survive re-creation, and sets up the custom action bar. OnCreate resolves the ids
 * from arguments and saved state, then calls OnRestoringState when there is saved state.
 * OnActivityCreated registers the fragment tag, OnResume reports the screen to analytics,
 * OnCreateOptionsMenu configures the action bar, and OnDestroy disposes the message subscriptions
 * and schedules a collection. PropertyMode picks the Theme, and the Theme gives the action bar its
 * color.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.AmbientEnums;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class FragmentBase : Fragment
    {
        #region Fields

        /// <summary>
        /// These id keys are read by CreateIds from both arguments and saved state, and written by
        /// OnSaveInstanceState.
        /// </summary>
        public const string INSTANCE_ID = "zendenix:fragment-instance-id";
        public const string CALLER_ID = "zendenix:fragment-caller-id";
        public const string CONTAINER_ID = "zendenix:fragment-container-id";

        /// <summary>
        /// Screen name sent on each resume; null or empty skips reporting.
        /// </summary>
        protected string analyticsView;

        /// <summary>
        /// Guid.Empty means not nested (see IsNested); otherwise this is the id of the hosting
        /// container, whose data entry may be shared.
        /// </summary>
        public Guid ContainerId;
        #endregion

        #region Constructors

        /// <summary>
        /// Each construction gets a new InstanceId, which CreateIds replaces when the arguments or
        /// saved state carry one.
        /// </summary>
        protected FragmentBase()
        {
            this.loggingService = ServiceLocator.Get<ILoggingService>();
            Analytics = ServiceLocator.Get<IAnalyticsService>();
            Cache = ServiceLocator.Get<ICacheService>();
            Settings = ServiceLocator.Get<ISettingsService>();
            MessageHub = ServiceLocator.Get<ITinyMessengerHub>();
            Subscriptions = new SubscriptionList();
            LifetimeListeners = new List<IFragmentLifetimeListener>();

            this.InstanceId = Guid.NewGuid();
            this.ContainerId = Guid.Empty;
        }
        #endregion

        #region Lifecycle Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Needed so OnCreateOptionsMenu runs, and with it ConfigureActionBar.
            SetHasOptionsMenu(true);

            CreateIds(savedInstanceState);

            base.OnCreate(savedInstanceState);

            // Subclass restoring runs only after the platform's own restore.
            if(savedInstanceState != null)
            {
                OnRestoringState(savedInstanceState);
            }
        }

        /// <summary>
        /// Saved state overrides arguments, which override the current value; a missing key keeps
        /// the current value. Example: arguments carry A and saved state carries B, so InstanceId
        /// ends as B.
        /// </summary>
        protected void CreateIds(Bundle savedInstanceState)
        {
            if(Arguments != null)
            {
                this.InstanceId = Arguments.GetGuid(INSTANCE_ID, this.InstanceId);
                this.ContainerId = Arguments.GetGuid(CONTAINER_ID, this.ContainerId);
            }

            if(savedInstanceState != null)
            {
                this.InstanceId = savedInstanceState.GetGuid(INSTANCE_ID, this.InstanceId);
                this.ContainerId = savedInstanceState.GetGuid(CONTAINER_ID, this.ContainerId);
            }
        }

        protected virtual void OnRestoringState(Bundle savedInstanceState) { }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            SetFragmentTag();
        }

        /// <summary>
        /// Tags are registered only when hosted by a SecureActivity.
        /// </summary>
        protected virtual void SetFragmentTag()
        {
            if (SecureActivity != null)
            {
                NavigationHelper.SetFragmentTag(this);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            OnResumeViewChange();
        }

        /// <summary>
        /// The screen is tagged with the current AuthContext property mode.
        /// </summary>
        protected virtual void OnResumeViewChange()
        {
            if (!string.IsNullOrEmpty(analyticsView))
            {
                Analytics.Screen(analyticsView, AuthContext.PropertyMode.ToString(), true);
            }
        }

        /// <summary>
        /// Saving the ids lets a recreated fragment keep its InstanceId, which keys its stored data
        /// and background work.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            this.OnViewSaveInstanceState(outState);

            outState.PutString("zendenix:fragment-name", Name);

            outState.PutGuid(INSTANCE_ID, this.InstanceId);
            outState.PutGuid(CONTAINER_ID, this.ContainerId);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// The action bar is reconfigured every time the options menu is created.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            ConfigureActionBar();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// False means not handled; DataFragmentBase returns this value after doing its own
        /// cleanup.
        /// </summary>
        public virtual bool OnBackPressed()
        {
            return false;
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Codes 100–101 go to the profile view builder when settings are open, and never reach
            // base, even when settings are closed.
            if(requestCode >= 100 && requestCode <= 101)
            {
                if(SettingsHelper.IsOpen)
                {
                    SettingsHelper.ProfileViewBuilder.OnActivityResult(requestCode, resultCode, data);
                }
                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Subscriptions are disposed before base teardown so no hub message is handled during it;
        /// a collection is requested 5 s later on a thread pool thread.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.Subscriptions != null)
            {
                this.Subscriptions.Dispose();
            }

            base.OnDestroy();

            Task.Run(async () =>
            {
                await Task.Delay(5.Seconds());
                System.GC.Collect();
            }).LogExceptions();
        }

        #endregion

        #region ActionBar

        /// <summary>
        /// Needs the custom action bar view. A null or empty subtitle hides that line with Gone, so
        /// the layout collapses around it.
        /// </summary>
        protected virtual void SetTitle(string title, string subtitle = null)
        {
            var activity = Activity;

            if (activity == null || activity.ActionBar == null || activity.ActionBar.CustomView == null)
                return;

            var actionBar = activity.ActionBar.CustomView;
            var txtTitle = actionBar.FindViewById<TextView>(Resource.Id.actionbar_title);

            if(txtTitle != null)
            {
                txtTitle.Text = title;
            }

            var txtSubTitle = actionBar.FindViewById<TextView>(Resource.Id.actionbar_subtitle);
            if (txtSubTitle != null)
            {
                txtSubTitle.Text = subtitle ?? "";
                txtSubTitle.Visibility = txtSubTitle.Text.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        protected virtual void SetTitle()
        {
            SetTitle(Title);
        }

        /// <summary>
        /// Built-in home, title and logo are turned off in favour of the custom view, then subclass
        /// view updates, button wiring and color follow in that order.
        /// </summary>
        protected virtual void ConfigureActionBar()
        {
            var activity = Activity;

            if (activity == null || activity.ActionBar == null)
                return;

            var actionBar = activity.ActionBar;
            actionBar.Show();
            actionBar.SetDisplayShowHomeEnabled(false);
            actionBar.SetDisplayShowCustomEnabled(true);
            actionBar.SetDisplayShowTitleEnabled(false);
            actionBar.SetDisplayUseLogoEnabled(false);

            UpdateActionBarView(actionBar);
            SetupDefaultActionBarEvents(actionBar);
            SetupCustomActionBarEvents(actionBar);
            UpdateActionBarColor();
        }

        /// <summary>
        /// Called from ConfigureActionBar and on PropertyModeRefreshMessage; the color comes from
        /// Theme, which follows PropertyMode.
        /// </summary>
        protected void UpdateActionBarColor()
        {
            var actionBar = Activity.ActionBar;

            if (actionBar.CustomView != null)
            {
                actionBar.CustomView.SetBackgroundColor(this.Theme.ActionBarBackgroundColorId);
            }
        }

        protected virtual void UpdateTheme()
        {
            var activity = Activity;

            if (activity == null || activity.ActionBar == null)
                return;

            var actionBar = activity.ActionBar;

            if (actionBar.CustomView != null)
            {
                actionBar.CustomView.SetBackgroundColor(this.Theme.ActionBarBackgroundColorId);
            }
        }

        protected virtual void UpdateActionBarView(ActionBar actionBar)
        {
        }

        protected virtual void SetupCustomActionBarEvents(ActionBar actionBar)
        {

        }

        protected virtual void SetupDefaultActionBarEvents(ActionBar actionBar)
        {
            SetupDefaultActionBarEvents(actionBar, true);
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated configuration doesn't attach it
        /// twice. Passing false leaves the home button for a subclass to wire.
        /// </summary>
        protected virtual void SetupDefaultActionBarEvents(ActionBar actionBar, bool handleHomeButtonClick)
        {
            if (actionBar == null || actionBar.CustomView == null)
                return;

            var actionBarLayout = actionBar.CustomView;

            if (actionBarLayout != null)
            {
                var searchButton = actionBarLayout.FindViewById<ImageButton>(Resource.Id.actionbar_search);
                var homeButton = actionBarLayout.FindViewById<ImageButton>(Resource.Id.actionbar_home);
                var backButton = actionBarLayout.FindViewById<ImageButton>(Resource.Id.actionbar_back);

                if (homeButton != null & handleHomeButtonClick)
                {
                    homeButton.Click -= ActionBar_HomeButton_Click;
                    homeButton.Click += ActionBar_HomeButton_Click;
                }

                if (searchButton != null)
                {
                    searchButton.Click -= ActionBar_SearchButton_Click;
                    searchButton.Click += ActionBar_SearchButton_Click;
                }

                if (backButton != null)
                {
                    backButton.Click -= ActionBar_BackButton_Click;
                    backButton.Click += ActionBar_BackButton_Click;
                }   
            }
        }

        protected virtual void ActionBar_BackButton_Click(object sender, EventArgs e)
        {
            NavigationHelper.Back();
        }

        protected virtual void ActionBar_SearchButton_Click(object sender, EventArgs e)
        {
            // Tablets open SearchFragment directly; phones return home to the Search page.
            if (ScreenHelper.IsTablet)
            {
                NavigationHelper.Redirect<SearchFragment>();
            }
            else
            {
                NavigationHelper.BackHome(AmbientPage.Search);
            }
        }

        void ActionBar_HomeButton_Click(object sender, EventArgs e)
        {
            NavigationHelper.BackHome();
        }
        #endregion

        #region Helpers

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // An empty grantResults skips both subclass handling and the hub message; a true
            // result from HandlePermissionResult also skips the message and the base call.
            if (grantResults.Length > 0)
            {            
                if (HandlePermissionResult(requestCode, permissions, grantResults))
                    return;

                ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new PermissionsChangedMessage(this, requestCode, permissions, grantResults));
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Subclasses return true to consume a permission result.
        /// </summary>
        protected virtual bool HandlePermissionResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            return false;
        }

        public virtual void RunOnUi(Action action)
        {
            Activity.RunOnUi(action);
        }

        public Action RunOnUiAction(Action action)
        {
            return Activity.RunOnUiAction(action);
        }

        public void Log(string message, LogLevel? logLevel = default(LogLevel?))
        {
            this.loggingService.Log(logLevel ?? LogLevel.Error, message);
        }

        /// <summary>
        /// Detaching and attaching in one transaction rebuilds the view while keeping this fragment
        /// instance, so OnCreateView runs again.
        /// </summary>
        public void Reload()
        {
            RunOnUi(() =>
            {
                FragmentManager.BeginTransaction()
                    .Detach(this)
                    .Attach(this)
                    .Commit();
            });
        }
        #endregion

        #region Properties

        public virtual string Title
        {
            get
            {
                return Activity.Resources.GetString(Resource.String.app_name);
            }
        }

        /// <summary>
        /// The full type name, used for toast matching and saved state.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Falls back to ApplicationContext.Activity when the fragment isn't attached.
        /// </summary>
        public new Activity Activity
        {
            get
            {
                return base.Activity ?? ApplicationContext.Activity;
            }
        }

        protected SecureActivity SecureActivity
        {
            get
            {
                return this.Activity as SecureActivity;
            }
        }

        /// <summary>
        /// Null when there is no parent or the parent isn't a TParent.
        /// </summary>
        protected TParent TypedParentFragment<TParent>() where TParent : FragmentBase
        {
            return ParentFragment as TParent;
        }

        protected bool IsTopFragment
        {
            get
            {
                return NavigationHelper.CurrentFragment == this;
            }
        }

        protected bool IsLandscape
        {
            get
            {
                return ApplicationContext.Activity != null && ApplicationContext.Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            }
        }

        protected bool IsNested
        {
            get
            {
                return this.ContainerId != Guid.Empty;
            }
        }

        /// <summary>
        /// When true, DataFragmentBase keys its data by ContainerId and leaves persisting and
        /// removal to the container.
        /// </summary>
        protected virtual bool SharesDataWithContainer
        {
            get { return false; }
        }

        private ILoggingService loggingService { get; set; }
        protected IAnalyticsService Analytics { get; private set; }
        protected ICacheService Cache { get; private set; }
        protected ISettingsService Settings { get; private set; }
        protected ITinyMessengerHub MessageHub { get; private set; }
        protected internal List<IFragmentLifetimeListener> LifetimeListeners { get; protected set; }
        protected SubscriptionList Subscriptions { get; set; }

        public Android.Graphics.Typeface DefaultTypeface
        {
            get
            {
                return DefaultTypeTextFactory.GetDefaultTypeface(ApplicationContext.Activity);
            }
        }

        public Guid InstanceId { get; set; }

        /// <summary>
        /// DataFragmentBase overrides this with the mode of its data.
        /// </summary>
        public virtual Shared.Sdk.PropertyMode PropertyMode
        {
            get
            {
                return AuthContext.PropertyMode;
            }
        }

        protected virtual ApplicationTheme Theme
        {
            get
            {
                return ApplicationTheme.Get(this.PropertyMode);
            }
        }
        #endregion
    }
}
