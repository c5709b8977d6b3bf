// The host's AndroidInitializer: registers this machine's stand-ins of the platform services.
using obbeRa.Services.Interfaces;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace obbeRa.Host
{
    public class HostInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IInstrumentation, HostInstrumentation>();
            containerRegistry.Register<IWiFiManager, HostWiFiManager>();
            containerRegistry.Register<IFileManager, HostFileManager>();
            containerRegistry.Register<ISQLite, HostSQLite>();
            containerRegistry.Register<IImageUtils, HostImageUtils>();
            containerRegistry.Register<INotificationSoundPlayer, HostNotificationSoundPlayer>();
            containerRegistry.Register<IPlatformSpecific, HostPlatformSpecific>();
            containerRegistry.Register<IPrinterDiscovery, HostPrinterDiscovery>();
            containerRegistry.Register<IBluetoothPrinter, HostBluetoothPrinter>("HardwarePrinter");
            // App.RebindPrinter finds the printer of a paired address through Forms' DependencyService.
            DependencyService.Register<IBluetoothPrinter, HostBluetoothPrinter>();
            containerRegistry.Register<IAppLifecycle, HostAppLifecycle>();
            containerRegistry.RegisterSingleton<ITwilioChatHelper, HostChatHelper>();
            containerRegistry.Register<IAppTrackingTransparency, HostAppTrackingTransparency>();
        }
    }
}
