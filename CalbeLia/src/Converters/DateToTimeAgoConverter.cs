using System;
using System.Globalization;
using Humanizer;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A date as the time since then, e.g. "2 hours ago".
    /// </summary>
    public class DateToTimeAgoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.Humanize(culture: culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
