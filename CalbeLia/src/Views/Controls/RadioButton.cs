/*
 * A Label that acts as a radio button, showing one of two glyph strings according to IsChecked. A
 * tap only ever sets IsChecked to true, never to false. Unchecking the other buttons of a group is
 * left to whatever binds IsChecked, which is two-way by default.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace CalbeLia.Views.Controls
{
    /// <summary>
    /// A FontAwesome circle glyph, filled when checked. A tap checks it and runs
    /// CheckedChangedCommand with CheckedChangedCommandParameter.
    /// </summary>
    public class RadioButton : Label
    {
        private const string CheckedGlyph = "\uf192";
        private const string UncheckedGlyph = "\uf10c";

        /// <summary>
        /// Text changes only in this callback, which runs when the value actually changes. The
        /// constructor therefore sets the unchecked glyph itself, to match the false default.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create("IsChecked", typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).Text = (bool)newValue ? CheckedGlyph : UncheckedGlyph);

        public static readonly BindableProperty CheckedChangedCommandProperty =
            BindableProperty.Create("CheckedChangedCommand", typeof(ICommand), typeof(RadioButton));

        public static readonly BindableProperty CheckedChangedCommandParameterProperty =
            BindableProperty.Create("CheckedChangedCommandParameter", typeof(object), typeof(RadioButton));

        public RadioButton()
        {
            Text = UncheckedGlyph;
            // A dynamic resource, so the font follows later changes to the FontAwesome resource.
            SetDynamicResource(FontFamilyProperty, "FontAwesome");
            // The command runs on every tap, even when the button was already checked. It is
            // skipped when it is null or when CanExecute returns false.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                IsChecked = true;
                if (CheckedChangedCommand?.CanExecute(CheckedChangedCommandParameter) == true)
                {
                    CheckedChangedCommand.Execute(CheckedChangedCommandParameter);
                }
            }) });
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public ICommand CheckedChangedCommand
        {
            get => (ICommand)GetValue(CheckedChangedCommandProperty);
            set => SetValue(CheckedChangedCommandProperty, value);
        }

        public object CheckedChangedCommandParameter
        {
            get => GetValue(CheckedChangedCommandParameterProperty);
            set => SetValue(CheckedChangedCommandParameterProperty, value);
        }
    }
}
