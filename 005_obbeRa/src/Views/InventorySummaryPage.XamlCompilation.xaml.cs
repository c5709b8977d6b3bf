using obbeRa.Models;
using obbeRa.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventorySummaryPage : TabbedPage
    {
    }
}
