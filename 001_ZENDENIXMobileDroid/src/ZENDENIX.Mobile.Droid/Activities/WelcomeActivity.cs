/*
 * Shows the welcome pages in a ViewPager with a circle page indicator, passing the launch source
 * extra to the pager adapter. OnDestroy tears the pager down by hand before the base destroy. It
 * destroys page items, disposes and detaches the adapter, and disposes the pager. It then
 * schedules a delayed garbage collection.
 */
using AndroidX.ViewPager.Widget;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Android.Graphics;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared.Sdk;
using static Android.OS.PowerManager;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    /// <summary>
    /// Welcome activity displays after log in and at the billing page, accessible via the settings.
    /// </summary>
    [Activity(NoHistory = true)]
    public class WelcomeActivity : ActivityBase
    {
        //EXTRAS
        public const string EXTRA_SOURCE = "zendenix:source";

        ViewPager pager;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //get source
            var source = Intent.GetStringExtra(EXTRA_SOURCE);

            ActionBar.Hide();

            SetContentView(Resource.Layout.WelcomeFragment);
            pager = FindViewById<ViewPager>(Resource.Id.pager);
            var adapter = new WelcomePagerAdapter(this, pager, true, source);
            pager.Adapter = adapter;

            var indicator = FindViewById<CirclePageIndicator>(Resource.Id.indicator);
            indicator.SetViewPager(pager);
        }


        protected override void OnDestroy()
        {
            // Walks positions from the highest down to index 1 and destroys an item only where the
            // pager has a child view at that index.
            for (int i = pager.Adapter.Count - 1; i > 0; i--)
            {
                var child = pager.GetChildAt(i);
                if (child != null)
                {
                    pager.Adapter.DestroyItem(pager, i, child);
                }
            }
            // The adapter and pager are disposed and the field cleared before base.OnDestroy runs
            // ActivityBase's OnViewDestroy hook.
            pager.Adapter.Dispose();
            pager.Adapter = null;
            pager.Dispose();
            pager = null;
            base.OnDestroy();

            //garbage correction
            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                //brief delay to let on destroy finish
                await Task.Delay(5.Seconds());
                // About five seconds later a collection runs on a thread-pool thread, in addition
                // to the one ActivityBase.OnDestroy schedules.
                System.GC.Collect();
            }));
        }

    }
}
