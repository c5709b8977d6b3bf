/*
 * Shows a post-trip offload summary from a collection of transaction report items passed in
 * through navigation. InitializeAsync must find that collection under the "offloads" key or it
 * throws, and OnNavigatedTo then announces the collection to the page's bindings.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using obbeRa.Models.Exceptions;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using Prism.Commands;
using Prism.Navigation;

namespace obbeRa.ViewModels
{
    public class PostTripOffloadSummaryPageViewModel : ViewModelBase
    {
        private ObservableCollection<TxnReportItemViewModel> _offloads;
        public PostTripOffloadSummaryPageViewModel()
        {
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The lookup succeeds only when the value is stored with exactly this collection type.
            // A missing key or a value of another type raises NavigationParameterException instead
            // of leaving the list null.
            if(!parameters.TryGetValue<ObservableCollection<TxnReportItemViewModel>>(
                "offloads",
                out _offloads
            ))
            {
                throw new NavigationParameterException(
                    "offloads",
                    string.Format(AppResources.Global_GenericParameterMissingFormat, "offloads")
                );
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // ensures computed props actually get computed
            RaisePropertyChanged(nameof(Offloads));
        }

        /// <summary>
        /// InitializeAsync writes the backing field directly, so no change notification fires until
        /// OnNavigatedTo raises one.
        /// </summary>
        public ObservableCollection<TxnReportItemViewModel> Offloads
        {
            get { return _offloads; }
            set { SetProperty(ref _offloads, value); }
		}
        public override void Dispose()
        {
        }
    }
}
