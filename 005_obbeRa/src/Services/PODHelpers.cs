/*
 * Provides the delivery app's shared helpers over the local delivery database, the remote API and
 * the settings store: it builds loads and load details from orders or trip items, reads
 * per-customer, per-asset and per-user preference switches, validates scanned customer assets
 * against product compatibility, and keeps compartment and BOL inventory balances in step. Most
 * preference helpers read a global preference and then let a tag on a customer, asset, truck or
 * user override it. Outbound notifications are serialized into a message-queue row only when the
 * prepared message carries an auth token. Inventory reports and snapshots build on the unstarted
 * order and load details grouped by item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.Exceptions;
using obbeRa.Models.Printing;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MoreLinq;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using StringExtensions = obbeRa.Components.Extensions.StringExtensions;
using System.Globalization;
using Prism.Events;
using obbeRa.Services.Interfaces.Orders;

namespace obbeRa.Services {
	/// <summary>
	/// Holds no trip state of its own beyond three lazily filled lookup lists; every other answer
	/// is read from the injected database, API or settings on each call.
	/// </summary>
	public class PODHelpers : IPODHelpers {
		readonly IDeliveryDb					database;
		readonly ISolneRenAPI						api;
		readonly IInstrumentation				instrumentation;
		readonly IAppSettings					appSettings;
		readonly IOrderValidator				orderValidator;
		readonly IGpsManager					gpsManager;
		readonly IEventAggregator				eventAggregator;
		
		/// <summary>
		/// Item groups counted as fuel, loaded from a pipe-separated preference on the first call
		/// while the list is empty; if that preference yields no entries it is read again on every
		/// call.
		/// </summary>
		List<string>	_fuelItemGroups		= new List<string>();
		/// <summary>
		/// Pump-from-drum units of measure, lower-cased when loaded; matching is case-insensitive
		/// anyway, so the lower-casing does not change results.
		/// </summary>
		List<string>	_pfdUoms			= new List<string>();
		/// <summary>
		/// Item groups allowed to gravity drop, filled on first use the same way as the fuel group
		/// list.
		/// </summary>
		List<string>	_gravityDropItemGroups = new List<string>();

		public PODHelpers(IDeliveryDb database, ISolneRenAPI api, IInstrumentation instrumentation, IAppSettings appSettings, IOrderValidator orderValidator, IGpsManager gpsManager, IEventAggregator eventAggregator) {
			this.orderValidator		= orderValidator;
			this.gpsManager			= gpsManager;
			this.eventAggregator	= eventAggregator;
			this.appSettings		= appSettings;
			this.instrumentation	= instrumentation;
			this.database			= database;
			this.api				= api;
		}

		/// <summary>
		/// Uses the trip currently stored in the database; callers that already hold a trip should
		/// use the two-argument overload to avoid the extra read.
		/// </summary>
		public Load BuildLoadForOrders(IEnumerable<Order> orders) {
			return BuildLoadForOrders(orders, database.GetTrip());
		}

		public Load BuildLoadForOrders(IEnumerable<Order> orders, Trip trip) {
			// The ticket id is a minute-resolution local timestamp joined to the vehicle code by
			// an underscore, so two loads built for one vehicle within the same minute get the
			// same ticket id.
			var ticketId = $"{DateTime.Now:yyyyMMddHHmm}_{trip.VehicleCode}";

			Load l = null;
			if (orders.Any()) {
				// The load's window is anchored on the earliest order ETA: an earliest ETA of
				// 10:00 gives Eta 09:00 and Etd 10:30. Orders with no ETA are ignored by Min; if
				// none has one, the current time is used.
				var nextOrderEtd	= orders.Min(o => o.Eta);
				l = new Load {
					LoadRefId			= Guid.NewGuid(),
					TicketId			= ticketId,
					LoadDateTime		= DateTime.Now,
					TripRefId			= trip.TripRefId,
					Eta					= (nextOrderEtd ?? DateTime.Now).AddMinutes(-60),
					Etd					= (nextOrderEtd ?? DateTime.Now).AddMinutes(30),
					CreatedOnDevice		= true
				};

				// Quantities are summed per item across all the orders before the detail rows are
				// built, so each product appears once on the load.
				var pods				= GetProductsOnOrders(orders);
				l.LoadDetails.AddRange(BuildLoadDetailListForItems(pods, l.LoadRefId));
			}

			if (l != null) {
				l.ChangeStamp			= DateTime.UtcNow;
				// A load with no detail rows, for example when every product is a service item, is
				// discarded and null is returned, the same as for an empty order list.
				if (l.LoadDetails.Count == 0) {
					l					= null;
				}
			}
			return l;
		}

		//*****************************************************************************
		public Load BuildLoadForProducts(IEnumerable<TripItem> tripItems, Trip trip = null) {
			// When no trip is passed, the stored trip is used if one exists; the trip's vehicle
			// code and ref id are needed for the ticket id and load.
			if (trip == null && database.HasTrip()) {
				trip				= database.GetTrip();
			}
			var ticketId		= $"{DateTime.Now:yyyyMMddHHmm}_{trip.VehicleCode}";

			Load l = null;
			if (tripItems.Any()) {
				var tripOrders  = trip.Orders;
				// Falls back to all stored orders when the trip object carries no orders.
				if (!tripOrders.Any()) {
					tripOrders  = database.GetOrders();
				}
				// Only orders that have not started set the window here, unlike the order-based
				// overload, which uses every order passed in.
				var nextOrderEtd    = tripOrders.Where(o => o.Status == OrderStatuses.NotStarted).Min(o => o.Eta);

				l = new Load {
					LoadRefId			= Guid.NewGuid(),
					TicketId			= ticketId,
					LoadDateTime		= DateTime.Now,
					TripRefId			= trip.TripRefId,
					Eta					= (nextOrderEtd??DateTime.Now).AddMinutes(-60),
					Etd					= (nextOrderEtd??DateTime.Now).AddMinutes(30),
					CreatedOnDevice		= true
				};
				l.LoadDetails.AddRange(BuildLoadDetailListForItems(tripItems, l.LoadRefId));
			}

			if (l != null) {
				l.ChangeStamp			= DateTime.UtcNow;
				if (l.LoadDetails.Count == 0) {
					l					= null;
				}
			}
			return l;
		}

		//*****************************************************************************
		public List<LoadDetail> BuildLoadDetailListForItems(IEnumerable<TripItem> tripProducts, Guid loadRefId) {
			// Builds one detail row per non-service trip item; nothing is merged, so duplicate
			// items in the input produce duplicate rows.
			var loadDetails = new List<LoadDetail>();
			// Caches the bulk test per unit of measure so the database is asked once per distinct
			// UOM.
			var itemStatus  = new Dictionary<string, bool>();
			foreach (var p in tripProducts) {
				if (!database.IsServiceItem(p.itemGroup)) {
					if (!itemStatus.TryGetValue(p.uom, out bool isBulk)) {
						isBulk      = database.IsBulkItem(p.uom);
						itemStatus.Add(p.uom, isBulk);
					}
					// Bulk items load by quantity and packaged items by piece count: an item with
					// qty 500 and pcs 10 loads 500 if its UOM is bulk, otherwise 10.
					var qty         = isBulk ? p.qty : p.pcs;
					loadDetails.Add(new LoadDetail {
						DetailRefId			= Guid.NewGuid(),
						LoadRefId   		= loadRefId,
						ItemRefId   		= p.refId,
						ItemId      		= p.productCode,
						ItemDesc    		= p.name,
						Uom         		= p.uom,
						PcsToQtyMultiplier	= p.mult,
						QtyToLoad   		= qty,
					});
				}
			}
			return loadDetails;
		}

		//*****************************************************************************
		public IEnumerable<TripItem> GetProductsOnOrders(IEnumerable<Order> orders) {
			var orderDetails            = new List<OrderDetail>();
			foreach(var order in orders) {
				// Keeps a detail line unless both its ordered quantity and ordered pieces are
				// negative, so zero-quantity lines are still counted.
				orderDetails.AddRange(order.OrderDetails.Where(d => d.OrderQty >= 0 || d.OrderPieces >= 0));
			}
			// Groups lines by item; name, code, group, UOM and multiplier come from the first line
			// of each group, while quantity and pieces are summed, e.g. lines of 200 and 300 give
			// qty 500.
			return orderDetails.GroupBy(d => d.ItemRefId).Select(tripItems => new TripItem {
				refId					= tripItems.Key,
				name					= tripItems.First().ItemDesc,
				productCode				= tripItems.First().ItemID,
				itemGroup				= tripItems.First().ItemGroupName,
				uom						= tripItems.First().Uom,
				mult					= tripItems.First().PcsToQtyMultiplier,
				qty						= tripItems.Sum(i => i.OrderQty),
				pcs						= tripItems.Sum(i => i.OrderPieces),
			});
		}

		//*****************************************************************************
		public IEnumerable<ProductDTO> GetProductsOnOrders() {
			// Reads every stored order with its details rather than a passed list, and filters out
			// service item groups after grouping.
			var orders                  = database.GetOrdersWithDetails();
			var orderDetails            = new List<OrderDetail>();
			foreach(var order in orders) {
				orderDetails.AddRange(order.OrderDetails.Where(d => d.OrderQty >= 0 || d.OrderPieces >= 0));
			}
			// Unlike the TripItem overload, no quantities are summed here; only the descriptive
			// fields of the first line per item are kept.
			return orderDetails.GroupBy(d => d.ItemRefId).Select(tripItems => new ProductDTO {
				ItemRefId				= tripItems.Key,
				Description				= tripItems.First().ItemDesc,
				ItemId					= tripItems.First().ItemID,
				ItemGroupName			= tripItems.First().ItemGroupName,
				ItemSubGroupName		= tripItems.First().ItemSubGroupName,
				Uom						= tripItems.First().Uom,
				PcsToQtyMultiplier		= Convert.ToDecimal(tripItems.First().PcsToQtyMultiplier)
			}).Where(p => !IsServiceItem(p.ItemGroupName));
		}

		//*****************************************************************************
		public IEnumerable<ProductDTO> GetProductsOnTruck() {
			// Only items with positive quantity on hand are listed; a multiplier of 1 is used when
			// the item record cannot be found.
			var inventory               = database.GetCurrentInventory().Where(i => i.QtyOH > 0).ToList();
			return inventory.ConvertAll(i => {
				var item                = database.GetItem(i.ItemRefID);
				return new ProductDTO {
					ItemRefId           = i.ItemRefID,
					Description         = i.ItemDescription,
					ItemId              = i.ItemID,
					ItemGroupName       = i.ItemGroup,
					ItemSubGroupName	= i.ItemSubGroup,
					Uom                 = i.Uom,
					PcsToQtyMultiplier  = item?.PcsToQtyMultiplier ?? 1
				};
			});
		}

		//*****************************************************************************
		public IEnumerable<ProductDTO> GetProductsOnLoads() {
			// Flattens the details of all stored loads and keeps one entry per item; group and
			// sub-group names are not filled in here.
			return database.GetLoadsWithDetails().SelectMany(l => l.LoadDetails)
				.GroupBy(d => d.ItemRefId).Select(tripItems => new ProductDTO {
					ItemRefId				= tripItems.Key,
					Description				= tripItems.First().ItemDesc,
					ItemId					= tripItems.First().ItemId,
					Uom						= tripItems.First().Uom,
					PcsToQtyMultiplier		= Convert.ToDecimal(tripItems.First().PcsToQtyMultiplier)
				});
		}

		//*****************************************************************************
		public IEnumerable<CustomerDTO> GetCustomersOnOrders() {
			// Produces one customer per order and then removes repeats with
			// CustomerDTOEqualityComparer; a missing latitude or longitude becomes 0.
			return database.GetOrders().ConvertAll(o => new CustomerDTO {
				CustomerRefId		= o.CustomerRefId,
				Name				= o.CustName,
				AccountNumber		= o.CustAccountNo,
				Address				= o.Addr1,
				City				= o.City,
				State				= o.State,
				Zip					= o.Zip,
				GeoLocation			= new PositionDTO {
					Latitude			= o.CustomerLatitude.GetValueOrDefault(),
					Longitude			= o.CustomerLongitude.GetValueOrDefault(),
				},
				IsLocal				= true,
				CreditHold			= o.IsRequiredCod,
			}).Distinct(new CustomerDTOEqualityComparer());
		}

		/// <summary>
		/// IsStickReadingRequiredForTankAssets
		/// </summary>
		/// <returns>whether a stick reading is required for the tank assets of the customer.</returns>
		/// <param name="customerRefId">Customer reference identifier.</param>
		public TriStateSettingsPreferences IsStickReadingRequiredForTankAssets(Guid customerRefId) {
			// Starts from Maybe; a stored preference outside the enum's defined values leaves
			// Maybe in place.
			TriStateSettingsPreferences result = TriStateSettingsPreferences.Maybe;
			var value = database.GetPreferenceValue<int>(
				AppConstants.g_REQUIRE_STICK_READING_FOR_TANK_PREFERENCE_KEY,
				TriStateSettingsPreferences.Maybe.GetHashCode()
			);
			if (Enum.IsDefined(typeof(TriStateSettingsPreferences), value)) {
				result = (TriStateSettingsPreferences) value;
			}
			// A customer tag, when present, replaces the preference with a plain Yes or No, so
			// Maybe is possible only when no tag applies.
			var optStatus = database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_REQUIRE_STICK_READING_FOR_TANK_TAG);
			if (optStatus.Item1) {
				result = optStatus.Item2 ? TriStateSettingsPreferences.Yes : TriStateSettingsPreferences.No;
			}
			return result;
		}

		/// <summary>
		/// The geofence preference; a customer's tag (opt in or out) overrides it.
		/// </summary>
		public TriStateSettingsPreferences ShouldTestGeoFence(Guid? customerRefId = null) {
			// Without a customer id only the global preference applies; with one, a present tag
			// forces Always or Never.
			var result = GetTriStatePreference(AppConstants.g_ENFORCE_GEOFENCE_FOR_DELIVERY_PREFERENCE_KEY, AppConstants.g_ENFORCE_GEOFENCE_DEFAULT_VALUE);
			if (customerRefId.HasValue) {
				var optStatus = database.DoesObjectOptInOrOut(customerRefId.Value, AppConstants.g_ENFORCE_GEOFENCE_FOR_DELIVERY_TAG);
				if (optStatus.Item1) {
					result = optStatus.Item2 ? TriStateSettingsPreferences.Always : TriStateSettingsPreferences.Never;
				}
			}
			return result;
		}

		/// <summary>
		/// The user id is not consulted; only the global preference decides.
		/// </summary>
		public TriStateSettingsPreferences ManualDeliveryAuthIsRequired(Guid? userRefId) {
			return GetTriStatePreference(AppConstants.g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_DEFAULT_VALUE);
		}

		public TriStateSettingsPreferences OutOfRouteAuthIsRequired(Guid? userRefId) {
			return GetTriStatePreference(AppConstants.g_REQUIRE_AUTH_FOR_OUT_OF_ROUTE_PREFERENCE_KEY, AppConstants.g_REQUIRE_AUTH_FOR_OUT_OF_ROUTE_DEFAULT_VALUE);
		}

		/// <summary>
		/// A stored value outside the enum reads as the default.
		/// </summary>
		TriStateSettingsPreferences GetTriStatePreference(string key, TriStateSettingsPreferences defaultValue) {
			// The preference is stored as an int; for example, if a stored 7 is not a defined
			// member, the default passed in is returned.
			var value = database.GetPreferenceValue<int>(key, (int)defaultValue);
			return Enum.IsDefined(typeof(TriStateSettingsPreferences), value) ? (TriStateSettingsPreferences)value : defaultValue;
		}

		/// <summary>
		/// AreAssetReadingsRequired
		/// </summary>
		/// <returns><c>true</c>, if asset readings are required, <c>false</c> otherwise.</returns>
		/// <param name="customerRefId">Customer reference identifier.</param>
		public bool AreAssetReadingsRequired(Guid customerRefId) {
			// Global switch first, then a customer tag overrides it in either direction when the
			// customer carries it.
			bool isAssetReadingsRequired	= database.GetPreferenceValue<bool>(AppConstants.g_ASSET_READING_REQUIRED_TAG, false);
			var optStatus					= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_ASSET_READING_REQUIRED_TAG);
			if (optStatus.Item1) {
				isAssetReadingsRequired		= optStatus.Item2;
			}
			return isAssetReadingsRequired;
		}

		/**
		 * ShouldPrintUndeliveredAssetsOnReceipt
		 * 
		 * @return true if list of assets not delivered should be printed on receipts
		 */
		public bool ShouldPrintUndeliveredAssetsOnReceipt(Guid customerRefId) {
			bool shouldPrintUndeliveredAssets	= database.GetPreferenceValue<bool>(AppConstants.g_PRINT_UNDELIVERED_ASSETS_PREFERENCE_KEY, AppConstants.g_PRINT_UNDELIVERED_ASSETS_DEFAULT_VALUE);
			// The same key is used both as the preference name and as the tag name looked up on
			// the customer.
			var optStatus						= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_PRINT_UNDELIVERED_ASSETS_PREFERENCE_KEY);
			if (optStatus.Item1) {
				shouldPrintUndeliveredAssets	= optStatus.Item2;
			}
			return shouldPrintUndeliveredAssets;
		}

		/**
		 * IsBOLRequired
		 *
		 * @param assetRefId		as a Guid
		 * @param itemGroup			item group string
		 * @return true if bol will be mandatory for the OrderDetail row with the specified AssetRefId and ItemGroup
		 */
		public bool IsBOLRequired(Guid assetRefId, string itemGroup = null) {
			// The result is an OR of three sources: the preference or its asset override, the
			// asset's transport status, and membership of the item group in the BOL-required group
			// list.
			bool boLRequired				= database.GetPreferenceValue<bool>(AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY, AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_DEFAULT_VALUE);
			var optStatus					= database.DoesObjectOptInOrOut(assetRefId, AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY);

			// Query for asset is-transport
			var orgAsset					= database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == assetRefId);
			// Both the asset row and its TRANSPORT tag are read up front; the tag only matters
			// when the asset row has no IsTransport value.
			var transportCheck				= database.DoesObjectOptInOrOut(assetRefId, "TRANSPORT");

			if (optStatus.Item1) {
				// An asset tag can switch off the preference, but not the transport or item group
				// checks applied after it.
				boLRequired				= optStatus.Item2;
			}

			// IsTransport on the asset wins when set; otherwise a present TRANSPORT tag decides,
			// and with neither the asset is not treated as transport.
			var isTransport				= orgAsset?.IsTransport ?? (transportCheck.Item1
											? transportCheck.Item2
											: false);
			boLRequired					= boLRequired || isTransport;

			// Check item group
			if (!string.IsNullOrEmpty(itemGroup)) {
				var groups				= database.GetPreferenceValue<List<String>>(AppConstants.g_BOL_REQUIRED_FOR_GROUPS_PREFERENCE_KEY, null);
				if (groups != null && groups.Any()) {
					// Group names are compared case-insensitively under the current culture, so
					// "Diesel" matches "DIESEL".
					var bolRequiredForItem			= groups.Contains(itemGroup, StringComparer.Create(CultureInfo.CurrentCulture, true));
					boLRequired				= boLRequired || bolRequiredForItem;
				}
			}

			return boLRequired;
		}


		/**
		 * IsSignatureRequired
		 *
		 * @param customerRefID	the Guid value of the CustomerRefId
		 * @return true if the customer define requires signature for Fuel Sales orders
		 */
		public bool IsSignatureRequired(Guid customerRefID) {
			// Defaults to requiring a signature when the preference has never been stored.
			bool signatureRequired			= database.GetPreferenceValue<bool>(AppConstants.g_FUEL_SALES_REQUIRE_SIGNATURE_PREFERENCE_KEY, true);
			var optStatus					= database.DoesObjectOptInOrOut(customerRefID, AppConstants.g_FUEL_SALES_REQUIRE_SIGNATURE_PREFERENCE_KEY);
			if (optStatus.Item1) {
				signatureRequired			= optStatus.Item2;
			}
			return signatureRequired;
		}

		/**
		 * CanDriverAddItems
		 *
		 * @param userRefId	the Guid value of the UserRefId
		 * @return true if the customer defines that driver can add items
		 */
		public bool CanDriverAddItems(Guid? userRefId) {
			bool canDriverAdd				= database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_ITEM_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_ITEM_DEFAULT_VALUE);
			// With no user id only the global preference decides.
			if (userRefId.HasValue) {
				var optStatus				= database.DoesObjectOptInOrOut(userRefId.Value, AppConstants.g_ALLOW_NEW_ITEM_PREFERENCE_KEY);
				if (optStatus.Item1) {
					canDriverAdd			= optStatus.Item2;
				}
			}
			return canDriverAdd;
		}

		/**
		 * CanDriverAddAssets
		 *
		 * @param customerRefId	the Guid value of the CustomerRefId
		 * @return true if customer defines that driver can add assets
		 */
		public bool CanDriverAddAssets(Guid? customerRefId) {
			bool canDriverAdd				= database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_ASSET_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_ASSET_DEFAULT_VALUE);
			// With no customer id only the global preference decides.
			if (customerRefId.HasValue) {
				var optStatus				= database.DoesObjectOptInOrOut(customerRefId.Value, AppConstants.g_ALLOW_NEW_ASSET_PREFERENCE_KEY);
				if (optStatus.Item1) {
					canDriverAdd			= optStatus.Item2;
				}
			}
			return canDriverAdd;
		}

		/**
		 * CanDriverAddTransientAssets
		 *
		 * @param customerRefId	the Guid value of the CustomerRefId
		 * @return true if customer defines that driver can add transient assets
		 */
		public bool CanDriverAddTransientAssets(Guid customerRefId) {
			bool canDriverAdd				= database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_TRANSIENT_ASSETS_PREFERENCE_KEY, AppConstants.g_ALLOW_TRANSIENT_ASSETS_DEFAULT_VALUE);
			var optStatus					= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_ALLOW_TRANSIENT_ASSETS_PREFERENCE_KEY);
			if (optStatus.Item1) {
				canDriverAdd				= optStatus.Item2;
			}
			return canDriverAdd;
		}

		/**
		 * ShouldLoadByWeight
		 *
		 * @param assetRefId	the Guid value of the AssetRefId
		 * @return true if the asset should be loaded by weight
		 */
		public bool ShouldLoadByWeight(Guid assetRefId) {
			bool loadByWeight				= database.GetPreferenceValue<bool>(AppConstants.g_LOAD_BY_WEIGHT_PREFERENCE_KEY, false);
			// An empty asset id skips the asset override and returns the global value.
			if (assetRefId != Guid.Empty) {
				var optStatus				= database.DoesObjectOptInOrOut(assetRefId, AppConstants.g_LOAD_BY_WEIGHT_PREFERENCE_KEY);
				if (optStatus.Item1) {
					loadByWeight			= optStatus.Item2;
				}
			}
			return loadByWeight;
		}

		/**
		 * ShouldValidateCompartment
		 *
		 * @param assetRefId	the Guid value of the AssetRefId
		 * @return true if compartments must be validated for the asset
		 */
		public bool ShouldValidateCompartment(Guid assetRefId) {
			// Compartments become required if the preference or asset tag says so, if the asset
			// has any compartments defined, or if it is a transport asset.
			bool requireCompartments		= database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_COMPARTMENT_PREFERENCE_KEY, AppConstants.g_REQUIRE_COMPARTMENT_FOR_FLEET_FUELING_DEFAULT_VALUE);
			if (!assetRefId.Equals(Guid.Empty)) {
				var optStatus				= database.DoesObjectOptInOrOut(assetRefId, AppConstants.g_REQUIRE_COMPARTMENT_PREFERENCE_KEY);
				var orgAsset				= database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == assetRefId);
				var transportCheck			= database.DoesObjectOptInOrOut(assetRefId, "TRANSPORT");

				if (optStatus.Item1) {
					requireCompartments		= optStatus.Item2;
				}

				// Transport is resolved the same way as in IsBOLRequired: the asset flag, then the
				// TRANSPORT tag, then false.
				var isTransport				= orgAsset.IsTransport ?? (transportCheck.Item1
												? transportCheck.Item2
												: false);
				var hasCompartments			= orgAsset.Compartments.Any();

				requireCompartments			= requireCompartments || hasCompartments || isTransport;
			}
			return requireCompartments;
		}
		
		public bool ShouldWarnOnInsufficientInventory(Guid assetRefId) {
			// An empty asset id returns the global preference unchanged.
			bool warnOnInsufficientInventory	= database.GetPreferenceValue<bool>(AppConstants.g_WARN_ON_NOT_ENOUGH_PRODUCT_PREFERENCE_KEY, AppConstants.g_WARN_ON_NOT_ENOUGH_PRODUCT_DEFAULT_VALUE);
			if (!assetRefId.Equals(Guid.Empty)) {
				var optStatus					= database.DoesObjectOptInOrOut(assetRefId, AppConstants.g_WARN_ON_NOT_ENOUGH_PRODUCT_PREFERENCE_KEY);
				if (optStatus.Item1) {
					warnOnInsufficientInventory	= optStatus.Item2;
				}
			}
			return warnOnInsufficientInventory;
		}

		public bool ShouldBuildLoadDuringPretrip(Guid assetRefId) {
			// An empty asset id returns the global preference unchanged.
			bool autoLoad					    = database.GetPreferenceValue<bool>(AppConstants.g_AUTO_BUILD_LOAD_PREFERENCE_KEY, AppConstants.g_AUTO_BUILD_LOAD_DEFAULT_VALUE);
			if (!assetRefId.Equals(Guid.Empty)) {
				var optStatus				    = database.DoesObjectOptInOrOut(assetRefId, AppConstants.g_AUTO_BUILD_LOAD_PREFERENCE_KEY);
				if (optStatus.Item1) {
					autoLoad			        = optStatus.Item2;
				}
			}
			return autoLoad;
		}

		public bool ShouldShowPriceOnPOD(Guid customerRefId) {
			// Customer tag, when present, overrides the global preference.
			var isPrintPriceOnPOD	= database.GetPreferenceValue<bool>(AppConstants.g_SHOW_PRICING_ON_POD_PREFERENCE_KEY, AppConstants.g_SHOW_PRICING_ON_POD_DEFAULT_VALUE);
			var optStatus			= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_SHOW_PRICING_ON_POD_PREFERENCE_KEY);
			if (optStatus.Item1) {
				isPrintPriceOnPOD	= optStatus.Item2;
			}
			return isPrintPriceOnPOD;
		}

		public bool ShouldGroupAssetsByUnitNumber(Guid customerRefId) {
			// Customer tag, when present, overrides the global preference.
			var shouldGroupAssetsByUnitNumber	= database.GetPreferenceValue<bool>(AppConstants.g_GROUP_ASSETS_BY_UNIT_NUMBER_PREFERENCE_KEY, AppConstants.g_GROUP_ASSETS_BY_UNIT_NUMBER_DEFAULT_VALUE);
			var optStatus						= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_GROUP_ASSETS_BY_UNIT_NUMBER_PREFERENCE_KEY);
			if (optStatus.Item1) {
				shouldGroupAssetsByUnitNumber	= optStatus.Item2;
			}
			return shouldGroupAssetsByUnitNumber;
		}

		/// <summary>
		/// check if meter sale number should be captured
		/// </summary>
		/// <returns><c>true</c>, if the manual meter sale number should be captured, <c>false</c> otherwise.</returns>
		/// <param name="truckRefId">Truck reference identifier.</param>
		public bool ShouldGetManualMeterSaleNumber(Guid truckRefId) {
			// The override is looked up on the truck, not on the customer.
			bool isManualMeterSaleNumber	= database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_MANUAL_METER_SALE_NUMBER_PREFERENCE_KEY, false);
			var optStatus					= database.DoesObjectOptInOrOut(truckRefId, AppConstants.g_CAPTURE_MANUAL_METER_SALE_NUMBER_PREFERENCE_KEY);
			if (optStatus.Item1) {
				isManualMeterSaleNumber		= optStatus.Item2;
			}
			return isManualMeterSaleNumber;
		}

		///<summary>
		/// determines whether the driver needs to select a printer before printing a receipt 
		///<summary>
		/// <param name="truckRefId">Truck reference identifier.</param>
		public bool ShouldUseMeterTicketPrinter(Guid? truckRefId) {
			var isMeterUsedForPrinting		= database.GetPreferenceValue<bool>(AppConstants.g_USE_METER_TICKET_FOR_PRINTING_PREFERENCE_KEY, AppConstants.g_USE_METER_TICKET_FOR_PRINTING_DEFAULT_VALUE);
			// A null truck id returns the global preference unchanged.
			if (truckRefId != null) {
				var optStatus				= database.DoesObjectOptInOrOut(truckRefId.Value, AppConstants.g_USE_METER_TICKET_FOR_PRINTING_PREFERENCE_KEY);
				if (optStatus.Item1) {
					isMeterUsedForPrinting	= optStatus.Item2;
				}
			}
			return isMeterUsedForPrinting;
		}

		public bool ShouldCaptureOutOfRouteReason() {
			// Has no per-object override; only the global preference is read.
			var captureReason				= database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_OUT_OF_ROUTE_REASON_PREFERENCE_KEY, AppConstants.g_CAPTURE_OUT_OF_ROUTE_REASON_DEFAULT_VALUE);
			return captureReason;
		}

		///<summary>
		/// determines whether the driver needs to capture a reason no fill occurred 
		///<summary>
		/// <param name="customerRefId">Customer reference identifier.</param>
		public bool ShouldCaptureNoFillReason(Guid customerRefId) {
			// Customer tag, when present, overrides the global preference.
			bool shouldCaptureReason		= database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_NO_FILL_REASON_PREFERENCE_KEY, AppConstants.g_REQUIRE_NO_FILL_REASON_DEFAULT_VALUE);
			var optStatus					= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_REQUIRE_NO_FILL_REASON_PREFERENCE_KEY);
			if (optStatus.Item1) {
				shouldCaptureReason			= optStatus.Item2;
			}
			return shouldCaptureReason;
		}

	    ///<summary>
	    /// determines whether the driver is allowed to overfill the customer asset
	    ///<summary>
	    /// <param name="customerRefId">Customer reference identifier.</param>
	    public bool AllowAssetOverfill(Guid customerRefId) {
	        // The local variable name does not reflect it; the value returned is the overfill
	        // permission, preference first and then the customer tag.
	        bool shouldCaptureReason		= database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ASSET_OVERFILL_PREFERENCE_KEY, AppConstants.g_ALLOW_ASSET_OVERFILL_DEFAULT_VALUE);
	        var optStatus					= database.DoesObjectOptInOrOut(customerRefId, AppConstants.g_ALLOW_ASSET_OVERFILL_PREFERENCE_KEY);
	        if (optStatus.Item1) {
	            shouldCaptureReason			= optStatus.Item2;
	        }
	        return shouldCaptureReason;
	    }
		
		///<summary>
		///	BuildGeofence
		///<summary>
		/// <param name="latitude">latitude as double</param>
		/// <param name="longitude">longitude as double</param>
		/// <param name="radius">radius as int</param>
		public GeoFence BuildGeofence(double? latitude, double? longitude, int? radius) {
			// Returns null unless both coordinates are present and the radius is present and
			// non-zero; a negative radius still builds a fence.
			if ((latitude == null || longitude == null) || (radius == null || radius == 0)) {
				return null;
			}

			return new GeoFence {
				Latitude				= latitude.Value,
				Longitude				= longitude.Value,
				Radius					= radius.GetValueOrDefault()
			};
		}

		///<summary>
		/// GetBarcodeWithoutPrefix
		///<summary>
		/// <param name="barcode">barcode with or without prefix</param>
		public String GetBarcodeWithoutPrefix(string barcode) {
			// A null preference value is treated as an empty prefix, in which case the barcode is
			// returned untouched, including null.
			var prefix						= database.GetPreferenceValue<string>(AppConstants.g_ASSET_BARCODE_PREFIX_PREFERENCE_KEY, AppConstants.g_ASSET_BARCODE_PREFIX_DEFAULT_VALUE) ?? string.Empty;
			if (string.IsNullOrEmpty(prefix)) {
				return barcode;
			} else {
				// Removes every occurrence of the prefix, not only a leading one: prefix "AB"
				// turns "AB12AB3" into "123"; a null barcode becomes an empty string.
				return barcode?.Replace(prefix, "") ?? "";
			}
		}

		public async Task<Asset> GetCustomerAssetFromBarcode(string barcode, Guid customerRefId, string accountNumber, string assetGroupingKey, 
				string itemSubGroup, string itemId, Guid detailRefId, Asset asset = null) {
			try {
				// Sub-groups listed in this pipe-separated preference get item-level checks:
				// duplicate-product detection when the barcode is unknown, and a mismatch
				// exception when the product changes.
				var exemptedItemSubGroups	= new List<string>(database.GetPreferenceValue<string>(AppConstants.g_ITEM_LEVEL_VERIFICATION_SUB_GROUPS, string.Empty)
												.Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries));

				// When the caller already supplies the asset, the barcode lookup and server check
				// are skipped and validation starts from that asset.
				if (asset == null) {
					// Barcodes are matched case-insensitively against every local asset,
					// regardless of customer.
					var assets			= database.GetTable<Asset>(a => a.AssetBarcode.ToLower() == barcode.ToLower()).ToList();
					//		0 matches in local db => go to server
					if (!assets.Any()) {
						// For an unknown barcode on an exempt sub-group, another tank of this
						// customer in the same class that last received the same item is reported
						// as a possible duplicate before the server is asked.
						if (exemptedItemSubGroups.Contains(itemSubGroup)) {
							var transfers		= database.GetTable<Asset>(a => a.CustomerRefId == customerRefId &&
													a.AssetType.Equals("tank", StringComparison.OrdinalIgnoreCase) && a.AssetClass == itemSubGroup).ToList();
							if (transfers.Any(a => (a.LastDeliveredProductId ?? "") == itemId)) {
								var transfer	= transfers.Where(a => (a.LastDeliveredProductId ?? "") == itemId).ToList();
								throw new DuplicateAssetException {
									DuplicateAssets = transfer
								};
							}
						}
						// The server reports the barcode's status as a string plus an asset; each
						// recognised status becomes its own exception, and any other status
						// returns null.
						var earlyServer			= await api.CheckIfAssetIsStale(barcode, accountNumber, assetGroupingKey);
						if (earlyServer.Item1.Equals("outofservice", StringComparison.OrdinalIgnoreCase)) {
							throw new AssetOutOfServiceException { Asset = earlyServer.Item2 };
						}
						if (earlyServer.Item1.Equals("new", StringComparison.OrdinalIgnoreCase)) {
							throw new NewAssetCreatedException { Asset = earlyServer.Item2 };
						}
						if (earlyServer.Item1.Equals("othercustomer", StringComparison.OrdinalIgnoreCase)) {
							throw new InvalidOperationException(AppResources.PODHelpers_GetCustomerAssetFromBarcode_OtherCustomer.UnescapeFormattingCharacters());
						}
						if (earlyServer.Item1.Equals("merged", StringComparison.OrdinalIgnoreCase)) {
							throw new InvalidOperationException(AppResources.PODHelpers_GetCustomerAssetFromBarcode_MergedAsset.UnescapeFormattingCharacters());
						}
						if (earlyServer.Item1.Equals("error", StringComparison.OrdinalIgnoreCase)) {
							// WebException derives from InvalidOperationException, so this passes
							// through the first catch clause and reaches the caller rather than
							// being logged and swallowed.
							throw new WebException();
						}
						return null;
					}
					//		2+ matches in local db => error
					//		1 match in local db => might not belong to this customer
					var matchesOnCustomer	= assets.Where(a => a.CustomerRefId == customerRefId || 
												(!string.IsNullOrWhiteSpace(assetGroupingKey) && !string.IsNullOrWhiteSpace(a.AssetGroupingKey)
													&& string.Equals(a.AssetGroupingKey, assetGroupingKey, StringComparison.OrdinalIgnoreCase))).ToList();
					if (matchesOnCustomer.Any()) {
						// Two or more matches for this customer are ambiguous and are reported
						// with the competing assets attached.
						if (matchesOnCustomer.Count() > 1) {
							throw new SameAssetBarcodeException { DuplicateAssets = matchesOnCustomer };
						}
						asset				= matchesOnCustomer.First();
					}
				}
				// Reached when the barcode is known locally but belongs to another customer, or
				// when the caller passed null and no match was found.
				if (asset == null) {
					throw new InvalidOperationException(AppResources.PODHelpers_GetCustomerAssetFromBarcode_WrongCustomer.UnescapeFormattingCharacters());
				}
				if (asset.DoNotFill) {
					throw new InvalidOperationException(AppResources.PODHelpers_GetCustomerAssetFromBarcode_DoNotFill.UnescapeFormattingCharacters());
				}
				// An asset with no class adopts the order line's sub-group and is saved as
				// changed, so the compatibility check below compares like with like.
				if (string.IsNullOrWhiteSpace(asset.AssetClass)) {
					asset.AssetClass	= itemSubGroup ?? string.Empty;
					asset.IsNew			= true;
					database.SaveAsset(asset);
				}

				// The class and last product are captured before any change, so the checks below
				// compare against what the asset held on arrival.
				string originalAssetClass	= asset.AssetClass;
				string originalProductId	= asset.LastDeliveredProductId ?? string.Empty;
				//set the last delivered product id to the item on the order,
				//	so that the delivery of compatible but different products does not trigger
				//	the item mismatch deliveries
				if (!string.IsNullOrWhiteSpace(itemId) && string.IsNullOrWhiteSpace(originalProductId)) {
					asset.LastDeliveredProductId = itemId;
					originalProductId	= itemId;
					asset.IsNew			= true;
					database.SaveAsset(asset);
				}

				var compatibilityMatrix		= GetCompatibilityMatrix(originalAssetClass);
				// An incompatible product is audited against the order line before the error is
				// raised to the caller.
				if (!IsProductCompatible(originalAssetClass, itemSubGroup, compatibilityMatrix)) {
					database.CreateAuditRecord("Invalid asset scanned: asset=" + barcode + ", product=" + itemId + ", type=" + itemSubGroup, AppConstants.g_AUDITTYPE_ACTION_FAILED, LogLevel.ERROR, detailRefId, "OrderDetail");
					throw new InvalidOperationException(AppResources.PODHelpers_GetCustomerAssetFromBarcode_IncompatibleProduct.UnescapeFormattingCharacters());
				}

				// A compatible but different class is not an error here; the caller receives the
				// asset and both item ids in the exception to decide what to do.
				if (!originalAssetClass.Equals(itemSubGroup ?? "", StringComparison.OrdinalIgnoreCase)) {
					throw new DifferentCompatibleItemException { Asset = asset, NewItemId = itemId, OldItemId = originalProductId };
				}
				// A changed product on an exempt sub-group is reported for confirmation; on any
				// other sub-group the asset silently adopts the new product and is saved.
				if (!itemId.Equals(originalProductId, StringComparison.OrdinalIgnoreCase)) {
					if (exemptedItemSubGroups.Contains(itemSubGroup, StringComparer.Create(CultureInfo.CurrentCulture, true))) {
						throw new DeliveredItemMismatchException { Asset = asset, NewItemId = itemId, OldItemId = originalProductId };
					} else {
						asset.LastDeliveredProductId = itemId;
						asset.IsNew				= true;
						database.SaveAsset(asset);
					}
				}
			} catch (InvalidOperationException) {
				throw;
			} catch (DeliveredItemMismatchException) {
				throw;
			} catch (DuplicateAssetException) {
				throw;
			} catch (AssetOutOfServiceException) {
				throw;
			} catch (NewAssetCreatedException) {
				throw;
			} catch (Exception exc) {
				instrumentation.Error("An error occurred validating asset with barcode " + barcode, exc, "MOBILE" ,detailRefId, "OrderDetail");
				asset								= null;
			}

			return asset;
		}

		/// <summary>
		/// HaveAnyOrdersOnTripBeenStarted
		/// </summary>
		/// <returns><c>true</c>, if any orders on trip have been started, <c>false</c> otherwise.</returns>
		public bool HaveAnyOrdersOnTripBeenStarted() {
			// Counts a trip as started if any order, load or activity has been started, whether or
			// not it has finished.
			var startedOrders			= database.GetStartedOrders();
			var startedLoads			= database.GetStartedLoads();
			var startedActivities		= database.GetStartedActivities();
			return startedLoads.Any() || startedOrders.Any() || startedActivities.Any();
		}


		/**
		 * AreAnyOtherStopsStartedButNotFinished
		 *
		 * @param	order	the current Order model object
		 * @return					true if there are other stops other than the current order
		 						that have been started but not finished, false otherwise
		**/
		public bool AreAnyOtherStopsStartedButNotFinished(Order order) {
			// Excludes the given order by ref id and then looks for any unfinished order, load or
			// activity among those started.
			var orders					= database.GetStartedOrders().Where(o => o.OrderRefId != order.OrderRefId).Where(o => !o.IsComplete);
			var loads					= database.GetStartedLoads().Where(l => !l.IsComplete);
			var activities				= database.GetStartedActivities().Where(a => !a.IsComplete);
			return orders.Any() || loads.Any() || activities.Any();
		}


		/**
		 * AreAnyOtherStopsStartedButNotFinished
		 *
		 * @param	load	the current Load model object
		 * @return				true if there are other stops other than the current load
		 					that have been started but not finished, false otherwise
		**/
		public bool AreAnyOtherStopsStartedButNotFinished(Load load) {
			var orders					= database.GetStartedOrders().Where(o => !o.IsComplete);
			// Same check as the order overload, but here the excluded stop is the given load.
			var loads					= database.GetStartedLoads().Where(l => l.LoadRefId != load.LoadRefId).Where(l => !l.IsComplete);
			var activities				= database.GetStartedActivities().Where(a => !a.IsComplete);
			return orders.Any() || loads.Any() || activities.Any();
		}

		/**
		 * AreAnyOtherStopsStartedButNotFinished
		 *
		 * @param	activity	the current Activity model object
		 * @return				true if there are other stops that have been started but not finished, false otherwise
		**/
		public bool AreAnyOtherStopsStartedButNotFinished(Activity activity) {
			var orders					= database.GetStartedOrders().Where(o => !o.IsComplete);
			var loads					= database.GetStartedLoads().Where(l => !l.IsComplete);
			// Same check, but here the excluded stop is the given activity.
			var activities				= database.GetStartedActivities().Where(a => a.ActivityRefId != activity.ActivityRefId).Where(a => !a.IsComplete);
			return orders.Any() || loads.Any() || activities.Any();
		}


		/**
		 * BuildPretripStockCorrections
		 *
		 * @param inventory	List of current inventory to be considered as the correct values
		 */
		public void BuildPretripStockCorrections(List<InventoryDTO> inventory) {
			// Treats the counted inventory as correct and posts stock corrections for the
			// difference against what is saved; items saved but missing from the count are left as
			// they are.
			var savedInv				= database.GetCurrentInventory();
			var trip					= database.GetTrip();
			var corrections				= new List<InventoryTxn>();

			foreach (var inv in inventory) {
				var si					= savedInv.SingleOrDefault(i => i.ItemRefID == inv.itemRefId);
				if (si != null) {
					if (!inv.qtyoh.Equals(si.QtyOH)) {
						// The correction is counted minus saved: saved 100 and counted 95 posts -5
						// against the saved location.
						var diffQty		= inv.qtyoh - si.QtyOH;
						var corr		= new InventoryTxn {
								InventoryTxnRefID		= Guid.NewGuid(),
								FromLocRefID			= si.InventoryLocationRefID,
								TransType				= InventoryTxn.TXN_TYPE_STOCK_CORRECTION,
								TransDateTime			= DateTime.Now,
								ItemRefID				= inv.itemRefId,
								AssocObjectRefId		= trip.TripRefId,
								ReferenceNumber			= trip.TripCode,
								Qty						= Convert.ToDouble(diffQty),
						};
						corrections.Add(corr);
					}
				} else {
					// An item with no saved record is corrected by its full counted quantity, at
					// the location given in the count.
					var corr		= new InventoryTxn {
							InventoryTxnRefID		= Guid.NewGuid(),
							FromLocRefID			= inv.inventoryLocationRefId,
							TransType				= InventoryTxn.TXN_TYPE_STOCK_CORRECTION,
							TransDateTime			= DateTime.Now,
							ItemRefID				= inv.itemRefId,
							AssocObjectRefId		= trip.TripRefId,
							ReferenceNumber			= trip.TripCode,
							Qty						= Convert.ToDouble(inv.qtyoh),
					};
					corrections.Add(corr);
				}
			}

			// All corrections are posted in one call after the loop; an empty list is still passed
			// when nothing differs.
			database.ProcessInventoryTransactions(corrections, true);
		}

		/**
		 * AlignInventoryWithCompartments
		 */
		public void AlignInventoryWithCompartments() {
			var trip					= database.GetTrip();
			// Does nothing without a trip or an active trip asset, because compartments and
			// inventory are both looked up through that asset.
			var ActiveTripAssetRefId	= trip?.ActiveTripAssetRefId;
			if (ActiveTripAssetRefId != null) {
				var invLocRefId				= database.GetInventoryLocationRefIdForAssociatedObject(ActiveTripAssetRefId.Value);
				var asset					= database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == ActiveTripAssetRefId.Value);
				var assetCompartments		= (asset?.Compartments ?? new List<OrgAssetCompartmentDto>())
												.Select(c => c.CompartmentId).ToList();
				var currentInventory		= database.GetInventoryForVehicle(ActiveTripAssetRefId.Value);

				// Only stored compartments whose names the active asset defines are used, matched
				// case-insensitively; their quantities are then grouped by item.
				var savedCompartments		= database.GetCompartments(true).Where(c => assetCompartments.Contains(c.Compartment, StringComparer.Create(CultureInfo.InvariantCulture, true)));
				var itemCompGroups			= savedCompartments.GroupBy(c => c.ItemRefId);

				var savedProducts			= database.GetBols(false).GroupBy(b => b.ItemRefId);

				var txnsToPerform			= new List<InventoryTxn>();

				// Fix compartments
				if (itemCompGroups != null && itemCompGroups.Any())
					foreach (var compartmentItemGroup in itemCompGroups) {
						var productBols		= savedProducts.FirstOrDefault(b => b.Key == compartmentItemGroup.Key);
						var compQty			= compartmentItemGroup.Sum(c => c.Quantity);

						// Overall inventory without compartments
						var invVal			= currentInventory.FirstOrDefault(i => i.ItemRefID == compartmentItemGroup.Key)?.QtyOH ?? 0;
						// A positive diff means the compartments hold more than inventory shows:
						// compartments summing to 500 against 480 on hand posts +20.
						var diff			= compQty - invVal;
						if (diff != 0) {
							// Change inventory to match compartments
							txnsToPerform.Add(BuildInvTxn(InventoryTxn.TXN_TYPE_STOCK_CORRECTION, compartmentItemGroup.Key,
								invLocRefId, default(Guid?), diff, trip.TripCode,
								default(double?), trip.TripRefId));

							if (productBols != null && productBols.Any()) {
								// The BOL balance is brought toward the compartment total; any
								// excess over all BOLs is added to a BOL numbered RETAIN.
								var remainingDiff	= compQty - productBols.Sum(b => b.Quantity);
                                if (remainingDiff > 0) {
                                    // Need to add the remaining difference to a retained BOL
                                    UpdateBolInventory(compartmentItemGroup.Key, "RETAIN", remainingDiff, DateTime.Now);
                                } else {
                                    // When BOLs hold more, the surplus is taken from them in turn:
                                    // BOLs of 300 and 400 against 500 in compartments take 200
                                    // from the first BOL with stock.
                                    remainingDiff		= Math.Abs(remainingDiff);
                                    var bolDifference	= remainingDiff;
                                    while (bolDifference > 0) {
                                        var prodBol = productBols.Where(b => b.Quantity > 0).FirstOrDefault();
                                        if (prodBol == null) {
                                            break;
                                        }

                                        // What is to be removed from bol
                                        var amountToDecBol	= bolDifference;
                                        if (prodBol.Quantity < bolDifference) {
                                            amountToDecBol	= prodBol.Quantity;
                                        }

                                        // The in-memory BOL quantity is reduced as well so the
                                        // next pass picks the next BOL that still has stock.
                                        prodBol.Quantity	= prodBol.Quantity - amountToDecBol;
                                        UpdateBolInventory(prodBol.ItemRefId, prodBol.BOLNumber, amountToDecBol * -1);
                                        bolDifference		= bolDifference - amountToDecBol;
                                    }
                                }
                            }
						}
						database.ProcessInventoryTransactions(txnsToPerform, true);
					}
			}
		}

		public InventoryTxn BuildInvTxn(string transType, Guid itemRefId, Guid? fromLocRefId, Guid? toLocRefId,
				double qty, string refNo, double? alternateQty, Guid? assocObjRefId, int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null,
			    string fromCompartment = null, string toCompartment = null) {
			// Convenience overload that passes an empty comment and no extra data to the full
			// builder.
			return BuildInvTxn(transType, itemRefId, fromLocRefId, toLocRefId, qty, refNo, alternateQty, assocObjRefId,
				string.Empty, default(string), meterNumber, startTotalizer, stopTotalizer, fromCompartment, toCompartment);
		}

		public InventoryTxn BuildInvTxn(string transType, Guid itemRefId, Guid? fromLocRefId, Guid? toLocRefId,
				double qty, string refNo, double? alternateQty, Guid? assocObjRefId, string comment, string extraData = null,
			    int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null,
			    string fromCompartment = null, string toCompartment = null) {
			// Each transaction gets a fresh ref id and the local current time; quantity is rounded
			// to two decimals, so 12.346 is stored as 12.35.
			return new InventoryTxn
			{
				InventoryTxnRefID		= Guid.NewGuid(),
				ItemRefID				= itemRefId,
				FromLocRefID			= fromLocRefId,
				ToLocRefID				= toLocRefId,
				Qty						= Math.Round(qty, 2),
				ReferenceNumber			= refNo,
				Comment					= comment,
				AssocObjectRefId		= assocObjRefId,
				AlternateQuantity		= alternateQty,
				TransDateTime			= DateTime.Now,
				TransType				= transType,
				ExtraData				= extraData,
				MeterNumber				= meterNumber,
				StartTotalizer			= startTotalizer,
				StopTotalizer			= stopTotalizer,
				FromCompartment			= fromCompartment,
				ToCompartment			= toCompartment
			};
		}

		/**
		 * @param driverName	driver name string
		 * @param tripCode	trip code string
		 * @param vehicleCode	vehicle code string
		 * @param itemId	item id string
		 * @param origQty	original quantity before overriding
		 * @param correctedQty	corrected quantity that the driver is changing to
		**/
		public void CreateAuditRecordForInventoryOverride(string driverName, string tripCode, string vehicleCode, string itemId, double origQty, double correctedQty) {
			// Logged at error level against the current trip so inventory overrides stand out in
			// the audit trail.
			var auditRecord				= $"The inventory level of product '{itemId}' was changed from '{origQty}' to '{correctedQty}' by driver '{driverName}' during trip '{tripCode}' (which was using the truck '{vehicleCode}')";
			database.CreateAuditRecord(auditRecord, AppConstants.g_AUDITTYPE_INVENTORY_OVERRIDE, LogLevel.ERROR, appSettings.TripRefId, "Trip");
		}

		// Records the device on this device's audit trail before the server registers it; returns the error, or empty.
		public Task<string> RegisterDeviceToDatabase(string deviceName) {
			// Only writes a local audit record; the returned task is already complete and holds an
			// empty string on success or the exception message on failure.
			try {
				database.CreateAuditRecord($"Registering device '{deviceName}' ({appSettings.DeviceInfoId})", AppConstants.g_AUDITTYPE_MOBILE, LogLevel.Info, appSettings.DeviceAssetRefId, "Device");
				return Task.FromResult(string.Empty);
			} catch (Exception e) {
				return Task.FromResult(e.Message);
			}
		}

		public List<InventoryItem> GetInventoryItemsForVehicle(Guid vehicleRefId) {
			var invItems				= new List<InventoryItem>();

			var inventory				= database.GetInventoryForVehicle(vehicleRefId);
			if (inventory.Any()) {
				// All order details are read once and reused to fill in UOM and calibration number
				// for each inventory row.
				var details				= database.GetAllOrderDetails();
				foreach (var inv in inventory) {
					var item			= database.GetItem(inv.ItemRefID);
					// UOM comes from the inventory row, then the item record, then the first order
					// detail for that item.
					var invItem = new InventoryItem {
						InventoryLocationRefID	= inv.InventoryLocationRefID,
						InventoryRefID		= inv.InventoryRefID,
						ItemID				= inv.ItemID,
						ItemDescription		= inv.ItemDescription,
						ItemRefID			= inv.ItemRefID,
						QtyOH				= inv.QtyOH,
						Uom					= inv.Uom ?? item?.Uom
					};
					var detail = details.FirstOrDefault(o => o.ItemRefId == inv.ItemRefID);
					if (detail != null) {
						if (string.IsNullOrEmpty(invItem.Uom)) {
							invItem.Uom		= detail.Uom;
						}
						invItem.CalibrationNumber	= detail.CalibrationNumber;
					}
					// The bulk flag is derived from the final UOM, so it reflects whichever
					// fallback supplied it.
					invItem.IsBulk			= database.IsBulkItem(invItem.Uom);
					invItems.Add(invItem);
				}
			}

			return invItems;
		}

		public bool DoesMeterQtyMatchInvQty(float totalProductDeliveredAccordingToMeter, float totalProductDeliveredAccordingToTxns) {
			float variance				= totalProductDeliveredAccordingToMeter - totalProductDeliveredAccordingToTxns;
			float variancePercent		= 0;
			float	threshold			= database.GetPreferenceValue<float>(AppConstants.g_TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD_PREFERENCE_KEY, AppConstants.g_TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD_DEFAULT_VALUE);
			try {
				// Variance is taken as a percentage of the meter total: meter 1000 and
				// transactions 990 give 1%, which passes if the threshold is at least 1.
				variancePercent			= variance / totalProductDeliveredAccordingToMeter * 100;
				// When both totals are zero the ratio is NaN, which is treated as a 0% variance.
				if  (float.IsNaN(variancePercent))
					variancePercent		= 0;
			} catch (DivideByZeroException) {
				variancePercent			= 0;
			}

			return Math.Abs(variancePercent) <= threshold;
		}
		public bool DoesWeightQtyMatchInvQty(float totalProductDeliveredAccordingToWeight, float totalProductDeliveredAccordingToTxns) {
			// Weight comparisons use an absolute tolerance from a constant, not a percentage.
			return Math.Abs(totalProductDeliveredAccordingToWeight - totalProductDeliveredAccordingToTxns) <= AppConstants.g_INV_METER_VARIANCE_THRESH_IN_MIN;
		}

		public float CalcTotalProductDeliveredAccordingToTxns(Guid vehicleRefId, MeterTxnType type) {
			using (new StopwatchTest($"CalcTotalProductDeliveredAccordingToTxns: vehicle={vehicleRefId}, txnType={type}")) {
				float ret				= 0.0f;
				var invTxns				= database.GetReconRptInvTxnsForVehicle(vehicleRefId, type);
				var uomLookupHash		= new Dictionary<string, bool>();
				foreach (var it in invTxns) {
					// Issue transactions count in full; for other types only bulk units are
					// summed, and a transaction with no UOM counts only when it uses the no-item
					// placeholder id.
					if (type != MeterTxnType.IssueProduct) {
						var isBulk          = false;
						if (!string.IsNullOrEmpty(it.UOM)) {
							// The bulk test is cached per UOM for the duration of this call.
							if (!uomLookupHash.TryGetValue(it.UOM, out isBulk)) {
								isBulk          = database.IsBulkItem(it.UOM);
								uomLookupHash.Add(it.UOM, isBulk);
							}
						}
						else if (it.ItemRefID == AppConstants.g_NO_ITEM_ITEMREFID) {
							isBulk          = true;
						}
						if (!isBulk) {
							continue;
						}                    
					}
					ret += Convert.ToSingle(it.Qty);
				}

				// The sum is rounded to two decimals before being returned as a float.
				return (float) Math.Round(ret, 2);
			}
		}

		public virtual Guid GetVehicleRefId(Trip trip = null) {
			if (trip == null) {
				trip				= database.GetTrip();
			}
			// A trailer, when present, takes precedence over the tractor vehicle as the
			// inventory-bearing vehicle.
			if (trip.TrailerRefId != null) {
				return (Guid)trip.TrailerRefId;
			}
			return trip.VehicleRefId;
		}

		public bool CanFinishTrip() {
			var trip			= database.GetTrip();
			// Stops that have arrived (Rta after MIN_DATE) but not departed (Rtd before MIN_DATE)
			// and are not rejected count as started and unfinished.
			var rejectedOrders		= database.GetOrders().Where(o => o.Rta.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE && o.Rtd.GetValueOrDefault(DateTime.MinValue) < AppConstants.MIN_DATE && !o.IsRejected);
			var rejectedLoads		= database.GetLoads().Where(l => l.Rta.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE && l.Rtd.GetValueOrDefault(DateTime.MinValue) < AppConstants.MIN_DATE && !l.IsRejected);
			bool rejectedAnyStarted = rejectedOrders.Any() || rejectedLoads.Any();

			// Stops with no arrival time recorded and not rejected count as never started.
			var orders			= database.GetOrders().Where(o => o.Rta.GetValueOrDefault(DateTime.MinValue) <= AppConstants.MIN_DATE && !o.IsRejected);
			var loads			= database.GetLoads().Where(l => l.Rta.GetValueOrDefault(DateTime.MinValue) <= AppConstants.MIN_DATE && !l.IsRejected);
			bool rejectedAnyNotStarted = loads.Any() || orders.Any();

			// Both kinds are written to the audit trail with their order numbers or load ticket
			// ids before the decision is made.
			if (rejectedAnyStarted) {
				string rejectedOrdersMsg	= rejectedOrders.Any() ? string.Join("','", rejectedOrders.Select(o => o.OrderNo).ToArray()) : "";
				string rejectedLoadsMsg		= rejectedLoads.Any() ? string.Join("','", rejectedLoads.Select(l => l.TicketId).ToArray()) : "";
				database.CreateAuditRecord($"Post-trip started with unfinished stops:orders='{rejectedOrdersMsg}';loads='{rejectedLoadsMsg}'", "MOBILE", LogLevel.ERROR, trip.TripRefId, "Trip");
			}

			if (rejectedAnyNotStarted) {
				string rejectedOrdersMsg	= orders.Any() ? string.Join("','", orders.Select(o => o.OrderNo).ToArray()) : "";
				string rejectedLoadsMsg		= loads.Any() ? string.Join("','", loads.Select(l => l.TicketId).ToArray()) : "";
				database.CreateAuditRecord($"Post-trip started with unstarted stops:orders='{rejectedOrdersMsg}';loads='{rejectedLoadsMsg}'", "MOBILE", LogLevel.ERROR, trip.TripRefId, "Trip");
			}

			// Any started-but-unfinished stop blocks finishing; unstarted stops alone block it
			// only until the trip has an end time after MIN_DATE.
			if (!rejectedAnyStarted) {
				if (rejectedAnyNotStarted) {
					return (trip?.EndTime ?? DateTime.MinValue) > AppConstants.MIN_DATE;
				}
				return true;
			}
			return false;
		}

		public bool OrderHasBulkProducts(List<OrderDetail> lineItems) {
			return lineItems.Any(l => database.IsBulkItem(l.Uom));
		}

		public bool OrderHasPfdProducts(List<OrderDetail> lineItems) {
			return lineItems.Any(l => IsProductPumpFromDrum(l.Uom));
		}

		public async Task<Order> BuildNewOrder(Guid customerRefId, List<OrderDetail> details = null, bool copyLast = false, bool isCod = false, bool downloadAssets = true) {
			try {
				// The API result carries the new order, its customer's assets, any new items and
				// the customer's contacts; the local copies are refreshed before the order is
				// returned.
				var creationResult	= await api.CreateNewOrder(customerRefId, copyLast, isCod, downloadAssets);
				database.UpdateCustomerAssets(creationResult.Item2);
				database.UpdateCustomerContacts(creationResult.Item4);
				if (creationResult.Item3.Any()) {
					creationResult.Item3.ForEach(i => database.SaveItem(i));
				}
				var order			= creationResult.Item1;

				// Lines the driver entered are copied onto the new order's details; the two
				// boolean arguments to the copy constructor are passed as true then false, the
				// reverse of the split copy.
				if (details?.Any() ?? false) {
					// create and add the extra line items that the driver manually entered
					foreach (var detail in details) {
						order.OrderDetails.Add(new OrderDetail(order.OrderRefId, detail, true, false));
					}
				}
				var auditRecord		= $"New order '{order.OrderNo}' for customer '{order.CustAccountNo}' manually added to trip '{database.GetTrip().TripCode}'";
				database.CreateAuditRecord(auditRecord, AppConstants.g_AUDITTYPE_MOBILE, LogLevel.INFO, appSettings.TripRefId, "Trip");
				return order;
			} catch (Exception exc) {
				database.SaveLog("Could not create new order: " + exc.Message, Log.LogLevel.Error);
				throw;
			}
		}

		public void CreateEventMessage(string eventCode, string description, DateTime startTime, DateTime endTime, Guid associatedObjectRefId, Guid? secondaryRefId = null) {
			// The event is stamped with the last known GPS position; start and end times are
			// converted to UTC.
			var position = gpsManager.GetLastKnownLocation();
			var val = new EventDTO {
				associatedObjectRefId			= associatedObjectRefId,
				secondaryAssociatedObjectRefId	= secondaryRefId,
				eventCode						= eventCode,
				description						= description,
				startTime						= startTime.ToUniversalTime(),
				endTime							= endTime.ToUniversalTime(),
				latitude						= position.Latitude,
				longitude						= position.Longitude,
			};
			var msg = solneRenMsg.CreatePODMessage(appSettings, Msgs.PostEvent);
			// Without an auth token the event is dropped; otherwise the message is serialized
			// inside a TransportMessage and saved to the outbound queue for later sending.
			if (!msg.authToken.IsEmpty) {
				msg.messageData.Add("event", val);
				var msgData = JsonConvert.SerializeObject(new TransportMessage {
					msg = msg
				});
				var m = new MessageQ {
					MsgData = msgData,
					MsgType = Msgs.PostEvent
				};
				database.SaveMessageQ(m);
			}
		}

		public bool IsProductPumpFromDrum(string uom) {
			// The UOM list is read once and kept for the life of this object, so later preference
			// changes are not seen.
			if (_pfdUoms.Count == 0) {
				var pfdUoms	            = database.GetPreferenceValue<string>(AppConstants.g_PUMP_FROM_PACKAGED_UOM_LIST_PREFERENCE_KEY, AppConstants.g_DEFAULT_PUMP_FROM_PACKAGED_ITEM_LIST);
				pfdUoms				    = pfdUoms.ToLower();
				_pfdUoms			    = new List<string>(pfdUoms.Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries));
			}
			// A null or empty UOM is never pump-from-drum.
			if (string.IsNullOrEmpty(uom)) {
				return false;
			}
			return _pfdUoms.Contains(uom, StringComparer.Create(CultureInfo.InvariantCulture, true));
		}

		public bool IsFuelItem(string itemGroup) {
			// Loaded on first use and cached, like the pump-from-drum list.
			if (_fuelItemGroups.Count == 0) {
				var fig				= database.GetPreferenceValue<string>(AppConstants.g_FUEL_ITEM_GROUP_LIST_PREFERENCE_KEY, AppConstants.g_DEFAULT_FUEL_ITEM_GROUP_LIST);
				_fuelItemGroups		= fig.Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
			if (string.IsNullOrEmpty(itemGroup)) {
				return false;
			}
			return _fuelItemGroups.Contains(itemGroup, StringComparer.Create(CultureInfo.InvariantCulture, true));
		}


		/// <summary>
		/// Determines if the item group can gravity drop.
		/// </summary>
		/// <returns><c>true</c> if this instance can gravity drop the specified itemGroup; otherwise, <c>false</c>.</returns>
		/// <param name="itemGroup">Item group.</param>
		public bool CanGravityDrop(string itemGroup) {
			// Loaded on first use and cached, like the fuel group list.
			if (!_gravityDropItemGroups.Any()) {
				var groupList		    = database.GetPreferenceValue<string>(AppConstants.g_GRAVITY_DROP_ITEM_GROUP_LIST, AppConstants.g_DEFAULT_GRAVITY_DROP_ITEM_GROUPS);
				_gravityDropItemGroups  = groupList.Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
			if (string.IsNullOrEmpty(itemGroup)) {
				return false;
			}
			return _gravityDropItemGroups.Contains(itemGroup, StringComparer.Create(CultureInfo.InvariantCulture, true));
		}

		public bool IsServiceItem(string itemGroupName) {
			// Delegates directly to the database's service-item rule.
			return database.IsServiceItem(itemGroupName);
		}

		public void CreateMeterTicketPDFMessage(Guid orderRefId, string meterTicketText) {
			// Queues the ticket text with its order id for the server to turn into a PDF; nothing
			// is queued without an auth token.
			var msg					= solneRenMsg.CreatePODMessage(appSettings, Msgs.GenerateMeterTicketPDF);
			if (!msg.authToken.IsEmpty) {
				msg.messageData.Add("orderRefId", orderRefId);
				msg.messageData.Add("ticketText", meterTicketText);
				var msgData			= JsonConvert.SerializeObject(new TransportMessage {
					msg					= msg
				});
				var m				= new MessageQ {
					MsgData				= msgData,
					MsgType				= Msgs.GenerateMeterTicketPDF
				};
				database.SaveMessageQ(m);
			}
		}

		public void CreateDriverOnTheWayMessage(Guid orderRefId, string messageText, string minutesOut) {
			// Follows the same queueing pattern, with a literal message type rather than a Msgs
			// constant.
			var msg					= solneRenMsg.CreatePODMessage(appSettings, "DriverOnTheWay");
			if (!msg.authToken.IsEmpty) {
				msg.messageData.Add("orderRefId", orderRefId);
				msg.messageData.Add("messageText", messageText);
				msg.messageData.Add("minutesOut", minutesOut);
				var msgData			= JsonConvert.SerializeObject(new TransportMessage {
					msg					= msg
				});
				var m				= new MessageQ {
					MsgData				= msgData,
					MsgType				= "DriverOnTheWay"
				};
				database.SaveMessageQ(m);
			}
		}

		public async Task<bool> IsResetPINValid(string pin, string usage = "reset", string username = null, string password = null) {
			// The PIN is trimmed and upper-cased before being sent, so " ab12 " is checked as
			// "AB12".
			return await api.CheckIfResetPINIsValid(pin.Trim().ToUpper(), usage, username, password);
		}

		public bool IsProductSerializedPackaged(string itemGroup) {
			// Defaults to the single group SERIALIZED; both the list and the item group are
			// lower-cased with the invariant culture before comparing.
			var packagedItemGroups			= database.GetPreferenceValue<string>(AppConstants.g_SERIALIZED_PACKAGED_ITEM_GROUP_LIST, "SERIALIZED");
			var pigValues					= new List<string>();
			if (!string.IsNullOrEmpty(packagedItemGroups)) {
				pigValues.AddRange(packagedItemGroups.ToLowerInvariant().Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries));
			}

			return pigValues.Contains(itemGroup.ToLowerInvariant());
		}

		/// <summary>
		/// Gets the master asset reading list.
		/// </summary>
		/// <returns>The master asset reading list.</returns>
		public List<AssetReadingViewModel> GetMasterAssetReadingList() {
			// Each pipe-separated entry is a value optionally followed by a tilde and a display
			// name.
			var readingTypes	= database.GetPreferenceValue<string>(AppConstants.g_MASTER_ASSET_READINGS_LIST_PREFERENCE_KEY, AppConstants.g_DEFAULT_MASTER_ASSET_READINGS_LIST).Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			var ret				= new List<AssetReadingViewModel>();

			foreach (var readingType in readingTypes) {
				// "TEMP~Temperature" gives name "Temperature" and value "TEMP"; a bare "temp"
				// gives name "temp" and value "TEMP".
				var arrReading	= readingType.Split('~');
				var reading		= new AssetReadingViewModel {
					ReadingTypeName		= arrReading.Length > 1 ? arrReading[1] : arrReading[0],
					ReadingTypeValue	= arrReading[0].ToUpperInvariant(),
				};
				ret.Add(reading);
			}

			return ret;
		}

		public async Task<Tuple<bool, string>> RunServerConnectionTest(string syncUrl = null) {
			// Fails early with the no-connection message when the device has no connection at all.
			if (!api.ConnectionAvailable()) {
				return new Tuple<bool, string>(false, AppResources.AppInit_NoConnectionErrorTitle);
			}

			var serverUrl				= syncUrl ?? appSettings.ServerURL;
			var trimmedServerUrl		= "";
			if (serverUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || 
					serverUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase)) {
				trimmedServerUrl		= serverUrl;
			} else {
				trimmedServerUrl		= $"https://{serverUrl}";
			}
			Uri uri;
			if (!Uri.TryCreate(trimmedServerUrl, UriKind.Absolute, out uri)) {
				return new Tuple<bool, string>(false, 
					AppResources.SettingsPage_InvalidUrlAlertTitle);
			}
			var testResult				= await api.IsConnected(trimmedServerUrl);
			if (testResult) {
				return new Tuple<bool, string>(true, string.Empty);
			} else {
				return new Tuple<bool, string>(false,
					AppResources.PODHelpers_RunServerTest_CannotConnectToServer);
			}
		}

		/// <summary>
		/// Gets the asset fills for split delivery.
		/// </summary>
		/// <returns>The asset fills for split delivery.</returns>
		/// <param name="customerRefId">Customer ref identifier.</param>
		/// <param name="detailRefId">Detail ref identifier.</param>
		/// <param name="itemRefId">Item ref identifier.</param>
		public HashSet<string> GetAssetFillsForSplitDelivery(Guid customerRefId, Guid detailRefId, Guid itemRefId) {
			var ret						= new HashSet<string>();
			var detailsForCustomerOrders= new List<OrderDetail>();
			// Collects every detail for this item across all of the customer's orders, then keeps
			// the fills from all details except the current one.
			database.GetTable<Order>(o => o.CustomerRefId == customerRefId).Select(o => o.OrderRefId).ToList().ForEach(o => {
				detailsForCustomerOrders.AddRange(database.GetDetailsForOrder(o).Where(d => d.ItemRefId == itemRefId));
			});
			detailsForCustomerOrders.Where(d => !d.DetailRefId.Equals(detailRefId))
				.ToList().ForEach(obj => {
					// Barcodes are lower-cased before being added, so callers must compare in
					// lower case.
					var fetchmIds			= database.GetAssetFills(obj.DetailRefId).Select(f => f.AssetBarcode.ToLower()).Distinct();
					ret.UnionWith(fetchmIds);
				});

			return ret;
		}

		/// <summary>
		/// Gets the delivered quantity for this product on this order.
		/// </summary>
		/// <returns>The delivered quantity for this product on this order.</returns>
		/// <param name="orderRefId">Order ref identifier.</param>
		/// <param name="detailRefId">Detail ref identifier.</param>
		/// <param name="itemRefId">Item ref identifier.</param>
		public double GetDeliveredQuantityForThisProductOnThisOrder(Guid orderRefId, Guid detailRefId, Guid itemRefId) {
			double ret					= 0.0;

			List<OrderDetail> dets		= new List<OrderDetail>();
			// Sums the delivered quantity of the other lines for the same item on this order; a
			// line with no quantity adds 0.
			dets.AddRange(database.GetTable<OrderDetail>().Where(d => d.OrderRefId == orderRefId && d.ItemRefId == itemRefId));
			dets.Where(d => !d.DetailRefId.Equals(detailRefId)).ToList().ForEach(obj => {
				ret += obj.Qty.GetValueOrDefault();
			});

			return ret;
		}

		/// <summary>
		/// Gets the order ref identifiers for same ship to.
		/// </summary>
		/// <returns>The order ref identifiers for same ship to.</returns>
		/// <param name="customerRefId">Customer ref identifier.</param>
		/// <param name="thisOrderRefId">This order ref identifier.</param>
		public List<Tuple<Guid, bool>> GetOrderRefIdsForSameShipTo(Guid customerRefId, Guid thisOrderRefId) {
			// Lists the customer's other orders, leaving out rejected and deleted ones, each
			// paired with whether it currently passes completion validation.
			return database.GetTable<Order>(o => o.CustomerRefId == customerRefId && o.OrderRefId != thisOrderRefId).ToList()
				.Where(o => o.Status != OrderStatuses.Rejected && o.Status != OrderStatuses.Deleted).Select(o => {
					var res				= orderValidator.ValidateForCompletion(o.OrderRefId);
					// The validator returns an empty or null message when the order can be
					// completed.
					var flag			= string.IsNullOrEmpty(res);
					return new Tuple<Guid, bool>(o.OrderRefId, flag);
				}).ToList();
		}

		/// <summary>
		/// Gets the master asset group list.
		/// </summary>
		/// <returns>The master asset group list.</returns>
		public ILookup<string, LookupViewModel> GetMasterAssetGroupList() {
			// Uses lookup types containing "_subtype" in any case; the group key is the text
			// before the first underscore, so "TANK_SUBTYPE" becomes "TANK".
			return database.GetTable<Lookup>(l => l.LookupType.ToLower().Contains("_subtype")).Select(l => new LookupViewModel() {
				Type				= l.LookupType.Split('_')[0],
				Value				= l.DataValue,
				Description			= l.Description,
				DisplaySequence		= l.DisplaySequence
			}).ToLookup(l => l.Type);
		}

		//*****************************************************************************
		IEnumerable<IGrouping<Guid, SimpleOrderDetailWithOrderNumber>> GetUnstartedOrderDetails() {
			// Flattens unstarted orders into one row per detail, in ETA order, and groups the rows
			// by item; ordered quantity comes from the detail's resolved ordered quantity.
			var result = database.GetOrdersWithDetails()
				.Where(o => o.Status == OrderStatuses.NotStarted && o.Status != OrderStatuses.Deleted)
				.OrderBy(o => o.Eta)
				.SelectMany(order => order.OrderDetails, (order, detail) => new SimpleOrderDetailWithOrderNumber {
					OrderNumber = order.OrderNo,
					Eta = (DateTimeOffset?)order.Eta,
					ItemRefId = detail.ItemRefId,
					ItemDescription = detail.ItemDesc,
					OrderQty = detail.ResolvedOrderedQuanity,
					ItemID = detail.ItemID,
					UOM = detail.Uom,
					ItemGroupName = detail.ItemGroupName,
					ItemSubGroupName = detail.ItemSubGroupName,
					EpaCode = detail.EPACode,
				});
			return result.GroupBy(D => D.ItemRefId);
		}
		//*****************************************************************************
		IEnumerable<IGrouping<Guid, SimpleOrderDetailWithOrderNumber>> GetUnstartedLoadDetails() {
			// Items are read once up front so group, sub-group and EPA code can be filled in for
			// load details, which do not carry them.
			var items = database.GetTable<Item>().ToList();

            // Unstarted loads are flattened in ETA order with the load ticket id standing in for
            // the order number, then grouped by item.
            var result = database.GetLoads()
				.Where(l => l.LoadStatus == LoadStatuses.NotStarted && l.LoadStatus != LoadStatuses.Rejected)
				.OrderBy(l => l.Eta)
				.SelectMany(l => l.LoadDetails, (load, detail) => {
					var item = items.FirstOrDefault(i => i.ItemRefId == detail.ItemRefId);
					return new SimpleOrderDetailWithOrderNumber {
						Eta = (DateTimeOffset?)load.Eta,
						OrderNumber = load.TicketId,
						ItemRefId = detail.ItemRefId,
						ItemID = detail.ItemId,
						ItemDescription = detail.ItemDesc,
						OrderQty = detail.QtyToLoad,
						UOM = detail.Uom,
						ItemGroupName = item?.ItemGroupName ?? "",
						ItemSubGroupName = item?.ItemSubGroupName ?? "",
                        EpaCode = item?.EPACode ?? "",
					};
				});
			return result.GroupBy(D => D.ItemRefId);
		}

		//*****************************************************************************
		List<LeftOnRouteViewModel>	GetRemainingProductsOnRoute() {
			var result							= new List<LeftOnRouteViewModel>();
            foreach (var group in GetUnstartedOrderDetails()) {
				var found						= group.FirstOrDefault();
				// Service items are skipped; the item's group is taken from its first order
				// detail.
				if (!database.IsServiceItem(found?.ItemGroupName)) {
					var item				= new LeftOnRouteViewModel {
						ItemRefId			= group.Key,
						ItemDescription		= found?.ItemDescription,
						Group				= found?.ItemGroupName ?? "",
						SubGroup			= found?.ItemSubGroupName ?? "",
						ItemID				= group.FirstOrDefault()?.ItemID ?? "",
						QtyOnRoute			= group.Sum(i => i.OrderQty),
						UOM					= group.FirstOrDefault()?.UOM ?? "",
						EpaCode				= group.FirstOrDefault()?.EpaCode ?? "",
					};
					result.Add(item);
				}
			}
			return result;
		}

		//*****************************************************************************
		public List<string> GetOrdersThatWillBeShort(Guid itemRefId, double onHand) {
			var sum							= 0.0;
			// The on-hand quantity is spent on unstarted orders in ETA order, topped up by loads
			// due before each order.
			var itemFound					= GetUnstartedOrderDetails().FirstOrDefault(d => d.Key == itemRefId);
			var loadItemFound				= GetUnstartedLoadDetails().FirstOrDefault(d => d.Key == itemRefId);
			var result						= new List<string>();
			if (itemFound != null) {
				foreach(var det in itemFound.OrderBy(i => i.Eta)) {
					sum						+= det.OrderQty;
					// With 100 on hand, order A for 60 at 09:00 and order B for 80 at 11:00 plus a
					// load of 50 at 10:00: A needs 60 of 100, B needs 140 of 150, so neither is
					// short.
					var available			= onHand + (loadItemFound?.Where(i => i.Eta < det.Eta).Sum(d => d.OrderQty) ?? 0);
					// Each order number is listed at most once even if it has several short lines.
					if (sum > available && !result.Contains(det.OrderNumber)) {
						result.Add(det.OrderNumber);
					}
				}
			}
			return result;
		}

		public void CreateTruckToTruckTransferMessage(Guid fromTruckRefId, Guid toTruckRefId, Guid toTruckAssetRefId, string sourceTruckAssetId, Guid itemRefId, double quantity, string bolNumber, string compartment) {
			// The transfer time is the local current time with its offset; the message is queued
			// only when an auth token is present.
			var val = new TruckToTruckDTO {
				sourceLocationId = fromTruckRefId,
				destinationLocationId = toTruckRefId,
				itemRefId = itemRefId,
				quantity = quantity,
				transferTime = DateTimeOffset.Now,
				destinationAssetId = toTruckAssetRefId,
				sourceTruckAssetId = sourceTruckAssetId,
				bolNumber = bolNumber,
				compartment = compartment
			};
			var msg = solneRenMsg.CreatePODMessage(appSettings, Msgs.TruckToTruckTransfer);
			if (!msg.authToken.IsEmpty) {
				msg.messageData.Add("transfer", val);
				var msgData = JsonConvert.SerializeObject(new TransportMessage {
					msg = msg
				});
				var m = new MessageQ {
					MsgData = msgData,
					MsgType = Msgs.TruckToTruckTransfer
				};
				database.SaveMessageQ(m);
			}
		}

		public void CreateSaveDriverSignatureMessage(byte[] signatureData) {
			var msg					= solneRenMsg.CreatePhotoMessage(appSettings, "SaveDriverSignature");
			if (!msg.authToken.IsEmpty) {
				// The signature bytes are sent as Base64 inside a photo-type message.
				msg.messageData.Add("FileData", Convert.ToBase64String(signatureData));
				var msgData			= JsonConvert.SerializeObject(new TransportMessage {
					msg					= msg
				});
				var m				= new MessageQ {
					MsgData				= msgData,
					MsgType				= "SaveDriverSignature"
				};
				database.SaveMessageQ(m);
			}
		}

		/**
		 * UpdateCompartmentInventory
		 * 
		 * @param itemRefId			reference id for the product/item
		 * @param compartment		compartment to be updated
		 * @param quantity			quantity to be added to that compartment
		 * @return					updated quantity in that compartment
		 */
		public double UpdateCompartmentInventory(Guid itemRefId, string compartment, double quantity, Guid? associatedObject = null, string objectType = null) {
			// A blank compartment name changes nothing and returns 0.
			if (string.IsNullOrEmpty(compartment)) {
				return 0.0d;
			}
			// Compartment names are matched after trimming and ignoring case, so " c1 " finds
			// "C1"; an unknown pair starts from a new record at 0.
			var compInv					= database.GetTable<CompartmentInventory>().ToList()
				.FirstOrDefault(i => i.ItemRefId == itemRefId && 
					i.Compartment.Trim().Equals(compartment.Trim(), StringComparison.OrdinalIgnoreCase));
			if (compInv == null) {
				compInv					= new CompartmentInventory {
					ItemRefId				= itemRefId,
					Compartment				= compartment.Trim(),
					Quantity				= 0
				};
			}
			var item					= database.GetItem(itemRefId);
			var origCompQty				= compInv.Quantity;
			compInv.Quantity			= compInv.Quantity + quantity;
			// The new balance is rounded to one decimal and never goes below 0: 5.0 plus 2.26
			// gives 7.3, and 10.0 minus 12.3 gives 0.
			compInv.Quantity			= Math.Max(Math.Round(compInv.Quantity, 1), 0.0d);
			database.UpdateCompartmentInventory(compInv);
			var trip					= database.GetTrip();
			var tripAssetRefId			= trip?.ActiveTripAssetRefId ?? Guid.Empty;
			var asset					= database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == tripAssetRefId);
			// The log names the truck from the active trip's asset and reports both the old and
			// new quantities.
			instrumentation.Info($"Updating inventory in compartment {compartment} for product '{item?.Description ?? "Not Found"}' on truck '{asset?.AssetID ?? "Not Found"}' from {origCompQty:F2}{item?.Uom ?? ""} to {compInv.Quantity:F2}{item?.Uom ?? ""}", AppConstants.g_AUDITTYPE_COMPARTMENT_INVENTORY_UPDATE, associatedObject, objectType);
			return compInv.Quantity;
		}

		public void ClearCompartmentInventory(Guid itemRefId, string compartment) {
			if (string.IsNullOrEmpty(compartment)) {
				return;
			}
			var compInv					= database.GetTable<CompartmentInventory>().ToList()
				.FirstOrDefault(i => i.ItemRefId == itemRefId && 
					i.Compartment.Trim().Equals(compartment.Trim(), StringComparison.OrdinalIgnoreCase));
			if (compInv == null) {
				compInv					= new CompartmentInventory {
					ItemRefId				= itemRefId,
					Compartment				= compartment.Trim(),
					Quantity				= 0
				};
			}
			// The quantity held before clearing is kept so the same amount can be taken out of the
			// BOL balances.
			var compInvQty				= compInv.Quantity;
			compInv.Quantity			= 0.0d;
			database.UpdateCompartmentInventory(compInv);
			var item					= database.GetItem(itemRefId);
			var trip					= database.GetTrip();
			Guid tripAssetRefId			= trip?.ActiveTripAssetRefId ?? Guid.Empty;
			var asset					= database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == tripAssetRefId);
			instrumentation.Info("Clearing compartment " + compartment + " inventory on truck '" +  
									(asset?.AssetID ?? "Not Found") + "' for product '" + (item?.Description ?? "Not Found") + "'", AppConstants.g_AUDITTYPE_COMPARTMENT_INVENTORY_UPDATE, asset?.AssetRefId, "Asset");

			// BOLs are drained oldest first: clearing 300 from a compartment with BOLs of 200 and
			// 500 empties the first and leaves 400 on the second.
			var bolInventories			= database.GetBolInventoriesForItem(itemRefId).OrderBy(i => i.OpenDate);
			if (bolInventories.Any()) {
				while (compInvQty > 0) {
					var prodBol			= bolInventories.Where(b => b.Quantity > 0).FirstOrDefault();
					if (prodBol == null) {
						break;
					}
					// What is to be removed from bol
					var amountToDecBol	= compInvQty;
					if (prodBol.Quantity < compInvQty) {
						amountToDecBol	= prodBol.Quantity;
					}

					// The in-memory quantity is reduced too, so the next pass skips BOLs that are
					// now empty.
					prodBol.Quantity	= prodBol.Quantity - amountToDecBol;
                    UpdateBolInventory(prodBol.ItemRefId, prodBol.BOLNumber, amountToDecBol * -1);
					compInvQty			= compInvQty - amountToDecBol;
				}
			}
		}

		/**
		 * UpdateBolInventory
		 * 
		 * @param itemRefId			reference id for the product/item
		 * @param bolNumber			BOL to be updated
		 * @param quantity			quantity to be added to that BOL
		 * @return					updated quantity for that BOL
		 */
		public double UpdateBolInventory(Guid itemRefId, string bolNumber, double quantity, DateTimeOffset? bolDate = null) {
			// Looks up the BOL by item and exact BOL number; a new BOL is opened with the given
			// date or now.
			var bolInv					= database.GetTable<BolInventory>(i => i.ItemRefId == itemRefId && i.BOLNumber == bolNumber).FirstOrDefault();
			if (bolInv == null) {
				bolInv					= new BolInventory {
					ItemRefId				= itemRefId,
					BOLNumber				= bolNumber,
					Quantity				= 0,
					OpenDate				= bolDate ?? DateTimeOffset.Now
				};
			}
			bolInv.Quantity				= bolInv.Quantity + quantity;
			// Rounded to one decimal and floored at 0: 120.0 minus 130.0 leaves 0, not -10.
			bolInv.Quantity				= Math.Max(Math.Round(bolInv.Quantity, 1), 0.0d);
			database.UpdateBolInventory(bolInv);
			return bolInv.Quantity;
		}

		public void ClearBolInventory(Guid itemRefId, string bolNumber) {
			// Creates the BOL row at zero if it does not exist, so clearing always leaves a stored
			// zero balance.
			var bolInv					= database.GetTable<BolInventory>(i => i.ItemRefId == itemRefId && i.BOLNumber == bolNumber).FirstOrDefault();
			if (bolInv == null) {
				bolInv					= new BolInventory {
					ItemRefId				= itemRefId,
					BOLNumber				= bolNumber,
					Quantity				= 0,
					OpenDate				= DateTimeOffset.Now
				};
			}
			bolInv.Quantity				= 0.0d;
			database.UpdateBolInventory(bolInv);
		}

		/**
		 * GetCompatibilityMatrix
		 * 
         * @param itemSubGroup  filter
         * 
		 * @return					Dictionary with key of SubGroup and value of list of compatible subgroups
		 */
		public Dictionary<string, List<string>> GetCompatibilityMatrix(string itemSubGroup = null) {
			// Maps each sub-group to the sub-groups its rows list as compatible; with a filter
			// only that sub-group's rows are kept, and keys are upper-cased.
			var matrixGrouping          = database.GetTable<ProductCompatibilityMatrix>().GroupBy(m => m.ItemSubGroup);
            if (itemSubGroup != null) {
                matrixGrouping          = matrixGrouping.Where(group => group.Key.ToUpper() == itemSubGroup.ToUpper());
            }
			var matrix					= matrixGrouping.ToDictionary(group => group.Key.ToUpper(), 
				group => group.Select(g => g.CompatibleSubGroup).ToList());
			// When a sub-group is given, the result always holds an entry under that exact string
			// which includes the sub-group itself, so a class is always compatible with itself.
			if (itemSubGroup != null) {
				if (!matrix.TryGetValue(itemSubGroup, out var comps)) {
					comps					= new List<string>();
				}
				if (!comps.Contains(itemSubGroup, StringComparer.Create(CultureInfo.CurrentCulture, true))) {
					comps.Add(itemSubGroup);
				}
				matrix[itemSubGroup]	= comps;
			}
			return matrix;
		}

		/// <summary>
		/// Determines whether this instance is product compatible the specified assetClass itemSubGroup matrix.
		/// </summary>
		/// <returns><c>true</c> if this instance is product compatible the specified assetClass itemSubGroup matrix; otherwise, <c>false</c>.</returns>
		/// <param name="assetClass">Asset class.</param>
		/// <param name="itemSubGroup">Item sub group.</param>
		/// <param name="matrix">Matrix.</param>
		public bool IsProductCompatible(string assetClass, string itemSubGroup, Dictionary<string, List<string>> matrix) {
			bool isCompatible			= false;
			// A blank class or sub-group is treated as compatible, as is an exact match ignoring
			// case.
			if (string.IsNullOrWhiteSpace(assetClass) || string.IsNullOrWhiteSpace(itemSubGroup)) {
				isCompatible			= true;
			}
			else if (!assetClass.Equals(itemSubGroup ?? string.Empty, StringComparison.OrdinalIgnoreCase)) {
				// Otherwise the asset class must be a key whose list contains the sub-group: class
				// "DIESEL" with list ["GAS"] accepts "GAS" and rejects "OIL".
				if (matrix.TryGetValue(assetClass ?? string.Empty, out var compatibilities)) {
					isCompatible		= compatibilities.Contains(itemSubGroup ?? string.Empty, StringComparer.Create(CultureInfo.CurrentCulture, true));
				}
			}
			else {
				isCompatible			= true;
			}
			return isCompatible;
		}
		/// <summary>
		/// Determines whether the target sub group is compatible with the specified item sub group.
		/// </summary>
		/// <returns><c>true</c> if the target sub group is compatible with the item sub group; otherwise, <c>false</c>.</returns>
		/// <param name="itemSubGroup">Item sub group.</param>
		/// <param name="targetSubGroup">Target sub group.</param>
		public bool IsProductCompatible(string itemSubGroup, string targetSubGroup) {
			// Builds the matrix filtered to the first sub-group, then runs the three-argument
			// check.
			var matrix					= GetCompatibilityMatrix(itemSubGroup);
			return IsProductCompatible(itemSubGroup, targetSubGroup, matrix);
		}

		/// <summary>
		/// Gets the products that are compatible with the given item subgroup
		/// </summary>
		/// <returns>The products for substitution.</returns>
		/// <param name="subGroup">Sub group as a string</param>
		public List<Inventory> GetProductsForSubstitution(string subGroup) {
			List<string> subgroups;
			var retData					= new List<Inventory>();
			var trip					= database.GetTrip();
			// Only inventory on the active trip asset is considered.
			var inventory				= database.GetInventoryForVehicle(trip.ActiveTripAssetRefId);

			if (GetCompatibilityMatrix(subGroup).TryGetValue(subGroup, out subgroups)) {

				// Returns items on hand in any sub-group compatible with the given one, compared
				// ignoring case, including the sub-group itself.
				return inventory.Where(i => subgroups.Contains(i.ItemSubGroup, StringComparer.Create(CultureInfo.CurrentCulture, true)) && i.QtyOH > 0).ToList();
			}
			return retData;
		}

		public IEnumerable<Asset> GetUndeliveredAssets(Guid customerRefId, string itemSubGroup, IEnumerable<Guid> currentFillRefIds, string assetGroupingKey = null, bool excludeAllPrevious = true) {
			// Filled flags start from the fills on the current line; by default every asset that
			// has any stored fill record is also marked filled.
			List<Guid> totalFills			= currentFillRefIds.ToList();
			if (excludeAllPrevious) {
				var distinctAssetRefIds = database.GetTable<AssetFillingRecord>().Select(ar => ar.AssetRefId).Distinct();
				totalFills.AddRange(distinctAssetRefIds.Where(ar => ar.HasValue).Select(id => id.Value));
			}
			// Uses the reverse matrix so assets are kept when their class can take the product's
			// sub-group.
			var compatibilityMatrix		= GetReverseCompatibilityMatrix(itemSubGroup);
			var assets					= database.GetCustomerAssets(customerRefId, assetGroupingKey).Where(a => IsProductCompatible(itemSubGroup, a.AssetClass, compatibilityMatrix)).ToList();
			// Assets are returned whether filled or not; AlreadyFilled is set on each so callers
			// can filter.
			assets.ForEach(a => { a.AlreadyFilled = totalFills.Contains(a.AssetRefId); });
			return assets;
		}

		public IEnumerable<Asset> GetCompatibleTransientAssets(Guid customerRefId, string itemSubGroup, string assetGroupingKey = null) {
			var compatibilityMatrix		= GetReverseCompatibilityMatrix(itemSubGroup);
			// Keeps only transient assets of the customer whose class can take the sub-group.
			var assets					= database.GetCustomerAssets(customerRefId, assetGroupingKey).ToList().Where(a => string.Equals(a.AssetType, "transient", StringComparison.OrdinalIgnoreCase) && IsProductCompatible(itemSubGroup, a.AssetClass, compatibilityMatrix));
			return assets;
		}

		/**
		 * GetReverseCompatibilityMatrix
		 *
		 * @return				dictionary with key of item-sub-group and value as list of compatible lesser capacity sub-groups
		 */
		Dictionary<string, List<string>> GetReverseCompatibilityMatrix(string itemSubGroup) {
			// Keyed by compatible sub-group and listing the sub-groups that can be delivered into
			// it, the reverse of GetCompatibilityMatrix; keys are upper-cased.
			var matrixGrouping          = database.GetTable<ProductCompatibilityMatrix>().GroupBy(m => m.CompatibleSubGroup);
            if (itemSubGroup != null) {
                matrixGrouping          = matrixGrouping.Where(group => group.Key.ToUpper() == itemSubGroup.ToUpper());
            }
			var matrix					= matrixGrouping.ToDictionary(group => group.Key.ToUpper(),
				group => group.Select(g => g.ItemSubGroup).ToList());
			return matrix;
		}

		public void InitializeBolInventory() {
			// Runs only when no BOL balances exist yet and a trip is present, so calling it again
			// does not double-count.
			if (!database.GetTable<BolInventory>().Any() &&
					database.HasTrip()) {
				var lds						= database.GetTable<LoadDetail>(ld => ld.BolNumber != null && ld.BolNumber != "");
				foreach (var ld in lds) {
					var load				= database.GetLoad(ld.LoadRefId);
					// Each loaded line with a BOL number adds its net quantity to that trimmed
					// BOL; the open date is the load's arrival time, or now when there is none.
					UpdateBolInventory(ld.ItemRefId, ld.BolNumber.Trim(), ld.NetQtyLoaded ?? 0, new DateTimeOffset(load?.Rta ?? DateTime.Now));
				}
			}
		}

		/// <summary>
		/// Automatically splits the given quantity across the BOLs.
		/// </summary>
		/// <returns>The new split order details.</returns>
		/// <param name="originalDetail">Original detail.</param>
		/// <param name="splitQuantity">Split quantity.</param>
		/// <param name="compartment">Compartment.</param>
		/// <param name="emptyBol">Empty bol.</param>
		/// <param name="splitBols">Split bols.</param>
		/// <param name="asset">Asset.</param>
		/// <param name="isDropSale">If set to <c>true</c> is drop sale.</param>
		/// <param name="fuelStartTime">Fuel start time.</param>
		/// <param name="fuelEndTime">Fuel end time.</param>
		/// <param name="isManual">If set to <c>true</c> is manual.</param>
		/// <param name="meterNumber">Meter number.</param>
		/// <param name="meterSaleNumber">Meter sale number.</param>
		/// <param name="unitNumber">Unit number.</param>
		/// <param name="wasScanned">If set to <c>true</c> was scanned.</param>
		public List<OrderDetail> AutoSplitBOLs(OrderDetail originalDetail, decimal splitQuantity, string compartment, string emptyBol, 
				IEnumerable<BolViewModel> splitBols, Asset asset = null, bool isDropSale = false, 
				DateTime? fuelStartTime = null, DateTime? fuelEndTime = null, bool isManual = false, 
				int meterNumber = 0, int? meterSaleNumber = null, string unitNumber = null, bool wasScanned = false) {
			// Each pass creates one split line drawn from one BOL until the whole quantity is
			// allocated.
			var diff				= Convert.ToDouble(splitQuantity);
			var newLines			= new List<OrderDetail>();
			while (diff > 0.0d) {
				// The copy is marked as a split in its notes and keeps a link to the line it came
				// from.
				var newOrderDetail				= new OrderDetail(originalDetail.OrderRefId, originalDetail, false, true);
				newOrderDetail.LineNotes		= $"***SPLIT***\n{newOrderDetail.LineNotes}";
				newOrderDetail.SplitFromDetailRefId	= originalDetail.DetailRefId;
				// If We have a fill asset create a record
				AssetFillingRecord assignedFill	= null;
				// When an asset is given, each split line gets its own fill record marked full;
				// its BOL and quantity are filled in below.
				if (asset != null) {
					assignedFill				= new AssetFillingRecord {
						OrderDetailRefId	= newOrderDetail.DetailRefId,
						ItemRefId			= newOrderDetail.ItemRefId,
						AssetBarcode		= asset.AssetBarcode,
						AssetRefId			= asset.AssetRefId,
						CustomerAssetId		= asset.AssetID,
						StartTime			= fuelStartTime ?? DateTime.Now,
						EndTime				= fuelEndTime ?? DateTime.Now,
						Compartment			= compartment,
						IsManual			= isManual,
						IsFull 				= true,
						IsDropSale      	= isDropSale,
						MeterNumber			= meterNumber,
						MeterSaleNumber		= meterSaleNumber,
						AssetDescription	= asset.Description,
						UnitNumber			= unitNumber,
						WasScanned			= wasScanned
					};
					newOrderDetail.AssetFillingRecords.Add(assignedFill);
				}
				double amount				= 0;
				BolViewModel bol;
				// Calculated amount to be split
				var nextBol					= splitBols.Where(b => b.Quantity > 0);
				if (nextBol.Any()) {
					bol						= nextBol.FirstOrDefault();
					// A BOL may be overdrawn by up to 2%: 505 against a BOL of 500 takes all 505
					// from it, while 800 against BOLs of 500 and 300 takes 500, then 300.
					if (diff > (bol.Quantity * 1.02f)) {
						// If the diff gives us more than whats required set to maximum allowable
						amount				= bol.Quantity;
					} else {
						amount				= diff;
					}
					
				} else {
					// When no BOL has stock left, the remainder goes onto a single NOBOL line,
					// which ends the loop.
					amount					= diff;
					// Add to an empty/blank bol
					var added				= new BolViewModel {
						ItemRefId			= newOrderDetail.ItemRefId,
						BOLNumber			= "NOBOL",
						Quantity			= diff,
						OpenDate			= DateTime.Now,
					};
					bol						= added;
				}
				// Something to add to the order
				newOrderDetail.BOL			= bol.BOLNumber;
				// Reducing the view-model quantity makes the next pass pick the next BOL with
				// stock.
				bol.Quantity				-= amount;
				diff						-= amount;
				newOrderDetail.ResolvedDeliveredQuantity	= newOrderDetail.ResolvedDeliveredQuantity + amount;
				if (assignedFill != null) {
					assignedFill.BolNumber	= bol.BOLNumber;
					assignedFill.Quantity	= amount;
				}
				

				// Reduce inventory balance for BOL
				UpdateBolInventory(newOrderDetail.ItemRefId, newOrderDetail.BOL, amount * -1);

				newOrderDetail.IsDelivered	= true;
				// Totals and tax are recalculated from the line's Qty before the split line is
				// saved.
				newOrderDetail.ItemTotalPrice	= newOrderDetail.CalculateItemTotal(newOrderDetail.Qty ?? 0.0);
				newOrderDetail.ItemTotalTax	= newOrderDetail.CalculateTax(newOrderDetail.Qty ?? 0.0);
				newOrderDetail.ItemTotal	= newOrderDetail.CalculateItemTotal(newOrderDetail.Qty ?? 0.0);
				database.SaveOrderDetail(newOrderDetail);
				// Audit records are written only when an asset fill was created: a readable fill
				// line, the fill record as JSON, and the delivered quantity.
				if (assignedFill != null) {
					var orderNumber			= database.GetTable<Order>()
												.SingleOrDefault(o => o.OrderRefId == newOrderDetail.OrderRefId)?.OrderNo;
					database.CreateAuditRecord($"Asset on order '{orderNumber}' with barcode '{asset?.AssetBarcode}' filled at '{assignedFill.EndTime}' with {assignedFill.Quantity:F1} of '{newOrderDetail.ItemID}' via register '{meterNumber}'", AppConstants.g_AUDITTYPE_MOBILE, LogLevel.INFO, newOrderDetail?.DetailRefId, "OrderDetail");
					database.CreateAuditRecord(JsonConvert.SerializeObject(assignedFill), AppConstants.g_AUDITTYPE_ASSETFILL_AUDIT, LogLevel.INFO, newOrderDetail?.DetailRefId, "OrderDetail");
					database.CreateAuditRecord($"{newOrderDetail.ResolvedDeliveredQuantity:F1}{newOrderDetail.Uom} delivered on line '{newOrderDetail.LineNum}' for product '{newOrderDetail.ItemID}' in order '{orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, LogLevel.INFO, newOrderDetail?.DetailRefId, "OrderDetail");
				}
				// Logged only when the BOL lands exactly on zero, so an overdrawn BOL is not
				// reported here.
				if (bol.Quantity == 0) {
					database.CreateAuditRecord($"BOL {bol.BOLNumber} has been fully allocated. Remaining={bol.Quantity:F1}", "BOL_COMPLETED", LogLevel.INFO, newOrderDetail.DetailRefId, "OrderDetail");
				}

				newLines.Add(newOrderDetail);
			}

			return newLines;
		}

		public virtual InventoryReportContext GetInventoryReportContext(bool includeEmpty = false) {
			var invReport			= new InventoryReportContext {
				Vehicle				  = appSettings.TruckName,
				DriverID			  = appSettings.UserName,
				DriverFirstName		  = appSettings.UserFirstName,
				DriverLastName		  = appSettings.UserLastName,
			};
			var invList				= new List<InventoryReportItem>();
			var activeTrip			= database.GetTrip();
			// The report covers only inventory at the active trip asset's location.
			var truckInventoryLocation = database.GetInventoryLocationRefIdForAssociatedObject(activeTrip.ActiveTripAssetRefId);
			var truckInventories	= database.GetCurrentInventory().Where(i => i.InventoryLocationRefID == truckInventoryLocation).ToList();
			var compartmentInventories = new Dictionary<Guid, List<CompartmentInventory>>();
			var bolInventories		= new Dictionary<Guid, List<BolInventory>>();
            var leftOnRoute			= GetRemainingProductsOnRoute();
            var loadItemGroup		= GetUnstartedLoadDetails();
			truckInventories.ForEach(inv => {
				// Negative on-hand quantities are clamped to 0 on the fetched rows before
				// reporting.
				inv.QtyOH = Math.Max(0.0f, inv.QtyOH);
				var compInvs = database.GetCompartmentInventoriesForItem(inv.ItemRefID).OrderBy(c => c.Compartment).ToList();
				if (!includeEmpty) {
					compInvs = compInvs.Where(i => i.Quantity > 0.0d).ToList();
				}
				compartmentInventories.Add(inv.ItemRefID, compInvs);
				// The NOBOL placeholder is left out of the BOL list; unless includeEmpty is set,
				// empty compartments and BOLs are dropped too.
				var bols = database.GetBolInventoriesForItem(inv.ItemRefID).Where(i => i.BOLNumber != "NOBOL").OrderBy(b => b.OpenDate).ToList();
				if (!includeEmpty) {
					bols = bols.Where(i => i.Quantity > 0.0d).ToList();
				}
				bolInventories.Add(inv.ItemRefID, bols);
			});
			// UOM codes are expanded to descriptions through the UOMExpansion lookup; an unknown
			// code is shown as the code itself.
			var uomExpansions		= database.GetTable<Lookup>().Where(l => l.LookupType == "UOMExpansion")
				.ToLookup(l => l.DataValue, l => l.Description);
			foreach (var inv in truckInventories) {
				var item			= database.GetItem(inv.ItemRefID);
				var loadIG			= loadItemGroup.FirstOrDefault(i => i.Key == inv.ItemRefID);

				// Quantities are rounded to one decimal with banker's rounding, so 2.25 shows as
				// 2.2 and 2.35 as 2.4.
				var report			= new InventoryReportItem(AppResources.Culture) {
					ItemRefId			= inv.ItemRefID,
					ItemID				= inv.ItemID ?? item?.ItemId ?? "",
					ItemDescription		= inv.ItemDescription ?? item?.Description ?? "",
					Group				= (item?.ItemGroupName ?? ""),
					SubGroup			= (item?.ItemSubGroupName ?? ""),
					QtyOH				= Math.Round(inv.QtyOH, 1, MidpointRounding.ToEven),
					UOMExpansion		= uomExpansions[inv.Uom ?? item?.Uom ?? ""].FirstOrDefault() ?? 
											inv.Uom ?? item?.Uom ?? "",
					UOM					= inv.Uom ?? item?.Uom ?? "",
					EPACode				= (item?.EPACode ?? ""),
					QtyOnRoute			= Math.Round(leftOnRoute.FirstOrDefault(i => i.ItemRefId == inv.ItemRefID)?.QtyOnRoute ?? 0, 1, MidpointRounding.ToEven),
					QtyToLoad			= Math.Round(loadIG?.Sum(i => i.OrderQty) ?? 0, 1, MidpointRounding.ToEven),
				};
				if (compartmentInventories.ContainsKey(inv.ItemRefID)) {
					report.Compartments	= compartmentInventories[inv.ItemRefID];
				}
				if (bolInventories.ContainsKey(inv.ItemRefID)) {
					report.BOLs			= bolInventories[inv.ItemRefID];
				}
				invList.Add(report);
			}
			// Items still needed on route but absent from the truck are appended with zero on hand
			// so shortages appear in the report.
			var itemsOnRouteNotInInventory = leftOnRoute.Select(i => i.ItemRefId).Except(invList.Select(r => r.ItemRefId));
			foreach (var item in leftOnRoute.Where(i => itemsOnRouteNotInInventory.Contains(i.ItemRefId))) {
				var loadIG			= loadItemGroup.FirstOrDefault(i => i.Key == item.ItemRefId);
				var report			= new InventoryReportItem(AppResources.Culture) {
					ItemRefId			= item.ItemRefId,
					ItemID				= item.ItemID,
					ItemDescription		= item.ItemDescription,
					Group				= item.Group,
					SubGroup			= item.SubGroup,
					QtyOH				= 0,
					QtyOnRoute			= Math.Round(item.QtyOnRoute, 1, MidpointRounding.ToEven),
					QtyToLoad			= Math.Round(loadIG?.Sum(i => i.OrderQty) ?? 0, 1, MidpointRounding.ToEven),
					UOMExpansion		= uomExpansions[item.UOM].FirstOrDefault() ?? item.UOM,
					UOM					= item.UOM ?? "",
					EPACode				= item.EpaCode ?? ""
				};
				invList.Add(report);
			}
			// Unless includeEmpty is set, items with nothing on hand and nothing on route are
			// dropped; items are sorted by description either way.
			if (!includeEmpty) {
				invReport.Items			= invList.OrderBy(i => i.ItemDescription).Where(i => i.QtyOH > 0 || i.QtyOnRoute > 0).ToList();
			} else {
				invReport.Items			= invList.OrderBy(i => i.ItemDescription).ToList();
			}
			return invReport;
		}

		public InventorySnapshotDTO BuildInventorySnapshot(string operation, Guid operationParentRefId) {
			var activeTrip				= database.GetTrip();
			var snapshot				= new InventorySnapshotDTO {
				operation					= operation,
				operationId					= operationParentRefId,
				tripRefId					= activeTrip.TripRefId,
				inventoryDate				= DateTimeOffset.Now,
			};
			var inventoryList			= new List<ProductInventorySnapshotDTO>();
			// Uses the full report, including empty items, so the snapshot also records zero
			// balances.
			var report					= GetInventoryReportContext(true);
			var itemsOnOrders			= GetProductsOnOrders().Select(i => i.ItemRefId);
			var itemsOnLoads			= GetProductsOnLoads().Select(i => i.ItemRefId);
			// An item is on the trip if it appears on any stored order or load.
			var itemsOnTrip				= itemsOnOrders.Union(itemsOnLoads).ToList();

			report.Items.ForEach(i => {
				var compartments		= i.Compartments;
				var isOnTrip			= itemsOnTrip.Contains(i.ItemRefId);
				// Items with compartments produce one row per compartment; an emptied compartment
				// is sent with a blank name.
				if (compartments.Any()) {
					compartments.ForEach(c => {
						var invValue			= new ProductInventorySnapshotDTO {
							itemRefId				= c.ItemRefId,
							itemId					= i.ItemID,
							quantity				= c.Quantity,
							compartment				= c.Quantity <= 0 ? string.Empty : c.Compartment,
							onTrip					= isOnTrip
						};
						inventoryList.Add(invValue);
					});
				} else {
					// Items without compartments produce a single row with their total on hand and
					// no compartment.
					var invValue			= new ProductInventorySnapshotDTO {
						itemRefId				= i.ItemRefId,
						itemId					= i.ItemID,
						description				= i.ItemDescription,
						compartment				= null, // Non-compartment item
						quantity				= i.QtyOH,
						onTrip					= isOnTrip
					};
					inventoryList.Add(invValue);
				}
			});

			snapshot.inventory			= inventoryList;
			
			return snapshot;
		}

		/// <summary>
		/// Enques an event to the message queue to be sent to the server (if its available)
		/// </summary>
		/// <param name="operation">Operation.</param>
		/// <param name="operationParentRefId">Operation parent reference identifier.</param>
		public void EnqueueInventorySnapshot(string operation, Guid operationParentRefId) {
			var inventory					= BuildInventorySnapshot(operation, operationParentRefId);
			// The snapshot is built even when no auth token is present, but it is queued only when
			// one is.
			var msg							= solneRenMsg.CreatePODMessage(appSettings, Msgs.PostInventorySnapshot);
			if (!msg.authToken.IsEmpty) {
				msg.messageData.Add("inventory", inventory);
				var msgData					= JsonConvert.SerializeObject(new TransportMessage {
					msg							= msg
				});
				var m						= new MessageQ {
					MsgData						= msgData,
					MsgType						= Msgs.PostInventorySnapshot
				};
				database.SaveMessageQ(m);
			}
		}

		public bool ShouldGetUnderDeliverWarning(double ordered, double delivered, double backordered, bool isBulk) {
			var underDelThreshold	= database.GetPreferenceValue<double>(AppConstants.g_BULK_UNDERDELIVER_REASON_VARIANCE_PREFERENCE_KEY, AppConstants.g_BULK_UNDERDELIVER_REASON_VARIANCE_DEFAULT_VALUE);
			bool boEditable 		= database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_PREFERENCE_KEY, AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_DEFAULT_VALUE);

			// All three quantities are taken as absolute values, so returns entered as negatives
			// compare the same way.
			double deliv			= Math.Abs(delivered);
			double order			= Math.Abs(ordered);
			double backorder 		= Math.Abs(backordered);
			// When backorder quantity is editable, backordered amounts count as delivered for this
			// check.
			if (boEditable) {
				deliv				+= backorder;
			}
			if (deliv == 0.0) {
				return true; // no delivery
			}
			// Ordered 1000 and delivered 850 with a 90 threshold gives 85%, so a bulk line warns;
			// at 950 (95%) it does not. A packaged line warns on any shortfall.
			if (order - deliv > 0){ 
				if (!isBulk) {
					return true; // non bulk product delivered underorder
				} else {
					if (((deliv / order) * 100) <= Convert.ToDouble(underDelThreshold)) {
						return true; // under-threshold delivery for bulk products delivery
					}
				}
			}
			return false;                  
		}

		public Tuple<double, double> GetGallonsLoadedOnBolForProduct(string bol, Guid itemRefId) {
			// Returns gross then net totals for the BOL and item across all load details; missing
			// values count as 0.
			var lds				= database.GetTable<LoadDetail>().Where(ld => ld.BolNumber == bol && ld.ItemRefId == itemRefId);
			return new Tuple<double, double>(lds.Sum(d => d.ResolvedGrossQuantity.GetValueOrDefault()), 
												lds.Sum(d => d.ResolvedNetQuantity.GetValueOrDefault()));
		}
	}
}
