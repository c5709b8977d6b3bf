/*
 * Takes a list of compartment items passed in when the popup opens and merges rows that share the
 * same compartment and item reference into one row whose quantity is the sum of theirs. The merged
 * rows are exposed through Items for display. CompleteCommand closes the popup with empty
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using obbeRa.Models;
using obbeRa.Models.ViewModels;
using obbeRa.Views.Popups;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using XCT.Popups.Prism;

namespace obbeRa.ViewModels.Popups
{
    public class CompartmentSummaryPopupViewModel : BindableBase, IPopupAware
    {
        private readonly INavigationService navigationService;
        private string _title;
        private List<CompartmentViewModel> _items;

        public event Action<IPopupParameters> RequestDismiss;

        public CompartmentSummaryPopupViewModel(INavigationService navigationService)
        {
            CompleteCommand = new DelegateCommand(() =>
            {
                RequestDismiss?.Invoke(new PopupParameters());
            });

            this.navigationService = navigationService;
        }

        public void OnPopupDismissed()
        {
        }

        public void OnPopupOpened(IPopupParameters parameters)
        {
            // When the "items" key is absent, TryGetValue leaves list as null.
            parameters.TryGetValue<List<CompartmentViewModel>>("items", out List<CompartmentViewModel> list);

            list = list ?? new List<CompartmentViewModel>(); // This recovers from the null in the event that TryGetValue fails

            // The grouping key pairs Compartment with ItemRefId. For example, two rows for
            // compartment A and item 7 with quantities 3 and 4 become one row with quantity 7.
            // ChangeStamp and ProductCode are taken from the first row of each group in input
            // order, so differing values in later rows are dropped.
            var displayableSummaries = list.GroupBy(i => new
            {
                i.Compartment,
                p = i.ItemRefId
            }).Select((i) => new CompartmentViewModel()
            {
                ChangeStamp = i.First().ChangeStamp,
                Compartment = i.Key.Compartment,
                ProductCode = i.First().ProductCode,
                ItemRefId = i.Key.p,
                Quantity = i.Sum(c => c.Quantity)
            }).ToList();

            // A new list instance is assigned, so SetProperty raises the change and the bound view
            // reloads the whole list.
            Items = displayableSummaries;
        }
        public ICommand CompleteCommand { get; private set; }
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public List<CompartmentViewModel> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }
    }
}
