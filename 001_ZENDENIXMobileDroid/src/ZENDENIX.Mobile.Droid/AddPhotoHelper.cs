/*
 * Lets the user add images from the camera or the gallery, then reads the results back and shrinks
 * large photos on disk. ShowPhotoOrAlbumToast builds a popup whose buttons call OpenCamera or
 * OpenGallery, using the current fragment or activity. The result comes back with the same request
 * code, and the caller passes it to ProcessCameraOrGalleryPhotoResult or
 * ProcessGalleryPhotoResults. A camera capture needs a target file, from GenerateTempPhotoFile,
 * that is kept until the result arrives. ResizeAndOverwriteExistingPhoto can then scale that file
 * down and rotate it to match its EXIF orientation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using AndroidX.Core.Content;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using File = Java.IO.File;

namespace ZENDENIX.Mobile.Droid
{
    public static class AddPhotoHelper
    {
        #region Constants
        /// <summary> Request code for photo identification in a collection of other permissions. </summary>
        public const int REQUEST_CODE_PROFILE_PHOTO = 100;

        /// <summary> Request code for logo identification in a collection of other permissions. </summary>
        public const int REQUEST_CODE_PROFILE_LOGO = 101;
        #endregion

        #region Constants
        /// <summary> Request code for photo identification in a collection of other permissions.  Actual photo file returns data. </summary>
        public const int REQUEST_CODE_PHOTO = 1389;
        /// <summary> Request code for photo identification in a collection of other permissions. </summary>
        public const int REQUEST_CODE_PHOTOS = 1390;
        #endregion

        /// <summary>
        /// Displays am actionable Notification Toast allowing the user to
        /// select photo/logo images from their camera or gallery.
        /// </summary>
        /// <param name="title">Action Toast title.</param>
        /// <param name="requestCode">Gallery request code defined in constants.</param>
        /// <param name="cameraFile">Pre-defined camera file output destination.</param>
        public static void ShowPhotoOrAlbumToast(string title, int requestCode, File cameraFile)
        {
            var args = new NotificationArgs
            {
                Title = title,
                NegativeButtonText = "Cancel",
            };

            // The inflated popup layout becomes the dialog's positive-action content, and both
            // button handlers below are wired on it before the dialog is shown.
            var view = args.PositiveActionsContentView
                = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.layout_media_popup, null);

            // When no camera app resolves, the camera button is hidden, so only the album choice
            // remains.
            if (CameraIsSupported())
            {
                view.FindViewById<Android.Widget.Button>(Resource.Id.BtnCamera).Click += (sender, e) =>
                {
                    // Launching from the current fragment when one is active sends the result to
                    // that fragment rather than to the hosting activity.
                    if (NavigationHelper.InFragment)
                        OpenCamera(NavigationHelper.CurrentFragment, requestCode, cameraFile);
                    else
                        OpenCamera(ApplicationContext.Activity, requestCode, cameraFile);

                    // The dialog is dismissed after the launch attempt, also when the no-camera
                    // warning was shown.
                    args.CustomDialogListener.Dismiss();
                };
            }
            else
                view.FindViewById<Android.Widget.Button>(Resource.Id.BtnCamera).Visibility = Android.Views.ViewStates.Gone;

            view.FindViewById<Android.Widget.Button>(Resource.Id.BtnAlbum).Click += (sender, e) =>
            {
                if (NavigationHelper.InFragment)
                    OpenGallery(NavigationHelper.CurrentFragment, "Add a Photo", requestCode);
                else
                    OpenGallery(ApplicationContext.Activity, "Add a Photo", requestCode);

                args.CustomDialogListener.Dismiss();
            };

            ApplicationContext.Activity.CustomDialogBuilder().Show(args);
        }

        /// <summary>
        /// Fragment variant: the FileProvider URI and any warning dialog come from the app's
        /// current activity, not from the fragment.
        /// </summary>
        public static void OpenCamera(Fragment context, int requestCode, File destination)
        {
            var activity = ApplicationContext.Activity;

            var cameraIntent = new Intent(MediaStore.ActionImageCapture);

            var photoURI = FileProvider.GetUriForFile(activity, ContentHelper.FileSharingPermission, destination);

            // Each activity that can handle the capture intent is given read and write access to
            // the output URI, so whichever camera app the user picks can write the photo into the
            // destination file.
            var resolvedIntentActivities = Android.App.Application.Context.PackageManager.QueryIntentActivities(cameraIntent, PackageInfoFlags.MatchAll);

            foreach (ResolveInfo resolvedIntentInfo in resolvedIntentActivities)
            {
                var packageName = resolvedIntentInfo.ActivityInfo.PackageName;

                Android.App.Application.Context.GrantUriPermission(
                    packageName, photoURI, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            }

            // With the output extra set, the camera writes the full image to the file and the
            // result intent may carry no data URI; ProcessCameraOrGalleryPhotoResult relies on
            // this.
            cameraIntent.PutExtra(MediaStore.ExtraOutput, photoURI);

            if (!context.TryLaunchIntentForResult(cameraIntent, requestCode))
            {
                activity.NotificationDialogBuilder().Warning("No camera found");
            }
        }

        /// <summary>
        /// Activity variant: unlike the fragment overload, it grants no URI permissions to the
        /// resolved camera apps.
        /// </summary>
        public static void OpenCamera(Activity context, int requestCode, File destination)
        {
            var cameraIntent = new Intent(MediaStore.ActionImageCapture);

            var photoURI = FileProvider.GetUriForFile(context, ContentHelper.FileSharingPermission, destination);

            cameraIntent.PutExtra(MediaStore.ExtraOutput, photoURI);

            if (!context.TryLaunchIntentForResult(cameraIntent, requestCode))
            {
                context.NotificationDialogBuilder().Warning("No camera found");
            }
        }

        public static void OpenGallery(Fragment context, string title, int requestCode, bool multiple = false)
        {
            // A null fragment makes this a silent no-op, so no result will arrive for the request
            // code.
            if (context == null)
                return;

            var galleryIntent = new Intent();

            galleryIntent.SetType("image/*");
            // With multiple true, picked items come back in ClipData, which
            // ProcessGalleryPhotoResults reads.
            galleryIntent.PutExtra(Intent.ExtraAllowMultiple, multiple);
            galleryIntent.SetAction(Intent.ActionGetContent);

            context.StartActivityForResult(
                Intent.CreateChooser(galleryIntent, title), requestCode);
        }

        public static void OpenGallery(Activity context, string title, int requestCode, bool multiple = false)
        {
            var galleryIntent = new Intent();

            galleryIntent.SetType("image/*");
            galleryIntent.PutExtra(Intent.ExtraAllowMultiple, multiple);
            galleryIntent.SetAction(Intent.ActionGetContent);

            context.StartActivityForResult(
                Intent.CreateChooser(galleryIntent, title), requestCode);
        }

        /// <summary>
        /// A missing result intent or data URI is taken as a camera capture, which resolves to
        /// photoFile. For example, Ok with data null and photoFile set gives that file's URI. Ok
        /// with data null and photoFile null, or any non-Ok code, gives an empty result.
        /// </summary>
        public static SavePhotoResult ProcessCameraOrGalleryPhotoResult(Result resultCode, Intent data, File photoFile)
        {
            if (resultCode == Result.Ok)
            {
                var isCameraIntent = data == null || data.Data == null;

                if (!isCameraIntent || photoFile != null)
                    return new SavePhotoResult(isCameraIntent ? ContentHelper.GetFileUri(photoFile) : data.Data);
            }

            return new SavePhotoResult();
        }

        /// <summary>
        /// ClipData takes priority when it holds items, and each item becomes one result. Otherwise
        /// the single Data URI is used. A non-Ok code, or neither source, returns an empty list.
        /// </summary>
        public static List<SavePhotoResult> ProcessGalleryPhotoResults(Result resultCode, Intent intent)
        {
            var results = new List<SavePhotoResult>();

            if (resultCode == Result.Ok)
            {
                if (intent.ClipData != null && intent.ClipData.ItemCount > 0)
                {
                    for (int i = 0; i < intent.ClipData.ItemCount; i++)
                    {
                        var item = intent.ClipData.GetItemAt(i);

                        results.Add(new SavePhotoResult(item.Uri));
                    }
                }
                else if (intent.Data != null)
                {
                    results.Add(new SavePhotoResult(intent.Data));
                }
            }

            return results;
        }

        /// <summary>
        /// Resices an existing photo or does nothing if called with no sizing properties passed.
        /// </summary>
        /// <param name="filePath">File path of the existing image to resize.</param>
        /// <returns>True if the resize was performed successfully.</returns>
        public static bool ResizeAndOverwriteExistingPhoto(string filePath)
        {
            // The resize work runs on a worker task and this method blocks on Wait, so the
            // caller's thread is held until the file has been written.
            var success = false;

            Task.Run(() =>
            {
                // A width of 721 with no height keeps the aspect ratio; a narrower photo is
                // rewritten with its original bytes.
                var bytes = ResizeExistingPhoto(filePath, 721);

                if (bytes != null && bytes.Length > 0)
                    System.IO.File.WriteAllBytes(filePath, bytes);

                // success becomes true only once this step is reached, after the optional write.
                success = true;
            }).LogExceptions().Wait();

            return success;
        }

        /// <summary>
        /// The file's bytes are returned unchanged if they cannot be decoded, and null is returned
        /// when neither dimension is given.
        /// </summary>
        private static byte[] ResizeExistingPhoto(string filePath, int? width = null, int? height = null)
        {
            byte[] bytes = ContentHelper.GetBytes(ContentHelper.GetFileUri(filePath));

            BitmapFactory.Options options = new BitmapFactory.Options();

            // Decoding fills options.OutWidth and OutHeight, which the ratio math below reads.
            var origBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);

            if (origBitmap == null)
                return bytes;

            if (width == null && height == null)
                return null;

            Bitmap resizedBitmap;

            //--------------
            // If either the width or height is null,
            // calculate the value using a ratio of the original
            // bitmap's width to height
            //--------------
            if (width == null)
            {
                // Integer arithmetic: for a 3000x2000 image with height 480, width = 480*3000/2000
                // = 720.
                var ratioMultiplier = height * options.OutWidth;
                var ratioDivider = options.OutHeight;

                width = ratioMultiplier / ratioDivider;
            }
            else if (height == null)
            {
                // Example: a 3000x2000 image with width 721 gives 721*2000/3000 = 480 after
                // integer truncation.
                var ratioMultiplier = width * options.OutHeight;
                var ratioDivider = options.OutWidth;

                height = ratioMultiplier / ratioDivider;
            }

            //--------------
            // Perform resize only when value is greater than max
            //--------------
            if (origBitmap.Width <= width)
                return bytes;

            resizedBitmap = Bitmap.CreateScaledBitmap(origBitmap, width.Value, height.Value, false);

            // Orientation is read from the original file's EXIF data but applied to the scaled
            // bitmap, because JPEG compression below writes no EXIF tag into the output.
            resizedBitmap = FixPhotoOrientation(resizedBitmap, filePath);

            using (MemoryStream ms = new MemoryStream())
            {
                // The result is re-encoded as JPEG at quality 90, whatever the source format was.
                resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, ms);

                options.Dispose();
                origBitmap.Dispose();
                resizedBitmap.Dispose();

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Only the three rotation tags are handled. Normal, the flip variants or a missing tag
        /// leave the bitmap as it is, and the input is returned unchanged.
        /// </summary>
        private static Bitmap FixPhotoOrientation(Bitmap bitmap, string imagePath)
        {
            var orientation = 0;

            var ei = new ExifInterface(imagePath);
            var orient = ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
            switch (orient)
            {
                case (int)Orientation.Rotate90:
                    orientation = 90;
                    break;
                case (int)Orientation.Rotate180:
                    orientation = 180;
                    break;
                case (int)Orientation.Rotate270:
                    orientation = 270;
                    break;
            }

            if (orientation != 0)
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(orientation);

                // Rotating by 90 or 270 swaps the bitmap's width and height; filtering is on for
                // smoother pixels.
                bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

                matrix?.Dispose();
            }

            ei?.Dispose();

            return bitmap;
        }

        public static bool CameraIsSupported()
        {
            var camIntent = new Intent(MediaStore.ActionImageCapture);
            // MatchDefaultOnly counts only activities that accept the default category, so this
            // can find fewer apps than the MatchAll query in OpenCamera. The null-conditional
            // makes a null list count as no camera.
            var resolveInfos = ApplicationContext.Activity.PackageManager.QueryIntentActivities(camIntent, PackageInfoFlags.MatchDefaultOnly);

            return resolveInfos?.Count > 0;
        }

        public static File GenerateTempPhotoFile()
        {
            // A new GUID in each name keeps repeated captures from overwriting each other in the
            // image temp directory.
            return ContentHelper.CreateTempFile(
                $"photo-file-{Guid.NewGuid()}", ".jpg", DirectoryCatalog.Current.ImageTempDirectory);
        }
    }
}
