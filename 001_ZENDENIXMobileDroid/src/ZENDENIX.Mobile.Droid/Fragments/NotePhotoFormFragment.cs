/*
 * Drives the photo note form. In add mode it takes photos from the camera or picks several from
 * the gallery, and uploads each one as a property note sharing one batch id. In edit mode it lets
 * the user mark notes for deletion and apply them together. Button handlers check permissions
 * first, and when permission arrives later the PermissionsChangedMessage subscription resumes the
 * same action using the same request code. Camera and gallery results arrive in OnActivityResult
 * and go through GetSavePhotosTask inside a DataTask run by the base class. The pending camera
 * file is kept in photoFile and mirrored into data.PhotoFilePath across pause and resume so it
 * survives the camera activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.IO;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class NotePhotoFormFragment : NoteFormFragmentBase
    {
        private const string EXTRA_PHOTO_FILE = "zendenix:photo_file_uri";

        private ListView photoList;
        private ListView albumList;
        /// <summary>
        /// Temporary file the camera writes into. It is set before the camera opens, read in
        /// OnActivityResult, and reset to null after every activity result.
        /// </summary>
        private File photoFile;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_note_photo_form;
            analyticsView = $"Photo Note Form";
            // This key is the prefix of the keys later passed to RunTask, such as
            // "{InstanceId}-Save" and the per-batch gallery key.
            dataServiceKeys.Add($"{InstanceId}-Save");

            SecureActivity.UpdateOrientation(true);
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // The gallery button passes 513 to CheckPermissions and the camera button passes 518,
            // so a permission granted after the prompt resumes the action the user started.
            Subscriptions.Add<PermissionsChangedMessage>(m =>
            {
                switch (m.Content)
                {
                    case 513:
                        OpenGallery();
                        break;
                    case 518:
                        OpenCamera();
                        break;
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            photoList = layoutView.FindViewById<ListView>(Resource.Id.notephoto_photoListView);
            albumList = layoutView.FindViewById<ListView>(Resource.Id.notephoto_albumListView);

            SetupEvents();
            FillForm();

            // Reuses the batch id of the first note that already has one, so new photos join that
            // batch. For example, BatchIds {Empty, X, Y} give X, while an empty list or all-empty
            // ids give a fresh Guid.
            var photosNotesForProperty = data.Notes.Where(n => n.BatchId != Guid.Empty);
            data.BatchId = photosNotesForProperty.Any() ? photosNotesForProperty.First().BatchId : Guid.NewGuid();

            // The flag is set by ShowAnotherCameraPhotoDialog and cleared only when the user
            // answers, so a view rebuilt while the prompt was open shows it again.
            if (data.ShowAnotherCameraPhotoDialog)
            {
                ShowAnotherCameraPhotoDialog();
            }
        }

        void SetupEvents()
        {
            // Without camera support the button gets no handler and is made Invisible, which still
            // keeps its space in the layout.
            if (AddPhotoHelper.CameraIsSupported())
            {
                layoutView.FindViewById<Button>(Resource.Id.notephoto_openCameraButton).Click += (sender, e) =>
                {
                    // When CheckPermissions returns false the click ends here, and the camera is
                    // opened later from the 518 case of the permission message handler.
                    if (!this.CheckPermissions(new[] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera }, 518, Resource.String.common_permissions_saving_file))
                        return;

                    OpenCamera();
                };
            }
            else
            {
                layoutView.FindViewById<Button>(Resource.Id.notephoto_openCameraButton).Visibility = ViewStates.Invisible;
            }

            layoutView.FindViewById<Button>(Resource.Id.notephoto_openGalleryButton).Click += (sender, e) =>
            {
                if (!this.CheckPermissions(Manifest.Permission.WriteExternalStorage, 513, Resource.String.common_permissions_reading_file))
                    return;

                OpenGallery();
            };

            // In add mode this button leaves the form; in edit mode it returns from the add panel
            // to the photo list.
            layoutView.FindViewById<Button>(Resource.Id.notephoto_addcancelButton).Click += (sender, e) =>
            {
                if (IsAdd)
                {
                    Cancel();
                    return;
                }

                ShowPhotoList();
            };

            layoutView.FindViewById<Button>(Resource.Id.notephoto_choosePhotosButton).Click += (sender, e) =>
            {
                // Builds one SavePhotoResult per path selected in the album adapter, relying on
                // albumList holding a PhotoPickerListAdapter.
                var results = (albumList.Adapter as PhotoPickerListAdapter).SelectedFilePaths.Select(p => new SavePhotoResult(ContentHelper.GetFileUri(p))).ToList();
                AddPhotosFromAlbum(results);
            };

            layoutView.FindViewById<Button>(Resource.Id.notephoto_listAddButton).Click += (sender, e) =>
            {
                if (IsAdd)
                {
                    ShowPhotoAdd();
                    return;
                }

                ShowPhotoList();
            };

            layoutView.FindViewById<Button>(Resource.Id.notephoto_addAnotherButton).Click += (sender, e) =>
            {
                ShowPhotoAdd();
            };

            layoutView.FindViewById<Button>(Resource.Id.notephoto_updateButton).Click += (sender, e) =>
            {
                SaveBatchUpdates();
            };

            // In add mode Cancel leaves directly; in edit mode the prompt first offers to apply
            // pending deletions.
            layoutView.FindViewById<Button>(Resource.Id.notephoto_cancelButton).Click += (sender, e) =>
            {
                if (IsAdd)
                {
                    Cancel();
                    return;
                }

                ShowCancelPrompt();
            };
        }

        void FillForm()
        {
            // An add with no notes yet starts on the add panel. Every other case shows the list
            // and fills the header from the existing notes.
            if (IsAdd && !data.Notes.Any())
            {
                ShowPhotoAdd();
            }
            else
            {
                ShowPhotoList();
                // The header icon depends only on the Product of the first note.
                var isZendenixPhoto = data.Notes.First().Product == Product.ZendenixPhotoNote;
                layoutView.FindViewById<CachedImageView>(Resource.Id.notephoto_photoicon).SetImageResource(isZendenixPhoto ? Resource.Drawable.zendenix_phototype_icon : Resource.Drawable.rtc_phototype_icon);

                // Shows the newest LastModifiedDateTime across all notes, as month/day/year with a
                // 12-hour clock.
                var latestDate = data.Notes.Max(n => n.LastModifiedDateTime);
                layoutView.FindViewById<TextView>(Resource.Id.notephoto_updatedtext).Text = latestDate.ToString("M/d/yyyy h:mm tt");
            }

            var listAdapter = new NotePhotoListAdapter(Resource.Layout.list_item_notephoto, data.Notes, isEditable: true);

            // Choosing a report cover counts as a change, so it enables Update.
            listAdapter.ReportCoverSelected += (sender, e) =>
            {
                ToggleUpdateButton(true);
            };

            // e is true while notes are marked for deletion. Adding is then blocked and Update
            // enabled, and the reverse once the selection is cleared.
            listAdapter.DeletedItemsSelected += (sender, e) =>
            {
                ToggleAddButton(!e);
                ToggleUpdateButton(e);
            };

            photoList.Adapter = listAdapter;

            // Update starts disabled and becomes enabled only through the adapter events above.
            layoutView.FindViewById<Button>(Resource.Id.notephoto_updateButton).Enabled = false;
            ToggleAddOrEditMode();
        }

        void ToggleAddButton(bool enabled)
        {
            layoutView.FindViewById<Button>(Resource.Id.notephoto_addAnotherButton).Enabled = enabled;
        }

        void ToggleUpdateButton(bool enabled)
        {
            layoutView.FindViewById<Button>(Resource.Id.notephoto_updateButton).Enabled = enabled;
        }

        /// <summary>
        /// ShowPhotoAdd and ShowPhotoList each show their own panel and hide the other, and both
        /// hide the album menu.
        /// </summary>
        void ShowPhotoAdd()
        {
            layoutView.FindViewById<RelativeLayout>(Resource.Id.notephoto_photoaddlayout).Visibility = ViewStates.Visible;
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_phototype).Visibility = ViewStates.Gone;
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_albummenu).Visibility = ViewStates.Gone;
        }

        void ShowPhotoList()
        {
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_phototype).Visibility = ViewStates.Visible;
            layoutView.FindViewById<RelativeLayout>(Resource.Id.notephoto_photoaddlayout).Visibility = ViewStates.Gone;
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_albummenu).Visibility = ViewStates.Gone;
        }

        void ToggleAddOrEditMode()
        {
            layoutView.FindViewById<TextView>(Resource.Id.notephoto_editmodetextview).Visibility = IsEdit ? ViewStates.Visible : ViewStates.Gone;
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_updateboxlayout).Visibility = IsEdit ? ViewStates.Visible : ViewStates.Gone;
            layoutView.FindViewById<LinearLayout>(Resource.Id.notephoto_updatespacer).Visibility = IsEdit ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Every note built here is a public binary JPEG photo note with product ZendenixPhotoNote.
        /// BatchId and bytes are filled in by GetSavePhotosTask.
        /// </summary>
        PropertyNoteView CreatePropertyNoteView(string filePath)
        {
            var noteView = new PropertyNoteView(data.PropertyId)
            {
                FilePath = filePath,
                NoteType = NoteType.Photo,
                ContentType = ContentType.ImageJpg,
                IsBinary = true,
                Product = Product.ZendenixPhotoNote,
                IsNotePublic = true
            };

            return noteView;
        }

        void OpenCamera()
        {
            // Each shot gets a new temp file, and photoFile is the only link to it until
            // OnActivityResult receives code 1389.
            photoFile = AddPhotoHelper.GenerateTempPhotoFile();
            AddPhotoHelper.OpenCamera(this, 1389, photoFile);
        }

        void ShowAnotherCameraPhotoDialog()
        {
            // The flag is set before the dialog shows, so Initialize can restore the prompt if the
            // view is rebuilt.
            data.ShowAnotherCameraPhotoDialog = true;
            var builder = ApplicationContext.Activity.CustomDialogBuilder();

            builder.Show(new NotificationArgs()
            {
                ImageResourceId = Resource.Drawable.poi_search,
                Title = "Do you want to add another photo?",
                PositiveButtonText = "Yes",
                PositiveAction = () =>
                {
                    data.ShowAnotherCameraPhotoDialog = false;
                    // Yes repeats the steps of OpenCamera and leads back to the 1389 result path.
                    photoFile = AddPhotoHelper.GenerateTempPhotoFile();
                    AddPhotoHelper.OpenCamera(this, 1389, photoFile);
                },
                NegativeButtonText = "No",
                NegativeAction = () =>
                {
                    // The answer may come after the fragment is destroyed, in which case nothing
                    // is touched.
                    if (!IsDestroyed)
                    {
                        data.ShowAnotherCameraPhotoDialog = false;

                        // With no pending deletions the form closes. Otherwise the list is shown
                        // and refreshed so the marked notes stay visible.
                        if (!PhotoAdapter.NotesToDelete.Any())
                        {
                            Cancel();
                            return;
                        }

                        ShowPhotoList();
                        PhotoAdapter.NotifyDataSetChanged();
                    }
                }
            });
        }

        void OpenGallery()
        {
            // multiple: true lets the gallery return several images, which the 1390 case of
            // OnActivityResult handles.
            AddPhotoHelper.OpenGallery(this, "Select photos to add to Notes", 1390, multiple: true);
        }

        void AddPhotosFromAlbum(System.Collections.Generic.List<SavePhotoResult> results)
        {
            // In add mode, notes already in data.Notes are dropped from the list before new ones
            // are appended. In edit mode the new photos follow the existing notes.
            if (IsAdd && data.Notes.Any())
            {
                data.Notes.Clear();
            }

            var dataTask = new DataTask
            {
                TaskFactory = () => GetSavePhotosTask(results, note =>
                {
                    // Runs once per photo, right after that photo is saved, so data.Notes grows as
                    // uploads finish.
                    data.Notes.Add(note);
                }),
                Success = () =>
                {
                    NoteHelper.UpdateFragmentHistory(data.PropertyId);
                    Cancel();
                },
                ProgressMessage = "Saving photos..."
            };

            // The key includes the list's hash code, so each gallery batch gets its own task key.
            RunTask($"{InstanceId}-Save-{results.GetHashCode()}", dataTask);
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent intentData)
        {
            switch (requestCode)
            {
                case 1389: // From camera
                    // The image is read through photoFile; an IsEmpty result skips saving
                    // entirely.
                    var result = AddPhotoHelper.ProcessCameraOrGalleryPhotoResult(resultCode, intentData, photoFile);
                    if (!result.IsEmpty)
                    {
                        // Each saved note updates the fragment history and is appended to
                        // data.Notes.
                        var saveTask = GetSavePhotosTask(result, note =>
                        {
                            NoteHelper.UpdateFragmentHistory(data.PropertyId);
                            data.Notes.Add(note);
                        });

                        var dataTask = new DataTask
                        {
                            TaskFactory = () => saveTask,
                            ProgressMessage = "Saving photo...",
                            Success = () =>
                            {
                                // On the UI thread, the list is refreshed and the add-another
                                // prompt opens, which loops back to the camera on Yes.
                                RunOnUi(() =>
                                {
                                    PhotoAdapter.NotifyDataSetChanged();
                                    ShowPhotoList();
                                    ShowAnotherCameraPhotoDialog();
                                });
                            }
                        };

                        RunTask($"{InstanceId}-Save", dataTask);
                    }
                    break;
                case 1390: // From gallery
                    var results = AddPhotoHelper.ProcessGalleryPhotoResults(resultCode, intentData);
                    AddPhotosFromAlbum(results);
                    break;
            }

            base.OnActivityResult(requestCode, resultCode, intentData);

            // Cleared after every result, whatever the request code, so a later pause stores no
            // stale path.
            photoFile = null;
        }

        /// <summary>
        /// Wraps a single result in a list so camera and gallery saves share one loop.
        /// </summary>
        async Task<bool> GetSavePhotosTask(SavePhotoResult result, Action<PropertyNoteView> noteSaveAction = null)
        {
            return await GetSavePhotosTask(new List<SavePhotoResult>() { result }, noteSaveAction);
        }

        async Task<bool> GetSavePhotosTask(IEnumerable<SavePhotoResult> saveResults, Action<PropertyNoteView> noteSaveAction = null)
        {
            // Photos upload one at a time in order. An exception ends the loop, so earlier notes
            // stay saved and reported while later ones are not processed.
            foreach (var result in saveResults)
            {
                var note = CreatePropertyNoteView(result.ContentFilePath);
                // Every note in one run shares the data.BatchId chosen in Initialize.
                note.BatchId = data.BatchId;

                note.NoteBinary = result.Bytes;

                try
                {
                    var input = note.ToPropertyNoteInputModel();

                    var savedNoteResult = await DataSdk.PropertyNotes.SavePropertyNoteAsync(data.PropertyId, input, PropertyMode, cts.Token);
                    note.NoteId = savedNoteResult.NoteId;
                }
                finally
                {
                    // The result is disposed whether or not the upload succeeds; the callback
                    // below runs only after a successful save.
                    result.Dispose();
                }
                
                noteSaveAction?.Invoke(note);
            }

            return true;
        }

        void SaveBatchUpdates()
        {
            // With no pending deletions there is nothing to apply, so the form just closes.
            if (!PhotoAdapter.NotesToDelete.Any())
            {
                Cancel();
                return;
            }

            var dataTask = new DataTask
            {
                TaskFactory = () => GetDeleteNotesTask(PhotoAdapter.NotesToDelete),
                ProgressMessage = "Deleting photos...",
                Success = () =>
                {
                    // History is updated only while data.Notes still holds at least one note.
                    if (data.Notes.FirstOrDefault() != null)
                    {
                        NoteHelper.UpdateFragmentHistory(data.PropertyId);
                    }
                    Cancel();
                }
            };

            RunTask($"{InstanceId}-Save", dataTask);
        }

        async Task<bool> GetDeleteNotesTask(List<PropertyNoteView> notesToDelete)
        {
            // Deletes run one after another. Each note must have a NoteId, since its Value is
            // read.
            foreach (var noteToDelete in notesToDelete)
            {
                await DataSdk.PropertyNotes.DeletePropertyNoteAsync(data.PropertyId, noteToDelete.NoteId.Value, cts.Token);
            }
            return true;
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.control_actionbar_text);
            SetTitle(IsAdd ? "Add a photo note" : "Edit photo note");
        }

        public override bool OnBackPressed()
        {
            // In add mode the orientation set in OnCreate is released before normal back handling.
            // In edit mode back is consumed and handled by ShowCancelPrompt.
            if (IsAdd)
            {
                SecureActivity.UpdateOrientation(false);
                return base.OnBackPressed();
            }

            ShowCancelPrompt();
            return true;
        }

        void ShowCancelPrompt()
        {
            // Confirmation is asked only when notes are marked for deletion. Yes applies them
            // through SaveBatchUpdates, and No leaves without deleting.
            if (PhotoAdapter.NotesToDelete.Any())
            {
                var builder = ApplicationContext.Activity.CustomDialogBuilder();

                builder.Show(new NotificationArgs()
                {
                    ImageResourceId = Resource.Drawable.restore,
                    Title = "Do you want to update this Photo Note?",
                    PositiveButtonText = "Yes",
                    PositiveAction = () =>
                    {
                        SaveBatchUpdates();
                    },
                    NegativeButtonText = "No",
                    NegativeAction = () =>
                    {
                        Cancel();
                    }
                });
            }
            else
            {
                Cancel();
            }
        }

        public override void OnPause()
        {
            // Stores the pending camera file path, or null if there is none, so OnResume can
            // rebuild photoFile after the camera activity returns.
            data.PhotoFilePath = photoFile?.Path;
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            if (!String.IsNullOrEmpty(data.PhotoFilePath))
            {
                photoFile = new File(data.PhotoFilePath);
            }
        }

        /// <summary>
        /// Typed view of the adapter that FillForm installs on photoList.
        /// </summary>
        NotePhotoListAdapter PhotoAdapter => photoList.Adapter as NotePhotoListAdapter;
    }
}
