/*
 * Asks the user for a sale number whenever new filling records exist, then saves a manual meter
 * sale for them and stamps that number onto the records. The prompt's default text is the current
 * Unix time in seconds, and an empty answer falls back to that value. The save runs only after the
 * loop has produced a number.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using MeterService.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using obbeRa.Resources;

namespace obbeRa.ViewModels
{
  /// <summary>
  /// Use this base class for ViewModels that have a metered aspect to them
  /// </summary>
  public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
  {
    protected async Task SaveManualSaleNumber(List<AssetFillingRecord> newAssetFillingRecords)
    {
      if (newAssetFillingRecords?.Any() == true)
      {
        // Fallback is the current timestamp
        var ts = DateTimeOffset.Now;
        var fallbackSaleNumber = ts.ToUnixTimeSeconds().ToString();

        int? userSaleNumber = null;

        // Cancel, or text that fails integer parsing, leaves the value null, so the prompt is
        // shown again until a number is accepted.
        while (!userSaleNumber.HasValue)
        {
          // Ask user for sale number
          var result = await userPrompts.PromptAsync(
            AppResources.MeteredDeliveryPage_EnterSaleNumberPromptText,
            AppResources.MeteredDeliveryPage_EnterSaleNumberPromptTitle,
            AppResources.Global_Ok,
            AppResources.Global_Cancel,
            fallbackSaleNumber);

          if (result.Ok)
          {
            if (string.IsNullOrEmpty(result.Text))
            {
              userSaleNumber = Convert.ToInt32(fallbackSaleNumber);
            }
            else if (int.TryParse(result.Text, out int fromUser))
            {
              userSaleNumber = fromUser;
            }
          }
        }

        try
        {
          // The sale amount is the total Quantity of the new records as a decimal, for example
          // 12.5 plus 7.5 giving 20. The register is tagged as manual and the ticket string is
          // empty.
          meterHelpers.SaveMeterSaleInfo(new MeterSaleInfo
          {
            OrderDetailRefId = _detail.DetailRefId,
            SaleAmount = Convert.ToDecimal(newAssetFillingRecords.Sum(r => r.Quantity)),
            SaleNumber = userSaleNumber.Value,
            MeterNumber = (int)Register.RegisterNumber,
            RegisterName = "MANUAL",
            TicketString = string.Join(Environment.NewLine, new List<string>())
          });

          // Runs only if saving the sale info did not throw, and a NullReferenceException from
          // either call is only logged.
          meterHelpers.UpdateSaleNumber(userSaleNumber.Value, newAssetFillingRecords);
        }
        catch (NullReferenceException)
        {
          instrumentation.Info("Cannot get manual sale number");
        }
      }
    }
  }
}
