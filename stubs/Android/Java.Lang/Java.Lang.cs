// Stand-in for Java.Lang value types, Class, Math, Integer and Runtime (Mono.Android).
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public partial interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public partial class String : Object, ICharSequence
    {
        private readonly string value;
        public String() : this(string.Empty) { }
        public String(string value) { this.value = value ?? string.Empty; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
        public override object ToNetObject() => value;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String other ? value == other.value : value.Equals(obj);
        public override int GetHashCode() => value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public partial class Runnable : Object, IRunnable
    {
        private readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() { action?.Invoke(); }
    }

    public sealed partial class Class : Object
    {
        private static readonly Dictionary<Type, Class> Known = new Dictionary<Type, Class>();
        private Class(Type type) { Type = type; }
        public Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;

        public static Class FromType(Type type)
        {
            lock (Known)
            {
                if (!Known.TryGetValue(type, out var value))
                {
                    value = new Class(type);
                    Known[type] = value;
                }
                return value;
            }
        }

        public override string ToString() => "class " + Type.FullName;
    }

    public static partial class Math
    {
        /// <summary>
        /// Java's Math.round gives 0 for NaN, but here the result of casting NaN to long is
        /// unspecified.
        /// </summary>
        public static long Round(double value) => (long)System.Math.Floor(value + 0.5);
        public static int Round(float value) => (int)System.Math.Floor(value + 0.5f);
    }

    public sealed partial class Integer : Object
    {
        public static int ParseInt(string value)
        {
            if (!int.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out var result))
            {
                throw new NumberFormatException("For input string: \"" + value + "\"");
            }
            return result;
        }
    }

    public partial class Runtime : Object
    {
        private static readonly Runtime Current = new Runtime();
        public static Runtime GetRuntime() => Current;

        // The stand-in device's network is this machine: a ping always answers.
        public Process Exec(string command) => new Process(0);
    }

    public partial class Process : Object
    {
        private readonly int exitValue;
        public Process(int exitValue) { this.exitValue = exitValue; }
        public int WaitFor() => exitValue;
        public int ExitValue() => exitValue;
    }
}
