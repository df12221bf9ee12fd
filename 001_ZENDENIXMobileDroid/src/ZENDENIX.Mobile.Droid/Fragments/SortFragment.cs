/*
 * Presents the search result sort options as a single-choice list with the current column and
 * direction checked, and slides in from the bottom of the screen. A tap publishes the chosen
 * option with the caller id from the bundle, writes it into client settings and returns to the
 * previous screen. On tablets the close button or a tap on the layout also goes back.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SortFragment : DataFragmentBase<SortFragmentBundle>
    {
        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Tablets use a separate layout with its own action bar view.
            layoutResourceId = ScreenHelper.IsTablet ? Resource.Layout.FragmentSortTablet : Resource.Layout.FragmentSort;
            analyticsView = "Search Results Sort";
        }

        protected override void Initialize(global::Android.OS.Bundle savedInstanceState)
        {
            if (ScreenHelper.IsTablet)
            {
                layoutView.FindViewById<ViewGroup>(Resource.Id.actionBarView).SetBackgroundColor(Theme.ActionBarBackgroundColorId);
            }

            var listView = layoutView.FindViewById<ListView>(Resource.Id.modalList);
            listView.ItemClick += OnSortChanged;
            listView.Adapter = new SortListAdapter(Resource.Layout.SortListItem, data.Bundle.SortOptions);

            // An option matches only when both its column and its default direction equal the
            // current sort; with no match nothing is checked.
            var index = data.Bundle.SortOptions.IndexOf(s => s.SortColumnId == data.Bundle.SortColumnId && s.DefaultSortDirection == data.Bundle.SortDirection);
            if (index > -1)
            {
                listView.SetItemChecked(index, true);
            }

            if (ScreenHelper.IsTablet)
            {
                layoutView.FindViewById<ImageButton>(Resource.Id.closeModalButton).Click += (sender, e) => NavigationHelper.Back();
                layoutView.Click += (sender, e) => NavigationHelper.Back();
            }
        }

        private void OnSortChanged(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A position past the end of the options only navigates back.
            if (e.Position < data.Bundle.SortOptions.Count)
            {
                var selectedSort = data.Bundle.SortOptions[e.Position];

                // The message carries the caller id from the bundle alongside the chosen option.
                MessageHub.PublishAsync(new SortOptionChangedMessage(this, data.CallerId, selectedSort));

                // The choice is also written to the client settings as column and direction, and
                // then saved.
                var settings = AuthContext.Settings;
                settings.PropertySearchResultsSortColumnId = selectedSort.SortColumnId;
                settings.PropertySearchResultsSortDirection = selectedSort.DefaultSortDirection;
                settings.SaveClientSettings();
            }
            NavigationHelper.Back();
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            if (ScreenHelper.IsTablet)
            {
                actionBar.SetCustomView(Resource.Layout.ActionBarInModalTablet);
            }
            else
            {
                actionBar.SetCustomView(Resource.Layout.ActionBarModal);
                SetTitle("Sort By:");
            }
        }

        /// <summary>
        /// Entering slides the fragment up from one display height below to its place, and exiting
        /// slides it back down. For example, on a display 1920 pixels tall, entering animates
        /// translationY from 1920 to 0 over 300 ms.
        /// </summary>
        public override Animator OnCreateAnimator(FragmentTransit transit, bool enter, int nextAnim)
        {
            Display display = Activity.WindowManager.DefaultDisplay;
            Point displayPoint = new Point();
            display.GetSize(displayPoint);

            int y = displayPoint.Y;
            ObjectAnimator animator;
            if (enter)
            {
                animator = ObjectAnimator.OfFloat(this, "translationY", (float)y, 0);
            }
            else
            {
                animator = ObjectAnimator.OfFloat(this, "translationY", 0, (float)y);
            }
            animator.SetDuration(300);
            return animator;
        }
    }
}
