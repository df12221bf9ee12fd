/*
 * Shows full-screen feature dialogs, built either from a DialogKey or from caller-made
 * NotificationArgs, with an optional expiry after which nothing is shown. ShowOnce checks and
 * updates the base class's viewed list. Show finds an activity and runs CreateDialog through
 * RunOnUi. CreateDialog wraps the view from CreateDialogView in a DialogBase, attaches the
 * lifetime handlers and shows it. Every optional part of the feature_message_dialog layout stays
 * hidden unless its field is set.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    public class FeatureDialogBuilder : CustomDialogBuilderBase
    {
        public FeatureDialogBuilder(Activity context) : base(context) { }

        public void Show(DialogKey dialogKey, DateTime? expirationDate = null)
        {
            // Expiry is checked against the current UTC time; a null expirationDate never expires.
            if (expirationDate.HasValue && DateTime.UtcNow > expirationDate.Value)
                return;

            Show(new FeatureNotificationArgumentsBuilder(dialogKey).Build());
        }

        public void ShowOnce(DialogKey dialogKey, DateTime? expirationDate = null, NotificationArgs args = null)
        {
            if (DialogViewed(dialogKey))
                return;

            if (args != null)
                Show(args, expirationDate);
            else
                Show(dialogKey, expirationDate);

            // Recorded after Show returns, whether or not the expiry check let a dialog appear, so
            // an expired dialog is also marked as viewed.
            AddDialogViewed(dialogKey);
        }

        public void Show(NotificationArgs args, DateTime? expirationDate = null)
        {
            if (expirationDate.HasValue && DateTime.UtcNow > expirationDate.Value)
                return;

            if (this.context == null)
            {
                // Without a context, the builder falls back to the current activity and keeps it
                // for later calls; with no activity, nothing is shown.
                this.context = ApplicationContext.Activity;

                if (this.context == null)
                    return;
            }

            DialogBase dialog = null;
            context.RunOnUi(() =>
            {
                dialog = CreateDialog(args);
            });
        }

        DialogBase CreateDialog(NotificationArgs args)
        {
            DialogBase dialog = new DialogBase(context, new DialogLifetimeListener(), 0);
            dialog.RequestWindowFeature(Window.FeatureNoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            // The parameterless NotificationArgs constructor already supplies a listener, so this
            // covers a caller that cleared it. The listener is then pointed at this dialog so
            // button clicks can close it.
            if (args.CustomDialogListener == null)
                args.CustomDialogListener = new CustomDialogListener();

            args.CustomDialogListener.Dialog = dialog;

            View view = CreateDialogView(args);

            dialog.SetContentView(view);

            // we need to reset these attributes because we are using a theme that disables them for all dialogs
            dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // Handlers are attached before ShowDialog so that the lifetime listener it registers
            // on the activity is removed again when the dialog is dismissed or cancelled.
            AttachEventHandlers(dialog);
            ShowDialog(dialog);

            return dialog;
        }

        View CreateDialogView(NotificationArgs args)
        {
            View view = ((LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.feature_message_dialog, null);

            int ActionBarHeight = this.context.ActionBar.Height;
            View actionBarMarginSpace = view.FindViewById<RelativeLayout>(Resource.Id.actionBarMarginSpace);
            var spaceLayoutParams = actionBarMarginSpace.LayoutParameters;
            spaceLayoutParams.Height = ActionBarHeight;
            actionBarMarginSpace.LayoutParameters = spaceLayoutParams;

            // MaxWidth defaults to -1, so only a value of 0 or more is applied to the frame.
            if (args.MaxWidth > -1)
                view.FindViewById<CustomFrameLayout>(Resource.Id.frameLayout).MaxWidth = args.MaxWidth;

            if (args.ImageResourceId > 0)
            {
                CachedImageView image = view.FindViewById<CachedImageView>(Resource.Id.image);
                image.SetImageResource(args.ImageResourceId);
                image.Visibility = ViewStates.Visible;
            }

            bool messageHolderVisible = false;
            // A title resource id takes precedence over the Title string; messageHolderVisible
            // becomes true only here.
            if (args.TitleResourceId > 0 || !String.IsNullOrEmpty(args.Title))
            {
                TextView titleView = view.FindViewById<TextView>(Resource.Id.messageHolTitle);
                if (args.TitleResourceId > 0)
                    titleView.SetText(args.TitleResourceId);
                else
                    titleView.Text = args.Title;
                titleView.Visibility = ViewStates.Visible;
                messageHolderVisible = true;
            }

            if (args.MessageContentView != null)
            {
                var textView = view.FindViewById<TextView>(Resource.Id.message);
                var parent = (ViewGroup)view.FindViewById<FrameLayout>(Resource.Id.messageFrameContainer);
                var index = parent.IndexOfChild(textView);
                var messageParent = textView.Parent as ViewGroup;
                messageParent.RemoveView(textView);
                parent.AddView(args.MessageContentView, index, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
            else if (args.MessageResourceId > 0 || !String.IsNullOrEmpty(args.Message))
            {
                TextView message = view.FindViewById<TextView>(Resource.Id.message);
                if (args.MessageResourceId > 0)
                    message.SetText(args.MessageResourceId);
                else if (args.Message.IndexOf("<") > -1 && args.Message.IndexOf(">") > -1)
                {
                    message.TextFormatted = args.Message.ToHtml();
                    message.MovementMethod = LinkMovementMethod.Instance;
                }
                else
                    message.Text = args.Message;

                message.Visibility = ViewStates.Visible;
            }
            else
                messageHolderVisible = false;

            // The indicator image needs both a title and some message. For example, a title with a
            // message string keeps the flag true, but a title with no message of any kind is reset
            // to false in the else branch above.
            if (messageHolderVisible)
                view.FindViewById<CachedImageView>(Resource.Id.inputReasonsImageView).Visibility = ViewStates.Visible;

            ConfigureDefaultPositiveButton(args, view);
            // This close button only dismisses the dialog; DontShowAgainAction runs only from the
            // positive button, when the checkbox is ticked.
            view.FindViewById<ImageButton>(Resource.Id.messageDontShowImageButton).Click += (sender, e) =>
            {
                args.CustomDialogListener.Dismiss();
            };

            if (args.FeatureImageResourceId > 0)
            {
                CachedImageView featureImage = view.FindViewById<CachedImageView>(Resource.Id.featureImageView);
                featureImage.Visibility = ViewStates.Visible;
                featureImage.SetImageResource(args.FeatureImageResourceId);
            }

            if (!String.IsNullOrEmpty(args.FooterMessage))
            {
                TextView footerMessage = view.FindViewById<TextView>(Resource.Id.footerMessage);
                footerMessage.Text = args.FooterMessage;
                footerMessage.Visibility = ViewStates.Visible;
            }

            return view;
        }
    }
}
