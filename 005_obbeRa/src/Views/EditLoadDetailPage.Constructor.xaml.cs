/*
 * Builds the page's controls from its XAML markup whenever a new page is constructed.
 */
using obbeRa.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class EditLoadDetailPage : ContentPage, IDestructible
    {
        public EditLoadDetailPage()
        {
            InitializeComponent();
        }
    }
}
