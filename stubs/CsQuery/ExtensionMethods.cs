// Stand-in for CsQuery.ExtensionMethods.Internal.ExtensionMethods.AddRange: adds each element to a collection.
using System.Collections.Generic;

namespace CsQuery.ExtensionMethods.Internal
{
    public static class ExtensionMethods
    {
        public static void AddRange<T>(this ICollection<T> baseList, IEnumerable<T> list)
        {
            foreach (var item in list)
            {
                baseList.Add(item);
            }
        }
    }
}
