// Stand-in for Xamarin.Essentials' Preferences, SecureStorage, VersionTracking and AppInfo: kept in a JSON file in the app-data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();
        static Dictionary<string, Dictionary<string, string>> store;
        static string storePath;

        public static string Get(string key, string defaultValue, string sharedName = null) => Get<string>(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => Get<bool>(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName = null) => Get<int>(key, defaultValue, sharedName);
        public static System.DateTime Get(string key, System.DateTime defaultValue, string sharedName = null) => Get<System.DateTime>(key, defaultValue, sharedName);

        public static void Set(string key, string value, string sharedName = null) => Set<string>(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => Set<bool>(key, value, sharedName);
        public static void Set(string key, int value, string sharedName = null) => Set<int>(key, value, sharedName);
        public static void Set(string key, System.DateTime value, string sharedName = null) => Set<System.DateTime>(key, value, sharedName);

        public static bool ContainsKey(string key, string sharedName = null)
        {
            lock (gate)
            {
                return Shared(sharedName).ContainsKey(key);
            }
        }

        public static void Remove(string key, string sharedName = null)
        {
            lock (gate)
            {
                if (Shared(sharedName).Remove(key))
                {
                    Save();
                }
            }
        }

        static T Get<T>(string key, T defaultValue, string sharedName)
        {
            lock (gate)
            {
                if (!Shared(sharedName).TryGetValue(key, out var text))
                {
                    return defaultValue;
                }
                if (typeof(T) == typeof(System.DateTime))
                {
                    return (T)(object)System.DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
                }
                return (T)System.Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        static void Set<T>(string key, T value, string sharedName)
        {
            lock (gate)
            {
                var values = Shared(sharedName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value is System.DateTime date ? date.ToBinary().ToString(CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                Save();
            }
        }

        static Dictionary<string, string> Shared(string sharedName)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "preferences.json");
            if (path != storePath)
            {
                storePath = path;
                store = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) : null;
                store = store ?? new Dictionary<string, Dictionary<string, string>>();
            }
            if (!store.TryGetValue(sharedName ?? "", out var values))
            {
                store[sharedName ?? ""] = values = new Dictionary<string, string>();
            }
            return values;
        }

        static void Save()
        {
            File.WriteAllText(storePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
    }

    /// <summary>
    /// Values are kept unencrypted in the same JSON file as Preferences, under the shared name
    /// SecureStorage, whereas Xamarin.Essentials encrypts them with the platform keystore or
    /// keychain.
    /// </summary>
    public static class SecureStorage
    {
        const string SharedName = "SecureStorage";

        public static Task<string> GetAsync(string key) => Task.FromResult(Preferences.Get(key, (string)null, SharedName));

        public static Task SetAsync(string key, string value)
        {
            Preferences.Set(key, value, SharedName);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var found = Preferences.ContainsKey(key, SharedName);
            Preferences.Remove(key, SharedName);
            return found;
        }
    }

    public static class VersionTracking
    {
        const string SharedName = "VersionTracking";

        public static bool IsFirstLaunchEver { get; private set; }
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }
        public static string PreviousVersion { get; private set; }
        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;

        public static void Track()
        {
            // Only a version trail is kept here; Xamarin.Essentials also keeps a trail of builds.
            var versions = Preferences.Get("versions", "", SharedName).Split('|').Where(v => v.Length > 0).ToList();
            IsFirstLaunchEver = versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
            {
                versions.Add(CurrentVersion);
                Preferences.Set("versions", string.Join("|", versions), SharedName);
            }
            var index = versions.IndexOf(CurrentVersion);
            PreviousVersion = index > 0 ? versions[index - 1] : null;
        }
    }

    public static class AppInfo
    {
        static AssemblyName App => (Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName();

        public static string PackageName => App.Name;
        public static string VersionString => App.Version.ToString(3);
        public static string BuildString => App.Version.Revision.ToString(CultureInfo.InvariantCulture);
    }
}
