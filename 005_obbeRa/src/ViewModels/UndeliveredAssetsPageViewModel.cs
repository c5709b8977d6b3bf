/*
 * Lists a customer's undelivered assets of one asset class, lets the driver filter them and pick
 * one, and returns the chosen asset to the previous page. InitializeAsync reads the navigation
 * parameters, merges undelivered and compatible transient assets into _allAssets, and FilterAssets
 * derives the bound UndeliveredAssets list from it. Picking an asset that has no barcode either
 * auto-generates one or opens the assign-barcode popup. In the popup, hardware scans arrive
 * through a BarcodeEvent subscription and camera scans through ProcessCameraScan, and both end in
 * ProcessBarcode. AssignBarcodeCommand then saves the asset, audits the change and navigates back.
 * barcodeScannedToken is the shared subscription state that the assign and cancel commands and
 * Dispose release.
 */
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using Plugin.Media;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using XCT.Popups.Prism;

namespace obbeRa.ViewModels
{
	public class UndeliveredAssetsPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Raised by ScanBarcodeCommandHandler only on a physical device where CanUseCamera is
		/// true. A barcode read by the camera re-enters this class through ProcessCameraScan.
		/// </summary>
		public event EventHandler CameraScanRequested;

		private Guid _customerRefId;
		private string _customerid;
		private Order _order;
		/// <summary>
		/// Set by SelectAsset or AssignNewBarcodeCommand. AssignBarcodeCommand writes the pending
		/// barcode into it, so one of those must have run first.
		/// </summary>
		private Asset _selectedAsset;
		/// <summary>
		/// Optional parameter, null when absent. It is passed to every podHelpers asset query and
		/// forwarded to the new asset page as "parentAccountNumber".
		/// </summary>
		private string _assetGroupingKey;
		/// <summary>
		/// When true, InitializeAsync keeps only tank assets. The flag is also forwarded to the new
		/// asset page.
		/// </summary>
		private bool _isDropSale;

		/// <summary>
		/// Holds the BarcodeEvent subscription while the assign popup listens for hardware scans,
		/// and is null when no subscription is held.
		/// </summary>
		private SubscriptionToken barcodeScannedToken;

		// Services.
		private readonly INavigationService navigationService;
		private readonly IDeliveryDb database;
		private readonly IInstrumentation instrumentation;
		private readonly IEventAggregator eventAggregator;
		private readonly IDeviceService deviceService;
		private readonly IPODHelpers podHelpers;
		private readonly IPopupService popupService;

		public UndeliveredAssetsPageViewModel(
			INavigationService navigationService,
			IDeliveryDb database,
			IUserPrompts userPrompts,
			IInstrumentation instrumentation,
			IEventAggregator eventAggregator,
			IDeviceService deviceService,
			IPODHelpers podHelpers,
			IPopupService popupService
		)
		{
			// Services.
			this.instrumentation = instrumentation;
			this.eventAggregator = eventAggregator;
			this.deviceService = deviceService;
			this.podHelpers = podHelpers;
			this.popupService = popupService;
			this.userPrompts = userPrompts;

			this.database = database;
			this.navigationService = navigationService;

			// Takes object so it can be bound to list items and also executed from OnNavigatedTo.
			// Any argument that is not an Asset is ignored.
			SelectAssetCommand = new DelegateCommand<object>(async (obj) =>
			{
				var asset = obj as Asset;

				if (asset != null)
					await SelectAsset(asset);
			});

			AddNewAssetCommand = new DelegateCommand(async () =>
			{
				// See if the user wants to auto-generate a barcode.
				var autoGenerateBarcode = await userPrompts.ConfirmAsync(
					AppResources.UndeliveredAssetsPage_GenerateBarcodeConfirmText,
					AppResources.Global_Question,
					AppResources.UndeliveredAssetsPage_AutogenerateBarcodeConfirmOkText,
					AppResources.UndeliveredAssetsPage_AutogenerateBarcodeConfirmCancelText);

				// With auto-generation confirmed, the barcode is the customer id, an underscore
				// and the current UTC tick count, such as "C100_" followed by digits. Otherwise an
				// empty string is sent.
				var parameters = new NavigationParameters
				{
					{ "customerRefId", this._customerRefId },
					{ "customerId", this._customerid },
					{ "parentAccountNumber", this._assetGroupingKey },
					{ "assetClass", this._assetClass },
					{ "dropSale", this._isDropSale },
					{ "barcode", autoGenerateBarcode ? $"{_customerid}_{DateTime.UtcNow.Ticks}" : string.Empty }
				};

				var iOSPage = Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS;
				const string onNavigateToAddAssetPage =
					"NavigationPage/NewAssetPage"; // This page should have navigation page since we are navigating via immediate parent.

				await navigationService.NavigateAsync(
					iOSPage
					? "NewAssetPage"
					: onNavigateToAddAssetPage,
					parameters,
					useModalNavigation: !iOSPage, // The AddNewAssetPage is in a NavigationPage for modal display, which breaks our complex navigation for options menu.
					animated: true);
			},
			() => CanAddAssets).ObservesProperty(() => CanAddAssets);
			// Confirms the pending AssetBarcode for the selected asset. It unsubscribes before
			// prompting, so scans arriving during or after the prompt can no longer change
			// AssetBarcode.
			AssignBarcodeCommand = new DelegateCommand(async () =>
			{
				// First unsubscribe.
				eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeScannedToken);
				barcodeScannedToken = null;

				// See if the user wants to assign a barcode.
				var result = await userPrompts.ConfirmAsync(
					string.Format(AppResources.UndeliveredAssetsPage_AssignNewBarcodeConfirmTextFormat, AssetBarcode, AssetID),
					AppResources.Global_Confirm,
					AppResources.Global_Yes,
					AppResources.Global_No
				);

				if (!result)
					return;

				ShowAssignBarcodePopup = false;

				// Log differently if we overwrite.
				var replacedBarcode = true;
				// replacedBarcode stays true only when the asset already had a non-empty barcode.
				// It only chooses which audit message is written.
				if (string.IsNullOrEmpty(_selectedAsset.AssetBarcode))
				{
					replacedBarcode = false;
				}

				var prevBarcode = _selectedAsset.AssetBarcode;

				// Assign and save.
				_selectedAsset.AssetBarcode = AssetBarcode;
				// The asset is marked IsNew and saved before the audit record is written, and the
				// record points at it through AssetRefId.
				_selectedAsset.IsNew = true;
				database.SaveAsset(_selectedAsset);

				string logInfoEntry = $"Added barcode {AssetBarcode} to asset with ID {_selectedAsset.AssetID}";
				if (replacedBarcode)
				{
					logInfoEntry = $"Updated barcode for asset with ID {_selectedAsset.AssetID} from {prevBarcode} to {AssetBarcode}";
				}

				database.CreateAuditRecord(
					logInfoEntry,
					"BARCODE_UPDATE",
					Models.DataModel.Audit.LogLevel.Information,
					_selectedAsset.AssetRefId,
					nameof(Asset)
				);

				// Reset state.
				AssetBarcode = null;
				AssetID = null;
				// AssetBarcode and AssetID are cleared before navigating back, so the popup fields
				// start empty if this page is shown again.
				ReturnSelectedAsset(_selectedAsset);
			});
			// Replaces the barcode of an asset that may already have one. It reuses the popup and
			// the scan subscription that SelectAsset sets up for an asset with no barcode.
			AssignNewBarcodeCommand = new DelegateCommand<Asset>(async (asset) =>
			{
				var result = await userPrompts.ConfirmAsync(
					string.Format(AppResources.UndeliveredAssetsPage_AssignReplacementBarcodeConfirmTextFormat, asset.AssetID),
					AppResources.UndeliveredAssetsPage_AssignReplacementBarcodeConfirmTitle,
					AppResources.Global_Yes,
					AppResources.Global_No);

				if (!result)
					return;

				_selectedAsset = asset;
				AssetID = asset.AssetID;

				ShowAssignBarcodePopup = true;
				barcodeScannedToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(obj =>
				{
					if (_safeToScan)
					{
						// Scanners may end a read with a line break. TrimEnd turns "ABC123\r\n"
						// into "ABC123".
						var barcode = obj.Barcode.TrimEnd(new char[] { '\r', '\n' });
						instrumentation.Info($"Product barcode '{barcode}' scanned", AppConstants.g_AUDITTYPE_MOBILE, _customerRefId, Customer.EntityType);

						ProcessBarcode(barcode);
					}
				});
			});
			// Drops the scan subscription and the pending values but leaves _selectedAsset set. A
			// later AssignNewBarcodeCommand or SelectAsset overwrites it.
			CancelAssignBarcodeCommand = new DelegateCommand(() =>
			{
				// First unsubscribe.
				eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeScannedToken);
				barcodeScannedToken = null;

				// Clear out state.
				AssetBarcode = null;
				AssetID = null;

				// Hide popup.
				ShowAssignBarcodePopup = false;
			});
			ScanBarcodeCommand = new DelegateCommand(async () => await ScanBarcodeCommandHandler(), () => CanUseCamera)
				.ObservesProperty(() => CanUseCamera);
			LaunchMapCommand = new DelegateCommand<Asset>(async (arg) =>
			{
				// A missing latitude or longitude becomes 0 before the IsEmpty check.
				var location = new Location(arg.Latitude ?? 0, arg.Longitude ?? 0);

				if (!location.IsEmpty())
				{
					// An asset whose CustomerRefId differs from this customer's is one of the
					// merged transient assets, so an alert is shown instead of opening the map.
					if (arg.CustomerRefId != _customerRefId)
					{
						await userPrompts.AlertAsync(AppResources.UndeliveredAssetsPage_TransientAssetLocationErrorAlertText,
							AppResources.UndeliveredAssetsPage_TransientAssetAlertTitle);
						return;
					}

					await location.OpenMapsAsync(new MapLaunchOptions
					{
						Name = arg.AssetID,
						NavigationMode = Xamarin.Essentials.NavigationMode.Walking
					});
				}
				else
				{
					await userPrompts.AlertAsync(AppResources.UndeliveredAssetsPage_AssetMissingLocationAlertText,
						AppResources.UndeliveredAssetsPage_AssetMisingLocationAlertTitle);
				}
			});

			FilterListCommand = new DelegateCommand(async () =>
			{
				await HandleFilterListCommand();
			});
		}

		// Commands.
		public ICommand AddNewAssetCommand { get; private set; }
		public ICommand SelectAssetCommand { get; private set; }
		public ICommand AssignBarcodeCommand { get; private set; }
		public ICommand AssignNewBarcodeCommand { get; private set; }
		public ICommand CancelAssignBarcodeCommand { get; private set; }
		public ICommand ScanBarcodeCommand { get; private set; }
		public ICommand LaunchMapCommand { get; private set; }
		public ICommand FilterListCommand { get; private set; }

		// Garbage property that allows us to override commands for single-platform logic.
		public bool CanUseCamera => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;

		private bool _canAddAssets;
		/// <summary>
		/// Set once in InitializeAsync from podHelpers.CanDriverAddAssets. AddNewAssetCommand
		/// observes it to enable or disable itself.
		/// </summary>
		public bool CanAddAssets
		{
			get => _canAddAssets;
			set => SetProperty(ref _canAddAssets, value);
		}

		public Guid CustomerRefId
		{
			get { return _customerRefId; }
			set { SetProperty(ref _customerRefId, value); }
		}

		private string _filter;
		/// <summary>
		/// Each change reruns FilterAssets. InitializeAsync writes _filter directly instead, so
		/// filtering runs only once, after _allAssets is built.
		/// </summary>
		public string Filter
		{
			get { return _filter; }
			set { SetProperty(ref _filter, value, FilterAssets); }
		}

		private string _assetClass;
		public string AssetClass
		{
			get { return _assetClass; }
			set { SetProperty(ref _assetClass, value); }
		}

		private string _assetBarcode;
		public string AssetBarcode
		{
			get { return _assetBarcode; }
			set { SetProperty(ref _assetBarcode, value); }
		}

		private string _assetId;
		public string AssetID
		{
			get { return _assetId; }
			set { SetProperty(ref _assetId, value); }
		}

		/// <summary>
		/// _allAssets is the unfiltered source built in InitializeAsync. Every FilterAssets call
		/// replaces the bound UndeliveredAssets with a new collection rather than editing it.
		/// </summary>
		private ObservableCollection<Asset> _allAssets;
		private ObservableCollection<Asset> _filteredAssets;
		public ObservableCollection<Asset> UndeliveredAssets
		{
			get { return _filteredAssets; }
			set { SetProperty(ref _filteredAssets, value); }
		}

		private bool _showAssignBarcodePopup;
		public bool ShowAssignBarcodePopup
		{
			get { return _showAssignBarcodePopup; }
			set { SetProperty(ref _showAssignBarcodePopup, value); }
		}

		private bool _showAssetsFromAllLocations = true;
		public bool ShowAssetsFromAllLocations
		{
			get { return _showAssetsFromAllLocations; }
			set { SetProperty(ref _showAssetsFromAllLocations, value, () => FilterAssets()); }
		}

		private bool _showAlreadyFilledAssets = true;
		public bool ShowAlreadyFilledAssets
		{
			get { return _showAlreadyFilledAssets; }
			set { SetProperty(ref _showAlreadyFilledAssets, value, () => FilterAssets()); }
		}

		/// <summary>
		/// The popup returns both flags together. They are written to the backing fields and then
		/// FilterAssets runs once, because going through each setter would filter twice. If the
		/// popup reports an exception or returns no parameters, the current filters are kept.
		/// </summary>
		private async Task HandleFilterListCommand()
		{
			var result = await popupService.ShowPopupAsync("FilterCustomerAssetListPopup", new PopupParameters()
			{
				{ "showRelated", _showAssetsFromAllLocations},
				{ "showFilled", _showAlreadyFilledAssets},
			});
			if (result.Exception == null && result.Parameters.Any())
			{
				_showAssetsFromAllLocations = result.Parameters.GetValue<bool>("showRelated");
				_showAlreadyFilledAssets = result.Parameters.GetValue<bool>("showFilled");
				FilterAssets();
			}
		}

		/// <summary>
		/// customerRefId, customerId, assetClass, currentAsset and currentAssetFills are required,
		/// and a missing one throws ArgumentException. assetGroupingKey, dropSale, excludePrevious
		/// and barcode fall back to null, false, true and no filter.
		/// </summary>
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);

			#region Verify Parameters
			if (!parameters.TryGetValue<Guid>("customerRefId", out var customerRefId))
			{
				throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "customerRefId"));
			}
			this.CustomerRefId = customerRefId;

			if (!parameters.TryGetValue<string>("customerId", out this._customerid))
			{
				throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "customerId"));
			}

			if (!parameters.TryGetValue<string>("assetClass", out string assetClass))
			{
				throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "assetClass"));
			}

			if (!parameters.TryGetValue<Asset>("currentAsset", out Asset currentAsset))
			{
				throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "currentAsset"));
			}

			if (!parameters.TryGetValue<string>("assetGroupingKey", out _assetGroupingKey))
			{
				_assetGroupingKey = null;
			}

			if (!parameters.TryGetValue<List<Guid>>("currentAssetFills", out List<Guid> currentAssetFills))
			{
				throw new ArgumentException(string.Format(AppResources.Global_GenericParameterMissingFormat, "currentAssetFills"));
			}

			if (!parameters.TryGetValue<bool>("dropSale", out _isDropSale))
				_isDropSale = false;

			// Determines whether we hide assets that have already been filled for the order.
			// This should generally be set to TRUE in almost every case but isn't for all, such
			// as cylinder exchanges where the cylinders going out could and probably should already be filled
			if (!parameters.TryGetValue<bool>("excludePrevious", out var excludePrevious))
				excludePrevious = true;

			if (parameters.TryGetValue<string>("barcode", out var barcode))
			{
				_filter = barcode;
				RaisePropertyChanged(nameof(Filter));
			}
			#endregion

			#region Asset filling by Truck Inventory

			// The current asset's AssetRefId is appended to the fills list, if not already
			// present, before the list goes to GetUndeliveredAssets.
			if (currentAsset != null && !currentAssetFills.Contains(currentAsset.AssetRefId))
			{
				currentAssetFills.Add(currentAsset.AssetRefId);
			}

			AssetClass = assetClass;
			Title = string.Format(AppResources.UndeliveredAssetsPage_TitleFormat, AssetClass);

			var assets = podHelpers.GetUndeliveredAssets(
				_customerRefId,
				assetClass,
				currentAssetFills,
				_assetGroupingKey,
				excludePrevious);

			// Grab transient assets if they exist.
			var transients = podHelpers.GetCompatibleTransientAssets(_customerRefId, assetClass, _assetGroupingKey);

			// The Union drops any transient asset that AssetEqualityComparer treats as equal to an
			// undelivered one, and the result is ordered by TypeSort ascending.
			var sorted = assets
				.Union(transients, new AssetEqualityComparer())
				.OrderBy(a => a.TypeSort);

			CanAddAssets = podHelpers.CanDriverAddAssets(_customerRefId);

			_allAssets = new ObservableCollection<Asset>(sorted);

			if (_isDropSale)
			{
				// The match ignores case, so "Tank" and "TANK" both pass and every other AssetType
				// is dropped.
				_allAssets = new ObservableCollection<Asset>(_allAssets.Where(a => string.Equals(a.AssetType, "tank", System.StringComparison.OrdinalIgnoreCase)));
			}

			FilterAssets();

			#endregion
		}

		/// <summary>
		/// When this page is returned to with an "assetRefId" parameter, the matching stored asset
		/// goes through the normal select flow. Nothing happens if no row matches.
		/// </summary>
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.Back)
			{
				if (parameters.TryGetValue<Guid>("assetRefId", out var assetRefId))
				{
					var asset = database.GetTable<Asset>().SingleOrDefault(a => a.AssetRefId == assetRefId);
					if (asset != null)
					{
						SelectAssetCommand.Execute(asset);
					}
				}
			}
		}

		#region Asset filling by Truck Inventory
		/// <summary>
		/// This has three outcomes. An asset with a barcode is returned at once. For an asset
		/// without one, confirming the prompt opens the scan popup and waits for
		/// AssignBarcodeCommand, and declining generates a barcode and returns the asset.
		/// </summary>
		public async Task SelectAsset(Asset asset)
		{
			_selectedAsset = asset;
			AssetID = asset.AssetID;

			if (string.IsNullOrWhiteSpace(asset.AssetBarcode))
			{
				var assignResult = await userPrompts.ConfirmAsync(
					string.Format(AppResources.UndeliveredAssetsPage_MissingBarcodeConfirmTextFormat, asset.AssetID),
					AppResources.UndeliveredAssetsPage_MissingBarcodeConfirmTitle,
					AppResources.Global_Yes,
					AppResources.Global_No
					);

				if (assignResult)
				{
					#region Scan prompter.
					ShowAssignBarcodePopup = true;

					barcodeScannedToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(obj =>
					{
						if (_safeToScan)
						{
							var barcode = obj.Barcode.TrimEnd(new char[] { '\r', '\n' });
							instrumentation.Info($"Asset barcode '{barcode}' scanned", AppConstants.g_AUDITTYPE_MOBILE, _customerRefId, Customer.EntityType);

							ProcessBarcode(barcode);
						}
					});
					#endregion
				}
				else
				{
					// The parts are joined with dashes and passed through SafeSubstring(50).
					// Customer "C100" and asset "T7" give "C100-T7-" followed by the ten-digit
					// local time, which is 18 characters.
					var barcode = $"{_customerid}-{_selectedAsset.AssetID}-{DateTime.Now:yyMMddHHmm}".SafeSubstring(50);

					var message = $"Barcode auto-created for customer {_customerid} unit {_selectedAsset.AssetID}: {barcode}";
					instrumentation.Info(message, "ASSET_BARCODE_AUTOCREATED", asset.AssetRefId, "Asset");

					_selectedAsset.AssetBarcode = barcode;
					_selectedAsset.IsNew = true;
					database.SaveAsset(_selectedAsset);

					ReturnSelectedAsset(_selectedAsset);
				}
			}
			else
			{
				ReturnSelectedAsset(asset);
			}
		}
		#endregion

		/// <summary>
		/// The back navigation is queued on the main thread without awaiting it, so the caller
		/// continues before it completes. The asset goes back with "undelivered" set to true, and
		/// on failure the user is alerted and the exception is logged.
		/// </summary>
		private void ReturnSelectedAsset(Asset asset)
		{
			deviceService.BeginInvokeOnMainThread(async () =>
			{
				var result = await navigationService.GoBackAsync(new NavigationParameters
				{
					{ "asset", asset },
					{ "undelivered", true }
				}, false);

				if (!result.Success)
				{
					await userPrompts.AlertAsync(
						AppResources.UndeliveredAssetsPage_AssetSelectErrorAlertText,
						AppResources.Global_NavigationErrorTitle);

					instrumentation.Verbose($"Error selecting undelivered asset: {result.Exception}");
				}
			});
		}

		/// <summary>
		/// The location filter runs first, then the filled filter, then the text prefix on barcode
		/// or AssetID, all ignoring case. For example, with filter "AB" an asset with barcode
		/// "ab12" is kept, while barcode "XAB" is kept only if its AssetID starts with "AB". A null
		/// _allAssets yields an empty list.
		/// </summary>
		public void FilterAssets()
		{
			IEnumerable<Asset> assets;
			if (ShowAssetsFromAllLocations)
				assets = _allAssets;
			else
				assets = _allAssets?.Where(a => a.CustomerRefId == _customerRefId);

			if (!ShowAlreadyFilledAssets)
				assets = assets?.Where(a => !a.AlreadyFilled);

			if (assets == null)
				assets = new List<Asset>();

			if (string.IsNullOrWhiteSpace(_filter))
			{
				UndeliveredAssets = new ObservableCollection<Asset>(assets ?? new List<Asset>());
				return;
			}

			var results = assets?.Where(a => (a.AssetBarcode ?? "").StartsWith(_filter, System.StringComparison.CurrentCultureIgnoreCase) ||
											 (a.AssetID ?? "").StartsWith(_filter, System.StringComparison.CurrentCultureIgnoreCase));
			UndeliveredAssets = new ObservableCollection<Asset>(results ?? new List<Asset>());
		}

		/// <summary>
		/// The popup is hidden before CameraScanRequested is raised. ProcessBarcode shows it again
		/// once a camera result comes back.
		/// </summary>
		private async Task ScanBarcodeCommandHandler()
		{
			// Exit if we're not on a physical device with a camera.
			if (Xamarin.Essentials.DeviceInfo.DeviceType != DeviceType.Physical || !CanUseCamera)
			{
				await userPrompts.AlertAsync(
					AppResources.CameraScan_NoCameraAvailableAlertMessage,
					AppResources.CameraScan_NoCameraAvailableAlertTitle);

				return;
			}

			ShowAssignBarcodePopup = false;

			CameraScanRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Camera reads do not pass through BarcodeEvent, so the audit record is written here. They
		/// are not gated by _safeToScan or by the subscription.
		/// </summary>
		public void ProcessCameraScan(string barcode)
		{
			// Log manually here since we didn't get the normal firehose notification
			database.CreateAuditRecord($"Scanned asset barcode '{barcode}' with camera", AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Information, _customerRefId, Customer.EntityType);
			ProcessBarcode(barcode);
		}

		/// <summary>
		/// Shows the popup with the prefix-stripped barcode as the pending value. Nothing is saved
		/// until AssignBarcodeCommand confirms it.
		/// </summary>
		private void ProcessBarcode(string barcode)
		{
			var barcodeWithoutPrefix = podHelpers.GetBarcodeWithoutPrefix(barcode);

			ShowAssignBarcodePopup = true;
			AssetBarcode = barcodeWithoutPrefix;
		}

		/// <summary>
		/// Releases a scan subscription that is still held, for example when the page closes with
		/// the popup open.
		/// </summary>
		public override void Dispose()
		{
			if (barcodeScannedToken != null)
			{
				eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeScannedToken);
			}
		}

		/// <summary>
		/// Static, so all instances share it. Both scan handlers check it, and no code in this
		/// class changes it from true.
		/// </summary>
		private static bool _safeToScan = true;
	}
}
