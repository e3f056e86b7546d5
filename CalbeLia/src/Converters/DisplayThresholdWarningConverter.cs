using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalbeLia.Models;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// True when a policy of the list has gone past its backup threshold.
    /// </summary>
    public class DisplayThresholdWarningConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IEnumerable<PolicyModel> policies && policies.Any(p => p.IsWithinThreshold == false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
