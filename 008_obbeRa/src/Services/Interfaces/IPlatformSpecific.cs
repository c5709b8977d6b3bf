using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Platform-specific services supplied by each platform.
    /// </summary>
    public interface IPlatformSpecific
    {
        /// <summary>
        /// Returns the app store link for the platform.
        /// </summary>
        string GetStoreLink();
        /// <summary>
        /// Returns an HttpClient for the url. The timeout value is passed through unchanged.
        /// </summary>
        HttpClient GetHttpClient(string url, int timeout);
        /// <summary>
        /// Determines whether... you can connect using HttpClient
        /// </summary>
        /// <returns></returns>
        Task<bool> IsReachable(string host, int port, int timeout = 5000);
        /// <summary>
        /// Allows the app to open different deep link directly to a certain plugin.
        /// </summary>
        /// <param name="params"></param>
        void OpenCustomUrl(string url);
        /// <summary>
        /// The result reports whether Bluetooth permission was granted.
        /// </summary>
        Task<bool> RequestBluetoothPermissions();
    }
}
