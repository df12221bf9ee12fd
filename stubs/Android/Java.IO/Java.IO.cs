// Stand-in for Java.IO (Mono.Android): File over the local file system, and the IO exceptions.
using System.Collections.Generic;

namespace Java.IO
{
    public partial interface ISerializable : Android.Runtime.IJavaObject
    {
    }

    public partial interface IFilenameFilter : Android.Runtime.IJavaObject
    {
        bool Accept(File dir, string name);
    }

    public partial class File : Java.Lang.Object, ISerializable
    {
        public File(string pathname)
        {
            Path = pathname ?? string.Empty;
        }

        public File(string parent, string child) : this(parent == null ? child : System.IO.Path.Combine(parent, child)) { }

        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath => AbsolutePath;
        public File AbsoluteFile => new File(AbsolutePath);
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/', '\\'));
        /// <summary>
        /// This is taken from the absolute path, so "a.txt" gives the current folder here, while
        /// Java's getParent gives null.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => IsFile || IsDirectory;
        public long Length() => IsFile ? new System.IO.FileInfo(Path).Length : 0L;
        public long LastModified() => Exists() ? new System.DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0L;

        public bool Mkdirs()
        {
            if (IsDirectory)
            {
                return false;
            }
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>
        /// Missing parent folders are created here too, while Java's mkdir creates only the last
        /// folder and returns false when a parent is missing.
        /// </summary>
        public bool Mkdir() => Mkdirs();

        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            System.IO.File.WriteAllBytes(Path, new byte[0]);
            return true;
        }

        public bool Delete()
        {
            if (IsFile)
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (IsDirectory)
            {
                // A folder that still holds entries makes Directory.Delete throw here, while
                // Java's delete just returns false.
                System.IO.Directory.Delete(Path);
                return true;
            }
            return false;
        }

        public File[] ListFiles() => ListFiles(null);

        public File[] ListFiles(IFilenameFilter filter)
        {
            if (!IsDirectory)
            {
                return null;
            }
            List<File> files = new List<File>();
            foreach (string entry in System.IO.Directory.EnumerateFileSystemEntries(Path))
            {
                string name = System.IO.Path.GetFileName(entry);
                if (filter == null || filter.Accept(this, name))
                {
                    files.Add(new File(entry));
                }
            }
            return files.ToArray();
        }

        /// <summary>
        /// The prefix is not checked here, while Java throws IllegalArgumentException for a prefix
        /// shorter than three characters.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            string folder = directory?.Path ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(folder);
            string path = System.IO.Path.Combine(folder, prefix + System.Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, new byte[0]);
            return new File(path);
        }

        public static File CreateTempFile(string prefix, string suffix) => CreateTempFile(prefix, suffix, null);

        public override string ToString() => Path;
        public override bool Equals(object obj) => obj is File other && other.Path == Path;
        public override int GetHashCode() => Path.GetHashCode();
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception cause) : base(message, cause) { }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }

    public partial class InterruptedIOException : IOException
    {
        public InterruptedIOException() { }
        public InterruptedIOException(string message) : base(message) { }
    }
}
