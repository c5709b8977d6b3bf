/*
 * Reads and writes whole files in the app cache directory, returning null for a missing file and
 * the full path of a saved one.
 */
using System.IO;
using Xamarin.Essentials;

namespace obbeRa.Droid.Services.Files
{
    public class FileManager : obbeRa.Services.Interfaces.IFileManager
    {
        public FileManager()
        {
        }

        public byte[] GetFileData(string filepath)
        {
            // A path with no root is treated as relative to the cache directory, which is where
            // SaveFileData writes.
            if (string.IsNullOrEmpty(Path.GetPathRoot(filepath)))
            {
                filepath = Path.Combine(FileSystem.CacheDirectory, filepath);
            }
            if (File.Exists(filepath))
            {
                return File.ReadAllBytes(filepath);
            }

            return null;
        }

        public string SaveFileData(string filename, byte[] data)
        {
            var folderPath = FileSystem.CacheDirectory;

            var filepath = Path.Combine(folderPath, filename);

            File.WriteAllBytes(filepath, data);

            return filepath;

        }

      
    }
}
