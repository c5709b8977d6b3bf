
/*
 * Xamarin.Forms page whose layout comes from compiled XAML; after each list tap it clears the
 * list's selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StickReadingListPage : ContentPage
    {
        public StickReadingListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the highlight left by the tap; the sender must be a ListView, since any other
        /// sender becomes null here.
        /// </summary>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs args)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
