using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PriorCargoPage : ContentPage, IDestructible
    {
        public PriorCargoPage()
        {
            // Builds the XAML layout; inventoryListView stays null until this runs.
            InitializeComponent();
        }
    }
}
