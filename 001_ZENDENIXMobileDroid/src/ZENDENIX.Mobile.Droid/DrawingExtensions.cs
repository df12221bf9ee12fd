/*
 * Converts points between the shared Point type and Android's Point by copying X and Y.
 */
#region

using Android.Graphics;
using Android.Views;
using Point = ZENDENIX.Mobile.Shared.Point;
#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class DrawingExtensions
	{
		public static Point ToSharedPoint(this global::Android.Graphics.Point point)
			=> new(point.X, point.Y);


		public static global::Android.Graphics.Point ToAndroidPoint(this Point point)
			=> new(point.X, point.Y);
	}
}
