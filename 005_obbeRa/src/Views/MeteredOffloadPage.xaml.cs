/*
 * Xamarin.Forms page that disposes its binding context when Prism destroys the page and hands the
 * back button to its view model's EndOffload when that view model is bound.
 */
using Prism.Navigation;
using obbeRa.ViewModels;
using System;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class MeteredOffloadPage : ContentPage, IDestructible
    {
        #region Properties
        private MeteredOffloadPageViewModel viewModel;

        #endregion

        public MeteredOffloadPage()
        {
            InitializeComponent();
           
        }
       
        public void Destroy()
        {
            // Disposal happens only when the binding context implements IDisposable; otherwise
            // Destroy does nothing.
            if (BindingContext is IDisposable disposable)
                disposable.Dispose();
        }
        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as MeteredOffloadPageViewModel;
            if (vm != null)
            {
                // Queued on the main thread without awaiting; returning true blocks default back
                // navigation, so leaving the page is left to EndOffload.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await vm.EndOffload();
                });
                return true;
            }
            // Without that view model bound, default back navigation applies.
            return base.OnBackButtonPressed();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context type makes this null, clearing the previous view model.
            viewModel = BindingContext as MeteredOffloadPageViewModel;
        }
    }
}
