using System;
using Android.OS;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// Facilitates getting the locations on the device's storage that can be used to store data or cache data. Locations conform to the guidelines for using the internal storage: http://developer.android.com/training/basics/data-storage/files.html
	/// </summary>
	public class DirectoryCatalog
	{
		/// <summary>
		/// Private so Current is the only instance; the cache root is resolved once here and reused
		/// by every cache folder getter.
		/// </summary>
		private DirectoryCatalog()
		{
			InitCacheRoot();
		}

		private void InitCacheRoot ()
		{
			CacheRootDirectory = System.Environment.GetFolderPath (System.Environment.SpecialFolder.LocalApplicationData);
		}

		private string CacheRootDirectory { get; set; }

		/// <summary>
		/// Gets the data cache directory.
		/// </summary>
		/// <value>The data cache directory.</value>
		public string DataCacheDirectory 
		{
			// Each read re-checks the disk and creates the folder if missing, so repeated reads
			// cost a file-system call.
			get 
			{
				var dir = System.IO.Path.Combine (CacheRootDirectory, "data-cache"); 
				EnsureFolder (dir);
				return dir;
			}
		}

		public string PrivateShareFileDirectory
		{
			get 
			{
				// Sits under the Android context cache directory, not under CacheRootDirectory
				// like the other cache folders.
				var dir = System.IO.Path.Combine (Android.App.Application.Context.CacheDir.Path, "shared-cache"); 
				EnsureFolder (dir);
				return dir;
			}
		}

		/// <summary>
		/// Gets the image temporary directory.
		/// </summary>
		/// <value>The image temporary directory.</value>
		public string ImageTempDirectory 
		{
			get 
			{
				var dir = System.IO.Path.Combine (CacheRootDirectory, "image-cache"); 
				EnsureFolder (dir);
				return dir;
			}
		}

		/// <summary>
		/// Gets the audio temporary directory.
		/// </summary>
		/// <value>The audio temporary directory.</value>
		public string AudioTempDirectory 
		{
			get 
			{
				var dir = System.IO.Path.Combine (CacheRootDirectory, "audio-cache"); 
				EnsureFolder (dir);
				return dir;
			}
		}

		/// <summary>
		/// Gets the misc file cache directory.
		/// </summary>
		/// <value>The file cache directory.</value>
		public string FileCacheDirectory 
		{
			get 
			{
				var dir = System.IO.Path.Combine (CacheRootDirectory, "file-cache"); 
				EnsureFolder (dir);
				return dir;
			}
		}

		private string downloadDirectory = string.Empty;

		/// <summary>
		/// Gets the directory for download files.
		/// </summary>
		/// <value>The download directory.</value>
		public string DownloadDirectory 
		{
			get 
			{
				// Cached after the first non-empty result; an empty result is looked up again on
				// the next read.
				if (string.IsNullOrEmpty (downloadDirectory))
				{
					downloadDirectory = GetExternalDirectory (Android.OS.Environment.DirectoryDownloads);
				}
				return downloadDirectory;
			}
		}

		private string imageDirectory = string.Empty;

		/// <summary>
		/// Gets the image directory.
		/// </summary>
		/// <value>The image directory.</value>
		public string ImageDirectory 
		{
			get 
			{
				if (string.IsNullOrEmpty (imageDirectory)) 
				{
					imageDirectory = GetExternalDirectory (Android.OS.Environment.DirectoryPictures);
				}
				return imageDirectory;
			}
		}

		private string dcimDirectory = string.Empty;

		/// <summary>
		/// Gets the camera image directory.
		/// </summary>
		/// <value>The camera image directory.</value>
		public string DcimDirectory 
		{
			get 
			{
				if (string.IsNullOrEmpty (dcimDirectory)) 
				{
					dcimDirectory = GetExternalDirectory (Android.OS.Environment.DirectoryDcim);
				}
				return dcimDirectory;
			}
		}

		/// <summary>
		/// Built by the static initializer when the type is first used.
		/// </summary>
		private static DirectoryCatalog current = new DirectoryCatalog ();

		/// <summary>
		/// Gets the current catalog.
		/// </summary>
		/// <value>The current.</value>
		public static DirectoryCatalog Current
		{
			get { return current; }
		}

		private string GetExternalDirectory (string type)
		{
			return System.Environment.GetFolderPath (System.Environment.SpecialFolder.LocalApplicationData);
		}

		/// <summary>
		/// Returns true only when the folder was missing and Mkdirs was called; false when it
		/// already existed or an exception was passed to TaskActionsDroid.ProcessError.
		/// </summary>
		private bool EnsureFolder (string path)
		{
			try
			{
				var dir = new Java.IO.File (path);
	
				if (!dir.Exists ())
				{
					dir.Mkdirs ();
					return true;
				} 
			}
			catch (Exception ex)
			{
				TaskActionsDroid.ProcessError (ex);
			}

			return false;
		}
	}
}
