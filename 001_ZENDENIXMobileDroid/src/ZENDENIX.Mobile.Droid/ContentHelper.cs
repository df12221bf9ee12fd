/*
 * Collects file and content utilities for the app. It opens files through a FileProvider URI and a
 * chooser, and downloads an HTTP resource into the file cache directory before opening it. It also
 * lists files on disk newest first, creates directories and files, and reads content URIs into
 * memory. OpenFile and GetFileUri both build URIs with the FileSharingPermission authority, so any
 * file passed to them must lie under a path that provider exposes. Directory helpers create
 * missing directories on demand, and stream and byte readers return null instead of throwing when
 * the content isn't found.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Java.Interop;
using File = Java.IO.File;
using FileNotFoundException = Java.IO.FileNotFoundException;
using Uri = Android.Net.Uri;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    public static class ContentHelper
    {
        #region Constants
        /// <summary> The XML authority value for file provider permissions. </summary>
        public const string FileSharingPermission = "com.zendenix.mobile.droid.fileprovider";
        #endregion

        /// <summary>
        /// Used as HttpClient.Timeout for DownloadAndOpenUri, so a request is abandoned after 60
        /// seconds.
        /// </summary>
        private readonly static TimeSpan FileDownloadTimeout = new TimeSpan(0, 0, 60);
        /// <summary>
        /// Taken only by GetNewFileFromBytes, so two callers of that method never write at the same
        /// time; other writers in this class don't take it.
        /// </summary>
        private static object fileLock = new object();


        /// <summary>
        ///     Shows a list of progress actions that can be taken to open the selected file.
        /// </summary>
        /// <param name="file">The target of the view request.</param>
        /// <param name="failureMessage">An optional failure message to customize the experience.</param>
        public static void OpenFile(File file, string failureMessage = null)
        {
            // A null or missing file is silently ignored, and the user sees no message.
            if (file != null && file.Exists())
            {
                var activity = ApplicationContext.Activity;

                var intent = new Intent(Intent.ActionView);

                var uri = FileProvider.GetUriForFile(activity, FileSharingPermission, file);

                intent.SetDataAndType(uri, GetMimeTypeFromFile(file));
                intent.SetFlags(ActivityFlags.NoHistory);
                // Lets the app picked from the chooser read the FileProvider content URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);

                var chooserIntent = Intent.CreateChooser(intent, "Open File");

                // The warning is shown when TryLaunchIntent reports failure, using the caller's
                // message or a default one when it is null or empty.
                if (activity != null &&
                    !activity.TryLaunchIntent(chooserIntent))
                {
                    activity.NotificationDialogBuilder().Warning(string.IsNullOrEmpty(failureMessage) ? 
                        "No compatible viewer was found.  Unable to view file." : 
                        failureMessage);
                }

                // The File wrapper is disposed here, so a caller must not use its File object
                // after passing an existing file in.
                file.Dispose();
            }
        }
        /// <summary>
        ///     Downloads the given resource to the attachments directory
        ///     and opens an sharing/viewing activity after download has completed.
        /// </summary>
        /// <param name="uri">URI of the file to download.</param>
        /// <param name="fileName">>File name to save downloaded file as.</param>
        /// <param name="acceptValue">Accepted content type of the uri.</param>
        /// <param name="retry">
        ///     Overrides the <paramref name="fileName" /> to retry with
        ///     the last resource loaded.  Intended for use with document viewer
        ///     failures due to an empty accepted content type.
        /// </param>
        public static void DownloadAndOpenUri(Uri uri, string fileName,
            HttpAcceptValue acceptValue, bool retry = false)
        {
            // The same source goes to Task.Run and to WaitForTask, so the wait UI and the download
            // share one cancellation token.
            var cts = new CancellationTokenSource();

            async Task DownloadAttachment()
            {
                using (var client = new HttpClient { Timeout = FileDownloadTimeout })
                {
                    // The Accept header comes from acceptValue.ToString() and is added without
                    // header validation.
                    client.DefaultRequestHeaders.TryAddWithoutValidation(HttpHeader.AcceptKey, acceptValue.ToString());

                    var response = await client.GetAsync(uri.ToString());

                    if (response.IsSuccessStatusCode)
                    {
                        var output = await response.Content.ReadAsByteArrayAsync();

                        if (output != null)
                        {
                            var buffer = output;

                            // The file is written directly into the cache directory under
                            // fileName, replacing any file of that name.
                            var newFilePath = System.IO.Path.Combine(DirectoryCatalog.Current.FileCacheDirectory, fileName);

                            System.IO.File.WriteAllBytes(newFilePath, buffer);

                            using (var file = new File(newFilePath))
                                OpenFile(file, "No compatible viewer was found.");

                            return;
                        }
                    }
                    else if (response.StatusCode == 0)
                        throw new Exception("Download timeout. Please check connection and try again.");
                    else if (HttpResponseProcessor.CanRetryDownload(response, uri, acceptValue, retry))
                    {
                        // The retry uses the name stored in DocumentReaderFragment.LastResource
                        // instead of fileName; only the file name of this File is used.
                        File externalFile = new File(System.IO.Path.Combine(DirectoryCatalog.Current.FileCacheDirectory, DocumentReaderFragment.LastResource));

                        // The nested call passes retry as true and starts its own task and wait
                        // UI; CanRetryDownload receives that flag on the next failure.
                        DownloadAndOpenUri(uri, externalFile.Name, acceptValue, true);
                        return;
                    }

                    // Reached for failures that aren't retried, and also for a successful response
                    // whose body came back null.
                    HttpResponseProcessor.CheckResponse(response);
                }
            }

            // The download runs as a thread-pool task; WaitForTask is given the progress text, the
            // error title and the token source.
            ActivityExtensions.WaitForTask(ApplicationContext.Activity, Task.Run(DownloadAttachment, cts.Token).LogExceptions(),
                "Downloading file...", "Error downloading file", cancellationTokenSource: cts);
        }

        private static string GetMimeTypeFromFile(File file)
        {
            if (file == null)
                return null;

            var filePath = file.Extension();
            // MimeTypeMap returns null when it has no mapping, so the intent type can be null for
            // an unknown extension.
            var fileExt = MimeTypeMap.Singleton.GetMimeTypeFromExtension(filePath);

            return fileExt;
        }

        private static string GetExtensionFromMediaType(string mimeType)
        {
            // Returns null when MimeTypeMap knows no extension for the given type.
            var extension = MimeTypeMap.Singleton.GetExtensionFromMimeType(mimeType);

            return extension;
        }

        public static List<string> GetImageFilesInPath(string directoryPath)
        {
            // Only .jpg and .png are matched, case-insensitively on the file name; for example,
            // .jpeg and .gif files are left out.
            return GetFilesInPath(directoryPath, new[] { ".jpg", ".png" });
        }

        public static List<string> GetFilesInPath(string directoryPath, string[] searchExtensions = null)
        {
            var directory = new File(directoryPath);

            // A missing directory yields an empty list rather than an exception.
            if (!directory.Exists())
                return new List<string>();

            // Files from the whole tree are sorted by last-modified time, newest first, and
            // returned as absolute paths.
            return
                GetJavaFilesInPath(directory, searchExtensions)
                     .OrderByDescending(f => f.LastModified())
                     .Select(f => f.AbsolutePath).ToList();
        }

        private static List<File> GetJavaFilesInPath(File dir, string[] searchExtensions = null)
        {
            List<File> result = new List<File>();

            // Every subdirectory is searched, hidden ones included, because the filter applies
            // only to the entries collected from this directory. For root/a/x.jpg and root/y.jpg,
            // x.jpg is added before y.jpg, before the sort.
            dir.ListFiles().Where(d => d.IsDirectory).ToList()
                .ForEach(d => result.AddRange(GetJavaFilesInPath(d, searchExtensions)));

            FileListFilter searchFilter = new FileListFilter { SearchExtensions = searchExtensions };

            var filesInDir = dir.ListFiles(searchFilter);

            result.AddRange(filesInDir);

            return result;
        }

        public static File GetDirectory(string directoryName)
        {
            var root = new File(directoryName);

            // Mkdirs also creates missing parent directories, and its result isn't checked.
            if (!root.Exists())
                root.Mkdirs();
            return root;
        }

        public static string GetNewFilePath(string directoryName, string fileName)
        {
            // Only the directory is created; the file itself is not, and only the combined path is
            // returned.
            return System.IO.Path.Combine(GetDirectory(directoryName).Path, fileName);
        }

        public static File GetNewFileFromBytes(string directoryName, string fileName, byte[] bytes)
        {
            var dir = GetDirectory(directoryName);
            var path = System.IO.Path.Combine(dir.Path, fileName);
            // The write replaces any existing file at the path.
            lock (fileLock)
            {
                System.IO.File.WriteAllBytes(path, bytes);
                return new File(dir, fileName);
            }
        }

        public static bool FileExists(string directoryName, string fileName)
        {
            // Also creates the directory when it is missing, as a side effect of GetDirectory.
            var file = GetFile(directoryName, fileName);
            return file.Exists();
        }

        public static File GetFile(string directoryName, string fileName)
        {
            var directory = GetDirectory(directoryName);
            return new File(directory, fileName);
        }

        public static File GetFile(string path)
        {
            return new File(path);
        }

        public static List<string> GetImageDirectoryFilePaths()
        {
            var directories = new List<string>()
            {
                DirectoryCatalog.Current.DcimDirectory,
                DirectoryCatalog.Current.ImageDirectory,
            };

            // External SD card location
            var sdCardDirectory = GetExternalSdCardDirectory("DCIM/");

            if (sdCardDirectory != null)
                directories.Add(sdCardDirectory.Path);

            // A directory that doesn't exist contributes no paths, so the result may be empty.
            return directories.SelectMany(directory => GetImageFilesInPath(directory)).ToList();
        }
        /// <summary>
        /// Probes three fixed mount points in order; the first that exists wins, and null is
        /// returned when none does.
        /// </summary>
        private static File GetExternalSdCardDirectory(string subDirectory = "")
        {
            // External SD card location
            var sdCardDirectory = new File("/mnt/external_sd/" + subDirectory);

            if (sdCardDirectory.Exists())
                return sdCardDirectory;

            sdCardDirectory = new File("/mnt/extSdCard/" + subDirectory);

            if (sdCardDirectory.Exists())
                return sdCardDirectory;

            sdCardDirectory = new File("/storage/extSdCard/" + subDirectory);

            if (sdCardDirectory.Exists())
                return sdCardDirectory;

            return null;
        }

        /// <summary>
        /// Copies the content behind the given URI into a seekable memory stream.
        /// </summary>
        public static MemoryStream GetStream(Uri contentUri)
        {
            try
            {
                using (var originalStream = ApplicationContext.Activity.ContentResolver.OpenInputStream(contentUri))
                {
                    // The stream isn't disposed here, so the caller owns it and must dispose it.
                    var mStream = new MemoryStream();

                    originalStream.CopyTo(mStream);

                    // Rewound so the caller reads from the start instead of from the end left by
                    // CopyTo.
                    mStream.Seek(0, SeekOrigin.Begin);

                    return mStream;
                }
            }
            catch (FileNotFoundException)
            {
                // Content that can't be opened yields null, so callers must check for it.
                return null;
            }
        }

        public static byte[] GetBytes(Uri contentUri)
        {
            try
            {
                var activity = ApplicationContext.Activity;

                // Without a current activity there is no ContentResolver to use, so the method
                // returns null.
                if (activity != null)
                {
                    using (var originalStream = activity.ContentResolver.OpenInputStream(contentUri))
                    {
                        using (var mStream = new MemoryStream())
                        {
                            originalStream.CopyTo(mStream);

                            return mStream.ToArray();
                        }
                    }
                }

                return null;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        public static byte[] GetBytes(string filePath)
        {
            // Goes through a FileProvider URI, so the path must lie under a directory the provider
            // exposes.
            return GetBytes(GetFileUri(filePath));
        }

        public static File CreateTempFile(string prefix, string suffix, string directory)
        {
            // Creates an empty file with a unique name made from prefix and suffix in the given
            // directory.
            return File.CreateTempFile(prefix, suffix, new File(directory));
        }

        public static Uri GetFileUri(File file)
        {
            return FileProvider.GetUriForFile(ApplicationContext.Activity, FileSharingPermission, file);
        }

        public static Uri GetFileUri(string filePath)
        {
            return GetFileUri(new File(filePath));
        }

        public static bool ResourceExists(int resourceId)
        {
            try
            {
                // GetResourceName throws NotFoundException for an id that doesn't exist, which is
                // caught below.
                var resourceFullName = Android.App.Application.Context.Resources.GetResourceName(resourceId);

                if (string.IsNullOrEmpty(resourceFullName))
                    return false;
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return false;
            }

            return true;
        }

        public static void Delete(string filePath)
        {
            try
            {
                // File.Delete does nothing for a missing file, and only an access-denied error is
                // swallowed; other IO errors still propagate.
                System.IO.File.Delete(filePath);
            }
            catch (UnauthorizedAccessException)
            { }
        }
    }
    /// <summary>
    /// Filename filter used by GetJavaFilesInPath to pick entries of one directory by extension.
    /// </summary>
    internal class FileListFilter : Java.Lang.Object, Java.IO.IFilenameFilter
    {
        public string[] SearchExtensions { get; set; }

        public bool Accept(File dir, string filename)
        {
            // Names containing .thumbnails, and hidden names starting with a dot, are rejected
            // before any extension check.
            if (filename.Contains(".thumbnails") ||
                filename.StartsWith("."))
                return false;

            // A null or empty extension list accepts every remaining name, including subdirectory
            // names.
            if (SearchExtensions == null || !SearchExtensions.Any())
                return true;

            // Only the file name is lower-cased, so extensions must be given in lower case:
            // "IMG.JPG" matches ".jpg", but a ".JPG" entry would match nothing.
            return SearchExtensions.Any(e => filename.ToLowerInvariant().EndsWith(e));
        }
    }
}
