// Stand-in for Android.Views.LayoutInflater (Mono.Android).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        // Set by the host: builds the view tree of a layout resource.
        // Arguments: the inflater, the layout id, the root (may be null) and attachToRoot; returns what Inflate returns.
        public static Func<LayoutInflater, int, ViewGroup, bool, View> InflateHook;

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public IFactory Factory { get; set; }

        [ThreadStatic]
        private static bool resolving;

        // As on Android, the context's own inflater (an activity's keeps its Factory). A context
        // that makes its inflater with From gets a new one (the guard stops the recursion).
        public static LayoutInflater From(Context context)
        {
            if (context == null || resolving)
            {
                return new LayoutInflater(context);
            }
            resolving = true;
            try
            {
                return context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater ?? new LayoutInflater(context);
            }
            finally
            {
                resolving = false;
            }
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            if (InflateHook != null)
            {
                return InflateHook(this, resource, root, attachToRoot);
            }
            Android.Widget.FrameLayout view = new Android.Widget.FrameLayout(Context);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        public interface IFactory : IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }
    }
}
