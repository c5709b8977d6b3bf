/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class InvMgmtMainMenuPage : ContentPage
    {
        public InvMgmtMainMenuPage()
        {
            InitializeComponent();
        }
    }
}
