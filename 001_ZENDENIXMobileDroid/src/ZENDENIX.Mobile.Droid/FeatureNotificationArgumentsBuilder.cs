/*
 * Turns a dialog key into the title, message and buttons of a one-button notice that introduces a
 * feature. Build starts from the settings every notice shares, fills in the text for the key, and
 * returns a new NotificationArgs on each call.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Builds the arguments of the message that introduces a feature, by its dialog key.
    /// </summary>
    public class FeatureNotificationArgumentsBuilder
    {
        private readonly DialogKey dialogKey;

        public FeatureNotificationArgumentsBuilder(DialogKey dialogKey)
        {
            // The key is fixed at construction, so repeated Build calls give equal arguments.
            this.dialogKey = dialogKey;
        }

        public NotificationArgs Build()
        {
            // Every notice has a single "Got it" button, and the negative button is hidden.
            var args = new NotificationArgs
            {
                PositiveButtonText = "Got it",
                HideNegativeButton = true
            };

            // Five keys have text, and each case sets both Title and Message, so no returned
            // result leaves either unset.
            switch (dialogKey)
            {
                case DialogKey.SentriLockIntegration:
                    args.Title = "Opened from SentriLock";
                    args.Message = "This property's details, history and nearby market activity are shown here in ZENDENIX.";
                    break;

                case DialogKey.PropertyDetailsInvestorAnalysis:
                    args.Title = "Investor Analysis";
                    args.Message = "See the estimated rental income, expenses and returns of this property. The figures are estimates; change them to your own to update the analysis.";
                    break;

                case DialogKey.SharingReports:
                    args.Title = "Before sharing any reports online";
                    args.Message = "REALTORS should ensure compliance with MLS rules, license laws and NAR's IDX Display Rules.";
                    break;

                case DialogKey.MapActionsDistance:
                    args.Title = "Distance";
                    args.Message = "Place a point on the map and slide to set the distance around it.";
                    break;

                case DialogKey.MapActionsTravelTime:
                    args.Title = "Travel Time";
                    args.Message = "Place a point on the map, then choose walking or driving and a time to see how far you can get.";
                    break;

                default:
                    // Any other key throws ArgumentOutOfRangeException naming the key, so callers
                    // must build only for the keys listed above.
                    throw new ArgumentOutOfRangeException(nameof(dialogKey), dialogKey, "There is no feature message for this dialog key.");
            }

            return args;
        }
    }
}
