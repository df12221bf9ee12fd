// Stand-in for Android.App.Fragment (framework fragments, Mono.Android): lifecycle callbacks the
// app overrides, run by its FragmentManager as the host activity moves through its own.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum FragmentState
    {
        Initializing = 0,
        Created = 1,
        ActivityCreated = 2,
        Started = 3,
        Resumed = 4
    }

    public enum FragmentTransit
    {
        None = 0,
        EnterMask = 4096,
        ExitMask = 8192,
        FragmentOpen = 4097,
        FragmentClose = 8194,
        FragmentFade = 4099,
        Unset = -1
    }

    public partial class Fragment : Java.Lang.Object
    {
        private FragmentManager childFragmentManager;

        public Fragment() { }

        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Bundle Arguments { get; set; }
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public Android.Content.Res.Resources Resources => (Activity ?? Application.Context)?.Resources ?? Android.Content.Res.Resources.System;
        public FragmentManager FragmentManager { get; internal set; }
        public Fragment ParentFragment { get; internal set; }
        public FragmentManager ChildFragmentManager => childFragmentManager ??= new FragmentManager(Activity, this);
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public FragmentState State { get; internal set; }
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }
        public bool UserVisibleHint { get; set; } = true;
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        public bool IsAdded { get; internal set; }
        public bool IsDetached { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsHidden { get; internal set; }
        /// <summary>
        /// Always false here; on Android it is true for a fragment inflated from a fragment tag in
        /// a layout.
        /// </summary>
        public bool IsInLayout => false;
        public bool IsResumed => State == FragmentState.Resumed;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;

        internal ViewGroup Container { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);

        public void SetHasOptionsMenu(bool hasMenu) { HasOptionsMenu = hasMenu; Activity?.InvalidateOptionsMenu(); }
        /// <summary>
        /// Ignored here; on Android it decides whether the fragment's menu items are shown.
        /// </summary>
        public void SetMenuVisibility(bool menuVisible) { }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityFromFragment(this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => RequireActivity().RequestPermissionsFor(this, permissions, requestCode);
        /// <summary>
        /// Always false here; on Android it can be true once the user has denied the permission
        /// before.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        private Activity RequireActivity()
        {
            if (Activity == null)
            {
                throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to Activity");
            }
            return Activity;
        }

        // Lifecycle callbacks, as the app overrides them.
        public virtual void OnAttach(Context context) { }
        /// <summary>
        /// On Android, onAttach(Context) calls this overload when the host is an activity; the
        /// OnAttach(Context) above is empty and does not.
        /// </summary>
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnLowMemory() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual Android.Animation.Animator OnCreateAnimator(FragmentTransit transit, bool enter, int nextAnim) => null;

        // The fragment's children follow it through its lifecycle.
        internal void DispatchChildren(FragmentState state)
        {
            childFragmentManager?.DispatchState(state);
        }

        internal void DispatchChildrenLowMemory()
        {
            childFragmentManager?.DispatchLowMemory();
        }

        internal void DispatchChildrenSave(Bundle outState)
        {
            childFragmentManager?.DispatchSaveInstanceState(outState);
        }

        public override string ToString() => GetType().Name + "{" + (Tag ?? string.Empty) + "}";
    }
}
