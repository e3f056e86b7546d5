using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A date (UTC shown as local time) in the format given as parameter ("G" when none).
    /// </summary>
    public class DateForDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? (date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date).ToString(parameter as string ?? "G", culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
