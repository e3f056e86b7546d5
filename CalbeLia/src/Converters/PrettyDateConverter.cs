/*
 * Picks a relative or full display text for a backup date by comparing its local calendar date
 * with today.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// The last successful backup date: "Today 14:05", "Yesterday 09:12" or the date; "Never
    /// backed up" when there is none.
    /// </summary>
    public class PrettyDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
            {
                return "Never backed up";
            }

            date = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            // Days are counted by calendar date, not elapsed hours: 23:50 yesterday seen at 00:10
            // gives 1, so "Yesterday"; a future date gives a negative count and falls to the full
            // date.
            var days = (DateTime.Today - date.Date).Days;
            if (days == 0)
            {
                return "Today " + date.ToString("t", culture);
            }
            return days == 1 ? "Yesterday " + date.ToString("t", culture) : date.ToString("d MMM yyyy", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
