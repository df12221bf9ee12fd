/*
 * Tracks columns of a horizontal layout, each holding embedded fragment frames keyed by
 * CompositeFragmentType, and switches their visibility. A type resolves to the first column that
 * contains it, then to the first matching fragment in that column. Derived classes call the
 * protected content-display methods to show one type or toggle it. Column visibility is either set
 * directly or recomputed from the fragments the column holds. Hidden views use Gone, so they take
 * no layout space.
 */
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class CompositeFragmentNavigator
    {
        protected SwipeableHorizontalScrollView Scroller;
        protected List<CompositeFragmentNavigatorColumn> Columns;

        public CompositeFragmentNavigator(SwipeableHorizontalScrollView scroller)
        {
            Scroller = scroller;
            Columns = new List<CompositeFragmentNavigatorColumn>();
        }

        public void AddColumn(CompositeFragmentNavigatorColumn column)
        {
            Columns.Add(column);
        }

        protected void UpdateColumnContentDisplay(CompositeFragmentType type)
        {
            // Shows the fragment of the given type and hides every other fragment in the same
            // column; for a column holding A and B, passing B leaves A Gone and B Visible. A type
            // held by no column changes nothing.
            var column = GetColumn(type);

            if (column != null)
                column.Fragments.ForEach(f => f.IsVisible = f.Type == type);
        }

        protected void UpdateColumnContentDisplay(CompositeFragmentType type, bool isVisible)
        {
            var column = GetColumn(type);

            if (column != null)
            {
                foreach (var f in column.Fragments)
                {
                    // Unlike the overload above, sibling fragments keep their current visibility.
                    if (f.Type == type)
                        f.IsVisible = isVisible;
                }
            }
        }

        public void UpdateColumnDisplay(CompositeFragmentType type, bool show)
        {
            GetColumn(type).IsVisible = show;
        }

        protected CompositeFragmentNavigatorColumn GetColumn(CompositeFragmentType type)
        {
            // If a type was added to two columns, only the column added first is ever found.
            return Columns.FirstOrDefault(c => c.ContainsFragment(type));
        }

        protected EmbeddedCompositeFragment GetFragment(CompositeFragmentType type)
        {
            var column = GetColumn(type);
            // Returns null when no column holds the type.
            if (column == null) return null;

            return column.Fragments.FirstOrDefault(f => f.Type == type);
        }

        public bool IsColumnVisible(CompositeFragmentType type)
        {
            var column = GetColumn(type);
            // A type held by no column counts as not visible.
            return column != null && column.IsVisible;
        }

        public bool IsFragmentVisible(CompositeFragmentType type)
        {
            var fragment = GetFragment(type);
            return fragment != null && fragment.IsVisible;
        }
    }

    public class CompositeFragmentNavigatorColumn
    {
        RelativeLayout columnLayout { get; set; }
        List<EmbeddedCompositeFragment> fragments { get; set; }

        public CompositeFragmentNavigatorColumn(RelativeLayout columnLayout)
        {
            this.columnLayout = columnLayout;
            this.fragments = new List<EmbeddedCompositeFragment>();
        }

        public void AddFragment(EmbeddedCompositeFragment fragment)
        {
            fragments.Add(fragment);
        }

        public bool ContainsFragment(CompositeFragmentType type)
        {
            return fragments.Any(f => f.Type == type);
        }

        public RelativeLayout Layout => columnLayout;
        public List<EmbeddedCompositeFragment> Fragments => fragments;

        public void UpdateVisibilityBasedOnFragments()
        {
            // A column is shown while at least one of its fragments is visible, and hidden once
            // all of them are Gone.
            IsVisible = fragments.Any(f => f.IsVisible);
        }

        public bool IsVisible
        {
            // Reports false when the column has no layout, and the setter then does nothing.
            get{ return Layout != null && Layout.Visibility == Android.Views.ViewStates.Visible; }
            set
            {
                if (Layout != null)
                {
                    Layout.Visibility = value ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                }
            }
        }
    }

    public class EmbeddedCompositeFragment
    {
        public CompositeFragmentType Type { get; set; }
        public FrameLayout Layout { get; set; }

        public bool IsVisible
        {
            get
            {
                return Layout.Visibility == Android.Views.ViewStates.Visible;
            }
            set
            {
                // Hiding uses Gone rather than Invisible, so the frame is removed from layout.
                Layout.Visibility = value ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
        }
    }
}
