using Android.Text.Style;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The underline the user puts on note text, told apart from the underlines the keyboard adds while it composes a word.
    /// </summary>
    public class CustomUnderlineSpan : UnderlineSpan
    {
        /// <summary>
        /// Adds nothing to UnderlineSpan; only its type tells it apart.
        /// </summary>
        public CustomUnderlineSpan()
        {
        }
    }
}
