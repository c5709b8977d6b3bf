/*
 * Shows an order's special instructions, rebuilds its sorted line view models and total bindings
 * behind a loading indicator, optionally offers to complete a fully delivered order, and starts a
 * camera scan only where a physical camera can take photos.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using obbeRa.Models.DataModel;
using obbeRa.Resources;

using Xamarin.Essentials;

using Plugin.Media;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        async Task ShowInstructions()
        {
            // Nothing is shown when there is no order or it has no instruction text.
            if (_order == null || string.IsNullOrEmpty(_order.Instructions))
                return;
            
            await userPrompts.AlertAsync
                            (Instructions,
                            AppResources.Global_SpecialInstructionsAlertTitle,
                            AppResources.Global_Close);
        }

        async Task RefreshDetailInfo(bool askComplete = false)
        {
            userDialogs.ShowLoading($"{AppResources.Global_Loading}...");
            try
            {
                // Details is replaced only when the order has lines; otherwise the previous
                // collection stays.
                if (Order?.OrderDetails.Any() == true)
                {
                    // Lines are sorted by LineNum, so 3,1,2 becomes 1,2,3, before
                    // OrderDetailTemplateSelector turns each into a view model.
                    this.Details = new ObservableCollection<OrderDetailViewModel>
                        (Order.OrderDetails
                        .OrderBy(d => d.LineNum)
                        .ToList()
                        .ConvertAll(OrderDetailTemplateSelector));
                }
            }
            finally
            {
                // Runs even if building the list throws, so the indicator is hidden and the totals
                // are still refreshed.
                userDialogs.HideLoading();

                RaisePropertyChanged(nameof(OrderTotal));
                RaisePropertyChanged(nameof(OrderTotalTax));
                RaisePropertyChanged(nameof(OrderTotalPrice));
            }

            if (askComplete)
            {
                // All is true for an empty line list, so an order without lines also gets the
                // prompt.
                if (!Order.IsComplete && Order.OrderDetails.All(d => d.IsDelivered))
                {
                    var complete = await userPrompts.ConfirmAsync(
                        AppResources.OrderPage_CompleteOrderConfirmText,
                        $"{AppResources.Global_Complete}?",
                        AppResources.Global_Yes,
                        AppResources.Global_No
                    );

                    if (complete)
                    {
                        // Completion is queued on the main thread instead of being awaited here.
                        deviceService.BeginInvokeOnMainThread(async () => await CompleteOrder());
                    }
                }
            }
        }

        async Task RequestCameraScan(bool mode)
        {
            // The mode is stored before the event is raised so a CameraScanRequested handler can
            // read it.
            _scanMode = mode;

            // Emulators and devices without photo capture get an alert instead.
            if (DeviceInfo.DeviceType == DeviceType.Physical &&
                CrossMedia.Current.IsCameraAvailable &&
                CrossMedia.Current.IsTakePhotoSupported)
            {
                CameraScanRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                await userPrompts.AlertAsync
                    (AppResources.CameraScan_NoCameraAvailableAlertMessage,
                    AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }
    }
}
