using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Safe type casting...
    /// 
    /// Usage:
    /// 
    ///     var myObj = new MyObject();
    ///     var str = TypeCast<string>.Value(myObj);
    ///     Assert(str==null);          // no cast-Exception!
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class TypeCast<T> where T : class
    {
        /// <summary>
        /// Returns null instead of throwing when instance is null or of another type.
        /// </summary>
        public static T Value(object instance)
        {
            return instance as T;
        }

        /// <summary>
        /// Safe Type-Casting, returns the fallback Value if Cast is not possibe!
        /// </summary>
        public static T ValueWithFallback(object instance, T fallback)
        {
            // A null instance also yields the fallback, which may itself be null.
            if (instance as T == null)
                instance = fallback;

            return instance as T;
        }
    }

    public static class ValueCast<T> where T : struct
    {
        public static T Value(object instance)
        {
            // Unboxing needs the exact boxed type: a boxed int read as long throws
            // InvalidCastException, and null throws NullReferenceException.
            return (T)instance;
        }
    }
}
