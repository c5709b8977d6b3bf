/*
 * Backs a filter popup with two switches: show assets from all locations, and show assets that are
 * already filled. The opener can preset either switch through the "showRelated" and "showFilled"
 * parameters. Save closes the popup and returns both values under those same keys. Cancel closes
 * it with parameters that hold neither key. Opening, cancelling and closing are logged under the
 * FILTER_ASSETS category.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;

using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
    public partial class FilterCustomerAssetListPopupViewModel : BindableBase, IPopupAware
    {
        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IInstrumentation instrumentation;
        /// <summary>
        /// Both switches default to true, and that default is kept whenever the opener leaves out
        /// the matching key.
        /// </summary>
        private bool _showAssetsFromAllLocations = true;
        private bool _showAlreadyFilledAssets = true;

        public FilterCustomerAssetListPopupViewModel(INavigationService navigationService, IUserDialogs userDialogs, IUserPrompts userPrompts, IInstrumentation instrumentation)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;

            // The save parameters read the backing fields, which hold whatever the bound switches
            // last set through the properties.
            SaveCommand = new DelegateCommand(() => {

                // If for some reason RequestDismiss is not set, bypass this.
                RequestDismiss?.Invoke(new PopupParameters() {
                    { "showRelated", _showAssetsFromAllLocations },
                    { "showFilled", _showAlreadyFilledAssets }
                });
  
            });

            // The dismiss parameters carry no filter keys, which tells a cancel apart from a save.
            CancelCommand = new DelegateCommand(async () => {

                RequestDismiss?.Invoke(new PopupParameters());
                this.instrumentation.Verbose("set customer asset filters canceled. closing", "FILTER_ASSETS");
            });
        }

        public event Action<IPopupParameters> RequestDismiss;

        public void OnPopupDismissed()
        {
            this.instrumentation.Verbose("closing popup", "FILTER_ASSETS");
        }

        public void OnPopupOpened(IPopupParameters parameters)
        {
            this.instrumentation.Verbose("opening popup", "FILTER_ASSETS");

            // Each key is applied on its own, so an opener can preset one switch and leave the
            // other at its default.
            if (parameters.TryGetValue<bool>("showRelated", out bool showRelated))
            {
                ShowAssetsFromAllLocations = showRelated;
            }

            if (parameters.TryGetValue<bool>("showFilled", out bool showFilled))
            {
                ShowAlreadyFilledAssets = showFilled;
            }

        }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// SetProperty raises a change notification only when the new value differs from the
        /// current one.
        /// </summary>
        public bool ShowAssetsFromAllLocations
        {
            get => _showAssetsFromAllLocations;
            set => SetProperty(ref _showAssetsFromAllLocations, value);
        }
        public bool ShowAlreadyFilledAssets
        {
            get => _showAlreadyFilledAssets;
            set => SetProperty(ref _showAlreadyFilledAssets, value);
        }
    }
}
