/*
 * Bridges plain sequences and ObservableCollection.
 */
using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> collection)
        {
            // Adds items one at a time, so bound views get one CollectionChanged event per item; a
            // null sequence throws when enumerated.
            foreach (var item in collection)
            {
                observableCollection.Add(item);
            }
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection)
        {
            return new ObservableCollection<T>(collection);
        }
    }
}
