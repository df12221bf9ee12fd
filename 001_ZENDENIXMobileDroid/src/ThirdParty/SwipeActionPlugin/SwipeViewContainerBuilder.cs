/*
 * Wraps an existing Android view in a swipeable container, with one menu view behind it for each
 * registered swipe direction. Callers chain menu and listener setup, then call Build, which
 * attaches the menus and a touch listener that share one listener and swaps the container into the
 * content's place in its parent.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class SwipeViewContainerBuilder
    {
        public ISwipeBehaviorListener SwipeActionListener { get; private set; }
        readonly View content;
        /// <summary>
        /// Holds one menu per direction; adding a second menu for the same direction replaces the
        /// first.
        /// </summary>
        Dictionary<SwipeDirection, SwipeMenu> backgrounds = new Dictionary<SwipeDirection, SwipeMenu>();
        SwipeContainerView container;

        public SwipeViewContainerBuilder(View content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            this.content = content;
        }

        public SwipeViewContainerBuilder AddBackground(SwipeDirection direction, SwipeMenu menu)
        {
            backgrounds[direction] = menu;
            return this;
        }

        public SwipeViewContainerBuilder SetSwipeActionListener(ISwipeBehaviorListener swipeActionListener)
        {
            // A null argument is ignored, so an earlier listener stays in place.
            if (swipeActionListener != null)
            {
                SwipeActionListener = swipeActionListener;
            }
            return this;
        }

        public View Build()
        {
            if (backgrounds.Count < 1)
            {
                throw new NotSupportedException("Please add backgrounds before calling Build.");
            }
            container = new SwipeContainerView(content.Context);
            backgrounds.ForEach(b => {
                var sm = new SwipeMenuView(content.Context, b.Value, b.Key);
                container.AddBackground(b.Key, sm);
                sm.SwipeActionListener = SwipeActionListener;
            });
            var touchListener = new SwipeActionTouchListener(container, SwipeActionListener);
            container.SetSwipeTouchListener(touchListener);
            // When the content already sits in a layout, the container takes its index and layout
            // parameters, so content at index 2 leaves the container at index 2. The content is
            // removed first because an Android view can have only one parent.
            var parent = content.Parent as ViewGroup;
            if (parent != null)
            {
                var position = parent.IndexOfChild(content);
                var lp = content.LayoutParameters;
                parent.RemoveView(content);
                container.SetContentView(content);
                parent.AddView(container, position, lp);
            }
            else
            {
                container.SetContentView(content);
            }
            return container;
        }
    }
}
