/*
 * Creates a page whose controls come from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewLogsPage : ContentPage
    {
        public ViewLogsPage()
        {
            // Must run first, since x:Name fields stay null until this builds the tree.
            InitializeComponent();
        }
    }
}
