/*
 * Shows a post-trip summary of loads received through navigation. InitializeAsync reads the
 * "loads" parameter straight into the backing field and throws NavigationParameterException when
 * it is missing. Because that write skips SetProperty, OnNavigatedTo raises the change for Loads
 * afterwards so bound views pick up the collection.
 */
using obbeRa.Models.Printing;
using obbeRa.Services.Interfaces;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;

namespace obbeRa.ViewModels
{
    public class PostTripLoadSummaryPageViewModel : ViewModelBase
    {
        private ObservableCollection<LoadReportItemViewModel> _loads;

        public PostTripLoadSummaryPageViewModel()
        {
        }

        public async override System.Threading.Tasks.Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // TryGetValue writes straight into _loads, so no change notification is raised here.
            if (parameters.TryGetValue("loads", out _loads) == false)
                throw new Models.Exceptions.NavigationParameterException("loads", string.Format(Resources.AppResources.Global_GenericParameterMissingFormat, "loads"));

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Needed because InitializeAsync filled _loads without notifying, so bindings would
            // otherwise keep their initial empty value.
            RaisePropertyChanged(nameof(Loads));
        }

        public ObservableCollection<LoadReportItemViewModel> Loads
        {
            get => _loads;
            set => SetProperty(ref _loads, value);
        }

        public override void Dispose()
        {
        }
    }
}
