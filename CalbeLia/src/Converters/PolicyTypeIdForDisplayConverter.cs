using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A backup policy type id as its name, e.g. 40 gives "VMware"; an unknown id shows as a
    /// number.
    /// </summary>
    public class PolicyTypeIdForDisplayConverter : IValueConverter
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            { 0, "Standard" },
            { 4, "Oracle" },
            { 13, "MS-Windows" },
            { 15, "MS-SQL-Server" },
            { 16, "MS-Exchange-Server" },
            { 19, "NDMP" },
            { 40, "VMware" },
            { 41, "Hyper-V" }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int id && Names.TryGetValue(id, out var name) ? name : $"Policy type {value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
