/*
 * Code-behind of a page whose layout comes from its XAML markup.
 */
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class ManualOffloadPage : ContentPage
    {
        public ManualOffloadPage()
        {
            // Loads the XAML-declared controls; named elements are null until then.
            InitializeComponent();
        }
    }
}
