using MoreLinq.Extensions;

using Acr.UserDialogs;
using Prism.Commands;

using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;

using Newtonsoft.Json;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
    }
}
