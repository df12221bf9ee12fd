/*
 * Converts NameValuePair lists into KeyValuePair lists and unpacks values held in
 * JavaObjectWrapper.
 */
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public static class ModelExtensions
    {
        // Turns a .Net list of NamedValuePairs into a Mono list of Kvs
        public static List<System.Collections.Generic.KeyValuePair<string, T>> ToMonoType<T>(this List<NameValuePair<T>> list) =>
            list.Select(i => new System.Collections.Generic.KeyValuePair<string, T>(i.Description, i.Value)).ToList();

        public static T UnWrap<T>(this Java.Lang.Object o)
        {
            // Returns default(T) when o is null or is not a JavaObjectWrapper<T>.
            if (o is JavaObjectWrapper<T> wrapper)
                return wrapper.Value;

            return default;
        }
    }
}
