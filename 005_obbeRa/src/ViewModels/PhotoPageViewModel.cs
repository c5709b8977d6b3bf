/*
 * Drives a page where the user takes or picks a photo, chooses a photo type, adds a note and saves
 * the photo against a parent record passed in by navigation. Both capture paths end in a
 * ProcessPhoto overload, which records the file name, reads the image into bytes, rotates and
 * resizes them, and sets ImageBytes and Image together. Save is enabled only once there are image
 * bytes and a chosen PhotoType. Saving writes the bytes through the file manager, stores a Photo
 * row in the database and navigates back. InitializeAsync runs first, so the media plugin is
 * initialized and the parent fields are filled before any capture.
 */
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public class PhotoPageViewModel : ViewModelBase
    {
        public PhotoPageViewModel(INavigationService navigationService, IUserDialogs userDialogs, IUserPrompts userPrompts, IDeliveryDb database, IImageUtils imgUtils, IInstrumentation errorReporter, IFileManager fileManager)
        {
            this.fileManager = fileManager;
            this.errorReporter = errorReporter;
            this.imgUtils = imgUtils;
            this.database = database;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.navigationService = navigationService;

            // CanSave is computed and raises no notification of its own, so the command re-checks
            // it by observing the two properties it reads.
            SaveCommand = new DelegateCommand(async () =>
            {
                await HandleSavePhoto();

            }, () => CanSave).ObservesProperty(() => ImageBytes).ObservesProperty(() => PhotoType);

            CancelCommand = new DelegateCommand(async () =>
            {
                await Close();
            });

            // CanTakePhoto and CanPickPhoto come from the media plugin; the changes raised in
            // OnNavigatedTo are what make these commands re-query them.
            TakePhotoCommand = new DelegateCommand(async () =>
            {
                await HandleTakePhoto();
            }, () => CanTakePhoto).ObservesProperty(() => CanTakePhoto);

            PickPhotoCommand = new DelegateCommand(async () =>
            {
                await HandlePickPhoto();
            }, () => CanPickPhoto).ObservesProperty(() => CanPickPhoto);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            await CrossMedia.Current.Initialize();

            // Photo types are loaded only while the list is null or empty, so a list already
            // filled on an earlier initialization is kept.
            if ((PhotoTypes?.Count ?? 0) == 0)
            {
                var photoTypeList = database.GetPreferenceValue<string>(AppConstants.g_PHOTO_TYPES_PREFERENCE_KEY, AppConstants.g_PHOTO_TYPES_PREFERENCE_DEFAULT_VALUE);
                // The preference holds a pipe-separated string, so "A|B" becomes ["A","B"]. Split
                // keeps empty entries, so "A||B" gives three items.
                PhotoTypes = photoTypeList.Split('|').ToList();
            }

            // These parent values are copied onto the saved Photo, while ParentNumber is used only
            // to name the camera file.
            ParentRefId = parameters.GetValue<Guid>("parentRefId");
            ParentType = parameters.GetValue<string>("parentType");
            ParentNumber = parameters.GetValue<string>("parentNumber");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Raised on each arrival so that the observing commands re-evaluate device support.
            RaisePropertyChanged(nameof(CanPickPhoto));
            RaisePropertyChanged(nameof(CanTakePhoto));

            base.OnNavigatedTo(parameters);
        }

        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand PickPhotoCommand { get; set; }
        public DelegateCommand TakePhotoCommand { get; set; }

        public bool CanTakePhoto => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        public bool CanPickPhoto => CrossMedia.Current.IsPickPhotoSupported;

        public ImageSource Image
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public string Note
        {
            get => _photoNote;
            set => SetProperty(ref _photoNote, value);
        }

        public byte[] ImageBytes
        {
            get => _imageBytes;
            set => SetProperty(ref _imageBytes, value);
        }

        public string ParentType
        {
            get => _parentType;
            set => SetProperty(ref _parentType, value);
        }

        public string ParentNumber
        {
            get => _parentNumber;
            set => SetProperty(ref _parentNumber, value);
        }

        public Guid ParentRefId
        {
            get => _parentRefId;
            set => SetProperty(ref _parentRefId, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public List<string> PhotoTypes
        {
            get => _photoTypes;
            set => SetProperty(ref _photoTypes, value);
        }

        public string PhotoType
        {
            get => _photoType;
            set => SetProperty(ref _photoType, value);
        }

        /// <summary>
        /// The null-conditional comparison makes a null ImageBytes give false, as does a zero
        /// length. Bytes of length 5 plus a PhotoType of "X" give true.
        /// </summary>
        public bool CanSave => ImageBytes?.Length > 0 && !string.IsNullOrEmpty(PhotoType);

        private async Task<byte[]> ReduceImage(byte[] originalImg)
        {
            // The loading dialog is disposed only after the awaited resize returns, so it stays
            // visible for the whole resize.
            using (userDialogs.Loading(Resources.AppResources.PhotoPage_ShrinkingFileLoadingText + "..."))
            {
                return await imgUtils.Resize(originalImg, 2000);
            }
        }

        private async Task HandlePickPhoto()
        {
            FileResult file;

            try
            {
                // Every exception, including cancellation, missing support and denied permission,
                // ends the attempt silently with no message, and the current image is left
                // unchanged.
                file = await MediaPicker.PickPhotoAsync();
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
                file = null;
            }
            catch (PermissionException)
            {
                // Permissions not enabled
                file = null;
            }
            catch (Exception)
            {
                // Pick photo canceled
                file = null;
            }

            if (file == null) return;
            await ProcessPhoto(file);
        }

        private async Task HandleTakePhoto()
        {
            // The plugin is initialized again here, as well as in InitializeAsync, before the
            // camera is used.
            await CrossMedia.Current.Initialize();
            MediaFile file;

            // The camera file is named from the parent, for example "Order-42" for type "Order"
            // and number "42", is stored under a Photos directory and is also saved to the device
            // album.
            var storeCameraMediaOptions = new StoreCameraMediaOptions
            {
                Directory = "Photos",
                Name = $"{ParentType}-{ParentNumber}",
                SaveToAlbum = true,
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 100
            };

            // Only these three exception types end the attempt quietly; any other exception
            // propagates out of HandleTakePhoto.
            try
            {
                file = await CrossMedia.Current.TakePhotoAsync(storeCameraMediaOptions);
            }
            catch (TaskCanceledException)
            {
                // Picture taking canceled
                file = null;
            }
            catch (InvalidOperationException)
            {
                file = null;
            }
            catch (MediaPermissionException)
            {
                // Permission refused
                file = null;
            }

            if (file == null) return;
            await ProcessPhoto(file);
        }

        private async Task HandleSavePhoto()
        {
            // The toast and the navigation happen only on success. Both failure paths in SavePhoto
            // have already alerted the user.
            if (!await SavePhoto()) return;
            userDialogs.Toast(Resources.AppResources.PhotoPage_PhotoSavedToastText, TimeSpan.FromSeconds(3));
            // hasPhoto tells the previous page that a photo was stored; Close sends back only
            // fromPhoto.
            await navigationService.GoBackAsync(new NavigationParameters { { "fromPhoto", true }, { "hasPhoto", true } }, useModalNavigation: false);
        }

        private async Task<bool> SavePhoto()
        {
            // Reads the backing field with a null check only, so an empty array would pass here,
            // although CanSave keeps Save disabled for it.
            if (_imageBytes == null)
            {
                await userPrompts.AlertAsync(Resources.AppResources.PhotoPage_MissingPhotoAlertText,
                            Resources.AppResources.PhotoPage_MissingPhotoAlertTitle,
                            Resources.AppResources.Global_Ok);

                return false;
            }

            using (var progressDialog = userDialogs.Loading(Resources.AppResources.PhotoPage_SavingPhotoLoadingText + "...", null, null, true))
            {
                try
                {
                    var photoData = new Photo();
                    // The stored file is named by the new Photo's FileRefId plus the extension of
                    // the original name. For example, "img.jpg" gives "<FileRefId>.jpg", while
                    // FileName keeps "img.jpg". The file is written before the database row is
                    // saved.
                    var path = this.fileManager.SaveFileData($"{photoData.FileRefId}{Path.GetExtension(FileName)}", ImageBytes);

                    photoData.Description = Note;
                    photoData.ParentRefId = ParentRefId;
                    photoData.ParentType = ParentType;
                    photoData.FilePath = path;
                    photoData.FileName = FileName;
                    photoData.PhotoType = PhotoType;
                    database.SavePhoto(photoData);

                    return true;
                }
                catch (Exception ex)
                {
                    // The dialog is hidden before the alert so the error prompt is not shown under
                    // the loading overlay; the using block still disposes it afterwards.
                    errorReporter.ReportError(ex, "SavePhoto error", parentRefId: ParentRefId, parentType: ParentType);

                    progressDialog.Hide();
                    await userPrompts.AlertAsync(Resources.AppResources.PhotoPage_SaveErrorAlertText,
                            Resources.AppResources.Global_Error,
                            Resources.AppResources.Global_Ok);
                }

                // Reached only after the catch block has reported and shown the error.
                return false;
            }
        }

        private async Task<byte[]> GetResizedImageFromMediaFile(MediaFile file)
        {
            byte[] originalImage;
            using (MemoryStream stream = new MemoryStream())
            {
                // Camera files are read through the plugin's rotated stream, so this path needs no
                // separate rotation step before resizing.
                file.GetStreamWithImageRotatedForExternalStorage().CopyTo(stream);
                originalImage = stream.ToArray();
            }

            return await ReduceImage(originalImage);
        }

        private async Task<byte[]> GetResizedImageFromFileResult(FileResult file)
        {
            byte[] rotatedImage;

            using (MemoryStream stream = new MemoryStream())
            {
                // The source is copied into memory first because RotateImage works on a byte
                // array; it also receives the file's path.
                var sourceStream = await file.OpenReadAsync();
                await sourceStream.CopyToAsync(stream);
                var imageData = stream.ToArray();

                rotatedImage = await imgUtils.RotateImage(imageData, file.FullPath);
            }

            // Both capture paths rotate before they resize, so ReduceImage is the last step for
            // each of them.
            return await ReduceImage(rotatedImage);
        }

        private async Task ProcessPhoto(MediaFile file)
        {
            // The name is taken from the path that the plugin returns, so it follows the Name set
            // in HandleTakePhoto together with the extension the plugin chose.
            FileName = Path.GetFileName(file.Path);
            SetImage(await GetResizedImageFromMediaFile(file));
        }

        private void SetImage(byte[] resizedImage)
        {
            ImageBytes = resizedImage;
            // The factory captures the array and builds a new MemoryStream over it each time the
            // source is read. ImageBytes and Image therefore always show the same resized bytes,
            // and those are the bytes SavePhoto writes.
            Image = ImageSource.FromStream(() => new MemoryStream(resizedImage));
        }

        private async Task ProcessPhoto(FileResult file)
        {
            // FileResult supplies the file name directly, so no path parsing is needed here,
            // unlike for MediaFile.
            FileName = file.FileName;
            SetImage(await GetResizedImageFromFileResult(file));
        }

        public override void Dispose()
        {
        }

        public override async Task Close()
        {
            // Navigation back happens only after the user confirms. Declining keeps the page and
            // any unsaved image in place.
            if (await userDialogs.ConfirmAsync(Resources.AppResources.PhotoPage_CloseConfirmText,
                Resources.AppResources.Global_Confirm,
                Resources.AppResources.Global_Yes,
                Resources.AppResources.Global_No))
            {
                await navigationService.GoBackAsync(new NavigationParameters { { "fromPhoto", true } }, useModalNavigation: false);
            }
        }

        /// <summary>
        /// Services injected by the constructor, followed by the backing fields for the bound
        /// properties.
        /// </summary>
        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IImageUtils imgUtils;
        private readonly IInstrumentation errorReporter;
        private readonly IFileManager fileManager;
        private ImageSource _imageSource;
        private string _photoNote;
        private byte[] _imageBytes;
        private string _parentType;
        private string _parentNumber;
        private Guid _parentRefId;
        private string _fileName;
        private List<string> _photoTypes;
        private string _photoType;
    }
}
