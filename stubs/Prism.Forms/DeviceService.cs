// Stand-in for Prism.Forms' IDeviceService: main-thread and timer calls through Xamarin.Forms' Device.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IDeviceService
    {
        void BeginInvokeOnMainThread(Action action);

        Task InvokeOnMainThreadAsync(Action action);

        void StartTimer(TimeSpan interval, Func<bool> callback);
    }

    public class DeviceService : IDeviceService
    {
        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);

        public Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Device.StartTimer(interval, callback);
    }
}

namespace Prism.Services.Dialogs
{
    internal static class Placeholder
    {
    }
}
