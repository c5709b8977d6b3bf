/*
 * A plain data holder pairing a double totalizer reading with a decimal delivery total; it has no
 * behavior of its own.
 */
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using MeterService.Models;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
  public class AssetCleanupResult
  {
    public double Totalizer { get; set; }
    public decimal DeliveryTotal { get; set; }
  }
}
