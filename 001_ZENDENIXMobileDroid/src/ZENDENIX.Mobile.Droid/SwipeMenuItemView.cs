/*
 * Renders one swipe-menu action as a vertical column with an optional icon above optional text,
 * built from a SwipeMenuItem. Icon and text can come from factories keyed by Position, and
 * UpdateView re-evaluates them for the current row. Touch down and up swap between pressed and
 * normal backgrounds and pass the pressed state to the children.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace ZENDENIX.Mobile.Droid
{
	public sealed class SwipeMenuItemView : LinearLayout
	{
		private readonly SwipeMenuItem menuItem;
		private readonly SwipeMenuItemViewHolder viewHolder;
		
		public int Position { get; set; }
		
		/// <summary>
		/// This is true when either factory is set; SwipeMenuView uses it to decide whether
		/// UpdateMenu needs to run.
		/// </summary>
		public bool IsDynamic => menuItem.TextResourceIdFactory != null || 
							menuItem.IconResourceIdFactory != null;
		
		public SwipeMenuItemView(Context context, SwipeMenuItem swipeMenuItem) : base(context)
		{
			menuItem = swipeMenuItem;
			viewHolder = new SwipeMenuItemViewHolder();
			Init();
		}

		private void Init()
		{
			Orientation = Orientation.Vertical;
			LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.MatchParent) { Gravity = GravityFlags.Center };
			
			// The minimum width comes from the item's dimension resource, or from a fixed
			// dimension resource when WidthResourceId is zero or less.
			SetMinimumWidth((int) Resources.GetDimension(menuItem.WidthResourceId > 0
				? menuItem.WidthResourceId
				: 2131099869));
			SetGravity(GravityFlags.CenterVertical);
			SetBackgroundStyle();

			var imageView = CreateImageView(menuItem);
			if (imageView != null)
			{
				AddView(imageView);
				viewHolder.Icon = imageView;
			}
			
			var textView = CreateTextView(menuItem);
			if (textView != null)
			{
				AddView(textView);
				viewHolder.Text = textView;
			}
		}

		private void SetBackgroundStyle(bool pressed = false)
		{
			// A pressed background is used only when one is configured; otherwise the normal one
			// is used, and with neither the background is left unchanged.
			if (pressed && menuItem.PressedBackgroundResourceId > 0)
				SetBackgroundResource(menuItem.PressedBackgroundResourceId);
			else if (menuItem.BackgroundResourceId > 0)
				SetBackgroundResource(menuItem.BackgroundResourceId);
		}

		private CachedImageView CreateImageView(SwipeMenuItem item)
		{
			// No icon is made when there is neither a positive icon id nor a factory. Init runs in
			// the constructor before Position can be set, so a factory is first called with
			// position 0.
			if (item.IconResourceId < 1 && item.IconResourceIdFactory == null)
				return null;

			var icon = new CachedImageView(Context);
			icon.SetImageResource(item.IconResourceIdFactory != null 
				? item.IconResourceIdFactory(Position)
				: item.IconResourceId);
			
			icon.SetPadding((int)Resources.GetDimension(2131099820), 0, 
				(int)Resources.GetDimension(2131099820), 0);
			icon.Clickable = false;
			return icon;
		}

		private TextView CreateTextView(SwipeMenuItem item)
		{
			if (string.IsNullOrEmpty(item.Text) && item.TextResourceIdFactory == null)
				return null;
			
			var textView = new TextView(Context);
			if (item.TextColorResourceId > 0)
				textView.SetTextColorSelector(item.TextColorResourceId);

			// The factory result is written to TextResourceId on the menu item before Text is
			// read.
			if (item.TextResourceIdFactory != null)
				item.TextResourceId = item.TextResourceIdFactory(Position);
			
			textView.Text = item.Text;
			textView.Gravity = GravityFlags.CenterHorizontal;
			textView.SetPadding((int)Resources.GetDimension(2131099820), 0, 
				(int)Resources.GetDimension(2131099820), 0);
			textView.Clickable = false;
			return textView;
		}

		/// <summary>
		/// Only views built with a factory are refreshed; static icons and text stay as they were
		/// created.
		/// </summary>
		public void UpdateView()
		{
			if (viewHolder.Icon != null && menuItem.IconResourceIdFactory != null)
				viewHolder.Icon.SetImageResource(menuItem.IconResourceIdFactory(Position));

			if (viewHolder.Text != null && menuItem.TextResourceIdFactory != null)
			{
				menuItem.TextResourceId = menuItem.TextResourceIdFactory(Position);
				viewHolder.Text.Text = menuItem.Text;
			}
		}

		//this method is required to apply selecting background while clicking on the item
		public override bool OnTouchEvent(MotionEvent e)
		{
			// Move events are not handled here; the base call still runs for every action, so
			// click detection keeps working.
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					SetBackgroundStyle(true);
					
					if (viewHolder.Text != null)
						viewHolder.Text.Pressed = true;
					
					if (viewHolder.Icon != null)
						viewHolder.Icon.Pressed = true;
					
					Invalidate();
					break;
				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					SetBackgroundStyle();
					
					if (viewHolder.Text != null)
						viewHolder.Text.Pressed = false;
					
					if (viewHolder.Icon != null)
						viewHolder.Icon.Pressed = false;
					
					Invalidate();
					break;
			}
			
			return base.OnTouchEvent(e);
		}
		
		private class SwipeMenuItemViewHolder
		{
			public CachedImageView Icon { get; set; }
			public TextView Text { get; set; }
		}
	}
}
