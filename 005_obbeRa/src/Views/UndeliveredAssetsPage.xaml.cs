using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.Views
{
#pragma warning disable CA1812 //This is most likely instantiated via dependency injection
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
#pragma warning restore CA1812 //This is most likely instantiated via dependency injection
    {
        private IUserPrompts userPrompts;
        public UndeliveredAssetsPage(IUserPrompts userPrompts)
        {
            InitializeComponent();
            this.userPrompts = userPrompts;
        }

        public void Destroy()
        {
            if (BindingContext is IDisposable undelAssetsPage_vm_disp)
                undelAssetsPage_vm_disp.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is UndeliveredAssetsPageViewModel undelAssetsPage_vm)
                undelAssetsPage_vm.CameraScanRequested += Vm_CameraScanRequested;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.Item != null)
                //Let the list cell item handle it via its context
                (sender as ListView).SelectedItem = null;
        }

        private void Vm_CameraScanRequested(object sender, EventArgs e)
        {
            // The view model's scan request opens the page's own camera scanner.
            CameraButton_Clicked(sender, e);
        }
    }
#pragma warning restore CA1812
}
