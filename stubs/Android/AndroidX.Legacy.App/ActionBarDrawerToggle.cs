// Stand-in for AndroidX.Legacy.App.ActionBarDrawerToggle (Xamarin.AndroidX.Legacy.Support.V4): it follows a DrawerLayout's drawer.
using Android.App;
using Android.Views;
using AndroidX.DrawerLayout.Widget;

namespace AndroidX.Legacy.App
{
    public partial class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// The image and description resources are ignored and every method below is empty, while
        /// the AndroidX toggle updates its drawer indicator.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            Activity = activity;
            DrawerLayout = drawerLayout;
        }

        protected Activity Activity { get; }
        protected AndroidX.DrawerLayout.Widget.DrawerLayout DrawerLayout { get; }

        public virtual void SyncState()
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }
    }
}
