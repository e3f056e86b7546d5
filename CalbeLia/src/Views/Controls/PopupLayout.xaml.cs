/*
 * A Frame-based popup whose XAML-defined parts are built by InitializeComponent, exposing bindable
 * title, subtitle, validation message and OK/cancel command properties. Setting ValidationMessage
 * recomputes HasValidationMessage through a property-changed callback, so the flag follows the
 * message. BodyContent is not bindable and forwards straight to the bodyContent element.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CalbeLia.Views.Controls
{
    /// <summary>
    /// Add BodyContent to show a popup with some buttons to accept/cancel operations
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupLayout : Frame
    {
        public PopupLayout()
        {
            // Must run before BodyContent is read or written, because it creates the bodyContent
            // element that property uses.
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Until a value is set, the title shows the default "Title Here"; TwoWay lets changes flow
        /// back to a bound source.
        /// </summary>
        public static BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(PopupLayout), "Title Here", BindingMode.TwoWay);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static BindableProperty SubTitleProperty =
            BindableProperty.Create("SubTitle", typeof(string), typeof(PopupLayout), "", BindingMode.TwoWay);

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public static BindableProperty ValidationMessageProperty =
            BindableProperty.Create("ValidationMessage", typeof(string), typeof(PopupLayout), "", BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is PopupLayout control)
                {
                    // The flag is the negation of the StringExtensions check on the new message; a
                    // non-string value becomes null through the as cast before the check.
                    control.HasValidationMessage = StringExtensions.IsTrimmedNullOrEmpty(newValue as string) == false;
                }
            });

        public string ValidationMessage
        {
            get { return (string)GetValue(ValidationMessageProperty); }
            set { SetValue(ValidationMessageProperty, value); }
        }

        public static BindableProperty HasValidationMessageProperty =
            BindableProperty.Create("HasValidationMessage", typeof(bool), typeof(PopupLayout), false, BindingMode.TwoWay);

        /// <summary>
        /// Setting this directly holds only until the next ValidationMessage change, when the
        /// callback overwrites it.
        /// </summary>
        public bool HasValidationMessage
        {
            get { return (bool)GetValue(HasValidationMessageProperty); }
            set { SetValue(HasValidationMessageProperty, value); }
        }

        /// <summary>
        /// A plain property rather than a BindableProperty, so it cannot be a binding target; its
        /// value is stored in bodyContent.Content.
        /// </summary>
        public View BodyContent
        {
            get
            {
                return bodyContent.Content;
            }
            set
            {
                bodyContent.Content = value;
            }
        }

        /// <summary>
        /// Null by default; this class never invokes OkCommand or CancelCommand itself.
        /// </summary>
        public static BindableProperty OkCommandProperty =
            BindableProperty.Create("OkCommand", typeof(ICommand), typeof(PopupLayout), null, BindingMode.TwoWay);

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        public static BindableProperty CancelCommandProperty =
            BindableProperty.Create("CancelCommand", typeof(ICommand), typeof(PopupLayout), null, BindingMode.TwoWay);

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }
        #endregion Properties
    }
}
