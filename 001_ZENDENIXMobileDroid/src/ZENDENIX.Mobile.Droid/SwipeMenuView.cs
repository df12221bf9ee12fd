/*
 * Lays out a swipe menu's items in a horizontal row and reports item taps to SwipeActionListener
 * with the item's index and the row position. Each item view gets its index as its view id.
 * Setting Position copies the value to every item, so dynamic icons and text use it on the next
 * UpdateMenu.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace ZENDENIX.Mobile.Droid
{
    public sealed class SwipeMenuView : LinearLayout, View.IOnClickListener
    {
        private bool hasDynamicMenu;
        private readonly List<SwipeMenuItemView> menuItems = new List<SwipeMenuItemView>();
        private int position;

        public ISwipeBehaviorListener SwipeActionListener { get; set; }

        public int Position
        {
            get => position;
            set
            {
                position = value;
                menuItems.ForEach(i => i.Position = value);
            }
        }
        
        public IndexedBackground SwipingBackground { get; private set; }
        
        public SwipeMenuView(Context context, SwipeMenu swipeMenu, SwipeDirection direction) : this(context, swipeMenu, direction, 0)
        { }

        public SwipeMenuView(Context context, SwipeMenu swipeMenu, SwipeDirection direction, int index) : base(context)
        {
            if (swipeMenu == null)
                throw new ArgumentNullException(nameof(swipeMenu));

            Orientation = Orientation.Horizontal;
            SwipingBackground = new IndexedBackground(direction, index);
            
            int id = 0;
            // Ids count up from 0 in menu order, so the first item's id is 0 and the listener
            // receives it as the item index.
            swipeMenu.ForEach(m => AddMenuItem(m, id++));
        }
        
        public void UpdateMenu()
        {
            if (hasDynamicMenu)
                menuItems.ForEach(i => i.UpdateView());
        }

        private void AddMenuItem(SwipeMenuItem item, int id)
        {
            var itemView = new SwipeMenuItemView(Context, item);
            itemView.Id = id;
            // Once any item is dynamic, the flag stays true.
            hasDynamicMenu |= itemView.IsDynamic;
            itemView.SetOnClickListener(this);
            menuItems.Add(itemView);
            AddView(itemView);
        }

        public void OnClick(View v)
        {
            OnSwipeMenuItemClicked(v);
        }

        private void OnSwipeMenuItemClicked(View v)
        {
            // Nothing happens when no listener is set.
            SwipeActionListener?.OnSwipeMenuItemClick(this, SwipingBackground, v.Id, Position);
        }
    }
}
