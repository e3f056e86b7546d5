/*
 * A popup page whose content is defined in compiled XAML; its constructor does nothing but load
 * that markup.
 */
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CalbeLia.ViewModels;
using CalbeLia.Models;
using CalbeLia.Views.Controls;
using SeltezaRestClient;
using Acr.UserDialogs;

namespace CalbeLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComputerRestoreVMBackupSelectionView : Rg.Plugins.Popup.Pages.PopupPage
	{
		public ComputerRestoreVMBackupSelectionView()
		{
			// Must run before named XAML elements are touched.
			InitializeComponent();
		}
	}
}
