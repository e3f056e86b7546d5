using System;
using System.Globalization;
using SeltezaRestClient.Services;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A computer's traffic light as the application icon glyph: Icon_Protected, Icon_Unprotected
    /// or Icon_Attention; Icon_Computer otherwise.
    /// </summary>
    public class TrafficLightStatusToIconConverter : IValueConverter
    {
        /// <summary>
        /// One-way converter from a traffic-light status to an icon glyph resource. The default
        /// case also does a lookup, so all four keys must exist in the application resources, and
        /// All or null show the Icon_Computer glyph.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ComputerTrafficLightStatus.Protected:
                    return Application.Current.Resources["Icon_Protected"];
                case ComputerTrafficLightStatus.UnProtected:
                    return Application.Current.Resources["Icon_Unprotected"];
                case ComputerTrafficLightStatus.Attention:
                    return Application.Current.Resources["Icon_Attention"];
                default:
                    return Application.Current.Resources["Icon_Computer"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
