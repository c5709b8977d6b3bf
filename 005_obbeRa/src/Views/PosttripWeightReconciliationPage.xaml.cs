/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosttripWeightReconciliationPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared controls; they are unusable before it runs.
        /// </summary>
        public PosttripWeightReconciliationPage() => InitializeComponent();
    }
}
