/*
 * Identifies one swipe background by its direction and index. Value equality lets it key the
 * adapter's background dictionary and be compared against a container's current background.
 */
using System;

namespace ZENDENIX.Mobile.Droid
{
    public sealed class IndexedBackground : IEquatable<IndexedBackground>
    {
        public SwipeDirection Direction { get; set; }
        public int Index { get; set; }

        public IndexedBackground(SwipeDirection direction, int index)
        {
            Direction = direction;
            Index = index;
        }

        public static bool operator ==(IndexedBackground left, IndexedBackground right)
        {
            if (ReferenceEquals(left, null))
                return false;
            return left.Equals(right);
        }

        public static bool operator !=(IndexedBackground left, IndexedBackground right)
        {
            return !(left == right);
        }

        public bool Equals(IndexedBackground other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Two separate instances with the same Direction and Index are equal.
            return Direction == other.Direction && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return Equals(obj as IndexedBackground);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // Worked case: Index 1 gives (17 * 23 + 1) * 23 = 9016, then the direction's
                // integer value is added; unchecked lets large values wrap instead of throwing.
                hash = hash * 23 + Index;
                hash = hash * 23 + (int)Direction;
                return hash;
            }
        }
    }
}
