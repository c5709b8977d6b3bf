// Stand-in for Xamarin.Essentials' device parts: this machine's platform, display, main thread (Xamarin.Forms' dispatcher), network, vibration and permissions.
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Desktop { get; } = new DeviceIdiom("Desktop");

        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Physical here; Xamarin.Essentials reports Virtual on an emulator or simulator.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Physical;
        // The host sets the platform of the head it runs (Android).
        public static DevicePlatform Platform { get; set; } = new DevicePlatform(Environment.OSVersion.Platform.ToString());
        /// <summary>
        /// Always Desktop here; Xamarin.Essentials reports the device's own idiom, such as Phone.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public static Version Version => Environment.OSVersion.Version;
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public record struct DisplayInfo(DisplayOrientation Orientation);

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        static DisplayInfo mainDisplayInfo = new DisplayInfo(DisplayOrientation.Landscape);

        /// <summary>
        /// Only stored here; Xamarin.Essentials keeps the screen awake while it is true.
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        /// <summary>
        /// Settable here; in Xamarin.Essentials it is read-only and follows the real screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get => mainDisplayInfo;
            set
            {
                mainDisplayInfo = value;
                MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(value));
            }
        }

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Forms.Device.BeginInvokeOnMainThread(action);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Forms.Device.InvokeOnMainThreadAsync(funcTask);
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Only Internet or None here; Xamarin.Essentials can also report Local or
        /// ConstrainedInternet.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class Vibration
    {
        // This machine has no vibrator.
        public static void Vibrate()
        {
        }

        public static void Vibrate(TimeSpan duration)
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        // Nothing on this machine asks the user: every permission is granted.
        public abstract class BasePermission
        {
            public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class Media : BasePermission { }
        public class Microphone : BasePermission { }
        public class Phone : BasePermission { }
        public class Photos : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
