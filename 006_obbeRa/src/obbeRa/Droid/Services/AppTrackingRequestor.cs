/*
 * Android tracking-authorization stub that completes at once with true and shows no prompt.
 */
using obbeRa.Services.Interfaces;
using System.Threading.Tasks;

namespace obbeRa.Droid.Services
{
    public class AppTrackingRequestor : IAppTrackingTransparency
    {
        public AppTrackingRequestor()
        {
        }

        public Task<bool> RequestTrackingAuthorization()
        {
            return Task.FromResult(true);
        }
    }
}
