/*
 * Records voice notes and plays sounds with Android media classes. StartRecording sets up a
 * caller-supplied MediaRecorder to write AMR narrowband microphone audio into a new file in the
 * audio temp directory, and returns that file's path. StopRecording then stops and releases the
 * same recorder, which can't be used again. Both playback methods share one helper that starts a
 * player and releases it once playback completes.
 */
using Android.Media;
using Java.IO;
using ZENDENIX.Mobile.Droid.Activities;
using System;

namespace ZENDENIX.Mobile.Droid
{
    public static class AudioHelper
    {
        public static string StartRecording(MediaRecorder recorder, string id)
        {
            var dest = ContentHelper.GetNewFilePath(DirectoryCatalog.Current.AudioTempDirectory, $"notes-voice-{id}.3gpp");

            // MediaRecorder needs the source, format, encoder and output file set in this order,
            // and Prepare called before Start; otherwise it throws.
            recorder.SetAudioSource(AudioSource.Mic);
            recorder.SetOutputFormat(OutputFormat.AmrNb);
            recorder.SetAudioEncoder(AudioEncoder.AmrNb);
            recorder.SetOutputFile(dest);
            recorder.Prepare();

            recorder.Start();

            return dest;
        }

        public static void StopRecording(MediaRecorder recorder)
        {
            try
            {
                recorder.Stop();
            }
            finally
            {
                // These calls run even when Stop throws, so the native recorder is freed either
                // way.
                recorder.Reset();
                recorder.Release();
                recorder.Dispose();
            }
        }

        public static MediaPlayer PlayResource(int resourceId, Action completed)
        {
            return PlayAndSelfRelease(MediaPlayer.Create(ApplicationContext.Activity, resourceId), completed);
        }

        public static MediaPlayer PlayRecording(File file, Action completed)
        {
            var uri = ContentHelper.GetFileUri(file);

            return PlayAndSelfRelease(MediaPlayer.Create(ApplicationContext.Activity, uri), completed);
        }

        private static MediaPlayer PlayAndSelfRelease(MediaPlayer player, Action completed)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                player.Completion += (sender, e) =>
                {
                    // The completed callback runs before the player is released, so it must not
                    // use the returned player afterwards.
                    completed?.Invoke();
                    player.Release();
                    player.Dispose();
                    player = null;
                };
            });

            player.Start();

            return player;
        }
    }
}
