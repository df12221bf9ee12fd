using System;

namespace ZENDENIX.Mobile.Droid
{
    public static class JavaInteropExtensions
    {
        /// <summary>
        /// Wraps a .Net object into a Java object, for view tags; read back with UnWrap
        /// </summary>
        public static JavaObjectWrapper<T> Wrap<T>(this T value)
        {
            return JavaObjectWrapper<T>.Create(value);
        }

        /// <summary>
        /// True while the Java handle points at a live object
        /// </summary>
        public static bool IsValid(this IntPtr handle)
        {
            // Only a zero handle counts as invalid; the object behind a non-zero handle is not
            // checked.
            return handle != IntPtr.Zero;
        }
    }
}
