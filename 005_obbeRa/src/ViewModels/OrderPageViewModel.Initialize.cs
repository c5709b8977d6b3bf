/*
 * Sets up the order page's view model from Prism navigation parameters, and provides the map pin,
 * phone dialer and customer photo actions. On a new navigation it may show the order's special
 * instructions and decides whether the driver can add assets. On a back navigation it reacts to
 * whichever result the returning page supplied. These include an added product, a scanned barcode,
 * a split substitution, a reloaded order or a photo outcome. Unless the substitution branch ran,
 * it then recalculates order details through RefreshDetailInfo. Any failure reports the error,
 * alerts the driver and resets navigation to the stop list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using obbeRa.Locator.Extensions;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Xamarin.Forms.Maps;
using MeterService.Models;
using Syncfusion.ListView.XForms;
using obbeRa.Extensions;
using Xamarin.Essentials;
using obbeRa.Views;
using Humanizer;
using MvvmHelpers.Commands;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Prism;
using Prism.Services;
using Xamarin.Forms;
using obbeRa.Models;
using MeterService;
using System.Linq.Expressions;
using Xamarin.CommunityToolkit.ObjectModel;
using obbeRa.Models.DTO;
using obbeRa.Resources;

namespace obbeRa.ViewModels
{
	public partial class OrderPageViewModel : ViewModelBase
	{
		public async void Initialize(INavigationParameters parameters)
		{
			// The base initialization runs outside the try, so its failures skip the error report
			// and the stop-list fallback below.
			await base.InitializeAsync(parameters);

			try
			{
				_safeToScan = true;
				var navigationMode = parameters.GetNavigationMode();
				var checkComplete = false;
				var recalcOrder = true;
				if (navigationMode == NavigationMode.New)
				{
					if (parameters.TryGetValue<Boolean>("showInstructions", out Boolean showInstructions))
					{
						if (showInstructions)
						{
							if (parameters.TryGetValue<Order>("order", out Order order))
							{
								userDialogs.HideLoading();
								// Replaces "<br>" tags in any letter case with line breaks,
								// because the alert shows plain text.
								userPrompts.Alert(order.Instructions.Replace("<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase),
									AppResources.Global_SpecialInstructionsAlertTitle);
							}
						}
					}
					if (Order != null)
					{
						_canAddAssets = podHelpers.CanDriverAddAssets(_order.CustomerRefId);
					}
				}
				else if (navigationMode == NavigationMode.Back)
				{
					if (parameters.TryGetValue<ProductDTO>("newItem", out ProductDTO newItem))
					{
						await AddProductCommandExecute(newItem);
					}
					else if (parameters.TryGetValue<string>("barcode", out string barcode))
					{
						ShowPfdAssetPicker = true;
						PfdAssetBarcode = barcode;
					}
					else if (parameters.TryGetValue<Inventory>("substituteInventory", out Inventory substituteInventory))
					{
						// This branch does its own split and re-tap, so the shared
						// RefreshDetailInfo call at the end is skipped.
						recalcOrder = false;
						Order = database.GetOrder((Guid)parameters["orderId"]);

						if (parameters.TryGetValue<Guid>("detailRefId", out Guid detailRefId))
						{
							if (parameters.TryGetValue<string>("compartment", out string compartment))
							{
								_compartment = compartment;
							}
							if (parameters.TryGetValue<RegisterInfo>("register", out RegisterInfo register))
							{
								_selectedRegister = register;
							}

							// Single throws if zero or several details match. The catch below then
							// alerts the driver and returns to the stop list.
							var detail = Order.OrderDetails.Single(d => d.DetailRefId == detailRefId);
							await PerformSplitSubstitution(detail, substituteInventory);

							_itemId = detail.ResolvedItemId;
							_itemSubgroupName = detail.ResolvedItemSubGroup;
							if (_selectedOrderDetail?.Detail is not null)
							{
								await TapActionAsync(_selectedOrderDetail.Detail, false, false);
							}
						}
					}
					else if (parameters.ContainsKey("orderId"))
					{
						Order = database.GetOrder((Guid)parameters["orderId"]);
						// Reloading the order checks completion by default, unless the caller
						// passes an explicit "checkComplete" value.
						checkComplete = true;

						if (parameters.TryGetValue<bool>("checkComplete", out bool checkCompleteParam))
						{
							checkComplete = checkCompleteParam;
						}
					}
					else if (parameters.ContainsKey("fromPhoto"))
					{
						if (parameters.ContainsKey("hasPhoto"))
						{
							// Records that the order now has a photo by inserting one EntityPhoto
							// keyed to the order's ref id and number.
							database.BulkInsert(new List<EntityPhoto>()
							{
								new EntityPhoto()
								{
									EntityRefId = Order.OrderRefId,
									EntityId = Order.OrderNo
								}
							}, false);

							if (_isCompleting)
							{
								await CompleteOrder();
								// Returns before the refresh and before IsBusy is cleared. The
								// finally block still re-enables item selection.
								return;
							}
						}
						else
						{
							// The photo page came back without a photo, so any completion in
							// progress is abandoned.
							_isCompleting = false;
						}
					}
					else
					{
						// Recovery mode depends only on whether the key is present, not on its
						// value.
						_isRecovery = parameters.ContainsKey("recovery");
					}
				}

				if (Order != null && recalcOrder)
				{
					await RefreshDetailInfo(checkComplete);
				}

				IsBusy = false;
			}
			catch (Exception ex)
			{
				userDialogs.HideLoading();
				instrumentation.ReportError(ex, $"Error loading details for order '{_order?.OrderNo}'", BuildErrorContext(), parentRefId: _order?.OrderRefId, "Order");
				await userPrompts.AlertAsync(AppResources.OrderPage_ProblemOpeningOrder, AppResources.Global_NavigationErrorTitle);
				await navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage");
			}
			finally
			{
				// Runs on every exit, including the early return and the error path.
				_canSelectItem = true;
			}
		}

		async Task CreateMapPinList()
		{
			var pinList = new ObservableCollection<ILocationViewModel>();
			// Missing coordinates become 0. Stored coordinates are used only when IsEmpty reports
			// false; otherwise the address is geocoded.
			var position = new Position(_order.CustomerLatitude ?? 0, _order.CustomerLongitude ?? 0);

			if (!position.IsEmpty())
			{
				pinList.Add(new OrderMapViewModel(_order));
			}
			else
			{
				var geoCoder = new Geocoder();

				// Makes at most two geocoding attempts. A call that returns, even with no results,
				// ends the loop. Only a thrown exception leads to the second try.
				for (var i = 0; i < 2; i++)
				{
					try
					{
						var result = (await geoCoder.GetPositionsForAddressAsync(_order.AddressForGeocoding)).ToList();

						if (result.Count > 0)
						{
							pinList.Add(new OrderMapViewModel(_order, result[0]));
						}
						break;
					}
					catch
					{
					}
				}
			}
			// Assigns a fresh collection in one step. If geocoding finds nothing, the map gets an
			// empty list.
			MapPinList = pinList;
		}

		private async Task OpenPhoneCaller()
		{
			try
			{
				// The catches map a null number, an unsupported device and any other failure to
				// three different alerts.
				PhoneDialer.Open(_order.Phone);
			}
			catch (ArgumentNullException)
			{
				await userPrompts.AlertAsync(AppResources.OrderPage_NoCustomerPhoneNumberAlertText, AppResources.Global_NoPhoneNumberAlertTitle);
			}
			catch (FeatureNotSupportedException)
			{
				await userPrompts.AlertAsync(AppResources.Global_PhoneNotEnabledAlertText, AppResources.Global_PhoneNotEnabledAlertText);
			}
			catch (Exception)
			{
				await userPrompts.AlertAsync(string.Format(AppResources.Global_InvalidPhoneAlertTextFormat, Order.Phone), AppResources.Global_CannotCallAlertTitle);
			}
		}

		public async Task AddCustomerPhotos()
		{
			var result = await navigationService.NavigateAsync(nameof(PhotoPage),
					new NavigationParameters()
					{
						{ "parentRefId", _order.OrderRefId },
						{ "parentType", Photo.PARENT_TYPE_ORDER },
						{ "parentNumber", _order.OrderNumberDisplay }
					}, useModalNavigation: true);
			// On failure, the alert shows the navigation exception's message inside the generic
			// error text.
			if (!result.Success)
			{
				await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "add photo page", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
			}
		}
	}
}
