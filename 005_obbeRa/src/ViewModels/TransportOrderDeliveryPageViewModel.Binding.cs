using obbeRa.Resources;
using obbeRa.Services.Interfaces;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel
    {
    }
}
