/*
 * Holds a photo as a file path. The path is either set directly or produced by copying a content
 * URI's bytes into a temp file and resizing the photo there. Bytes are read lazily through the
 * file's URI on first access and then cached, and disposal deletes the file. The hash code depends
 * only on the path.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Interop;
using Java.IO;
using Java.Security;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using Object = Java.Lang.Object;


namespace ZENDENIX.Mobile.Droid
{
    public sealed class SavePhotoResult : DisposableBase
    {
        private Lazy<byte[]> getBytes;

        public SavePhotoResult()
        {
            // Reads through ContentUri on first access, so ContentFilePath must be set before
            // Bytes is read.
            getBytes = new Lazy<byte[]>(() => ContentHelper.GetBytes(ContentUri));
        }
        
        public SavePhotoResult(Android.Net.Uri contentUri) : this()
        {
            Java.IO.File tempPhotoFile = AddPhotoHelper.GenerateTempPhotoFile();
            
            try
            {
                byte[] contentBytes = ContentHelper.GetBytes(contentUri);

                if (contentBytes == null)
                {
                    // With no bytes, or after an IOException, ContentFilePath stays null and
                    // IsEmpty is true.
                    return;
                }
                
                System.IO.File.WriteAllBytes(tempPhotoFile.Path, contentBytes);
                AddPhotoHelper.ResizeAndOverwriteExistingPhoto(tempPhotoFile.Path);
                
                ContentFilePath = tempPhotoFile.Path;
            }
            catch (Java.IO.IOException) {}
        }
        
        public byte[] Bytes => getBytes.Value;
        
        protected override void Dispose(bool isDisposing)
        {
            // The file is deleted only on the first dispose.
            if (!Disposed)
            {
                Cleanup();
            }
            
            base.Dispose(isDisposing);
        }

        private void Cleanup()
        {
            try
            {
                if (System.IO.File.Exists(ContentFilePath))
                {
                    System.IO.File.Delete(ContentFilePath);
                }
            }
            catch {}
        }

        public string ContentFilePath { get; set; }

        /// <summary>
        /// Not serialized; it is derived from ContentFilePath.
        /// </summary>
        [JsonIgnore]
        public Android.Net.Uri ContentUri => ContentHelper.GetFileUri(ContentFilePath);

        public bool IsEmpty => string.IsNullOrEmpty(ContentFilePath);

        public override int GetHashCode()
        {
            return ContentFilePath?.GetHashCode() ?? 0;
        }
    }
}
