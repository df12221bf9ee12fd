/*
 * Records which property a map marker shows, keyed by marker Id; Dictionary.Add throws if the same
 * marker is added twice.
 */
#region

using System.Collections.Generic;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class GenericsExtensions
	{
		public static void Add(this Dictionary<string, string> dictionary, Marker marker, PropertySearchResultView property)
		{
			dictionary.Add(marker.Id, property.PropertyId.ToString());
		}
	}
}
