/*
 * Builds the list's cell template: each cell stacks a computer item view above a styled separator
 * line.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalbeLia.ViewModels;
using SeltezaRestClient;

namespace CalbeLia.Views {
	public partial class ComputerListView : Views.Templates.CustomToolbarContentPage {
        private DataTemplate CreateComputerItemTemplate() {
            // The factory runs for each cell the list creates, so every cell gets its own views.
            return new DataTemplate(() => {
                var itemTemplate = new Templates.ComputerItemTemplate();
                itemTemplate.SetBinding(Templates.ComputerItemTemplate.ParentContextProperty, new Binding("BindingContext", source: This));

                object separatorStyle;
                // Page resources win; application resources are the fallback. If neither has
                // "Separator", separatorStyle stays null and the separator gets no style.
                if (!Resources.TryGetValue("Separator", out separatorStyle) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("Separator", out separatorStyle);

                var separator = new BoxView {
                    Style = (Style)separatorStyle
                };

                // Zero margin, padding and spacing keep the separator flush under the item.
                var layout = new StackLayout {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0
                };
                layout.Children.Add(itemTemplate);
                layout.Children.Add(separator);

                return new ViewCell {
                    View = layout
                };
            });
        }
	}
}
