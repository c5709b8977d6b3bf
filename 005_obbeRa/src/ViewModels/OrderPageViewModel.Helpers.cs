/*
 * Helper half of the order page view model. SetOrderData turns the current order into display and
 * button-state properties. Camera scans are audited and then passed to the shared barcode handler.
 * OrderDetailTemplateSelector builds one OrderDetailViewModel per line item from the Unity
 * container, passing page-level settings. The parameterless wrappers adapt async handlers and
 * flags to command callbacks, and Dispose releases the event subscriptions held in token fields.
 */
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components;
using obbeRa.Converters;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MeterService.Models;
using MoreLinq;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Events;
using Prism.Navigation;
using SkiaSharp;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Essentials;
using Unity;
using Unity.Resolution;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
	/// <summary>
	/// OrderPageViewModel is the view model for the order page. This class houses all the business logic for running the order page.
	/// </summary>
	public partial class OrderPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Static fields, so every instance of this view model shares one value instead of each
		/// page keeping its own.
		/// </summary>
		private static bool _safeToScan = true;
		private static bool _canSelectItem = true;

		/// <summary>
		/// Does nothing while _order is null, so the bound properties keep whatever values they had
		/// before.
		/// </summary>
		private void SetOrderData()
		{
			if ( _order != null )
			{
				FullAddress = _order.GetFullAddress();
				StartTimeInfo = _order.GetStartTimeInfo( AppResources.Culture );
				EndTimeInfo = _order.GetEndTimeInfo( AppResources.Culture );
				// A missing Rta becomes DateTime.MinValue, which is never greater than any date,
				// so an order with no arrival time always counts as not started.
				IsNotStarted = _order.Rta.GetValueOrDefault( DateTime.MinValue ) <= orderMinDate;
				StatusColor = colorGenerator.GetColorForStatus( _order.Status );
				StatusTextColor = colorGenerator.GetTextColorForStatus( _order.Status );
				// Only the exact tag "<br>" is replaced, in any letter case. "Gate<BR>Code"
				// becomes two lines. A null Instructions stays null.
				Instructions = _order.Instructions?.Replace( "<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase );
				// Non-COD orders get an empty string rather than null, so the bound label shows
				// nothing.
				CODDisplay = _order.IsRequiredCod ? $"**{AppResources.Global_COD}**" : "";
				HasPhone = !string.IsNullOrWhiteSpace( _order.Phone );

				//Complete button is not visible if stop has not started or is already complete
				if ( IsNotStarted )
				{
					CompleteButtonVisible = false;
				}
				else
				{
					// A missing Rtd maps to DateTime.MinValue and never passes this test, so a
					// started order without a departure time shows the Complete button.
					if ( _order.Rtd.GetValueOrDefault( DateTime.MinValue ) > orderMinDate )
					{
						CompleteButtonVisible = false;
					}
					else
					{
						CompleteButtonVisible = true;
					}
				}
				
				// ValidateForCompletion returns a message, and a blank or whitespace message means
				// no validation problem. All three conditions must hold.
				CanComplete = !_order.IsComplete && _order.IsStarted && string.IsNullOrWhiteSpace( orderManager.ValidateForCompletion( _order.OrderRefId ) );
			}
		}

		public async Task ProcessCameraScan( string barcode )
		{
			// The scan mode decides the audit target: the current detail in asset mode, otherwise
			// the whole order. The audit record is written before the barcode is handled.
			if ( _scanMode )
				database.CreateAuditRecord( $"Scanned asset barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Info, _detailRefId, nameof( OrderDetail ) );
			else
				database.CreateAuditRecord( $"Scanned item barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Info, _order.OrderRefId, nameof( Order ) );

			await BarcodeTappedCommandHandler( barcode );
		}

		/// <summary>
		/// Shows an action sheet with one button per register name, a cancel button, and no
		/// destructive button. On Android each label is wrapped in newlines.
		/// </summary>
		protected async Task<string> SelectRegister( IEnumerable<string> registerNames )
		{
			var cancelButtonText = AppResources.Global_Cancel;
			var destructiveButtonText = (string) null;
			var buttonDescriptions = new List<string>();

			foreach ( var nextName in registerNames )
			{
				var nextOption = nextName;

				// Android puts cancel all the way at the bottom, have to improvise
				if ( DeviceInfo.Platform == DevicePlatform.Android )
				{
					// This will keep the text centered when buttons are displayed in caps
					nextOption = $"{Environment.NewLine}{nextName}{Environment.NewLine}";
				}

				buttonDescriptions.Add( nextOption );
			}

			var pickerTitle = AppResources.Global_SelectRegisterAlertText;
			return await userDialogs.ActionSheetAsync( pickerTitle, cancelButtonText, destructiveButtonText, null, buttonDescriptions.ToArray() );
		}

		public async Task<bool> ConnectToMeters()
		{
			// Only the connection flag is passed back. Anything else in the result is dropped.
			MeterConnectionResults result = await meterHelpers.Connect();
			return result.IsConnected;
		}

		async Task OnOrderDetailUpdated( OrderDetail orderDetail )
		{
			// Reloads the full order by the detail's OrderRefId before refreshing, so order-level
			// values reflect the changed line.
			Order = database.GetOrder( orderDetail.OrderRefId );
			await RefreshDetailInfo();
		}

		/// <summary>
		/// Dispose of the ViewModel
		/// </summary>
		public override void Dispose()
		{
			// Each token comes from an earlier subscription. Releasing them stops events published
			// after the page closes from reaching this instance.
			eventAggregator.GetEvent<SplitDeliveryEvent>().Unsubscribe( splitDeliveryToken );
			eventAggregator.GetEvent<SubstituteDeliveryEvent>().Unsubscribe( substituteDeliveryToken );
			eventAggregator.GetEvent<PumpFromDrumEvent>().Unsubscribe( pfdToken );
			eventAggregator.GetEvent<WorkItemStartedEvent>().Unsubscribe( orderStartedToken );
			eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Unsubscribe( orderDetailUpdatedToken );
			eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe( barcodeScannedToken );
			eventAggregator.GetEvent<ManualOrderItemEvent>().Unsubscribe( manualOrderItemToken );
			eventAggregator.GetEvent<DropSaleEvent>().Unsubscribe( dropSaleToken );
			eventAggregator.GetEvent<OrderDetailMobileFormsEvent>().Unsubscribe( mobileFormsToken );
		}

		protected override Dictionary<string, string> BuildErrorContext()
		{
			// Falls back to "N/A" for the order number when no order is loaded.
			return new Dictionary<string, string>
			{
				{ "companyCode", settings.CompanyCode },
				{ "userName", settings.UserName },
				{ "tripCode", settings.TripCode },
				{ "orderNumber", _order?.OrderNo ?? "N/A" },
			};
		}

		private OrderDetailViewModel OrderDetailTemplateSelector( OrderDetail input )
		{
			// Sets IsBulk on the caller's OrderDetail object itself, before the view model is
			// built from it.
			input.IsBulk = database.IsBulkItem( input.Uom );

			// Unity matches each ParameterOverride to a constructor parameter by name, so these
			// strings must follow the OrderDetailViewModel constructor. manualMode is the inverse
			// of UseAutoMeters, and a null order type is passed as "".
			var returnValue = App.IocContainer.Resolve<OrderDetailViewModel>(
				new ParameterOverride( "detail", input ),
				new ParameterOverride( "showCustomerProductInfo", _showCustomerProductInfo ),
				new ParameterOverride( "orderNumber", _order.OrderNo ),
				new ParameterOverride( "captureNonDeliveryReason", _captureNonDeliveryReason ),
				new ParameterOverride( "nonDeliveryReasons", _nonDeliveryReasons ),
				new ParameterOverride( "captureBackorderReason", _captureBackorderReason ),
				new ParameterOverride( "backorderReasons", _backorderReasons ),
				new ParameterOverride( "orderType", _order.OrderType ?? "" ),
				new ParameterOverride( "canSplitDelivery", _canSplitDelivery ),
				new ParameterOverride( "canSubstituteDelivery", _canSubstituteDelivery ),
				new ParameterOverride( "manualMode", !UseAutoMeters ),
				new ParameterOverride( "allowBackorder", _allowBackorder ),
				new ParameterOverride( "requireCompartment", _requireCompartment )
			);

			// Editing is allowed only while the order is NotStarted. Delivery counts as complete
			// only at Completed.
			returnValue.CanEdit = Order.Status == OrderStatuses.NotStarted;
			returnValue.IsDeliveryComplete = _order.Status == OrderStatuses.Completed;
			returnValue.StatusColor = colorGenerator.GetStatusColorForOrderDetail( input );

			return returnValue;
		}

		private void UpdateRegisterCurrentProduct( RegisterInfo r )
		{
			// .Result blocks the calling thread until the last-product lookup for this register
			// finishes.
			r.CurrentProduct = meterHelpers.GetLastProductThroughRegister( (int)r.RegisterNumber ).Result;
		}

		private void RaiseStartButtonClicked() => StartButtonClicked?.Invoke( this, EventArgs.Empty );

		private async void StartOrder() => await OnStartOrderCommand();

		private async void CompleteOrderWhileBusy()
		{
			// Setting IsBusy first makes CanCompleteOrder return false for the duration, which
			// blocks a second tap. Neither flag is cleared here.
			IsBusy = true;
			_isCompleting = true;
			await CompleteOrder();
		}

		private bool CanCompleteOrder() => CanComplete && !IsBusy;

		private async void LaunchMap() => await LaunchMapCommandHandler();

		private async void LaunchPhone() => await OpenPhoneCaller();

		private bool CanLaunchPhone() => HasPhone;

		private async void AddPhoto() => await AddCustomerPhotos();

		/// <summary>
		/// A null Order is treated as complete, so this returns false until an order is loaded.
		/// </summary>
		private bool IsOrderIncomplete() => !( Order?.IsComplete ?? true );

		private bool CanTakePhoto() => CanUseCamera;

		/// <summary>
		/// This should fix this problem: https://stackoverflow.com/questions/57252261/system-argumentnullexception-make-sure-the-input-image-is-not-null/57276351#57276351
		/// </summary>
		bool FilterStopPhoto( EntityPhoto p ) => p.EntityRefId == Order.OrderRefId;
	}
}
