/*
 * One-way converter that shows a whole number with the culture's group separators.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A number with group separators, e.g. 12345 gives "12,345".
    /// </summary>
    public class NumberForDisplayConverter : IValueConverter
    {
        /// <summary>
        /// With de-DE, 12345 gives "12.345". Null gives an empty string, and a string value shows
        /// unchanged, since strings ignore the format.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.Format(culture, "{0:N0}", value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
