/*
 * Drives an eleven-page welcome guide in a ViewPager. Page 0 is an intro with an optional skip
 * button. Pages 1 to 9 show a tutorial image, heading and text looked up from position-keyed
 * resource maps. Page 10 offers close and start-over buttons. The constructor fills those maps,
 * attaches a page change listener that logs each selected page, and logs page 0 directly. Closing
 * from either end marks the guide as viewed, saves settings, opens SecureActivity when it is not
 * already active and finishes the hosting activity. Destroyed pages release their tutorial image
 * and schedule a delayed garbage collection.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using Activity = Android.App.Activity;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class WelcomePagerAdapter : ViewPagerAdapter
    {
        #region Members
        private readonly IAnalyticsService analytics;
        private readonly Activity activity;
        /// <summary>
        /// When false, both close buttons are hidden and get no click handler, while start over
        /// still works.
        /// </summary>
        private readonly bool canCloseWizard;
        /// <summary>
        /// Sent unchanged as the Source attribute of every analytics event.
        /// </summary>
        private readonly string source;
        private WelcomeViewPagerChangeListener changeListener;
        /// <summary>
        /// Keyed by pager positions 1 to 9, matching the tutorial pages. Positions 0 and 10 have no
        /// entry, and the title and description maps below follow the same keys.
        /// </summary>
        private readonly Dictionary<int, int> mocks = new Dictionary<int, int>();
        private readonly Dictionary<int, int> titles = new Dictionary<int, int>();
        private readonly Dictionary<int, int> descriptions = new Dictionary<int, int>();
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Used by the Android runtime to wrap an existing Java-side instance. The maps stay empty
        /// and the analytics, activity and listener fields stay unset.
        /// </summary>
        protected WelcomePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WelcomePagerAdapter(Activity activity, ViewPager pager, bool canCloseWizard, string source)
        {
            analytics = ZENDENIX.Mobile.Shared.ServiceLocator.Get<IAnalyticsService>();
            this.activity = activity;
            this.canCloseWizard = canCloseWizard;
            this.source = source;

            // Keys start at 1 so the first tutorial page, position 1, maps to the first mock.
            var mock = 1;
            mocks.Add(mock++, Resource.Drawable.wizard_mock_1);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_2);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_3);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_4);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_5);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_6);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_7);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_8);
            mocks.Add(mock++, Resource.Drawable.wizard_mock_9);
            
            var title = 1;
            titles.Add(title++, Resource.String.welcome_screen_heading_1);
            titles.Add(title++, Resource.String.welcome_screen_heading_2);
            titles.Add(title++, Resource.String.welcome_screen_heading_3);
            titles.Add(title++, Resource.String.welcome_screen_heading_4);
            titles.Add(title++, Resource.String.welcome_screen_heading_5);
            titles.Add(title++, Resource.String.welcome_screen_heading_6);
            titles.Add(title++, Resource.String.welcome_screen_heading_7);
            titles.Add(title++, Resource.String.welcome_screen_heading_8);
            titles.Add(title++, Resource.String.welcome_screen_heading_9);

            var description = 1;
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_1);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_2);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_3);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_4);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_5);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_6);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_7);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_8);
            descriptions.Add(description++, Resource.String.welcome_screen_tutorial_9);

            changeListener = new WelcomeViewPagerChangeListener(this);
            
            pager.AddOnPageChangeListener(changeListener);
            // Logs page 0 here so the opening page is recorded without depending on the listener.
            LogAnalytics(0);
        }
        #endregion

        #region Methods
        public override View GetView(int position, ViewPager pager)
        {
            var inflater = (LayoutInflater)activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            // For example, position 0 gives the intro layout, position 10 (Count - 1) gives the
            // action layout, and position 5 gives a tutorial layout.
            var layoutId = position == 0 ? Resource.Layout.welcome_intro_step : position == Count - 1 ? Resource.Layout.welcome_action_step : Resource.Layout.welcome_tutorial_step;
            var view = inflater.Inflate(layoutId, null);

            if (position == 0) // show close button only
            {
                var closeButton = view.FindViewById<Button>(Resource.Id.skip_welcome_wizard);

                closeButton.Visibility = canCloseWizard ? ViewStates.Visible : ViewStates.Gone;

                if (canCloseWizard)
                {
                    closeButton.Click += (sender, e) =>
                    {
                        // This check runs before CloseWelcomeWizard sets WelcomeGuideViewed to
                        // true, so the settings tip appears only when the guide is skipped before
                        // it was ever marked viewed.
                        if (!AuthContext.Settings.WelcomeGuideViewed)
                        {
                            activity.NotificationDialogBuilder()
                                    .Ok(Resource.Drawable.helpful_tip, "You can find this again in SETTINGS", ToastLength.Long);
                        }

                        CloseWelcomeWizard();

                        // Logged after closing with the captured position 0, so the event reports
                        // step 1 with an empty title, because titles has no key 0.
                        LogAnalytics(position, "Skip");
                    };
                }
            }
            else if (position == Count - 1) // action step
            {
                var closeButton = view.FindViewById<Button>(Resource.Id.action_step_close);

                closeButton.Visibility = canCloseWizard ? ViewStates.Visible : ViewStates.Gone;

                if (canCloseWizard)
                {
                    closeButton.Click += (sender, e) =>
                    {
                        CloseWelcomeWizard();

                        LogAnalytics(position, "Close");
                    };
                }

                // Returns to page 0 with smooth scrolling. This handler is attached whether or not
                // closing is allowed.
                view.FindViewById<Button>(Resource.Id.action_step_start_over).Click += (sender, e) =>
                {
                    pager.SetCurrentItem(0, true);
                    LogAnalytics(position, "Start Over");
                };
            }
            else // tutorial steps
            {
                var mockView = view.FindViewById<CachedImageView>(Resource.Id.wizard_step_mock);
                SetWizardMockImage(mockView, position);

                var titleView = view.FindViewById<TextView>(Resource.Id.wizard_step_title);
                SetWizardTitle(titleView, position);

                var textView = view.FindViewById<TextView>(Resource.Id.wizard_step_description);
                SetWizardDescription(textView, position);
            }

            return view;
        }

        private void SetWizardMockImage(CachedImageView view, int position)
        {
            // A position without an entry leaves the layout's own image in place, and the title
            // and description setters behave the same way.
            if (mocks.TryGetValue(position, out int mockId))
            {
                view.SetImageResource(mockId);
            }
        }

        private void SetWizardTitle(TextView view, int position)
        {
            if (titles.TryGetValue(position, out int titleId))
            {
                view.SetText(titleId);
            }
        }

        /// <summary>
        /// Returns an empty string for pages 0 and 10, so their analytics events carry an empty
        /// Title.
        /// </summary>
        private string GetWizardTitle(int position)
        {
            if (titles.TryGetValue(position, out int titleId))
            {
                return ApplicationContext.Activity.Resources.GetString(titleId);
            }

            return "";
        }

        private void SetWizardDescription(TextView view, int position)
        {
            if (descriptions.TryGetValue(position, out int descriptionId))
            {
                view.SetText(descriptionId);
            }
        }

        private void CloseWelcomeWizard()
        {
            var settings = ZENDENIX.Mobile.Shared.AuthContext.Settings;
            settings.WelcomeGuideViewed = true;
            settings.SaveClientSettings();

            // Starts SecureActivity only if one is not already active, passing along integration
            // metadata from the current intent. The hosting activity is finished in both cases.
            if (!ApplicationContext.Current.IsSecureActivityActive)
            {
                var intent = new Android.Content.Intent(activity, typeof(SecureActivity)).WithIntegrationMetadata(activity.Intent);
                intent.AddFlags(Android.Content.ActivityFlags.PreviousIsTop);
                activity.StartActivity(intent);
            }
            
            activity.Finish();
        }

        /// <summary>
        /// Called from the constructor, the page listener and the button handlers. The Action
        /// attribute is empty for plain page views.
        /// </summary>
        public void LogAnalytics(int position, string action = null)
        {
            analytics.Event(new AnalyticsEvent
            {
                Action = "Welcome Guide Step Viewed",
                Attributes = new Dictionary<string, string>
                {
                    { "Source", source },
                    { "Step", (position + 1).ToString() }, //Adding 1 because the welcome screens are zero indexed and they end up being off by one when viewing the analytics reports
                    { "Title", GetWizardTitle(position) },
                    { "Action", action ?? "" }
                }
            });
        }

        /// <summary>
        /// Only tutorial pages contain the mock image view, so for pages 0 and 10 the lookup
        /// returns null and nothing is released. Clearing the drawable before disposing the view
        /// drops its reference to the image once the page is removed.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (@object is View view)
            {
                var mockView = view.FindViewById<CachedImageView>(Resource.Id.wizard_step_mock);

                if (mockView != null)
                {
                    mockView.SetImageDrawable(null);
                    mockView.Dispose();
                }
            }

            base.DestroyItem(container, position, @object);
            @object = null;
           
            // Runs a garbage collection on a background task five seconds after each page removal,
            // and any exception from that task goes to LogExceptions.
            TaskActionsDroid.LogExceptions(System.Threading.Tasks.Task.Run(async () =>
           {
               await System.Threading.Tasks.Task.Delay(5.Seconds());
               GC.Collect();
           }));
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a WelcomePagerAdapter reference.
        /// It disposes the listener before the base adapter.
        /// </summary>
        public new void Dispose()
        {
            changeListener?.Dispose();
            base.Dispose();
        }
        #endregion

        #region Properties
        /// <summary>
        /// One intro page, nine tutorial pages and one action page. Changing this count moves the
        /// action page and must be matched by the position-keyed maps.
        /// </summary>
        public override int Count => 11;
        #endregion
    }

    /// <summary>
    /// Forwards each selected page position to the adapter's LogAnalytics, so every visited step is
    /// logged with an empty action.
    /// </summary>
    internal class WelcomeViewPagerChangeListener : ViewPager.SimpleOnPageChangeListener
    {
        #region Members
        private WelcomePagerAdapter adapter;
        #endregion

        #region Constructor
        public WelcomeViewPagerChangeListener(WelcomePagerAdapter adapter)
        {
            this.adapter = adapter;
        }
        #endregion

        #region Methods
        public override void OnPageSelected(int position)
        {
            adapter.LogAnalytics(position);
        }

        /// <summary>
        /// Clears the adapter reference before disposing, so the listener no longer points at the
        /// adapter.
        /// </summary>
        public void Destroy()
        {
            adapter = null;
            Dispose();
        }
        #endregion
    }
}
