/*
 * Android image renderer that sets the native view to center-crop scaling once it exists, so the
 * image fills its bounds and the overflow is trimmed.
 */
using Android.Content;
using Android.Widget;
using obbeRa.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace obbeRa.Droid.Renderers
{
	public class AspectImageRenderer : ImageRenderer
	{
		public AspectImageRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				Control.SetScaleType(ImageView.ScaleType.CenterCrop);
			}
		}
	}
}
