// Stand-in for the Refractored.XamForms.PullToRefresh package: a layout whose pull, made by the stand-in phone, runs its refresh command.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    /// <summary>
    /// Unlike the real package, this stub has no RefreshColor or RefreshBackgroundColor properties
    /// and no renderer. Pull stands in for the gesture.
    /// </summary>
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public static readonly BindableProperty RefreshCommandParameterProperty =
            BindableProperty.Create(nameof(RefreshCommandParameter), typeof(object), typeof(PullToRefreshLayout));

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public object RefreshCommandParameter
        {
            get => GetValue(RefreshCommandParameterProperty);
            set => SetValue(RefreshCommandParameterProperty, value);
        }

        /// <summary>What a finger pulling the content down does.</summary>
        public void Pull()
        {
            var command = RefreshCommand;
            if (!IsPullToRefreshEnabled || IsRefreshing || command == null || !command.CanExecute(RefreshCommandParameter))
            {
                return;
            }

            // Set as the platform does, so a one-way binding on IsRefreshing stays in place.
            ((IElementController)this).SetValueFromRenderer(IsRefreshingProperty, true);
            command.Execute(RefreshCommandParameter);
        }
    }
}
