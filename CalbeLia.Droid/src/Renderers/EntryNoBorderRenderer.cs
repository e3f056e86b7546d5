/*
 * Registers a renderer for every Xamarin.Forms Entry that gives its native Android control a
 * transparent background, replacing the default background drawable.
 */
using Android.Content;
using Android.Graphics.Drawables;
using CalbeLia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryNoBorderRenderer))]
namespace CalbeLia.Droid.Renderers
{
    public class EntryNoBorderRenderer : EntryRenderer
    {
        public EntryNoBorderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // This runs after the base call, which creates the native control; the null check
            // skips elements without one.
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
