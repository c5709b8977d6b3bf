/*
 * Scales an image button to 0.9 on Pressed and back to 1 on Released. The handlers are static and
 * keep no state, so one instance can serve several buttons.
 */
using Xamarin.Forms;

namespace obbeRa.Behaviors
{
    /// <summary>
    /// Shrinks an image button a little while it is pressed.
    /// </summary>
    public class ImageButtonScaleBehavior : Behavior<ImageButton>
    {
        protected override void OnAttachedTo(ImageButton bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Pressed += OnPressed;
            bindable.Released += OnReleased;
        }

        protected override void OnDetachingFrom(ImageButton bindable)
        {
            // Removing the handlers means a detached button no longer shrinks when pressed.
            bindable.Pressed -= OnPressed;
            bindable.Released -= OnReleased;
            base.OnDetachingFrom(bindable);
        }

        private static void OnPressed(object sender, System.EventArgs e)
        {
            ((ImageButton)sender).Scale = 0.9;
        }

        private static void OnReleased(object sender, System.EventArgs e)
        {
            ((ImageButton)sender).Scale = 1;
        }
    }
}
