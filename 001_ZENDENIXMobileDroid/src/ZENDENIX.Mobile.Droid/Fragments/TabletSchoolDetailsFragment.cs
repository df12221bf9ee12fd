/*
 * Shows one school's details in the tablet layout, and a parent can swap the school in through
 * Display(SchoolViewModel). That call stores the school, hides the view and refills it through
 * SchoolHelper.PopulateRow, after which Display() makes it visible again. The back arrow raises
 * SchoolSelected with a null school.
 */
using Android.OS;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class TabletSchoolDetailsFragmentBundle : FragmentBundle
    {
        public SchoolViewModel School { get; set; }
    }

    public class TabletSchoolDetailsFragment : DataFragmentBase<TabletSchoolDetailsFragmentBundle>
    {
        public event EventHandler<SchoolSelectedEventArgs> SchoolSelected;

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (data == null)
            {
                // The bundle is created before base.OnCreate, so Display(SchoolViewModel) can
                // assign to data even when no navigation data was supplied.
                data = new TabletSchoolDetailsFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            SetHasOptionsMenu(false);

            layoutResourceId = Resource.Layout.TabletSchoolDetailsFragment;
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            SetupEvents();
        }

        void SetupEvents()
        {
            var backButton = layoutView.FindViewById<ImageButton>(Resource.Id.tabletBackArrow);
            backButton.Click += (sender, e) =>
            {
                OnSchoolSelected(this, new SchoolSelectedEventArgs(null, ItemSelectedEventArgs<SchoolViewModel>.ItemSelectedSourceContext.Row));
            };
        }

        /// <summary>
        /// Returns true only when at least one handler is attached and one of them set
        /// args.Handled.
        /// </summary>
        protected bool OnSchoolSelected(object sender, SchoolSelectedEventArgs args)
        {
            if (SchoolSelected != null)
            {
                SchoolSelected(sender, args);

                if (args.Handled)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Display()
        {
            if (data.School != null)
            {
                layoutView.FindViewById<TextView>(Resource.Id.tabletSnapstLine1).Text = data.School.SchoolName;

                // PopulateRow fills the shared school row fields. Its own name field is hidden
                // because line one of the header already shows the name.
                var helper = SchoolHelper.PopulateRow(layoutView, data.School, false, false, null);

                helper.Name.Visibility = ViewStates.Gone;

                layoutView.Visibility = ViewStates.Visible;
            }
        }

        public void Display(SchoolViewModel school)
        {
            data.School = school;

            // Before layoutView exists, only the school is stored and nothing is drawn.
            if (layoutView != null)
            {
                layoutView.Visibility = ViewStates.Gone;

                Display();
            }
        }

        protected override void SetFragmentTag() { }
    }
}
