/*
 * Code-behind for a tabbed order page driven by its view model. When the binding context becomes
 * an OrderPageViewModel, the page keeps it and handles its start and camera-scan events. It also
 * passes the image's measured size back to the view model and disposes the view model in Destroy.
 */
using obbeRa.Interfaces;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Models;
using System;
using System.Linq;
using Unity;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;

namespace obbeRa.Views
{
    public partial class OrderPage : Xamarin.Forms.TabbedPage, Prism.Navigation.IDestructible
    {
        private IUserPrompts userPrompts;
        OrderPageViewModel vm;

        public void Destroy()
        {
            // Prism calls Destroy when the page leaves navigation, and view models that are not
            // IDisposable are left alone.
            if (BindingContext is IDisposable disposableVM)
                disposableVM.Dispose();

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            userPrompts = App.IocContainer.Resolve<IUserPrompts>();

            if (BindingContext is OrderPageViewModel model)
            {
                // Kept in a field so the size handler can write to it without casting
                // BindingContext again.
                vm = model;
                vm.StartButtonClicked += Vm_StartButtonClicked;
                vm.CameraScanRequested += Vm_CameraScanRequested;
            }
        }

        private void Image_SizeChanged(object sender, System.EventArgs e)
        {
            if (sender is Xamarin.Forms.Image img)
            {
                vm.ImageWidth = img.Width;
                vm.ImageHeight = img.Height;
            }
        }

        void Vm_StartButtonClicked(object sender, System.EventArgs e)
        {
            // Run on the UI thread in case the event comes from a background thread, and
            // Children[1] is the second tab.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => CurrentPage = Children[1]);
        }

        void DetailsListView_OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs eventArgs)
        {
            // Deselects the tapped item.
            if (eventArgs.Item != null)
            {
                var view = (Xamarin.Forms.ListView)sender;
                // Clearing the selection removes the row's highlight after a tap.
                view.SelectedItem = null;
            }
        }

        void Vm_CameraScanRequested(object sender, EventArgs e)
        {
            // The scan menu's request opens the page's own camera scanner.
            Camera_Clicked(sender, e);
        }
    }
}
