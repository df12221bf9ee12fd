/*
 * Wraps a list of polygons; ToString prints "null" or the polygon count, e.g. "<list with count
 * 2>".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class MapToolPolygonViewModel
	{
		public List<GeoPolygonModel> Polygons { get; set; }

		public override string ToString()
		{
			return "MapToolPolygonViewModel { Polygons: " + (Polygons != null ? "<list with count " + Polygons.Count + ">" : "null") + " }";
		}
	}
}
