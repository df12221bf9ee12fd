// Stand-in for Android.App.Dialog, DialogFragment and DatePickerDialog (Mono.Android): a shown
// dialog is listed in DeviceHooks.Dialogs until it is dismissed.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        private Window window;
        private bool created;
        private IDialogInterfaceOnCancelListener cancelListener;
        private IDialogInterfaceOnDismissListener dismissListener;
        private IDialogInterfaceOnShowListener showListener;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
        }

        protected Dialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public int ThemeResId { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public string Title { get; private set; }
        public Window Window => window ??= new Window(Context);
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public View CurrentFocus => Window.DecorView.FindFocus();
        public Activity OwnerActivity { get; set; }

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetTitle(string title) { Title = title; }
        public void SetTitle(int titleId) { Title = Context.GetString(titleId); }
        public virtual void SetCancelable(bool flag) { Cancelable = flag; }
        /// <summary>
        /// Only stores the flag; on Android, passing true also makes a non-cancelable dialog
        /// cancelable again.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; }
        /// <summary>
        /// Always returns true and records nothing, whatever the feature; on Android the request
        /// goes to the window, whose answer is returned, and asking after the content is set
        /// throws.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(View view) { Window.SetContentView(view); }

        public void SetContentView(int layoutResID)
        {
            ViewGroup content = Window.ContentParent;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; }
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) { showListener = listener; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            OnStart();
            IsShowing = true;
            DeviceHooks.DialogShown(this);
            showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Hide()
        {
            IsShowing = false;
            DeviceHooks.DialogDismissed(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            DeviceHooks.DialogDismissed(this);
            OnStop();
            // as on Android, the dismiss and cancel callbacks arrive later, as messages on the UI queue
            Android.OS.UiQueue.Post(() =>
            {
                dismissListener?.OnDismiss(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Cancel()
        {
            Android.OS.UiQueue.Post(() =>
            {
                cancelListener?.OnCancel(this);
                CancelEvent?.Invoke(this, EventArgs.Empty);
            });
            Dismiss();
        }

        // Back while the dialog is shown: cancels it when it is cancelable.
        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }

        // The host presses one of the dialog's buttons (ButtonPositive, ButtonNegative, ButtonNeutral)
        // or picks list item WHICH (0 and up); returns false when the dialog has no such button.
        public virtual bool PerformButton(int which) => false;
    }

    public partial class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        private bool dismissed;

        public DialogFragment() { }

        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        /// <summary>
        /// Ignores both arguments, and OnCreateDialog below always passes theme 0; on Android they
        /// choose the style and theme of the dialog the fragment creates.
        /// </summary>
        public void SetStyle(int style, int theme) { }

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        public virtual void Dismiss() => DismissInternal(false);
        public virtual void DismissAllowingStateLoss() => DismissInternal(true);

        private void DismissInternal(bool allowStateLoss)
        {
            if (dismissed)
            {
                return;
            }
            dismissed = true;
            Dialog?.Dismiss();
            // The removal always commits allowing state loss, so allowStateLoss makes no
            // difference here; on Android, Dismiss uses a plain commit.
            FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, 0);

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (!ShowsDialog)
            {
                return;
            }
            Dialog = OnCreateDialog(savedInstanceState);
            if (Dialog == null)
            {
                return;
            }
            // Android throws when the fragment's view already sits in a container view; this stub
            // does not check, and hands the view to the dialog either way.
            if (View != null)
            {
                Dialog.SetContentView(View);
            }
            Dialog.OwnerActivity = Activity;
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (Dialog != null)
            {
                dismissed = true;
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
                Dialog = null;
            }
        }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissed)
            {
                DismissInternal(true);
            }
        }
    }

    public partial class DatePickerDialog : Dialog
    {
        private readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            UpdateDate(year, month, dayOfMonth);
        }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        // Month counts from 0, as on Android.
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }

        public override bool PerformButton(int which)
        {
            switch (which)
            {
                case ButtonPositive:
                    // The listener gets null for the picker view, where Android passes the
                    // dialog's DatePicker.
                    listener?.OnDateSet(null, Year, Month, DayOfMonth);
                    Dismiss();
                    return true;
                case ButtonNegative:
                    Cancel();
                    return true;
                default:
                    return false;
            }
        }

        public partial interface IOnDateSetListener : Android.Runtime.IJavaObject
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }
    }
}
