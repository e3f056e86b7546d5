/*
 * Sizes a stack layout to fit its children whenever it changes size, then asks the enclosing list
 * cell to remeasure so its row height follows.
 */
using CalbeLia.Views.Templates;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerProtectedLevelView : CustomToolbarContentPage {
        public ComputerProtectedLevelView() {
            InitializeComponent();
        }

        private void StackLayout_SizeChanged(object sender, System.EventArgs e) {
            if (sender is StackLayout stackLayout) {
                // Only the children's current heights are summed, so spacing and padding are not
                // counted; children of 40 and 60 give 100.
                stackLayout.HeightRequest = stackLayout.Children.Sum(c => c.Height);
                // If no enclosing ViewCell is found, the null check skips the remeasure.
                this.GetParent<ViewCell>(stackLayout)?.ForceUpdateSize();
            }
        }
    }
}
