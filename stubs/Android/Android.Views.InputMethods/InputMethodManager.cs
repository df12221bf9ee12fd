// Stand-in for Android.Views.InputMethods.InputMethodManager (Mono.Android): remembers whether the soft keyboard is shown.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool SoftInputShown { get; private set; }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool wasShown = SoftInputShown;
            SoftInputShown = false;
            return wasShown;
        }

        /// <summary>
        /// Always true, whatever the view; Android returns false unless the view is the one taking
        /// input.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            SoftInputShown = true;
            return true;
        }
    }
}
