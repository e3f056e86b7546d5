using Xamarin.Forms;

namespace CalbeLia.Actions
{
    /// <summary>
    /// Gives the element the input focus.
    /// </summary>
    public class FocusAction : TriggerAction<VisualElement>
    {
        protected override void Invoke(VisualElement sender)
        {
            sender.Focus();
        }
    }
}
