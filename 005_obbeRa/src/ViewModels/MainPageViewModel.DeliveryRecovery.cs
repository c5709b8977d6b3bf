/*
 * Handles startup device registration and licensing, and recovers a fuel delivery that was
 * interrupted by a crash or by the app being killed. RegisterDevice makes sure the device has an
 * asset id and logs the app version on the first launch of each version. It then checks a locally
 * stored encrypted license and asks the server again whenever that license is missing, mismatched,
 * expired or unreadable. RecoverOrGetDeliveryStatus gets a final meter reading, either from the
 * meter or from the user, and passes it to RecoverDeliveryData. RecoverDeliveryData rebuilds
 * filling records from dataPreserver, records the meter sale and totalizer, and falls back to
 * GetManualSaleNumber when the meter cannot be reached. The methods share settings, dataPreserver
 * and meterHelper.
 */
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
        /// <summary>
        /// Returns (true, empty string) on success. On failure it returns false with a reason,
        /// after resetting login settings, hiding the loading indicator and alerting the user.
        /// </summary>
        public async Task<Tuple<bool, string>> RegisterDevice()
        {
            var deviceUuid = settings.DeviceInfoId;
            // A device info id of "unknown" falls back to the app id. Whichever id is chosen is
            // also the one stored in and compared against the license below.
            if (deviceUuid == "unknown") deviceUuid = settings.AppId;

            // register device if specified, or load device info (supports bring-your-own-device scenario)
            if (settings.DeviceAssetRefId == Guid.Empty)
            {
                // The synchronous helper runs on a worker thread. The version argument joins
                // version and build, for example "2.1" and "45" give "2.1_45".
                var registration = await Task.Run(() => deliveryHelper.RegisterDevice(settings.CompanyCode, deviceUuid, DevicePlatform.Xamarin, IDeviceSettingsService.AppBundleId, $"{VersionTracking.CurrentVersion}_{VersionTracking.CurrentBuild}"));
                // The registration pair carries the new asset id in Key, or the failure reason in
                // Value when Key is null.
                if (registration.Key.HasValue) settings.DeviceAssetRefId = registration.Key.Value;
                else
                {
                    var msg = string.Format(AppResources.MainPage_RegisterDevice_CouldNotRegisterWithReasonMessage, registration.Value);
                    ResetLoginSettings();
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(msg);
                    return new Tuple<bool, string>(false, msg);
                }
            }

            // record App Version (on first launch)
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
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

            // Stays false unless every check below passes. Any parse or decrypt failure therefore
            // leads to the server check further down.
            var licensed = false;
            if (!string.IsNullOrEmpty(settings.DeviceLicense))
            {
                try
                {
                    // The key is the fixed prefix plus the company code. The plain text holds
                    // company|uuid|expiry|truckRouting, in the same order written when the license
                    // is renewed. If the second field is missing, the index throws and the outer
                    // catch marks the device unlicensed.
                    var license = encryptor.Decrypt(settings.DeviceLicense, $"solneRen_{settings.CompanyCode}").Split('|');
                    var companyCode = license[0];
                    var license_deviceUuid = license[1];

                    DateTime expiryDate;
                    try
                    {
                        // The expiry is written with the "o" format, so RoundtripKind reads it
                        // back with its kind preserved.
                        expiryDate = DateTime.Parse(license[2], null, DateTimeStyles.RoundtripKind);
                    }
                    catch
                    {
                        // A MinValue expiry fails the DateTime.Now comparison below, so the device
                        // is treated as unlicensed and re-checked with the server.
                        expiryDate = DateTime.MinValue.Date; // failsafe to bad license format causing constant renewal prompt
                    }

                    bool useTruckRouting;
                    try
                    {
                        // A missing or non-boolean fourth field falls back to false.
                        useTruckRouting = bool.Parse(license[3]);
                    }
                    catch
                    {
                        useTruckRouting = false;
                    }

                    // Truck routing is applied from the stored license even when the license then
                    // fails validation; re-registration below may overwrite it.
                    settings.UseTruckRouting = useTruckRouting;

                    // All three must hold. Company and uuid are compared case-insensitively, and
                    // expiry is compared against local time.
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
                // The second item is the error text when not registered. When registered it may
                // carry "TruckRouting:<bool>".
                if (!isRegistered)
                {
                    // Login settings are reset and loading hidden before the alert, the same order
                    // used for a failed registration above.
                    ResetLoginSettings();
                    userDialogs.HideLoading();
                    await Task.Delay(100);

                    var alertText = string.Format(AppResources.MainPage_RegisterDevice_DeviceNotAuthorizedAlertMessage, errorOrTruckRouting);
                    await userPrompts.AlertAsync(alertText);
                    return new Tuple<bool, string>(false, errorOrTruckRouting);
                }
                else
                {
                    // Local midnight three days ahead: a renewal at any hour of day D is valid
                    // until the start of day D+3, so the server is consulted again at most that
                    // often.
                    var licenseExpiry = DateTime.Now.Date.AddDays(3);
                    var isOnTruck = false;
                    // For example "TruckRouting: true" splits on ':' to " true", which is trimmed
                    // and parsed to true. A missing prefix or an unparsable value gives false.
                    if ((errorOrTruckRouting ?? "").StartsWith("TruckRouting:", StringComparison.OrdinalIgnoreCase))
                    {
                        var useTruckRouting = errorOrTruckRouting.Split(':')[1].Trim();
                        if (!bool.TryParse(useTruckRouting, out var onTruck)) onTruck = false;
                        isOnTruck = onTruck;
                    }
                    // Built in the same field order and expiry format that the parsing above
                    // expects, so the next launch validates it locally.
                    var updatedLicense = $"{settings.CompanyCode}|{deviceUuid}|{licenseExpiry:o}|{isOnTruck}";
                    settings.DeviceLicense = encryptor.Encrypt(updatedLicense, $"solneRen_{settings.CompanyCode}");
                    settings.UseTruckRouting = isOnTruck;

                    errorOrTruckRouting = null; // not needed anymore
                }
            }

            // Reached when the local license validated or the server confirmed registration.
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Checks for an incomplete delivery from a device crash or app being killed.
        /// </summary>
        private async Task RecoverOrGetDeliveryStatus()
        {
            // Any exception during recovery is logged as an error and not rethrown, so startup
            // goes on.
            try
            {
                // Nothing happens unless IsDeliveryRecoveryRequired reports an interrupted
                // delivery.
                if (IsDeliveryRecoveryRequired())
                {
                    var readingConfirmed = false;
                    bool autoRecovery = false;
                    double readingValue = 0;

                    // retrieve meter info before prompting
                    var lastRecordedAmount = GetLastRecordStartAmount();
                    // If the meter connects and ending the preserved register's delivery returns a
                    // sale, that sale quantity becomes the final reading and no prompt is shown.
                    var connectResult = await meterHelper.Connect();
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

                    // The prompt cannot be cancelled, and it repeats until the user enters a
                    // number and confirms it. A non-Ok result or unparsable text loops again.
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
                        // double.TryParse uses the current culture's decimal separator.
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

                    // Next-step instructions are shown only when the reading was typed by the
                    // user.
                    if (!autoRecovery)
                    {
                        await userDialogs.AlertAsync(AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertMessage.UnescapeFormattingCharacters(), AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertTitle, AppResources.Global_Continue);
                    }

                    userDialogs.ShowLoading($"{AppResources.MainPage_StartupRecovery_RecoveringDataLoadingText}...");
                    // The recovery runs on a worker thread while the loading indicator stays up.
                    await Task.Run(() => RecoverDeliveryData(readingValue, autoRecovery));
                }
            }
            catch (Exception ex)
            {
                var err = $"Failed to recover from delivery error: {ex}";
                instruments.Error(err);
            }
        }

        /// <summary>
        /// Loops until a sale number is obtained; Cancel leaves the number null and re-prompts.
        /// Empty text takes the default, which is the current Unix time in seconds; Convert.ToInt32
        /// accepts it while it stays below 2,147,483,647. Non-numeric text re-prompts.
        /// </summary>
        private async Task PromptForManualSaleIdENTRY(List<AssetFillingRecord> newAssetFillingRecords)
        {
            var ms = DateTimeOffset.Now;
            var defValue = ms.ToUnixTimeSeconds().ToString();
            var saleId = (int?)null;
            while (!saleId.HasValue)
            {
                var prompt = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_EnterSaleNumberPromptText, AppResources.MeteredDeliveryPage_EnterSaleNumberPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, defValue, (int)InputType.Number);
                if (prompt.Ok) saleId = string.IsNullOrEmpty(prompt.Text) ? Convert.ToInt32(defValue) : int.TryParse(prompt.Text, out int sale) ? (int?)sale : null;
            }

            // One sale entry covers the whole fill: the summed quantity, with the first record's
            // order detail and meter, so the list must not be empty.
            meterHelper.SaveMeterSaleInfo(new MeterSaleInfo
            {
                OrderDetailRefId = newAssetFillingRecords.First().OrderDetailRefId,
                SaleAmount = Convert.ToDecimal(newAssetFillingRecords.Sum(r => r.Quantity)),
                SaleNumber = saleId.Value,
                MeterNumber = newAssetFillingRecords.First().MeterNumber,
                RegisterName = "MANUAL",
                TicketString = string.Join(Environment.NewLine, new List<string>()),
            });
            meterHelper.UpdateSaleNumber(saleId.Value, newAssetFillingRecords);
        }

        /// <summary>
        /// Performs the recovery on ongoing delivery data, fill records and attempts to print the missed ticket
        /// </summary>
        /// <param name="lastReading">Final reading when the fill stopped</param>
        /// <param name="autoRecovery">If an auto-meter filling records will potentially be recovered</param>
        /// <returns></returns>
        private async Task RecoverDeliveryData(double lastReading, bool autoRecovery)
        {
            // Without a preserved order item, nothing is recovered and the preserved data is left
            // as is.
            if (!dataPreserver.OrderItemRefID.HasValue)
                return;

            // The order number tags the recovered asset readings. It stays empty when the order
            // detail has no order.
            var orderRefId = database.GetOrderDetail(dataPreserver.OrderItemRefID.Value)?.OrderRefId;
            string orderNo = "";
            if (orderRefId.HasValue)
            { 
                orderNo = database.GetOrder(orderRefId.Value, false)?.OrderNo;
            }

            // With no wet-hosing data, only the final Clear runs.
            if (dataPreserver.WetHosingData != null && dataPreserver.WetHosingData.Count > 0)
            {

                // Fills are sorted by start time. The latest one was in progress when the delivery
                // stopped, so it gets the recovered end reading and a manual flag when the reading
                // was typed.
                IOrderedEnumerable<WetHosingDataPreserver> sorted = dataPreserver.WetHosingData.OrderBy(cx => cx.AssetFill.StartTime);
                var lastFillRecord = sorted.Last();
                lastFillRecord.EndAmount = lastReading;
                lastFillRecord.IsManual = !autoRecovery;

                var lastAssetFillingRecord = lastFillRecord.GetFillingRecord();
                // Only the last fill adjusts compartment inventory here. Its quantity is rounded
                // to two decimals and negated, so 150.456 becomes -150.46.
                if (!string.IsNullOrEmpty(lastAssetFillingRecord.Compartment))
                {
                    podHelper.UpdateCompartmentInventory(lastAssetFillingRecord.ItemRefId, lastAssetFillingRecord.Compartment,
                        Math.Round(lastAssetFillingRecord.Quantity, 2) * (-1),
                        associatedObject: lastAssetFillingRecord.OrderDetailRefId, objectType: "OrderDetail");
                }
                List<AssetFillingRecord> fillingRecords = new List<AssetFillingRecord>();
                // Each preserved fill becomes a new filling record, and its readings are saved
                // under that record's id.
                foreach (var wetHost in sorted)
                {
                    var newAssetFillingRecord = wetHost.GetFillingRecord();
                    foreach (var assetReadingRecord in wetHost.AssetReadings)
                    {
                        database.SaveAssetReading(newAssetFillingRecord.AssetFillingRecordRefId, assetReadingRecord.AssetRefId,
                                                  assetReadingRecord.ReadingValue, assetReadingRecord.ReadingTime.DateTime,
                                                  assetReadingRecord.ReadingType, orderNo);
                    }
                    fillingRecords.Add(newAssetFillingRecord);

                    newAssetFillingRecord.OrderDetailRefId = dataPreserver.OrderItemRefID.Value;
                    var orderDetail = database.GetOrderDetail(dataPreserver.OrderItemRefID.Value);
                    // Pickups are stored as negative quantities whatever the stored sign: 200 and
                    // -200 both become -200.
                    if (orderDetail.IsPickup)
                        newAssetFillingRecord.Quantity = Math.Abs(newAssetFillingRecord.Quantity) * -1;

                    database.SaveAssetFillRecord(newAssetFillingRecord, orderDetail.IsPickup);
                }

                // The order detail quantity is recomputed once every fill has been saved. The
                // audit shows the reading to one decimal.
                database.UpdateOrderDetailQty(dataPreserver.OrderItemRefID.Value);
                database.CreateAuditRecord($"the system recovered from a fatal error while fueling. The recovery meter value was {lastReading:F1}", AppConstants.g_AUDITTYPE_METER_ACTIONS, Models.DataModel.Audit.LogLevel.Info, settings.TripRefId, "Trip");

                try
                { 
                    // The finally block disconnects the meter on every path out of this try,
                    // including the early returns.
                    var connectionStatus = await meterHelper.Connect();

                    if (connectionStatus.IsConnected)
                    {
                        var regs = meterHelper.GetRegisters();
                        if (regs == null || regs.Count == 0)
                            return;

                        // The register is matched by number first, then by name. With no match,
                        // meter bookkeeping is skipped.
                        var register = regs.FirstOrDefault(rx => rx.RegisterNumber == dataPreserver.RegisterNumber);
                        if (register == null)
                        {
                            register = regs.FirstOrDefault(rx => rx.Name == dataPreserver.RegisterName);
                            if (register == null)
                                return;
                        }

                        OrderDetail orderdetail = database.GetOrderDetail(dataPreserver.OrderItemRefID.Value);

                        if (orderdetail == null)
                            return;

                        var order = database.GetOrder(orderdetail.OrderRefId);
                        if (order == null)
                            return;

                        if (fillingRecords.Any())
                        {
                            // The meter's last sale is saved once with its full ticket joined by
                            // newlines. It is then saved again per filling record with that
                            // record's quantity and the first ticket line. An unparsable sale
                            // number becomes 0.
                            var lastSaleInfo = await meterHelper.GetLastMeterSaleInfo(register.RegisterNumber);
                            if (lastSaleInfo != null)
                            {
                                int.TryParse(lastSaleInfo.SaleNumber, out int saleNumber);

                                meterHelper.SaveMeterSaleInfo(new MeterSaleInfo
                                {
                                    SaleAmount = lastSaleInfo.SaleQuantity,
                                    SaleNumber = saleNumber,
                                    TicketString = string.Join(Environment.NewLine, lastSaleInfo.TicketString),
                                    OrderDetailRefId = orderdetail.DetailRefId,
                                    RegisterName = lastSaleInfo.Name,
                                    MeterNumber = (int)lastSaleInfo.RegisterNumber
                                });

                                fillingRecords.ForEach(fr => meterHelper.SaveMeterSaleInfo(new MeterSaleInfo
                                {
                                    SaleAmount = (decimal)fr.Quantity,
                                    SaleNumber = saleNumber,
                                    TicketString = lastSaleInfo.TicketString?.FirstOrDefault(),
                                    OrderDetailRefId = fr.OrderDetailRefId,
                                    RegisterName = lastSaleInfo.Name,
                                    MeterNumber = (int)lastSaleInfo.RegisterNumber
                                }));
                            }

                            fillingRecords.ForEach(fr => database.SaveAssetFillRecord(fr, orderdetail.IsPickup));

                            var meterShiftTotal = await meterHelper.MeterService.GetShiftTotal(register.RegisterNumber);
                            // The null-conditional makes a null result count as false, so the end
                            // totalizer is set only when a result exists and its second item is
                            // false.
                            if (!meterShiftTotal?.Item2 ?? false)
                            {
                                fillingRecords.Last().EndTotalizer = Convert.ToDouble(meterShiftTotal?.Item1 ?? 0);
                                //Reset the filling record amount to total value...
                                database.SaveAssetFillRecord(fillingRecords.Last(), orderdetail.IsPickup);
                            }

                            // Saved in the Before state even when the shift total is null, in
                            // which case the value is 0.
                            meterHelper.SaveTotalizerReading(new TotalizerReading
                            {
                                OrderDetailRefId = orderdetail.DetailRefId,
                                TotalizerValue = Convert.ToDouble(meterShiftTotal?.Item1 ?? 0),
                                RegisterName = register.Name,
                                MeterNumber = (int)register.RegisterNumber
                            }, StickReadingStates.Before); //Save any auto-postpopulated number prior to this one
                        }
                    }
                    else if (!string.IsNullOrEmpty(settings.MeterURL) && fillingRecords.Any())
                    {
                        // When the meter is configured but unreachable, the user supplies the sale
                        // number instead.
                        await GetManualSaleNumber(fillingRecords);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the Clear below still runs after this
                    // block.
                    string error = $"Error attempting to print recovered asset filling records: {ex}";
                    instruments.Error(error);
                }
                finally
                {
                    await meterHelper.Disconnect();
                }
            }
            dataPreserver.Clear(); //Don't do this until everything has been done
        }

        /// <summary>
        /// Asks for up to five digits. An empty answer ends the method with nothing saved. On-site
        /// delivery codes, pickups and wet-hose pickups are logged as a warning and skipped. Every
        /// other record gets sale info, and records with no handling-type block are also posted as
        /// a CPL sale, with an optional lease.
        /// </summary>
        private async Task GetManualSaleNumber(List<AssetFillingRecord> newAssetFillingRecords)
        {
            var manualNumber = await DeviceInteractions.PromptText($"{AppResources.Iboxui_ManualSaleEntry} - {obbeRa.Resources.AppResources.MainPage_CPL_WillSubmitLeases}", maxLength: 5, keyboard: Keyboard.Numeric);

            if (string.IsNullOrEmpty(manualNumber))
                return;

            // The caller has already checked that OrderItemRefID has a value.
            var orderdetail = database.GetOrderDetail(dataPreserver.OrderItemRefID.Value);

            if (orderdetail == null)
                return;

            if(AppConstants.g_VALID_ONSITE_DELIVERY_CODES.Contains(orderdetail.DCode) || orderdetail.IsPickup || orderdetail.IsWetHosePickup)
            {
                instruments.Warn($"Recover from error with sale info and leases. Would have submitted a hookup site sale here, but order is a standard BOL type delivery", memberName: "MobileError", callId: dataPreserver.OrderItemRefID);
                return;
            }

            // The parse result is ignored, so unparsable input gives sale number 0; "12345" gives
            // 12345.
            int.TryParse(manualNumber, out int numeric);
            foreach (var record in newAssetFillingRecords)
            {
                meterHelper.SaveMeterSaleInfo(new MeterSaleInfo
                {
                    SaleAmount = (decimal)record.Quantity,
                    SaleNumber = numeric,
                    TicketString = AppResources.MobileCalculated,
                    OrderDetailRefId = record.OrderDetailRefId,
                    RegisterName = record.RegisterName,
                    MeterNumber = record.MeterSerialNumber
                });

                if (record.HandlingTypeBlock == HandlingTypeBlockNames.None)
                {
                    var assetItemQuantity = new CPLAssetItemQuantity();
                    assetItemQuantity.JAsset = record.AssetRefId;
                    assetItemQuantity.JAssetItem = record.ItemRefId;
                    assetItemQuantity.Quantity = record.Quantity;

                    var assetFilefPost = new AssetFilefPost();
                    // The post is built from the record's asset, item and quantity. The sale
                    // carries the meter serial number and the manual number.
                    assetFilefPost.Fill(assetItemQuantity);
                    assetFilefPost.Sale = CPLSale.Create(assetItemQuantity, record.MeterSerialNumber, numeric);
                    assetFilefPost.HandlingTypeBlockInfo = null;
                    var cx = new CPLWriteAssetFilef(l_cplManager.SiteAddress, l_cplManager.AuthToken);
                    var assetfilef = await cx.Send(assetFilefPost, settings.CompanyCode);

                    if(assetfilef.ErrorResult != Models.IO.Writers.ErrorResult.Success)
                    {
                        // A failed post skips the lease and the CPL sale-data update for this
                        // record only.
                        continue;
                    }

                    // The order detail keeps the latest posted response. Its asset, item and
                    // remaining quantity drive the lease request.
                    orderdetail.AssetFilef = assetfilef.AssetFilef;

                    if (l_cplManager.Settings.ForceLeaseRequest)
                    { 
                        var lease = await l_cplManager.GetPSOLease(orderdetail.AssetFilef.ROAsset, orderdetail.AssetFilef.ROMoveAssetItem, orderdetail.AssetFilef.QTYRemaining, 1);

                        if (lease.ErrorResult != Models.IO.Readers.ErrorResult.Success)
                        {
                            // A lease failure is shown to the user and traced, and the record
                            // keeps its earlier print data.
                            await DeviceInteractions.AlertAsync(AppResources.ErrorTitle,
                            $"{AppResources.CPLLeaseError_Alert_Message_1}" +
                            $"{AppResources.CPLLeaseError_Alert_Message_2} {System.Environment.NewLine}" +
                            $"{AppResources.CPLLeaseLocalErrorInteraction_DetailedError}" +
                            lease.ErrorMessage
                            , okText: AppResources.OkButton);

                            instruments.Trace(memberName: "CPLSalesLeaseAndPickupTicket", context: $"Could not get a lease for Asset {orderdetail.AssetFilef.ROAsset}, ItemFile {orderdetail.AssetFilef.ROMoveAssetItem}, and quantity {orderdetail.AssetFilef.QTYRemaining.ToString()}. Exception: {lease.ErrorMessage}");
                        }
                        else
                        {
                            // The lease is kept on the record and persisted by the update below.
                            record.BarGeneratorPrintData = lease.Result.FuelLease;
                        }
                    }
                    instruments.Info(memberName: "CPLManualSaleWithLease", context: $"Submitted Sale For asset {orderdetail.AssetFilef.ROAsset}, ItemFile {orderdetail.AssetFilef.ROMoveAssetItem}, sale # {numeric}, meter serial number: ...");


                }
                // Runs for every record not skipped by the failed-post path. It stores the print
                // data and the raw manual number text.
                database.UpdateCPLIntegratedSaleData(record.AssetFillingRecordRefId, record.BarGeneratorPrintData, manualNumber, true);
            }
        }

        /// <summary>
        /// Notify Web Service of an inventory transaction.
        /// </summary>
        /// <param name="dtoList"></param>
        /// <returns></returns>
        private async Task NotifyOfInventoryTransfer(List<InvTxnDTO> dtoList)
        {
            // When not online, neither the transfer nor the audit is done, and this method does
            // not retry.
            OnlineStatus onlineStatus = await OnlineStatusManager.IsOnline();
            if (onlineStatus == OnlineStatus.Online)
            {
                var result = await solneRenApi.TransferProductAsync(new InvTransferRequest(dtoList));

                // The audit logs the serialized error list of the response, tied to the current
                // trip.
                database.CreateAuditRecord($"Transfer to Backend Result:{result.Errors.ToJSONString()}", AppConstants.g_AUDITTYPE_INVENTORY_ADJUSTMENTS, Models.DataModel.Audit.LogLevel.Info, settings.TripRefId, AppConstants.g_TABLE_NAME_TRIP);
            }
        }
    }
}
