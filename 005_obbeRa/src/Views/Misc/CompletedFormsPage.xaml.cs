/*
 * A Xamarin.Forms page with no logic of its own; its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.Misc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletedFormsPage : ContentPage
    {
        public CompletedFormsPage()
        {
            // Builds the XAML-declared content, so it must run before the page's elements are
            // used.
            InitializeComponent();
        }
    }
}
