/*
 * Extension methods that set a view's background or a text view's text color from a color resource
 * id, a color value or a color state list resource.
 */
using Android.Views;
using AndroidX.Core.Content;
using ZENDENIX.Mobile.Droid;
using Color = Android.Graphics.Color;

namespace Android.Widget
{
	public static class ColorExtensions
    {
        /// <summary>
        /// The resource id is turned into a color through ResourceHelper.GetColor, and that result
        /// is applied as the background.
        /// </summary>
        public static void SetBackgroundColor(this View view, int colorResourceId)
        {
            var color = ResourceHelper.GetColor(colorResourceId);
            view.SetBackgroundColor(color);
        }

		public static void SetBackgroundColor(this View view, Color color)
		{
			// An instance method wins over an extension method with the same signature, so this
			// call goes to View's own method and does not recurse.
			view.SetBackgroundColor(color);
		}

		public static void SetTextColor(this TextView textView, int colorResourceId)
		{
			var color = ResourceHelper.GetColor(colorResourceId);
			textView.SetTextColor(color);
		}

		public static void SetTextColorSelector(this TextView textView, int colorStateListId)
        {
            // The state list is loaded with the text view's own context, and the whole list is
            // applied so the text color follows the view's state.
            var colorStateList = ContextCompat.GetColorStateList(textView.Context, colorStateListId);
            textView.SetTextColor(colorStateList);
        }
    }
}
