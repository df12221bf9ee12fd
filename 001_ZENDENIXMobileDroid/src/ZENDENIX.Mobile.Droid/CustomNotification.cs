using Android.Content;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A toast with an image and a coloured background: the message, and under it an optional help message.
    /// </summary>
    public class CustomNotification : Toast
    {
        public CustomNotification(Context context, int backgroundResourceId, int imageResourceId, string message, string helpMessage = null) : base(context)
        {
            BackgroundResourceId = backgroundResourceId;
            ImageResourceId = imageResourceId;
            Message = message;
            HelpMessage = helpMessage;

            // The toast text puts the help message on its own line. The properties still hold each
            // part separately.
            SetText(string.IsNullOrEmpty(helpMessage) ? message : message + "\n" + helpMessage);
        }

        public int BackgroundResourceId { get; }

        public int ImageResourceId { get; }

        public string Message { get; }

        public string HelpMessage { get; }
    }
}
