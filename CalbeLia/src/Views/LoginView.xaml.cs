/*
 * Login page code-behind that lays out the page for the device's orientation and rebuilds that
 * layout whenever the orientation plugin reports a change. The constructor chains the Enter key
 * from username to password and then to the sign-in command. SetOrientationType empties LoginGrid,
 * MiddleImageGrid and ImageGrid and re-adds the same named XAML elements into new cells. On iOS it
 * then calls SetMargin to apply the platform's safe-area insets.
 */
using System;
using Newtonsoft.Json;
using CalbeLia.Interfaces;
using SeltezaRestClient;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalbeLia.ViewModels;
using CalbeLia.Services;

namespace CalbeLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginView : ContentPage
	{
		public LoginView()
		{ 
            NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

            // Completing the username moves focus to the password entry, so the user can go from
            // field to field with the keyboard.
            Username.Completed += (object sender, EventArgs e) =>
            {
                Password.Focus();
            };
            Password.Completed += (object sender, EventArgs e) =>
            {
                // Sign-in runs only when the username has non-whitespace text; an empty password
                // still submits.
                if (!Username.Text.IsTrimmedNullOrEmpty())
                {
                   SignIn.Command.Execute(null);
                }
            };

            
            // The event only fires on a change, so the next line applies the layout for the
            // orientation the page starts in.
            CrossDeviceOrientation.Current.OrientationChanged += OrientationChanged;
            SetOrientationType(CrossDeviceOrientation.Current.CurrentOrientation.ToString());
        }

        private void SetOrientationType(string orientation)
        {
            // Orientations are compared as strings, so both callers convert the plugin's enum with
            // ToString. A value that matches neither branch leaves the previous layout in place.
            if (orientation == DeviceOrientations.Portrait.ToString())
            {
                TitleBar.IsVisible = true;
                // Children and definitions are cleared first so repeated calls do not stack rows,
                // columns or duplicate children.
                LoginGrid.Children.Clear();
                LoginGrid.ColumnDefinitions.Clear();
                LoginGrid.RowDefinitions.Clear();
                //COLUMN DEFINITIONS
                LoginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                //ROW DEFINITIONS
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Portrait uses four rows: star, auto, star, and a zero-height row 3 that holds
                // ImageStack and hides it.
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });

                MiddleImageGrid.Children.Clear();
                MiddleImageGrid.RowDefinitions.Clear();
                MiddleImageGrid.ColumnDefinitions.Clear();

                MiddleImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                MiddleImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                // The auto cell sizes to AboutSelteza, so it is visible in portrait.
                MiddleImageGrid.Children.Add(AboutSelteza, 0, 0);

                LoginGrid.Children.Add(TitleRow, 0, 0);
                LoginGrid.Children.Add(ImageRow, 0, 1);
                LoginGrid.Children.Add(LoginRow, 0, 2);

                ImageGrid.Children.Clear();
                ImageGrid.RowDefinitions.Clear();
                ImageGrid.ColumnDefinitions.Clear();
                // A 0 by 0 cell collapses the landscape image, so only AboutSelteza shows in portrait.
                ImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                ImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
                ImageGrid.Children.Add(AboutSelteza_Landscape, 0, 0);
                LoginGrid.Children.Add(ImageStack, 0, 3);

            }
            else if (orientation == DeviceOrientations.Landscape.ToString() ||
                     orientation == DeviceOrientations.LandscapeFlipped.ToString())
            {
                TitleBar.IsVisible = false;
                LoginGrid.Children.Clear();
                LoginGrid.ColumnDefinitions.Clear();
                LoginGrid.RowDefinitions.Clear();

                //COLUMN DEFINITIONS
                LoginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Landscape uses two equal star columns: title, image and login on the left,
                // ImageStack on the right.
                LoginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                //ROW DEFINITIONS
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Row 1 has zero height, so ImageRow collapses in landscape.
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                LoginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Only Android collapses the middle image here; on iOS MiddleImageGrid keeps its
                // earlier contents.
                if (Device.RuntimePlatform == Device.Android)
                {
                    MiddleImageGrid.Children.Clear();
                    MiddleImageGrid.RowDefinitions.Clear();
                    MiddleImageGrid.ColumnDefinitions.Clear();

                    MiddleImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                    MiddleImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
                    MiddleImageGrid.Children.Add(AboutSelteza, 0, 0);
                }

                ImageGrid.Children.Clear();
                ImageGrid.RowDefinitions.Clear();
                ImageGrid.ColumnDefinitions.Clear();
                ImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                ImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                ImageGrid.Children.Add(AboutSelteza_Landscape, 0, 0);
                // AspectFit keeps the landscape image's proportions inside its auto-sized cell.
                AboutSelteza_Landscape.Aspect = Aspect.AspectFit;
                OuterStack.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                LoginGrid.Children.Add(TitleRow, 0, 0);
                LoginGrid.Children.Add(ImageRow, 0, 1);
                LoginGrid.Children.Add(LoginRow, 0, 2);
                LoginGrid.Children.Add(ImageStack, 1, 0);
                // The span covers rows 0 and 1, but row 1 has zero height, so ImageStack
                // effectively matches row 0's height.
                Grid.SetRowSpan(ImageStack, 2);

            }

            // This runs after every layout pass, including one where the orientation matched
            // neither branch.
            if (Device.RuntimePlatform == Device.iOS)
            {
                SetMargin();
            }

        }

        private void SetMargin()
        {
            // The insets come from the platform service registered for IPlatformSpecificItems.
            var thickness = DependencyService.Get<IPlatformSpecificItems>().GetInsetsOfSafeArea();
            try
            {
                // A bottom inset on its own does not trigger any adjustment.
                if (thickness.Top > 0 || thickness.Left > 0 || thickness.Right > 0)
                {
                    double top;
                    if (TitleBar.IsVisible)
                    {
                        // For example, a top inset of 44 with the title bar showing gives a top
                        // margin of 28.
                        top = thickness.Top - 16; //take the 16 px that we need off so that it works with our layout
                    }
                    else
                    {
                        top = thickness.Top;
                    }

                    TitleText.Margin = new Thickness(TitleText.Margin.Left, top, TitleText.Margin.Right, TitleText.Margin.Bottom);
                    // The left, right and bottom padding are replaced by the insets, and the
                    // existing top padding is kept.
                    OuterStack.Padding = new Thickness(thickness.Left, OuterStack.Padding.Top, thickness.Right, thickness.Bottom);
                }
            }
            catch(Exception ex)
            {
                // The message is only read, so after a failure the margin and padding stay as they
                // were.
                var message = ex.Message;
            }
        }

        private void OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // The handler reuses the same string-based path that the constructor uses.
            SetOrientationType(e.Orientation.ToString());
        }
    }
}
