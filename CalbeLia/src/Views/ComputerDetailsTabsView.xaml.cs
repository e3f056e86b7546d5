/*
 * Builds the computer details tab container from its XAML, then gives the tab selection strategy
 * from the configured Unity container this view, the selected-tab highlighter and the protection,
 * backups and details tabs.
 */
using CalbeLia.ViewModels.Base;
using CalbeLia.Views.TabSelection;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    /// <summary>
    ///     Computer details tabs container.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsTabsView : ContentView
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public ComputerDetailsTabsView()
        {
            // Must run before Setup, because the named tab and highlighter elements are only
            // assigned here.
            InitializeComponent();

            // Tab switching depends on which strategy the container has registered.
            var tabSelectionStrategy = Locator.GetConfiguredContainer().Resolve<ITabSelectionStrategy>();
            tabSelectionStrategy.Setup(this, SelectedTabHighlighter, ProtectionTab, BackupsTab, DetailsTab);
        }
    }
}
