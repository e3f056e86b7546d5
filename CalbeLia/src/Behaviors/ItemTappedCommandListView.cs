/*
 * Lets a ListView run a bound ICommand on tap, with no code-behind. Setting the attached property
 * hooks the static OnItemTapped handler to the list's ItemTapped event. Each tap then reads the
 * property's current value and runs it with the tapped item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace CalbeLia.Behaviors
{
    /// <summary>
    /// Attached ItemTappedCommand: a tapped row runs the command with the row's item.
    /// </summary>
    public static class ItemTappedCommandListView
    {
        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.CreateAttached("ItemTappedCommand", typeof(ICommand), typeof(ItemTappedCommandListView), null,
                propertyChanged: OnItemTappedCommandChanged);

        public static ICommand GetItemTappedCommand(BindableObject view) => (ICommand)view.GetValue(ItemTappedCommandProperty);

        public static void SetItemTappedCommand(BindableObject view, ICommand value) => view.SetValue(ItemTappedCommandProperty, value);

        private static void OnItemTappedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast throws if the property is attached to anything but a ListView.
            var listView = (ListView)bindable;
            // Unhooking first keeps a re-set command from adding a second handler. A null command
            // leaves the handler unhooked.
            listView.ItemTapped -= OnItemTapped;
            if (newValue != null)
            {
                listView.ItemTapped += OnItemTapped;
            }
        }

        private static void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The command is read at tap time, so a rebinding takes effect without re-subscribing.
            // A false CanExecute ignores the tap.
            var command = GetItemTappedCommand((ListView)sender);
            if (command != null && command.CanExecute(e.Item))
            {
                command.Execute(e.Item);
            }
        }
    }
}
