using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using MvvmHelpers;
using Newtonsoft.Json;

using Acr.UserDialogs;

using ZXing;

using Prism.Commands;
using Prism.Navigation;

using obbeRa.Components;
using obbeRa.Helpers;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Services;
using obbeRa.Services.Interfaces;



using XCT.Popups;

using ZXing.Net.Mobile.Forms;

using MeterService.Models;
using Microsoft.AppCenter.Analytics;

using obbeRa.Extensions;

using Unity;
using obbeRa.Resources;
using SignaturePad.Forms;
using obbeRa.Components.Extensions;
using obbeRa.Views;

using MoreLinq;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        public async Task<Tuple<bool, string>> RegisterDevice()
        {
            var deviceUuid = settings.DeviceInfoId;
            // When the platform gives no device id, the app id stands in as the device identity
            // for registration and licence checks.
            if (deviceUuid == "unknown") deviceUuid = settings.AppId;

            // register device if specified, or load device info (supports bring-your-own-device scenario)
            if (settings.DeviceAssetRefId == Guid.Empty)
            {
                var registration = await Task.Run(() => deliveryHelper.RegisterDevice(settings.CompanyCode, deviceUuid, DevicePlatform.Xamarin, IDeviceSettingsService.AppBundleId, $"{VersionTracking.CurrentVersion}_{VersionTracking.CurrentBuild}"));
                // Once an asset id is stored, registration is skipped on later starts.
                if (registration.Key.HasValue) settings.DeviceAssetRefId = registration.Key.Value;
                else
                {
                    var msg = string.Format(AppResources.MainPage_RegisterDevice_CouldNotRegisterWithReasonMessage, registration.Value);
                    ResetLoginSettings();
                    // The loading overlay is hidden first so the alert is not shown behind it.
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(msg);
                    return new Tuple<bool, string>(false, msg);
                }
            }

            // record App Version (on first launch)
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                // This is written only on the first launch of each version, so there is one
                // reading per version. The build goes into the numeric value and the version
                // string into the comment JSON.
                var ar = new AssetReading
                {
                    AssetRefId = settings.DeviceAssetRefId,
                    ReadingTime = DateTimeOffset.Now,
                    ReadingType = "APP_VERSION",
                    ReadingValue = Convert.ToDouble(VersionTracking.CurrentBuild),
                    AssociatedObjectRefId = settings.DeviceAssetRefId,
                    Comment = JsonConvert.SerializeObject(new { appPackage = AppInfo.PackageName, appVersion = VersionTracking.CurrentVersion }),
                };
                database.SaveAssetReading(ar);
            }

            // The device counts as unlicensed unless a stored licence fully checks out.
            var licensed = false;
            if (!string.IsNullOrEmpty(settings.DeviceLicense))
            {
                try
                {
                    // The licence is decrypted with a key built from the company code and holds
                    // four pipe-separated fields: company code, device id, expiry and
                    // truck-routing flag. A wrong key or too few fields throws into the outer
                    // catch, which leaves the device unlicensed so a renewal follows.
                    var license = encryptor.Decrypt(settings.DeviceLicense, $"solneRen_{settings.CompanyCode}").Split('|');
                    var companyCode = license[0];
                    var license_deviceUuid = license[1];

                    DateTime expiryDate;
                    try
                    {
                        // RoundtripKind reads back the "o" format written at renewal below,
                        // keeping the stored date's kind.
                        expiryDate = DateTime.Parse(license[2], null, DateTimeStyles.RoundtripKind);
                    }
                    catch
                    {
                        // A minimum expiry fails the date check once, so the next renewal writes a
                        // well-formed licence.
                        expiryDate = DateTime.MinValue.Date; // failsafe to bad license format causing constant renewal prompt
                    }

                    bool useTruckRouting;
                    try
                    {
                        // A missing or unreadable flag means no truck routing rather than a failed
                        // licence.
                        useTruckRouting = bool.Parse(license[3]);
                    }
                    catch
                    {
                        useTruckRouting = false;
                    }

                    settings.UseTruckRouting = useTruckRouting;

                    // All three must hold. Company code and device id compare case-insensitively,
                    // and expiry is checked against local time.
                    licensed = companyCode.Equals(settings.CompanyCode, StringComparison.OrdinalIgnoreCase)
                        && license_deviceUuid.Equals(deviceUuid, StringComparison.OrdinalIgnoreCase)
                        && DateTime.Now < expiryDate;
                }
                catch (Exception ex)
                {
                    instruments.Verbose($"Error parsing device license: {ex}");
                    licensed = false;
                }
            }
            if (!licensed)
            {
                // register/re-register device and retrieve new device license
                (var isRegistered, var errorOrTruckRouting) = await Task.Run(() => deliveryHelper.CheckDeviceRegistered(settings.CompanyCode, deviceUuid));
                if (!isRegistered)
                {
                    ResetLoginSettings();
                    userDialogs.HideLoading();
                    // The short pause lets the loading dialog close before the alert opens.
                    await Task.Delay(100);

                    var alertText = string.Format(AppResources.MainPage_RegisterDevice_DeviceNotAuthorizedAlertMessage, errorOrTruckRouting);
                    await userPrompts.AlertAsync(alertText);
                    return new Tuple<bool, string>(false, errorOrTruckRouting);
                }
                else
                {
                    // The renewed licence runs to midnight three days ahead. For example, renewal
                    // at 15:00 on the 10th expires at the start of the 13th.
                    var licenseExpiry = DateTime.Now.Date.AddDays(3);
                    var isOnTruck = false;
                    // The second value is either an error text or "TruckRouting:<bool>". A null is
                    // treated as empty, so it gives no truck routing.
                    if ((errorOrTruckRouting ?? "").StartsWith("TruckRouting:", StringComparison.OrdinalIgnoreCase))
                    {
                        // "TruckRouting:True" gives "True". Any value that won't parse falls back
                        // to false.
                        var useTruckRouting = errorOrTruckRouting.Split(':')[1].Trim();
                        if (!bool.TryParse(useTruckRouting, out var onTruck)) onTruck = false;
                        isOnTruck = onTruck;
                    }
                    // Field order must match the split above, or later launches will treat the
                    // licence as invalid.
                    var updatedLicense = $"{settings.CompanyCode}|{deviceUuid}|{licenseExpiry:o}|{isOnTruck}";
                    settings.DeviceLicense = encryptor.Encrypt(updatedLicense, $"solneRen_{settings.CompanyCode}");
                    settings.UseTruckRouting = isOnTruck;

                    errorOrTruckRouting = null; // not needed anymore
                }
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Checks for an incomplete delivery from a device crash or app being killed.
        /// </summary>
        private async Task RecoverOrGetDeliveryStatus()
        {
            try
            {
                if (IsDeliveryRecoveryRequired())
                {
                    var readingConfirmed = false;
                    bool autoRecovery = false;
                    double readingValue = 0;

                    // retrieve meter info before prompting
                    var lastRecordedAmount = GetLastRecordStartAmount();
                    var connectResult = await meterHelper.Connect();
                    // When the meter connects and returns a sale for the recovered register, that
                    // quantity is used and the driver is never prompted.
                    if (connectResult.IsConnected)
                    {
                        // check for missed sale
                        var deviceSale = await meterHelper.EndDelivery(RecoveredDataRegisterNumber);
                        if (deviceSale != null)
                        {
                            readingValue = Convert.ToDouble(deviceSale.SaleQuantity);
                            readingConfirmed = true;
                            autoRecovery = true;
                        }
                    }

                    // The prompt can't be cancelled. A rejected, unparsable or unconfirmed reading
                    // loops back to it.
                    while (!readingConfirmed)
                    {
                        userDialogs.HideLoading();
                        await Task.Delay(100);

                        var prompt = new PromptConfig()
                            .SetCancellable(false)
                            .SetOkText(AppResources.Global_Continue)
                            .SetInputMode(InputType.DecimalNumber)
                            .SetPlaceholder(AppResources.MainPage_StartupRecovery_GetMeterReadingPromptPlaceholder)
                            .SetTitle(AppResources.MainPage_StartupRecovery_GetMeterReadingPromptTitle)
                            .SetMessage(string.Format(AppResources.MainPage_StartupRecovery_GetMeterReadingPromptMessage.UnescapeFormattingCharacters(), dataPreserver.RegisterName));

                        var readingResult = await userDialogs.PromptAsync(prompt);
                        if (readingResult.Ok && double.TryParse(readingResult.Text, out readingValue))
                        {
                            // notify lower start reading
                            if (readingValue < Math.Round(lastRecordedAmount, 1, MidpointRounding.AwayFromZero))
                            {
                                await userPrompts.AlertAsync(string.Format(AppResources.MeterHelpers_ErrorValueTooLowAlertTextFormat.UnescapeFormattingCharacters(), lastRecordedAmount), AppResources.Global_Invalid, AppResources.Global_Ok);
                            }

                            // validate reading correct
                            else if (await userPrompts.ConfirmAsync(string.Format(AppResources.MainPage_StartupRecovery_MeterReadingConfirmationPromptText, readingValue), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                            {
                                readingConfirmed = true;
                            }
                            // else re-prompt if incorrect
                        }
                    }

                    // The next-steps guidance is shown only after a manual reading.
                    if (!autoRecovery)
                    {
                        await userDialogs.AlertAsync(AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertMessage.UnescapeFormattingCharacters(), AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertTitle, AppResources.Global_Continue);
                    }

                    userDialogs.ShowLoading($"{AppResources.MainPage_StartupRecovery_RecoveringDataLoadingText}...");
                    // Recovery runs off the UI thread while the loading overlay stays up.
                    await Task.Run(() => RecoverDeliveryData(readingValue, autoRecovery));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so startup carries on without recovery.
                var err = $"Failed to recover from delivery error: {ex}";
                instruments.Error(err);
            }
        }

        private async Task PromptForManualSaleIdENTRY(List<AssetFillingRecord> newAssetFillingRecords)
        {
            var ms = DateTimeOffset.Now;
            // The default sale number is the current Unix time in seconds, and an empty entry uses
            // it.
            var defValue = ms.ToUnixTimeSeconds().ToString();
            var saleId = (int?)null;
            // Cancel leaves the sale number null, so the prompt repeats. Non-numeric text does the
            // same.
            while (!saleId.HasValue)
            {
                var prompt = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_EnterSaleNumberPromptText, AppResources.MeteredDeliveryPage_EnterSaleNumberPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, defValue, (int)InputType.Number);
                if (prompt.Ok) saleId = string.IsNullOrEmpty(prompt.Text) ? Convert.ToInt32(defValue) : int.TryParse(prompt.Text, out int sale) ? (int?)sale : null;
            }

            // First() requires at least one record. Order, meter number and the summed quantity
            // come from the list, with the sale tagged as manual.
            meterHelper.SaveMeterSaleInfo(new MeterSaleInfo
            {
                OrderDetailRefId = newAssetFillingRecords.First().OrderDetailRefId,
                SaleAmount = Convert.ToDecimal(newAssetFillingRecords.Sum(r => r.Quantity)),
                SaleNumber = saleId.Value,
                MeterNumber = newAssetFillingRecords.First().MeterNumber,
                RegisterName = "MANUAL",
                TicketString = string.Join(Environment.NewLine, new List<string>()),
            });
            // The chosen number is applied to every record in the list.
            meterHelper.UpdateSaleNumber(saleId.Value, newAssetFillingRecords);
        }
    }
}
