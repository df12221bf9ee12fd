/*
 * Adds speech input to an EditText. A click on the toggle image launches the platform speech
 * recognizer from the current fragment, and when the result returns, the recognized phrase is
 * written into the field. Views are looked up once in the constructor, and Initialize must be
 * called to attach the click handler. The result reaches the current fragment, which has to pass
 * it on to HandleVoiceCommandResult; that method matches it by request code.
 */
#region Using Directives
using System.Linq;
using Android.App;
using Android.Content;
using Android.Speech;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using Java.Lang;

using Java.Util;
#endregion

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class VoiceRecordingBuilder
	{
		#region Private member variables
		/// <summary>
		/// Ties a recognizer result back to this builder and defaults to 1111. Another request with
		/// the same code from the host fragment would also be handled here.
		/// </summary>
		private int VOICE_COMMAND_REQUEST_CODE;
		private View layoutView;
		private EditText editText;
		private CachedImageView voiceToggle;
		private bool isRecordingVoice;

		private string voiceCommandMessage;
		#endregion

		#region Constructors

		public VoiceRecordingBuilder(View layoutView, int editTextResourceId = Resource.Id.edittext, int voiceToggleResourceId = Resource.Id.voiceSearchToggle, int voiceCommandRequestCode = 1111, string voiceCommandMessage = "Speak address to search")
		{
			this.layoutView = layoutView;
			this.editText = layoutView.FindViewById<EditText>(editTextResourceId);
			this.voiceToggle = layoutView.FindViewById<CachedImageView>(voiceToggleResourceId);

			this.VOICE_COMMAND_REQUEST_CODE = voiceCommandRequestCode;
			this.voiceCommandMessage = voiceCommandMessage;
		}
		#endregion

		#region Public Methods
		public void Initialize()
		{
			this.SetupEvents();
		}

		private void SetupEvents()
		{
			this.voiceToggle.Click += (sender, e) =>
			{
				ToggleVoiceCommand();
			};
		}
		#endregion

		#region Private Methods

		private void ToggleVoiceCommand()
		{
			// The flag flips on each click, so a click while it is already set only clears it and
			// launches nothing; a matching result also clears it.
			this.isRecordingVoice =! this.isRecordingVoice;

			if (isRecordingVoice)
			{
				var voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
				voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
				voiceIntent.PutExtra(RecognizerIntent.ExtraPrompt, this.voiceCommandMessage);
				// The recognizer waits for 1.5 seconds of silence before ending, takes at least 15
				// seconds of input, and returns a single match.
				voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
				voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
				voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
				voiceIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
				voiceIntent.PutExtra(RecognizerIntent.ExtraLanguage, Locale.Default);

				NavigationHelper.CurrentFragment.StartActivityForResult(voiceIntent, VOICE_COMMAND_REQUEST_CODE);

				ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Speech To Text Enabled"), true);
			}
		}

		public void HandleVoiceCommandResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == VOICE_COMMAND_REQUEST_CODE)
			{
				this.isRecordingVoice = false;

				if (resultCode == Result.Ok)
				{
					var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
					// Only the first match is copied, and it replaces any text already in the
					// field.
					if (matches.Count > 0)
					{
						this.editText.Text = matches.First();
					}
				}
			}
		}
		#endregion

	}

}
