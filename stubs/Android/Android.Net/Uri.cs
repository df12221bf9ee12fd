// Stand-in for Android.Net.Uri (Mono.Android): an immutable URI reference, parsed leniently as Android does.
using System;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public abstract string Scheme { get; }
        public abstract string Path { get; }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                // Android throws NullPointerException for a null string, but this stub throws
                // ArgumentNullException.
                throw new ArgumentNullException(nameof(uriString));
            }
            return new StringUri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            if (file == null)
            {
                // Android throws NullPointerException for a null file, but this stub throws
                // ArgumentNullException.
                throw new ArgumentNullException(nameof(file));
            }
            return new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public static string Encode(string s)
        {
            // as Android: all but letters, digits and _-!.~'()* are escaped as UTF-8 octets
            return s == null ? null : System.Uri.EscapeDataString(s).Replace("%21", "!").Replace("%27", "'").Replace("%28", "(").Replace("%29", ")").Replace("%2A", "*");
        }

        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();

        private sealed class StringUri : Uri
        {
            private readonly string text;

            public StringUri(string text)
            {
                this.text = text;
            }

            public override string Scheme
            {
                get
                {
                    int colon = text.IndexOf(':');
                    int stop = text.IndexOfAny(new[] { '/', '?', '#' });
                    // Android treats everything before the first colon as the scheme, wherever
                    // that colon falls. So "a/b:c" has the scheme "a/b" and ":x" has an empty one,
                    // while this stub gives null for both.
                    return colon > 0 && (stop < 0 || colon < stop) ? text.Substring(0, colon) : null;
                }
            }

            // The part after the scheme and before the fragment.
            private string Hierarchical
            {
                get
                {
                    string scheme = Scheme;
                    string rest = scheme == null ? text : text.Substring(scheme.Length + 1);
                    int hash = rest.IndexOf('#');
                    return hash < 0 ? rest : rest.Substring(0, hash);
                }
            }

            public override string Path
            {
                get
                {
                    string rest = Hierarchical;
                    if (Scheme != null && !rest.StartsWith("/", StringComparison.Ordinal))
                    {
                        return null;
                    }
                    int start = 0;
                    if (rest.StartsWith("//", StringComparison.Ordinal))
                    {
                        start = rest.IndexOfAny(new[] { '/', '?' }, 2);
                        if (start < 0 || rest[start] == '?')
                        {
                            return string.Empty;
                        }
                    }
                    int query = rest.IndexOf('?', start);
                    return System.Uri.UnescapeDataString(query < 0 ? rest.Substring(start) : rest.Substring(start, query - start));
                }
            }

            public override string ToString() => text;
        }
    }
}
