/*
 * Keeps a content view moving with a navigation drawer and republishes the drawer's opening and
 * closing as .NET events. Each slide callback from the DrawerLayout shifts the content by the
 * drawer's width times the slide fraction, and closing resets that shift. The base toggle, built
 * on ApplicationContext.Activity with a fixed menu icon, still drives the action bar indicator.
 */
using System;
using Android.Views;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Legacy.App;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The action bar toggle of the settings drawer: it slides the content along with the drawer and raises <see cref="DrawerOpened"/> and <see cref="DrawerClosed"/>.
    /// </summary>
    public class CustomActionBarDrawerToggle : ActionBarDrawerToggle
    {
        private readonly View drawerView;
        private readonly View contentView;

        public CustomActionBarDrawerToggle(DrawerLayout drawerLayout, View drawerView, View contentView, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(ApplicationContext.Activity, drawerLayout, Resource.Drawable.ic_nav_showmenu, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
            this.drawerView = drawerView;
            this.contentView = contentView;
        }

        public event ActionBarDrawerChangedEventHandler DrawerOpened;
        public event ActionBarDrawerChangedEventHandler DrawerClosed;

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);

            if (contentView != null)
            {
                // Puts the content back at zero once the drawer is closed, so no shift from the
                // last slide is left over.
                contentView.TranslationX = 0;
            }

            DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs(drawerView));
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            base.OnDrawerSlide(drawerView, slideOffset);

            // Only slides of the drawer given to the constructor move the content; a null content
            // view turns the shift off.
            if (contentView != null && drawerView == this.drawerView)
            {
                // The offset runs from 0 when closed to 1 when open, so a 300-pixel drawer that is
                // half open moves the content 150 pixels.
                contentView.TranslationX = drawerView.Width * slideOffset;
            }
        }
    }

    public class ActionBarDrawerEventArgs : EventArgs
    {
        public ActionBarDrawerEventArgs(View drawerView)
        {
            DrawerView = drawerView;
        }

        public View DrawerView { get; }
    }
}
