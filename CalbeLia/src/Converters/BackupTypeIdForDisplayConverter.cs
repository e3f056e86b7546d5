/*
 * Maps a boxed backup schedule type id to its name through a fixed lookup table, for one-way
 * display bindings only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A backup schedule type id as its name; an unknown id shows as a number.
    /// </summary>
    public class BackupTypeIdForDisplayConverter : IValueConverter
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            { 0, "Full" },
            { 1, "Differential" },
            { 2, "User Backup" },
            { 3, "User Archive" },
            { 4, "Cumulative" }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int can match a key, so a long 1 shows "Type 1" instead of
            // "Differential", and null shows "Type " with nothing after it.
            return value is int id && Names.TryGetValue(id, out var name) ? name : $"Type {value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
