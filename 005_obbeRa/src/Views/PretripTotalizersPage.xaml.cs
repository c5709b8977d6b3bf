/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PretripTotalizersPage : ContentPage
    {
        public PretripTotalizersPage()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
