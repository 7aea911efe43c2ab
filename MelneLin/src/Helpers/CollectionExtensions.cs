/*
 * Sequence helpers: an eager ForEach, grouping of consecutive items into runs by a pairwise
 * condition, and a lookup of the first item of a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneLin.Helpers
{
    public static class CollectionExtensions
    {
        #region IEnumerable
        public static void ForEach<TItem>(this IEnumerable<TItem> collection, Action<TItem> action)
        {
            // The check runs before the loop, so a null action throws even for an empty sequence.
            action = action ?? throw new ArgumentNullException("Action cannot be null");

            foreach (var item in collection)
            {
                action(item);
            }
        }

        /// <summary>
        /// A new run starts whenever condition(previous, current) is false. With (a, b) =&gt; b ==
        /// a + 1, the sequence 1, 2, 3, 5, 6 gives [1, 2, 3] and [5, 6]. Because this is an
        /// iterator, an empty source throws InvalidOperationException from First() only when
        /// enumeration begins. The source is enumerated twice, once by First() and once by Skip(1).
        /// </summary>
        public static IEnumerable<IEnumerable<TItem>> GroupWhile<TItem>(this IEnumerable<TItem> source,
                Func<TItem, TItem, bool> condition)
        {
            var list = new List<TItem>();
            var previousItem = source.First();
            list.Add(previousItem);

            foreach (var item in source.Skip(1))
            {
                if (!condition(previousItem, item))
                {
                    yield return list;
                    list = new List<TItem>();
                }

                list.Add(item);
                previousItem = item;
            }

            yield return list;
        }

        /// <summary>
        /// GroupWhile with each run turned into a result by resultSelector.
        /// </summary>
        public static IEnumerable<TResult> GroupWhile<TItem, TResult>(this IEnumerable<TItem> source,
                Func<TItem, TItem, bool> condition, Func<IEnumerable<TItem>, TResult> resultSelector)
        {
            return source.GroupWhile(condition).Select(resultSelector);
        }

        /// <summary>
        /// Returns the first element whose runtime type is TType, or null if there is none.
        /// GetDescription uses it to pick a DescriptionAttribute.
        /// </summary>
        public static TType FirstOfType<TType, TBaseType>(this IEnumerable<TBaseType> source) where TType : class
        {
            return source.FirstOrDefault(x => x is TType) as TType;
        }
        #endregion
    }
}
