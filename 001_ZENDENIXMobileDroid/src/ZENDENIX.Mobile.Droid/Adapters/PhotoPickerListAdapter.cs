/*
 * Lets the user pick photos from a grid of three per row, where each entry is either a URL or a
 * local file path. Selected entries are kept in selectedFilePaths, which can start with one
 * default entry. Tapping a photo toggles its selection, decided by its alpha, then raises
 * ItemChecked and updates a count label inside layoutView. DeselectAll empties the list and walks
 * the whole layout tree to reset every photo and check view. Row holders are built once per row
 * view and cached on its tag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using Constants = ZENDENIX.Mobile.Droid.Bundles.Keys.Constants;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class PhotoPickerListAdapter : BaseListAdapter<string>, IPhotoListAdapter
	{
		private readonly View layoutView;
		private readonly List<string> selectedFilePaths;
		private int photosPerRow = 3;

		public event EventHandler<ItemCheckedChangeEventArgs> ItemChecked;
		protected void OnItemChecked(int selectedIndex, bool isChecked)
		{
			ItemChecked?.Invoke(this, new ItemCheckedChangeEventArgs(selectedIndex, isChecked));
		}

		public override int Count
		{
			get
			{
				// Rows are the photo count divided by three, rounded up. For example, 7 photos
				// give 3 rows, and none gives 1 row.
				var count = GetCount();
				if (count % photosPerRow == 0)
				{
					count = count / photosPerRow;
				}
				else
				{
					count = (count / photosPerRow) + 1;
				}
				return Math.Max(count, 1);
			}
		}

		public List<string> SelectedFilePaths
		{
			// This returns the adapter's own list, so callers see later selection changes and can
			// also change it.
			get { return selectedFilePaths; }
		}

		public PhotoPickerListAdapter(View layoutView, int rowResourceId, List<string> results, int defaultSelectedIndex = -1) : base(rowResourceId, results)
		{
			noResultsMessage = "No photos found";
			this.layoutView = layoutView;
			this.selectedFilePaths = new List<string>();
			// A negative index means nothing starts selected; otherwise it must be a valid index
			// into results.
			if (defaultSelectedIndex >= 0)
			{
				selectedFilePaths.Add(results[defaultSelectedIndex]);
			}
		}

		public bool DisablePhotoRendering { get; set; }

		protected override void UpdateView(View view, string result, int position, ViewGroup parent)
		{
			// For example, row 2 covers photos 6, 7 and 8.
			var photoPosition = position * photosPerRow;

			var viewHolder = view.GetTag(Resource.Id.HomeAsUp).UnWrap<PhotoRowViewHolder>();
			if (viewHolder == null)
			{
				viewHolder = new PhotoRowViewHolder
				{
					Photo1 = new PhotoRowItemViewHolder
					{
						Container = view.FindViewById<RelativeLayout>(Resource.Id.photoRow1)
					},
					Photo2 = new PhotoRowItemViewHolder
					{
						Container = view.FindViewById<RelativeLayout>(Resource.Id.photoRow2)
					},
					Photo3 = new PhotoRowItemViewHolder
					{
						Container = view.FindViewById<RelativeLayout>(Resource.Id.photoRow3)
					}
				};
				viewHolder.Photo1.Photo = viewHolder.Photo1.Container.FindViewById<CachedImageView>(Resource.Id.photo);
				viewHolder.Photo1.Check = viewHolder.Photo1.Container.FindViewById<CachedImageView>(Resource.Id.check);
				viewHolder.Photo2.Photo = viewHolder.Photo2.Container.FindViewById<CachedImageView>(Resource.Id.photo);
				viewHolder.Photo2.Check = viewHolder.Photo2.Container.FindViewById<CachedImageView>(Resource.Id.check);
				viewHolder.Photo3.Photo = viewHolder.Photo3.Container.FindViewById<CachedImageView>(Resource.Id.photo);
				viewHolder.Photo3.Check = viewHolder.Photo3.Container.FindViewById<CachedImageView>(Resource.Id.check);
				
				view.SetTag(Resource.Id.HomeAsUp, viewHolder.Wrap());

				// Click handlers are attached only when the holder is created, so recycled row
				// views get them once.
				SetupClickEvent(viewHolder.Photo1);
				SetupClickEvent(viewHolder.Photo2);
				SetupClickEvent(viewHolder.Photo3);
			}
            if (!DisablePhotoRendering)
            {
                SetupItem(viewHolder.Photo1, photoPosition);
                SetupItem(viewHolder.Photo2, photoPosition + 1);
                SetupItem(viewHolder.Photo3, photoPosition + 2);
            }
		}

		private void SetupItem(PhotoRowItemViewHolder viewHolder, int position)
		{
			// This cancels the token stored by this cell's previous bind and then stores a fresh
			// one.
			var cancelToken = viewHolder.Photo.GetTag(Resource.Id.tag1).UnWrap<CancellationTokenSource>();
			cancelToken?.Cancel();

			var isVisibleItem = results.Count > position;
			if (isVisibleItem)
			{
				var result = results[position];
				var isSelected = selectedFilePaths.Contains(result);

				// Selection is shown by 0.8 alpha and a visible check. The click handler reads the
				// alpha back to decide what a tap does, so these values must stay matched.
				viewHolder.Photo.Alpha = isSelected
					? 0.8f
					: 1f;
				viewHolder.Check.Visibility = isSelected ? ViewStates.Visible : ViewStates.Invisible;

				viewHolder.Photo.SetImageResource(Resource.Drawable.no_image);

				cancelToken = new CancellationTokenSource();
				viewHolder.Photo.SetTag(Resource.Id.tag1, cancelToken.Wrap());
				// Entries containing "http" load as URLs, with authentication when they also
				// contain "notes"; anything else is opened as a file.
				if (result.IndexOf("http") > -1)
				{
                    var isNote = result.IndexOf("notes") > -1;
                    viewHolder.Photo.SetUrl(result, requiresAuth: isNote);
				}
				else
				{
					viewHolder.Photo.SetFile(result);
				}
			}
			viewHolder.Container.Visibility = isVisibleItem ? ViewStates.Visible : ViewStates.Invisible;
			// The photo index is saved for the click handler, which reads it back from tag2.
			viewHolder.Photo.SetTag(Resource.Id.tag2, position);
		}

		private void SetupClickEvent(PhotoRowItemViewHolder viewHolder)
		{
			viewHolder.Photo.Click += (sender, e) =>
			{
				var position = Convert.ToInt32((sender as CachedImageView).GetTag(Resource.Id.tag2));
				var result = results[position];

				// Full alpha means the photo is not selected yet, so this tap selects it.
				var select = (viewHolder.Photo.Alpha == 1f);
				// Listeners are notified before selectedFilePaths changes, so during the event
				// they still see the old selection.
				OnItemChecked(position, select);
			
				viewHolder.Photo.Alpha = select ? 0.8f : 1f;
				viewHolder.Check.Visibility = select ? ViewStates.Visible : ViewStates.Invisible;
				if (select)
				{
					selectedFilePaths.Add(result);
				}
				else
				{
					selectedFilePaths.Remove(result);
				}

				var selectedFilesCountLabel = layoutView.FindViewById<TextView>(Resource.Id.selectedPhotosCount);
				if (selectedFilesCountLabel != null)
				{
					var selectedCount = selectedFilePaths.Count;
					// For example, a count of 1 shows "1 photo selected" and a count of 3 shows "3
					// photos selected".
					selectedFilesCountLabel.Text = selectedCount == 0 
						? "Select photos to add to Notes" 
						: "{0} photo{1} selected".WithFormat(selectedCount, selectedCount > 1 ? "s" : "");
				}
			};
		}

		public void DeselectAll()
		{
			// When nothing is selected the tree walk is skipped.
			if (selectedFilePaths.Any())
			{
				selectedFilePaths.Clear();
				DeselectAll(layoutView as ViewGroup);
			}
		}

		/// <summary>
		/// Resets every attached photo image to full alpha and hides every check mark found at any
		/// depth under the given group.
		/// </summary>
		private void DeselectAll(ViewGroup view)
		{
			for (var x = 0; x < view.ChildCount; x++)
			{
				var child = view.GetChildAt(x);
				if (child is ViewGroup)
				{
					DeselectAll(child as ViewGroup);
				}
				else if (child is CachedImageView)
				{
					if (child.Id == Resource.Id.photo)
					{
						child.Alpha = 1;
					}
					else if (child.Id == Resource.Id.check)
					{
						child.Visibility = ViewStates.Invisible;
					}
				}
			}
		}

		public View View => layoutView;
	}

	/// <summary>
	/// Carries the photo's index in the picker's results and whether the tap selected or unselected
	/// it.
	/// </summary>
	public class ItemCheckedChangeEventArgs : EventArgs
	{
		public ItemCheckedChangeEventArgs(int selectedIndex, bool isChecked)
		{
			SelectedIndex = selectedIndex;
			IsChecked = isChecked;
		}

		public bool IsChecked { get; private set; }

		public int SelectedIndex { get; private set; }
	}
}
