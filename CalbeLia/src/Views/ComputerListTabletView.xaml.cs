/*
 * Code-behind for a tablet list page with a side-by-side list and details area, a filter panel
 * that fades in over an overlay, and tap highlighting for list cells. The constructor wires the
 * cell template and the platform-specific filter taps, and subscribes to orientation changes.
 * Those changes resize the list and details columns to fixed shares of the screen width. The two
 * tap handlers share lastCell, so only one cell stays highlighted.
 */
using CalbeLia.Models;
using CalbeLia.Views.Controls;
using CalbeLia.Views.Templates;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Refractored.XamForms.PullToRefresh;
using System;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerListTabletView : CustomToolbarContentPage
    {
        /// <summary>
        /// The one cell currently shown highlighted; ViewCell_Tapped resets it before highlighting
        /// another.
        /// </summary>
        private ViewCell lastCell;
        /// <summary>
        /// Stays true until ViewCell_Tapped_First has highlighted a cell once.
        /// </summary>
        private bool firstItem = true;
        public ComputerListTabletView()
        {
            InitializeComponent();
            computersList.ItemTemplate = new DataTemplate(CreateComputerCell);

            // Only Android and iOS tablets get filter taps; on other targets the overlay and icon
            // do nothing here.
            if (Device.RuntimePlatform == Device.Android)
            {
                OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new AsyncCommand(async () =>
                    {
                        // Fade first, then hide, so the panel is still visible while the 150 ms
                        // animation runs.
                        await FilterLayout.FadeTo(0, 150);
                        FilterLayout.IsVisible = false;
                        OverLay.IsVisible = false;
                    })
                });
                FilterIcon.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new AsyncCommand(() =>
                    {
                        OverLay.IsVisible = true;
                        FilterLayout.IsVisible = true;
                        // Opacity starts at zero so the FadeTo below animates the panel in from
                        // invisible.
                        FilterLayout.Opacity = 0;

                        FilterLayout.TranslationY = FilterIcon.GetAbsoluteLocation().Y + FilterIcon.Height;
                        // The panel is sized from the list column: for a 300-unit-wide list it
                        // sits 120 units from the left and asks for 200 units of width.
                        FilterLayout.TranslationX = listStackLayout.Width - 180;


                        FilterLayout.HeightRequest = 280;
                        FilterLayout.WidthRequest = listStackLayout.Width - 100;
                        return FilterLayout.FadeTo(1, 25);
                    })
                });
            }
            else if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new AsyncCommand(async () =>
                    {
                        await FilterLayout.FadeTo(0, 150);
                        FilterLayout.IsVisible = false;
                        OverLay.IsVisible = false;
                    })
                });
                FilterIcon.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new AsyncCommand(() =>
                    {
                        OverLay.IsVisible = true;
                        FilterLayout.IsVisible = true;
                        FilterLayout.Opacity = 0;
                        FilterLayout.HeightRequest = 280;
                        // This builds on the previous offset, so repeated taps accumulate: with a
                        // 20-unit icon, 0 becomes 50, which is at least 45, so it drops back to 0.
                        FilterLayout.TranslationY = FilterLayout.TranslationY + FilterIcon.Height + FilterIcon.Height + 10;
                        if (FilterLayout.TranslationY >= 45)
                        {
                            FilterLayout.TranslationY = FilterLayout.TranslationY - 50;
                        }
                       
                        FilterLayout.TranslationX = listStackLayout.Width - 180;
                        FilterLayout.WidthRequest = listStackLayout.Width - 100;
                        return FilterLayout.FadeTo(1, 25);
                    })
                });
            }
            CrossDeviceOrientation.Current.OrientationChanged += OrientationChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sets a starting panel width of two thirds of the page before any filter tap resets
            // it.
            FilterLayout.WidthRequest = Width / 1.5;
        }

        private void OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            SetOrientationType(e.Orientation);
            
        }

        private void SetOrientationType(DeviceOrientations orientation)
        {
            var orientationName = orientation.ToString();
            // Comparing the enum names matches the same cases as comparing the values; any other
            // orientation leaves the widths as they are.
            if (orientationName == DeviceOrientations.Landscape.ToString() || orientationName == DeviceOrientations.LandscapeFlipped.ToString())
            {
                // Pixel width over density gives device-independent units: 2048 px at density 2 is
                // 1024, giving columns of 307.2 and 716.8.
                double baseVal = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                listStackLayout.WidthRequest = (baseVal * 0.3);
                computersDeatilsStack.WidthRequest = (baseVal * 0.7);
            }
            else if (orientationName == DeviceOrientations.Portrait.ToString() || orientationName == DeviceOrientations.PortraitFlipped.ToString())
            {
                double baseVal = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                listStackLayout.WidthRequest = (baseVal * 0.25);
                computersDeatilsStack.WidthRequest = (baseVal * 0.75);
            }
        }

        private void ViewCell_Tapped(object sender, EventArgs e)
        {
            // Clear the old highlight first so that two cells are never shown selected at once.
            if (lastCell != null)
            {
                lastCell.View.BackgroundColor = Color.Transparent;
            }
            var viewCell = (ViewCell)sender;
            // A cell without a view is not highlighted, and lastCell keeps the earlier cell, whose
            // color was already cleared.
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.LightGray;
                lastCell = viewCell;
            }
        }

        private void ViewCell_Tapped_First(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only the first call highlights; it also sets lastCell so the next ViewCell_Tapped
            // clears that highlight.
            if (firstItem)
            {
                viewCell.View.BackgroundColor = Color.LightGray;
                lastCell = viewCell;
                firstItem = false;
            }

        }
    }
}
