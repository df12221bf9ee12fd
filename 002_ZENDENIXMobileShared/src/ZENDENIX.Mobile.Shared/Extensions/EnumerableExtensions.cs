/*
 * ForEach runs an action on each item in sequence order, and Join joins strings with a separator
 * between them.
 */
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static string Join(this IEnumerable<string> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
