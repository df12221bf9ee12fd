/*
 * Sends handled exceptions to App Center Crashes and keeps crash context on disk for the next
 * crash report. LogInternal tracks each exception along with the user, device, screen and
 * navigation properties built by GetProperties. SaveCrashData writes the same properties as JSON,
 * plus a screenshot, into the file cache directory. GetErrorAttachmentLogs later turns both files
 * into attachments and deletes each file it attaches, so it is sent only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Droid.Fragments;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid 
{
    public class AppCenterLoggingSink : LoggingSinkBase 
    {
        const string CUSTOM_PROPERTIES_FILE_NAME = "custom-properties.json";
        const string SCREENSHOT_FILE_NAME = "screenshot.jpeg";

        protected override bool LogInternal(LogMessage message)
        {
            // Messages without an exception, and canceled tasks, are never sent to App Center.
            if (message.Exception == null || message.Exception is TaskCanceledException) 
            {
                return false;
            }

            var customProperties = GetProperties ();
            Crashes.TrackError (message.Exception, customProperties);

            return false;
        }

		public static Dictionary<string, string> GetProperties()
		{ 
			var navigationHistory = NavigationHelper.History;
            // Caps the history at 125 characters, so a 300-character history keeps only its first
            // 125.
            if (navigationHistory.Length > 125) 
			{
                navigationHistory = navigationHistory.Substring(0, 125);
            }

			var customProperties = new Dictionary<string, string>();
            // Signed-out users are reported as Anonymous.
            customProperties.Add ("username", AuthContext.EmailAddress ?? "Anonymous");
            customProperties.Add ("environment", Program.Settings.BuildEnvironment.ToString());
            customProperties.Add ("version", PackageHelper.VersionCode.ToString());
            customProperties.Add ("device name", DeviceHelper.DeviceName);
            customProperties.Add ("operating system", "{0} ({1})".WithFormat(DeviceHelper.OSVersion, DeviceHelper.OSFlavor));
            customProperties.Add ("screen is tablet?", ScreenHelper.IsTablet.ToString());
            customProperties.Add ("screen is large?", ScreenHelper.IsLarge.ToString());
            customProperties.Add ("screen is xlarge?", ScreenHelper.IsXLarge.ToString());
            customProperties.Add ("screen orientation", ScreenHelper.IsPortrait ? "Portrait" : "Landscape");
            customProperties.Add ("navigation", navigationHistory);

			return customProperties;
		}

		/// <summary>
		/// Cleared by the first failure in SaveCrashData, after which every later call returns at
		/// once for the rest of the process's life.
		/// </summary>
		private static bool saveCrashData = true;

		/// <summary>Serializes and stores custom crash data for submission to AppCenter.</summary>
		/// <param name="layoutView">The on-screen view in the UI, that should be included in the app crash screenshot</param>
		public static void SaveCrashData(View layoutView = null)
		{
			if (!saveCrashData)
			{
				return;
			}

			try
			{
				var customProps = Newtonsoft.Json.JsonConvert.SerializeObject (GetProperties());
				File.WriteAllText (CustomPropertiesFilePath, customProps);

				// The old screenshot is deleted first, so a capture that throws cannot leave a
				// stale image behind to be attached.
				if (File.Exists (ScreenShotFilePath))
				{
					File.Delete(ScreenShotFilePath);
				}
                
				// A null screenshot is written as an empty file, which GetErrorAttachmentLogs
				// skips.
				var screenshot = ScreenHelper.TakeScreenshot(layoutView) ?? new byte[] { };
				ContentHelper.GetNewFileFromBytes(DirectoryCatalog.Current.FileCacheDirectory, SCREENSHOT_FILE_NAME, screenshot);
			}
			catch (Exception)
			{
				saveCrashData = false;
			}
        }

        /// <summary>
        /// Both paths point into the same file cache directory that SaveCrashData writes to.
        /// </summary>
        static string CustomPropertiesFilePath
        {
            get
            {
                return DirectoryCatalog.Current.FileCacheDirectory + "/" + CUSTOM_PROPERTIES_FILE_NAME;
            }
        }

        static string ScreenShotFilePath
        {
            get
            {
                return DirectoryCatalog.Current.FileCacheDirectory + "/" + SCREENSHOT_FILE_NAME;
            }
        }

		/// <summary>Obtains the custom error attachments as a list of Microsoft.AppCenter.Crashes.ErrorAttachmentLog objects.</summary>
		/// <returns>List of ErrorAttachmentLog.</returns>
		public static List<ErrorAttachmentLog> GetErrorAttachmentLogs()
		{
			List<ErrorAttachmentLog> errorAttachmentLogs = new List<ErrorAttachmentLog>();

			var image = (File.Exists(ScreenShotFilePath)) ? ContentHelper.GetBytes(ScreenShotFilePath) : null;
			// An empty screenshot file is neither attached nor deleted here.
			if (image != null && image.Any())
			{
				errorAttachmentLogs.Add(ErrorAttachmentLog.AttachmentWithBinary(image, SCREENSHOT_FILE_NAME, "image/jpeg"));
				// Each file is deleted right after it is attached, so it does not travel with a
				// later crash as well.
				ContentHelper.Delete (ScreenShotFilePath);
			}

			if (File.Exists(CustomPropertiesFilePath))
			{
				var props = File.ReadAllText (CustomPropertiesFilePath);
				errorAttachmentLogs.Add(ErrorAttachmentLog.AttachmentWithText(props, CUSTOM_PROPERTIES_FILE_NAME));
				ContentHelper.Delete (CustomPropertiesFilePath);
			}

			return errorAttachmentLogs;
		}
    }
}
