using CalbeLia.Droid.PlatformSpecificItems;
using CalbeLia.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidSpecificItems))]
namespace CalbeLia.Droid.PlatformSpecificItems
{
    partial class AndroidSpecificItems : IPlatformSpecificItems
    {
        /// <summary>
        /// DependencyService creates this through the assembly attribute, which needs a
        /// parameterless constructor.
        /// </summary>
        public AndroidSpecificItems()
        {
        }

        /// <summary>
        /// Android lays pages out below the status bar, so there are no safe-area insets.
        /// </summary>
        public Thickness GetInsetsOfSafeArea() => new Thickness(0);
    }
}
