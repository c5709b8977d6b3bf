/*
 * Xamarin.Forms content page whose layout is built from compiled XAML when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInitPage : ContentPage {
        public AppInitPage() {
            InitializeComponent();
        }
    }
}
