/*
 * Lets a page's toolbar items come from a binding. Each change of the attached value clears the
 * page's ToolbarItems and copies in the items from the new sequence.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CalbeLia.Behaviors
{
    /// <summary>
    /// Attached ToolBarItemSource: the page's ToolbarItems are replaced by the bound items.
    /// </summary>
    public static class ToolbarItemsPageSource
    {
        public static readonly BindableProperty ToolBarItemSourceProperty =
            BindableProperty.CreateAttached("ToolBarItemSource", typeof(IEnumerable<ToolbarItem>), typeof(ToolbarItemsPageSource), null,
                propertyChanged: OnToolBarItemSourceChanged);

        public static IEnumerable<ToolbarItem> GetToolBarItemSource(BindableObject view) => (IEnumerable<ToolbarItem>)view.GetValue(ToolBarItemSourceProperty);

        public static void SetToolBarItemSource(BindableObject view, IEnumerable<ToolbarItem> value) => view.SetValue(ToolBarItemSourceProperty, value);

        private static void OnToolBarItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (Page)bindable;
            // The old items are cleared even when the new value is null, which leaves the toolbar
            // empty.
            page.ToolbarItems.Clear();
            // The sequence is copied once, when the property changes. Later changes to a bound
            // collection are not followed.
            if (newValue is IEnumerable<ToolbarItem> items)
            {
                foreach (var item in items)
                {
                    page.ToolbarItems.Add(item);
                }
            }
        }
    }
}
