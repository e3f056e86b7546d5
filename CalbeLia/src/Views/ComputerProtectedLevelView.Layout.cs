/*
 * Builds the protection page in code. It shows the computer header, then the protection level with
 * a warning overlay and text that appear while ShowProtectionLevelThresholdWarning is true, then a
 * tab strip whose only content is the bound policies list. Everything stays hidden until
 * PageLoaded becomes true.
 */
using System.Linq;
using CalbeLia.Behaviors;
using CalbeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    public partial class ComputerProtectedLevelView : Templates.CustomToolbarContentPage
    {
        private Label ProtectionLabel;
        private Grid ProtectionTab;
        private Grid BackupsTab;
        private Grid DetailsTab;
        private BoxView SelectedTabHighlighter;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            var calendarIcon = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("FontAwesomeStyle")
            };
            calendarIcon.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            calendarIcon.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Binding("BindingContext.ComputerProtectedDetail.ProtectedLevel.Color", source: this) });
            calendarIcon.Setters.Add(new Setter { Property = Label.TextProperty, Value = FindStaticResource("Icon_Calendar") });
            calendarIcon.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("ExtraBigSize") });
            Resources.Add("CalendarIcon", calendarIcon);

            Title = "Protection";
            this.SetBinding(ToolbarItemsPageSource.ToolBarItemSourceProperty, "ToolbarItems");

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var pageLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(pageLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);
            pageLayout.SetBinding(VisualElement.IsVisibleProperty, "PageLoaded");

            var contentLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            // Computer header
            var computerHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(10)
            };
            var computerIcon = new Label
            {
                Style = (Style)FindStaticResource("ComputerIconStyle"),
                Text = (string)FindStaticResource("Icon_Computer"),
                Margin = new Thickness(0, 0, 10, 0)
            };
            computerHeader.Children.Add(computerIcon);

            var computerInfo = new StackLayout { Spacing = 0 };
            var computerNameLabel = new Label { Style = (Style)FindStaticResource("SubHeadingBoldTextStyle") };
            computerNameLabel.SetBinding(Label.TextProperty, "ComputerProtectedDetail.Computer.DisplayName");
            computerInfo.Children.Add(computerNameLabel);
            var protectionTypeLabel = new Label { Style = (Style)FindStaticResource("SmallLightTextStyle") };
            protectionTypeLabel.SetBinding(Label.TextProperty, "ComputerProtectedDetail.Computer.ProtectionTypeName");
            computerInfo.Children.Add(protectionTypeLabel);
            computerHeader.Children.Add(computerInfo);
            contentLayout.Children.Add(computerHeader);

            // Protection level
            var protectionLevelLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Layout<View> protectionIconLayout = new RelativeLayout
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            ProtectionLabel = new Label
            {
                Style = (Style)FindStaticResource("ProtectionIcon"),
                HeightRequest = 30
            };
            ProtectionLabel.SetBinding(Label.TextColorProperty, "ComputerProtectedDetail.ProtectedLevel.Color");
            protectionIconLayout.Children.Add(ProtectionLabel);

            var warningBackground = new Label
            {
                Style = (Style)FindStaticResource("AttentionOverlayIcon"),
                Text = "circle",
                TextColor = (Color)FindStaticResource("Color_Background")
            };
            warningBackground.SetBinding(VisualElement.IsVisibleProperty, "ShowProtectionLevelThresholdWarning");
            RelativeLayout.SetYConstraint(warningBackground, Constraint.RelativeToView(ProtectionLabel, (parent, view) => view.Height));
            RelativeLayout.SetXConstraint(warningBackground, Constraint.RelativeToView(ProtectionLabel, (parent, view) => view.Width * 1.15));
            protectionIconLayout.Children.Add(warningBackground);

            var warningIcon = new Label
            {
                Style = (Style)FindStaticResource("AttentionOverlayIcon")
            };
            warningIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowProtectionLevelThresholdWarning");
            RelativeLayout.SetYConstraint(warningIcon, Constraint.RelativeToView(ProtectionLabel, (parent, view) => view.Height));
            RelativeLayout.SetXConstraint(warningIcon, Constraint.RelativeToView(ProtectionLabel, (parent, view) => view.Width * 1.15));
            protectionIconLayout.Children.Add(warningIcon);
            protectionLevelLayout.Children.Add(protectionIconLayout);

            var protectionTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var levelNameLabel = new Label { Style = (Style)FindStaticResource("ListItemHeadingStyle") };
            levelNameLabel.SetBinding(Label.TextProperty, "ComputerProtectedDetail.ProtectedLevel.NameForDisplay");
            protectionTextLayout.Children.Add(levelNameLabel);
            var levelDescriptionLabel = new Label { Style = (Style)FindStaticResource("ListItemTextStyle") };
            levelDescriptionLabel.SetBinding(Label.TextProperty, "ComputerProtectedDetail.ProtectedLevel.Description");
            protectionTextLayout.Children.Add(levelDescriptionLabel);
            var thresholdWarningLabel = new Label
            {
                Style = (Style)FindStaticResource("ThresholdWarning"),
                IsVisible = false
            };
            thresholdWarningLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowProtectionLevelThresholdWarning");
            protectionTextLayout.Children.Add(thresholdWarningLabel);
            protectionLevelLayout.Children.Add(protectionTextLayout);
            contentLayout.Children.Add(protectionLevelLayout);

            // Tabs
            var tabsGrid = new Grid
            {
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            ProtectionTab = new Grid();
            Grid.SetColumn(ProtectionTab, 0);
            Grid.SetRow(ProtectionTab, 0);
            tabsGrid.Children.Add(ProtectionTab);

            BackupsTab = new Grid();
            Grid.SetColumn(BackupsTab, 1);
            Grid.SetRow(BackupsTab, 0);
            var policiesTabLabel = new Label
            {
                Text = "POLICIES",
                Style = (Style)FindStaticResource("TabTextStyle")
            };
            BackupsTab.Children.Add(policiesTabLabel);
            tabsGrid.Children.Add(BackupsTab);

            DetailsTab = new Grid();
            Grid.SetColumn(DetailsTab, 2);
            Grid.SetRow(DetailsTab, 0);
            tabsGrid.Children.Add(DetailsTab);

            var highlighterGrid = new Grid();
            Grid.SetColumn(highlighterGrid, 0);
            Grid.SetColumnSpan(highlighterGrid, 3);
            Grid.SetRow(highlighterGrid, 1);
            SelectedTabHighlighter = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("Color_GardetecRed"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };
            highlighterGrid.Children.Add(SelectedTabHighlighter);
            tabsGrid.Children.Add(highlighterGrid);

            var tabBorder = new Grid { Style = (Style)FindStaticResource("TabBorderStyle") };
            Grid.SetColumn(tabBorder, 0);
            Grid.SetColumnSpan(tabBorder, 3);
            Grid.SetRow(tabBorder, 2);
            tabsGrid.Children.Add(tabBorder);

            var tabContentGrid = new Grid();
            Grid.SetColumn(tabContentGrid, 0);
            Grid.SetColumnSpan(tabContentGrid, 3);
            Grid.SetRow(tabContentGrid, 3);
            var policiesLayout = new StackLayout();
            var policiesList = new ListView
            {
                HasUnevenRows = true,
                IsVisible = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreatePolicyCell)
            };
            policiesList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "ComputerProtectedDetail.ProtectedLevel.Policies");
            policiesLayout.Children.Add(policiesList);
            tabContentGrid.Children.Add(policiesLayout);
            tabsGrid.Children.Add(tabContentGrid);
            contentLayout.Children.Add(tabsGrid);

            pageLayout.Children.Add(contentLayout);
            rootLayout.Children.Add(pageLayout);
            Content = rootLayout;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, then falls back to the application's
        /// resources; an app-level miss throws KeyNotFoundException.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
