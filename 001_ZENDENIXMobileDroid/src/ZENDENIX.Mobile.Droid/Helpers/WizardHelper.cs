/*
 * Marks the current step in a wizard step indicator of three to five circles. The method resets
 * every circle it finds to the unfilled drawable, then fills the circle for the active step and
 * changes the text color of that step's label.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;

namespace ZENDENIX.Mobile.Droid
{
	public static class WizardHelper
	{
		/// <summary>
		/// Circles 1 to 3 must exist in the layout, because they are used without null checks;
		/// circles 4 and 5 and every label text view may be missing. A step outside 1 to 5 leaves
		/// all circles unfilled and changes no label. Example: activeStep 4 on a five-circle layout
		/// leaves circles 1, 2, 3 and 5 unfilled and fills circle 4.
		/// </summary>
		public static void UpdateActiveStep(this View layoutView, int activeStep)
		{
			var circle1 = layoutView.FindViewById<CachedImageView>(Resource.Id.circle_1);
			var circle2 = layoutView.FindViewById<CachedImageView>(Resource.Id.circle_2);
			var circle3 = layoutView.FindViewById<CachedImageView>(Resource.Id.circle_3);
			var circle4 = layoutView.FindViewById<CachedImageView>(Resource.Id.circle_4);
			var circle5 = layoutView.FindViewById<CachedImageView>(Resource.Id.circle_5);

			var label1 = layoutView.FindViewById<TextView>(Resource.Id.circle_1_label);
			var label2 = layoutView.FindViewById<TextView>(Resource.Id.circle_2_label);
			var label3 = layoutView.FindViewById<TextView>(Resource.Id.circle_3_label);
			var label4 = layoutView.FindViewById<TextView>(Resource.Id.circle_4_label);
			var label5 = layoutView.FindViewById<TextView>(Resource.Id.circle_5_label);

			var labelText1 = layoutView.FindViewById<TextView>(Resource.Id.circle_1_label_text);
			var labelText2 = layoutView.FindViewById<TextView>(Resource.Id.circle_2_label_text);
			var labelText3 = layoutView.FindViewById<TextView>(Resource.Id.circle_3_label_text);
			var labelText4 = layoutView.FindViewById<TextView>(Resource.Id.circle_4_label_text);
			var labelText5 = layoutView.FindViewById<TextView>(Resource.Id.circle_5_label_text);

			var white = Resource.Color.white;

			// Resetting every circle first means only the active one ends up filled, whatever an
			// earlier call showed.
			circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
			circle2.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
			circle3.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
			if(circle4 != null)
				circle4.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
			if (circle5 != null)
				circle5.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
			switch (activeStep)
			{
				// Only the active step's label text gets a new color. Labels of other steps keep
				// whatever color they had, including one set by an earlier call.
				case 1:
					circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_filled));
					if (labelText1 != null)
						labelText1.SetTextColor(white);
					break;
				case 2:
					circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle2.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_filled));
					if (labelText2 != null)
						labelText2.SetTextColor(white);
					break;
				case 3:
					circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle2.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle3.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_filled));
					if (labelText3 != null)
						labelText3.SetTextColor(white);
					break;
				case 4:
					circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle2.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle3.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					if (circle4 != null)
						circle4.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_filled));
					if (labelText4 != null)
						labelText4.SetTextColor(white);
					break;
				case 5:
					circle1.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle2.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					circle3.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					if (circle4 != null)
						circle4.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_unfilled));
					if (circle5 != null)
						circle5.SetImageDrawable(ResourceHelper.GetDrawable(Resource.Drawable.circle_filled));
					if (labelText5 != null)
						labelText5.SetTextColor(white);
					break;
			}
		}
	}
}
