using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// True for false, false for true; a missing value (null) gives false.
    /// </summary>
    public class NegativeBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && !b;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && !b;
    }
}
