/*
 * Holds a finger-drawn path as integer screen points and derives area outlines from it. Clean
 * thins the points, ClosePolygon joins the ends, and PolylineBuffer turns an open line into a
 * round-ended band stored as the boundary. SimplifyPolylines cuts the list's own points, not the
 * boundary, into simple polygons wherever the path crosses itself. Clear and ClosePolygon drop the
 * boundary, so Boundary falls back to the points themselves until PolylineBuffer runs again, and
 * every computed point is rounded to a whole pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// The line a finger draws on the map, in screen pixels, and the area it encloses
    /// </summary>
    public class DrawingPolylineEx : List<Point>
    {
        /// <summary>
        /// Each round end is a half circle divided into this many steps; the loop in Cap yields the
        /// seven points between the two sides.
        /// </summary>
        private const int BufferCapSegments = 8;

        /// <summary>
        /// Null until PolylineBuffer runs; Clear and ClosePolygon reset it, while Add and Clean
        /// leave it as it is.
        /// </summary>
        private DrawingPolylineEx boundary;

        /// <summary>
        /// The outline of the drawn area: the buffered line when the line was left open, else the line itself
        /// </summary>
        public DrawingPolylineEx Boundary => boundary ?? this;

        public new void Clear()
        {
            // This method hides List.Clear, so base.Clear empties the points here; a call through
            // a List<Point> reference does not reset the boundary.
            base.Clear();
            boundary = null;
        }

        /// <summary>
        /// Drops the points that lie closer than the tolerance to the line through their neighbours (Douglas-Peucker)
        /// </summary>
        public void Clean(double tolerance)
        {
            // With fewer than three points there is nothing between the ends to drop.
            if (Count < 3)
            {
                return;
            }

            var keep = new bool[Count];
            // Both ends are always kept; MarkKept decides which points between them stay.
            keep[0] = keep[Count - 1] = true;
            MarkKept(0, Count - 1, tolerance, keep);

            // The kept points are copied before base.Clear because the list itself is the source;
            // base.Clear leaves the boundary untouched.
            var kept = this.Where((p, i) => keep[i]).ToList();
            base.Clear();
            AddRange(kept);
        }

        /// <summary>
        /// Joins the last point to the first
        /// </summary>
        public void ClosePolygon()
        {
            // The first point is copied to the end only when there are at least three points and
            // the ends differ, so a second call adds nothing.
            if (Count > 2 && !SamePlace(this[0], this[Count - 1]))
            {
                Add(new Point(this[0].X, this[0].Y));
            }

            boundary = null;
        }

        /// <summary>
        /// Makes the boundary the band of the given half width around the open line, with round ends
        /// </summary>
        public void PolylineBuffer(double distance)
        {
            // Nulls and consecutive duplicates are removed first, since a zero-length segment has
            // no direction.
            var points = WithoutRepeats(this);
            var outline = new DrawingPolylineEx();

            // Fewer than two distinct points give an empty boundary, and Boundary then returns
            // that empty outline, not the points.
            if (points.Count < 2)
            {
                boundary = outline;
                return;
            }

            var left = new List<Point>();
            var right = new List<Point>();
            // Each vertex is shifted along its normal for the left side and the opposite way for
            // the right side.
            for (var i = 0; i < points.Count; i++)
            {
                var normal = VertexNormal(points, i, distance);
                left.Add(Offset(points[i], normal.Item1, normal.Item2));
                right.Add(Offset(points[i], -normal.Item1, -normal.Item2));
            }

            // The outline runs along the left side forward, around the last point, back along the
            // right side, around the first point, and then repeats its first point to close the
            // ring.
            outline.AddRange(left);
            outline.AddRange(Cap(points[points.Count - 1], points[points.Count - 2], distance));
            right.Reverse();
            outline.AddRange(right);
            outline.AddRange(Cap(points[0], points[1], distance));
            outline.Add(new Point(outline[0].X, outline[0].Y));

            boundary = outline;
        }

        /// <summary>
        /// Splits the outline where it crosses itself, giving the simple polygons it encloses (each at least a triangle)
        /// </summary>
        public List<List<Point>> SimplifyPolylines()
        {
            var polygons = new List<List<Point>>();
            var path = new List<Point>();

            foreach (var point in WithoutRepeats(this))
            {
                // A crossing needs at least three points already on the path plus the incoming
                // one.
                if (path.Count >= 3)
                {
                    var last = path[path.Count - 1];
                    // The new segment from last to point is tested against every earlier segment
                    // except the one ending at last, which shares that point.
                    for (var i = 0; i < path.Count - 2; i++)
                    {
                        if (TryIntersect(path[i], path[i + 1], last, point, out var crossing))
                        {
                            // The loop runs from the crossing along the path to last. Example:
                            // path (0,0),(10,0),(10,10),(0,10) with new point (5,-5) crosses the
                            // first segment at (3,0), giving the loop (3,0),(10,0),(10,10),(0,10).
                            var loop = new List<Point> { crossing };
                            loop.AddRange(path.Skip(i + 1));
                            AddPolygon(polygons, loop);

                            // The path is cut back to the point before the crossing and continues
                            // from the crossing, so the cut-off loop is not tested again; in the
                            // example the path becomes (0,0),(3,0), then (5,-5).
                            path.RemoveRange(i + 1, path.Count - i - 1);
                            path.Add(crossing);
                            // Only the first crossing found for each new point is handled.
                            break;
                        }
                    }
                }

                path.Add(point);
            }

            // Whatever remains after the last crossing becomes the final polygon; if it is just a
            // line, its area keeps it out.
            AddPolygon(polygons, path);
            return polygons;
        }

        private void MarkKept(int first, int last, double tolerance, bool[] keep)
        {
            // Adjacent indices have no points between them to test.
            if (last - first < 2)
            {
                return;
            }

            var farthest = -1;
            var farthestDistance = 0d;
            for (var i = first + 1; i < last; i++)
            {
                var distance = DistanceToSegment(this[i], this[first], this[last]);
                if (distance > farthestDistance)
                {
                    farthest = i;
                    farthestDistance = distance;
                }
            }

            // When every point between first and last lies within the tolerance, none of them is
            // marked and all are dropped. Example: (0,0),(5,1),(10,0) with tolerance 2 has its
            // middle point 1 away, so it goes. A farthest of -1 means all such points lie on the
            // segment.
            if (farthest >= 0 && farthestDistance > tolerance)
            {
                keep[farthest] = true;
                MarkKept(first, farthest, tolerance, keep);
                MarkKept(farthest, last, tolerance, keep);
            }
        }

        private static void AddPolygon(List<List<Point>> polygons, List<Point> ring)
        {
            var points = WithoutRepeats(ring);
            // A repeated first point at the end is removed, so each polygon lists every corner
            // once.
            if (points.Count > 1 && SamePlace(points[0], points[points.Count - 1]))
            {
                points.RemoveAt(points.Count - 1);
            }

            // Rings with fewer than three corners, or with less than one square pixel of area,
            // such as collinear ones, are dropped.
            if (points.Count >= 3 && Math.Abs(Area(points)) >= 1d)
            {
                polygons.Add(points);
            }
        }

        private static List<Point> WithoutRepeats(IEnumerable<Point> points)
        {
            var result = new List<Point>();
            foreach (var point in points.Where(p => p != null))
            {
                if (result.Count == 0 || !SamePlace(result[result.Count - 1], point))
                {
                    result.Add(point);
                }
            }

            return result;
        }

        private static bool SamePlace(Point a, Point b) => a.X == b.X && a.Y == b.Y;

        private static double Area(List<Point> ring)
        {
            var area = 0d;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                // Shoelace sum over the edge from ring[j] to ring[i]; j starts at the last index
                // so the closing edge is included. The sign reflects winding, so callers take the
                // absolute value, and casting to double before multiplying keeps large int
                // coordinates from overflowing.
                area += (double)ring[j].X * ring[i].Y - (double)ring[i].X * ring[j].Y;
            }

            return area / 2d;
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            // t is the projection of p onto ab, clamped to [0,1] so the nearest point stays on the
            // segment; a zero-length segment measures from a.
            var t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            double x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }

        private static bool TryIntersect(Point a, Point b, Point c, Point d, out Point crossing)
        {
            crossing = null;
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            var denominator = rx * sy - ry * sx;
            // Parallel or collinear segments never report a crossing.
            if (denominator == 0)
            {
                return false;
            }

            var t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / denominator;
            var u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / denominator;
            // The strict bounds exclude contact at endpoints, so segments that only share or touch
            // a vertex do not count as crossing.
            if (t <= 0 || t >= 1 || u <= 0 || u >= 1)
            {
                return false;
            }

            crossing = new Point((int)Math.Round(a.X + t * rx), (int)Math.Round(a.Y + t * ry));
            return true;
        }

        private static Tuple<double, double> VertexNormal(List<Point> points, int index, double distance)
        {
            // The clamps make the first vertex use its following segment for both normals and the
            // last vertex its preceding segment, so the ends get a plain perpendicular offset.
            var before = SegmentNormal(points[Math.Max(index - 1, 0)], points[Math.Max(index, 1)]);
            var after = SegmentNormal(points[Math.Min(index, points.Count - 2)], points[Math.Min(index + 1, points.Count - 1)]);

            double nx = before.Item1 + after.Item1, ny = before.Item2 + after.Item2;
            var length = Math.Sqrt(nx * nx + ny * ny);
            // The normals cancel when the line doubles straight back; the next segment's normal is
            // used then.
            if (length < 1e-9)
            {
                return Tuple.Create(after.Item1 * distance, after.Item2 * distance);
            }

            nx /= length;
            ny /= length;
            var cosine = nx * after.Item1 + ny * after.Item2;
            // Dividing by the cosine between the averaged normal and a segment normal keeps both
            // sides the full distance from each segment at a bend, and the 0.5 floor limits sharp
            // turns to twice the distance. Example: a right angle has cosine about 0.707, so the
            // offset is about 1.41 times distance.
            var scale = distance / Math.Max(cosine, 0.5);
            return Tuple.Create(nx * scale, ny * scale);
        }

        private static Tuple<double, double> SegmentNormal(Point from, Point to)
        {
            double dx = to.X - from.X, dy = to.Y - from.Y;
            var length = Math.Sqrt(dx * dx + dy * dy);
            // The unit direction rotated a quarter turn, the side PolylineBuffer calls left; a
            // zero-length segment gives a zero vector.
            return length == 0 ? Tuple.Create(0d, 0d) : Tuple.Create(-dy / length, dx / length);
        }

        private static IEnumerable<Point> Cap(Point end, Point previous, double distance)
        {
            // Starts a quarter turn from the direction of travel, on the normal's side, and steps
            // by π/8 toward the opposite side, passing the point straight ahead at i=4; the two
            // side points themselves are left out because the side offsets already supply them.
            var start = Math.Atan2(end.Y - previous.Y, end.X - previous.X) + Math.PI / 2;
            for (var i = 1; i < BufferCapSegments; i++)
            {
                var angle = start - Math.PI * i / BufferCapSegments;
                yield return Offset(end, Math.Cos(angle) * distance, Math.Sin(angle) * distance);
            }
        }

        private static Point Offset(Point point, double dx, double dy)
        {
            // Rounding to whole pixels can make small offsets fall onto the same point.
            return new Point((int)Math.Round(point.X + dx), (int)Math.Round(point.Y + dy));
        }
    }
}
