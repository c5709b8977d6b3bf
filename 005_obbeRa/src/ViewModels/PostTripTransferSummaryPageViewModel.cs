/*
 * Holds transfer report items handed in through navigation so a page can bind to them.
 * Initialization demands the "transfers" parameter and throws a navigation parameter exception
 * naming it when it is absent.
 */
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.Exceptions;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Humanizer;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
    public class PostTripTransferSummaryPageViewModel : ViewModelBase
    {
        private ObservableCollection<TxnReportItemViewModel> _transfers;

        public PostTripTransferSummaryPageViewModel()
        {
        }


        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // TryGetValue writes straight into the backing field, skipping SetProperty, so no
            // change notification is raised at this point.
            if (parameters.TryGetValue<ObservableCollection<TxnReportItemViewModel>>("transfers", out _transfers) == false)
                throw new NavigationParameterException("transfers", string.Format(AppResources.Global_GenericParameterMissingFormat, "transfers"));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Re-raising the notification here lets bindings pick up the collection that
            // initialization stored silently.
            this.RaisePropertyChanged(nameof(this.Transfers));
        }

        public ObservableCollection<TxnReportItemViewModel> Transfers
        {
            get => _transfers;
            set => SetProperty(ref _transfers, value);
        }

        public override void Dispose()
        {
        }
    }
}
