/*
 * Holds any .NET value inside a Java.Lang.Object so it can pass through Android APIs that take
 * only Java objects.
 */
using System;
using Android.OS;
using Android.Content;

namespace ZENDENIX.Mobile.Droid
{
    public class JavaObjectWrapper<T> : Java.Lang.Object
    {
        public T Value { get; set; }

        public static JavaObjectWrapper<T> Create(T value) 
        {
            return new JavaObjectWrapper<T>(value);
        }

        public JavaObjectWrapper(T value) 
        {
            Value = value;
        }
    }
}
