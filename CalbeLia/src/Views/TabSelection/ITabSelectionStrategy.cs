using Xamarin.Forms;

namespace CalbeLia.Views.TabSelection
{
    /// <summary>
    /// Moves a highlight bar under the tab that is tapped.
    /// </summary>
    public interface ITabSelectionStrategy
    {
        void Setup(VisualElement view, BoxView tabHighlightBar, params Grid[] tabs);
    }
}
