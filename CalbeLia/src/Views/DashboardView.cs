/*
 * Rearranges five dashboard tiles in ComputersGrid to suit the device orientation. The constructor
 * applies the current orientation once, the orientation event then repeats that choice, and each
 * layout method rebuilds the grid at fixed cells.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;

using CalbeLia.ViewModels;
using CalbeLia.Views.Templates;
using CalbeLia.Models;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : CustomToolbarContentPage
    {
        public DashboardView()
        {            
			InitializeComponent();

            // Subscribed after InitializeComponent, so the grid and tiles already exist when the
            // handler runs.
            CrossDeviceOrientation.Current.OrientationChanged += OrientationChanged;
            var devOrientation = CrossDeviceOrientation.Current.CurrentOrientation;

			SetOrientationType(devOrientation.ToString());
		}

		void OrientationChanged(object sender, OrientationChangedEventArgs e)
		{
			SetOrientationType(e.Orientation.ToString());

		}

		private void SetOrientationType(string orientation)
		{
			// Android tablets map orientations inversely: Portrait or PortraitFlipped picks the
			// two-column layout and Landscape the single-column one, while other values leave the
			// grid unchanged.
			if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
			{
				if (orientation == "Portrait" || orientation == "PortraitFlipped")
				{
					HandleOrientationLandscape();
				}

				else if (orientation == "Landscape")
				{
					HandleOrientationPortrait();
				}
			}
			else
			{
				// Here PortraitFlipped and any unlisted value change nothing.
				if (orientation == "Portrait")
				{
					HandleOrientationPortrait();
				}
				else if (orientation == "Landscape" || orientation == "LandscapeFlipped")
				{
					HandleOrientationLandscape();
				}
			}
		}

		private void HandleOrientationPortrait()
		{
			// Clearing first stops tiles from being added twice; the tiles stack in column 0, rows
			// 0 to 4.
			ComputersGrid.Children.Clear();
			ComputersGrid.Children.Add(ComputerCount, 0, 0);
			ComputersGrid.Children.Add(ConsumedCapacity, 0, 1);
			ComputersGrid.Children.Add(Protected, 0, 2);
			ComputersGrid.Children.Add(Unprotected, 0, 3);
			ComputersGrid.Children.Add(Attention, 0, 4);
		}

		private void HandleOrientationLandscape()
		{
			ComputersGrid.Children.Clear();
			ComputersGrid.Children.Add(ComputerCount, 0, 0);
			// Pairs share rows 0 and 1, and Attention sits alone in row 2.
			ComputersGrid.Children.Add(ConsumedCapacity, 1, 0);
			ComputersGrid.Children.Add(Protected, 0, 1);
			ComputersGrid.Children.Add(Unprotected, 1, 1);
			ComputersGrid.Children.Add(Attention, 0, 2);
        }
    }
}
