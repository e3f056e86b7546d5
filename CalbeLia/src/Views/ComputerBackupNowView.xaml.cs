/*
 * Defines a popup page from the Rg.Plugins.Popup library whose content is declared in XAML that is
 * compiled at build time.
 */
using System.Diagnostics.CodeAnalysis;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    /// <summary>
    /// Backup now popup
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class ComputerBackupNowView : PopupPage
    {
        public ComputerBackupNowView()
        {
            // Builds the elements declared in the paired XAML, so named elements exist only after
            // this call.
            InitializeComponent();
        }
    }
}
