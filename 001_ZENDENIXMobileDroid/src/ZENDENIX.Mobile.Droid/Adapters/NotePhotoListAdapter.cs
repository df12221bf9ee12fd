/*
 * Shows note photos as a grid in which each list row holds two photos on phones or four on
 * tablets, so row positions are turned into photo indices. Each row's cell holders are built once,
 * cached on the view tag and refilled on each bind. Delete checkboxes add notes to notesToDelete
 * or take them out, and report cover radios mark one note as the cover, clear the flag on the
 * others and save the choice in a background task. NotesToAdd and NotesToDelete split the pending
 * changes by whether a note has a NoteId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class NotePhotoListAdapter : BaseListAdapter<PropertyNoteView>, IPhotoListAdapter
	{
        /// <summary>
        /// Holds every checked note, saved or not; NotesToDelete exposes only the saved ones.
        /// </summary>
        readonly List<PropertyNoteView> notesToDelete;
        readonly int photosPerRow;

        public event EventHandler ReportCoverSelected;
        protected void OnReportCoverSelected()
        {
            ReportCoverSelected?.Invoke(this, new EventArgs());
        }

        public event EventHandler<bool> DeletedItemsSelected;
        protected void OnDeletedItemsSelected(bool isSelected)
        {
			DeletedItemsSelected?.Invoke(this, isSelected);
        }

		public override int Count
        {
			get
            {
                // Rows are the photo count divided by photosPerRow, rounded up. For example, 5
                // photos on a phone give 3 rows, and 0 photos still report 1 row.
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

		public List<PropertyNoteView> NotesToAdd
        {
            // Notes without a NoteId that are not checked for deletion. Unsaved notes that were
            // checked are simply dropped.
            get { return results.Except(notesToDelete).Where(n => n.NoteId == null).ToList(); }
        }

		public List<PropertyNoteView> NotesToDelete
		{
			get { return notesToDelete.Where(n => n.NoteId != null).ToList(); }
		}
        
        readonly bool isEditable;
        public NotePhotoListAdapter(int rowResourceId, List<PropertyNoteView> results, bool isEditable = true) : base(rowResourceId, results)
        {
            noResultsMessage = "No photos found";
            this.isEditable = isEditable;
            this.notesToDelete = new List<PropertyNoteView>();
            // This must match the number of cells the row layout holds, because UpdateView fills
            // that many slots per row.
            photosPerRow = ScreenHelper.IsTablet ? 4 : 2;
        }

        public bool DisablePhotoRendering { get; set; }

		protected override void UpdateView(View view, PropertyNoteView result, int position, ViewGroup parent)
		{
			// For example, row 2 on a tablet covers photos 8 to 11.
			var photoPosition = position * photosPerRow;

            var isTablet = ScreenHelper.IsTablet;
			// The holder is cached under the HomeAsUp tag id, so it is built only for a row view
			// that has none yet.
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
                    Photo3 = !isTablet ? null : new PhotoRowItemViewHolder
                    {
                        Container = view.FindViewById<RelativeLayout>(Resource.Id.photoRow3)
                    },
                    Photo4 = !isTablet ? null : new PhotoRowItemViewHolder
                    {
                        Container = view.FindViewById<RelativeLayout>(Resource.Id.photoRow4)
                    },
                };

                CreateItem(viewHolder.Photo1);
                CreateItem(viewHolder.Photo2);
                if (isTablet)
                {
                    CreateItem(viewHolder.Photo3);
                    CreateItem(viewHolder.Photo4);
                }

                view.SetTag(Resource.Id.HomeAsUp, viewHolder.Wrap());
			}

            // With rendering disabled, the holder is still created and cached but no cell is
            // filled.
            if (!DisablePhotoRendering)
            {
                PopulateItem(viewHolder.Photo1, photoPosition);
                PopulateItem(viewHolder.Photo2, photoPosition + 1);
                if (isTablet)
                {
                    PopulateItem(viewHolder.Photo3, photoPosition + 2);
                    PopulateItem(viewHolder.Photo4, photoPosition + 3);
                }
            }
		}

        private void CreateItem(PhotoRowItemViewHolder viewHolder)
        {
            viewHolder.Photo = viewHolder.Container.FindViewById<CachedImageView>(Resource.Id.photo);
            viewHolder.Delete = viewHolder.Container.FindViewById<CustomCheckBox>(Resource.Id.delete);
            viewHolder.ReportCover = viewHolder.Container.FindViewById<CustomRadio>(Resource.Id.reportCover);
            // Handlers are attached once per holder rather than on each bind, so recycled views
            // never stack handlers. They find their photo through the tag set in PopulateItem.
            if (isEditable)
            {
                SetupClickEvents(viewHolder);
            }
            viewHolder.ReportCover.Enabled = isEditable;
        }

		private void PopulateItem(PhotoRowItemViewHolder viewHolder, int position)
		{
			// This cancels the token stored by the previous bind of the same cell before a new one
			// is stored in its place.
			var cancelToken = viewHolder.Photo.GetTag(Resource.Id.tag1).UnWrap<CancellationTokenSource>();
			cancelToken?.Cancel();

			var isVisibleItem = results.Count > position;
			// Slots past the last photo become Invisible rather than Gone, so a partial last row
			// keeps its cell widths.
			viewHolder.Container.Visibility = isVisibleItem ? ViewStates.Visible : ViewStates.Invisible;

			if (isVisibleItem)
			{
				var result = results[position];

				viewHolder.ReportCover.Checked = result.IsNoteReportCoverPage;
				viewHolder.Delete.Checked = notesToDelete.Contains(result);
				viewHolder.Delete.Visibility = isEditable ? ViewStates.Visible : ViewStates.Gone;
				// Only public notes show the cover radio, and in read-only mode only when the note
				// is already the cover.
				viewHolder.ReportCover.Visibility = result.IsNotePublic && (isEditable || result.IsNoteReportCoverPage) ? ViewStates.Visible : ViewStates.Gone;
                
				viewHolder.Photo.SetImageResource(Resource.Drawable.no_image);

				cancelToken = new CancellationTokenSource();
				viewHolder.Photo.SetTag(Resource.Id.tag1, cancelToken.Wrap());
				// A local file path wins over the server copy. Otherwise the image is requested at
				// half the screen width with authentication.
				if (!String.IsNullOrEmpty(result.FilePath))
				{
					viewHolder.Photo.SetFile(result.FilePath);
				}
				else
				{
					var size = ScreenHelper.GetDimensions();
					var url = result.GetImageUrl(width: size.X/2);

					viewHolder.Photo.SetUrl(url, requiresAuth: true);
				}
			}
			else
			{
				viewHolder.Delete.Visibility = ViewStates.Gone;
				viewHolder.ReportCover.Visibility = ViewStates.Gone;
			}

			// The photo index is stored even for hidden slots, so the handlers always read the
			// current index.
			viewHolder.Delete.SetTag(Resource.Id.tag2, position);
			viewHolder.ReportCover.SetTag(Resource.Id.tag2, position);
		}

        private void SetupClickEvents(PhotoRowItemViewHolder viewHolder)
        {
            viewHolder.Delete.CheckedChange += (sender, selected) =>
            {
                var position = Convert.ToInt32((sender as CustomCheckBox).GetTag(Resource.Id.tag2));
                var result = results[position];
                if (selected)
                {
                    notesToDelete.Add(result);
                }
                else
                {
                    notesToDelete.Remove(result);
                }

                // This fires only when the count ends at 0 or 1, reporting whether exactly one is
                // checked. Going from 0 to 1 or from 2 to 1 gives true, and going from 1 to 0
                // gives false.
                if (notesToDelete.Count < 2)
                {
                    OnDeletedItemsSelected(notesToDelete.Count == 1);
                }
            };

            viewHolder.ReportCover.CheckedChange += (sender, selected) =>
            {
                var position = Convert.ToInt32((sender as CustomRadio).GetTag(Resource.Id.tag2));
                var note = results[position];
                note.IsNoteReportCoverPage = selected;

                // Every other note loses its cover flag, so at most one cover is kept in memory.
                // Notes whose NoteId equals this note's keep theirs.
                results.Where(n => n.NoteId != note.NoteId).ForEach(n => { n.IsNoteReportCoverPage = false; });

                var activity = ApplicationContext.Activity;
                activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    var noteType = PropertyPhotoType.ReportCoverPage;
                    // Unchecking sends a null id for the report cover photo type.
                    var noteId = selected ? note.NoteId : default(int?);
                    await DataSdk.Properties.SavePropertyPhotoAsync(note.PropertyId, noteType, noteId);

                    NoteHelper.UpdateFragmentHistory(note.PropertyId);
                    // The refresh and the confirmation toast run on the UI thread after the save
                    // finishes.
                    activity.RunOnUi(() =>
                    {
                        NotifyDataSetChanged();
                        if (selected)
                        {
                            activity.NotificationDialogBuilder()
                                    .Ok("This image will be used on all report covers for this property.", ToastLength.Short);
                        }
                    });

                    ServiceLocator.Get<IAnalyticsService>().Event(
                        new AnalyticsEvent("Note Photo Included as Cover"), true
                    );
                })), "Setting report cover...", "Error setting report cover");

                // This is raised right after the background save is queued, before it completes.
                OnReportCoverSelected();
            };
        }
	}
}
