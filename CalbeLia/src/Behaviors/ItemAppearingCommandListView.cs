using System.Windows.Input;
using Xamarin.Forms;

namespace CalbeLia.Behaviors
{
    /// <summary>
    /// Attached ItemAppearingCommand: a row coming into view runs the command with the row's item
    /// when the command accepts that item (a list's load-more at its last row).
    /// </summary>
    public static class ItemAppearingCommandListView
    {
        public static readonly BindableProperty ItemAppearingCommandProperty =
            BindableProperty.CreateAttached("ItemAppearingCommand", typeof(ICommand), typeof(ItemAppearingCommandListView), null,
                propertyChanged: OnItemAppearingCommandChanged);

        public static ICommand GetItemAppearingCommand(BindableObject view) => (ICommand)view.GetValue(ItemAppearingCommandProperty);

        public static void SetItemAppearingCommand(BindableObject view, ICommand value) => view.SetValue(ItemAppearingCommandProperty, value);

        private static void OnItemAppearingCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (ListView)bindable;
            listView.ItemAppearing -= OnItemAppearing;
            if (newValue != null)
            {
                listView.ItemAppearing += OnItemAppearing;
            }
        }

        private static void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var command = GetItemAppearingCommand((ListView)sender);
            if (command != null && command.CanExecute(e.Item))
            {
                command.Execute(e.Item);
            }
        }
    }
}
