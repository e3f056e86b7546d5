/*
 * Builds an about page from XAML and optionally hands it, a highlighter and three tabs to a tab
 * selection strategy.
 */
using CalbeLia.Views.TabSelection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPage
    {
        public AboutView ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named XAML elements exist
        /// before Setup receives them.
        /// </summary>
        public AboutView (ITabSelectionStrategy tabSelectionStrategy) : this()
		{
			tabSelectionStrategy.Setup(this, SelectedTabHighlighter, new[] { AboutTab, LicencingTab, EulaTab });
		}
    }
}
