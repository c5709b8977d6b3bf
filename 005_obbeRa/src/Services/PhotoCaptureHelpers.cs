/*
 * Lets the user take or pick a photo through Xamarin.Essentials MediaPicker, then stores it.
 * SavePhotoAsync reads the chosen FileResult, rotates and resizes the bytes through the image
 * utilities, writes them with the file manager, and records a Photo row in the delivery database
 * linked to a parent record. A loading dialog shows while it saves. Any failure is reported to
 * instrumentation and shown to the user as an alert instead of being thrown.
 */
using Acr.UserDialogs;
using obbeRa;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace obbeRa.Services
{
    public partial class PhotoCaptureHelpers : IPhotoCaptureHelpers
    {
        private readonly IDeliveryDb database;
        private readonly IImageUtils imageUtils;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IFileManager fileManager;
        private readonly IInstrumentation instrumentation;

        public PhotoCaptureHelpers(IDeliveryDb database,
                                   IImageUtils imageUtils,
                                   IUserPrompts userPrompts,
                                   IUserDialogs userDialogs,
                                   IFileManager fileManager,
                                   IInstrumentation instrumentation)
        {
            this.database = database;
            this.imageUtils = imageUtils;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.fileManager = fileManager;
            this.instrumentation = instrumentation;
        }

        /// <summary>
        /// Returns (true, the new photo's FileRefId) on success and (false, Guid.Empty) on any
        /// exception, so callers must check the flag rather than catch errors.
        /// </summary>
        public async Task<Tuple<bool, Guid>> SavePhotoAsync(FileResult imageFile,
                                                            string fileName,
                                                            string fileType,
                                                            string fileNotes,
                                                            Guid parentRefId,
                                                            string parentType,
                                                            int maxHeight = 800)
        {
            using (var loader = userDialogs.Loading($"{AppResources.PhotoPage_SavingPhotoLoadingText}..."))
            {
                try
                {
                    var resized = await GetResizedImageFromFileResult(imageFile);
                    var photo = new Photo();

                    // The stored file is named after the photo's FileRefId plus the original
                    // extension, for example "<id>.jpg" for "IMG_1.jpg". FileName below keeps the
                    // caller's display name with that extension instead. The file is written
                    // before the database row so that FilePath can hold the saved location.
                    var savedFile = fileManager.SaveFileData($"{photo.FileRefId}{Path.GetExtension(imageFile.FileName)}", resized);

                    photo.Description = fileNotes;
                    photo.ParentRefId = parentRefId;
                    photo.ParentType = parentType;
                    photo.FilePath = savedFile;
                    photo.FileName = $"{fileName}{Path.GetExtension(imageFile.FileName)}";
                    photo.PhotoType = fileType;

                    database.SavePhoto(photo);
                    return new Tuple<bool, Guid>(true, photo.FileRefId);
                }
                catch (Exception e)
                {
                    instrumentation.ReportError(e, $"SavePhoto error", null, parentRefId, parentType);

                    // Hides the loading overlay so it is gone before the error alert appears; the
                    // using block still disposes it afterwards.
                    loader.Hide();

                    await userPrompts.AlertAsync($"{AppResources.PhotoPage_SaveErrorAlertText}",
                                                    $"{AppResources.Global_Error}",
                                                    $"{AppResources.Global_Ok}");

                    return new Tuple<bool, Guid>(false, Guid.Empty);
                }
            }
        }

        /// <summary>
        /// Thin wrapper over MediaPicker so that callers can take a photo through
        /// IPhotoCaptureHelpers.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync()
        {
            return MediaPicker.CapturePhotoAsync();
        }

        public Task<FileResult> PickPhotoAsync()
        {
            return MediaPicker.PickPhotoAsync();
        }

        /// <summary>
        /// Copies the whole picked file into memory and has the image utilities rotate it, using
        /// the bytes and the file's full path. Only then does it resize the rotated result, passing
        /// 2000 to Resize.
        /// </summary>
        private async Task<byte[]> GetResizedImageFromFileResult(FileResult file)
        {
            byte[] data;
            using (var stream = new MemoryStream())
            {
                await (await file.OpenReadAsync()).CopyToAsync(stream);

                var bytes = stream.ToArray();
                data = await imageUtils.RotateImage(bytes, file.FullPath);
            }

            return await imageUtils.Resize(data, 2000);
        }
    }
}
