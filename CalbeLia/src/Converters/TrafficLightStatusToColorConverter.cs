/*
 * One-way converter from a traffic-light status to a colour for binding. Three statuses are looked
 * up by key in the application's resources, so those keys must be defined there. All, null and any
 * other value get gray without any lookup.
 */
using System;
using System.Globalization;
using SeltezaRestClient.Services;
using Xamarin.Forms;

namespace CalbeLia.Converters
{
    /// <summary>
    /// A computer's traffic light as the application colour: Color_Healthy, Color_Warning or
    /// Color_Error; gray otherwise.
    /// </summary>
    public class TrafficLightStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ComputerTrafficLightStatus.Protected:
                    // The resource object is returned as stored, so the resource must itself be a
                    // Color.
                    return Application.Current.Resources["Color_Healthy"];
                case ComputerTrafficLightStatus.UnProtected:
                    return Application.Current.Resources["Color_Warning"];
                case ComputerTrafficLightStatus.Attention:
                    return Application.Current.Resources["Color_Error"];
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
