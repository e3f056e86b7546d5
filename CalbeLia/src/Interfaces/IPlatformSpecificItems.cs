/*
 * Interface through which shared code asks the platform for the safe-area insets.
 */
using Xamarin.Forms;

namespace CalbeLia.Interfaces
{
    public interface IPlatformSpecificItems
    {
        Thickness GetInsetsOfSafeArea();
    }
}
