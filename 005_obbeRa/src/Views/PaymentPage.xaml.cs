/*
 * Drives the order payment screen and two in-page overlay dialogs: one records the amount paid and
 * a payment id, the other overrides a line item's unit price. The page takes its
 * PaymentPageViewModel from the binding context and opens the payment dialog either from a button
 * or when that view model raises ShowPaymentDialog. Both dialogs read a numeric entry, convert it
 * to an invariant-culture string and parse it as a decimal. Only a value that parses is written
 * back to the view model. The row picked in the list is held in a field until its unit-price
 * dialog is confirmed or cancelled.
 */
using obbeRa.Components.Extensions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;
using xct = Xamarin.CommunityToolkit.Extensions;


namespace obbeRa.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/Orders/PaymentPage.xaml")]
    public partial class PaymentPage : ContentPage
    {
        /// <summary>
        /// Set in OnBindingContextChanged, and only when the binding context is a
        /// PaymentPageViewModel; stays null until then.
        /// </summary>
        private PaymentPageViewModel _viewModel;
        /// <summary>
        /// The row whose unit-price dialog is open; it is set only for rows with
        /// ShowUpdateUnitPrice and cleared on cancel.
        /// </summary>
        private PaymentDetailViewModel _selectedDetailViewModel;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;


        public PaymentPage(IInstrumentation instrumentation, IAppSettings settings)
        {
            this.settings = settings;
            this.instrumentation = instrumentation;
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context of any other type leaves the previous view model and its event
            // subscription in place.
            if (BindingContext is PaymentPageViewModel viewModel)
            {
                this._viewModel = viewModel;

                if (this._viewModel != null)
                    this._viewModel.ShowPaymentDialog += _viewModel_ShowPaymentDialog;
            }
        }

        void _viewModel_ShowPaymentDialog(object sender, EventArgs e)
        {
            EnterPay_Clicked(sender, e);
        }

        /// <summary>
        /// Fills the dialog from values already on the view model, so reopening it shows what was
        /// entered last time.
        /// </summary>
        public async void EnterPay_Clicked(object sender, EventArgs e)
        {
            if (this._viewModel == null)
            {
                await DisplayAlert(AppResources.Global_Error, AppResources.PaymentPage_ShowPaymentDialogErrorText, AppResources.Global_Ok);
                return;
            }

            if (this._viewModel.AmountPaid.HasValue)
                payAmountEntry.Value = this._viewModel.AmountPaid.Value;

            paymentIdEntry.Text = this._viewModel.PaymentId;

            paymentDialog.IsVisible = true;
        }

        public void CancelPayment_Clicked(object sender, EventArgs e)
        {
            paymentDialog.IsVisible = false;
        }

        public async void OkPayment_Clicked(object sender, EventArgs e)
        {
            decimal payment;
            var value = payAmountEntry.Value;

            if (value == null)
            {
                await DisplayAlert(AppResources.PaymentPage_MissingPaymentAlertTitle, AppResources.PaymentPage_MissingPaymentAlertText, AppResources.Global_Ok);
                payAmountEntry.Focus();
                return;
            }

            // Formatting and parsing both use the invariant culture, so the device locale's
            // decimal separator cannot change the result; for example, 12.5 becomes "12.5" and
            // then 12.5m.
            if (!decimal.TryParse(
                Convert.ToString(value, CultureInfo.InvariantCulture),
                NumberStyles.Any,
                NumberFormatInfo.InvariantInfo,
                out payment))
            {
                await DisplayAlert(AppResources.PaymentPage_InvalidPaymentAlertTitle, AppResources.PaymentPage_InvalidPaymentAlertText, AppResources.Global_Ok);
                payAmountEntry.Focus();
                return;
            }

            // An amount that differs from OrderTotal by any fraction prompts for confirmation; for
            // example, 18 paid against a total of 20. Answering Yes returns focus to the amount
            // field without saving, while No goes on to save the differing amount.
            if (payment != this._viewModel.OrderTotal)
            {
                if (await DisplayAlert(AppResources.PaymentPage_PaymentMismatchConfirmTitle, AppResources.PaymentPage_AcceptPaymentMismatchConfirmText.UnescapeFormattingCharacters(), AppResources.Global_Yes, AppResources.Global_No))
                {
                    payAmountEntry.Focus();
                    return;
                }
            }

            var paymentId = paymentIdEntry.Text;

            // The view model is updated only after every check has passed, so a cancelled or
            // rejected entry leaves AmountPaid and PaymentId unchanged.
            this._viewModel.AmountPaid = payment;
            this._viewModel.PaymentId = paymentId;

            // When everything is fine, hide the dialog.
            paymentDialog.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the asynchronous Close is posted to the
            // main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await this._viewModel.Close();
            });

            // Returning true stops the default back navigation and leaves closing the page to the
            // view model.
            return true;
        }

        public void OrderItem_Selected(object sender, SelectedItemChangedEventArgs args)
        {
            if (args.SelectedItem != null)
            {
                var detail = (PaymentDetailViewModel)args.SelectedItem;

                if (detail.ShowUpdateUnitPrice)
                {
                    this._selectedDetailViewModel = detail;

                    unitPriceAmountEntry.Value = this._selectedDetailViewModel.ItemPrice;

                    unitPriceDialog.IsVisible = true;
                    unitPriceAmountEntry.Focus();
                }
            }

            // Clearing the selection lets the same row be tapped again; the event this raises
            // arrives with a null item and skips the block above.
            itemsListView.SelectedItem = null;
        }

        public void CancelUnitPrice_Clicked(object sender, EventArgs e)
        {
            unitPriceDialog.IsVisible = false;
            this._selectedDetailViewModel = null;
        }

        public async void OkUnitPrice_Clicked(object sender, EventArgs e)
        {
            var value = unitPriceAmountEntry.Value;

            if (value == null)
            {
                await DisplayAlert(AppResources.PaymentPage_InvalidUnitPriceAlertTitle, AppResources.PaymentPage_MissingPaymentAlertText, AppResources.Global_Ok);
                return;
            }

            decimal unitPrice;

            if (!decimal.TryParse(
                Convert.ToString(value, CultureInfo.InvariantCulture),
                NumberStyles.Any,
                NumberFormatInfo.InvariantInfo,
                out unitPrice))
            {
                await DisplayAlert(AppResources.PaymentPage_InvalidUnitPriceAlertTitle, AppResources.PaymentPage_InvalidUnitPriceAlertText, AppResources.Global_Ok);
                return;
            }

            if (this._selectedDetailViewModel == null)
            {
                await DisplayAlert(AppResources.Global_Error, AppResources.PaymentPage_UpdateUnitPriceErrorAlertText, AppResources.Global_Ok);
                return;
            }

            if (this._viewModel != null)
            {
                // The dialog closes only when UpdateOrderDetail reports success; on failure it
                // stays open so the price can be corrected.
                if (this._viewModel.UpdateOrderDetail(this._selectedDetailViewModel, unitPrice))
                    unitPriceDialog.IsVisible = false;
                else
                    await DisplayAlert(AppResources.Global_Error, AppResources.PaymentPage_UpdateOrderDetailErrorAlertText, AppResources.Global_Ok);
            }
            else
            {
                await DisplayAlert(AppResources.Global_Error, AppResources.PaymentPage_MissingOrderDetailAlertText, AppResources.Global_Ok);
            }
        }
    }
}
