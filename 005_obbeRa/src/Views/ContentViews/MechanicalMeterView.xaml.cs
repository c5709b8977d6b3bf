/*
 * Partial code-behind whose visible content comes from the paired XAML markup.
 */
using Xamarin.Forms;

namespace obbeRa.Views.ContentViews
{
    public partial class MechanicalMeterView : ContentView
    {
        public MechanicalMeterView()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
