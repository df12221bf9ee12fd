/*
 * Linear search over an IList for the position of the first item the predicate accepts.
 */
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public static class ListExtensions
    {
        /// <summary>
        /// The index of the first item that matches, else -1
        /// </summary>
        public static int IndexOf<T>(this IList<T> list, Func<T, bool> predicate)
        {
            // A null list counts as having no match, so callers get -1 without a null check of
            // their own.
            if (list == null)
            {
                return -1;
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
