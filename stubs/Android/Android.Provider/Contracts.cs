// Stand-in for Android.Provider.MediaStore, ContactsContract and CalendarContract (Mono.Android): the names and content URIs the app uses.
namespace Android.Provider
{
    public sealed partial class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public sealed partial class ContactsContract : Java.Lang.Object
    {
        public sealed partial class RawContacts : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/raw_contacts");

            public static partial class InterfaceConsts
            {
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
            }
        }

        public sealed partial class Data : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data");

            public static partial class InterfaceConsts
            {
                public const string RawContactId = "raw_contact_id";
                public const string Mimetype = "mimetype";
            }
        }

        public sealed partial class CommonDataKinds : Java.Lang.Object
        {
            public sealed partial class Phone : Java.Lang.Object
            {
                public const string Number = "data1";

                public static partial class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }
            }

            public sealed partial class Email : Java.Lang.Object
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data/emails");

                public static partial class InterfaceConsts
                {
                    public const string Data = "data1";
                    public const string Data1 = "data1";
                    public const string Type = "data2";
                }
            }

            public sealed partial class Organization : Java.Lang.Object
            {
                public static partial class InterfaceConsts
                {
                    public const string Data = "data1";
                    public const string Type = "data2";
                }
            }

            public sealed partial class Photo : Java.Lang.Object
            {
                public static partial class InterfaceConsts
                {
                    public const string Data15 = "data15";
                }
            }
        }
    }
}

namespace Android.Provider
{
    public sealed partial class CalendarContract : Java.Lang.Object
    {
        public const string ExtraEventBeginTime = "beginTime";
        public const string ExtraEventEndTime = "endTime";

        public sealed partial class Events : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");

            public static partial class InterfaceConsts
            {
                public const string Title = "title";
                public const string Description = "description";
                public const string EventLocation = "eventLocation";
            }
        }
    }
}
