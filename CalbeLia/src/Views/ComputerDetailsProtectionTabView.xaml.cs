using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsProtectionTabView : ContentView
    {
        public ComputerDetailsProtectionTabView()
        {
            InitializeComponent();
        }

        // This is a hacky way to make the StackLayout dynamically adjust its height when the text labels are longer than the available content width.
        // The stack layout is one row within a list view (each row being a policy), so it just has to be sized enough to accomodate whatever number of lines of text
        // the text label wants (which is unknown/variable per-row, hence this dynamic approach.
        private void StackLayout_SizeChanged(object sender, EventArgs e)
        {
            var sl = sender as StackLayout; 
            
            if (sl != null)
            {
                // The sum ignores spacing, which works only because the XAML sets Spacing="0" on
                // this layout.
                var h = sl.Children.Sum(c => c.Height);
                // The list row keeps its old height until the owning ViewCell is told to
                // remeasure, which is done next.
                sl.HeightRequest = h;               // Force the layout to adjust its height to the sum of the heights of all its children
                (this.GetParent<ViewCell>(sl))?.ForceUpdateSize();
            }
        }
    }
}
