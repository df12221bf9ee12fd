// Stand-in for AndroidX.DrawerLayout.Widget.DrawerLayout (Xamarin.AndroidX.DrawerLayout): it knows which drawers are open and tells its listeners;
// a swipe to the left (Device) closes them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public partial class DrawerLayout : ViewGroup
    {
        private readonly HashSet<View> open = new HashSet<View>();
        private readonly List<IDrawerListener> listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void AddDrawerListener(IDrawerListener listener)
        {
            listeners.Add(listener);
        }

        public bool IsDrawerOpen(View drawerView)
        {
            return open.Contains(drawerView);
        }

        public void OpenDrawer(View drawerView)
        {
            if (drawerView == null || !open.Add(drawerView))
            {
                return;
            }
            foreach (IDrawerListener listener in listeners.ToArray())
            {
                listener.OnDrawerSlide(drawerView, 1f);
                listener.OnDrawerOpened(drawerView);
            }
        }

        public void CloseDrawer(View drawerView)
        {
            if (drawerView == null || !open.Remove(drawerView))
            {
                return;
            }
            foreach (IDrawerListener listener in listeners.ToArray())
            {
                listener.OnDrawerSlide(drawerView, 0f);
                listener.OnDrawerClosed(drawerView);
            }
        }

        // As DrawerLayout's key handling: BACK while a drawer is open closes the drawers (the activity does not see it).
        public bool CloseDrawersOnBack()
        {
            if (open.Count == 0)
            {
                return false;
            }
            foreach (View drawerView in new List<View>(open))
            {
                CloseDrawer(drawerView);
            }
            return true;
        }

        // The Device's swipe: to the left drags the open drawers shut, as a user does.
        public void Swipe(bool toNext)
        {
            if (toNext)
            {
                CloseDrawersOnBack();
            }
        }

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}
