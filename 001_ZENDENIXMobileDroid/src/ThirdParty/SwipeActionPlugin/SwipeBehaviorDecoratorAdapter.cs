/*
 * Wraps a list adapter so every row is built as a SwipeContainerView holding the inner row as
 * content, plus one SwipeMenuView per registered background. Setting the ListView creates the
 * list-wide touch listener with this adapter as its behavior listener. Swipe checks and results
 * are forwarded to an optional external listener. Backgrounds registered after a container is
 * built never reach that container when it is recycled.
 */
using System;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
	using System.Collections.Generic;
	using Adapters;

    public class SwipeBehaviorDecoratorAdapter : DecoratorAdapter, ISwipeBehaviorListener
    {
        /// <summary>
        /// Keyed by direction and index, so registering the same pair again replaces its menu.
        /// </summary>
        protected Dictionary<IndexedBackground, SwipeMenu> backgrounds = new Dictionary<IndexedBackground, SwipeMenu>();

        protected ISwipeBehaviorListener SwipeActionListener { get; set; }

        SwipeActionListViewTouchListener touchListener;

        ListView listView;
        public ListView ListView
        {
            get { return listView; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                listView = value;
                // The fraction is copied from the adapter, so it can be set before or after the
                // list; setting the list again replaces the listener.
                touchListener = new SwipeActionListViewTouchListener(listView, this) {NormalSwipeFraction = normalSwipeFraction};
				listView.SetOnTouchListener(touchListener);
				listView.SetOnScrollListener(touchListener.CreateScrollListener());
				// Turns off child clipping so row views may draw beyond their bounds.
				listView.SetClipChildren(false);
            }
        }

        float normalSwipeFraction = 0.5f;
        public float NormalSwipeFraction
        {
            get
            {
                return normalSwipeFraction;
            }

            set
            {
                normalSwipeFraction = value;
                // Before a list is set there is no touch listener, so the value waits in the field
                // until the ListView setter copies it.
                if (listView != null)
                {
                    touchListener.NormalSwipeFraction = value;
                }
            }
        }

        public SwipeBehaviorDecoratorAdapter(BaseAdapter baseAdapter) : base(baseAdapter)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused only if it is already a container; building a new one needs
            // ListView set, since menus use its Context and the container gets its touch listener.
            var sv = convertView as SwipeContainerView;
            if (sv == null) {
                sv = new SwipeContainerView(parent.Context);
                backgrounds.ForEach(b => {
                    var sm = new SwipeMenuView(listView.Context, b.Value, b.Key.Direction, b.Key.Index);
                    sv.AddBackground(b.Key.Direction, b.Key.Index, sm);
                    sm.SwipeActionListener = SwipeActionListener;
                });
                sv.SetSwipeTouchListener(touchListener);
            }
            // The container's old content view is passed as convertView so the inner adapter can
            // reuse it; Position is the adapter's row index.
            sv.SetContentView(base.GetView(position, sv.ContentView, sv));
            sv.Position = position;
            sv.UpdateViews();
            return sv;
        }

        public SwipeBehaviorDecoratorAdapter SetListView(ListView listView)
        {
            ListView = listView;
            return this;
        }

        public SwipeBehaviorDecoratorAdapter AddBackground(SwipeDirection direction, SwipeMenu menu)
        {
            return AddBackground(direction, 0, menu);
        }

        public SwipeBehaviorDecoratorAdapter AddBackground(SwipeDirection direction, int index, SwipeMenu menu)
        {
            var ib = new IndexedBackground(direction, index);
            backgrounds[ib] = menu;
            return this;
        }

        public SwipeBehaviorDecoratorAdapter SetSwipeActionListener(ISwipeBehaviorListener swipeActionListener)
        {
            // Null is ignored, so an existing listener cannot be cleared this way.
            if (swipeActionListener != null)
            {
                SwipeActionListener = swipeActionListener;
            }
            return this;
        }

        public SwipeBehaviorDecoratorAdapter SetNormalSwipeFraction(float normalSwipeFraction)
        {
            NormalSwipeFraction = normalSwipeFraction;
            return this;
        }

        public SwipeabilityResult CanSwipe(int position, SwipeDirection direction, View view)
        {
            if (SwipeActionListener == null)
            {
                // Without an external listener no row can be swiped.
                return SwipeabilityResult.False;
            }
            return SwipeActionListener.CanSwipe(position, direction, view);
        }

        public void OnSwipeComplete(SwipeContainerView view, IndexedBackground indexedBackground, int position, SwipeCompleteState state)
        {
            if (SwipeActionListener != null)
            {
                SwipeActionListener.OnSwipeComplete(view, indexedBackground, position, state);
            }
        }

        public void OnSwipeMenuItemClick(SwipeMenuView view, IndexedBackground indexedBackground, int menuIndex, int rowPosition)
        {
            if (SwipeActionListener != null)
            {
                SwipeActionListener.OnSwipeMenuItemClick(view, indexedBackground,menuIndex, rowPosition);
            }
        }
    }
}
