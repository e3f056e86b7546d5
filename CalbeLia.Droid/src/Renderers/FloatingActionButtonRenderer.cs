/*
 * Renders the shared FloatingActionButton control as a Material floating action button on Android.
 * OnElementChanged builds the native button when a new element arrives, applies the element's
 * color and file image, wires its click handler and installs it as the native control.
 * OnElementPropertyChanged later reapplies the color or the image when those properties change.
 * Native clicks are forwarded to the element, and each layout pass raises the button to the top of
 * its parent's children.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using AndroidX.Core.View;
using CalbeLia.Droid.Renderers;
using CalbeLia.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(FloatingActionButton), typeof(FloatingActionButtonRenderer))]

namespace CalbeLia.Droid.Renderers
{
    public class FloatingActionButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FloatingActionButton, Google.Android.Material.FloatingActionButton.FloatingActionButton>
    {
        public Context context;

        public FloatingActionButtonRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        public static void Initialize() { }

        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButton> e)
        {
            base.OnElementChanged(e);
            // A null new element means the renderer is being detached, so no native button is
            // built.
            if (e.NewElement == null)
            {
                return;
            }

            Google.Android.Material.FloatingActionButton.FloatingActionButton fab = new Google.Android.Material.FloatingActionButton.FloatingActionButton(context);

            fab.Size = -1;

            ViewCompat.SetBackgroundTintList(fab, ColorStateList.ValueOf(Element.ButtonColor.ToAndroid()));
            fab.UseCompatPadding = true;

            // The cast expects the image source to be a FileImageSource or null. If there is no
            // file name, the button is left without an image.
            var fileImageSource = (FileImageSource)Element.ImageSource;
            var file = fileImageSource?.File;
            if (file != null)
            {
                fab.SetImageDrawable(ResourceManager.GetDrawable(this.context, file));
            }

            fab.Click += Fab_Click;

            SetNativeControl(fab);
        }


        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Raises the native button above its sibling views after each layout pass.
            Control.BringToFront();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var fab = Control;
            if (e.PropertyName == "ButtonColor")
            {
                ViewCompat.SetBackgroundTintList(fab, ColorStateList.ValueOf(this.Element.ButtonColor.ToAndroid()));
            }

            if (e.PropertyName == "ImageSource")
            {
                var fileImageSource = (FileImageSource)Element.ImageSource;
                var file = fileImageSource?.File;
                if (file != null)
                {
                    fab.SetImageDrawable(ResourceManager.GetDrawable(this.context, file));
                }
            }



            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Passes the native tap on to the Forms element through IButtonController.SendClicked.
        /// </summary>
        void Fab_Click(object sender, System.EventArgs e)
        {
            ((IButtonController)Element).SendClicked();
        }
    }
}
