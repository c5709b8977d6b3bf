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
		private static bool _safeToScan = true;
		private static bool _canSelectItem = true;

		private void SetOrderData()
		{
			if ( _order != null )
			{
				FullAddress = _order.GetFullAddress();
				StartTimeInfo = _order.GetStartTimeInfo( AppResources.Culture );
				EndTimeInfo = _order.GetEndTimeInfo( AppResources.Culture );
				IsNotStarted = _order.Rta.GetValueOrDefault( DateTime.MinValue ) <= orderMinDate;
				StatusColor = colorGenerator.GetColorForStatus( _order.Status );
				StatusTextColor = colorGenerator.GetTextColorForStatus( _order.Status );
				Instructions = _order.Instructions?.Replace( "<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase );
				CODDisplay = _order.IsRequiredCod ? $"**{AppResources.Global_COD}**" : "";
				HasPhone = !string.IsNullOrWhiteSpace( _order.Phone );

				//Complete button is not visible if stop has not started or is already complete
				if ( IsNotStarted )
				{
					CompleteButtonVisible = false;
				}
				else
				{
					if ( _order.Rtd.GetValueOrDefault( DateTime.MinValue ) > orderMinDate )
					{
						CompleteButtonVisible = false;
					}
					else
					{
						CompleteButtonVisible = true;
					}
				}
				
				CanComplete = !_order.IsComplete && _order.IsStarted && string.IsNullOrWhiteSpace( orderManager.ValidateForCompletion( _order.OrderRefId ) );
			}
		}

		public async Task ProcessCameraScan( string barcode )
		{
			if ( _scanMode )
				database.CreateAuditRecord( $"Scanned asset barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, _detailRefId, nameof( OrderDetail ) );
			else
				database.CreateAuditRecord( $"Scanned item barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, _order.OrderRefId, nameof( Order ) );

			await ProcessBarcode( barcode );
		}

		async Task ProcessBarcode( string rawBarcode )
		{
			// We need to create a deep clone to save states
			MeterProduct meterProduct = (MeterProduct)ScannedMeterProduct?.Clone();
			// Reset values
			ScanInProgress = true; // We will let the UI know we are in the process of scanning
			ScannedMeterProduct = null; // Will hide scanned data
			SelectedProduct = null;
			ShowValueField = false;
			SelectedBarcode = rawBarcode;
			SelectedBarcodeValue = 0;
			SelectedProductDetails = new();
			// Taken from the order on every scan so the bulk and package flows below read the same
			// backorder rule.
			_allowBackorder = _order.AllowBackOrder; // NOTE - This is used in multiple flows, setting it prevent bugs in the future

			try
			{
				bool isBarcode = !string.IsNullOrEmpty( rawBarcode );
				// An empty barcode is never bulk; otherwise the first character alone selects the
				// unit of measure, so a bulk code must start with its unit prefix.
				bool isBulkScan = isBarcode && solneRenLib.goObject.isBulkUOM( database.GetUOM( rawBarcode.ToCharArray()[0] ) );
				// Used to indentify errors
				string type = isBulkScan ? "bulk" : "package";
				// Identify what product to activate
				ProductManager prodManager = new ProductManager();

				// Keep track of the scanned code
				SelectedBarcode = rawBarcode;

				if ( nonProductMobileForms != null )
				{
					// Only a non-empty, non-bulk barcode goes through asset confirmation here; a
					// bulk or empty scan falls straight through to the form update.
					if ( isBarcode && !isBulkScan )
					{
						if ( await IsBarcodeValid( rawBarcode ) )
						{
							// Clone assumes a meter product was already showing before the scan;
							// with none the snapshot is null and this throws into the catch below.
							ScannedMeterProduct = ( MeterProduct )meterProduct.Clone();
							ScannedMeterProduct.ProductRefId = rawBarcode;
							ScannedMeterProduct.ProductNo = rawBarcode;
							SelectedProduct = ScannedMeterProduct;
						}
						else
						{
							await userDialogs.AlertAsync(AppResources.OrderPage_ScannedAssetNotFound);
							return;
						}
					}

					// Selection is cleared again on the success path so the form update does not
					// leave a product or barcode selected.
					SelectedProduct = null;
					SelectedBarcode = null;
					OnOrderDetailUpdated( nonProductMobileForms );
				}
				else if ( isBulkScan && _order.OrderType == OrderTypes.DELIVERY )
				{
					// 1st BULK SCAN

					// Entry to the bulk menu requires User input so we display the processing regardless, this also disable ScanMode: ScanInProgress = false
					SelectedProduct = null;
					ScannedMeterProduct = meterProduct;
					// Bulk will compare barcode to last digit in the product ref id
					int index = rawBarcode.IndexOf( '-' );
					// Only the part before the first dash is matched; "7040-2" looks up "7040",
					// and a code with no dash is used whole.
					string barcode = index > -1 ? rawBarcode.Substring( 0, index ) : rawBarcode;
					// Search for matching product in the order
					Collection<OrderDetail> matchingOrderDetails = prodManager.GetMatchingOrderDetail( barcode, out bool validBarcode, out int validQuantity );
					// Product is invalid or does not exist
					if ( string.IsNullOrEmpty( barcode ) || !validBarcode )
					{
						if ( _allowBackorder )
						{
							Product product = new() { ProductNo = barcode, ProductType = ProductType.Bulk };
							SelectedProduct = new MeterProduct( product );
							BackorderDetail();
						}
						else
						{
							// The alert shows the parsed tank or compartment when one can be read,
							// falling back to the raw scan.
							SelectedBarcode = RefIdParser.TryParseTankOrCompartment( rawBarcode ) ?? rawBarcode;
							SelectedProduct = null;
							SelectedBarcodeValue = 0;
							await userDialogs.AlertAsync( AppResources.OrderPage_ScannedBulkNotFound );
						}

						return;
					}

					// NOTE - Should never happen but just in case display an alert
					if ( matchingOrderDetails.NullOrEmpty() || matchingOrderDetails.Count == 0 )
					{
						await userDialogs.AlertAsync( AppResources.OrderPage_ScannedBulkMultipleItemsError );
						return;
					}
					else if ( matchingOrderDetails.Count == 1 )
					{
						OrderDetail detail = matchingOrderDetails.FirstOrDefault();
						SelectedProduct = matchingOrderDetails.First().Product;
						SelectedProduct.OrderDetailRefId = detail.OrderDetailRefId;

						// Get the correct barcode, not the best method, but CanSelectProduct() forces a prefix '+' for packages, so we strip it out and get just the RefId
						string refId = SelectedProduct.BarcodeValue;

						// Check if we can select this product now, we don't want to override an existing scanned detail
						if ( !CanSelectProduct( SelectedProduct ) )
						{
							SelectedBarcode = RefIdParser.TryParseTankOrCompartment( refId.Trim() ) ?? refId.Trim();
							SelectedProduct = null;
							ScanInProgress = false;
							SelectedBarcodeValue = 0;
							await userDialogs.AlertAsync( AppResources.OrderPage_DetailAlreadyScanned );
						}
						else
						{
							// Get the Tank number, it's used regardless, we don't override it for bulk because we don't have proper values for it
							ScannedMeterProduct.TankNumber = RefIdParser.TryParseTankOrCompartment( refId.Trim() ) ?? SelectedProduct.BarcodeValue;

							// A received quantity of zero means nothing has been entered yet, so
							// the ordered quantity is shown instead.
							SelectedProduct.CurrentQuantity = ( SelectedProduct.ReceivedQuantity == 0 ? SelectedProduct.OrderedQuantity : SelectedProduct.ReceivedQuantity );
							SelectedDetail.IsBackorder = _allowBackorder;

							if ( UseAutoMeters )
							{
								// Use the MeterService Models value for this
								float drumCapacity = SelectedProduct.ReceivedQuantity;
								// See if we can get the data from the database for a possible meter connection
								CompartmentReading compartment = database.GetCurrentCompartment( refId.Trim() );
								// Use the partial read value over the last product used

								// The register may not be initialized at this point
								if (meterHelpers.Register == null)
								{
									// Initializing does not wait for the driver to confirm; the
									// alert warns that the reading may be partial.
									await meterHelpers.InitializeMeter();

									await userDialogs.AlertAsync(AppResources.Global_MeterPartialData + "\n" + AppResources.Global_MeterConnectionError_DevicePoorConnectivityRecommendation + "\n" + AppResources.Global_MeterConnectionReconnectRecommendation);
								}

								try
								{
									// A failed last-product lookup is logged and ignored so the
									// scan can still finish with the values below.
									meterHelpers.Register.CurrentProduct = await meterHelpers.GetLastProductThroughRegister((int)meterHelpers.Register.RegisterNumber);
								}
								catch ( Exception ex )
								{
									Debug.WriteLine( ex.Message );
								}

								// Compartment reading wins, then a non-zero drum capacity, then
								// the register total; the next line then overwrites this with the
								// snapshot meter value.
								SelectedBarcodeValue = compartment?.GetCurrentCompartmentReading() ?? ( (drumCapacity == 0) ? meterHelpers.GetDisplayMeterTotalValue(( uint )meterHelpers.Register.RegisterNumber) : drumCapacity );
								SelectedBarcodeValue = ( float )meterProduct.MeterValue;
								// The value field is shown only while the static scan guard is
								// off.
								ShowValueField = !_safeToScan;
							}
							else
							{
								ShowValueField = true;
							}

							// Indicate that we are done with the current scan
							ScanInProgress = false;
						}
					}
					else if ( matchingOrderDetails.Count > 1 )
					{
						// Determines if any of the order ids are not filled
						bool canSelect = matchingOrderDetails.Any( prod => prod.PartialReadRefId == null );
						if ( canSelect )
						{
							// Hide scan options until user is done selecting at least 1 item
							ScanInProgress = false;

							// Checks all scanned data for available items
							List<OrderDetail> tempOrderDetails = new() { };
							foreach ( OrderDetail detail in matchingOrderDetails )
							{
								if ( detail.PartialReadRefId == null )
									tempOrderDetails.Add( detail );
							}

							// Display the modal if it's not already visible
							if ( !_canSelectItem )
								return;
							else
								_canSelectItem = false;

							// Fill the modal to display data for the user to pick which greatly reduces the complexity involved here
							SelectDetailBulkModal.FillModalData( BarcodeLabel, ScannedMeterProduct, tempOrderDetails );
							// Display the modal and enable the buttons
							ShowSelectDetailBulkModal = true;
							SelectDetailBulkModal.EnableButtons();
						}
						else
						{
							SelectedProduct = null;
							SelectedBarcodeValue = 0;
							SelectedBarcode = RefIdParser.TryParseTankOrCompartment( rawBarcode ) ?? rawBarcode;
							await userDialogs.AlertAsync( AppResources.OrderPage_ScannedBulkAlreadyScannedMessage );
						}
					}
					else
					{
						await userDialogs.AlertAsync( AppResources.OrderPage_ScannedBulkMultipleItemsError );
					}
				}
				else
				{
					// 1st NON-BULK SCAN
					// This is a regular package scan
					ScannedMeterProduct = ( MeterProduct )meterProduct.Clone();
					// Hide scan options for now
					ScanInProgress = false;

					SelectedProduct = null;

					Product forType = new Product();
					forType.ProductType = ProductType.Package;
					MeterProduct mp = new MeterProduct(forType);

					// An empty scan has its barcode built from the product and order type; with no
					// order type the raw value is used unchanged.
					if ( ScannedMeterProduct != null && string.IsNullOrEmpty( _order?.OrderType ) == false)
					{
						if ( string.IsNullOrEmpty( rawBarcode ) )
							rawBarcode = prodManager.GetBarcode( ScannedMeterProduct, _order.OrderType ); // Get me the Barcode based on the Product and the Order type

						ScannedMeterProduct.ProductRefId = rawBarcode;
						ScannedMeterProduct.ProductNo = rawBarcode;
						mp.BarcodeValue = rawBarcode;
					}
					else
					{
						ScannedMeterProduct.ProductRefId = rawBarcode;
						ScannedMeterProduct.ProductNo = rawBarcode;
						mp.BarcodeValue = rawBarcode;
					}

					string formType = "";
					// Confirmation dialog doubles as the lookup, so "No" is handled the same as an
					// unknown barcode.
					if ( !await IsBarcodeValid( rawBarcode ) )
					{
						if (_allowBackorder)
                        {
                            // Only the first matching category rule decides the form; with no rule
                            // the scan is treated as a plain product.
                            AssetCatRules cat = database.GetProductAssetCatRule( rawBarcode ).FirstOrDefault();

							if ( cat != null )
								formType = cat.FormType;
							else
								formType = "None";

							switch ( formType )
							{
								case "None":
								default:
									SelectedProduct = mp;
									BackorderDetail();
									break;
								case "Asset":
									await NewSlashAsset();
									break;
							}
							
							return;
						}
						else
						{
							await ScanFailed( AppResources.OrderPage_ScannedPackageNotFound, rawBarcode );

							return;
						}
					}
					else
					{
						AssetCatRules cat = database.GetProductAssetCatRule( rawBarcode ).FirstOrDefault();
						if ( cat != null )
							formType = cat.FormType;
						else
							formType = "None";
					}
					IEnumerable<string> registerNames = mp.Drops.Select( d => d.DropDescription );

					// A null form type from the rule falls back to the plain-product path.
					switch (formType ?? "None")
                    {
						case "None":
						default:
							// Cancelling the sheet returns the cancel text, which matches no drop,
							// so a null register is passed on.
							string retVal = await SelectRegister(registerNames);
							RegisterInfo register = mp.Drops.FirstOrDefault(r => r.DropDescription == retVal);
							await CheckRegisterStatus(register, null);
							await UpdateModifiedAt();

							// Kept only while a recording is running, so the meter display stays
							// tied to it.
							if ( !_isRecording )
							{
								ScannedMeterProduct = null;
							}

							break;
						case "Asset":
							if (await CheckForm(RefIdParser.TryParseAssetTypeCode(rawBarcode) ?? rawBarcode) == true)
							{
								// The busy flag is set only after navigation succeeds, so a failed
								// navigation lets the next scan retry the form.
								if (!_isMobileFormBusy)
								{
									var props = new Prism.Navigation.NavigationParameters()
										.AddParameter<List<RegisterInfo>>("RegisterInfo", mp.Drops)
										.AddParameter("OrderNo", _order.OrderNo)
										.AddParameter("NormUnit", mp.NormUnit)
										.AddParameter("ProductNo", mp.ProductNo);

									var navResult = await navigationService.NavigateAsync(nameof(solneRenMauiPOD.Pages.AssetForm), props);

									if (navResult.Success == true)
									{
										_isMobileFormBusy = true;
									}
								}
							}
							else
							{
								//indicate that the form is loading r there was some other error
								await userDialogs.AlertAsync(AppResources.Global_MobileFormsLoadFormError, AppResources.Global_Attention, AppResources.Global_OK);
							}

							break;
						case "Purchase":
                            break;
						case "Location":
							//save off scanned barcode so it can be used when they get back from capturing issued or returned equipment
							solneRenMauiPOD.Pages.LocationForm.LocationBarcode = rawBarcode;
							await NewSlashAsset();
							break;
					}
				}
			}
			catch ( Exception error )
			{
				// Context is built inside the handler; a null barcode here would itself throw from
				// Length.
				errorHelper.HandleError( error, AppConstants.g_NON_FATAL, $"Scanned {rawBarcode} Type:{prodManager.GetProductTypeInt( rawBarcode )} Length: {rawBarcode.Length} ProductType: {prodManager.GetProductType( CurBarcode )} curBarcode: {CurBarcode}" );
			}
		}

		async Task<ObservableCollection<RegisterInfo>> GetRegisters()
		{
			try
			{
				ObservableCollection<RegisterInfo> meterRegisters = await meterHelpers.LoadRegistersAsync( true );
				return meterRegisters;
			}
			catch ( Exception error )
			{
				logger.LogHandledException( error );
				// Errors are logged and reported as null, so callers must check for null rather
				// than catch.
				return null;
			}
		}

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
			var result = await userDialogs.ActionSheetAsync( pickerTitle, cancelButtonText, destructiveButtonText, null, buttonDescriptions.ToArray() );
			return result;
		}

		/// <summary>
		/// This is called after a slash barcode has been scanned. A slash barcode indicates a drop must be selected for the product
		/// to determine which register that the product flows through.  An example of a slash barcode is 7040/11V/13 where 11V is the
		/// drop description and also happens to be the Prime Register.  If the register has a product running through it (register status would be 2)
		/// then we can't connect and the Order/Status is updated showing "Awaiting" vs "On Route" or "Completed", etc...
		/// </summary>
		/// <returns> Returns bool indicating if the process should continue or if it should abort</returns>
		public async Task<bool> CheckRegisterStatus( RegisterInfo register, OrderDetail detail, bool isRecovery = false, double? presetAmount = null )
		{
			OrderHelper orderHelper = new();

			// A null result means no meter connection or unreadable register data.
			RegisterInfo cRegister = ConvertToMeterServiceRegister( register, SelectedProduct.ProductNo );
			if ( cRegister == null )
			{
				// We're not connected to the meter or there was a problem reading register data
				if ( AllowLocalEntry )
				{
					// With local entry allowed the drop is recorded with zero so the user can
					// enter the amount by hand.
					await orderHelper.DropComplete(0, detail, register, isRecovery, OrderStatuses.MODIFIED, presetAmount, "CheckRegisterStatus_NoCheck");
				}
				else
				{
					await userDialogs.AlertAsync(AppResources.Global_MeterConnectionLostText + 
						                         "\n" +
						                         AppResources.Global_MeterConnectionError_DevicePoorConnectivityRecommendation + 
						                         "\n" + 
						                         AppResources.Global_MeterConnectionReconnectRecommendation,
						                         AppResources.Global_Attention, AppResources.Global_OK);
				}

				return true;
			}
			else if ( cRegister.Status == 2 )
			{
				// Attempt to reconnect
				bool isConnected = ( await meterHelpers.Connect() ).IsConnected;

				// Query the register once more after reconnecting
				cRegister = ConvertToMeterServiceRegister( ( await meterHelpers.GetRegistersAsync() )
					.Where( r => r.DropDescription == cRegister.DropDescription ).FirstOrDefault(), SelectedProduct.ProductNo );

				// Any of no connection, no matching register or a failed update counts as a meter
				// problem.
				if ( !isConnected || cRegister == null || !meterHelpers.UpdateRegister( cRegister ) )
				{
					// There was a problem reading/updating register data
					if ( AllowLocalEntry )
					{
						register.CurrentProduct = await meterHelpers.GetLastProductThroughRegister((int)register.RegisterNumber);
						SelectedRegister = register;
						await orderHelper.DropComplete(0, detail, register, isRecovery, OrderStatuses.MODIFIED, presetAmount, "CheckRegisterStatus_MeterProblem");
					}
					else
					{
						// We're not connected to the meter, notify user (we can't go local entry)
						await userDialogs.AlertAsync(AppResources.Global_MeterConnectionLostText + 
													 "\n" + 
													 AppResources.Global_MeterConnectionError_DevicePoorConnectivityRecommendation +
													 "\n" +
													 AppResources.Global_MeterConnectionReconnectRecommendation,
													 AppResources.Global_Attention, AppResources.Global_OK);
					}

					return true;
				}

				// Even a successful reconnect stops here; the drop is not recorded on this pass.
				return true;
			}

			SelectedRegister = register;
			await orderHelper.DropComplete(0, detail, register, isRecovery, OrderStatuses.MODIFIED, presetAmount: presetAmount, "CheckRegisterStatus_end");

			return false;
		}

		public async Task<bool> ConnectToMeters()
		{
			MeterResult result = await meterHelpers.Connect();
			return result.IsConnected;
		}

		async Task OnOrderDetailUpdated( OrderDetail orderDetail )
		{
		}

		/// <summary>
		/// Dispose of the ViewModel
		/// </summary>
		public override void Dispose()
		{
			// Every subscription token is released so the aggregator no longer calls back into a
			// disposed view model.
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
			// Bulk flag is set on the detail before resolution so the built view model sees the
			// right type.
			input.IsBulk = database.IsBulkItem( input.Uom );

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

			// Editing is allowed only while the order is still new.
			returnValue.CanEdit = Order.Status == OrderStatuses.NEW;
			returnValue.IsDeliveryComplete = _order.Status == OrderStatuses.COMPLETED;
			returnValue.StatusColor = colorGenerator.GetStatusColorForOrderDetail( input );

			return returnValue;
		}

		private void UpdateRegisterCurrentProduct( RegisterInfo r )
		{
			// Blocks on the async lookup by reading Result; calling this on the UI thread can
			// stall it until the meter answers.
			r.CurrentProduct = meterHelpers.GetLastProductThroughRegister( (int)r.RegisterNumber ).Result;
		}

		private void RaiseStartButtonClicked() => StartButtonClicked?.Invoke( this, EventArgs.Empty );

		private async void StartOrder() => await OnStartOrderCommand();

		private async void CompleteOrderWhileBusy()
		{
			IsBusy = true;
			// Busy is set before completing so CanCompleteOrder turns false and the command cannot
			// run twice.
			_isCompleting = true;
			await CompleteOrder();
		}

		private bool CanCompleteOrder() => CanComplete && !IsBusy;

		private async void LaunchMap() => await LaunchMapCommandHandler();

		private async void LaunchPhone() => await OpenPhoneCaller();

		private bool CanLaunchPhone() => HasPhone;

		private async void AddPhoto() => await AddCustomerPhotos();

		/// <summary>
		/// With no order loaded the order is treated as complete.
		/// </summary>
		private bool IsOrderIncomplete() => !( Order?.IsComplete ?? true );

		private bool CanTakePhoto() => CanUseCamera;

		/// <summary>
		/// This should fix this problem: https://stackoverflow.com/questions/57252261/system-argumentnullexception-make-sure-the-input-image-is-not-null/57276351#57276351
		/// </summary>
		bool FilterStopPhoto( EntityPhoto p ) => p.EntityRefId == Order.OrderRefId;
	}
}
