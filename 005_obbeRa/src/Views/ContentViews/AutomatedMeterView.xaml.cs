/*
 * Keeps a play/stop control image in step with a meter's flow state, and lets a double tap toggle
 * the meter service's nozzle flag. The constructor wires the tap handler and loads both images.
 * OnBindingContextChanged captures the view model the tap handler reads and subscribes to its
 * meter-state events.
 */
using obbeRa.Resources;
using obbeRa.ViewModels;
using MeterService.Models;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AutomatedMeterView
	{
        #region Fields
        private ImageSource _playImageSource;
        private BaseMeterInventoryManagementViewModel _viewModel;
        private ImageSource _pauseImageSource;
        #endregion

		public AutomatedMeterView ()
		{
			InitializeComponent ();

            // Handle mock meter emulation using a double tap
            TapGestureRecognizer tapHandler = new TapGestureRecognizer 
            { 
                NumberOfTapsRequired = 2
            };

            // The handler reads _viewModel, which is only assigned once a binding context of the
            // expected view model type arrives.
            tapHandler.Tapped += (sender, e) =>
            {
                if (_viewModel.MeterService != null)
                {
                    _viewModel.MeterService.IsNozzleOpen = !_viewModel.MeterService.IsNozzleOpen;

                    // Notify the user if we are using the mock meter
                    if (_viewModel.MeterService is solneRen.Mobile.LCMeterService.Mock.MeterService)
                    {
                        // The toast is formatted after the toggle, so it reports the new nozzle
                        // state.
                        App.IocContainer.Resolve<Acr.UserDialogs.IUserDialogs>().Toast(string.Format(AppResources.MeteredDeliveryPage_MockNozzleOpenToastFormat, _viewModel.MeterService.IsNozzleOpen));
                    }
                }
            };

            this.GestureRecognizers.Add(tapHandler);

            // Both images are loaded once and reused, so a state change only swaps which one is
            // shown.
            _playImageSource = ImageSource.FromFile("play.png");
            _pauseImageSource = ImageSource.FromFile("stop.png");

            // Play is the starting image until a meter-state event arrives.
            controlImage.Source = _playImageSource;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context is ignored, and a previously captured view model stays in
            // place.
            if (this.BindingContext is BaseMeterInventoryManagementViewModel meterInventoryManagementViewModel)
            {
                _viewModel = meterInventoryManagementViewModel;

                _viewModel.MeterStateChanged += (object sender, MeterStateChangedEventArgs e) =>
                {
                    // Only the Flowing state shows the stop image; every other state falls back to
                    // play.
                    if (e.MeterState == MeterStates.Flowing)
                    {
                        controlImage.Source = _pauseImageSource;
                    }
                    else
                    {
                        controlImage.Source = _playImageSource;
                    }
                };
            }
        }
    }
}
