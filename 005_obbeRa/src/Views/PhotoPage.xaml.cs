/*
 * Xamarin.Forms page that intercepts the hardware back button and hands closing to its
 * PhotoPageViewModel's Close on the main thread.
 */
using obbeRa.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPage : ContentPage
    {
        public PhotoPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await (BindingContext as PhotoPageViewModel).Close();
            });

            // Returning true marks the press handled, so Xamarin.Forms skips its default pop.
            return true;
        }
    }
}
