// Stand-in for Plugin.Connectivity: whether a network interface of this machine is up, and whether a server answers on its port.
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(Uri uri, TimeSpan timeout);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new Connectivity();

        class Connectivity : IConnectivity
        {
            public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

            public async Task<bool> IsRemoteReachable(Uri uri, TimeSpan timeout)
            {
                using (var client = new TcpClient())
                {
                    try
                    {
                        var connect = client.ConnectAsync(uri.Host, uri.Port);
                        return await Task.WhenAny(connect, Task.Delay(timeout)) == connect && client.Connected;
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                }
            }
        }
    }
}
