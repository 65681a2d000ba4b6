using System.Collections.Generic;
using System.Linq;

namespace RalmeRia.Common.Extensions
{
    
    public static class IListExtensions
    {
        /// <summary>
        /// Inserts sorted an item into a list.
        /// </summary>
        // This extension method adds the passed item to the passed instance of the <see cref="IList{T}"/> base.
        // the position where the element is inserted is determined by the passed comparison method.
        // https://stackoverflow.com/a/86619 http://www.java2s.com/Tutorial/CSharp/0300__Collections/InsertElementsitopositiononallSortingcriteria.htm
        public static void InsertSorted<T>(this IList<T> list, T item, System.Func<T, T, int> comparison) where T : class
        {
            // The list must already be sorted by the comparison. The new item goes before the
            // first element that compares greater, so it lands after any equal elements. For
            // example, inserting 3 into [1,3,5] gives [1,3,3,5], with the new 3 second. Each
            // insert is a linear scan.
            var listItem = list.FirstOrDefault(x => comparison(x, item) > 0);
            // No greater element was found, which includes an empty list, so the item is appended.
            if (listItem is null)
                list.Add(item);
            else
                list.Insert(list.IndexOf(listItem), item);
        }

        /// <summary>
        /// Adds an enumeration to a list <see cref="IList{T}"/> base.
        /// </summary>
        // Extension Method which adds all item of an enumeration to an IList list
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            // Items are added one at a time, so an observable list raises one change per item.
            foreach(var item in items)
            {
                list.Add(item);
            }
        }
    }
}
