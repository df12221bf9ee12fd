// Stand-in for Java.Lang.Object and the Java interop base types (Mono.Android).
using System;

namespace Android.Runtime
{
    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Java.Lang
{
    public partial class Object : Android.Runtime.IJavaObject
    {
        private static long nextHandle;
        private readonly IntPtr handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle));

        public Object() { }
        /// <summary>
        /// The handle and ownership are ignored and the object gets a fresh counter value, while
        /// Mono.Android binds the wrapper to the Java instance that the handle refers to.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IsDisposed ? IntPtr.Zero : handle;
        protected bool IsDisposed { get; private set; }

        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing) { }

        public virtual object ToNetObject() => this;

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        /// <summary>
        /// Mono.Android boxes these values as java.lang.Boolean, Integer and the like, so Class
        /// names those types; here Class names the private Boxed type.
        /// </summary>
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static implicit operator Object(byte[] value) => value == null ? null : new Boxed(value);

        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator bool(Object value) => Convert.ToBoolean(value.ToNetObject());
        public static explicit operator int(Object value) => Convert.ToInt32(value.ToNetObject());
        public static explicit operator long(Object value) => Convert.ToInt64(value.ToNetObject());
        public static explicit operator float(Object value) => Convert.ToSingle(value.ToNetObject());
        public static explicit operator double(Object value) => Convert.ToDouble(value.ToNetObject());

        // As Java.Lang.Integer, Boolean, … of Mono.Android, a boxed value converts with System.Convert.
        private sealed class Boxed : Object, IConvertible
        {
            private readonly object value;
            public Boxed(object value) { this.value = value; }
            public override object ToNetObject() => value;
            private IConvertible Value => (IConvertible)value;
            public TypeCode GetTypeCode() => Value.GetTypeCode();
            public bool ToBoolean(IFormatProvider provider) => Value.ToBoolean(provider);
            public byte ToByte(IFormatProvider provider) => Value.ToByte(provider);
            public char ToChar(IFormatProvider provider) => Value.ToChar(provider);
            public DateTime ToDateTime(IFormatProvider provider) => Value.ToDateTime(provider);
            public decimal ToDecimal(IFormatProvider provider) => Value.ToDecimal(provider);
            public double ToDouble(IFormatProvider provider) => Value.ToDouble(provider);
            public short ToInt16(IFormatProvider provider) => Value.ToInt16(provider);
            public int ToInt32(IFormatProvider provider) => Value.ToInt32(provider);
            public long ToInt64(IFormatProvider provider) => Value.ToInt64(provider);
            public sbyte ToSByte(IFormatProvider provider) => Value.ToSByte(provider);
            public float ToSingle(IFormatProvider provider) => Value.ToSingle(provider);
            public string ToString(IFormatProvider provider) => Value.ToString(provider);
            public object ToType(Type conversionType, IFormatProvider provider) => Value.ToType(conversionType, provider);
            public ushort ToUInt16(IFormatProvider provider) => Value.ToUInt16(provider);
            public uint ToUInt32(IFormatProvider provider) => Value.ToUInt32(provider);
            public ulong ToUInt64(IFormatProvider provider) => Value.ToUInt64(provider);
            /// <summary>
            /// Values are formatted by .NET rules, so true prints "True" and 1.0 prints "1", while
            /// Java gives "true" and "1.0".
            /// </summary>
            public override string ToString() => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            public override bool Equals(object obj) => obj is Boxed other ? Equals(value, other.value) : Equals(value, obj);
            public override int GetHashCode() => value.GetHashCode();
        }
    }
}
