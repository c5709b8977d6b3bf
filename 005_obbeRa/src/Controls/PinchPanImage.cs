/*
 * Wraps an Image bound to Source and Aspect, with pinch and pan recognizers on the container. A
 * pinch sets the image's scale from the scale it had when the gesture began, kept between 1 and 5.
 * A pan moves the image only while it is zoomed in.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Controls
{
    /// <summary>
    /// An image the user can zoom with two fingers and move while zoomed.
    /// </summary>
    public class PinchPanImage : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(PinchPanImage), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(PinchPanImage), Aspect.AspectFit);

        private readonly Image image = new Image();
        /// <summary>
        /// The image's scale when the current pinch began; each pinch update multiplies this value.
        /// </summary>
        private double startScale = 1;

        public PinchPanImage()
        {
            image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
            image.SetBinding(Image.AspectProperty, new Binding(nameof(Aspect), source: this));
            Content = image;

            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (sender, e) =>
            {
                // Example: a pinch that began at scale 2, with e.Scale 1.5, sets the scale to 3;
                // with e.Scale 4 the result of 8 is held at 5.
                if (e.Status == GestureStatus.Started)
                    startScale = image.Scale;
                else if (e.Status == GestureStatus.Running)
                    image.Scale = Math.Max(1, Math.Min(startScale * e.Scale, 5));
            };
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += (sender, e) =>
            {
                // The translation is set to the total offset of the current pan; while the scale
                // is 1, pan updates are ignored.
                if (e.StatusType == GestureStatus.Running && image.Scale > 1)
                {
                    image.TranslationX = e.TotalX;
                    image.TranslationY = e.TotalY;
                }
            };
            GestureRecognizers.Add(pinch);
            GestureRecognizers.Add(pan);
        }

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }
}
