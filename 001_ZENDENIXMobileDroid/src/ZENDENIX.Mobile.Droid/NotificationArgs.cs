using System;
using Android.Views;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Resource id properties treat 0 as unset. Title and message resource ids win over the
    /// matching strings.
    /// </summary>
    public class NotificationArgs
    {
        /// <summary>
        /// Defaults are a new listener, MaxWidth -1 so the builder leaves the width alone, and
        /// cancel on outside touch enabled.
        /// </summary>
        public NotificationArgs()
        {
            this.CustomDialogListener = new CustomDialogListener();
            this.MaxWidth = -1;
            this.CancelOnTouchOutside = true;
        }
        /// <summary>
        /// CreateDialog replaces a null value with a new listener and points it at the dialog being
        /// built.
        /// </summary>
        public ICustomDialogInterface CustomDialogListener { get; set; }

        /// <summary>
        /// When positive, this controls the max width property of the dialog
        /// This is used by the CustomDialogBuilderBase
        /// </summary>
        public int MaxWidth { get; set; }

        /// <summary>
        /// This is the resource for the background
        /// This is used by the CustomNotification class
        /// </summary>
        public int BackgroundResourceId { get; set; }

        // This is used by the CustomDialogBuilderBase and CustomNotification classes
        public bool CancelOnTouchOutside { get; set; }

        public bool ShowKeyboard { get; set; }

        // This is used by the CustomDialogBuilderBase and CustomNotification
        public int ImageResourceId { get; set; }

        /// <summary>
        /// This is used by the CustomDialogBuilderBase and CustomNotification classes
        /// This takes precedence over the Title property. Only one should be set to prevent confusion
        /// </summary>
        public int TitleResourceId { get; set; }

        /// <summary>
        /// This is used by the CustomDialogBuilderBase and CustomNotification classes
        /// This take a lower precedence than the TitleResourceId
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// This is used by the CustomDialogBuilderBase and CustomNotification classes
        /// This takes precedence over the Message string property
        /// ONLY set one of these properties to prevent confusion
        /// </summary>
        public int MessageResourceId { get; set; }

        /// <summary>
        /// This is used by the CustomDialogBuilderBase and CustomNotification classes
        /// This takes a lower precedence than the MessageResourceId
        /// Only set one of the message properties
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// This overrides the Message properties
        /// </summary>
        public Android.Views.View MessageContentView { get; set; }

        /// <summary>
        /// Plain text only, shown when not null or empty.
        /// </summary>
        public string FooterMessage { get; set; }

        /// <summary>
        /// The text for the primary action. If not specified, this will default to Strings.Ok
        /// </summary>
        public string PositiveButtonText { get; set; }

        /// <summary>
        /// The action to be performed when the positive button is clicked.
        /// </summary>
        public Action PositiveAction { get; set; }

        /// <summary>
        /// When set, the default OK button is neither configured nor wired. It has no effect once
        /// PositiveActionsContentView is set.
        /// </summary>
        public bool HidePositiveButton { get; set; }

        public enum ButtonStyle
        {
            /// <summary>
            /// Default keeps the button's layout background.
            /// </summary>
            Default,
            RedWithWhiteText,
            WhiteWithRedText
        }

        /// <summary>
        /// Ignored when PositiveActionsContentView is set, as are PositiveAction,
        /// ValidatePositiveAction and DontShowAgainAction.
        /// </summary>
        public ButtonStyle PositiveButtonStyle { get; set; }

        /// <summary>
        /// Used for replacing the view behind the Positive button.
        /// </summary>
        public View PositiveActionsContentView { get; set; }

        /// <summary>
        /// The function to validate the primary action. The dialog will handle validating the user input and performing the action only if validation passes.
        /// </summary>
        public Func<bool> ValidatePositiveAction { get; set; }

        /// <summary>
        /// Null text falls back to the OK string.
        /// </summary>
        public void SetPositiveButton(string positiveButtonText, Action positiveAction)
        {
            this.PositiveButtonText = positiveButtonText;
            this.PositiveAction = positiveAction;
        }

        /// <summary>
        /// The text for the controls the negative button. If not specified, this will default to Strings.Cancel
        /// </summary>
        public string NegativeButtonText { get; set; }

        /// <summary>
        /// The action to be performed when the negative button is clicked.
        /// </summary>
        public Action NegativeAction { get; set; }

        /// <summary>
        /// Hide the negative button. If hidden, the negative action will not be attached.
        /// </summary>
        public bool HideNegativeButton { get; set; }

        /// <summary>
        /// Null text falls back to the Cancel string.
        /// </summary>
        public void SetNegativeButton(string negativeButtonText, Action negativeAction)
        {
            this.NegativeButtonText = negativeButtonText;
            this.NegativeAction = negativeAction;
        }

        /// <summary>
        /// If set, this action will be fired when the positive button is clicked while the "don't show again" checkbox is checked.
        /// </summary>
        public Action DontShowAgainAction { get; set; }

        /// <summary>
        /// Shown only when greater than 0.
        /// </summary>
        public int FeatureImageResourceId { get; set; }
    }
}
