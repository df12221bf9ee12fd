/*
 * Loads images into CachedImageView from URLs, files, byte arrays and SVG data, mostly through
 * Glide, and adds small Bitmap helpers. Authenticated URLs and SVGs are fetched as bytes on a
 * background task through Auth.GetBytesAsync and then decoded on the UI thread via
 * ApplicationContext.Activity.RunOnUi. Plain URLs go straight to Glide with caching, a timeout and
 * an error listener. ImageRequestListener bridges Glide's callbacks to C# delegates.
 */
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Load.Resource.Drawable;
using Bumptech.Glide.Request;
using Com.Caverock.Androidsvg;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using System;
using System.IO;
using System.Threading.Tasks;
using Java.IO;
using Java.Lang;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using static ZENDENIX.Mobile.Shared.DataService;
using Object = Java.Lang.Object;
using String = Java.Lang.String;

namespace ZENDENIX.Mobile.Droid
{
    public static class ImageExtensions
    {
        #region Image View remote url sources

        public static void SetUrl(this CachedImageView imageView, string url, int? loadingResourceId = null, int? errorResourceId = null, bool? requiresAuth = false)
        {
            //Dont remove this check, otherwise you'll get an "Different Glide request owners" errors.
            if (requiresAuth == true)
            {
                // Runs without being awaited, so the method returns before the image is set; when
                // the fetch yields null nothing is shown, and the placeholder and error resources
                // are not used on this path.
                Task.Run(async () =>
                {
                    var bytes = await Auth.GetBytesAsync(url, HttpAcceptValue.Json);
                    if (bytes != null)
                    {
                        ApplicationContext.Activity.RunOnUi(() =>
                        {
                            imageView.SetBytes(bytes);
                        });
                    }
                });
            }
            else
            {
                var options = new RequestOptions();
                options.SetDiskCacheStrategy(DiskCacheStrategy.All);
                options.SetPriority(Priority.High);
                // Glide timeout in milliseconds, so 10 seconds.
                options.Timeout(10000);

                // Placeholders are applied only when both ids are given; one id alone is ignored.
                if (loadingResourceId != null && errorResourceId != null)
                {
                    options.Placeholder(loadingResourceId.Value);
                    options.Error(errorResourceId.Value);
                }

                var requestListener = new ImageRequestListener
                {
                    Error = exc =>
                    {
                        var loggingService = ServiceLocator.Get<ILoggingService>();
                        var errorString = exc.Message;

                        // This exact message gets a verbose entry with just the URL; any other
                        // failure is logged with the full exception.
                        if (errorString == "Failed to load resource")
                        {
                            loggingService.Log(LogLevel.Verbose, "ImageExtensions SetUrl failed to load resource: {0}", url);
                        }
                        else
                        {
                            loggingService.Log(exc, "ImageExtensions SetUrl Error: " + url);
                        }
                    }
                };

                var glide = Glide.With(imageView.Context)
                    .Load(url)
                    .Apply(options)
                    .Listener(requestListener);

                glide.Transition(DrawableTransitionOptions.WithCrossFade());
                glide.Into(imageView);
            }
        }

        public static void SetSvgUrl(this CachedImageView imageView, string url, int width, int height, bool? requiresAuth = false, Action<System.Net.Http.HttpRequestException> failed = null)
        {
            // The fetch runs on a background task; only HttpRequestException is caught and handed
            // to failed, which is invoked on that background thread, not the UI thread.
            Task.Run(async () =>
            {
                try
                {
                    var bytes = await Auth.GetBytesAsync(url, HttpAcceptValue.Json);
                    if (bytes != null)
                    {
                        ApplicationContext.Activity.RunOnUi(() =>
                        {
                            imageView.SetSvgFromBytes(bytes, width, height);
                        });
                    }
                }

                catch (System.Net.Http.HttpRequestException exc)
                {
                    failed?.Invoke(exc);
                }
            });
        }
        #endregion Image View remote url sources
        #region Image View local file sources
        public static void SetFileUri(this CachedImageView imageView, Android.Net.Uri fileUri)
        {
            Glide
                .With(imageView.Context)
                .Load(fileUri)
                .Into(imageView);
        }

        public static void SetFile(this CachedImageView imageView, string fileName)
        {
            Glide
                .With(imageView.Context)
                .Load(new Java.IO.File(fileName))
                .Into(imageView);
        }
        #endregion Image View local file sources

        #region Image View byte array sources
        public static void SetBytes(this CachedImageView imageView, byte[] bytes, int? width = null, int? height = null)
        {
            var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);

            // Scaling happens only when both width and height are given; otherwise the decoded
            // bitmap is shown at its own size.
            if(width != null && height != null)
            {
                bitmap = Bitmap.CreateScaledBitmap(bitmap, width.Value, height.Value, false);
            }

            imageView.SetImageBitmap(bitmap);
        }

        public static void SetSvgFromBytes(this CachedImageView imageView, byte[] bytes, int width, int height)
        {
            try
            {
                var svg = SVG.GetFromInputStream(new MemoryStream(bytes));

                // ARGB_8888 uses 4 bytes per pixel, e.g. 200 x 100 is 80,000 bytes; the canvas is
                // filled white first so transparent parts of the SVG show on white.
                var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                var canvas = new Canvas(bitmap);
                canvas.DrawRGB(255, 255, 255);

                svg.RenderToCanvas(canvas);
                imageView.SetImageBitmap(bitmap);
            }
            catch (System.Exception exc)
            {
                // On failure every byte goes into the log message as a comma-separated decimal
                // list, and the exception is not rethrown, so the view keeps whatever it showed
                // before.
                var byteString = string.Join(',', bytes);
                var errMsg = $"imageView.Id: {imageView.Id}, bytes.length: {bytes.Length}, bytes: {byteString}";
                var forensicsException = new ForensicsException("ImageExtensions SetSvgFromBytes Crash: " + errMsg, exc);
                ServiceLocator.Get<ILoggingService>().Log(forensicsException);
            }
        }
        #endregion Image View byte array sources

        #region Bitmap extensions
        public static int SizeInBytes(this Bitmap bitmap)
        {
            // Returns 0 for a null, released or recycled bitmap so callers can total sizes without
            // checking each one.
            return bitmap != null && bitmap.Handle.IsValid() && !bitmap.IsRecycled ? bitmap.AllocationByteCount : 0;
        }
        #endregion Bitmap extensions

        /// <summary>
        /// Draws src onto a new, fully transparent bitmap of the same size using the given paint
        /// alpha (0 to 255; e.g. 70 gives about 27% opacity); src is left untouched and the caller
        /// owns the result.
        /// </summary>
        public static Bitmap ToAlpha(this Bitmap src, int alpha)
        {
            Bitmap bMap = Bitmap.CreateBitmap(src.Width, src.Height, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(bMap);
            canvas.DrawARGB(0, 0, 0, 0);

            Paint paint = new Paint();
            paint.Alpha = alpha;
            canvas.DrawBitmap(src, 0, 0, paint);

            return bMap;
        }

        public static void Clear(this CachedImageView imageView)
        {
            // Cancels any pending Glide load for the view and clears what Glide placed in it.
            Glide.With(imageView.Context).Clear(imageView);
        }
    }

    public class ImageRequestListener : Object, IRequestListener
    {
        public Action Success { get; set; }
        public Action<GlideException> Error { get; set; }

        public bool OnLoadFailed(GlideException e, Object model, Bumptech.Glide.Request.Target.ITarget target, bool isFirstResource)
        {
            Error?.Invoke(e);
            // Returning false lets Glide carry on with its normal handling, so the error
            // placeholder or the loaded image is still set on the target.
            return false;
        }

        public bool OnResourceReady(Object bitmapDrawable, Object path, Bumptech.Glide.Request.Target.ITarget imageView, Bumptech.Glide.Load.DataSource p3, bool p4)
        {
            Success?.Invoke();
            return false;
        }
    }
}
