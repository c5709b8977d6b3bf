/*
 * Removes assets, opens the new-asset page and finalizes a metered delivery's proof of delivery
 * (POD). FinalizePodAsync runs a chain of guards (question validation, required asset count, ink,
 * barcode or delivery) and, when a tandem form is shown, gathers its data. It then captures a
 * signature, closes the ticket, renders the POD to HTML and PDF, and builds the payload. The
 * payload is written to a queue on disk before posting is tried. Any failed guard, failed enqueue
 * or exception returns false; true comes only after enqueueing and the post attempt.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using solneRen.MobileForms.Models;
using MobileForm = solneRen.MobileForms.Models.MobileForm;
using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using Newtonsoft.Json;
using PayloadService.Models;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// Delegates the removal to SharedRemoveAssetAsync and clears the meter's in-progress state
        /// once it completes, whatever its result; the shared result is returned unchanged.
        /// </summary>
        private async Task<Tuple<bool, bool>> RemoveAssetAsync(AssetFillingRecord assetFillingRecord)
        {
            var retVal = await SharedRemoveAssetAsync(assetFillingRecord);
            _meterInfoService.RemoveInProgressDuringDelivery();
            return retVal;
        }

        protected override async Task AddAssetAsync(string barcode, BarcodeEntryMethod entryMethod = BarcodeEntryMethod.None)
        {
            var navParams = new NavigationParameters
            {
                {"barcode", barcode},
                {"customerRefId", _customerRefId},
                {"customerId", _customerAccountNumber},
                {"assetClass", _detail.ItemSubGroupName},
                {"lastDeliveredProductId", _detail.ItemID},
                {"parentAccountNumber", _parentAccountNumber},
                {"dropSale", _isDropSale},
                {"entryMethod", entryMethod},
                {"itemGroup", _detail.ItemGroupName}
            };

            // iOS navigates straight to the page with modal navigation off; other platforms wrap
            // it in a NavigationPage and request modal navigation through the third argument.
            var isiOS = DeviceInfo.Platform == DevicePlatform.iOS;
            var navigationResult =
                await navigationService.NavigateAsync(
                    isiOS ? "NewAssetPage" : "NavigationPage/NewAssetPage", navParams,
                    !isiOS);
            if (!navigationResult.Success)
            {
                // Only the failure path reads the exception message, so the error shown names the
                // page and the navigation's own exception text.
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "new asset page", navigationResult.Exception.Message));
            }
        }

        protected override async Task<bool> FinalizePodAsync(bool forceEndingValue = false)
        {
            // Stops when question validation fails or the asset filling lacks the required
            // count; only when both pass does finalizing continue.
            if (!await RemoveInvalidQuestionsAsync() || AssetFillingLacksRequiredCount())
            {
                return false;
            }

            // The ticket keeps its previous radio name when nothing is selected; it is only
            // overwritten by a non-null selection.
            if (_radioGroup.SelectedValue != null)
            {
                _ticketContents.SelectedRadioName = _radioGroup.SelectedValue.ToString();
            }

            if (!await EnsureEnoughInkAvailableAsync())
            {
                return false;
            }

            if (!await EnsureAtLeastOneBarcodeOrDeliveryAsync())
            {
                return false;
            }

            AssetFillingRecord removedAsset = null;

            // These locals receive the pieces of CreatePayloadAsync's result so the same values
            // feed both the enqueue and the post calls.
            var successfulMeterDelivery = false;
            var successfulPodCreation = false;
            Xamarin.Forms.ImageSource payloadSourceImage = null;
            TicketIdentifier payloadTicketIdentifier = null;
            string payload = null;
            byte[] podAsImageBytes = null;
            string podAsPdfFilePath = null;

            MobileForm tandemFormData = null;

            // The tandem form is consulted only when tandem is configured and its container is
            // both visible and enabled.
            if (_tandemConfig != null && _formContainer != null && _formContainer.IsVisible && _formContainer.IsEnabled)
            {
                // The positive button is labelled as unable to complete, so a successful prompt
                // selects the UnableToComplete form type and any other answer selects Delivery.
                var unableToCompleteResult = await userPrompts.PromptYesNoAsync(customPositiveButtonText: AppResources.Tandem_UnableToComplete_Button);

                var formType = unableToCompleteResult.Success ? MobileFormType.UnableToComplete : MobileFormType.Delivery;

                // The form type is assigned only when it differs from the current one.
                if (_tandemFormViewModel.FormType != formType)
                {
                    _tandemFormViewModel.FormType = formType;
                }

                var formData = await _tandemFormViewModel.GatherTandemFormDataAsync();

                // A false first item stops finalizing before any signature capture, ticket number
                // or files are created.
                if (formData.Item1 == false)
                {
                    return false;
                }

                tandemFormData = formData.Item2;
            }

            //if we are here we have either:
            //had enough ink, or user prompted to go without
            //errors were corrected or user prompted to go without
            try
            {
                _metrics.TrackEvent(TelemetryManager.TelemetryEvent.FinalizingPod);
                //It is up to the PCL project to separate strings by '\n' characters. If the value is null or an empty string then
                //SignaturePad will not be drawn and we can skip this step.
                string topazOutput = null;

                // A failed capture returns null; it alerts the user unless ending is forced, in
                // which case it goes ahead as an empty string.
                topazOutput = await _topazSignatureService.CaptureSignatureAsync(displayText?.Split('\n').ToList(), _settingsService.AutoReliableSignCaptureDelay);

                if (topazOutput == null)
                {
                    if (!forceEndingValue)
                    {
                        await userPrompts.AlertAsync(AppResources.Topaz_SignatureCaptureFailed, AppResources.Global_Failed);
                        return false;
                    }
                    topazOutput = string.Empty;
                }
                // Closing runs before the POD output is built, so the ticket number it creates is
                // in place when the PDF path is formatted from it.
                PerformPodClosing();
                await GeneratePodFileFromHtml(topazOutput);

                var transmitResult = await CreatePayloadAsync();
                successfulMeterDelivery = transmitResult.Success;
                payload = transmitResult.Payload;
                podAsImageBytes = transmitResult.PodAsImage;
                podAsPdfFilePath = transmitResult.PodAsPdfPath;
                payloadSourceImage = transmitResult.ImageSource;
                payloadTicketIdentifier = transmitResult.Identifier;

                //Write the pod to disk in case we can't transmit it right now or processing the queue fails for some reason.
                successfulPodCreation = await EnqueuePayloadAsync(payload, podAsImageBytes, podAsPdfFilePath, tandemFormData);
                // When the payload cannot be written to disk, nothing is posted and the caller
                // receives false.
                if (!successfulPodCreation)
                {
                    _logService.Error(Constants.FileSaveError);
                    return false;
                }
                _logService.Info("POD files successfully created");

                //Try to transmit the POD output.
                await PostPayloadAsync(payload, podAsImageBytes, podAsPdfFilePath, tandemFormData);
                removedAsset = _assetFillingViewModel.RemovedAsset;

                // The tandem delivery association is posted only after the POD post has been
                // attempted, and only when tandem is configured.
                if (_tandemConfig != null)
                    await PostTandemDeliveryAssociationAsync();

                return true;
            }
            catch (Exception e)
            {
                _logService.Error("FinalizePodAsync failure", e);
                _metrics.TrackError(new PropertyNullException(nameof(e)), "Unable to complete Pod Processing on Finalize");
                return false;
            }

            // Builds the POD output from the signature text and hands its image bytes to the
            // signature service. It writes the HTML to the next available file for the customer,
            // then generates a PDF whose path is formatted from the customer number and the
            // output's ticket number.
            async Task GeneratePodFileFromHtml(string topazOutput)
            {
                Debug.WriteLine(topazOutput);

                var podOutput = BuildPodDataOutput(topazOutput);
                _topazSignatureService.ProcessBitmap(podOutput.PodAsImageBytes);
                var podHtmlFilePath = GeneratePodHtmlFile(GetAvailableFile(CustomerNumber, "htm").FullName, podOutput.PodAsHtml);
                _logService.Info($"POD HTML file generated path = {podHtmlFilePath}");
                await GeneratePdfAsync(string.Format(STR_FilePathFormat, CustomerNumber, podOutput.TicketNumber), podHtmlFilePath);
            }

            // Adds the current detail to the detail list unless it is a placeholder or already
            // present, so repeated finalizing adds no duplicates; it then creates the ticket
            // number, starts the closing background work and refreshes the display text.
            void PerformPodClosing()
            {
                if (!(_detail is PlaceholderDeliveryDetail) && !_detailList.Contains(_detail))
                {
                    _detailList.Add(_detail);
                }

                _ticketContents.CreateTicketNumber();

                // The task is discarded, so finalizing does not wait for the battery statistics.
                // StopLocationMapping is chained through ExecuteAfter with the final-location time
                // limit.
                _ = Task.Factory
                    .StartNew(() => _batteryStatistics = BatteryStatistics.BuildStatistics())
                    .ExecuteAfter(StopLocationMapping, AppSettings.MaxTimeToGetFinalLocationFix);
                SetDisplayText();
            }
        }
    }
}
