using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Callers can await this on every platform, since non-iOS implementations return true at once.
    /// </summary>
    public interface IAppTrackingTransparency
    {
        /// <summary>
        /// Requests authorization from user for app tracking.
        /// OS specific functionality (iOS).
        /// On other systems it is a noop that returns true.
        /// </summary>
        /// <returns></returns>
        Task<bool> RequestTrackingAuthorization();
    }
}
