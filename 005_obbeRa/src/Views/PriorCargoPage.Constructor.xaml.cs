/*
 * Sets up the page's controls, gives the inventory list a per-cell template factory, and on
 * Android clears the back-button title for pages pushed after this one.
 */
using obbeRa.ViewModels;
using MvvmHelpers;
using Plugin.DeviceInfo;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PriorCargoPage : ContentPage, IDestructible
    {
        public PriorCargoPage()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates inventoryListView; the
            // DataTemplate calls LoadCompartmentTemplate each time the list needs a new cell.
            inventoryListView.ItemTemplate = new DataTemplate(LoadCompartmentTemplate);
            if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
            {
                Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            }
        }
    }
}
