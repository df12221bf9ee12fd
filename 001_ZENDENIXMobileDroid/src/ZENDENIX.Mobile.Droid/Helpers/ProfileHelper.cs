/*
 * Writes the user's profile as a vCard file in the private share directory, then offers it to
 * other apps through a share chooser. CreateVcf and ShareVcf use the same fixed file name, so
 * CreateVcf has to succeed first for ShareVcf to send current data. ShareVcf does not check that
 * the file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;


using AndroidX.Core.Content;
using AndroidX.Core.App;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class ProfileHelper
    {
        #region Constants

        public static readonly string CONTACT_INFO_FILE_KEY = "contact-info.vcf";
        public static readonly string VCF_MIME_TYPE = "text/x-vcard";

        #endregion

        #region Methods

        /// <summary>
        /// Builds the vCard from the profile. The headshot is embedded only when its drawable is a
        /// bitmap drawable with a bitmap, and it is compressed as JPEG at quality 75. Any exception
        /// is passed to ProcessError and the method returns false. On success the file is
        /// overwritten.
        /// </summary>
        public static bool CreateVcf(ProfileModel profile, CachedImageView headshot)
        {
            try
            {
                var path = System.IO.Path.Combine(DirectoryCatalog.Current.PrivateShareFileDirectory, CONTACT_INFO_FILE_KEY);

                var vCard = VCard.FromProfile(profile);
                if (headshot != null)
                {
                    if (headshot.Drawable is BitmapDrawable bitmapDrawable && bitmapDrawable.Bitmap != null)
                    {
                        using (var imageStream = new MemoryStream())
                        {
                            bitmapDrawable.Bitmap.Compress(Bitmap.CompressFormat.Jpeg, 75, imageStream);
                            imageStream.Position = 0;
                            vCard.Image = imageStream.ToArray();
                        }
                    }
                }

                File.WriteAllText(path, vCard.ToString());

                return true;
            }
            catch (Exception ex)
            {
                ex.ProcessError();
            }

            return false;
        }

        /// <summary>
        /// FileProvider turns the private path into a content URI. It throws
        /// IllegalArgumentException when the path is outside the provider's configured roots; in
        /// that case the method shows an error and logs the path. The chooser intent grants read
        /// access to the URI so the receiving app can open the file. The analytics event is sent
        /// after the launch attempt, whatever its outcome.
        /// </summary>
        public static void ShareVcf()
        {
            var path = System.IO.Path.Combine(DirectoryCatalog.Current.PrivateShareFileDirectory, CONTACT_INFO_FILE_KEY);
            var file = new Java.IO.File(path);
            Android.Net.Uri fileUri = null;
            try
            {
                fileUri = FileProvider.GetUriForFile(ApplicationContext.Activity, "com.zendenix.mobile.droid.fileprovider", file);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Error("Unable to share profile");
                ServiceLocator.Get<ILoggingService>().Log(new ArgumentException("Profile share path not found at {0}".WithFormat(path)));
                return;
            }
            var shareIntent = ShareCompat.IntentBuilder.From(ApplicationContext.Activity)
                                       .SetType(VCF_MIME_TYPE)
                                       .SetSubject("Contact Information")
                                       .SetStream(fileUri)
                                       .SetChooserTitle("Share contact via")
                                       .CreateChooserIntent()
                                       .AddFlags(ActivityFlags.ExcludeFromRecents)
                                       .AddFlags(ActivityFlags.GrantReadUriPermission);

            ApplicationContext.Activity.TryLaunchIntent(shareIntent);

            var analytics = ServiceLocator.Get<IAnalyticsService>();
            analytics.Event(new AnalyticsEvent()
            {
                Action = "ZENDENIX Content Shared",
                Attributes = new Dictionary<string, string>
                {
                    { "Share Type", "Contact Info" }
                }
            });
        }

        #endregion
    }
}
