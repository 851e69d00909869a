/*
 * Truncate returns a new list of the first count items only when the list is longer, and otherwise
 * the same list; FindAny returns the first match with a found flag.
 */
using System.Collections.Generic;

namespace SolneZo.Core.Utilities
{
    public static class ListUtils
    {
        public static List<T> Truncate<T>(this List<T> list, int count)
        {
            if (list.Count > count) return list.GetRange(0, count);
            else return list;
        }
        
        public static (bool found, T value) FindAny<T>(this List<T> list, System.Func<T, bool> predicate)
        {
            foreach (var value in list)
            {
                if (predicate(value))
                    return (true, value);
            }

            return (false, value: default);
        }
    }
}
