/*
 * Android web view renderer that tells its parent not to intercept each touch it dispatches, so
 * enclosing containers don't take gestures away from the page.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace obbeRa.Droid.Renderers
{
    public class SolneRenWebViewRenderer : WebViewRenderer
    {
        public SolneRenWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
