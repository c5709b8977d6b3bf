// Stand-in for Plugin.DeviceInfo: this machine's id (its machine-id) and platform.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        Windows,
        macOS
    }

    public interface IDeviceInfo
    {
        string Id { get; }
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfo();

        class DeviceInfo : IDeviceInfo
        {
            public string Id { get; } = new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }.Where(File.Exists)
                .Select(path => File.ReadAllText(path).Trim()).FirstOrDefault() ?? Environment.MachineName;

            /// <summary>
            /// Android is never returned, though the enum defines it. Linux and other systems give
            /// Unknown.
            /// </summary>
            public Platform Platform => RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Platform.Windows
                : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? Platform.macOS : Platform.Unknown;
        }
    }
}
