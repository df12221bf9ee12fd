/*
 * Keeps a vertical search panel's header highlighting and a floating arrow image in step with the
 * current selection, which lives in data.SelectedIndex. The value -1 means the main header, -2
 * means the indicator header, and any other value is a row of the search list. Header taps reset
 * the selection to -1, list taps store the row index, and scroll changes move the arrow up by the
 * scroller's offset. The arrow view sits three parents above layoutView and is placed with a
 * RelativeLayout top margin and a height that match the selected item.
 */
using System;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class AmbientVerticalSearchIndicatorBuilder : AmbientSearchIndicatorBuilder
	{
		public AmbientVerticalSearchIndicatorBuilder(View layoutView, View view, AmbientFragmentBundle data, IPropertySearchBehaviorCommand searchCommand) : base(layoutView, view, data, searchCommand)
		{
			// Highlighting runs before the handlers are attached, so a selection already stored in
			// data shows as soon as the builder is created.
			SetHeaderSelected();
			SetupEvents();
		}

		private void SetupEvents()
		{
			ViewHolder.Header.Click += (sender, e) =>
			{
				ResetDefaults();
			};

			ViewHolder.SearchList.ItemClick += (sender, e) =>
			{
				data.SelectedIndex = e.Position;
				UpdateSearchArrow();

				ViewHolder.SearchList.SetItemChecked(e.Position, true);
				SetHeaderSelected();
			};

			//Update the position of the arrow when the user scrolls the list
			ViewHolder.Scroller.ViewTreeObserver.ScrollChanged += (sender, e) =>
			{
				// With one row or fewer the arrow stays where it is while scrolling.
				if (ViewHolder.SearchList.Count > 1)
				{
					UpdateSearchArrow(ViewHolder.Scroller.ScrollY);
				}
			};
		}

		public void ResetDefaults()
		{
			SetHeaderSelected(ViewHolder.Header, true);

			// -1 marks the main header as selected, which both SetHeaderSelected and
			// UpdateSearchArrow check for.
			data.SelectedIndex = -1;
			UpdateSearchArrow();

			// Clearing the list's checked items removes row highlighting, so only the header looks
			// selected.
			ViewHolder.SearchList.ClearChoices();

			//Request a complete redraw on the table since all values are shown
			ViewHolder.SearchList.RequestLayout();
		}

		public void SetHeaderSelected()
		{
			// Both headers are updated together, so at most one of them shows the selected
			// drawable at a time.
			SetHeaderSelected(ViewHolder.Header, data.SelectedIndex == -1);
			SetHeaderSelected(ViewHolder.IndicatorHeader, data.SelectedIndex == -2);
		}

		private void SetHeaderSelected(ViewGroup header, bool value)
		{
			UpdateBackgroundColor(header, value ? ApplicationTheme.Current.AmbientHeaderDrawableId : ApplicationTheme.Current.AmbientHeaderDeselectedDrawableId);
		}

		private void UpdateBackgroundColor(View view, int resourceId)
		{
			view?.SetBackgroundResource(resourceId);
		}

		private void UpdateSearchArrow(int scrollOffset = 0)
		{
			// Nothing is moved while layoutView is detached, because the arrow can only be found
			// through its ancestors.
			if (layoutView.Parent != null)
			{
				// This expects layoutView's parent, grandparent and great-grandparent to be
				// ViewGroups; the arrow is looked up inside the great-grandparent.
				var searchArrow = ((((layoutView.Parent as ViewGroup).Parent as ViewGroup).Parent as ViewGroup).FindViewById<CachedImageView>(Resource.Id.searchArrow));
				if (data.SelectedIndex == -1)
				{
					UpdateSearchArrow(searchArrow, -scrollOffset, ViewHolder.Header.Height);
				}
				else if (data.SelectedIndex == -2)
				{
					// The indicator header sits below the main header and the list. For example, a
					// header of 60, a list of 400 and a scroll of 100 give a top of 360.
					var top = (ViewHolder.Header.Height + ViewHolder.SearchList.Height) - scrollOffset;
					UpdateSearchArrow(searchArrow, top, ViewHolder.IndicatorHeader.Height);
				}
				else
				{
					var searchItem = (ViewHolder.SearchList as ViewGroup).GetChildAt(data.SelectedIndex);
					// For example, a header of 60, a row top of 120 and 3dp as 9px with a scroll
					// of 30 give a top of 159.
					var top = ViewHolder.Header.Height + searchItem.Top + ScreenHelper.DpToPixels(3) - scrollOffset;
					var height = searchItem.Height;
					UpdateSearchArrow(searchArrow, top, height);
				}
			}
		}

		private void UpdateSearchArrow(CachedImageView searchArrow, int arrowTop, int arrowHeight)
		{
			// A fresh LayoutParams replaces the arrow's previous one on each call, so earlier
			// margins never carry over.
			var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

			// Set the top margin to move the arrow up and down
			layoutParams.SetMargins(0, arrowTop, 0, 0);

			//Set the height to match the length of the selected item 
			layoutParams.Height = arrowHeight;

			//Set the width
			layoutParams.Width = Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.srpHeaderArrowSize));

			searchArrow.LayoutParameters = layoutParams;

			//Make sure that the arrow is visible
			searchArrow.Visibility = ViewStates.Visible;
		}
	}
}
