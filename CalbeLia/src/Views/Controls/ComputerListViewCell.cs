/*
 * Defines a list cell carrying a bindable selected-item background color, which defaults to
 * Color.Default, for styles or bindings to set.
 */
using Xamarin.Forms;

namespace CalbeLia.Views.Controls
{
    public class ComputerListViewCell : ViewCell
    {
		/// <summary>
		/// Stores the value behind the SelectedItemBackgroundColor wrapper below.
		/// </summary>
		public static readonly BindableProperty SelectedItemBackgroundColorProperty =
			BindableProperty.Create("SelectedItemBackgroundColor", typeof(Color), typeof(ComputerListViewCell), Color.Default);

		public Color SelectedItemBackgroundColor
		{ 
			get => (Color)GetValue(SelectedItemBackgroundColorProperty); 
			set => SetValue(SelectedItemBackgroundColorProperty, value);
		}
	}
}
