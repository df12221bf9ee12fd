/*
 * Places Google Maps markers for property groups, schools, search results, properties and traffic
 * points, applies user map settings and measures screen distances. Each typed overload builds an
 * icon through MapIconFactory, picks a z-index and passes both to the core TryPlaceMarker, which
 * runs the checks and adds the marker. Each icon is disposed when its overload returns, after the
 * marker has been added. Traffic points use z-index 3, property groups 2 and the rest 1, so higher
 * values draw above lower ones.
 */
#region

using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class GoogleMapExtensions
	{
		public static bool TryPlaceMarker(this GoogleMap map, PropertyGroup propertyGroup, MapIconFactory iconFactory, bool isTransparent, out Marker marker)
		{
			marker = null;
			// A property group is placed at the center of its area rather than at a stored point.
			var geo = propertyGroup.Area.Center();
			using var icon = iconFactory.ToIcon(propertyGroup, isTransparent);
			return map.TryPlaceMarker(geo, icon, 2, false, out marker);
		}

		public static bool TryPlaceMarker(this GoogleMap map, SchoolViewModel school, MapIconFactory iconFactory, bool isTransparent, out Marker marker)
		{
			marker = null;
			using var icon = iconFactory.ToIcon(school, isTransparent);
			return map.TryPlaceMarker(school.Centroid, icon, 1, false, out marker);
		}

		public static bool TryPlaceMarker(this GoogleMap map, SearchResultView searchResult, MapIconFactory iconFactory, bool isTransparent, out Marker marker)
		{
			marker = null;
			using var icon = iconFactory.ToIcon(searchResult, isTransparent);
			return map.TryPlaceMarker(searchResult.Centroid, icon, 1, false, out marker);
		}


		public static bool TryPlaceMarker(this GoogleMap map, PropertySearchResultView property, bool isOffMarketEstimate, MapIconFactory iconFactory, bool isTransparent, out Marker marker)
		{
			marker = null;
			using var icon = iconFactory.ToIcon(property, isOffMarketEstimate, isTransparent);
			return map.TryPlaceMarker(property.Centroid, icon, 1, false, out marker);
		}

		public static bool TryPlaceMarker(this GoogleMap map, TrafficPointViewModel trafficPoint, MapIconFactory iconFactory, out Marker marker)
		{
			marker = null;
			var geo = trafficPoint.Point;

			using var icon = iconFactory.ToIcon(trafficPoint.Level);
			return map.TryPlaceMarker(geo, icon, 3, false, out marker);
		}


		public static bool TryPlaceMarker(this GoogleMap map, GeoPointModel center, BitmapDescriptor bitmap,
			float zIndex, bool draggable, out Marker marker)
		{
			marker = null;


			// No marker is added and false is returned when the map is missing, its native handle
			// is invalid, or the center is null or empty.
			if (map == null || !map.Handle.IsValid() ||  center == null || center.IsEmpty())
			{
				return false;
			}

			using var options = new MarkerOptions();
			using var position = center.ToLatLng();

			options.SetPosition(position);
			// The icon is centered horizontally, and the point 30% down from its top sits on the
			// position.
			options.Anchor(0.5f, 0.3f);
			options.InvokeZIndex(zIndex);
			options.SetIcon(bitmap);
			options.Draggable(draggable);
			marker = map.AddMarker(options);
			return true;
		}


		/// <summary>
		/// Null settings leave the map unchanged; a display mode outside the three handled cases
		/// throws NotSupportedException after traffic has already been set.
		/// </summary>
		public static void ApplySettings(this GoogleMap map, DroidUserSettings settings)
		{
			if (settings == null)
			{
				return;
			}

			map.TrafficEnabled = settings.MapShowTraffic;

			switch (settings.MapDisplayMode)
			{
				case CommonEnums.MapType.Standard:
					map.MapType = GoogleMap.MapTypeNormal;
					break;
				case CommonEnums.MapType.Hybrid:
					map.MapType = GoogleMap.MapTypeHybrid;
					break;
				case CommonEnums.MapType.Satellite:
					map.MapType = GoogleMap.MapTypeSatellite;
					break;
				default:
					throw new NotSupportedException("Unknown map type");
			}
		}

		public static double DistanceFrom(this Shared.Point point, MotionEvent e)
			=> DistanceFrom(point, new Shared.Point(Java.Lang.Math.Round(e.GetX()), Java.Lang.Math.Round(e.GetY())));

		/// <summary>
		/// Straight-line distance, so points (0,0) and (3,4) are 5 apart; the MotionEvent overload
		/// rounds the touch coordinates first.
		/// </summary>
		public static double DistanceFrom(this Shared.Point point, Shared.Point other)
			=> Math.Sqrt(Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2));
	}
}
