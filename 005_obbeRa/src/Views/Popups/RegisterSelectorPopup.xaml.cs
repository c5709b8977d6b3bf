/*
 * Code-behind for a Prism popup view whose layout comes from XAML compiled at build time; the
 * constructor only builds that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNumericTextBox.XForms;

using XCT.Popups.Prism;
using Prism.Services;
using Prism.Ioc;
using Xamarin.Essentials;
using ZXing;
using ZXing.Net.Mobile.Forms;

using BarcodeScanning;
using obbeRa.Services.Interfaces;

namespace obbeRa.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterSelectorPopup : PrismPopup
    {
        public RegisterSelectorPopup()
        {
            // This builds the controls declared in the XAML, so any named element is null until it
            // has run.
            InitializeComponent();
        }
    }
}
