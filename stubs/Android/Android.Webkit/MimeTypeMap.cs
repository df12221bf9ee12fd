// Stand-in for Android.Webkit.MimeTypeMap (Mono.Android): the common extension/MIME type pairs.
namespace Android.Webkit
{
    public partial class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only the extensions listed here are known, and any other gives null, even where
        /// Android's own table has it.
        /// </summary>
        private static readonly string[,] Pairs =
        {
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "webp", "image/webp" },
            { "pdf", "application/pdf" },
            { "txt", "text/plain" },
            { "html", "text/html" },
            { "htm", "text/html" },
            { "csv", "text/csv" },
            { "vcf", "text/x-vcard" },
            { "xml", "text/xml" },
            { "json", "application/json" },
            { "zip", "application/zip" },
            { "mp4", "video/mp4" },
            { "3gp", "video/3gpp" },
            { "mp3", "audio/mpeg" },
            { "m4a", "audio/mp4" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" }
        };

        private MimeTypeMap()
        {
        }

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            string key = (extension ?? string.Empty).TrimStart('.').ToLowerInvariant();
            for (int i = 0; i < Pairs.GetLength(0); i++)
            {
                if (Pairs[i, 0] == key)
                {
                    return Pairs[i, 1];
                }
            }
            return null;
        }

        public string GetExtensionFromMimeType(string mimeType)
        {
            string key = (mimeType ?? string.Empty).ToLowerInvariant();
            for (int i = 0; i < Pairs.GetLength(0); i++)
            {
                if (Pairs[i, 1] == key)
                {
                    return Pairs[i, 0];
                }
            }
            return null;
        }
    }
}
