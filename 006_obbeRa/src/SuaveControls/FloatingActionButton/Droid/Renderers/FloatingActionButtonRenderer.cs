/*
 * Renders the shared floating action button on Android as a Material FloatingActionButton. When a
 * form element is attached, it builds a native button, tints it with ButtonColor, loads a file
 * image from the app's drawables and sends native clicks back to the element. Later changes to
 * ButtonColor or ImageSource update the same native view, and each layout pass raises it above its
 * sibling views.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using AndroidX.Core.View;
using Google.Android.Material.FloatingActionButton;
using SuaveControls.FloatingActionButton.Droid.Renderers;
using SuaveControls.Views;
using Xamarin.Forms.Platform.Android;
using AButton = Google.Android.Material.FloatingActionButton.FloatingActionButton;
using FButton = SuaveControls.Views.FloatingActionButton;
using XButton = Xamarin.Forms.Button;

namespace SuaveControls.FloatingActionButton.Droid.Renderers
{
    public class FloatingActionButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FButton, AButton>
    {

        public FloatingActionButtonRenderer(Context context) : base(context)
        {
        }
        /// <summary>
        /// Empty; calling it does nothing at runtime.
        /// </summary>
        public static void Initialize()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FButton> e)
        {
            base.OnElementChanged(e);

            // Detach events carry no new element, so no native button is built for them.
            if (e.NewElement is null)
            {
                return;
            }

            // A new native button is built for every newly attached element.
            AButton fab = new AButton(this.Context);
            ViewCompat.SetBackgroundTintList(fab, ColorStateList.ValueOf(base.Element.ButtonColor.ToAndroid()));
            fab.UseCompatPadding = true;

            var imageSource = this.Element.ImageSource;
            // Only file image sources are handled: the file name is looked up as a drawable
            // resource, and other source kinds leave the button without an image.
            if (imageSource is Xamarin.Forms.FileImageSource fis)
            {
                var imageName = fis.File;
                if (imageName != null)
                {
                    fab.SetImageDrawable(ResourceManager.GetDrawable(this.Context, imageName));
                }
            }
            // Native clicks go through Fab_Click to the element's SendClicked, which raises the
            // form button's Clicked handlers and command.
            fab.Click += Fab_Click;
            SetNativeControl(fab);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Runs after every layout pass so the button stays drawn above the other views around
            // it.
            this.Control.BringToFront();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var fab = this.Control;

            if (e.PropertyName == nameof(FButton.ButtonColor))
            {
                ViewCompat.SetBackgroundTintList(fab, ColorStateList.ValueOf(base.Element.ButtonColor.ToAndroid()));
            }
            // Image updates use the same file-source-only rule as the first build.
            if (e.PropertyName == nameof(FButton.ImageSource))
            {

                var imageSource = this.Element.ImageSource;
                if (imageSource is Xamarin.Forms.FileImageSource fis)
                {
                    var imageName = fis.File;
                    if (imageName != null)
                    {
                        fab.SetImageDrawable(ResourceManager.GetDrawable(this.Context, imageName));
                    }
                }
            }
            base.OnElementPropertyChanged(sender, e);
        }


        void Fab_Click(object sender, EventArgs e)
        {
            ((Xamarin.Forms.IButtonController)base.Element).SendClicked();
        }

    }
}
