/*
 * Decides whether a load may go ahead by finding the BOL numbers on the load's details that have
 * no recorded photo yet and walking the user through capturing, picking or skipping each one. It
 * first checks the terminal and the require-photos preference, reloads the load, then takes a
 * case-insensitive, trimmed set difference against the EntityPhoto rows for that load. Each BOL
 * gets an action sheet, and a photo that saves successfully is marked with a new EntityPhoto row,
 * so a later call no longer treats that BOL as outstanding. True lets loading continue; false
 * means the user cancelled, capture failed or saving failed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using Humanizer;
using Xamarin.Essentials;
using Xamarin.Forms;
using XCT.Popups.Prism;
using System.Text.RegularExpressions;
using File = System.IO.File;

namespace obbeRa.ViewModels
{
    // ReSharper disable once UnusedType.Global
    public partial class LoadPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Async helper method to handle the BOL photo capture user experience.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CanPerformLoadAfterBolPhotoCaptureAsync()
        {
            // The stored preference is read with a default constant for when none is stored, so a
            // missing preference follows the app-wide default.
            var requireBolPhotos = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_BOL_PHOTOS_FOR_LOAD_PREFERENCE_KEY, AppConstants.g_REQUIRE_BOL_PHOTOS_FOR_LOAD_DEFAULT_VALUE);

            // Depot drivers can load without taking BOL images.
            // Also, do nothing if the user is not required to take BOL images.
            // Do nothing if the current load has no load details.
            if (SelectedTerminal?.DepotTerminal == true || !requireBolPhotos)
                return true;

            // Reloads the load by its LoadRefId so the check uses the details as stored; if no
            // load comes back, Load becomes null and the next test returns true.
            Load = database.GetLoad(Load.LoadRefId);
            // Comparing with != true covers a null load, null details and an empty detail list in
            // one test.
            if (Load?.LoadDetails?.Any() != true)
                return true;

            // Determine what bols are included in this load that don't have an image yet.
            var outstandingBolsText = string.Empty;
            // Declared outside the try so the capture loop below can still use the list after the
            // try block ends.
            var outstandingBols = new List<string>();
            try
            {
                // Bol values may include casing or leading/trailing spaces. As a result we are going to run a LINQ
                // Query to trim the values and ignore case sensitivity. NGD-3710
                var comparer = StringComparer.Create(CultureInfo.CurrentCulture, true);
                
                // Blank BOL numbers are dropped and the rest trimmed, and the culture-aware
                // ignore-case comparer makes " ab1" and "AB1" count as one BOL.
                var sourceBols = Load.LoadDetails
                    .Where(ld => !string.IsNullOrWhiteSpace(ld.BolNumber))
                    .Select(d => d.BolNumber.Trim())
                    .Where(b => !string.IsNullOrWhiteSpace(b)).Distinct(comparer);
                // These are the BOLs that already have a photo row for this load, trimmed and
                // de-duplicated the same way so they match the source values.
                var destBols = database.GetTable<EntityPhoto>().Where(p => p.EntityRefId == Load.LoadRefId).Select(b => b.EntityId.Trim()).Distinct(comparer);

                // Example: source {"A1", "b2"} and stored {"a1"} give ["b2"]; ToList runs both
                // queries here, so any database or null error is caught by the handler below.
                outstandingBols = sourceBols.Except(destBols, comparer).ToList();

                // Every BOL already has a photo, so no prompt is needed.
                if (!outstandingBols.Any())
                    return true;

                // Get a readable string for any bol values which remain. This is for the UI.
                try
                {
                    // Humanizer joins the list into a readable phrase for the alert, for example
                    // "A1, B2 and C3".
                    outstandingBolsText = outstandingBols.Humanize();
                }
                catch
                {
                    // If Humanize throws, a plain comma-separated list is used so the alert still
                    // names the BOLs.
                    outstandingBolsText = string.Join(',', outstandingBols.ToArray()) ?? string.Empty;
                }
            }
            catch (Exception innerEx)
            {
                // The error is logged and shown, and false is returned, because without the
                // outstanding list no capture can be offered.
                instrumentation.Error(
                    $"Capture BOL images: an error occurred getting bols that need photos: {innerEx.Message}");
                await userPrompts.AlertAsync(
                    string.Format(AppResources.LoadPage_BOLImageSaveErrorAlertTextFormat
                        .UnescapeFormattingCharacters(), innerEx.Message),
                    AppResources.Global_Error, AppResources.Global_Ok);

                // We can't continue to take BOL images so exit.
                return false;
            }

            // The user is told which BOLs need images before the per-BOL prompts start.
            var bolsRequiredMessage = string.Format(AppResources.LoadPage_BOLImagesRequiredAlertTextFormat, outstandingBolsText);
            await userDialogs.AlertAsync(bolsRequiredMessage, 
            AppResources.LoadPage_BOLImageRequiredAlertTitle, 
            AppResources.Global_Ok);

            // Each BOL is handled in order, and any early return leaves the remaining BOLs
            // unprompted, while photos already saved for earlier BOLs stay stored.
            foreach (var bol in outstandingBols)
            {
                // The library option is always offered; the camera is put first only when the
                // device supports capture.
                var captureMethods = new List<string>{AppResources.PhotoPage_PhotoFromLibraryButtonText};
                if (MediaPicker.IsCaptureSupported)
                    captureMethods.Insert(0, AppResources.PhotoPage_PhotoFromCameraButtonText);

                // NGD-3533 added a Skip button.
                var captureMethod = await userDialogs.ActionSheetAsync(string.Format(AppResources.LoadPage_BOLImageCaptureActionSheetTitleFormat, bol),
                    AppResources.Global_Cancel, AppResources.LoadPage_BOLImageSkip, null, captureMethods.ToArray());

                // Cancel stops the whole process and blocks the load.
                if (captureMethod == AppResources.Global_Cancel)
                    return false;

                // NGD-3533 - We are capturing an audit record of skipping the photo capture.
                if (captureMethod == AppResources.LoadPage_BOLImageSkip)
                {
                    // Create an audit record recording the skipping of individual image captures.
                    database.CreateAuditRecord($"Skipped capturing image of BOL {bol} for load {Load.TicketId} on trip {this._trip.TripCode}",
                        "BOL_IMAGE_SKIP", LogLevel.Warning, Load.LoadRefId, nameof(Load));
                    // A skip writes an audit record but no EntityPhoto row, so the BOL is still
                    // outstanding on the next call even though this call can still end in true.
                    continue;
                }
                
                // Declared outside the lambda so the main-thread callback can set it and the loop
                // can read it afterwards.
                FileResult bolPhoto = null;
                // MediaPicker is invoked on the main thread, and the call is awaited so that
                // bolPhoto is set before it is checked.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // Handle the error cases
                    try
                    {
                        // Camera-based.
                        if (captureMethod == AppResources.PhotoPage_PhotoFromCameraButtonText)
                            bolPhoto = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = $"BOL {bol}" });

                        // Library-based.
                        if (captureMethod == AppResources.PhotoPage_PhotoFromLibraryButtonText)
                            bolPhoto = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = $"BOL {bol}" });
                    }
                    catch (FeatureNotSupportedException notSupportedException)
                    {
                        bolPhoto = null;
                        await userPrompts.AlertAsync(
                            string.Format(AppResources.LoadPage_BOLImageCaptureNotSupportedAlertTextFormat.UnescapeFormattingCharacters(),
                                captureMethod), AppResources.Global_Error, AppResources.Global_Ok);
                        instrumentation.Error($"Capture BOL images: {captureMethod} is not supported on this device (bol={bol}): {notSupportedException.Message}");
                    }
                    catch (PermissionException permissionException)
                    {
                        bolPhoto = null;
                        await userPrompts.AlertAsync(string.Format(AppResources.LoadPage_BOLImageCaptureNotAllowedAlertTextFormat.UnescapeFormattingCharacters(), captureMethod),
                            AppResources.Global_Error, AppResources.Global_Ok);
                        instrumentation.Error($"Capture BOL images: permission was not granted to capture BOL images (bol={bol}): {permissionException.Message}");
                    }
                    catch (Exception e)
                    {
                        // Capture error.
                        await userPrompts.AlertAsync(
                            string.Format(AppResources.LoadPage_BOLImageCaptureErrorAlertTextFormat.UnescapeFormattingCharacters(),
                                captureMethod), AppResources.Global_Error, AppResources.Global_Ok);
                        instrumentation.Error($"Capture BOL images: an error occurred (bol={bol}): {e.Message}");
                        bolPhoto = null;
                    }
                });

                // A null result comes from any of the handled errors, a choice matching neither
                // option, or the user backing out of the picker, and each of these blocks the
                // load.
                if (bolPhoto == null)
                    return false;
                
                try
                {
                    // The photo is saved first; the EntityPhoto marker row is inserted only if
                    // that save does not throw, so a failed save leaves the BOL outstanding.
                    await photoHelpers.SavePhotoAsync(bolPhoto, $"BOL-{bol}",
                        "BOL",
                        $"BOL-{bol}",
                        Load.LoadRefId, "Load", 1200);
                    // Add photo for each bol.
                    database.BulkInsert(new List<EntityPhoto>{ new EntityPhoto { EntityRefId = Load.LoadRefId, EntityId = bol } }, false);
                }
                catch (Exception innerEx)
                {
                    // A save or insert failure is logged and shown, and false is returned, which
                    // ends the loop.
                    instrumentation.Error(
                        $"Capture BOL images: an error occurred saving images to the database (bol={bol}): {innerEx.Message}");
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.LoadPage_BOLImageSaveErrorAlertTextFormat
                            .UnescapeFormattingCharacters(), innerEx.Message),
                        AppResources.Global_Error, AppResources.Global_Ok);
                    return false;
                }
            }
            
            // Reached only when every outstanding BOL was either saved or skipped.
            return true;
        }
    }
}
