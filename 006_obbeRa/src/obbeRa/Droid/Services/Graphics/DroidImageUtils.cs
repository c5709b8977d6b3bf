/*
 * Decodes image bytes into Android bitmaps, then rotates, downsizes or flattens them onto white,
 * and re-encodes the result as bytes. Rotation reads the EXIF orientation from a file path and
 * returns JPEG; resizing and flattening return PNG. Each public method returns the input array
 * unchanged if decoding, drawing or encoding throws. Resize and RemoveTransparency also report
 * those failures through the injected instrumentation; RotateImage does not.
 */
using Android.Graphics;
using obbeRa.Services.Interfaces;
using SQLite.Net.Interop;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using Android.Media;
using Bitmap = Android.Graphics.Bitmap;
using Rect = Android.Graphics.Rect;
using System.IO;
using Xamarin.Forms.Internals;

namespace obbeRa.Droid.Services.Graphics
{
    /// <summary>
    /// Handles the image manipulation.  Has the ability to resize
    /// and remove transparency.
    /// </summary>
    public class DroidImageUtils : IImageUtils
    {
        /// <summary>
        /// Used only by Resize and RemoveTransparency, to record a failure before they fall back to
        /// the original bytes.
        /// </summary>
        private readonly IInstrumentation instrumentation;

        public DroidImageUtils(IInstrumentation instrumentation)
        {
            this.instrumentation = instrumentation;
        }

        /// <summary>
        /// Maps the EXIF orientation tag to clockwise degrees. Only the three pure rotations give a
        /// nonzero result; every other tag value gives 0, including a missing tag or a mirrored
        /// orientation. An exception, for example from a path that cannot be read, also gives 0.
        /// </summary>
        private int GetImageRotation(string filePath)
        {
            try
            {
                var exif = new ExifInterface(filePath);
                // Undefined is the fallback when the file has no orientation tag, so that case
                // lands in the default branch.
                var rotation = (Android.Media.Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Undefined); 
                switch (rotation)
                {
                    case Android.Media.Orientation.Rotate90:
                        return 90;
                    case Android.Media.Orientation.Rotate180:
                        return 180;
                    case Android.Media.Orientation.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Rotates an image.
        /// </summary>
        /// <param name="byteArray">The byte[] image to rotate.</param>
        /// <param name="filePath">the file path to read the exif information.</param>
        /// <returns>The rotated image byte[].</returns>
        public async Task<byte[]> RotateImage(byte[] byteArray, string filePath)
        {
            // The rotation is read from the file rather than the byte array, so filePath must
            // point at the same picture as byteArray.
            var rotationDegrees = GetImageRotation(filePath);

            try
            {
                Bitmap bitmap = await BitmapFactory.DecodeByteArrayAsync(byteArray, 0, byteArray.Length);
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotationDegrees);
                // With a 90 or 270 degree matrix, the new bitmap swaps width and height; for
                // example, 4000x3000 becomes 3000x4000. With 0 degrees, the image is still copied
                // and re-encoded below.
                var rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

                using (var ms = new MemoryStream())
                {
                    // Output is always JPEG at quality 100, whatever format came in. Any alpha
                    // channel is not kept in this format.
                    rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    return ms.ToArray();
                }
            } catch(Exception e)
            {
                // On any failure the caller gets the untouched input, so callers cannot tell from
                // the result whether rotation happened.
                return byteArray;
            }
        }

        /// <summary>
        /// Resizes an image.
        /// </summary>
        /// <param name="image">The byte[] image to resize.</param>
        /// <param name="newWidth">The new width of the image.</param>
        /// <returns>The resized image byte[].</returns>
        public async Task<byte[]> Resize(byte[] image, int newWidth)
        {           
            try
            {
                Bitmap original = await BitmapFactory.DecodeByteArrayAsync(image, 0, image.Length);
               
                int newHeight;
                // The image is only ever scaled down, and the aspect ratio is kept. Example:
                // 3000x2000 with newWidth 1000 gives a ratio of 0.3333 and a height of
                // (int)666.67, which is 666.
                if (original.Width > newWidth)
                {
                    var origWidth = original.Width;
                    var origHeight = original.Height;

                    var widthRatio = (float)newWidth / origWidth;
                    newHeight = (int)(widthRatio * origHeight);
                } else
                {
                    // Images already no wider than newWidth keep their own size, but they are
                    // still re-encoded as PNG.
                    newWidth = original.Width;
                    newHeight = original.Height;
                }

                Bitmap resized = null;
                // Scaling runs on a thread-pool thread. The final false argument turns off
                // filtering.
                await Task.Run(() =>
                {
                    resized = Bitmap.CreateScaledBitmap(original, (int)newWidth, (int)newHeight, false);
                });
               

                using (var stream = new MemoryStream())
                {
                    await resized.CompressAsync(Bitmap.CompressFormat.Png, 50, stream);
                    return stream.ToArray();
                }
                  
            }
            catch (System.Exception ex)
            {
                instrumentation.Error($"Error resizing image", ex);
                // Any failure, including a null or undecodable array, is logged and the original
                // bytes are returned.
                return image;
            }
        }

        /// <summary>
        /// Removes the transparency of a given image.
        /// </summary>
        /// <param name="image">The original image.</param>
        /// <returns>The image with removed transparency (white background).</returns>
        public async Task<byte[]> RemoveTransparency(byte[] image)
        {
            Bitmap original;
            try
            {
                original = await BitmapFactory.DecodeByteArrayAsync(image, 0, image.Length);

                Bitmap converted = null;

                await Task.Run(() =>
                {
                    // The target has the same size and pixel config as the source. The drawing
                    // below fills it white and then paints the source on top, so transparent
                    // pixels come out white and semi-transparent ones are blended over white.
                    converted = Bitmap.CreateBitmap(original.Width, original.Height, original.GetConfig());
                    var canvas = new Android.Graphics.Canvas(converted);
                    canvas.DrawColor(Android.Graphics.Color.White);
                    canvas.DrawBitmap(original, 0, 0, null);
                });

                using (var stream = new MemoryStream())
                {
                    await converted.CompressAsync(Bitmap.CompressFormat.Png, 50, stream);
                    return stream.ToArray();
                }                
            }
            catch (Exception ex)
            {
                instrumentation.Error($"Error removing image transparency", ex);
                // Failures are logged and the original bytes are returned unchanged.
                return image;
            }
        }
    }
}
