/*
 * Records and plays back a voice note for a property. The visible buttons form a state machine.
 * Start, once audio and storage permissions are granted, clears any earlier audio and begins
 * recording; tapping the recording button pauses, tapping the paused button resumes, and done asks
 * whether to save or discard. Each pause stops the MediaRecorder, reads its file into
 * data.Note.NoteBinary and deletes the file, so the segments are appended in memory. A shared
 * cancellation token and voiceTimerDuration drive the elapsed-time label during both recording and
 * playback. Permission results arrive as messages and repeat the action that asked for them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Media;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class NoteVoiceFormFragment : NoteFormFragmentBase
    {
        #region Fields

        /// <summary>
        /// These codes tag permission requests; SubscribeToMessages matches
        /// PermissionsChangedMessage content against them.
        /// </summary>
        private const int RecordAudioRequestCode = 516;
        private const int WriteFileRequestCode = 517;

        /// <summary>
        /// The Visibility of these buttons encodes the current state: only the actions valid next
        /// are shown.
        /// </summary>
        private TextView startRecordingButton;
        private TextView recordingButton;
        private TextView pausedRecordingButton;
        private TextView doneRecordingButton;
        private TextView playButton;
        private TextView stopButton;
        private TextView deleteButton;

        /// <summary>
        /// Elapsed time is carried across pause and resume, because StartDurationTimer backdates
        /// its start by this amount. Stop resets it to zero.
        /// </summary>
        private TimeSpan voiceTimerDuration = TimeSpan.Zero;
        /// <summary>
        /// Set only while a segment is recording. PauseRecording clears it, and OnPause stops it if
        /// it is still set.
        /// </summary>
        private MediaRecorder voiceRecorder;
        private string voiceFilePath;
        /// <summary>
        /// Cancelling it ends the label-update loop. StartDurationTimer replaces it each time it
        /// runs.
        /// </summary>
        private CancellationTokenSource voiceTimerToken;

        #endregion
        #region Override Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.NoteVoiceFormFragment;
            analyticsView = "Voice Note Form";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // When a message carries one of this fragment's request codes, the action that asked
            // for the permission is repeated on the UI thread: recording for audio, playback for
            // storage.
            Subscriptions.Add<PermissionsChangedMessage>(m =>
            {
                switch (m.Content)
                {
                    case RecordAudioRequestCode:
                        RunOnUi(() => InitRecording());
                        break;
                    case WriteFileRequestCode:
                        RunOnUi(() => Play());
                        break;
                }
            });
        }

        #endregion
        #region Local Methods

        protected override void Initialize( Bundle savedInstanceState )
        {
            startRecordingButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_start_recording_button );
            recordingButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_recording_button );
            pausedRecordingButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_paused_recording_button );
            doneRecordingButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_done_recording_button );
            playButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_play_button );
            stopButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_stop_playing_button );
            deleteButton = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_delete_button );

            var propertyAddressTextView = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_property_address_text_view );
            var noteDateTextView = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_note_date_text_view );
            // Requires data.Note to be set before Initialize runs.
            propertyAddressTextView.Text = data.Note.PropertyAddress;
            // The label shows today's date, not a date stored on the note.
            noteDateTextView.Text = DateTime.Today.ToShortDateString();
            SetupEvents();
        }

        private void SetupEvents()
        {
            startRecordingButton.Click += ( o, e ) =>
            {
                // If CheckPermissions returns false the click stops here; the
                // RecordAudioRequestCode message handler later calls InitRecording.
                if ( !this.CheckPermissions( new[] { Android.Manifest.Permission.RecordAudio, Android.Manifest.Permission.WriteExternalStorage }, RecordAudioRequestCode, Resource.String.note_permissions_record_audio, true ) )
                    return;
                InitRecording();
            };

            // Recording to paused: shows the paused and done buttons, then stores the current
            // segment.
            recordingButton.Click += ( o, e ) =>
            {
                recordingButton.Visibility = Android.Views.ViewStates.Gone;
                pausedRecordingButton.Visibility = doneRecordingButton.Visibility = Android.Views.ViewStates.Visible;
                PauseRecording();
            };

            // Paused to recording: StartRecording creates a new MediaRecorder and file for a
            // further segment.
            pausedRecordingButton.Click += ( o, e ) =>
            {
                pausedRecordingButton.Visibility = doneRecordingButton.Visibility = Android.Views.ViewStates.Gone;
                recordingButton.Visibility = Android.Views.ViewStates.Visible;
                StartRecording();
            };

            doneRecordingButton.Click += ( o, e ) =>
            {
                // CancelOnTouchOutside is false, so the user has to choose either Save (SaveNote)
                // or Discard (Cancel).
                var notification = new NotificationArgs
                {
                    Title = "Save audio note",
                    Message = $"Save this{(Data.IsEdit ? " updated " : " ")}audio note?",
                    PositiveAction = () => { SaveNote(); },
                    PositiveButtonText = "Save",
                    NegativeButtonText = "Discard",
                    NegativeAction = () => { Cancel(); },
                    CancelOnTouchOutside = false
                };
                Activity.CustomDialogBuilder().Show( notification );
            };

            // Playback and delete exist only for notes that already have an id. IsEdit is read
            // once here, so the handlers are wired only if it is true at setup.
            if ( IsEdit )
            {
                playButton.Visibility = deleteButton.Visibility = Android.Views.ViewStates.Visible;
                playButton.Click += ( o, e ) =>
                {
                    if ( !this.CheckPermissions( Android.Manifest.Permission.WriteExternalStorage, WriteFileRequestCode, Resource.String.note_permissions_write_file, true ) )
                        return;
                    Play();
                };

                stopButton.Click += ( o, e ) => Stop();

                deleteButton.Click += ( sender, e ) =>
                {
                    // Once the delete completes, Cancel runs on the UI thread to leave the form.
                    NoteHelper.DeleteNote( data.Note, () => { RunOnUi( () => Cancel() ); } );
                };
            }
        }

        private void InitRecording()
        {
            // Hides every control except the recording button.
            startRecordingButton.Visibility = pausedRecordingButton.Visibility = playButton.Visibility = stopButton.Visibility = deleteButton.Visibility = Android.Views.ViewStates.Gone;
            recordingButton.Visibility = Android.Views.ViewStates.Visible;
            // Clearing the audio makes the first PauseRecording store its segment as-is, instead
            // of appending it to old audio.
            data.Note.NoteBinary = null;
            StartRecording();
        }

        private void StartRecording()
        {
            voiceRecorder = new MediaRecorder();
            // The file key is the note id when there is one; otherwise a new GUID for each
            // segment.
            voiceFilePath = AudioHelper.StartRecording( voiceRecorder, data.Note.NoteId.HasValue ? data.Note.NoteId.Value.ToString() : Guid.NewGuid().ToString() );
            StartDurationTimer();
        }

        private void PauseRecording( bool isCancel = false )
        {
            // Runs on a background task while the activity waits with a "Pausing recording..."
            // message, using the fragment's cts token.
            ApplicationContext.Activity.WaitForTask( TaskActionsDroid.LogExceptions( Task.Run( () =>
            {
                // The timer stops first, so voiceTimerDuration keeps the paused value for the next
                // resume.
                voiceTimerToken.Cancel();
                AudioHelper.StopRecording( voiceRecorder );
                voiceRecorder = null;
                // The segment is read into memory and its file deleted; the next segment gets a
                // fresh file.
                var bytes = File.ReadAllBytes( voiceFilePath );
                File.Delete( voiceFilePath );
                if ( data.Note.NoteBinary != null )
                {
                    // Segments after the first drop their first headerLength (6) bytes before
                    // appending. For example, a 1006-byte second file adds 1000 bytes.
                    const int headerLength = 6;
                    bytes = bytes.Skip( headerLength ).ToArray();
                    data.Note.NoteBinary.Concat(bytes);
                    data.Note.NoteBinary = data.Note.NoteBinary.Concat(bytes);
                }
                else
                    data.Note.NoteBinary = bytes;
            }, cts.Token ) ), "Pausing recording...", "Error pausing recording", null, cts, null );
        }

        private void StartDurationTimer()
        {
            var time = layoutView.FindViewById<TextView>( Resource.Id.fragment_voice_note_form_duration_text_view );
            voiceTimerToken = new CancellationTokenSource();
            // Resuming backdates the start. For example, pausing at 12 s and resuming sets
            // startDate 12 s in the past, so the label continues from 00:12:00.
            var startDate = voiceTimerDuration.Ticks == 0
                                ? DateTime.Now
                                : DateTime.Now.Subtract( voiceTimerDuration );
            // Every 50 ms, on the UI thread, recomputes the elapsed time from startDate and shows
            // minutes:seconds:hundredths. For example, 65.43 s shows as 01:05:43.
            Task.Factory.Repeat( TimeSpan.FromMilliseconds( 50 ), RunOnUiAction( () =>
            {
                voiceTimerDuration = DateTime.Now.Subtract( startDate );
                time.Text = voiceTimerDuration.ToString( @"mm\:ss\:ff" );
            } ), voiceTimerToken.Token );
        }

        private void Play()
        {
            playButton.Visibility = deleteButton.Visibility = startRecordingButton.Visibility = Android.Views.ViewStates.Gone;
            stopButton.Visibility = Android.Views.ViewStates.Visible;
            // Stop is passed as the completion callback, so the buttons return to idle when
            // playback ends.
            NoteHelper.PlayVoiceNote( data.PropertyId, data.Note, () => Stop() );
            StartDurationTimer();
        }

        private void Stop()
        {
            // Also reached as the playback-finished callback from Play.
            NoteHelper.StopVoiceNote();
            voiceTimerToken.Cancel();
            voiceTimerDuration = TimeSpan.Zero;
            stopButton.Visibility = Android.Views.ViewStates.Gone;
            playButton.Visibility = deleteButton.Visibility = startRecordingButton.Visibility = Android.Views.ViewStates.Visible;
        }

        public override void OnPause()
        {
            // Stops a recording that is still running when the fragment pauses; this segment is
            // not read into NoteBinary.
            if ( voiceRecorder != null )
                AudioHelper.StopRecording( voiceRecorder );
            // Null-conditional, because no timer exists if neither recording nor playback has
            // started.
            voiceTimerToken?.Cancel();
            base.OnPause();
        }

        protected override void UpdateActionBarView( ActionBar actionBar )
        {
            actionBar.SetCustomView( Resource.Layout.DefaultActionBarView );
            SetTitle( IsAdd ? "Add a voice note" : "Edit this voice note" );
        }

        #endregion
    }
}
