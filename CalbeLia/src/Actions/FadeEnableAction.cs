using Xamarin.Forms;

namespace CalbeLia.Actions
{
    /// <summary>
    /// Enables the element and fades it in, or disables it and fades it out.
    /// </summary>
    public class FadeEnableAction : TriggerAction<VisualElement>
    {
        public bool Enable { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            sender.IsEnabled = Enable;
            sender.Opacity = Enable ? 0 : 1;
            sender.FadeTo(Enable ? 1 : 0, 250);
        }
    }
}
