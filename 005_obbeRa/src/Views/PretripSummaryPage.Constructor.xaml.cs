/*
 * Constructs the page by loading its XAML-declared layout, which is compiled at build time.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [ExcludeFromCodeCoverage]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PretripSummaryPage : ContentPage
    {
        public PretripSummaryPage()
        {
            // Creates the XAML elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
