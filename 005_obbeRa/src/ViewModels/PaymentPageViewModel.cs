/*
 * Backs a payment screen for a delivery order. Each order detail is wrapped in a row view model
 * whose line total feeds the page's order total, and the balance is that total against the amount
 * paid. Loading goes through InitializeAsync, which requires an "order" navigation parameter, then
 * Initialize, which fetches details from the delivery database when the order carries none. Edits
 * to amount paid, payment id or a line price mark the page dirty. Saving writes the order back and
 * moves on to order completion only once an amount is recorded, while closing asks about unsaved
 * changes or about a missing or mismatched payment.
 */
using Acr.UserDialogs;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.Exceptions;
using obbeRa.Components.Extensions;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// One bindable payment row built from an OrderDetail; the page holds these in PaymentDetails
    /// and sums their TotalPrice.
    /// </summary>
    public class PaymentDetailViewModel : Prism.Mvvm.BindableBase
    {
        private Guid _orderItemRefId;
        private string _itemDesc;
        private double _qty;
        private string _uom;
        private decimal _itemPrice;
        private bool _showUpdateUnitPrice;
        private decimal _itemTax;

        public PaymentDetailViewModel(OrderDetail orderDetail)
        {
            OrderItemRefId = orderDetail.DetailRefId;
            ItemDesc = orderDetail.HarmonizedProductDescription;
            // A missing delivered quantity becomes zero, so such a row's total is just its tax.
            Qty = orderDetail.ResolvedDeliveredQuantity.GetValueOrDefault();
            Uom = orderDetail.Uom;
            ItemPrice = Convert.ToDecimal(orderDetail.ExtendedItemPrice);
            ItemTax = Convert.ToDecimal(orderDetail.ItemTotalTax);
            // The field starts false, so this leaves the row flagged for price entry exactly when
            // the price is zero; the backing field is set directly, so no change notification is
            // raised here.
            _showUpdateUnitPrice |= ItemPrice == 0;
        }
        public Guid OrderItemRefId
        {
            get => _orderItemRefId;
            set => SetProperty(ref _orderItemRefId, value);
        }
        public string ItemDesc
        {
            get => _itemDesc;
            set => SetProperty(ref _itemDesc, value);
        }
        public double Qty
        {
            get => _qty;
            set => SetProperty(ref _qty, value);
        }
        public string Uom
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }
        public decimal ItemPrice
        {
            get => _itemPrice;
            // TotalPrice is computed from price and tax, so changing either re-raises it for the
            // binding.
            set => SetProperty(ref _itemPrice, value, () => RaisePropertyChanged(nameof(TotalPrice)));
        }
        public decimal ItemTax
        {
            get => _itemTax;
            set => SetProperty(ref _itemTax, value, () => RaisePropertyChanged(nameof(TotalPrice)));
        }
        /// <summary>
        /// Rounded to cents, e.g. Qty 3, ItemPrice 2.50, ItemTax 0.45 gives 7.50 + 0.45 = 7.95.
        /// </summary>
        public decimal TotalPrice => Math.Round((decimal)_qty * _itemPrice + _itemTax, 2);
        public bool ShowUpdateUnitPrice
        {
            get => _showUpdateUnitPrice;
            set => SetProperty(ref _showUpdateUnitPrice, value);
        }
    }
    /// <summary>
    /// Page view model; shared state is the loaded Order, its rows, and the payment fields that the
    /// save and close paths compare and persist.
    /// </summary>
    public class PaymentPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;
        private readonly IUserDialogs userDialogs;

        private Order _order;
        private ObservableCollection<PaymentDetailViewModel> _paymentDetails;
        private decimal? _amountPaid;
        private string _paymentId;
        /// <summary>
        /// Set true by OnPropertyChanged and cleared only by Initialize; it decides whether Save
        /// writes and which prompt Close shows.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Raised by Close when the user chooses to stay on a page with a missing or mismatched
        /// payment, so the view can open its payment entry.
        /// </summary>
        public event EventHandler ShowPaymentDialog;

        public PaymentPageViewModel(INavigationService navigationService, 
            IDeliveryDb database, IPODHelpers podHelpers, 
            IUserPrompts userPrompts, IUserDialogs userDialogs)
        {
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.podHelpers = podHelpers;
            this.database = database;
            this.navigationService = navigationService;

            SaveCommand = new DelegateCommand(async () => await SaveCommandHandler());
        }
        private async Task SaveCommandHandler()
        {
            // Writes the payment fields into the order only when something changed; this happens
            // even if the amount is still empty.
            if (_isDirty)
            {
                _order.AmountPaid = AmountPaid;
                _order.PaymentId = PaymentId;
                database.SaveOrder(_order, null);
            }

            // Navigation to completion needs a recorded amount; otherwise the user is alerted and
            // stays on the page.
            if (!AmountPaid.HasValue)
            {
                await userPrompts.AlertAsync(AppResources.PaymentPage_PaymentRequiredAlertText, AppResources.PaymentPage_MissingPaymentAlertTitle);
            }
            else
            {
                var parameters = new NavigationParameters() { { "order", _order } };
                await navigationService.NavigateAsync("CompleteOrderPage", parameters, false, true);
            }
        }
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // OrderTotal counts as an edit because price updates raise it; Initialize must clear
            // the flag after loading for this reason.
            if (args.PropertyName == nameof(AmountPaid) 
                || args.PropertyName == nameof(PaymentId)
                || args.PropertyName == nameof(OrderTotal))
            {
                IsDirty = true;
            }
            base.OnPropertyChanged(args);
        }
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // A missing or wrongly typed "order" parameter stops initialization with
            // NavigationParameterException.
            if (!parameters.TryGetValue<Order>("order", out var selOrder))
            {
                throw new NavigationParameterException("order", string.Format(AppResources.Global_GenericParameterMissingFormat, "order"));
            }

            Initialize(selOrder);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
        public void Initialize(Order order)
        {
            // Details are loaded from the database only when the order has none, and are attached
            // to the order so the Order setter can build rows from them.
            if(order.OrderDetails == null || order.OrderDetails.Count == 0)
            {
                var details = database.GetDetailsForOrder(order.OrderRefId);
                order.OrderDetails = details;
            }
            AmountPaid = order.AmountPaid;
            PaymentId = order.PaymentId;
            Order = order;
            // The setters above mark the page dirty through OnPropertyChanged, so the flag is
            // cleared last to make a freshly loaded order start clean.
            _isDirty = false;
        }
        public System.Windows.Input.ICommand SaveCommand { get; private set; }
        public Order Order
        {
            get => _order;
            set
            {
                // Prism runs this callback only when the value actually changes, so assigning the
                // same order instance does not rebuild the rows.
                SetProperty(ref _order, value, () =>
                {
                    // ConvertAll requires OrderDetails to be a List; a null list here would throw.
                    PaymentDetails = new ObservableCollection<PaymentDetailViewModel>(
                        _order.OrderDetails.ConvertAll((input) => new PaymentDetailViewModel(input)));

                    RaisePropertyChanged(nameof(OrderTotal));
                    RaisePropertyChanged(nameof(Balance));
                });
            }
        }
        public ObservableCollection<PaymentDetailViewModel> PaymentDetails
        {
            get => _paymentDetails;
            set => SetProperty(ref _paymentDetails, value, () => RaisePropertyChanged(nameof(OrderTotal)));
        }
        public decimal OrderTotal
        {
            get
            {
                if (PaymentDetails != null && PaymentDetails.Count > 0)
                {
                    // Sum of rounded row totals, e.g. rows of 7.95 and 2.10 give 10.05; with no
                    // rows the total is 0.
                    return Math.Round(PaymentDetails.Sum(p => p.TotalPrice), 2);
                }
                return 0;
            }
        }
        public decimal? AmountPaid
        {
            get => _amountPaid;
            set => SetProperty(ref _amountPaid, value, () => RaisePropertyChanged(nameof(Balance)));
        }
        public string PaymentId
        {
            get => _paymentId;
            set => SetProperty(ref _paymentId, value);
        }
        public decimal Balance
        {
            get
            {
                if (AmountPaid.HasValue)
                {
                    // Negative when overpaid, e.g. total 10.05 with 12.00 paid gives -1.95; with
                    // nothing paid the whole total is owed.
                    return OrderTotal - AmountPaid.Value;
                }
                return OrderTotal;
            }
        }
        public bool IsDirty
        {
            get => _isDirty;
            set => SetProperty(ref _isDirty, value);
        }
        /// <summary>
        /// Sets a new unit price on the matching row, the stored detail and the in-memory order
        /// detail, then persists it. Returns false only when an exception was logged, and true
        /// otherwise, including when no row matches.
        /// </summary>
        public bool UpdateOrderDetail(PaymentDetailViewModel paymentDetail, decimal unitPrice)
        {
            try
            {
                var viewPayment = _paymentDetails
                    .FirstOrDefault(x => x.OrderItemRefId == paymentDetail.OrderItemRefId);

                if (viewPayment != null)
                {
                    viewPayment.ItemPrice = unitPrice;
           
                    var detail = database.GetOrderDetail(viewPayment.OrderItemRefId);
                    detail.ItemPrice = unitPrice;
                    // Line price is quantity times unit price rounded to cents, e.g. Qty 4 at
                    // 1.255 gives 5.02; with tax 0.30 the item total is 5.32. A null Qty throws
                    // here and ends in the catch.
                    var price = Convert.ToDouble(Math.Round((decimal)detail.Qty.Value * detail.ItemPrice, 2));
                    var total = price + (detail.ItemTotalTax.GetValueOrDefault(0));

                    detail.ItemTotalPrice = price;
                    detail.ItemTotal = total;                    
                    
                    // Keeps the loaded order's detail in step with the saved one so later saves
                    // and navigation carry the new price.
                    foreach (var dtl in _order.OrderDetails)
                    {
                        if (dtl.DetailRefId == viewPayment.OrderItemRefId)
                        {
                            dtl.ItemPrice = unitPrice;
                            dtl.ItemTotalPrice = price;
                            dtl.ItemTotal = total;
                            break;
                        }
                    }

                    //Allow for updating the order detail value that we are working with
                    database.SaveOrderDetail(detail);

                    // Raising OrderTotal also marks the page dirty through OnPropertyChanged, so
                    // Close will offer to save.
                    RaisePropertyChanged(nameof(OrderTotal));
                    RaisePropertyChanged(nameof(Balance));
                }
            }
            catch (Exception ex)
            {
                database.SaveLog(LogLevel.ERROR, "Error updating an order detail: {0}", ex);
                return false;
            }

            return true;
        }
        public override async Task Close()
        {
            // With unsaved changes, "yes" runs the save path, which may stay on the page with an
            // alert if no amount is set; "no" leaves without saving.
            if(IsDirty)
            {
                var confirmed = await userPrompts.ConfirmAsync(
                    AppResources.PaymentPage_PaymentChangedConfirmText, 
                    AppResources.Global_SaveChangesConfirmTitle, 
                    AppResources.Global_Yes,
                    AppResources.Global_No);
                if (confirmed)
                {
                    await SaveCommandHandler();
                }
                else
                {
                    await navigationService.GoBackAsync(new NavigationParameters());
                }
            }
            else
            {
                // A clean page still warns when nothing is paid or the payment differs from the
                // total; "yes" leaves anyway, "no" asks the view to show payment entry.
                if (!AmountPaid.HasValue || AmountPaid != OrderTotal)
                {
                    var cancel = await userPrompts.ConfirmAsync(AppResources.PaymentPage_PaymentMismatchConfirmText.UnescapeFormattingCharacters(), AppResources.PaymentPage_ConfirmPaymentConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                    if (cancel)
                    {
                        await navigationService.GoBackAsync(new NavigationParameters());
                    }
                    else
                    {
                        ShowPaymentDialog?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    await navigationService.GoBackAsync(new NavigationParameters());
                }
            }
        }
        public override void Dispose()
        {

        }
    }
}
