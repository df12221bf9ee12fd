/*
 * Keeps a group of tabs in step so that one is highlighted at a time. Clicking a tab's button, or
 * calling UpdateVisibleTab, changes the visible index. The change hides every container and arrow,
 * resets every button's style, then highlights the chosen tab and shows its container. Tabs must
 * be added through AddTab, which wires the click handler, and the optional callback receives the
 * new index and type after each change. VisibleTabIndex starts at -1, so VisibleTab is null until
 * the first selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Controls
{
	public class TabManager
	{
		private List<Tab> tabs;
		private Action<int, CommonEnums.TabType> tabChanged;
		private bool roundedCorners;

		public int VisibleTabIndex { get; set; }

		public TabManager(Action<int, CommonEnums.TabType> tabChanged = null, bool roundedCorners = true)
		{
			tabs = new List<Tab>();
			this.tabChanged = tabChanged;
			this.roundedCorners = roundedCorners;

			// -1 means no tab is selected yet, so the first UpdateVisibleTab call with any index,
			// including 0, passes the change check.
			VisibleTabIndex = -1;
		}

		public void AddTab(Tab tab)
		{
			tabs.Add(tab);

			tab.ButtonView.Click += (sender, e) =>
			{
				// The index is looked up when the click happens, so it follows the tab's position
				// in the list at that moment.
				UpdateVisibleTab(tabs.IndexOf(tab));
			};
		}

		public void UpdateVisibleTab(CommonEnums.TabType tabType)
		{
			// If the lookup gives a negative index, Math.Max clamps it to 0 and the first tab is
			// selected.
			var visibleTabIndex = Math.Max(tabs.IndexOf(t => t.Type == tabType), 0);
			UpdateVisibleTab(visibleTabIndex);
		}

		public void UpdateVisibleTab(int visibleTabIndex)
		{
			// Selecting the index that is already visible does nothing and skips the callback.
			if (visibleTabIndex != VisibleTabIndex)
			{
				VisibleTabIndex = visibleTabIndex;

				int i = 0;
				foreach (var tab in tabs)
				{
					// With rounded corners, the end buttons get end-cap backgrounds. For example,
					// with 3 tabs, index 0 gets first, index 2 gets last and index 1 gets center.
					var isFirst = roundedCorners && i == 0;
					var isLast = roundedCorners && i == tabs.Count - 1;

					if (tab.ContainerView != null) { tab.ContainerView.Visibility = ViewStates.Gone; }
					if (tab.DownArrowView != null) { tab.DownArrowView.Visibility = ViewStates.Gone; }
					if (tab.ButtonView is DrawableButton)
					{
						(tab.ButtonView as DrawableButton).Theme = DrawableButton.DrawableButtonTheme.Standard;
					}
					else
					{
						var resourceId = isFirst ? Resource.Drawable.generic_button_tab_first : isLast ? Resource.Drawable.generic_button_tab_last : Resource.Drawable.generic_button_tab_center;
						tab.ButtonView.SetBackgroundResource(resourceId);
						UpdateTabColor(tab, Resource.Color.generic_tab_text_color);
					}

					// Icons change only when both drawables are set. UpdateTabDrawable compares
					// against VisibleTab, which already reflects the new index at this point.
					if (tab.DrawableOn != null && tab.DrawableOff != null)
					{
						UpdateTabDrawable(tab);
					}

					i++;
				}

				if (VisibleTab.ContainerView != null)
				{
					VisibleTab.ContainerView.Visibility = ViewStates.Visible;
					if (VisibleTab.DownArrowView != null) { VisibleTab.DownArrowView.Visibility = ViewStates.Visible; }
				}

				if(VisibleTab.ButtonView is DrawableButton)
				{
					(VisibleTab.ButtonView as DrawableButton).Theme = DrawableButton.DrawableButtonTheme.Blue;
				}
				else
				{
					var isFirst = roundedCorners && this.VisibleTabIndex == 0;
					var isLast = roundedCorners && this.VisibleTabIndex == tabs.Count - 1;
					// resourceId is used only for an end tab. A middle tab, or any tab when
					// roundedCorners is false, gets a background colour instead.
					var resourceId = isFirst ? Resource.Drawable.generic_button_tab_first_highlight : Resource.Drawable.generic_button_tab_last_highlight;
					if (isFirst || isLast)
					{
						VisibleTab.ButtonView.SetBackgroundResource(resourceId);
					}
					else
					{
						VisibleTab.ButtonView.SetBackgroundColor(Resource.Color.generic_tab_text_color);
					}
					UpdateTabColor(VisibleTab, Resource.Color.generic_tab_text_color_highlight);
				}

				// The callback runs only after every view has been updated for the new selection.
				if (tabChanged != null) { tabChanged(visibleTabIndex, tabs[visibleTabIndex].Type); }
			}
		}

		private void UpdateTabColor(Tab tab, int colorResourceId)
		{
			if (tab.ButtonView is Button)
			{
				(tab.ButtonView as Button).SetTextColor(colorResourceId);
				return;
			}

			// For composite buttons, the TextView found by FindChild is recoloured.
			var view = FindChild(tab.ButtonView as ViewGroup, false) as TextView;
			if (view != null)
			{
				view.SetTextColor(colorResourceId);
			}
		}

		private void UpdateTabDrawable(Tab tab)
		{
			var view = FindChild(tab.ButtonView as ViewGroup, true) as CachedImageView;
			view.SetImageDrawable(VisibleTab.Type == tab.Type ? tab.DrawableOn : tab.DrawableOff);
		}

		/// <summary>
		/// Depth-first search that descends into the first child ViewGroup it meets and returns
		/// that subtree's result, even null, without checking later siblings.
		/// </summary>
		private View FindChild(ViewGroup container, bool isImage)
		{
			for (var i = 0; i < container.ChildCount; i++)
			{
				var child = container.GetChildAt(i);
				if (child is ViewGroup)
				{
					return FindChild(child as ViewGroup, isImage);
				}
				else if (child is TextView && !isImage)
				{
					return child;
				}
				else if (child is CachedImageView && isImage)
				{
					return child;
				}
			}
			return null;
		}

		public List<Tab> Tabs { get { return this.tabs; } }
		public Tab GetTab(CommonEnums.TabType type)
		{
			// Indexes by the enum's numeric value, so this requires the tabs to have been added in
			// enum order.
			return tabs[(int)type];
		}

		public Tab VisibleTab
		{
			get
			{
				if (!Tabs.Any() || VisibleTabIndex < 0) { return null; }
				return Tabs[VisibleTabIndex];
			}
		}
	}

	/// <summary>
	/// Holds one tab's views and icons. ButtonView is required by AddTab; the container, arrow and
	/// drawables may be null.
	/// </summary>
	public class Tab
	{
		public ZENDENIX.Mobile.Shared.CommonEnums.TabType Type { get; set; }
		public View ButtonView { get; set; }
		public View ContainerView { get; set; }
		public ListView ListView { get; set; }
		public Android.Graphics.Drawables.Drawable DrawableOn { get; set; }
		public Android.Graphics.Drawables.Drawable DrawableOff { get; set; }
		public CachedImageView DownArrowView { get; set; }
	}
}
