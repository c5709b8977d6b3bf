/*
 * A list cell whose XAML-defined layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncomingViewCell : ViewCell
    {
        public IncomingViewCell()
        {
            // Builds the views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
