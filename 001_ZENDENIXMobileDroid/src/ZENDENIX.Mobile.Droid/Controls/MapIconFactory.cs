/*
 * Renders map marker bitmaps. It fills an inflated layout with a drawable and optional text, then
 * measures, lays out and draws that layout onto a new bitmap. Layouts are inflated once per
 * container type and cached in a static dictionary shared by every instance, so each call reuses
 * and overwrites the same views, while the returned Bitmap belongs to the caller. Create must run
 * before any CreateIcon call, because only Create allocates that dictionary; the constructor loads
 * the shared bold typeface once. The typed overloads choose a drawable and label, then pass them
 * to the general CreateIcon.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Controls
{
	public class MapIconFactory
	{
		public enum MapIconContainerType
		{
			BottomText,
			CenterText
		}

		public class MapIconContainer
		{
			public ViewGroup View;
			public ViewGroup IconContainer;
			public CachedImageView IconView;
			public TextView TextView;
		}

		/// <summary>
		/// Keyed by container type, each entry holds the inflated root and its looked-up children.
		/// It is static and stays null until Create runs.
		/// </summary>
		private static Dictionary<MapIconContainerType, MapIconContainer> containers;
		private static Typeface typeFace;

		public MapIconFactory()
		{
			if (typeFace == null)
			{
				// Loaded from the activity's assets by the first instance only and reused by every
				// later instance.
				typeFace = Typeface.CreateFromAsset(ApplicationContext.Activity.Assets, "fonts/texgyreheros-bold.otf");
			}
		}

		public static MapIconFactory Create()
		{
			if (containers == null)
			{
				containers = new Dictionary<MapIconContainerType, MapIconContainer>();
			}
			return new MapIconFactory();
		}

		/// <summary>
		/// Inflates and caches the layout on first use per type. Later calls return the same view
		/// objects, still holding whatever state the previous icon left in them.
		/// </summary>
		private static MapIconContainer GetContainer(MapIconContainerType type)
		{
			MapIconContainer container;
			if (!containers.TryGetValue(type, out container))
			{
				container = new MapIconContainer();
				container.View = ApplicationContext.Activity.LayoutInflater.Inflate(GetLayoutResourceId(type), null) as ViewGroup;
				container.IconContainer = container.View.FindViewById<ViewGroup>(Resource.Id.mapIcon_container);
				container.IconView = container.View.FindViewById<CachedImageView>(Resource.Id.mapIcon_icon);
				container.TextView = container.View.FindViewById<TextView>(Resource.Id.mapIcon_text);

				containers[type] = container;
			}
			return container;
		}

		private static int GetLayoutResourceId(MapIconContainerType type)
		{
			switch (type)
			{
				case MapIconContainerType.BottomText: return Resource.Layout.view_mapicon_bottom;
				case MapIconContainerType.CenterText: return Resource.Layout.view_mapicon_center;
				// Any enum value without a layout throws here, before anything is inflated.
				default: throw new NotSupportedException();
			}
		}

		public Bitmap CreateIcon(PropertySearchResultView property, bool isOffMarketEstimate, Drawable drawable = null)
		{
			// A drawable passed in by the caller takes precedence over the one derived from the
			// property.
			drawable = (drawable != null) ? drawable : ResourceHelper.GetDrawable(property.ToMapIconResource(isOffMarketEstimate));
			return CreateIcon(MapIconContainerType.BottomText, drawable, property.MapPinLabel);
		}

		public Bitmap CreateIcon(PropertyGroup propertyGroup, Drawable drawable = null)
		{
			drawable = (drawable != null) ? drawable : ResourceHelper.GetDrawable(propertyGroup.ToMapIconResource());
			// The label is the group's item count; for example, a group of 7 shows "7".
			string text = propertyGroup.Items.Count.ToString();
			int textColorResourceId = propertyGroup.ToMapTextColorResourceId();
			return CreateIcon(MapIconContainerType.CenterText, drawable, text, textColorResourceId);
		}

		public Bitmap CreateIcon(SchoolViewModel school, Drawable drawable = null)
		{
			drawable = (drawable != null) ? drawable : ResourceHelper.GetDrawable(Resource.Drawable.Map_EducationalBuilding);
			// A single space passes the non-empty check, so the typeface is applied, but
			// IsNullOrWhiteSpace then sets the text view to Gone.
			return CreateIcon(MapIconContainerType.CenterText, drawable, " ");
		}

		public Bitmap CreateIcon(SearchResultView searchResult)
		{
			if (!searchResult.IsProperty)
			{
				return CreateIcon(searchResult.School);
			}

			return CreateIcon(searchResult.Property, false);
		}

		public Bitmap CreateIcon(TrafficCountLevel level, Drawable drawable = null)
		{
			drawable = (drawable != null) ? drawable : ResourceHelper.GetDrawable(level.ToMapIconResource());
			// Null text takes the else branch, which only clears the text and leaves the
			// visibility the cached view had from its last use.
			return CreateIcon(MapIconContainerType.CenterText, drawable, null);
		}

		public Bitmap CreateIcon(MapIconContainerType type, Drawable drawable, string text, int? textColorResourceId = null, bool isHighlight = false)
		{
			var container = GetContainer(type);

			// Background and padding are set on every call because the cached container still
			// carries them from the previous icon.
			if (!isHighlight)
			{
				container.IconContainer.SetBackgroundColor(Color.Transparent);
			}
			else
			{
				container.IconContainer.SetBackgroundColor(Resource.Color.generic_background_color_highlight);
			}

			// Highlighted icons get 12 pixels of padding on each side, which grows the measured
			// bitmap by 24 pixels in each dimension.
			var padding = isHighlight ? 12 : 0;
			container.IconContainer.SetPadding(padding, padding, padding, padding);

			container.IconView.SetImageDrawable(drawable);
			// The drawable is disposed as soon as the image view has it, so a drawable passed in
			// by a caller must not be used again afterwards.
			drawable.Dispose();

			if (!string.IsNullOrEmpty(text))
			{
				container.TextView.SetTypeface(typeFace, TypefaceStyle.Bold);
				// Text containing an ampersand is treated as markup and converted with ToHtml; any
				// other text is set verbatim.
				if (!text.Contains("&"))
				{
					container.TextView.Text = text;
				}
				else
				{
					container.TextView.TextFormatted = text.ToHtml();
				}
				if (textColorResourceId.HasValue){ container.TextView.SetTextColor(textColorResourceId.Value); }
				container.TextView.Visibility = !string.IsNullOrWhiteSpace(text) ? ViewStates.Visible : ViewStates.Gone;
				// Below Lollipop, the label also gets an opaque white background.
				if (DeviceHelper.OSFlavor < Android.OS.BuildVersionCodes.Lollipop)
				{
					container.TextView.SetBackgroundColor(Color.White);
				}
			}
			else
			{
				container.TextView.Text = "";
			}

			// An unspecified measure spec of size 0 lets the view take its natural size, and that
			// size becomes the bitmap's width and height.
			var measureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			container.View.Measure(measureSpec, measureSpec);

			var measuredWidth = container.View.MeasuredWidth;
			var measuredHeight = container.View.MeasuredHeight;
			container.View.Layout(0, 0, measuredWidth, measuredHeight);

			// ARGB_4444 stores 16 bits per pixel, half the memory of ARGB_8888 at lower colour
			// depth. The bitmap is cleared to transparent before the view is drawn.
			Bitmap bitmap = Bitmap.CreateBitmap(measuredWidth, measuredHeight, Bitmap.Config.Argb4444);
			bitmap.EraseColor(Color.Transparent.ToArgb());
			using (var canvas = new Canvas(bitmap))
			{
				container.View.Draw(canvas);
			}

			return bitmap;
		}
	}
}
