/*
 * Xamarin.Forms page that keeps its ActivityPageViewModel from the binding context, hands the
 * hardware back button to the view model's Close, and reports the image's rendered size to it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using obbeRa.Models;
using obbeRa.ViewModels;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : ContentPage
    {
        /// <summary>
        /// Stays null until an ActivityPageViewModel is bound.
        /// </summary>
        ActivityPageViewModel vm;

        public ActivityPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is ActivityPageViewModel viewModel)
            {
                vm = viewModel;
            }
        }

        /// <summary>
        /// Returning true cancels the default back navigation; Close is queued and runs after this
        /// returns.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Make sure this runs on the main thread
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (this.BindingContext is ActivityPageViewModel viewModel)
                {
                    await viewModel.Close();
                }
            });

            // Return that we're handling it
            return true;
        }

        /// <summary>
        /// Runs on every layout size change, keeping the view model's dimensions current.
        /// </summary>
        void Image_SizeChanged(object sender, EventArgs e)
        {
            var image = sender as Image;

            if (image != null)
            {
                vm.ImageWidth = image.Width;
                vm.ImageHeight = image.Height;
            }
        }
    }
}
