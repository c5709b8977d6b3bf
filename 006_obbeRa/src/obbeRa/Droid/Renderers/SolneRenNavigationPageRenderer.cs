/*
 * Android navigation page renderer whose disposal tolerates certain native exceptions. A tolerated
 * exception is reported to the instrumentation service with the type names of the current and root
 * pages, and disposal ends there instead of propagating. Any other runtime exception is rethrown.
 */
using System.Collections.Generic;
using obbeRa.Services.Interfaces;
using Unity;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace obbeRa.Droid.Renderers
{
    public class SolneRenNavigationPageRenderer : NavigationPageRenderer
    {
        public SolneRenNavigationPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (Java.Lang.IllegalArgumentException exception)
            {
                var properties = new Dictionary<string, string> {
                    { "currentPage", Element.CurrentPage.GetType().ToString() },
                    { "rootPage", Element.RootPage.GetType().ToString() },
                };
                App.IocContainer.Resolve<IInstrumentation>().ReportError(exception, "Error disposing navigation page. Shutting down.", properties);
            }
            catch (Java.Lang.RuntimeException ex)
            {
                // Only runtime errors whose message mentions the maps API package are reported and
                // swallowed; all others propagate to the caller.
                if (ex.Message.Contains("com.google.maps.api"))
                {
                    var properties = new Dictionary<string, string> {
                        { "currentPage", Element.CurrentPage.GetType().ToString() },
                        { "rootPage", Element.RootPage.GetType().ToString() },
                    };
                    App.IocContainer.Resolve<IInstrumentation>().ReportError(ex, "Error disposing navigation page. Shutting down.", properties);
                }
                else
                {
                    throw ex;
                }
            }
        }
    }
}
