/*
 * Puts the app's font on text views as a layout is inflated. OnCreateView builds TextView, Button
 * and EditText itself and sets a typeface that is loaded once from the assets and cached in a
 * static field. Any other tag gets null, which leaves it to the inflater.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Inflates the text views of a layout with the app's default font
    /// </summary>
    public class DefaultTypeTextFactory : Java.Lang.Object, LayoutInflater.IFactory
    {
        private const string DefaultFontPath = "fonts/texgyreheros-regular.otf";

        private static Typeface defaultTypeface;

        public static Typeface GetDefaultTypeface(Context context)
        {
            if (defaultTypeface == null)
            {
                var assets = (context ?? Application.Context)?.Assets;
                // With no assets, the system default is returned without caching, so a later call
                // tries the font again.
                if (assets == null)
                    return Typeface.Default;

                defaultTypeface = Typeface.CreateFromAsset(assets, DefaultFontPath);
            }

            return defaultTypeface;
        }

        public View OnCreateView(string name, Context context, IAttributeSet attrs)
        {
            TextView view;
            switch (name)
            {
                // Tag names must match exactly; subclasses fall through to the default.
                case "TextView":
                    view = new TextView(context, attrs);
                    break;
                case "Button":
                    view = new Button(context, attrs);
                    break;
                case "EditText":
                    view = new EditText(context, attrs);
                    break;
                default:
                    return null;
            }

            // Keeps the style the attributes gave, such as bold, on the new font.
            view.SetTypeface(GetDefaultTypeface(context), view.Typeface?.Style ?? TypefaceStyle.Normal);
            return view;
        }
    }
}
