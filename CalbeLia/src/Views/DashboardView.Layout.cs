/*
 * Builds the dashboard page in code. Five tiles sit in one grid column: computer count, consumed
 * capacity, and the three traffic-light counts. Below them is a "last updated" label, and
 * everything is inside a pull-to-refresh scroll view. Tile values bind through converters taken
 * from resources, and taps bind by path to commands on the view model. The refresh spinner follows
 * IsBusy, and the content fades in when PageLoaded turns true. OnBindingContextChanged keeps the
 * page subscribed to the current DashboardViewModel only.
 */
namespace CalbeLia.Views
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using CalbeLia.Actions;
    using CalbeLia.Behaviors;
    using CalbeLia.Models;
    using CalbeLia.ViewModels;
    using Plugin.DeviceOrientation.Abstractions;
    using Refractored.XamForms.PullToRefresh;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class DashboardView : Templates.CustomToolbarContentPage
    {
        /// <summary>
        /// The view model the page is currently subscribed to, kept so the handler can be removed
        /// when the binding context changes.
        /// </summary>
        private DashboardViewModel _viewModel;

        /// <summary>
        /// Holds the five tiles, one per row, all in column 0.
        /// </summary>
        private Grid ComputersGrid;
        private StackLayout ComputerCount;
        private StackLayout ConsumedCapacity;
        private StackLayout Protected;
        private StackLayout Unprotected;
        private StackLayout Attention;

        /// <summary>
        /// Re-raises the change notification once a minute so the bound "time ago" text is
        /// recomputed. The recursive call is not awaited, so each call schedules the next and the
        /// loop runs for the page's lifetime.
        /// </summary>
        public async Task SetTimeAgo()
        {
            await Task.Delay(TimeSpan.FromMinutes(1));
            // nameof yields only the last name, "LastUpdated", and the event is raised on this
            // page, not on the view model.
            OnPropertyChanged(nameof(DashboardViewModel.DashboardModel.LastUpdated));
            SetTimeAgo();
        }

        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        protected override void OnBindingContextChanged()
        {
            // Detaches from the previous view model before switching, so a replaced model no
            // longer raises handlers on this page.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }

            // A context that is not a DashboardViewModel, or none, leaves the page with no model.
            _viewModel = BindingContext as DashboardViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }
        
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the whole dashboard model get past this point. Changes to single
            // properties are ignored.
            if (!e.PropertyName.Equals(nameof(DashboardViewModel.DashboardModel)))
            {
                return;
            }

            if (_viewModel == null)
            {
                return;
            }
        }

        /// <summary>
        /// The styles are added to Resources before the tiles are built, because CreateTile looks
        /// up IconStyle and DashboardTextStyle through FindResource.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Title = "Dashboard";
            this.SetBinding(ToolbarItemsPageSource.ToolBarItemSourceProperty, "ToolbarItems");

            var iconStyle = new Style(typeof(Label)) { BasedOn = (Style)FindResource("FontAwesomeStyle") };
            iconStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindResource("ExtraBigSize") });
            iconStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 45d });
            iconStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            iconStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            Resources.Add("IconStyle", iconStyle);

            var dashboardTextStyle = new Style(typeof(Label)) { BasedOn = (Style)FindResource("HeadingBoldTextStyle") };
            dashboardTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindResource("BigSize") });
            Resources.Add("DashboardTextStyle", dashboardTextStyle);

            var lastUpdatedStyle = new Style(typeof(Label)) { BasedOn = (Style)FindResource("NormalLightTextStyle") };
            lastUpdatedStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.EndAndExpand });
            lastUpdatedStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            lastUpdatedStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 15, 0) });
            Resources.Add("LastUpdatedStyle", lastUpdatedStyle);

            ComputersGrid = new Grid { RowSpacing = 10, ColumnSpacing = 10 };

            ComputerCount = CreateTile(0, "AutomationId_ComputersStack", "ComputerCountTapped", "Icon_Computer", null,
                "Computers", "DashboardModel.ComputerCount", "NumberForDisplayConverter", null);
            ComputersGrid.Children.Add(ComputerCount);

            ConsumedCapacity = CreateTile(1, null, null, "Icon_ConsumedCapacity", "Color_ConsumedCapacity",
                "Consumed", "DashboardModel.ConsumedCapacity", "BytesForDisplayConverter", "Color_Background");
            ComputersGrid.Children.Add(ConsumedCapacity);

            Protected = CreateTile(2, "ProtectedStack", "ProtectedTileTapped", "Icon_Protected", "Color_Healthy",
                "Protected", "DashboardModel.GreenTrafficLight", "NumberForDisplayConverter", null);
            ComputersGrid.Children.Add(Protected);

            Unprotected = CreateTile(3, "UnprotectedStack", "UnprotectedTileTapped", "Icon_Unprotected", "Color_Warning",
                "Unprotected", "DashboardModel.AmberTrafficLight", "NumberForDisplayConverter", null);
            ComputersGrid.Children.Add(Unprotected);

            Attention = CreateTile(4, "AutomationId_Attention", "AttentionTileTapped", "Icon_Attention", "Color_Error",
                "Attention", "DashboardModel.RedTrafficLight", "NumberForDisplayConverter", null);
            ComputersGrid.Children.Add(Attention);

            var lastUpdatedLabel = new Label { Style = (Style)FindResource("LastUpdatedStyle") };
            lastUpdatedLabel.SetBinding(Label.TextProperty, new Binding(
                "DashboardModel.LastUpdated",
                converter: (IValueConverter)FindResource("DateToTimeAgoConverter"),
                stringFormat: "Last updated {0}"));

            var dashboardStack = new StackLayout
            {
                Margin = new Thickness(10),
                Spacing = 10,
                AutomationId = "DashBoardStack"
            };
            dashboardStack.Children.Add(ComputersGrid);
            dashboardStack.Children.Add(lastUpdatedLabel);

            var scrollView = new ScrollView { Content = dashboardStack };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, "PageLoaded");
            var pageLoadedTrigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = new Binding("PageLoaded"),
                Value = "True"
            };
            pageLoadedTrigger.EnterActions.Add(new FadeEnableAction { Enable = true });
            scrollView.Triggers.Add(pageLoadedTrigger);

            var refreshLayout = new PullToRefreshLayout
            {
                IsPullToRefreshEnabled = true,
                Content = scrollView
            };
            refreshLayout.SetBinding(PullToRefreshLayout.RefreshCommandProperty, "RefreshCommand");
            refreshLayout.SetBinding(PullToRefreshLayout.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            Content = refreshLayout;
        }

        /// <summary>
        /// Puts the tile in the given grid row of column 0. A null automation id, tap command path
        /// or color key leaves that setting at its default, so a tile without a command path does
        /// not respond to taps.
        /// </summary>
        private StackLayout CreateTile(int row, string automationId, string tappedCommandPath, string iconKey, string iconColorKey,
            string caption, string valuePath, string converterKey, string chevronColorKey)
        {
            // The children are laid out left to right: icon, text block, chevron.
            var tile = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (automationId != null)
            {
                tile.AutomationId = automationId;
            }

            // Rows are given as 0 to 4 with no row definitions, so the grid adds auto rows for
            // them.
            Grid.SetRow(tile, row);
            Grid.SetColumn(tile, 0);

            if (tappedCommandPath != null)
            {
                var tapGesture = new TapGestureRecognizer();
                // The path resolves against the inherited binding context. For example,
                // "ProtectedTileTapped" binds to the command of that name on the view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, tappedCommandPath);
                tile.GestureRecognizers.Add(tapGesture);
            }

            // A missing icon key gives null text, because FindResource returns null and the string
            // cast passes it through.
            var icon = new Label
            {
                Style = (Style)FindResource("IconStyle"),
                Text = (string)FindResource(iconKey)
            };
            if (iconColorKey != null)
            {
                icon.TextColor = (Color)FindResource(iconColorKey);
            }

            tile.Children.Add(icon);

            var texts = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
                AlignItems = FlexAlignItems.Center,
                AlignContent = FlexAlignContent.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Lets the text block take the width between the icon and the chevron. Long captions
            // wrap onto a second line there instead of pushing the chevron out.
            FlexLayout.SetGrow(texts, 1);

            var captionLabel = new Label
            {
                Style = (Style)FindResource("DashboardTextStyle"),
                Text = caption
            };
            // The caption grows to fill its line, which pushes the value to the end of the row.
            FlexLayout.SetGrow(captionLabel, 1);
            texts.Children.Add(captionLabel);

            var valueLabel = new Label { Style = (Style)FindResource("DashboardTextStyle") };
            // For example, the Consumed tile binds DashboardModel.ConsumedCapacity through
            // BytesForDisplayConverter. If the converter key is missing, the converter is null and
            // the raw value is shown.
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, converter: (IValueConverter)FindResource(converterKey)));
            texts.Children.Add(valueLabel);

            tile.Children.Add(texts);

            var chevron = new Label
            {
                Style = (Style)FindResource("ChevronRightIcon"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End
            };
            if (chevronColorKey != null)
            {
                // Only the Consumed tile passes a chevron color. The other tiles keep the color
                // from the ChevronRightIcon style.
                chevron.TextColor = (Color)FindResource(chevronColorKey);
            }

            tile.Children.Add(chevron);

            return tile;
        }

        /// <summary>
        /// Page resources are searched first, so the styles added in InitializeComponent hide
        /// application keys of the same name. Returns null when neither holds the key, and the
        /// callers' casts then give null, or throw for Color.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The null check on Application.Current means the lookup returns null when no
            // application exists, instead of throwing.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
