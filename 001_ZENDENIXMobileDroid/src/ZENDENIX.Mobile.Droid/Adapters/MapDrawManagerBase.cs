/*
 * Turns a finger drag on a Google map into a search geometry. OnDrawingPointCreated tracks the
 * first pointer and records screen points in DrawingInput. It also mirrors those points as map
 * coordinates on a live polyline, with a circle at the start. When the finger lifts,
 * OnDrawingEnded decides whether the stroke is a closed loop, an open line to buffer, or a single
 * point searched by radius. It maps screen points through the projection captured when drawing
 * started, then runs the query in the background before removing the temporary drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapDrawManagerBase
    {
        /// <summary>
        /// Id of the pointer that started the stroke; moves from any other finger are ignored, and
        /// so is a lift event that no longer contains this pointer.
        /// </summary>
        private int firstPointerId = -1;
        private Point firstDrawingPoint;
        private Point lastDrawingPoint;
        /// <summary>
        /// Running screen-distance length of the stroke, compared with the auto-close threshold to
        /// tell a drawn loop from a short stroke.
        /// </summary>
        private double distanceDrawn = 0;

        private const int LINE_WIDTH = 30;
        const string LINE_COLOR = "876ad3";

        protected MapAdapterBundle adapterBundle;
        private ILoggingService logService;
        private DrawingPolylineEx drawingInput = new DrawingPolylineEx();
        /// <summary>
        /// Projection captured when drawing starts, so every point in a stroke is converted with
        /// the same camera state.
        /// </summary>
        private Projection drawingProjection;
        private Polyline drawingPolyline;
        /// <summary>
        /// Map-coordinate copy of drawingInput that backs the polyline's points; its Java objects
        /// are disposed whenever the list is rebuilt or cleared.
        /// </summary>
        private List<LatLng> drawingPolyLinePoints = new List<LatLng>();
        private Circle drawingHeadCircle;

        /// <summary>
        /// Color ints parsed from hex strings, used for the head circle and the polyline.
        /// </summary>
        private static class Colors
        {
            public static int PolygonFill { get; private set; } = int.Parse($"33876ad3", System.Globalization.NumberStyles.HexNumber);
            public static int PolygonStroke { get; private set; } = int.Parse($"FF876ad3", System.Globalization.NumberStyles.HexNumber);
        }

        public MapDrawManagerBase(MapAdapter adapter)
        {
            adapterBundle = adapter.Bundle;
            logService = ServiceLocator.Get<ILoggingService>();
        }

        /// <summary>
        /// Down starts a fresh stroke by removing any previous drawing and capturing the
        /// projection. Move adds the tracked pointer's position only while that pointer is still in
        /// the event. Up ends the stroke only if the tracked pointer is present, so other lifts do
        /// nothing.
        /// </summary>
        public void OnDrawingPointCreated(object sender, MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    firstPointerId = e.GetPointerId(0); // get the first one there
                    RemoveDrawingPolygon();
                    drawingProjection = adapterBundle.Map.Projection;
                    AddDrawingEvent(e.GetX(0), e.GetY(0), true);
                    break;

                case MotionEventActions.Move:
                    int pointerIndex = e.FindPointerIndex(firstPointerId);
                    if (pointerIndex > -1)
                        AddDrawingEvent(e.GetX(pointerIndex), e.GetY(pointerIndex));
                    break;

                case MotionEventActions.Up:
                    if (e.FindPointerIndex(firstPointerId) < 0)
                        return;
                    OnDrawingEnded(e);
                    break;
            }
        }

        void AddDrawingEvent(float x, float y, bool firstPoint = false)
        {
            var point = new Point(
                        Java.Lang.Math.Round(x),
                        Java.Lang.Math.Round(y));

            // The first point resets the distance and the start point. Each later point adds the
            // distance from the previous point, as computed by DistanceFrom.
            if (firstPoint)
            {
                distanceDrawn = 0;
                firstDrawingPoint = point;
                lastDrawingPoint = null;
            }
            else
            {
                distanceDrawn += GoogleMapExtensions.DistanceFrom(point, lastDrawingPoint);
            }

            lastDrawingPoint = point;
            AddNewDrawingPolylinePoint(point);
        }

        /// <summary>
        /// The first point of a stroke also creates the head circle, with a radius of the marker
        /// manager's MapScaleMeters divided by 25, and an empty polyline. Every point is appended
        /// to both lists, and the whole map list is reassigned to the polyline so it redraws.
        /// </summary>
        public void AddNewDrawingPolylinePoint(Point point)
        {
            // Refreshing the projection when the stroke is empty lets this public method work even
            // without a preceding Down event.
            if (drawingInput.Count == 0) drawingProjection = adapterBundle.Map.Projection;

            var latLng = drawingProjection.FromScreenLocation(point.ToAndroidPoint());

            if (drawingInput.Count == 0)
            {
                // first point
                drawingProjection = adapterBundle.Map.Projection;

                using (var drawingHeadCerlceOptions = new CircleOptions()
                    .InvokeCenter(latLng)
                    .InvokeFillColor(MapDrawManagerBase.Colors.PolygonStroke)
                    .InvokeStrokeColor(MapDrawManagerBase.Colors.PolygonStroke)
                    .InvokeRadius(adapterBundle.Plugin.MarkerManager.MapScaleMeters / 25))
                {
                    drawingHeadCircle = adapterBundle.Map.AddCircle(drawingHeadCerlceOptions);
                }

                using (var polylineOptions = new PolylineOptions()
                    .InvokeColor(MapDrawManagerBase.Colors.PolygonStroke)
                    .InvokeWidth(LINE_WIDTH))
                {
                    drawingPolyline = adapterBundle.Map.AddPolyline(polylineOptions);
                }
                
            }
            drawingInput.Add(point);
            drawingPolyLinePoints.Add(latLng);
            if (drawingPolyline != null) drawingPolyline.Points = drawingPolyLinePoints;
        }

        /// <summary>
        /// Classifies the finished stroke. A stroke of more than two points that drew more than the
        /// auto-close distance and ended within that distance of its start is closed into a
        /// polygon. One that ended beyond the tolerance distance stays an open line and is buffered
        /// into an area. Anything else becomes a circle of the user's search radius around the
        /// first point.
        /// </summary>
        protected void OnDrawingEnded(MotionEvent e)
        {
            // Drawing mode is switched off at once and switched back on only when no polygon could
            // be built.
            adapterBundle.MapView.IsDrawingModeEnabled = false;

            var drawnPolygons = new List<GeoPolygonModel>();
            Action<CancellationToken> drawnRequestQuery = null;

            var touchDownPoint = firstDrawingPoint;
            firstDrawingPoint = null;

            // Distance from the touch-down point to where the finger lifted, checked against the
            // MapParameters pixel thresholds below.
            var distanceMoved = touchDownPoint.DistanceFrom(e);
            if (drawingInput.Count > 2 && distanceMoved <= MapParameters.DrawPolygonAutoCloseDistancePixels && distanceDrawn > MapParameters.DrawPolygonAutoCloseDistancePixels)
            {
                CleanPolyline(MapParameters.ToleranceDistancePixels, true);
            }
            else if (drawingInput.Count > 2 && distanceMoved > MapParameters.ToleranceDistancePixels)
            {
                CleanPolyline(MapParameters.ToleranceDistancePixels, false);
                DrawingInput.PolylineBuffer(MapParameters.PolylineBufferDistancePixels);
            }
            else
            {
                //point
                var point = GetPointLocation(DrawingInput.First());
                var radius = AuthContext.Settings.SearchRadiusInMiles;

                drawnPolygons.Add(GeoUtilities.FromPolygon(point.CreateCircleByRadiusInMiles(radius)));
                drawnRequestQuery = GetDrawnPointRequestQueryAction(GetPointLocation(DrawingInput.First()));
            }

            //polygons
            if (drawnRequestQuery == null)
            {
                // Only the loop and line cases reach this point, because the point case has
                // already set drawnRequestQuery. The boundary of the cleaned input simplifies to
                // zero or more polygons.
                var polygons = DrawingInput.Boundary.SimplifyPolylines();
                // With no polygon, the stroke is discarded, a warning is shown and drawing mode is
                // re-enabled for another attempt, without raising DrawingEnded.
                if (polygons.Count == 0)
                {
                    ActivityExtensions.NotificationDialogBuilder(ApplicationContext.Activity)
                        .Warning("No geometries found. Please try again.", Android.Widget.ToastLength.Short);
                    RemoveDrawingPolygon();
                    adapterBundle.MapView.IsDrawingModeEnabled = true;
                    return;
                }

                foreach (var polygon in polygons)
                {
                    drawnPolygons.Add(GeoUtilities.FromPolygon(GetPointLocationList(polygon)));
                }
                drawnRequestQuery = GetDrawnPolygonsRequestQueryAction(GetPointLocationLists(polygons));
            }

            // Listeners get DrawingEnded before the background query starts.
            DrawingEnded?.Invoke();
            QueryForDrawnGeometry(drawnPolygons, drawnRequestQuery);
        }

        /// <summary>
        /// Simplifies the screen points with the given tolerance and optionally closes them. It
        /// then rebuilds the map-coordinate list from scratch through the saved projection and
        /// reassigns it to the polyline.
        /// </summary>
        public void CleanPolyline(double toleranceFactor, bool closePolygon = false)
        {
            logService.Log(CommonEnums.LogLevel.Debug, "Map drawing: {0} original points", drawingInput.Count);
            drawingInput.Clean(toleranceFactor);
            logService.Log(CommonEnums.LogLevel.Debug, "Map drawing: {0} reduced points", drawingInput.Count);

            if (closePolygon)
            {
                drawingInput.ClosePolygon();
            }
            // Remove all and rebuild the polyline
            foreach (var item in drawingPolyLinePoints)
            {
                item.Dispose();
            }

            drawingPolyLinePoints.Clear();
            drawingInput.ForEach(p =>
            {
                drawingPolyLinePoints.Add(drawingProjection.FromScreenLocation(p.ToAndroidPoint()));
            });
            drawingPolyline.Points = drawingPolyLinePoints;
        }

        /// <summary>
        /// Generates the map query
        /// </summary>
        protected virtual void QueryForDrawnGeometry(
            List<GeoPolygonModel> drawnPolygons,
            Action<CancellationToken> drawnRequestQuery)
        {
            // This source is never cancelled here; its token is only passed to the task and the
            // query action.
            var cts = new CancellationTokenSource();
            Task.Run(() =>
            {
                // Runs off the UI thread. The search-area polygons are set and plotted both before
                // and after the query, and the temporary drawing is removed last.
                var manager = adapterBundle.Plugin.MarkerManager;
                UpdatePolygons(drawnPolygons);
                manager.ShowSearchAreaPolygon = true;
                manager.PlotSearchAreaMapPolygon();

                drawnRequestQuery(cts.Token); // Get the listings for the drawn area

                UpdatePolygons(drawnPolygons);
                manager.ShowSearchAreaPolygon = true;
                manager.PlotSearchAreaMapPolygon();
                RemoveDrawingPolygon();

            }, cts.Token).LogExceptions();
        }

        protected virtual Action<CancellationToken> GetDrawnPointRequestQueryAction(GeoPointModel point)
        {
            return (cancellationToken) =>
            {
                adapterBundle.Plugin.QueryByGeometry(point, isDrawingRequest: true, cancelToken: cancellationToken);
            };
        }

        protected virtual Action<CancellationToken> GetDrawnPolygonsRequestQueryAction(List<List<GeoPointModel>> polygons)
        {
            return (cancellationToken) =>
            {
                adapterBundle.Plugin.QueryByGeometry(polygons, isDrawingRequest: true, cancelToken: cancellationToken);
            };
        }

        /// <summary>
        /// Hook for subclasses to store the drawn polygons; the base version does nothing, so only
        /// the plotting and the query take effect.
        /// </summary>
        protected virtual void UpdatePolygons(List<GeoPolygonModel> drawnPolygons)
        {
        }

        /// <summary>
        /// Map shapes are removed on the UI thread, while the point lists are cleared immediately
        /// on the calling thread. The Handle checks skip any shape whose Java peer is already
        /// invalid.
        /// </summary>
        public void RemoveDrawingPolygon()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (drawingPolyline != null && drawingPolyline.Handle.IsValid())
                {
                    drawingPolyline.Remove();
                    drawingPolyline.Dispose();
                    drawingPolyline = null;
                }

                if (drawingHeadCircle != null && drawingHeadCircle.Handle.IsValid())
                {
                    drawingHeadCircle.Remove();
                    drawingHeadCircle.Dispose();
                    drawingHeadCircle = null;
                }
            });

            foreach (var item in drawingPolyLinePoints)
            {
                item.Dispose();
            }
            drawingPolyLinePoints.Clear();
            drawingInput.Clear();
        }
        
        /// <summary>
        /// Returns null when no projection has been captured yet or the point is null; the list
        /// versions keep those nulls in place.
        /// </summary>
        public GeoPointModel GetPointLocation(Point point)
        {
            if (drawingProjection == null || point == null)
            {
                return null;
            }

            return drawingProjection.FromScreenLocation(point.ToAndroidPoint()).ToGeoPointModel();
        }

        public List<GeoPointModel> GetPointLocationList(List<Point> polyline)
        {
            return polyline.Select(p => GetPointLocation(p)).ToList();
        }

        public List<List<GeoPointModel>> GetPointLocationLists(List<List<Point>> polylines)
        {
            var points = new List<List<GeoPointModel>>();
            foreach (var polyline in polylines)
            {
                points.Add(GetPointLocationList(polyline));
            }

            return points;
        }

        public DrawingPolylineEx DrawingInput => drawingInput;
        public Action DrawingEnded { get; set; }
    }
}
