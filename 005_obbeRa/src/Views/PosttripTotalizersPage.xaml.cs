/*
 * Xamarin.Forms page whose controls come from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosttripTotalizersPage : ContentPage
    {
        public PosttripTotalizersPage()
        {
            // Creates the XAML-declared controls, so this must run before code uses them.
            InitializeComponent();
        }
    }
}
