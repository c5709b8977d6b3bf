/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout and clears list selection after
 * each tap.
 */
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PretripInventoryAdjustmentPage : ContentPage
    {
        public PretripInventoryAdjustmentPage()
        {
            InitializeComponent();
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (sender is ListView listView)
            {
                // Nulling the selection removes the highlight the tap left on the row.
                listView.SelectedItem = null;
            }
        }
    }
}
