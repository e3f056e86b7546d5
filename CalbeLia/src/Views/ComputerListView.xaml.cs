/*
 * A Xamarin.Forms page that shows a list of computers and a filter panel which slides in beside
 * the filter icon when the icon is tapped and fades out when the overlay behind it is tapped. The
 * show and hide actions live in tap recognizers on FilterIcon and OverLay. On platforms other than
 * Android these recognizers are rebuilt for the current orientation, at construction and on each
 * orientation event from the device orientation plugin, so the panel's horizontal offset depends
 * on the orientation. The panel's width is kept at two thirds of the page width by OnAppearing and
 * OnSizeAllocated.
 */
using System;
using Acr.UserDialogs;
using SeltezaRestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.Extensions.Caching.Memory;
using Unity;
using CalbeLia.Views.Templates;
using Xamarin.Essentials;
using Plugin.DeviceOrientation.Abstractions;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerListView : CustomToolbarContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComputerListView()
        {
            InitializeComponent();
            // ComputersList exists only after InitializeComponent has loaded the XAML, so the
            // template can only be assigned after that call.
            ComputersList.ItemTemplate = CreateComputerItemTemplate();

            // The plugin's event is static, so this page keeps getting orientation events from
            // here on, and each one rebuilds the recognizers through OrientationChanged.
            Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged += OrientationChanged;


            // Each call replaces the tap recognizers of an earlier one, and the code below replaces
            // those of this call, so one tap runs one show or hide command.
            SetOrientationType(Plugin.DeviceOrientation.CrossDeviceOrientation.Current.CurrentOrientation.ToString());

            // On Android, SetOrientationType adds nothing, so Android always gets the pair added
            // at the end of the constructor, with no extra left shift.
            if (Device.RuntimePlatform != Device.Android)
            {
                OverLay.GestureRecognizers.Clear();
                FilterIcon.GestureRecognizers.Clear();
                var currentOrientation = Plugin.DeviceOrientation.CrossDeviceOrientation.Current.CurrentOrientation;
                // The orientation is matched by its enum name string, the same rule
                // SetOrientationType uses.
                if (currentOrientation.ToString() == DeviceOrientations.Portrait.ToString() || currentOrientation.ToString() == DeviceOrientations.PortraitFaceDown.ToString())
                {
                    OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            // The fade is awaited before the views are hidden so the 250 ms
                            // fade-out can be seen, since hiding first would make the panel vanish
                            // at once.
                            await FilterLayout.FadeTo(0, 250);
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
                            // Opacity is set to zero so the panel stays invisible while it is
                            // moved, and then it fades in over 250 ms.
                            FilterLayout.Opacity = 0;
                            // The panel's top sits 15 units below the icon's bottom. For example,
                            // an icon at Y 20 with height 30 gives a TranslationY of 65.
                            FilterLayout.TranslationY = FilterIcon.GetAbsoluteLocation().Y + FilterIcon.Height + 15;
                            // Width minus the panel width lines the panel's right edge up with the
                            // page's right edge. For example, a 400-wide page and a 266.67-wide
                            // panel give 134.33, and the portrait shift below brings that to
                            // 34.33.
                            FilterLayout.TranslationX = Width - FilterLayout.Width + 1;
                            FilterLayout.TranslationX -= 100;
                            // The panel reaches from its top to the bottom of the page. For
                            // example, a 700-high page with TranslationY 65 gives a HeightRequest
                            // of 635.
                            FilterLayout.HeightRequest = Height - FilterLayout.TranslationY;
                            return FilterLayout.FadeTo(1, 250);
                        })
                    });
                    // The return skips the default pair below, which has no portrait shift.
                    return;
                }
            }
            // This pair is used on Android and in any non-portrait orientation at startup. The
            // panel touches the right edge with no extra shift.
            OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new AsyncCommand(async () =>
                {
                    await FilterLayout.FadeTo(0, 250);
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
                    FilterLayout.TranslationY = FilterIcon.GetAbsoluteLocation().Y + FilterIcon.Height + 15;
                    FilterLayout.TranslationX = Width - FilterLayout.Width + 1;
                    FilterLayout.HeightRequest = Height - FilterLayout.TranslationY;
                    return FilterLayout.FadeTo(1, 250);
                })
            });
        }

        /// <summary>
        /// Takes the orientation as its enum name string. It replaces the handlers only on
        /// non-Android platforms and only for the Portrait, PortraitFaceDown, LandscapeLeft and
        /// LandscapeRight names. Any other name keeps them.
        /// </summary>
        private void SetOrientationType(string orientation)
        {
            // Android is left out, so rotating an Android device never changes the recognizers.
            if (Device.RuntimePlatform != Device.Android)
            {
                if (orientation == DeviceOrientations.Portrait.ToString() || orientation == DeviceOrientations.PortraitFaceDown.ToString())
                {
                    OverLay.GestureRecognizers.Clear();
                    FilterIcon.GestureRecognizers.Clear();
                    OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            await FilterLayout.FadeTo(0, 250);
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
                            FilterLayout.TranslationY = FilterIcon.GetAbsoluteLocation().Y + FilterIcon.Height + 15;
                            FilterLayout.TranslationX = Width - FilterLayout.Width + 1;
                            // The portrait shift here is 90, not the 100 the constructor uses, so
                            // after rotating back to portrait the panel sits 10 units further
                            // right than it did at startup.
                            FilterLayout.TranslationX -= 90;
                            FilterLayout.HeightRequest = Height - FilterLayout.TranslationY;
                            return FilterLayout.FadeTo(1, 250);
                        })
                    });
                    return;
                }
                else if (orientation == DeviceOrientations.LandscapeLeft.ToString() || orientation == DeviceOrientations.LandscapeRight.ToString())
                {
                    OverLay.GestureRecognizers.Clear();
                    FilterIcon.GestureRecognizers.Clear();
                    OverLay.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new AsyncCommand(async () =>
                        {
                            await FilterLayout.FadeTo(0, 250);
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
                            // Landscape uses the same vertical placement as portrait and differs
                            // only by having no left shift.
                            FilterLayout.TranslationY = FilterIcon.GetAbsoluteLocation().Y + FilterIcon.Height + 15;
                            FilterLayout.TranslationX = Width - FilterLayout.Width + 1;
                            FilterLayout.HeightRequest = Height - FilterLayout.TranslationY;
                            return FilterLayout.FadeTo(1, 250);
                        })
                    });
                }
            }
        }

        /// <summary>
        /// Runs on every orientation change reported by the plugin, which puts the pair of
        /// recognizers for the new orientation in place of the old.
        /// </summary>
        private void OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // ToString gives the enum member name, which is what SetOrientationType compares
            // against.
            SetOrientationType(e.Orientation.ToString());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Panel width is two thirds of the page width. For example, a 400-wide page gives
            // 266.67. Before the first layout Width is still -1, so OnSizeAllocated sets it again.
            FilterLayout.WidthRequest = (Width) / 1.5;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // This runs on every size change, including the one after a rotation, so the panel
            // width follows the new page width. For example, an 800-wide landscape page gives
            // 533.33.
            FilterLayout.WidthRequest = width / 1.5;
        }
    }
}
