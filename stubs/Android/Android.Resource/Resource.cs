// Stand-in for Android.Resource (Mono.Android): the framework resource ids the app names, with Android's values.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}
