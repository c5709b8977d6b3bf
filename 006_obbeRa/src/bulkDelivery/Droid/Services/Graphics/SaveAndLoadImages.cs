/*
 * Saves image bytes as a file in the device's shared DCIM folder under the given name, opening the
 * file and writing the whole array in one call.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using obbeRa.Services.Interfaces;

namespace bulkDelivery.Droid.Services.Graphics
{
    public class SaveAndLoadImages : ISaveAndLoad
    {
        public SaveAndLoadImages()
        {
        }

        public void SaveImage(string fileName, byte[] image)
        {
            string path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath;
            var filePath = System.IO.Path.Combine(path, fileName);
            // FileMode.Create replaces any file already at that path.
            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                stream.Write(image, 0, image.Length);
            }
        }
    }
}
