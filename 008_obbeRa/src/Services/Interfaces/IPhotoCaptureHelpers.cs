using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Photo capture and storage contract built on FileResult from Xamarin.Essentials.
    /// </summary>
    public interface IPhotoCaptureHelpers
    {
     
        /// <summary>
        /// Saves the photo and returns a success flag with a Guid. Photos are limited to a height
        /// of 800 by default.
        /// </summary>
        Task<Tuple<bool, Guid>> SavePhotoAsync(FileResult photo, string fileName, string fileType, string fileNotes, Guid associatedObjectRefId, string objectType, int maxHeight = 800);
        /// <summary>
        /// Capture a photo async.
        /// </summary>
        /// <returns>A Task resulting in a FileResult object containing a photo.</returns>
        Task<FileResult> CapturePhotoAsync();
        /// <summary>
        /// Choose a photo from the storage and returns it wrapped in a FileResult object
        /// </summary>
        /// <returns></returns>
        Task<FileResult> PickPhotoAsync();
    }
}
