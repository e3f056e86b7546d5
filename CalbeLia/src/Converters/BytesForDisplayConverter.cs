/*
 * One-way converter for byte counts. Only long, int and double go through ByteSize; null shows as
 * an empty string.
 */
using System;
using System.Globalization;
using ByteSizeLib;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A byte count as text, e.g. 1536 gives "1.54 KB"; other values show their own text.
    /// </summary>
    public class BytesForDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                // Other numeric types, such as float or decimal, fall to the default case and show
                // as plain numbers.
                case long _:
                case int _:
                case double _:
                    return ByteSize.FromBytes(System.Convert.ToDouble(value)).ToString();
                default:
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
