using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Helper methods for resizing, rotating and color balancing images.
    /// </summary>
    public interface IImageUtils
    {
        /// <summary>
        /// Copies input to output while applying a pixel operation to remove transparency.
        /// Non transparent pixels are untouched. Transparent pixels are replaced with white.
        /// </summary>
        /// <param name="imageToConvert"></param>
        /// <returns></returns>
        Task<byte[]> RemoveTransparency(byte[] imageToConvert);

        /// <summary>
        /// Resizes the image source argument to the newWidth and adjust the height
        /// proportionately.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="newWidth">New width of the image in pixels.</param>
        /// <returns></returns>
        Task<byte[]> Resize(byte[] image, int newWidth);

        /// <summary>
        /// Rotates the image so it looks right when inspected in image eview apps.
        /// </summary>
        /// <returns>The image.</returns>
        /// <param name="byteArray">Byte array.</param>
        /// <param name="filePath">File path.</param>
        Task<byte[]> RotateImage(byte[] byteArray, string filePath);
    }
}
