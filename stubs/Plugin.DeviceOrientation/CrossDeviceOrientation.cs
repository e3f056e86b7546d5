// Stand-in for the Plugin.DeviceOrientation package: the stand-in phone's orientation and its changes.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Portrait,
        Landscape,
        PortraitFlipped,
        LandscapeFlipped,
        PortraitFaceDown,
        LandscapeLeft,
        LandscapeRight
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientations Orientation { get; set; }
    }

    public delegate void OrientationChangedEventHandler(object sender, OrientationChangedEventArgs e);
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static DeviceOrientationImplementation Current { get; } = new DeviceOrientationImplementation();
    }

    public class DeviceOrientationImplementation
    {
        public event OrientationChangedEventHandler OrientationChanged;

        /// <summary>
        /// In this stub, the orientation starts as Portrait and changes only through Rotate, where
        /// the real plugin reads it from the device.
        /// </summary>
        public DeviceOrientations CurrentOrientation { get; private set; } = DeviceOrientations.Portrait;

        /// <summary>Turns the phone; a new orientation is reported to every listener.</summary>
        public void Rotate(DeviceOrientations orientation)
        {
            if (orientation == CurrentOrientation)
            {
                return;
            }

            CurrentOrientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = orientation });
        }
    }
}
