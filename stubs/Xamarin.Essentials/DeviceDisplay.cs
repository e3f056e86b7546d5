// Stand-in for Xamarin.Essentials' DeviceDisplay: the stand-in phone's screen, set by the phone.
namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait);
    }
}
