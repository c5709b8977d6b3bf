using obbeRa.Converters;
using obbeRa.Models.Domain.Interfaces;
using obbeRa.Models.Orders;
using obbeRa.Services.Interfaces;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SerializedPackagedOrderDeliveryPage : IDestructible
    {
    }
}
