/*
 * Builds the shared parts of custom dialogs: the positive and negative buttons of an inflated
 * dialog view, set up from a NotificationArgs. It also keeps a stored list of DialogKey values
 * recording which dialogs the user has already seen. The button helpers expect a view that
 * contains okButton, okFrameContainer, cancelButton and messageDontShowCheckBox. The viewed list
 * lives in the settings service under one key and is read and written whole on every access.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class CustomDialogBuilderBase : DialogBuilderBase
    {
        /// <summary>
        /// Holds a list of the Dialogs that have been viewed.
        /// </summary>
        const string DIALOGS_VIEWED_KEY = "Dialogs-Viewed";
        /// <summary>
        /// Static, so every builder shares it, and each constructor call replaces it with the
        /// instance from the service locator; DialogsViewed cannot be used until at least one
        /// builder has been created.
        /// </summary>
        static ISettingsService settings;

        public CustomDialogBuilderBase(Activity context) : base(context)
        {
            settings = ServiceLocator.Get<ISettingsService>();
        }

        protected void ConfigureDefaultPositiveButton(NotificationArgs args, View view)
        {
            // The default OK button is shown only when it isn't hidden and no replacement view is
            // supplied; a replacement view still goes in even when HidePositiveButton is true.
            if (args.HidePositiveButton == false && args.PositiveActionsContentView == null)
            {
                Button btn = view.FindViewById<Button>(Resource.Id.okButton);
                btn.Visibility = ViewStates.Visible;
                btn.Text = args.PositiveButtonText ?? context.Resources.GetString(Resource.String.ok);
                btn.Click += (sender, e) =>
                {
                    // A null validator counts as passing; a false result leaves the dialog open
                    // and runs no action.
                    if (args.ValidatePositiveAction == null || args.ValidatePositiveAction.Invoke())
                    {
                        // Order matters: the dialog is dismissed first, then PositiveAction runs,
                        // and DontShowAgainAction runs last, only if the checkbox is ticked at
                        // click time.
                        args.CustomDialogListener.Dismiss();
                        if (args.PositiveAction != null)
                            args.PositiveAction();

                        var dontShowCheckBox = view.FindViewById<CheckBox>(Resource.Id.messageDontShowCheckBox);
                        if (args.DontShowAgainAction != null && dontShowCheckBox.Checked)
                            args.DontShowAgainAction();
                    }
                };
                switch (args.PositiveButtonStyle)
                {
                    case NotificationArgs.ButtonStyle.Default:
                        break;

                    case NotificationArgs.ButtonStyle.RedWithWhiteText:
                        btn.SetBackgroundResource(Resource.Drawable.btn_red_filled);
                        break;

                    case NotificationArgs.ButtonStyle.WhiteWithRedText:
                        btn.SetBackgroundResource(Resource.Drawable.btn_white_filled);
                        btn.SetTextColor(Resource.Color.zendenixRed);
                        break;
                }
            }
            else if (args.PositiveActionsContentView != null)
            {
                // Swaps the OK button for the caller's view at the button's index, sized to fill
                // its container.
                Button btn = view.FindViewById<Button>(Resource.Id.okButton);
                var parent = (ViewGroup)view.FindViewById<FrameLayout>(Resource.Id.okFrameContainer);
                var index = parent.IndexOfChild(btn);
                var messageParent = btn.Parent as ViewGroup;
                messageParent.RemoveView(btn);
                parent.AddView(args.PositiveActionsContentView, index, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        protected void ConfigureDefaultNegativeButton(NotificationArgs args, Dialog dialog, View view)
        {
            if (args.HideNegativeButton == false)
            {
                Button btn = view.FindViewById<Button>(Resource.Id.cancelButton);
                btn.Visibility = ViewStates.Visible;
                btn.Text = args.NegativeButtonText ?? context.Resources.GetString(Resource.String.cancel);
                btn.Click += (sender, e) =>
                {
                    // Cancelling the dialog raises CancelEvent, so NegativeAction below runs for
                    // this click and also for any other cancel of the dialog, such as the back
                    // button.
                    args.CustomDialogListener.Cancel();
                };

                dialog.CancelEvent += (sender, e) =>
                {
                    if (args.NegativeAction != null)
                        args.NegativeAction();
                };
            }
        }

        /// <summary>
        /// Check if the dialog is in the viewed list.
        /// </summary>
        /// <returns><c>true</c>, if the Dialog has been viewed, <c>false</c> otherwise.</returns>
        /// <param name="dialogKey">Key.</param>
        public bool DialogViewed(DialogKey dialogKey)
        {
            return DialogsViewed.Contains(dialogKey);
        }

        /// <summary>
        /// Add a dialog to the viewed list.
        /// </summary>
        /// <param name="dialogKey">Key.</param>
        public void AddDialogViewed(DialogKey dialogKey)
        {
            // Reads, changes and saves the whole stored list. There is no duplicate check, so
            // adding a key twice stores it twice, while DialogViewed still returns true.
            List<DialogKey> views = DialogsViewed;
            views.Add(dialogKey);
            DialogsViewed = views;
        }

        /// <summary>
        /// Holds a list of dialogs that have been viewed.
        /// </summary>
        private static List<DialogKey> DialogsViewed
        {
            set { settings.Save(DIALOGS_VIEWED_KEY, value); }
            get
            {
                // Falls back to a new empty list when nothing is stored yet, so a fresh install
                // reports no dialog as viewed.
                return settings.Get<List<DialogKey>>(DIALOGS_VIEWED_KEY, () => new List<DialogKey>());
            }
        }
    }
}
