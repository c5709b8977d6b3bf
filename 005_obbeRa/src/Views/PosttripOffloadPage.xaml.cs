/*
 * Loads the page layout from XAML and clears the list selection after each tap.
 */
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PosttripOffloadPage : ContentPage
    {
        public PosttripOffloadPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resetting SelectedItem removes the row highlight that a tap would otherwise leave in
        /// place.
        /// </summary>
        private void Inventory_ItemTapped(object sender, ItemTappedEventArgs args)
        {
            ((ListView) sender).SelectedItem = null;
        }
    }
}
