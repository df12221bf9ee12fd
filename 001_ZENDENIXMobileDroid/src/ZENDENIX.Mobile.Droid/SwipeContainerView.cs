/*
 * A list row whose content view sits on top of swipe menus kept by direction and index.
 * AddBackground puts each menu below the content, hidden, and keeps its row position in step.
 * SlideOpen picks a menu, shows it and shifts the content by that menu's width, and Reset shifts
 * the content back. UpdateViews redoes both after the row is rebound. Touches go to the listener
 * passed in, which decides when a swipe takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A row that holds its content view over swipe menus (one per direction and index). Sliding the content aside opens the menu behind it.
    /// </summary>
    public class SwipeContainerView : FrameLayout
    {
        /// <summary>
        /// The closed state: with no menu under this key, OpenedWidth is 0 and no menu shows.
        /// </summary>
        private static readonly IndexedBackground Neutral = new IndexedBackground(SwipeDirection.Neutral, 0);

        /// <summary>
        /// Keys are built fresh for every lookup from direction and index, so matching relies on
        /// IndexedBackground's equality.
        /// </summary>
        private readonly Dictionary<IndexedBackground, SwipeMenuView> backgrounds = new Dictionary<IndexedBackground, SwipeMenuView>();
        private IndexedBackground currentBackground = Neutral;
        private IOnTouchListener swipeTouchListener;
        private int position;

        /// <summary>
        /// Lets the Android runtime create the managed wrapper for an existing Java view.
        /// </summary>
        protected SwipeContainerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SwipeContainerView(Context context) : base(context)
        {
        }

        public SwipeContainerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public View ContentView { get; private set; }

        public bool Opened { get; private set; }

        /// <summary>
        /// Pushed to every menu so menu actions know which row they act on after the row is reused.
        /// </summary>
        public int Position
        {
            get => position;
            set
            {
                position = value;
                foreach (var menu in backgrounds.Values)
                {
                    menu.Position = value;
                }
            }
        }

        /// <summary>
        /// Null falls back to Neutral, so OpenedWidth never looks up a null key.
        /// </summary>
        public IndexedBackground CurrentBackground
        {
            get => currentBackground;
            set => currentBackground = value ?? Neutral;
        }

        /// <summary>
        /// The distance the content slides to show the whole menu of the current background.
        /// </summary>
        public int OpenedWidth
        {
            get
            {
                // Without a menu for the current key there is nothing to reveal, so the content
                // doesn't move.
                if (!backgrounds.TryGetValue(currentBackground, out var menu))
                {
                    return 0;
                }

                // Before the first layout Width is 0, so the measured width is used instead.
                return menu.Width > 0 ? menu.Width : menu.MeasuredWidth;
            }
        }

        public void AddBackground(SwipeDirection direction, SwipeMenuView menu)
        {
            AddBackground(direction, 0, menu);
        }

        /// <summary>
        /// A second menu under the same direction and index replaces the first and takes it off the
        /// view.
        /// </summary>
        public void AddBackground(SwipeDirection direction, int index, SwipeMenuView menu)
        {
            var key = new IndexedBackground(direction, index);
            if (backgrounds.TryGetValue(key, out var existing))
            {
                RemoveView(existing);
            }

            menu.Visibility = ViewStates.Invisible;
            menu.Position = position;
            backgrounds[key] = menu;
            // Index 0 draws the menu beneath the content, since FrameLayout draws later children
            // on top.
            AddView(menu, 0);
        }

        public void SetContentView(View contentView)
        {
            // Setting the same view again is a no-op, so it isn't detached and re-added.
            if (contentView == ContentView)
            {
                return;
            }

            if (ContentView != null)
            {
                RemoveView(ContentView);
            }

            (contentView.Parent as ViewGroup)?.RemoveView(contentView);
            // Added last, so it draws above all menus. The old parent is detached first because an
            // Android view can have only one parent.
            AddView(contentView);
            ContentView = contentView;
        }

        public void SetSwipeTouchListener(IOnTouchListener listener)
        {
            swipeTouchListener = listener;
        }

        /// <summary>
        /// Shows the menu of the given direction and index behind the content and hides the others.
        /// </summary>
        public void ShowBackground(SwipeDirection direction, int index)
        {
            var key = new IndexedBackground(direction, index);
            // Exactly the matching menu is shown; asking for a key with no menu hides them all.
            foreach (var background in backgrounds)
            {
                background.Value.Visibility = background.Key == key ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public void SlideOpen(SwipeDirection direction, int index)
        {
            // Must be set before OpenedWidth is read below, since that width comes from the
            // current background.
            CurrentBackground = new IndexedBackground(direction, index);
            ShowBackground(direction, index);
            Opened = true;

            if (ContentView != null)
            {
                // The direction's numeric value picks the side: with a value of 1 and a 120 px
                // menu, the content moves 120 px right.
                ContentView.TranslationX = (int)direction * OpenedWidth;
            }
        }

        public void Reset()
        {
            Opened = false;
            CurrentBackground = Neutral;
            // Hides every menu unless one was added under the Neutral key.
            ShowBackground(SwipeDirection.Neutral, 0);

            if (ContentView != null)
            {
                ContentView.TranslationX = 0;
            }
        }

        /// <summary>
        /// Brings the menus up to date with the row they now belong to and places the content for the open or closed state.
        /// </summary>
        public void UpdateViews()
        {
            // Loops over a copy, so the loop still works if a menu update changes the set of
            // backgrounds.
            foreach (var menu in backgrounds.Values.ToList())
            {
                menu.UpdateMenu();
            }

            if (ContentView != null)
            {
                // Re-applies the slide for the state already held, so a reused row keeps the open
                // or closed look it had before rebinding.
                ContentView.TranslationX = Opened ? (int)currentBackground.Direction * OpenedWidth : 0;
            }
        }

        /// <summary>
        /// When the listener returns true, the gesture is taken from the child views and comes to
        /// this container.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return swipeTouchListener != null && swipeTouchListener.OnTouch(this, ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Touches the listener doesn't claim fall back to normal FrameLayout handling.
            return (swipeTouchListener != null && swipeTouchListener.OnTouch(this, e)) || base.OnTouchEvent(e);
        }
    }
}
