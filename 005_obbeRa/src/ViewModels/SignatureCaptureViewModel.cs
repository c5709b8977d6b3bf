/*
 * Lets the user draw a signature on a pad, turns it into a small PNG and returns it to the
 * previous page as the "signature" navigation parameter. The "selfSignature" flag read in
 * InitializeAsync decides whether the user is also asked to save the signature, which adds
 * "saveSignature" to the parameters sent back. While the page is open, display changes re-raise
 * SignaturePromptText so the rotate prompt follows the orientation.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using SkiaSharp;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using SignaturePad.Forms;
using System.IO;
using Xamarin.CommunityToolkit.Helpers;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using obbeRa.Models.DataModel;
using ZXing;
using obbeRa.ViewModels;


namespace obbeRa.ViewModels
{
    public class SignatureCaptureViewModel : ViewModelBase
    {
        /// <summary>
        /// Taken from the "selfSignature" navigation parameter and false when that is absent; only
        /// when it is true does OnSignatureCaptured ask about saving.
        /// </summary>
        private bool _selfSignature;

        public SignatureCaptureViewModel(INavigationService navigationService, IUserPrompts userPrompts, IInstrumentation instrumentation)
        {
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;

            this.navigationService = navigationService;

            CancelCommand = new DelegateCommand(async () => await CancelCommandHandler());
            CompleteCommand = new DelegateCommand<SignaturePadView>(async (SignaturePadView pad) => await CompleteCommandHandler(pad));
        }

        #region Properties

        /// <summary>
        /// A new LocalizedString is built on each read, and its delegate checks the orientation at
        /// evaluation time: portrait gives the rotate prompt, and any other orientation gives an
        /// empty string.
        /// </summary>
        public LocalizedString SignaturePromptText
        {
            get
            {
                return new LocalizedString(() =>
                {
                    if (DeviceDisplay.MainDisplayInfo.Orientation != DisplayOrientation.Portrait)
                        return string.Empty;

                    return AppResources.SignaturePage_RotatePromptText;
                });
            }
        }

        #endregion

        #region Commands

        private readonly INavigationService navigationService;
        private readonly IInstrumentation instrumentation;

        public ICommand CancelCommand { get; protected set; }
        public ICommand CompleteCommand { get; private set; }

        async Task CancelCommandHandler() => await navigationService.GoBackAsync(new NavigationParameters());

        #endregion

        #region Life-cycle

        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // TryGetValue leaves the field at false on failure as well; the explicit assignment
            // just makes that default plain.
            if (!parameters.TryGetValue("selfSignature", out _selfSignature))
                _selfSignature = false;

            RaisePropertyChanged(nameof(SignaturePromptText));

            // This subscription is removed in OnNavigatedFrom, so the handler only runs while this
            // page is the active one.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_ScreenMetricsChanged;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_ScreenMetricsChanged;

            base.OnNavigatedFrom(parameters);
        }

        void DeviceDisplay_ScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(SignaturePromptText));
        }

        /// <summary>
        /// The raw bytes always travel back under "signature". "saveSignature" is added only for a
        /// self signature the user agrees to save, so a receiver must treat a missing key as "do
        /// not save".
        /// </summary>
        async public Task OnSignatureCaptured(byte[] imgBytes)
        {
            var navParameters = new NavigationParameters
            {
                { "signature", imgBytes }
            };

            if (_selfSignature)
            {

                if (await userPrompts.ConfirmAsync(
                    "Do you want to save this signature for future use?",
                    "Save Signature?",
                    AppResources.Global_Yes,
                    AppResources.Global_No))
                {

                    navParameters.Add("saveSignature", true);
                }
            }

            await navigationService.GoBackAsync(navParameters);
        }
        async public Task CompleteCommandHandler(SignaturePadView padView)
        {
            try
            {
                // A blank pad produces no image: the user is alerted and no navigation happens, so
                // the page stays open for another try.
                if (padView.IsBlank)
                {
                    await userPrompts.AlertAsync(
                            AppResources.SignaturePage_EmptySignatureAlertText,
                            AppResources.SignaturePage_EmptySignatureAlertTitle);
                    return;
                }

                var imgStream = await padView.GetImageStreamAsync(SignatureImageFormat.Png);

                var resizedImage = ResizeSignature(imgStream);

                await OnSignatureCaptured(resizedImage);
            }
            catch (Exception ex)
            {
                // This catches failures from reading the pad, decoding, resizing and the back
                // navigation alike, and only the exception message is logged.
                await userPrompts.AlertAsync(AppResources.SignaturePage_SignatureErrorAlertText, AppResources.Global_Error);
                instrumentation.Error("Error saving signature: " + ex.Message, null);
            }
        }

        public override void Dispose()
        {

        }

        #endregion


        #region Utility Functions

        byte[] ResizeSignature(Stream originalImage)
        {

            var decodedImage = SKBitmap.FromImage(SKImage.FromEncodedData(originalImage));

            var imageHeight = decodedImage.Height;
            var imageWidth = decodedImage.Width;

            // Scales the image to a fixed 75 pixels high while keeping its aspect ratio; for
            // example, 600×300 gives a ratio of 0.25 and a 150×75 result. Convert.ToInt32 rounds
            // the width to the nearest integer, and Encode() with no arguments writes PNG.
            var ratio = 75.0 / imageHeight;

            var newWidth = Convert.ToInt32(imageWidth * ratio);

            var resizedImage = SKImage.FromBitmap(decodedImage.Resize(new SKImageInfo(newWidth, 75), SKFilterQuality.High));

            return resizedImage.Encode().ToArray();
        }
        #endregion

    }
}
