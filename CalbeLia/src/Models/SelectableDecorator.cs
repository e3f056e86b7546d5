/*
 * Wraps an item with a bindable selection flag. Setting IsSelected always raises PropertyChanged,
 * even when the value does not change.
 */
using System.ComponentModel;

namespace CalbeLia.Models
{
    public class SelectableDecorator<T> : INotifyPropertyChanged
    {
        private bool isSelected;

        public SelectableDecorator(T item)
        {
            Item = item;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Item { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
