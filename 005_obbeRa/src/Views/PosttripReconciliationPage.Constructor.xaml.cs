/*
 * Gives the page a parameterless constructor that builds its XAML-defined layout.
 */
using obbeRa.Helpers;
using obbeRa.Models.DataEntities;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views.Popups;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosttripReconciliationPage : ContentPage
    {
        public PosttripReconciliationPage()
        {
            // Named XAML elements stay null until this call creates the compiled layout and
            // assigns them.
            InitializeComponent();
        }
    }
}
