/*
 * Builds and shows a message dialog from a NotificationArgs. Show finds an activity, then
 * CreateDialog prepares the window, links the args' listener to the dialog, fills the inflated
 * layout through CreateDialogView and shows the result. Each part of the layout (background,
 * width, image, title, message or custom view, footer, don't-show check box) is changed only when
 * its arg is set, so unset args leave the layout's defaults.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Shows a message dialog made from <see cref="NotificationArgs"/>: image, title, message (or a content view), footer, and the positive and negative buttons.
    /// </summary>
    public class CustomDialogBuilder : CustomDialogBuilderBase
    {
        public CustomDialogBuilder(Activity context) : base(context) { }

        /// <summary>
        /// Shows the dialog. A dialog of its own (such as one that fills <see cref="NotificationArgs.MessageContentView"/>) may be given to show the message in.
        /// </summary>
        public void Show(NotificationArgs args, DialogBase dialog = null)
        {
            // Without an activity of its own the builder takes the top activity and keeps it for
            // later calls; if none is on top, nothing is shown.
            if (this.context == null)
            {
                this.context = ApplicationContext.Activity;

                if (this.context == null)
                    return;
            }

            context.RunOnUi(() =>
            {
                CreateDialog(args, dialog);
            });
        }

        DialogBase CreateDialog(NotificationArgs args, DialogBase dialog)
        {
            // A given dialog is reused as is, otherwise a plain DialogBase is made. The title bar
            // is removed and the window made transparent so only the inflated layout's background
            // shows.
            dialog = dialog ?? new DialogBase(context, new DialogLifetimeListener());
            dialog.RequestWindowFeature(Window.FeatureNoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            // The args always get a listener, tied to this dialog, before the view and its buttons
            // are built.
            if (args.CustomDialogListener == null)
                args.CustomDialogListener = new CustomDialogListener();

            args.CustomDialogListener.Dialog = dialog;

            View view = CreateDialogView(args, dialog);

            dialog.SetContentView(view);
            dialog.SetCanceledOnTouchOutside(args.CancelOnTouchOutside);

            AttachEventHandlers(dialog);
            ShowDialog(dialog);

            return dialog;
        }

        View CreateDialogView(NotificationArgs args, Dialog dialog)
        {
            View view = ((LayoutInflater)this.context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.custom_message_dialog, null);

            if (args.BackgroundResourceId > 0)
                view.SetBackgroundResource(args.BackgroundResourceId);

            // A value of -1 or less leaves the frame's width as laid out.
            if (args.MaxWidth > -1)
                view.FindViewById<CustomFrameLayout>(Resource.Id.frameLayout).MaxWidth = args.MaxWidth;

            if (args.ImageResourceId > 0)
            {
                CachedImageView image = view.FindViewById<CachedImageView>(Resource.Id.image);
                image.SetImageResource(args.ImageResourceId);
                image.Visibility = ViewStates.Visible;
            }

            // A title resource id takes precedence over Title text.
            if (args.TitleResourceId > 0 || !String.IsNullOrEmpty(args.Title))
            {
                TextView titleView = view.FindViewById<TextView>(Resource.Id.messageHolTitle);
                if (args.TitleResourceId > 0)
                    titleView.SetText(args.TitleResourceId);
                else
                    titleView.Text = args.Title;
                titleView.Visibility = ViewStates.Visible;
            }

            // A content view replaces the message text view at the same position in its container;
            // if the text view is not a direct child, IndexOfChild gives -1 and the content view
            // is added at the end. The content view is first detached from any earlier parent,
            // since an Android view can have only one parent.
            if (args.MessageContentView != null)
            {
                var textView = view.FindViewById<TextView>(Resource.Id.message);
                var parent = (ViewGroup)view.FindViewById<FrameLayout>(Resource.Id.messageFrameContainer);
                var index = parent.IndexOfChild(textView);
                (textView.Parent as ViewGroup)?.RemoveView(textView);
                (args.MessageContentView.Parent as ViewGroup)?.RemoveView(args.MessageContentView);
                parent.AddView(args.MessageContentView, index, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
            else if (args.MessageResourceId > 0 || !String.IsNullOrEmpty(args.Message))
            {
                TextView message = view.FindViewById<TextView>(Resource.Id.message);
                // A message resource id wins; otherwise text holding both '<' and '>' is read as
                // HTML with clickable links, e.g. "See <b>terms</b>", while "a < b" has no '>' and
                // stays plain text.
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

            if (!String.IsNullOrEmpty(args.FooterMessage))
            {
                TextView footerMessage = view.FindViewById<TextView>(Resource.Id.footerMessage);
                footerMessage.Text = args.FooterMessage;
                footerMessage.Visibility = ViewStates.Visible;
            }

            // The check box is hidden (Gone) unless a don't-show-again action is set.
            view.FindViewById<CheckBox>(Resource.Id.messageDontShowCheckBox).Visibility = args.DontShowAgainAction != null ? ViewStates.Visible : ViewStates.Gone;

            ConfigureDefaultPositiveButton(args, view);
            ConfigureDefaultNegativeButton(args, dialog, view);

            return view;
        }
    }
}
