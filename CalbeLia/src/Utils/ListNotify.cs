/*
 * Observable collection that adds a sequence one item at a time, so each item raises its own
 * change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalbeLia.Utils
{
    public class ListNotify<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }
}
