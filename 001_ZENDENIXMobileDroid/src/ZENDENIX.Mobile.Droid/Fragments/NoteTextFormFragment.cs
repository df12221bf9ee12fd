/*
 * Edits one text note. The text box is filled from data.Note and a voice button can dictate into
 * it. Save copies the text back into data.Note.NoteText before the base SaveNote runs, and Delete
 * removes the note through NoteHelper and then leaves the form.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{ 
    public class NoteTextFormFragment : NoteFormFragmentBase
    {
        VoiceRecordingBuilder voiceRecordingBuilder;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.fragment_note_text_form;
            analyticsView = $"Text Note Form";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            // The builder ties the voice button to the edit text using request code 1111, whose
            // result OnActivityResult forwards to HandleVoiceCommandResult.
            voiceRecordingBuilder = new VoiceRecordingBuilder(layoutView, Resource.Id.notetext_textEditText, Resource.Id.notetext_voicerecord, 1111, "Speak your text note");
            voiceRecordingBuilder.Initialize();

            SetupEvents();
            
            // Delete is offered only when editing an existing note.
            layoutView.FindViewById<Button>(Resource.Id.notetext_deleteButton).Visibility = IsEdit ? ViewStates.Visible : ViewStates.Gone;

            var editText = layoutView.FindViewById<EditText>(Resource.Id.notetext_textEditText);
            // A null note text shows as an empty box.
            editText.Text = data.Note.NoteText ?? string.Empty;

            editText.ShowKeyboard(Activity);
        }

        void SetupEvents()
        {
            layoutView.FindViewById<Button>(Resource.Id.notetext_saveButton).Click += (sender, e) =>
            {
                Save();
            };

            layoutView.FindViewById<Button>(Resource.Id.notetext_cancelButton).Click += Cancel;

            layoutView.FindViewById<Button>(Resource.Id.notetext_deleteButton).Click += (sender, e) =>
            {
                NoteHelper.DeleteNote(data.Note, () =>
                {
                    // The delete callback posts Cancel to the UI thread before leaving the form.
                    Activity.RunOnUi(() =>
                    {
                        Cancel();
                    });
                });
            };
        }

        void Save()
        {
            // Text is copied into the model only here, so typing alone leaves data.Note unchanged
            // until Save.
            data.Note.NoteText = layoutView.FindViewById<TextView>(Resource.Id.notetext_textEditText).Text;
            SaveNote();
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            voiceRecordingBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.control_actionbar_text);

            SetTitle(IsAdd ? "Add a text note" : "Edit this note");
        }
    }
}
