// Stand-in for Java.Util, Java.Util.Zip, Java.Util.Concurrent, Java.Text and Java.Interop (Mono.Android).
using System;

namespace Java.Util
{
    public sealed partial class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        public Locale(string language) : this(language, string.Empty) { }

        public Locale(string language, string country)
        {
            // The codes are kept as given, while Java lowercases the language and uppercases the
            // country, so ("EN", "us") prints en_US there but EN_us here.
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        /// <summary>
        /// This is always en_US here, while Java's Locale.getDefault follows the device's language
        /// setting.
        /// </summary>
        public static Locale Default => new Locale("en", "US");
        public static Locale Us => new Locale("en", "US");

        public string Language { get; }
        public string Country { get; }

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}

namespace Java.Util.Zip
{
    // Reads entries of a zip archive (the app reads the APK's build time through it).
    public partial class ZipFile : Java.Lang.Object
    {
        private readonly System.IO.Compression.ZipArchive archive;

        public ZipFile(string name)
        {
            try
            {
                archive = System.IO.Compression.ZipFile.OpenRead(name);
            }
            catch (Exception e)
            {
                throw new Java.IO.IOException(e.Message, e);
            }
        }

        /// <summary>
        /// This is always null here, while Java's ZipFile.getName returns the path the archive was
        /// opened with.
        /// </summary>
        public string Name => null;

        public ZipEntry GetEntry(string name)
        {
            System.IO.Compression.ZipArchiveEntry entry = archive.GetEntry(name);
            return entry == null ? null : new ZipEntry(entry.FullName, entry.LastWriteTime.ToUnixTimeMilliseconds(), entry.Length);
        }

        public void Close()
        {
            archive.Dispose();
        }
    }

    public partial class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name) : this(name, -1, -1) { }

        internal ZipEntry(string name, long time, long size)
        {
            Name = name;
            Time = time;
            Size = size;
        }

        public string Name { get; }
        public long Time { get; set; }
        public long Size { get; set; }
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit
    {
        Nanoseconds,
        Microseconds,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days
    }
}

namespace Java.Text
{
    // The app imports the namespace without using a member of it.
    public partial class Normalizer : Java.Lang.Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed partial class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }
}
