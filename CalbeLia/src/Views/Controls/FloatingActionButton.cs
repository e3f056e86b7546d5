using Xamarin.Forms;

namespace CalbeLia.Views.Controls
{
    /// <summary>
    /// A round action button; the Android renderer draws it in ButtonColor with the button's image.
    /// </summary>
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create("ButtonColor", typeof(Color), typeof(FloatingActionButton), Color.Accent);

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }
    }
}
