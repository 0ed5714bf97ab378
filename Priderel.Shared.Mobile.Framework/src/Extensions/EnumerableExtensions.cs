/*
 * Null-tolerant helpers for sequences: equality that treats two nulls as equal, and an emptiness
 * check that treats null as empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priderel.Shared.Mobile.Framework.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool NullRespectingSequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null && second == null)
                return true;

            if (first == null || second == null)
                return false;

            // With both sequences non-null, elements are compared in order using the default
            // equality comparer.
            return first.SequenceEqual(second);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> value)
        {
            if (value == null)
            {
                return true;
            }

            return !value.Any();
        }
    }
}
