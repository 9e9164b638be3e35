/*
 * Adds a sequence to an ObservableCollection one item at a time, so each item raises its own
 * CollectionChanged notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixdelia.BendMaster.UI.Components
{
    public static class CollectionExtension
    {
        /// <summary>
        /// 批量添加
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
