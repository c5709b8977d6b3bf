/*
 * Reports whether the current Android activity is finishing, read through the current-activity
 * plugin.
 */
using obbeRa.Services.Interfaces;
using Plugin.CurrentActivity;

namespace obbeRa.Droid.Services
{
    public class AppLifecycle : IAppLifecycle
    {
        public AppLifecycle() { }

        public bool IsFinishing()
        {
            return CrossCurrentActivity.Current.Activity.IsFinishing;
        }
    }
}
