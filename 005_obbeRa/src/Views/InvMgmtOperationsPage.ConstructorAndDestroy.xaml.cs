/*
 * Builds the page from compiled XAML and, on Prism's IDestructible teardown, destroys its view
 * model and then detaches it.
 */
using Prism.Navigation;
using obbeRa.ViewModels.Inventory;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvMgmtOperationsPage : ContentPage, IDestructible
    {
        #region Construction/Destruction
        public InvMgmtOperationsPage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            (BindingContext as InvMgmtOperationsPageViewModel)?.Destroy();
            // Cleared after the cast above, which skips Destroy when the context is null or not
            // this view model type.
            BindingContext = null;
        }
        #endregion
    }
}
