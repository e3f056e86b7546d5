using Xamarin.Forms;

namespace CalbeLia.Views.Templates
{
    /// <summary>
    /// Base page of the pages whose toolbar items come from their view model
    /// (Behaviors.ToolbarItemsPageSource).
    /// </summary>
    public class CustomToolbarContentPage : ContentPage
    {
    }
}
