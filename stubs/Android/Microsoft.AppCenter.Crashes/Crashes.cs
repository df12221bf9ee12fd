// Stand-in for Microsoft.AppCenter.Crashes (App Center SDK). Nothing is sent: tracked errors are
// kept in the static list TrackedErrors.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static partial class Crashes
    {
        private static readonly List<TrackedError> Errors = new List<TrackedError>();

        /// <summary>
        /// In this stub the callback is stored but never called. The App Center SDK calls it for
        /// each crash report it is about to send, to collect that report's attachments.
        /// </summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        // Every error tracked so far, oldest first (a copy).
        public static IList<TrackedError> TrackedErrors
        {
            get
            {
                lock (Errors)
                {
                    return Errors.ToArray();
                }
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var copy = properties == null ? null : new Dictionary<string, string>(properties);
            lock (Errors)
            {
                Errors.Add(new TrackedError(exception, copy, attachments ?? new ErrorAttachmentLog[0]));
            }
        }
    }

    public sealed partial class TrackedError
    {
        public TrackedError(Exception exception, IDictionary<string, string> properties, IList<ErrorAttachmentLog> attachments)
        {
            Exception = exception;
            Properties = properties;
            Attachments = attachments;
        }

        public Exception Exception { get; }
        public IDictionary<string, string> Properties { get; }
        public IList<ErrorAttachmentLog> Attachments { get; }
    }

    public partial class ErrorReport
    {
    }

    public partial class ErrorAttachmentLog
    {
        private ErrorAttachmentLog(byte[] data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public byte[] Data { get; }
        public string FileName { get; }
        public string ContentType { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
            => new ErrorAttachmentLog(Encoding.UTF8.GetBytes(text ?? string.Empty), fileName, "text/plain");

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType)
            => new ErrorAttachmentLog(data, fileName, contentType);
    }
}
