// Stand-in for Android.Annotation (Mono.Android): the app only imports the namespace.
using System;

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed partial class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}
