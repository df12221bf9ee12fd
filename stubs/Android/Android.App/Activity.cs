// Stand-in for Android.App.Activity (Mono.Android): keeps its intent, window and content view,
// runs its lifecycle when the host calls the Perform* methods, and hands starts and finishes to DeviceHooks.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public partial class Activity : ContextWrapper
    {
        private Window window;
        private LayoutInflater layoutInflater;
        private MenuInflater menuInflater;
        private FragmentManager fragmentManager;
        private ActionBar actionBar;
        private IWindowManager windowManager;
        private string title;
        private readonly Dictionary<int, Fragment> fragmentRequests = new Dictionary<int, Fragment>();

        public Activity() : base(null) { }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Intent Intent { get; set; }
        public ActivityState State { get; private set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => State == ActivityState.Destroyed;
        /// <summary>
        /// Always false here; on Android it is true while the activity is being torn down to be
        /// recreated for a configuration change, such as a rotation.
        /// </summary>
        public bool IsChangingConfigurations => false;
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        // The options menu the host built through OnCreateOptionsMenu (null until asked).
        public IMenu OptionsMenu { get; set; }

        public Application Application => Application.Context as Application;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        public string LocalClassName => GetType().Name;

        public Window Window => window ??= new Window(this);
        public LayoutInflater LayoutInflater => layoutInflater ??= LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => menuInflater ??= new MenuInflater(this);
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this, null);
        public ActionBar ActionBar => actionBar ??= new ActionBar(this);
        public IWindowManager WindowManager => windowManager ??= new DefaultWindowManager();
        public View CurrentFocus => window == null ? null : Window.DecorView.FindFocus();

        public string Title
        {
            get => title ?? string.Empty;
            set => title = value;
        }

        public void SetTitle(int titleId) { Title = GetString(titleId); }

        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == WindowService)
            {
                return (Java.Lang.Object)WindowManager;
            }
            if (name == LayoutInflaterService)
            {
                return LayoutInflater;
            }
            return base.GetSystemService(name);
        }

        public virtual void SetContentView(int layoutResID)
        {
            ViewGroup content = Window.ContentParent;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
            OnContentChanged();
        }

        public virtual void OnContentChanged() { }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        /// <summary>
        /// Returns true and changes nothing; on Android the result tells whether the feature is
        /// supported, and a request made after content is set throws.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void RunOnUiThread(Action action)
        {
            if (UiQueue.IsUiThread)
            {
                action();
            }
            else
            {
                UiQueue.Post(action);
            }
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            DeviceHooks.RequestStartActivity(this, intent, requestCode);
        }

        public virtual void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode >= 0)
            {
                fragmentRequests[requestCode] = fragment;
            }
            DeviceHooks.RequestStartActivity(this, intent, requestCode);
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            DeviceHooks.RequestFinish(this);
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
            ResultData = null;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        /// <summary>
        /// Only drops the stored menu and never calls OnCreateOptionsMenu; Android rebuilds the
        /// menu through OnCreateOptionsMenu and OnPrepareOptionsMenu.
        /// </summary>
        public void InvalidateOptionsMenu() { OptionsMenu = null; }
        /// <summary>
        /// Nothing moves to the back; on Android the result tells whether the task was moved.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;

        // The stand-in device grants every permission: the answer comes on the UI queue, as from the system dialog.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            RequestPermissionsFor(null, permissions, requestCode);
        }

        internal void RequestPermissionsFor(Fragment fragment, string[] permissions, int requestCode)
        {
            string[] asked = permissions ?? new string[0];
            Permission[] results = new Permission[asked.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = CheckSelfPermission(asked[i]);
            }
            UiQueue.Post(() =>
            {
                if (fragment != null)
                {
                    fragment.OnRequestPermissionsResult(requestCode, asked, results);
                }
                else
                {
                    OnRequestPermissionsResult(requestCode, asked, results);
                }
            });
        }

        /// <summary>
        /// Always false here; on Android it is true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        // Lifecycle callbacks, as the app overrides them.
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint() { }
        public virtual void OnLowMemory() { FragmentManager.DispatchLowMemory(); }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnUserInteraction() { }

        public virtual void OnBackPressed()
        {
            if (fragmentManager != null && fragmentManager.PopBackStackImmediate())
            {
                return;
            }
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            // Called for every touch event here; Android calls OnUserInteraction only when the
            // event's action is a press (ACTION_DOWN).
            OnUserInteraction();
            return Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            OnUserInteraction();
            // Unlike Android, a key the view tree leaves unhandled goes no further, so OnKeyDown,
            // OnKeyUp and the Back key's OnBackPressed are never reached from here.
            return Window.DecorView.DispatchKeyEvent(e);
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        // Called by the host, in Android's order: Create, Start, (PostCreate), Resume; Pause, Stop, Destroy.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            State = ActivityState.Created;
            FragmentManager.DispatchState(FragmentState.ActivityCreated);
        }

        public void PerformStart()
        {
            if (State == ActivityState.Stopped)
            {
                OnRestart();
            }
            bool first = State == ActivityState.Created;
            OnStart();
            State = ActivityState.Started;
            FragmentManager.DispatchState(FragmentState.Started);
            if (first)
            {
                // Passes null, and OnRestoreInstanceState is never called on this path; on
                // Android, when an activity is restored, both receive the saved state that was
                // given to OnCreate.
                OnPostCreate(null);
            }
        }

        public void PerformResume()
        {
            OnResume();
            State = ActivityState.Resumed;
            FragmentManager.DispatchState(FragmentState.Resumed);
            OnPostResume();
        }

        public void PerformPause()
        {
            FragmentManager.DispatchState(FragmentState.Started);
            OnPause();
            State = ActivityState.Paused;
        }

        public void PerformStop()
        {
            FragmentManager.DispatchState(FragmentState.ActivityCreated);
            OnStop();
            State = ActivityState.Stopped;
        }

        public void PerformDestroy()
        {
            FragmentManager.DispatchState(FragmentState.Initializing);
            OnDestroy();
            State = ActivityState.Destroyed;
            foreach (Dialog dialog in DeviceHooks.Dialogs)
            {
                if (dialog.Context == this)
                {
                    dialog.Dismiss();
                }
            }
        }

        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        public void PerformSaveInstanceState(Bundle outState)
        {
            FragmentManager.DispatchSaveInstanceState(outState);
            OnSaveInstanceState(outState);
        }

        // Delivers a result to the fragment that asked for it, else to the activity.
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (fragmentRequests.TryGetValue(requestCode, out Fragment fragment))
            {
                fragmentRequests.Remove(requestCode);
                fragment.OnActivityResult(requestCode, resultCode, data);
                return;
            }
            OnActivityResult(requestCode, resultCode, data);
        }

        private sealed class DefaultWindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    // The action bar's custom view sits at the top of the activity's window (so FindViewById finds it).
    public partial class ActionBar : Java.Lang.Object
    {
        private readonly Activity activity;
        private Android.Widget.FrameLayout bar;
        private bool showing = true;

        public ActionBar(Activity activity) { this.activity = activity; }

        public bool IsShowing
        {
            get => showing;
            private set
            {
                showing = value;
                if (bar != null)
                {
                    bar.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        public View CustomView { get; private set; }
        public int Height { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public ActionBarDisplayOptions DisplayOptions { get; set; }

        public void Show() { IsShowing = true; }
        public void Hide() { IsShowing = false; }

        public void SetCustomView(View view)
        {
            if (bar == null)
            {
                bar = new Android.Widget.FrameLayout(activity);
                bar.Visibility = showing ? ViewStates.Visible : ViewStates.Gone;
                ((ViewGroup)activity.Window.DecorView).AddView(bar, 0);
            }
            bar.RemoveAllViews();
            CustomView = view;
            if (view != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                bar.AddView(view);
            }
        }

        public void SetCustomView(int resId)
        {
            SetCustomView(activity.LayoutInflater.Inflate(resId, null));
        }

        public void SetDisplayShowHomeEnabled(bool showHome) { Set(ActionBarDisplayOptions.ShowHome, showHome); }
        public void SetDisplayShowCustomEnabled(bool showCustom) { Set(ActionBarDisplayOptions.ShowCustom, showCustom); }
        public void SetDisplayShowTitleEnabled(bool showTitle) { Set(ActionBarDisplayOptions.ShowTitle, showTitle); }
        public void SetDisplayUseLogoEnabled(bool useLogo) { Set(ActionBarDisplayOptions.UseLogo, useLogo); }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { Set(ActionBarDisplayOptions.HomeAsUp, showHomeAsUp); }
        /// <summary>
        /// Ignores its argument; on Android it sets whether the home button in the corner can be
        /// tapped.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }

        private void Set(ActionBarDisplayOptions option, bool on)
        {
            DisplayOptions = on ? DisplayOptions | option : DisplayOptions & ~option;
        }
    }

    [Flags]
    public enum ActionBarDisplayOptions
    {
        UseLogo = 1,
        ShowHome = 2,
        HomeAsUp = 4,
        ShowTitle = 8,
        ShowCustom = 16
    }
}
