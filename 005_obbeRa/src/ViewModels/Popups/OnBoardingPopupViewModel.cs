/*
 * Shows a sequence of onboarding images with captions that the opener passes as a list under
 * "imagesToShow". CompleteCommand closes the popup with empty parameters. OnboardingImageViewModel
 * turns each file name into an embedded-resource URI for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
    public class OnBoardingPopupViewModel : BindableBase, IPopupAware
    {
        private readonly INavigationService navigationService;
        private readonly IInstrumentation instrumentation;

        private ObservableCollection<OnboardingImageViewModel> _images;

        public OnBoardingPopupViewModel(INavigationService navigationService, IInstrumentation instrumentation)
        {
            this.navigationService = navigationService;
            this.instrumentation = instrumentation;
            // Starts with an empty collection, so the view has something to bind to even if the
            // opener passes no images.
            Images = new ObservableCollection<OnboardingImageViewModel>();

            CompleteCommand = new DelegateCommand(() => {

                RequestDismiss?.Invoke(new PopupParameters());
            });
        }
        public event Action<IPopupParameters> RequestDismiss;

        public void OnPopupDismissed()
        {
        }

        public void OnPopupOpened(IPopupParameters parameters)
        {
            if (parameters.TryGetValue<List<OnboardingImageViewModel>>("imagesToShow", out List<OnboardingImageViewModel> images))
            {
                // A new collection instance replaces the old one, so SetProperty raises the change
                // and the view rebinds to the new images.
                Images = new ObservableCollection<OnboardingImageViewModel>(images);
            }
        }
        public ICommand CompleteCommand { get; private set; }
        public ObservableCollection<OnboardingImageViewModel> Images
        {
            get { return _images; }
            set { SetProperty(ref _images, value); }
        }
    }

    public class OnboardingImageViewModel
    {
        public string FileName { get; set; }
        public string ImageSource => $"resource://obbeRa.OnBoarding.{this.FileName}";
        public string Caption { get; set; }
    }
}
