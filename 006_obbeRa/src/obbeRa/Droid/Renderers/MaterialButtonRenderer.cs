/*
 * Android button renderer that colors the native button itself. An enabled button gets the
 * App.EvvemexRed background with white text, and a disabled one gets light gray with dark gray
 * text. The colors are first applied when the element is attached, based on the native control's
 * enabled flag. They are applied again each time the element's IsEnabled property changes.
 */
using Android.Content;
using obbeRa.Droid.Renderers;
using obbeRa.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace obbeRa.Droid.Renderers
{
    public class MaterialButtonRenderer : ButtonRenderer
	{
		public MaterialButtonRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				if (Control.Enabled)
				{
					Control.SetBackgroundColor(App.EvvemexRed.ToAndroid());
					Control.SetTextColor(Color.White.ToAndroid());
				}
				else
				{
					Control.SetBackgroundColor(Color.FromRgb(224, 224, 224).ToAndroid());
					Control.SetTextColor(Color.DarkGray.ToAndroid());
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			var button = sender as Button;
			// Only IsEnabled changes repaint the button; every other property change is left to
			// the base renderer.
			if (button != null && e.PropertyName == "IsEnabled")
			{
				if (button.IsEnabled)
				{
					Control.SetBackgroundColor(App.EvvemexRed.ToAndroid());
					Control.SetTextColor(Color.White.ToAndroid());
				}
				else
				{
					Control.SetBackgroundColor(Color.FromRgb(224, 224, 224).ToAndroid());
					Control.SetTextColor(Color.DarkGray.ToAndroid());
				}
			}
		}
	}
}
