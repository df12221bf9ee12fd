// Stand-in for Android.Media.MediaRecorder (Mono.Android): the stand-in device has no microphone signal,
// so a recording is a file holding its container header and, for AMR, one silent (no-data) frame per 20 ms recorded.
using System.IO;

namespace Android.Media
{
    public enum AudioSource
    {
        Default = 0,
        Mic = 1,
    }

    public enum OutputFormat
    {
        Default = 0,
        ThreeGpp = 1,
        Mpeg4 = 2,
        AmrNb = 3,
        AmrWb = 4,
    }

    public enum AudioEncoder
    {
        Default = 0,
        AmrNb = 1,
        AmrWb = 2,
        Aac = 3,
    }

    public partial class MediaRecorder : Java.Lang.Object
    {
        private enum State { Initial, Configured, Prepared, Recording, Released }

        private State state = State.Initial;
        private string outputFile;
        private OutputFormat format;

        public MediaRecorder() { }

        public void SetAudioSource(AudioSource audioSource)
        {
            Check(state == State.Initial || state == State.Configured, "setAudioSource");
            state = State.Configured;
        }

        public void SetOutputFormat(OutputFormat outputFormat)
        {
            Check(state == State.Configured, "setOutputFormat");
            format = outputFormat;
        }

        public void SetAudioEncoder(AudioEncoder audioEncoder)
        {
            // The encoder argument is ignored, so the file holds only what the output format
            // picks. Android encodes the recorded sound with the chosen encoder.
            Check(state == State.Configured, "setAudioEncoder");
        }

        public void SetOutputFile(string path)
        {
            Check(state == State.Configured, "setOutputFile");
            outputFile = path;
        }

        public void Prepare()
        {
            Check(state == State.Configured && outputFile != null, "prepare");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outputFile)));
            File.WriteAllBytes(outputFile, Header(format));
            state = State.Prepared;
        }

        private System.DateTime started;

        public void Start()
        {
            Check(state == State.Prepared, "start");
            state = State.Recording;
            started = System.DateTime.UtcNow;
        }

        public void Stop()
        {
            Check(state == State.Recording, "stop");
            state = State.Initial;
            if (format == OutputFormat.AmrNb || format == OutputFormat.AmrWb)
            {
                // AMR frame header of frame type 15 (NO_DATA): one byte a frame, a frame every 20 ms.
                int frames = System.Math.Max(1, (int)((System.DateTime.UtcNow - started).TotalMilliseconds / 20));
                byte[] silence = new byte[frames];
                System.Array.Fill(silence, (byte)0x7C);
                using (FileStream file = new FileStream(outputFile, FileMode.Append))
                {
                    file.Write(silence, 0, silence.Length);
                }
            }
        }

        public void Reset()
        {
            state = State.Initial;
            outputFile = null;
        }

        public void Release()
        {
            state = State.Released;
        }

        private static byte[] Header(OutputFormat format)
        {
            switch (format)
            {
                case OutputFormat.AmrNb:
                    return System.Text.Encoding.ASCII.GetBytes("#!AMR\n");
                case OutputFormat.AmrWb:
                    return System.Text.Encoding.ASCII.GetBytes("#!AMR-WB\n");
                default:
                    // Formats other than AMR get no header, and Stop adds no frames to them, so
                    // their file stays empty. Android writes a full container of recorded audio.
                    return new byte[0];
            }
        }

        private static void Check(bool allowed, string call)
        {
            if (!allowed)
            {
                throw new Java.Lang.IllegalStateException(call + " called in an invalid state");
            }
        }
    }
}
