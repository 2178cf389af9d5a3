/*
 * Shuffles a copy of a list with one shared generator guarded by a lock, leaving the caller's list
 * in its order.
 */
using System.Collections.Generic;
using System.Linq;

namespace General.Drawing
{
    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>
        /// Returns a new list with the items in random order (Fisher-Yates shuffle).
        /// </summary>
        public static List<T> GetRandomList<T>(List<T> items)
        {
            var result = items.ToList();
            // System.Random is not thread-safe, so concurrent callers take turns on the shared
            // instance.
            lock (Generator)
            {
                for (int i = result.Count - 1; i > 0; i--)
                {
                    // Next(i + 1) gives 0 to i inclusive, so an item may stay put; for three items
                    // i=2 picks from 0..2, then i=1 from 0..1. Empty or single-item lists skip the
                    // loop.
                    int j = Generator.Next(i + 1);
                    T tmp = result[i];
                    result[i] = result[j];
                    result[j] = tmp;
                }
            }

            return result;
        }
    }
}
