using System;
using System.Globalization;
using Humanizer;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A number of hours as a duration, e.g. 24 gives "1 day" and 36 "1 day, 12 hours".
    /// </summary>
    public class HoursForDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : TimeSpan.FromHours(System.Convert.ToDouble(value)).Humanize(2, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
