/*
 * List-item view that tints its helper label with the accent color while the totalizer entry has
 * focus and restores the default text color when it loses focus.
 */
using Xamarin.Forms;

namespace obbeRa.Views.ContentViews
{
    public partial class TotalizerListItemView : ContentView
    {
        public TotalizerListItemView()
        {
            InitializeComponent();
        }

        private void TotalizerEntry_Unfocused(object sender, FocusEventArgs e)
        {
            helperLabel.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
        }

        private void TotalizerEntry_Focused(object sender, FocusEventArgs e)
        {
            // A dynamic resource, unlike a fixed color, keeps following the resource key if the
            // theme changes.
            helperLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
        }
    }
}
