/*
 * Shows a post-trip order summary from a collection of order report items passed in through
 * navigation. InitializeAsync must find that collection under the "orders" key or it throws, and
 * OnNavigatedTo then announces the collection to the page's bindings.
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
    public class PostTripOrderSummaryPageViewModel : ViewModelBase
    {
        private ObservableCollection<OrderReportItemViewModel> _orders;

        public PostTripOrderSummaryPageViewModel()
        {
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The lookup succeeds only when the value is stored with exactly this collection type.
            // A missing key or a value of another type raises NavigationParameterException instead
            // of leaving the list null.
            if(!parameters.TryGetValue<ObservableCollection<OrderReportItemViewModel>>(
                "orders",
                out _orders
            ))
            {
                throw new NavigationParameterException(
                    "orders",
                    string.Format(AppResources.Global_GenericParameterMissingFormat, "orders")
                );
            }

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // ensures computed props actually get computed
            RaisePropertyChanged(nameof(Orders));
        }

        /// <summary>
        /// InitializeAsync writes the backing field directly, so no change notification fires until
        /// OnNavigatedTo raises one.
        /// </summary>
        public ObservableCollection<OrderReportItemViewModel> Orders
        {
            get { return _orders; }
            set { SetProperty(ref _orders, value); }
		}
        public override void Dispose()
        {
        }
    }
}
