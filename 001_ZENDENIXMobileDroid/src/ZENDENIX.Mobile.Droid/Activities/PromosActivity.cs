/*
 * Shows the promo menu with three tiles, each of which opens its own detail screen when tapped.
 * Display must run before SetupEvents, because the base Display looks up the close button and
 * footer that the base SetupEvents wires. In Commercial mode, the tile images, backgrounds,
 * arrows, chips and some text are swapped; the other mode keeps the layout's defaults.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/Theme.ZENDENIX.NoActionBar")]
    public class PromosActivity : PromosActivityBase
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Assigned before base.OnCreate so the value is already set while the base class runs.
            analyticsView = "Promos";
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PromosActivity);
            // The root background comes from the theme for the current anonymous property mode.
            FindViewById(Resource.Id.root).SetBackgroundResource(ApplicationTheme.Get(AuthContext.AnonymousPropertyMode).LoginBackgroundGradientDrawableId);
            Display();

            SetupEvents();
        }

        /// <summary>
        /// The shared close button and footer are handled first by the base class. The Commercial
        /// branch then restyles all three tiles, but replaces the text on the realtors tile only.
        /// </summary>
        protected override void Display()
        {
            base.Display();
            if(AuthContext.AnonymousPropertyMode == ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Commercial)
            {
                FindViewById<CachedImageView>(Resource.Id.realtorsImage).SetImageResource(Resource.Drawable.promos_realtors_rental);
                FindViewById<View>(Resource.Id.realtorsBackground).SetBackgroundResource(Resource.Drawable.gradient_small_purple);
                FindViewById<CachedImageView>(Resource.Id.realtorsArrow).SetImageResource(Resource.Drawable.promos_realtors_arrow_rental);
                FindViewById<TextView>(Resource.Id.realtorsHeaderLbl).SetTextColor(Resource.Color.white);
                FindViewById<CachedImageView>(Resource.Id.realtorsChip).SetImageResource(Resource.Drawable.telephone_chip_rental);
                FindViewById<TextView>(Resource.Id.realtorsDescriptionLbl).Text = "Commercial answers in a rural marketplace";
                FindViewById<TextView>(Resource.Id.realtorsTitleLbl).Text = "Anywhere, anytime access";

                FindViewById<CachedImageView>(Resource.Id.valmetecImage).SetImageResource(Resource.Drawable.promos_valmetec_rental);
                FindViewById<View>(Resource.Id.valmetecBackground).SetBackgroundResource(Resource.Drawable.gradient_medium_purple);
                FindViewById<CachedImageView>(Resource.Id.valmetecArrow).SetImageResource(Resource.Drawable.promos_valmetec_arrow_rental);
                FindViewById<TextView>(Resource.Id.valmetecHeaderLbl).SetTextColor(Resource.Color.white);
                FindViewById<CachedImageView>(Resource.Id.valmetecChip).SetImageResource(Resource.Drawable.telephone_chip_rental);

                FindViewById<CachedImageView>(Resource.Id.eLearningImage).SetImageResource(Resource.Drawable.promos_e_learning_rental);
                FindViewById<View>(Resource.Id.eLearningBackground).SetBackgroundResource(Resource.Drawable.gradient_long_purple);
                FindViewById<CachedImageView>(Resource.Id.eLearningArrow).SetImageResource(Resource.Drawable.promos_e_learning_arrow_rental);
                FindViewById<TextView>(Resource.Id.eLearningHeaderLbl).SetTextColor(Resource.Color.white);
                FindViewById<CachedImageView>(Resource.Id.eLearningChip).SetImageResource(Resource.Drawable.telephone_chip_rental);
            }
        }

        /// <summary>
        /// Each tile opens its own promo screen: realtors, the second promo and e-learning.
        /// </summary>
        protected override void SetupEvents()
        {
            base.SetupEvents();
            FindViewById<ViewGroup>(Resource.Id.realtors).Click += (sender, e) => RedirectToPromosRealtors();
            FindViewById<ViewGroup>(Resource.Id.valmetec).Click += (sender, e) => RedirectToPromosZENDENIX();
            FindViewById<ViewGroup>(Resource.Id.eLearning).Click += (sender, e) => RedirectToPromosELearning();
        }
    }
}
