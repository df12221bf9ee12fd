/*
 * Shows a map settings panel that either slides up from the bottom or sits at the right, and lets
 * the user turn map traffic on or off. OnCreate picks the layout from ShowOnRight and falls back
 * to the signed-in user's settings when the bundle has none. Initialize then hides the legend if
 * asked, wires the traffic button and, in the right-side variant, makes both the back button and a
 * tap on the panel navigate back. Each traffic tap flips the setting, saves it, restyles the
 * button and publishes a MapSettingsChangedMessage.
 */
using Android.App;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// Options for MapSettingsFragment; Settings may be left null, in which case OnCreate fills it
    /// from AuthContext before Initialize reads it.
    /// </summary>
    public class MapSettingsFragmentBundle : FragmentBundle
    {
        public DroidUserSettings Settings { get; set; }
        public bool HideLegend { get; set; }
        public bool ShowOnRight { get; set; }
    }

    public class MapSettingsFragment : DataFragmentBase<MapSettingsFragmentBundle>
    {
        #region Override Methods

        public override void OnCreate( Bundle savedInstanceState )
        {
            base.OnCreate( savedInstanceState );

            // ShowOnRight picks one of two layouts, and Initialize and UpdateActionBarView branch
            // on the same flag, so the three choices stay in step.
            layoutResourceId = !data.ShowOnRight ? Resource.Layout.MapSettingsFragment : Resource.Layout.MapSettingsFragmentRight;
            analyticsView = "Map Results Settings";

            // The fallback has to run here, because SetupTrafficSetting reads
            // data.Settings.MapShowTraffic.
            if ( data.Settings == null )
                data.Settings = AuthContext.Settings as DroidUserSettings;
        }

        protected override void Initialize( Bundle savedInstanceState )
        {
            if ( data.ShowOnRight )
            {
                var container = layoutView.FindViewById<ViewGroup>( Resource.Id.fragment_map_settings_container );
                container.SetBackgroundColor( Theme.ActionBarBackgroundColorId );
            }
            if ( data.HideLegend )
            {
                // One chained assignment hides both the legend title and the logo.
                layoutView.FindViewById<TextView>( Resource.Id.fragment_map_settings_legend_title_text_view ).Visibility = layoutView.FindViewById<CachedImageView>( Resource.Id.fragment_map_settings_image_logo ).Visibility = Android.Views.ViewStates.Gone;
            }
            SetupTrafficSetting();
            if ( data.ShowOnRight )
            {
                layoutView.FindViewById<ImageButton>( Resource.Id.fragment_map_settings_back_image_btn ).Click += ( sender, e ) => NavigationHelper.Back();
                // In the right-side layout a tap anywhere on the root view closes the panel, as
                // well as the back button.
                layoutView.Click += ( sender, e ) => NavigationHelper.Back();
            }
        }

        private void SetupTrafficSetting()
        {
            var showTraffic = layoutView.FindViewById<Button>( Resource.Id.fragment_map_settings_traffic_button );
            // The initial style mirrors the current setting: blue when traffic is shown, gray when
            // it is not; the click handler repeats the same mapping after toggling.
            showTraffic.SetBackgroundResource( data.Settings.MapShowTraffic ? Resource.Drawable.normal_blue_button : Resource.Drawable.gray_button );
            showTraffic.SetTextColor( data.Settings.MapShowTraffic ? Resource.Color.text_alt : Resource.Color.gray_footer_text );
            showTraffic.Click += ( sender, e ) =>
            {
                // The order is toggle, persist, then restyle on the UI thread and notify;
                // OnMapSettingsChanged is passed resetMarkers as false.
                data.Settings.MapShowTraffic = !data.Settings.MapShowTraffic;
                data.Settings.SaveClientSettings();
                RunOnUi( () =>
                {
                    showTraffic.SetBackgroundResource( data.Settings.MapShowTraffic ? Resource.Drawable.normal_blue_button : Resource.Drawable.gray_button );
                    showTraffic.SetTextColor( data.Settings.MapShowTraffic ? Resource.Color.text_alt : Resource.Color.gray_footer_text );
                    OnMapSettingsChanged( false );
                } );
            };
        }

        private void OnMapSettingsChanged( bool resetMarkers )
        {
            // The task returned by PublishAsync is not awaited.
            MessageHub.PublishAsync( new MapSettingsChangedMessage( this, data.Settings, resetMarkers ) );
        }

        protected override void UpdateActionBarView( ActionBar actionBar )
        {
            // The bottom variant gets the default action bar with a title, and the right-side
            // variant switches to NoActionBarView.
            if ( !data.ShowOnRight )
            {
                actionBar.SetCustomView( Resource.Layout.DefaultActionBarView );
                SetTitle( "Map Settings" );
            }
            else
            {
                actionBar.SetCustomView( Resource.Layout.NoActionBarView );
            }
        }

        /// <summary>
        /// Slides by the full screen height. For example, on a display 1920 pixels tall, entering
        /// animates translationY from 1920 to 0 over 300 ms, and exiting animates it from 0 back to
        /// 1920.
        /// </summary>
        public override Animator OnCreateAnimator( FragmentTransit transit, bool enter, int nextAnim )
        {
            var display = Activity.WindowManager.DefaultDisplay;
            var size = new Point();
            display.GetSize( size );
            var height = size.Y;
            var animator = enter
                               ? ObjectAnimator.OfFloat( this, "translationY", height, 0 )
                               : ObjectAnimator.OfFloat( this, "translationY", 0, height );
            animator.SetDuration( 300 );
            return animator;
        }

        #endregion
    }
}
