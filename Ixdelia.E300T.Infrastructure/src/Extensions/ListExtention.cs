/*
 * Removes every element of a list that matches a predicate, and does nothing when the list is
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class ListExtention
    {
        public static void Remove<T>(this List<T> list, System.Predicate<T> condition)
        {
            if (list == null) return;
            // Matches are copied out first because changing a List while enumerating it throws.
            var removeList = list.Where(s => condition(s)).ToList();
            foreach (var item in removeList)
            {
                list.Remove(item);
            }
        }
    }
}
