namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A point on the screen, in pixels
    /// </summary>
    public class Point
    {
        /// <summary>
        /// Coordinates are stored as given; negatives are not rejected.
        /// </summary>
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
