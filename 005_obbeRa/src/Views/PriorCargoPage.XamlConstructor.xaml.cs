/*
 * Xamarin.Forms page with compiled XAML whose constructor only loads its XAML-defined layout.
 */
using obbeRa.ViewModels.Pretrip;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriorCargoPage : ContentPage, IDestructible
    {
        #region Construction/Destruction
        public PriorCargoPage()
        {
            // Builds the XAML controls; named elements stay null until this runs, so keep it
            // first.
            InitializeComponent();
        }
        #endregion
    }
}
