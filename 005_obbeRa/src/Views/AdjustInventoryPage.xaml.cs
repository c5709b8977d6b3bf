using System;

using Xamarin.Forms;

using obbeRa.ViewModels;

namespace obbeRa.Views
{
    public partial class AdjustInventoryPage : ContentPage
    {
        AdjustInventoryPageViewModel _viewModel;

        public AdjustInventoryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes whatever BindingContext is set, if it implements IDisposable; the page itself
        /// holds nothing to release.
        /// </summary>
        public void Destroy()
        {
            if (BindingContext is IDisposable)
                (BindingContext as IDisposable).Dispose();
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as AdjustInventoryPageViewModel;
            if (viewModel != null)
            {
                // Close is queued on the main thread and not awaited here, so the page reports the
                // press as handled at once and leaves navigation to Close.
                Device.BeginInvokeOnMainThread(async () => await viewModel.Close());
                return true;
            }
            // Without that view model as BindingContext, default back navigation applies.
            return base.OnBackButtonPressed();
        }
    }
}
