// Stand-in for Xamarin.Essentials' FileSystem, files, MediaPicker, Launcher, Browser and PhoneDialer: folders on this machine, the photo the host hands over, requests handed to the host.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder(null);
        public static string CacheDirectory => Folder("cache");

        static string Folder(string name)
        {
            var root = Environment.GetEnvironmentVariable("OBBERA_DATA");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "obbeRa");
            }
            var path = name == null ? root : Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        // The image file the host hands to the camera and the picker; null: none, the user cancels.
        public static string PhotoPath { get; set; }

        public static bool IsCaptureSupported => PhotoPath != null;

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => PickPhotoAsync(options);

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(PhotoPath == null ? null : new FileResult(PhotoPath));
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        // Where the host takes each request to open a file, a web page, a phone number or a map.
        public static Action<string> Requested { get; set; }

        public static Task OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);

        internal static Task<bool> Open(string target)
        {
            Requested?.Invoke(target);
            return Task.FromResult(Requested != null);
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode = BrowserLaunchMode.SystemPreferred) => Launcher.Open(uri);
        public static Task<bool> OpenAsync(Uri uri) => Launcher.Open(uri.AbsoluteUri);
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Launcher.Open("tel:" + number);
    }
}
