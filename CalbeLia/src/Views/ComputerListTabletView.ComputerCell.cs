/*
 * Builds the ListView cell for each computer: a zero-spacing stack holding a ComputerItemTemplate
 * and a separator BoxView, with the cell's Appearing and Tapped events sent to handlers on this
 * page. FindStyle supplies the separator's style from the resource dictionaries.
 */
using CalbeLia.ViewModels;
using CalbeLia.Views.Templates;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    public partial class ComputerListTabletView : CustomToolbarContentPage
    {
        private object CreateComputerCell()
        {
            var cell = new ViewCell();
            cell.Appearing += ViewCell_Tapped_First;
            cell.Tapped += ViewCell_Tapped;

            var layout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0
            };

            var itemTemplate = new ComputerItemTemplate
            {
                BackgroundColor = Color.Transparent
            };
            // Binds the template's ParentContext to the BindingContext of This, so the template
            // can reach that context while the cell's own binding context stays the list item.
            itemTemplate.SetBinding(ComputerItemTemplate.ParentContextProperty, new Binding("BindingContext", source: This));
            layout.Children.Add(itemTemplate);

            var separator = new BoxView
            {
                Style = FindStyle("Separator")
            };
            layout.Children.Add(separator);

            cell.View = layout;
            return cell;
        }

        private Style FindStyle(string key)
        {
            object value;
            // Page resources are checked before application resources. If the page has the key but
            // its value is not a Style, the method returns null without checking the application.
            // A missing key also yields null, which leaves the separator with its default look.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            return null;
        }
    }
}
