using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Reads the app's resources without a context at hand
	/// </summary>
	public static class ResourceHelper
	{
		public static Drawable GetDrawable(int drawableResourceId)
		{
			return Application.Context.Resources.GetDrawable(drawableResourceId, Application.Context.Theme);
		}

		public static Color GetColor(int colorResourceId)
		{
			return new Color(Application.Context.Resources.GetColor(colorResourceId, Application.Context.Theme));
		}
	}
}
