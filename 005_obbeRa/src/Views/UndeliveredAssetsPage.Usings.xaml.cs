using Xamarin.Forms;
using obbeRa.Services;
using Prism.Navigation;
using static System.Net.Mime.MediaTypeNames;
using obbeRa.Helpers;
using obbeRa.Models;
using obbeRa.Views.Shared;
using Syncfusion.XForms.PopupLayout;

namespace obbeRa.Views
{
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
    {
        
    }
}
