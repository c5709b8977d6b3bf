/*
 * Holds the order page's bindable properties and commands, plus the handlers for navigating to the
 * customer, the order menu, mobile forms, split and substituted lines, and the pump-from-drum
 * asset picker. The menu handler builds its options from the order's state and hands the chosen
 * option to the matching handler. The split and substitution handlers add new OrderDetail lines to
 * the order's detail list and then await RefreshDetailInfo to rebuild the Details view models.
 * Pump-from-drum stores the chosen line's item fields in private fields and shows the picker;
 * decline hides it and clears them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Components.Extensions;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Models.Interfaces;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using MeterService.Models;
using Plugin.Media;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Placemark = Xamarin.Essentials.Placemark;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        public double ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                // Prism's SetProperty runs this callback only when the height actually changes, so
                // bindings on StopLocationUrl re-read it only after a real change.
                SetProperty(ref _imageHeight, value, () =>
                {
                    RaisePropertyChanged("StopLocationUrl");
                });
            }
        }

        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public Color StatusTextColor
        {
            get => _statusTextColor;
            set => SetProperty(ref _statusTextColor, value);
        }

        /// <summary>
        /// Computed on each read: false on tablets and on emulators or simulators, even with a
        /// phone idiom.
        /// </summary>
        public bool IsPhoneVisible =>
            DeviceInfo.Idiom == DeviceIdiom.Phone && DeviceInfo.DeviceType == Xamarin.Essentials.DeviceType.Physical;

        public ObservableCollection<ILocationViewModel> MapPinList
        {
            get => _mapPinList;
            // Replacing the pin collection also raises StopLocationUrl, as ImageHeight does;
            // changes inside the existing collection do not pass through this setter.
            set => SetProperty(ref _mapPinList, value, () => { RaisePropertyChanged("StopLocationUrl"); });
        }

        public bool CompleteButtonVisible
        {
            get => _completeButtonVisible;
            set => SetProperty(ref _completeButtonVisible, value);
        }

        public bool CanComplete
        {
            get => _canComplete;
            set => SetProperty(ref _canComplete, value);
        }

        public ICommand LaunchPhoneCommand { get; protected set; }
        public ICommand LaunchMapCommand { get; protected set; }

        public ICommand AddPhotoCommand { get; protected set; }
        public ICommand StartOrderCommand { get; protected set; }
        public ICommand CompleteOrderCommand { get; protected set; }

        public ICommand InstructionsCommand { get; protected set; }
        public ICommand LaunchFilesCommand { get; protected set; }

        #region Command Handlers =====================================================================

        #region Launch Map Command Handler

        /// <summary>
        /// Does nothing when the order has no full address. With truck routing it builds a
        /// turn-by-turn URL from the trip's routing profile and tries to open it, and falls back to
        /// the maps app if that fails. Only NullReferenceException is caught and reported at this
        /// level.
        /// </summary>
        private async Task LaunchMapCommandHandler()
        {
            try
            {
                if (!string.IsNullOrEmpty(_order.GetFullAddress()))
                {

                    var destination = _order.DestinationForNavigation;
                    if (useTruckRouting)
                    {
                        var trip = database.GetTrip();
                        var pagePrms = new NavigationParameters();
                        pagePrms.Add("destination", _order.DestinationForNavigation);

                        var truck = trip.RoutingProfile;
                        if (truck != null)
                            pagePrms.Add("truck", truck);

                        var uri = MapHelper.BuildTbtNavigationUrl(_order.DestinationForNavigation, truck, database, settings);

                        // Set to 1 only when OpenCustomUrl throws, which is taken as the
                        // navigation app not being installed.
                        int useMapsApp = 0;

                        try
                        {
                            platform.OpenCustomUrl(uri);
                        }
                        catch
                        {
                            useMapsApp = 1;
                        }
                        if (useMapsApp == 1)
                        {
                            // The failure is logged against the order first, and then the same
                            // destination is opened in the device maps app.
                            instrumentation.Error("Commercial TBT navigation app not installed", null, "NAVIGATION", _order.OrderRefId, "Order");
                            await OpenViaMapsApp(destination);
                        }
                    }
                    else
                    {
                        await OpenViaMapsApp(destination);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                var context = BuildErrorContext();
                instrumentation.ReportError(ex, "OrderPageViewModel.LaunchMapCommandHandler", context, _order.OrderRefId, "Order");
            }
        }

        /// <summary>
        /// Both coordinates must be present to navigate to a point, and the customer name then
        /// labels the destination. Otherwise the placemark built from the address is used. Errors
        /// are reported under the LaunchMapCommandHandler tag, so both paths log under one name.
        /// </summary>
        private async Task OpenViaMapsApp(Placemark destination)
        {
            try
            {
                //If our stop has geo coordinates, we'll prefer that
                if (_order.CustomerLatitude.HasValue && _order.CustomerLongitude.HasValue)
                {
                    await new Location(_order.CustomerLatitude.Value, _order.CustomerLongitude.Value).OpenMapsAsync(
                        new MapLaunchOptions
                        {
                            NavigationMode = Xamarin.Essentials.NavigationMode.Driving,
                            Name = _order.CustName
                        });
                }
                else
                {
                    await destination.OpenMapsAsync(new MapLaunchOptions
                    {
                        NavigationMode = Xamarin.Essentials.NavigationMode.Driving
                    });
                }
            }
            catch (Exception ex)
            {
                var context = BuildErrorContext();
                instrumentation.ReportError(ex, "OrderPageViewModel.LaunchMapCommandHandler", context, _order.OrderRefId, "Order");
            }
        }

        #endregion

        #endregion

        #region Bindable Properties ==================================================================
        public string FullAddress
        {
            get => _fullAddress;
            set => SetProperty(ref _fullAddress, value);
        }

        public string StartTimeInfo
        {
            get => _startTimeInfo;
            set => SetProperty(ref _startTimeInfo, value);
        }

        public string EndTimeInfo
        {
            get => _endTimeInfo;
            set => SetProperty(ref _endTimeInfo, value);
        }

        public string Instructions
        {
            get => _instructions;
            set => SetProperty(ref _instructions, value);
        }
        public string CODDisplay
        {
            get => _codDisplay;
            set => SetProperty(ref _codDisplay, value);
        }
        public bool IsNotStarted
        {
            get => _isNotStarted;
            set => SetProperty(ref _isNotStarted, value);
        }

        public string CustomerName
        {
            get => _customerName;
            set => SetProperty(ref _customerName, value);
        }

        #endregion

        #region Member Variables =====================================================================
        public ICommand OrderDetailSelectedCommand { get; private set; }
        public ICommand ScanBarcodeCommand { get; private set; }

        public ICommand MenuCommand { get; private set; }

        public ICommand PfdAssetPickerAcceptCommand { get; private set; }
        public ICommand PfdAssetPickerDeclineCommand { get; private set; }


        public bool CanUseCamera
        {
            // Asked of the media plugin on every read; both the camera and photo capture must be
            // available.
            get { return CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported; }
        }

        public bool UseAutoMeters
        {
            get => _useAutoMeters;
            set => SetProperty(ref _useAutoMeters, value);
        }

        public bool? ShouldShowHeader
        {
            get
            {
                // Returns null, not false, when there are detail lines, and true when Details is
                // null or empty, so the value is never false. The Details setter raises the change
                // for this property.
                if (Details?.Any() == true)
                    return null;
                return true;
            }
        }

        public bool ShouldShowPricing
        {
            get => _shouldShowPricing;
            set => SetProperty(ref _shouldShowPricing, value);
        }

        public bool ShowPfdAssetPicker
        {
            get => _showPfdAssetPicker;
            set => SetProperty(ref _showPfdAssetPicker, value);
        }

        public ObservableCollection<OrderDetailViewModel> Details
        {
            get => _orderDetails;
            // Assigning a new collection re-evaluates ShouldShowHeader, because that property
            // depends on whether Details has items.
            set => SetProperty(ref _orderDetails, value, () =>
            {
                RaisePropertyChanged("ShouldShowHeader");
            });
        }

        public Asset CurrentAsset
        {
            get => _currentAsset;
            set => SetProperty(ref _currentAsset, value);
        }

        public string PfdAssetBarcode
        {
            get => _pfdAssetBarcode;
            set => SetProperty(ref _pfdAssetBarcode, value);
        }

        /// <summary>
        /// A line with a null price counts as 0, e.g. lines of 10.5, null and 4 total 14.5. The
        /// same rule applies to tax and total; with no order loaded yet each is 0.
        /// </summary>
        public double OrderTotalPrice =>
            _order?.OrderDetails.Sum(d => d.ItemTotalPrice ?? 0) ?? 0;

        public double OrderTotalTax =>
            _order?.OrderDetails.Sum(d => d.ItemTotalTax ?? 0) ?? 0;

        public double OrderTotal =>
            _order?.OrderDetails.Sum(d => d.ItemTotal ?? 0) ?? 0;

        #endregion

        #region Member Methods =======================================================================

        private async Task<List<RegisterInfo>> GetManualRegisters()
        {
            // One entry per register number in use on the trip, in the order returned. For
            // example, register 3 becomes "3 (MANUAL)" with its last product. The product lookups
            // are awaited one at a time.
            var inUse = database.GetTrip().RegisterNumbersInUseOnTrip();
            var ret = new List<RegisterInfo>();

            foreach (var item in inUse)
            {
                ret.Add(new RegisterInfo
                {
                    RegisterNumber = item,
                    Name = $"{item} (MANUAL)",
                    CurrentProduct = await meterHelpers.GetLastProductThroughRegister(item)
                });
            }

            return ret;
        }
        /// <summary>
        /// The option list is built from the order's state. Navigate is always offered first, and
        /// the forms gallery only when optional order forms exist. Deliver-as-ordered and
        /// scan-barcode need an incomplete order with at least one non-bulk line, and add-a-product
        /// also needs _allowNewItem.
        /// </summary>
        protected async Task MenuCommandHandler()
        {
            var menuOptions = new List<string>();

            menuOptions.Add(AppResources.OrderPage_Menu_NavigateToCustomer);

            var forms = mobileForms.GetOptionalFormsForObjectType(MobileFormHook.Order);
            if (forms.Any())
            {
                menuOptions.Add(AppResources.StopViewModel_Menu_FormsGallery);
            }

            //Hide deliver all if has a bulk item
            var allBulk = Details?.All(d => d.IsBulk) ?? true;
            // All returns true on an empty list, and a null Details is also treated as all bulk.
            // So lines (bulk, bulk) hide the option, while (bulk, packaged) show it.
            if (!_order.IsComplete && !allBulk)
            {
                menuOptions.Add(AppResources.OrderPage_Menu_DeliverAsOrdered);
            }

            if (_allowNewItem && !_order.IsComplete)
            {
                menuOptions.Add(AppResources.OrderPage_Menu_AddAProduct);
            }


            if ((!_order.IsComplete && !allBulk))
            {
                menuOptions.Add(AppResources.OrderPage_Menu_ScanBarcode);
            }

            // The chosen text is matched against the same resource strings used to build the list.
            // Cancel, or any text not listed, matches no branch, and nothing happens.
            var selection = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, string.Empty, null, menuOptions.ToArray());

            if (selection == AppResources.OrderPage_Menu_DeliverAsOrdered)
            {
                await MarkAllItemsAsDeliveredCommandExecute();
            }
            else if (selection == AppResources.OrderPage_Menu_AddAProduct)
            {
                await AddNonPresetProductCommandExecute();
            }
            else if (selection == AppResources.OrderPage_Menu_ScanBarcode)
            {
                // Clears the flag that HandlePumpFromDrumEvent sets, so a scan started from this
                // menu does not run in pump-from-drum mode.
                _scanMode = false;
                await RequestCameraScan(false);
            }
            else if (selection == AppResources.OrderPage_Menu_NavigateToCustomer)
            {
                await LaunchMapCommandHandler();
            }
            else if (selection == AppResources.StopViewModel_Menu_FormsGallery)
            {
                await HandleFormsCommand(Order, MobileFormHook.Order);
            }
        }

        private async Task HandleFormsCommand(OrderDetailViewModel item)
        {
            await HandleFormsCommand(item.Detail, MobileFormHook.OrderDetail);
        }

        /// <summary>
        /// Shows a loading indicator and runs on the main thread. With no forms it hides the
        /// indicator and alerts with the hook's name. With one form it opens it directly, and with
        /// several it asks the user to pick one by name. The indicator is hidden before each
        /// dialog.
        /// </summary>
        private async Task HandleFormsCommand(IFormsObjectContext context, MobileFormHook formObjectType)
        {
            userDialogs.ShowLoading(AppResources.Global_Working);
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var forms = mobileForms.GetOptionalFormsForObjectType(formObjectType);

                if (!forms.Any())
                {
                    userDialogs.HideLoading();
                    await userDialogs.AlertAsync(String.Format(AppResources.MobileForms_NoFormsForObjectAlertTextFormat.UnescapeFormattingCharacters(), formObjectType.ToString()),
                        AppResources.Global_Alert,
                        AppResources.Global_Ok);
                    return;
                }

                MobileForm mobileForm = forms.First();

                if (forms.Count > 1)
                {
                    var userDialogForms = forms.ConvertAll(f => f.Name);
                    userDialogs.HideLoading();
                    var selectedFormName = await userDialogs.ActionSheetAsync(AppResources
                        .MobileFormsPage_PickAFormTitleText, AppResources.Global_Cancel,
                        null, null, userDialogForms.ToArray());

                    // Cancelling the picker ends without opening a form; the indicator was already
                    // hidden above.
                    if (selectedFormName == AppResources.Global_Cancel)
                    {
                        return;
                    }

                    // Forms are matched by display name, so with duplicate names the first form in
                    // the list is opened; a name not in the list opens nothing.
                    mobileForm = forms.FirstOrDefault(f => f.Name == selectedFormName);
                    if (mobileForm == null)
                    {
                        return;
                    }
                }

                await mobileForms.ShowMobileForm(mobileForm, context, formObjectType, true);
            });
        }
        #endregion

        #region Helper Methods (Private) =============================================================

        private void OnOrderStarted(WorkItemStartedEventArgs args)
        {
            // Reloads the started order by its RefId. If the database has no such order, the
            // current Order is kept, but the page is still marked as started.
            Order order = database.GetOrder(args.RefId, false);
            if (order != null)
                Order = order;

            IsNotStarted = false;

            if (Details != null)
            {
                // Every existing detail line becomes editable once the order has started.
                foreach (var item in Details)
                {
                    item.CanEdit = true;
                }
            }
        }

        private async Task HandleSplitDeliveryEvent(OrderDetail arg2)
        {
            // The new line is built from arg2 for the current order. It is not saved to the
            // database here, only added to the order's detail list.
            OrderDetail newOrderDetail = new OrderDetail((Guid)_order.OrderRefId, arg2, false, true);

            // The uppercase split marker goes in front of the copied notes on its own line, so
            // notes "Leave at gate" become the marker line followed by "Leave at gate".
            newOrderDetail.LineNotes = "***" + AppResources.Global_Split.ToUpper() +
                                             "***\n" + newOrderDetail.LineNotes;

            Order.OrderDetails.Add(newOrderDetail);

            database.CreateAuditRecord(
                $"Item '{newOrderDetail.ItemID}' on order '{_order.OrderNo}' was split",
                AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Normal, _order.OrderRefId, "Order");

            //Refresh our view...
            await RefreshDetailInfo();
        }

        private async Task HandleAutoSplitDeliveryEvent(List<OrderDetail> obj)
        {
            // The audit text names only the first line's ItemID. An empty list makes First() throw
            // before any line is added.
            database.CreateAuditRecord(
                $"Item '{obj.First()?.ItemID}' on order '{_order.OrderNo}' was auto-split",
                AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Normal, _order.OrderRefId, "Order");

            foreach (OrderDetail order in obj)
            {
                Order.OrderDetails.Add(order);
            }

            // Rebuilds the detail view models so the added lines appear on the page.
            await RefreshDetailInfo();
        }

        /// <summary>
        /// Copies the line, records what it originally was, swaps in the inventory item, saves it,
        /// adds it to the order, refreshes, and selects the new line.
        /// </summary>
        private async Task PerformSplitSubstitution(OrderDetail detail, Inventory inv)
        {
            var substitute = new OrderDetail(detail.OrderRefId, detail, false, true);

            // Each Original* field is filled only when empty, so chained substitutions keep the
            // first item. If A is replaced by B and B by C, the Original fields still name A.
            substitute.OriginalItemRefId = substitute.OriginalItemRefId ?? substitute.ItemRefId;
            substitute.OriginalItemID = string.IsNullOrEmpty(substitute.OriginalItemID) ? substitute.ItemID : substitute.OriginalItemID;
            substitute.OriginalItemDesc = string.IsNullOrEmpty(substitute.OriginalItemDesc) ? substitute.ItemDesc : substitute.OriginalItemDesc;
            substitute.OriginalItemGroupName = string.IsNullOrEmpty(substitute.OriginalItemGroupName) ? substitute.ItemGroupName : substitute.OriginalItemGroupName;
            substitute.OriginalItemSubGroupName = string.IsNullOrEmpty(substitute.OriginalItemSubGroupName) ? substitute.ItemSubGroupName : substitute.OriginalItemSubGroupName;
            // An empty CustomerItemDescription takes the current ItemDesc, and a non-empty one
            // is kept; this runs before ItemDesc is
            // overwritten below, so any value written here is the pre-substitution description.
            substitute.CustomerItemDescription = string.IsNullOrEmpty(substitute.CustomerItemDescription) ? substitute.ItemDesc : substitute.CustomerItemDescription;
            substitute.CustomerItemNo = string.IsNullOrEmpty(substitute.CustomerItemNo) ? substitute.ItemID : substitute.ResolvedItemId;
            substitute.ItemRefId = inv.ItemRefID;
            substitute.ItemID = inv.ItemID;
            substitute.ItemDesc = inv.ItemDescription;
            substitute.ItemGroupName = inv.ItemGroup;
            substitute.ItemSubGroupName = inv.ItemSubGroup;


            // Appends a marker naming the new item and the source line's resolved item, e.g.
            // "***SUBSTITUTED X100 for A5***", on a new line after the existing notes.
            substitute.LineNotes += "\n***SUBSTITUTED " + inv.ItemID + " for " + detail.ResolvedItemId + "***";

            substitute.BOL = null;

            // The substitute is saved before it is added to the order and the view is rebuilt.
            database.SaveOrderDetailInfo(substitute);

            Order.OrderDetails.Add(substitute);

            await RefreshDetailInfo();

            // Finds the rebuilt view model for the new line by DetailRefId. SingleOrDefault yields
            // null when none match and throws if more than one does.
            _selectedOrderDetail = Details.SingleOrDefault(d => d.Detail.DetailRefId == substitute.DetailRefId);
        }

        /// <summary>
        /// Turns on scan mode and copies the line's item identity, calibration number and detail id
        /// into fields, which stay set until decline clears them. It then shows the asset picker.
        /// </summary>
        private void HandlePumpFromDrumEvent(OrderDetailViewModel obj)
        {
            //User wants to pump from drum
            _scanMode = true;

            OrderDetail detail = obj.Detail;

            _itemSubgroupName = detail.ResolvedItemSubGroup;
            _itemGroupName = detail.ItemGroupName;
            _itemId = detail.ResolvedItemId;
            _itemDesc = obj.ItemDesc;

            _calibrationNumber = detail.CalibrationNumber;
            _detailRefId = detail.DetailRefId;

            ShowPfdAssetPicker = true;
        }

        /// <summary>
        /// Hides the picker and clears the barcode and every field that HandlePumpFromDrumEvent
        /// stored, so a later pick starts empty. _scanMode is not changed here.
        /// </summary>
        private void PfdDeclineCommandHandler()
        {
            ShowPfdAssetPicker = false;
            PfdAssetBarcode = null;
            _itemSubgroupName = null;
            _itemGroupName = null;
            _itemId = null;
            _itemDesc = null;
            _calibrationNumber = null;
            _detailRefId = null;
        }
        #endregion
    }
}
