/*
 * Builds and binds list rows for property notes grouped by type (photo, text or voice memo), and
 * routes the user to the form fragment that edits, views or deletes them. CreateRow inflates a
 * layout for the group's type, and PopulateRow binds a group to that view. PopulateRow attaches a
 * NoteViewHolder the first time it sees a view and wires its events just then, so the handlers
 * read the group currently bound from the Edit button's tag. The navigation methods pass a
 * NoteFormFragmentBundle and the property mode to the next fragment through NavigationContext
 * data. Voice playback shares one static MediaPlayer, so only one voice note is tracked as playing
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class NoteHelper
    {
        /// <summary>
        /// Cache file name for a downloaded voice note, filled with the note id; for example, note
        /// id 42 gives "notes-voice-42.3gpp" in the audio temp directory.
        /// </summary>
        private const string DefaultAudioFileName = "notes-voice-{0}.3gpp";
        /// <summary>
        /// Shared player set when playback starts and reset to null when playback completes or
        /// StopVoiceNote runs; IsVoiceNotePlaying reads it.
        /// </summary>
        private static MediaPlayer Player;

        public static View CreateRow(PropertyNotesGroupView noteGroup)
        {
            // The group's NoteType must be Photo, TextNote or VoiceMemo; any other value leaves
            // view null when it is tagged below.
            View view = null;

            switch (noteGroup.NoteType)
            {
                case NoteType.Photo:
                    view = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.item_list_note_photo, null);
                    break;

                case NoteType.TextNote:
                    view = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.item_list_note_text, null);
                    break;

                case NoteType.VoiceMemo:
                    view = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.item_list_note_voice, null);
                    break;
            }

            // Records the name of the note type the layout was inflated for, as a string tag on
            // the view.
            view.SetTag(Resource.Id.noteTemplateType, noteGroup.NoteType.ToString());
            return view;
        }

        /// <summary>
        /// Reuses the holder cached in the view's tag, so control lookups and event wiring happen
        /// once per view, while the data fields are rebound on every call.
        /// </summary>
        public static NoteViewHolder PopulateRow(View view, int propertyId, PropertyNotesGroupView noteGroup, Action notifyDataSetChanged, PropertyMode propertyMode)
        {
            var viewHolder = view.GetTag(Resource.Id.noteViewHolder).UnWrap<NoteViewHolder>();
            if (viewHolder == null)
            {
                // Controls that the inflated layout lacks come back null from FindViewById, which
                // is why SetupEvents checks Voice before subscribing.
                viewHolder = new NoteViewHolder
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.divider),
                    Source = view.FindViewById<CachedImageView>(Resource.Id.item_source),
                    UpdateDate = view.FindViewById<TextView>(Resource.Id.item_update_date),
                    IncludeInReports = view.FindViewById<CustomCheckBox>(Resource.Id.item_include_in_reports),
                    Text = view.FindViewById<TextView>(Resource.Id.item_text),
                    Photos = view.FindViewById<ListView>(Resource.Id.item_photos),
                    Voice = view.FindViewById<CachedImageView>(Resource.Id.item_voice),
                    Edit = view.FindViewById<Button>(Resource.Id.item_edit)
                };
                view.SetTag(Resource.Id.noteViewHolder, viewHolder.Wrap());

                // Subscribing only on first creation keeps handlers from stacking up each time a
                // view is rebound to another group.
                SetupEvents(viewHolder, notifyDataSetChanged, propertyMode, propertyId);
            }

            // Handlers built in SetupEvents outlive any one bind, so each bind stores the current
            // group here and every handler reads it back from this tag.
            viewHolder.Edit.SetTag(Resource.Id.note, noteGroup.Wrap());
            viewHolder.Source.SetImageResource(noteGroup.IsMobile ? Resource.Drawable.ic_cell_phone : Resource.Drawable.ic_paper);
            // Shows the latest modification time among all notes in the group, not the first
            // note's time.
            var updateDate = noteGroup.Notes.Max(n => n.LastModifiedDateTime);
            viewHolder.UpdateDate.Text = updateDate.ToString("M/d/yyyy h:mm tt");

            //All note types can be checked
            viewHolder.IncludeInReports.Checked = noteGroup.IsNotePublic;

            //Build the widgets in the row based on the notes that are of the type
            switch (noteGroup.NoteType)
            {
                case NoteType.TextNote:
                    // A text group shows only its first note's text.
                    var noteText = noteGroup.Notes.First();
                    viewHolder.Text.Text = noteText.NoteText;
                    viewHolder.IncludeInReports.Visibility = ViewStates.Visible;
                    break;
                case NoteType.Photo:
                    // Every note in a photo group goes into the nested list, and the list's height
                    // is then set from its children.
                    var photoAdapter = new NotePhotoListAdapter(Resource.Layout.item_grid_note_photo, noteGroup.Notes, false);
                    viewHolder.Photos.Adapter = photoAdapter;
                    viewHolder.Photos.SetHeightBasedOnChildren();

                    viewHolder.IncludeInReports.Visibility = ViewStates.Visible;
                    break;
                case NoteType.VoiceMemo:
                    // Voice rows hide the include-in-reports checkbox, although the checked state
                    // is still set above.
                    viewHolder.IncludeInReports.Visibility = ViewStates.Gone;
                    break;
            }
            return viewHolder;
        }

        /// <summary>
        /// Wires the voice, checkbox and edit handlers for one holder; propertyId, propertyMode and
        /// notifyDataSetChanged are captured from the first bind of the view.
        /// </summary>
        private static void SetupEvents(NoteViewHolder viewHolder, Action notifyDataSetChanged, PropertyMode propertyMode, int propertyId)
        {
            //Play or stop the voice message
            if (viewHolder.Voice != null)
            {
                viewHolder.Voice.Click += (sender, e) =>
                {
                    // Without write-storage permission the tap ends here without playing; request
                    // code 517 is passed along with the check.
                    if (!ApplicationContext.Activity.CheckPermissions(Android.Manifest.Permission.WriteExternalStorage,
                        517, Resource.String.ok,
                        requestPermissions: true))
                    {
                        return;
                    };

                    var noteGroup = viewHolder.Edit.GetTag(Resource.Id.note).UnWrap<PropertyNotesGroupView>();
                    // Playing state comes from the shared player, so a tap while any note is
                    // playing stops that note and resets only this row's icon.
                    if (!IsVoiceNotePlaying())
                    {
                        viewHolder.Voice.SetImageResource(Resource.Drawable.movie_pause_icon);
                        // The pause icon is shown before playback begins, and the completion
                        // callback puts the play icon back.
                        PlayVoiceNote(propertyId, noteGroup.Notes.First(), () =>
                        {
                            viewHolder.Voice.SetImageResource(Resource.Drawable.movie_play_icon);
                        });
                    }
                    else
                    {
                        viewHolder.Voice.SetImageResource(Resource.Drawable.movie_play_icon);
                        StopVoiceNote();
                    }
                };
            }

            //Toggle whether the notes are public, updates the data model and then the screen
            viewHolder.IncludeInReports.CheckedChange += (sender, e) =>
            {
                var noteGroup = viewHolder.Edit.GetTag(Resource.Id.note).UnWrap<PropertyNotesGroupView>();

                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
               {
                   foreach (var note in noteGroup.Notes)
                   {
                       // Each note's flag is flipped, not set from the checkbox value, and each
                       // note is saved in turn; for a group of two public notes, unchecking makes
                       // two saves and refreshes the list after each.
                       note.IsNotePublic = !note.IsNotePublic;
                       var input = note.ToPropertyNoteInputModel();
                       var response = await DataSdk.PropertyNotes.SavePropertyNoteAsync(propertyId, input, propertyMode);
                       // The saved id is written back so later saves and deletes use the id the
                       // server returned.
                       note.NoteId = response.NoteId;

                       //If the note is now private, refresh the list
                       if (!note.IsNotePublic)
                       {
                           // The loop runs inside Task.Run, so the adapter refresh is posted to
                           // the UI thread.
                           ApplicationContext.Activity.RunOnUi(() => notifyDataSetChanged());
                       }
                   }
               }).LogExceptions(), "Updating...", "Error saving note");
            };

            //Takes the user to a detail page where they can edit the note
            viewHolder.Edit.Click += (sender, e) =>
            {
                var noteGroup = viewHolder.Edit.GetTag(Resource.Id.note).UnWrap<PropertyNotesGroupView>();
                // Photo groups open the whole group in the photo form; other types open only their
                // first note.
                if (noteGroup.NoteType == NoteType.Photo)
                {
                    NoteHelper.ViewPhotoNotes(propertyId, noteGroup.Notes, propertyMode);
                }
                else
                {
                    NoteHelper.ViewNote(propertyId, noteGroup.Notes.First(), propertyMode);
                }
            };
        }

        public static void AddNote(int propertyId, string propertyAddress, NoteType noteType, PropertyMode propertyMode, string source)
        {
            // Content type maps TextNote to Text, VoiceMemo to AudioThreeGpp and any other type to
            // MultiPartFormData; new notes start public and are binary unless they are text, and
            // no NoteId is set yet.
            var note = new PropertyNoteView(propertyId)
            {
                NoteType = noteType,
                ContentType = noteType == NoteType.TextNote ? ContentType.Text : (noteType == NoteType.VoiceMemo ? ContentType.AudioThreeGpp : ContentType.MultiPartFormData),
                PropertyId = propertyId,
                PropertyAddress = propertyAddress,
                Product = Product.FeeManager,
                IsNotePublic = true,
                IsBinary = noteType != NoteType.TextNote
            };

            NoteHelper.ViewNote(propertyId, note, propertyMode, source);
        }

        public static void ViewNote(int propertyId, PropertyNoteView note, PropertyMode propertyMode, string source = null)
        {
            var navigation = NavigationContext.Default();

            //Setup the fragment data that is passed to the next fragment
            var noteBundle = new NoteFormFragmentBundle
            {
                PropertyId = propertyId,
                Note = note,
                Source = source
            };

            // Same keys as ViewPhotoNotes, so the target form fragment reads its data the same way
            // whichever method opened it.
            navigation.Data.PutObject("zendenix:fragment_data", noteBundle);
            navigation.Data.PutEnum("zendenix:property_mode", propertyMode);

            //Call the next fragment
            switch (note.NoteType)
            {
                case NoteType.TextNote:
                    navigation.Redirect<NoteTextFormFragment>();
                    break;
                case NoteType.Photo:
                    navigation.Redirect<NotePhotoFormFragment>();
                    break;
                case NoteType.VoiceMemo:
                    navigation.Redirect<NoteVoiceFormFragment>();
                    break;
            }
        }

        /// <summary>
        /// Passes the full list plus its first note as Note; an empty list leaves Note null.
        /// </summary>
        public static void ViewPhotoNotes(int propertyId, List<PropertyNoteView> notes, PropertyMode propertyMode)
        {
            var navigation = NavigationContext.Default();

            //Setup the fragment data that is passed to the next fragment
            var noteBundle = new NoteFormFragmentBundle
            {
                PropertyId = propertyId
            };
            noteBundle.Notes.AddRange(notes);
            noteBundle.Note = notes.FirstOrDefault();

            navigation.Data.PutObject("zendenix:fragment_data", noteBundle);
            navigation.Data.PutEnum("zendenix:property_mode", propertyMode);

            //Call the next fragment
            navigation.Redirect<NotePhotoFormFragment>();
        }

        /// <summary>
        /// Nothing is deleted until the dialog's positive button is pressed; note.NoteId must have
        /// a value, because Value is read.
        /// </summary>
        public static void DeleteNote(PropertyNoteView note, Action callback)
        {
            var confirm = ApplicationContext.Activity.CustomDialogBuilder();
            var args = new NotificationArgs
            {
                TitleResourceId = Resource.String.delete_note_title,
                MessageResourceId = Resource.String.delete_note_body,
                PositiveButtonText = ApplicationContext.Activity.Resources.GetString(Resource.String.delete),
                PositiveAction = () =>
                {
                    // The delete happens first, then the refresh message, then the callback, all
                    // inside Task.Run, so the callback runs off the UI thread.
                    ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                    {
                        // Delete the note
                        await DataSdk.PropertyNotes.DeletePropertyNoteAsync(note.PropertyId, note.NoteId.Value);

                        //Update the PropertyDetails in the backstack
                        NoteHelper.UpdateFragmentHistory(note.PropertyId);

                        callback?.Invoke();
                    }).LogExceptions(), "Deleting note...", "Error deleting note");
                }
            };

            confirm.Show(args);
        }

        public static void UpdateFragmentHistory(int propertyId)
        {
            var messenger = ServiceLocator.Get<ITinyMessengerHub>();
            // Publishes a NotesChanged refresh for this property; the sender is a fresh object.
            messenger.Publish(new FragmentRefreshMessage(new object(), RefreshType.NotesChanged, propertyId));
        }

        /// <summary>
        /// Runs off the UI thread; a cached file plays at once, otherwise the recording is
        /// downloaded, cached and played, so later plays of the same note skip the download.
        /// </summary>
        public static void PlayVoiceNote(int propertyId, PropertyNoteView note, Action completed)
        {
            Task.Run(() =>
            {
                //Look for a previously download temp note
                var fileDirectory = DirectoryCatalog.Current.AudioTempDirectory;
                // The note must already have an id, since the cache name is built from
                // NoteId.Value.
                string fileName = string.Format(DefaultAudioFileName, note.NoteId.Value);
                if (ContentHelper.FileExists(fileDirectory, fileName))
                {
                    var file = ContentHelper.GetFile(fileDirectory, fileName);
                    // The completion callback clears Player before calling completed, so
                    // IsVoiceNotePlaying turns false as soon as playback ends.
                    Player = AudioHelper.PlayRecording(file, () =>
                    {
                        //Cleanup
                        Player = null;
                        completed();
                    });
                    return;
                }

                //Note hasn't been downloaded yet - get it
                var cts = new CancellationTokenSource();
                // The cancellation source is given to WaitForTask along with the download, so the
                // wait can cancel the request.
                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    var bytes = await DataSdk.PropertyNotes.GetPropertyNoteAsync(propertyId, note.NoteId.Value, null, null, cts.Token);
                    if (bytes != null)
                    {
                        //Make a new temp file with the contents of the bytes
                        ContentHelper.GetNewFileFromBytes(fileDirectory, fileName, bytes);
                        var file = ContentHelper.GetFile(fileDirectory, fileName);

                        Player = AudioHelper.PlayRecording(file, () =>
                         {
                                //Cleanup
                                Player = null;
                             completed();
                         });

                        return;
                    }

                    // A null download still calls completed so the caller can reset its play icon.
                    TaskActionsDroid.ToastError("Error downloading voice note");

                    //Cleanup
                    completed();

                }).LogExceptions(), "Retrieving note recording...", "Error downloading voice note", cancellationTokenSource: cts);
            }).LogExceptions();
        }

        public static bool IsVoiceNotePlaying()
        {
            // True only while a player exists and reports that it is playing.
            return Player != null &&
                Player.IsPlaying;
        }

        public static void StopVoiceNote()
        {
            // Stops, releases and disposes the shared player, then clears it so the next play
            // starts fresh.
            if (Player != null)
            {
                Player.Stop();
                Player.Release();
                Player.Dispose();
                Player = null;
            }
        }
    }

    /// <summary>
    /// Caches a row's control lookups; PopulateRow stores it in the view's tag through Wrap and
    /// reads it back with UnWrap.
    /// </summary>
    public class NoteViewHolder
    {
        public CachedImageView Divider { get; set; }
        public CachedImageView Source { get; set; } //Cell phone OR Paper
        public TextView UpdateDate { get; set; }
        public CustomCheckBox IncludeInReports { get; set; }
        public TextView Text { get; set; }
        public ListView Photos { get; set; }
        public CachedImageView Voice { get; set; }
        public Button Edit { get; set; }
    }
}
