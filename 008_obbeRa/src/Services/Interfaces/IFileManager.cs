namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Interface defining file management which can be assigned for platform specific logic.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Gets the file data.
        /// </summary>
        /// <returns>The file data from the path.</returns>
        /// <param name="filepath">Filepath.</param>
        byte[] GetFileData(string filepath);

        /// <summary>
        /// Saves the file data at default storage location.
        /// </summary>
        /// <returns>Filename of the saved file or null if failed.</returns>
        /// <param name="filename">file name.</param>
        /// <param name="data">file data in bytes.</param>
        string SaveFileData(string filename, byte[] data);
    }
}
