// Stand-in for AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout (Xamarin.AndroidX.SwipeRefreshLayout).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>
        /// The colours are ignored here, while AndroidX colours the refresh spinner from these
        /// resources.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        // Pulls down to refresh, as the user would.
        public void PullToRefresh()
        {
            if (!Enabled)
            {
                return;
            }
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
