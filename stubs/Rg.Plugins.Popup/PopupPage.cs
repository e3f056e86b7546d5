// Stand-in for the Rg.Plugins.Popup package: the popup page and its fade animation setting.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(FadeAnimation), typeof(PopupPage));

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public FadeAnimation Animation
        {
            get => (FadeAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>How a popup comes and goes; the text-mode phone draws no frames, so it only names the effect.</summary>
    public class FadeAnimation
    {
    }
}
