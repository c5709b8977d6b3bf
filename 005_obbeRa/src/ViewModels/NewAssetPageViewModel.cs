/*
 * Backs a page where a driver records a new asset for a customer, from barcode and type through
 * tank, vehicle and monitor details, and saves it to the local database. InitializeAsync reads the
 * navigation parameters and preferences. OnNavigatedTo then sets the first focus and picks an
 * asset type, either directly or through an action sheet filtered by item group. Property setters
 * chain into each other, so a change to type, barcode or ID rebuilds the derived ID, description,
 * groups and error flags the page binds to. Saving runs from the menu or Close through
 * SaveNewAsset, which validates, saves, audits and navigates back with the new asset's barcode and
 * ref ID. A cancel instead returns cancelNewAsset.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using BarcodeScanning.Components;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Xamarin.Essentials;
using Plugin.Geolocator.Abstractions;
using System.ComponentModel;
using System.Runtime.InteropServices;
using obbeRa.Models.Events;
using obbeRa.Models.Exceptions;
using Microsoft.AppCenter.Analytics;
using Plugin.Media;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using Plugin.DeviceInfo;
using System.Globalization;
using System.Drawing;
using System.Security.Cryptography;

namespace obbeRa.ViewModels
{
    public class NewAssetPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept so Dispose can unsubscribe the BarcodeEvent handler registered in the constructor.
        /// </summary>
        private SubscriptionToken barcodeToken;
        /// <summary>
        /// Passed back unchanged in every GoBackAsync call, on save and on cancel alike. It
        /// defaults to BarcodeScanner when the caller does not supply it.
        /// </summary>
        private BarcodeEntryMethod _entryMethod;
        /// <summary>
        /// These keys serve two purposes: they are published through FocusChangedEvent to move
        /// input focus, and they are the control keys that ProcessBarcode switches on. The scan
        /// commands pass string literals equal to these values.
        /// </summary>
        private const string ASSET_ID_TEXTBOX_FOCUS = "assetId";
        private const string ASSET_BARCODE_TEXTBOX_FOCUS = "assetbarcode";
        private const string DESCRIPTION_TEXTBOX_FOCUS = "description";
        private const string VIN_TEXTBOX_FOCUS = "vin";
        private const string MONITORID_TEXTBOX_FOCUS = "monitorid";
        private const string CAPACITY_FOCUS = "capacity";

        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private readonly IEventAggregator eventAggregator;
        private readonly IPODHelpers podHelpers;
        private readonly IGpsManager gpsManager;
        private string _barcode = null;
        private Guid _customerRefId;
        private string _customerId;
        private string _assetId = null;
        private string _assetClass = null;
        private string _description = null;
        private string _vin = null;
        /// <summary>
        /// Stays null until the user enters a capacity. SaveNewAsset stores a null capacity as 0.
        /// </summary>
        private decimal? _tankCapacity = null;
        private bool _isRental = false;
        private List<string> _assetTypes = null;
        private List<LookupViewModel> _assetGroups = null;
        private LookupViewModel _assetGroup;
        private List<SelectableData<AssetReadingViewModel>> _assetReadingTypes = null;
        private bool _isBelowGround = false;
        private List<string> _tankShapeList;
        private string _tankShape;
        private List<string> _monitorTypes;
        private string _monitorType;
        private string _monitorId = null;
        private List<Tuple<string, string>> _licenseStates = null;
        private Tuple<string, string> _licenseState;
        private string _licensePlate = null;
        private string _tankLocation = null;
        private string _assetType = null;
        private bool _assetReadingRequired = false;
        private bool _isDropSale = false;
        private bool _isiOS = false;
        private bool _showAssetReadingsPopup = false;

        private bool _barcodeError = false;
        private bool _assetIdError = false;
        private bool _descriptionError = false;
        private bool _capacityError = false;
        private bool _monitorIdError = false;
        /// <summary>
        /// Loaded from a preference in InitializeAsync, with true as the default. It is set to
        /// false when the driver picks a transient type from the sheet, which turns off every
        /// capacity check in Validate.
        /// </summary>
        private bool _requireCapacity = false;
        private bool _canCreateTransientAssets = false;

        private string _parentAccountNumber;
        private string _lastDeliveredProductCode;
        /// <summary>
        /// Selects an entry in the item-group to asset-type map preference. OnNavigatedTo uses it
        /// to narrow the asset types offered to the driver.
        /// </summary>
        private string _itemGroup = "";
        /// <summary>
        /// Asset groups keyed by asset type. The AssetType setter uses it to fill AssetGroups for
        /// the chosen type.
        /// </summary>
        private ILookup<string, LookupViewModel> _allAssetGroups = null;

        /// <summary>
        /// Raised with a control key such as "vin" when a camera scan is wanted for that field.
        /// ProcessBarcode accepts the same keys.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> CameraScanRequested;
        /// <summary>
        /// Raised with the barcode text each time a BarcodeEvent arrives through the event
        /// aggregator.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> BarcodeScanRequested;

        public NewAssetPageViewModel(INavigationService navigationService,
                                     IDeliveryDb database,
                                     IUserDialogs userDialogs,
                                     IUserPrompts userPrompts,
                                     IInstrumentation instrumentation,
                                     IEventAggregator eventAggregator,
                                     IPODHelpers podHelpers,
                                     IGpsManager gpsManager)
        {
            this.podHelpers = podHelpers;
            this.gpsManager = gpsManager;
            this.eventAggregator = eventAggregator;
            this.instrumentation = instrumentation;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.database = database;
            this.navigationService = navigationService;

            // Setting TankShapeList below also runs its onChanged, which clears TankShape. Setting
            // MonitorTypes likewise clears MonitorId.
            AssetTypes = obbeRa.Models.DataModel.Asset.AssetTypes;
            MenuCommand = new DelegateCommand(async () => await MenuCommandHandler());
            // The second argument is true on a virtual device. CameraScanBarcodeCommandHandler
            // then shows the no-camera alert instead of raising CameraScanRequested.
            ScanAssetBarcodeCommand = new DelegateCommand(async () => await ScanBarcodeCommandHandler("assetbarcode", DeviceInfo.DeviceType == DeviceType.Virtual));
            ScanVinBarcodeCommand = new DelegateCommand(async () => await ScanBarcodeCommandHandler("vin", DeviceInfo.DeviceType == DeviceType.Virtual));
            ScanMonitorBarcodeCommand = new DelegateCommand(async () => await ScanBarcodeCommandHandler("monitorid", DeviceInfo.DeviceType == DeviceType.Virtual));
            AssetReadingsAcceptCommand = new DelegateCommand(() => ShowAssetReadingsPopup = false);
            ShowAssetReadingsCommand = new DelegateCommand(() => ShowAssetReadingsPopup = true);
            barcodeToken = eventAggregator.GetEvent<BarcodeEvent>().Subscribe((BarcodeEventArgs obj) =>
            {
                BarcodeScanRequested?.Invoke(this, new DataEventArgs<string>(obj.Barcode));
            });

            AssetReadingTypes = new List<SelectableData<AssetReadingViewModel>>();
            AssetGroups = new List<LookupViewModel>();
            TankShapeList = database.GetLookups("TankType").Select(l => l.Description).ToList();
            MonitorTypes = new List<string>();
            // The state list is copied into a new list, so the picker's list is separate from the
            // shared constant.
            LicenseStates = new List<Tuple<string, string>>(AppConstants.g_STATE_LIST);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            _isiOS = DeviceInfo.Platform == DevicePlatform.iOS;

            // customerRefId, customerId and parentAccountNumber are all required. A missing one
            // throws NavigationParameterException, and the page is not set up any further.
            // ShowAssetReadings is still set before the parentAccountNumber check.
            if (!parameters.TryGetValue<Guid>("customerRefId", out var customerRefId))
            {
                throw new NavigationParameterException("customerRefId", AppResources.NewAssetPage_Init_CustomerRefIdParameterMissing);
            }
            CustomerRefId = customerRefId;

            if (!parameters.TryGetValue<string>("customerId", out var customerId))
            {
                throw new NavigationParameterException("customerId", AppResources.NewAssetPage_Init_CustomerIdParameterMissing);
            }
            CustomerId = customerId;
            ShowAssetReadings = podHelpers.AreAssetReadingsRequired(customerRefId);

            if (!parameters.TryGetValue<string>("parentAccountNumber", out _parentAccountNumber))
            {
                throw new NavigationParameterException("parentAccountNumber", AppResources.NewAssetPage_Init_ParentAccountNumberParameterMissing);
            }

            // assetClass and lastDeliveredProductId are optional and fall back to an empty string.
            if (!parameters.TryGetValue<string>("assetClass", out var assetClass))
            {
                AssetClass = "";
            }
            else
            {
                AssetClass = assetClass;
            }

            if (!parameters.TryGetValue<string>("lastDeliveredProductId", out _lastDeliveredProductCode))
            {
                _lastDeliveredProductCode = "";
            }

            if (!parameters.TryGetValue<string>("barcode", out var barcode))
            {
                barcode = "";
            }

            if (!parameters.TryGetValue<bool>("dropSale", out _isDropSale))
            {
                _isDropSale = false;
            }

            if (!parameters.TryGetValue<BarcodeEntryMethod>("entryMethod", out _entryMethod))
            {
                _entryMethod = BarcodeEntryMethod.BarcodeScanner;
            }

            // No fallback is applied to itemGroup. OnNavigatedTo treats a null or empty value as
            // "no group" and uses the default type list.
            parameters.TryGetValue<string>("itemGroup", out _itemGroup);

            // This assignment runs the Barcode setter, which sets BarcodeError when the text is
            // empty. AssetType is still unset here, so no transient asset ID gets built yet.
            Barcode = barcode;

            var readingTypes = podHelpers.GetMasterAssetReadingList();
            _allAssetGroups = podHelpers.GetMasterAssetGroupList();
            // Each master reading type is wrapped in a SelectableData. SaveNewAsset later joins
            // the ReadingTypeValue of every entry whose IsSelected is true.
            readingTypes.ForEach((obj) =>
            {
                AssetReadingTypes.Add(new SelectableData<AssetReadingViewModel>()
                {
                    Data = obj,
                });
            });

            // The preference holds monitor types separated by '|'. "Not Monitored" is put first
            // and "Not Listed" last. For example, "X|Y" becomes [Not Monitored, X, Y, Not Listed],
            // and MonitorType starts as "Not Monitored".
            var monitorTypes = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_MONITOR_TYPE_LIST_PREFERENCE_KEY, AppConstants.g_DEFAULT_MONITOR_TYPES).Split('|'));
            monitorTypes.Add("Not Listed");
            monitorTypes.Insert(0, "Not Monitored");
            MonitorTypes = monitorTypes;
            MonitorType = MonitorTypes.First();
            TankLocation = null;

            // Read after MonitorType is set so that the stored preference decides Validate's
            // capacity rules. The default is to require a capacity.
            _requireCapacity = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_CAPACITY_FOR_NEW_ASSET, true);

            // When the TankType lookup yields exactly one shape, it is chosen automatically. With
            // zero or several shapes, TankShape stays null.
            if (TankShapeList?.Count() == 1)
            {
                TankShape = TankShapeList.First();
            }

            _canCreateTransientAssets = podHelpers.CanDriverAddTransientAssets(_customerRefId);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs only on first navigation (NavigationMode.New), not when the page is returned
            // to, so the type picker is not shown again.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Set focus
                if (!string.IsNullOrEmpty(Barcode))
                {
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(ASSET_ID_TEXTBOX_FOCUS);
                }
                else
                {
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(ASSET_BARCODE_TEXTBOX_FOCUS);
                }

                // A drop sale always creates a Tank, and it skips both the loading indicator and
                // the type picker.
                if (_isDropSale)
                {
                    AssetType = "Tank";
                    return;
                }

                userDialogs.ShowLoading($"{AppResources.Global_Loading}...");
                IsBusy = true;
                // The list is built in a continuation after a one-second delay, with the loading
                // dialog and IsBusy shown meanwhile. The continuation hides the loading dialog
                // itself on every path that does not throw.
                Task.Delay(1000).ContinueWith((_) =>
                {
                    // The preference maps an item group to the asset type names allowed for it.
                    // Without the preference, or without a matching group, Asset.AssetTypes is
                    // used.
                    var dict = database.GetPreferenceValue<Dictionary<string, List<string>>>(AppConstants.g_ITEM_GROUP_ASSETTYPE_MAP_PREFERENCE_KEY, null);

                    // Default (safe) asset list 
                    var assetTypeList = Asset.AssetTypes;

                    try
                    {
                        // The group lookup ignores case. For example, an _itemGroup of "propane"
                        // matches a map key "Propane". A key that is missing or maps to an empty
                        // list falls back to Asset.AssetTypes.
                        if (dict != null && !string.IsNullOrEmpty(_itemGroup) && dict.CaseInsensitiveContainsKey(_itemGroup))
                        {
                            try
                            {
                                if (!dict.CaseInsensitiveTryGetValue(_itemGroup, out assetTypeList))
                                {
                                    assetTypeList = Asset.AssetTypes;
                                }
                                if (!assetTypeList.Any())
                                {
                                    assetTypeList = Asset.AssetTypes;
                                }
                            }
                            catch (Exception ex)
                            {
                               throw new Exception($"Error getting asset types for group {_itemGroup}", ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        instrumentation.Error($"Error building asset type list: {ex.Message}", ex, "MOBILE", _customerRefId, Customer.EntityType);
                        assetTypeList = Asset.AssetTypes;
                    }

                    // Don't want drivers able to choose transient from the dropdown
                    if (assetTypeList.Contains("Transient", StringComparer.Create(CultureInfo.CurrentCulture, false)))
                    {
                        assetTypeList.Remove("Transient");
                    }

                    // With a single candidate type, the sheet is skipped and that type is set
                    // directly.
                    if (assetTypeList.Count == 1)
                    {
                        AssetType = assetTypeList.First();
                        userDialogs.HideLoading();
                        IsBusy = false;
                        return;
                    }

                    var assetTypeConfig = new ActionSheetConfig()
                          .SetTitle(AppResources.NewAssetPage_AssetTypePickerTitle)
                          .SetMessage(AppResources.NewAssetPage_AssetTypePickerMessage)
                          .SetCancel(AppResources.Global_Cancel, () =>
                          {
                              userDialogs.HideLoading();
                              IsBusy = false;
                              navigationService.GoBackAsync(new NavigationParameters()
                              {
                                  { "cancelNewAsset", true },
                                  { "entryMethod", _entryMethod },
                              }, useModalNavigation: !_isiOS);
                          });

                    assetTypeList.ForEach((t) =>
                    {
                        // A name that is not in Asset.AssetTypes (matched ignoring case) is saved
                        // as "Tank". A name such as "TRANSIENT" is kept as it is, and it also
                        // turns off the capacity requirement.
                        assetTypeConfig.Add(t, () =>
                        {
                            if (Asset.AssetTypes.Contains(t, StringComparer.Create(CultureInfo.CurrentCulture, true)))
                            {
                                AssetType = t;
                            }
                            else
                            {
                                AssetType = "Tank";
                            }

                            if (t.Equals("transient", StringComparison.OrdinalIgnoreCase))
                            {
                                _requireCapacity = false;
                            }
                        });
                    });

                    userDialogs.HideLoading();
                    IsBusy = false;
                    userDialogs.ActionSheet(assetTypeConfig);
                });
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        #region Commands
        public ICommand MenuCommand { get; private set; }
        #endregion

        #region  Menu Commands
        /// <summary>
        /// Offers Save or Close without saving. Choosing Cancel or dismissing the sheet returns a
        /// value that matches neither option, so nothing happens.
        /// </summary>
        private async Task MenuCommandHandler()
        {
            var actions = new List<string>
            {
                AppResources.Global_Save,
                AppResources.NewAssetPage_Menu_CloseWithoutSaving
            };

            var action = await userDialogs.ActionSheetAsync(AppResources.Global_Menu,
                                                         AppResources.Global_Cancel,
                                                         null,
                                                         null,
                                                         actions.ToArray());

            if (action == AppResources.Global_Save)
            {
                var saveConfirmation = await userPrompts.ConfirmAsync(AppResources.NewAssetPage_Menu_SaveAssetConfirmText,
                                                           AppResources.Global_Confirm,
                                                           AppResources.Global_Yes,
                                                           AppResources.Global_No);
                // SaveNewAsset may stay on this page if validation or the database save fails.
                if (saveConfirmation)
                {
                    await SaveNewAsset();
                }
            }

            if (action == AppResources.NewAssetPage_Menu_CloseWithoutSaving)
            {
                await navigationService.GoBackAsync(new NavigationParameters()
                {
                    { "cancelNewAsset", true },
                    { "entryMethod", _entryMethod },
                }, useModalNavigation: !_isiOS);
            }
        }
        #endregion

        #region Commands
        public ICommand ScanAssetBarcodeCommand { get; private set; }
        public ICommand ScanVinBarcodeCommand { get; private set; }
        public ICommand ScanMonitorBarcodeCommand { get; private set; }
        public ICommand AssetReadingsAcceptCommand { get; private set; }
        public ICommand ShowAssetReadingsCommand { get; private set; }
        #endregion

        #region Properties
        public string Barcode
        {
            get => _barcode;
            set
            {
                // Every barcode change updates BarcodeError. For a transient asset, it also
                // rebuilds AssetId as customerId-barcode, which in turn rebuilds Description.
                SetProperty(ref _barcode, value,
                    onChanged: () => {
                        BarcodeError = string.IsNullOrEmpty(_barcode);
                        if ((_assetType ?? "").Equals("transient", StringComparison.OrdinalIgnoreCase))
                        {
                            AssetId = BuildAssetId();
                        }
                    }
                );
            }
        }

        public Guid CustomerRefId
        {
            get => _customerRefId;
            set => SetProperty(ref _customerRefId, value);
        }

        public string CustomerId
        {
            get => _customerId;
            set => SetProperty(ref _customerId, value);
        }

        public string AssetId
        {
            get => _assetId;
            // Any change to the ID regenerates Description from the type and ID, which replaces
            // text the user typed. For example, type "Tank" and ID "T7" give "Tank T7".
            set => SetProperty(ref _assetId, value,
                onChanged: () =>
                {
                    Description = BuildDescription();
                    AssetIdError = string.IsNullOrEmpty(_assetId);
                }
            );
        }
        public string AssetClass
        {
            get => _assetClass;
            set => SetProperty(ref _assetClass, value);
        }
        public string Description
        {
            get => _description;
            set =>
                SetProperty(ref _description, value, 
                onChanged: () => { DescriptionError = string.IsNullOrEmpty(_description); }
            );
        }
        public string VehicleIdentificationNumber
        {
            get => _vin;
            set => SetProperty(ref _vin, value);
        }
        public decimal? TankCapacity
        {
            get => _tankCapacity;
            // CapacityError is set whenever the capacity is cleared. It is not set for a value of
            // 0; Validate handles that case.
            set =>
                SetProperty(ref _tankCapacity, value,
                onChanged: () => { CapacityError = !_tankCapacity.HasValue; }
            );
        }
        public bool IsRentalEquipment
        {
            get => _isRental;
            set => SetProperty(ref _isRental, value);
        }
        public List<string> AssetTypes
        {
            get => _assetTypes;
            set => SetProperty(ref _assetTypes, value);
        }
        public List<LookupViewModel> AssetGroups
        {
            get => _assetGroups;
            set => SetProperty(ref _assetGroups, value);
        }
        public LookupViewModel AssetGroup
        {
            get => _assetGroup;
            set => SetProperty(ref _assetGroup, value);
        }

        /// <summary>
        /// These computed flags have no setter. The AssetType setter raises their change
        /// notifications by name, and each must be added there if another is created.
        /// </summary>
        public bool AssetGroupsExistForType { get => AssetGroups?.Count > 0; }
        public bool ShouldShowTankAttributes { get => (AssetType ?? "").Equals("Tank", StringComparison.OrdinalIgnoreCase); }
        public bool ShouldShowVehicleAttributes { get => (AssetType ?? "").Equals("Vehicle", StringComparison.OrdinalIgnoreCase); }
        public bool ShouldShowEquipmentAttributes { get => (AssetType ?? "").Equals("Equipment", StringComparison.OrdinalIgnoreCase); }
        public bool ShouldShowTrailerAttributes { get => (AssetType ?? "").Equals("Trailer", StringComparison.OrdinalIgnoreCase); }

        public List<SelectableData<AssetReadingViewModel>> AssetReadingTypes
        {
            get => _assetReadingTypes;
            set => SetProperty(ref _assetReadingTypes, value);
        }
        public bool IsBelowGround { get => _isBelowGround; set => SetProperty(ref _isBelowGround, value); }
        public List<string> TankShapeList
        {
            get => _tankShapeList;
            // A new shape list always resets the chosen shape to null.
            set => SetProperty(ref _tankShapeList, value,
                onChanged: () => { TankShape = null; }
            );
        }
        public string TankShape { get => _tankShape; set => SetProperty(ref _tankShape, value); }
        public List<string> MonitorTypes
        {
            get => _monitorTypes;
            // A new monitor type list resets MonitorId to null. That runs MonitorId's onChanged,
            // which recomputes MonitorIdError against the current MonitorType.
            set => SetProperty(ref _monitorTypes, value,
                onChanged: () => { MonitorId = null; }
            );
        }

        public string MonitorType
        {
            get => _monitorType;
            set => SetProperty(ref _monitorType, value,
                onChanged: () =>
                {
                    // With no monitor, the ID is set to an empty string. This also runs
                    // MonitorId's onChanged, which clears MonitorIdError.
                    if (_monitorType == null || _monitorType == AppResources.NewAssetPage_MonitorType_NotMonitored || _monitorType == "")
                    {
                        MonitorId = "";
                    }
                }
            );
        }
        public string MonitorId
        {
            get => _monitorId;
            set => SetProperty(ref _monitorId, value,
                onChanged: () =>
                {
                    // An error is raised only when a real monitor type is chosen and the ID is
                    // blank or whitespace. Validate repeats this check, for tank assets only,
                    // before saving.
                    if (!string.IsNullOrWhiteSpace(_monitorType) &&
                        _monitorType != AppResources.NewAssetPage_MonitorType_NotMonitored &&
                        string.IsNullOrWhiteSpace(_monitorId))
                    {
                        MonitorIdError = true;
                    }
                    else
                    {
                        MonitorIdError = false;
                    }
                }
            );
        }
        public List<Tuple<string, string>> LicenseStates
        {
            get => _licenseStates;
            set => SetProperty(ref _licenseStates, value);
        }
        public Tuple<string, string> LicenseState { get => _licenseState; set => SetProperty(ref _licenseState, value); }
        public string LicensePlate { get => _licensePlate; set => SetProperty(ref _licensePlate, value); }
        public string TankLocation { get => _tankLocation; set => SetProperty(ref _tankLocation, value); }

        public string AssetType
        {
            get => _assetType;
            set => SetProperty(ref _assetType, value,
                onChanged: () =>
                {
                    // On a type change, the title is updated, the chosen group is cleared, and the
                    // description is rebuilt from the new type and the current ID. The group list
                    // is then reloaded for the type, ordered by DisplaySequence, and is empty when
                    // the type has no groups.
                    Title = string.Format(AppResources.NewAssetPage_TitleFormat, _assetType);
                    AssetGroup = null;
                    if (!string.IsNullOrWhiteSpace(_assetType))
                    {
                        Description = BuildDescription();
                        if (_allAssetGroups?.Contains(_assetType) ?? false)
                        {
                            AssetGroups = _allAssetGroups?.FirstOrDefault(l => l.Key == _assetType)?.OrderBy(l => l.DisplaySequence)?.ToList() ?? new List<LookupViewModel>();
                        }
                        else
                        {
                            AssetGroups = new List<LookupViewModel>();
                        }

                    }
                    else
                    {
                        AssetGroups = new List<LookupViewModel>();
                    }

                    // For a transient type, the ID is derived from customer and barcode. The ID
                    // setter then rebuilds Description a second time using that ID.
                    if (_assetType.Equals("transient", StringComparison.OrdinalIgnoreCase))
                    {
                        AssetId = BuildAssetId();
                    }
                    // These notifications make the page re-read the derived visibility flags,
                    // which depend on AssetType.
                    RaisePropertyChanged("AssetGroupsExistForType");
                    RaisePropertyChanged("ShouldShowTankAttributes");
                    RaisePropertyChanged("ShouldShowVehicleAttributes");
                    RaisePropertyChanged("ShouldShowEquipmentAttributes");
                    RaisePropertyChanged("ShouldShowTrailerAttributes");
                }
            );
        }

        public bool ShowAssetReadings
        {
            get => _assetReadingRequired;
            set => SetProperty(ref _assetReadingRequired, value);
        }
        public bool ShowAssetReadingsPopup
        {
            get => _showAssetReadingsPopup;
            set => SetProperty(ref _showAssetReadingsPopup, value);
        }

        public bool BarcodeError
        {
            get => _barcodeError;
            set => SetProperty(ref _barcodeError, value);
        }
        public bool AssetIdError
        {
            get => _assetIdError;
            set => SetProperty(ref _assetIdError, value);
        }
        public bool DescriptionError
        {
            get => _descriptionError;
            set => SetProperty(ref _descriptionError, value);
        }
        public bool CapacityError
        {
            get => _capacityError;
            set => SetProperty(ref _capacityError, value);
        }
        public bool MonitorIdError
        {
            get => _monitorIdError;
            set => SetProperty(ref _monitorIdError, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Joins type and ID with a space. For example, type "Vehicle" and ID "V12" give "Vehicle
        /// V12". A null part becomes empty.
        /// </summary>
        private string BuildDescription()
        {
            return $"{AssetType} {AssetId}";
        }
        /// <summary>
        /// For example, customer "C100" and barcode "X9" give "C100-X9".
        /// </summary>
        private string BuildAssetId()
        {
            return _customerId + "-" + Barcode;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure alerts, flags the field, moves focus
        /// to it and returns false. Errors from an earlier run are cleared first.
        /// </summary>
        private async Task<bool> Validate()
        {
            ClearErrors();
            if (string.IsNullOrWhiteSpace(_assetId))
            {
                await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_AssetIdRequired, AppResources.Global_Invalid);
                AssetIdError = true;
                eventAggregator.GetEvent<FocusChangedEvent>().Publish(ASSET_ID_TEXTBOX_FOCUS);
                return false;
            }
            else
            {
                // Uniqueness is checked against the same customer's assets using the synthesized
                // ID. Stored IDs are uppercased before the compare, so "t7" and "T7" count as the
                // same ID.
                var resolvedAssetId = SynthesizeAssetId();
                var hasExisting = database.GetTable<Asset>().Any(a => a.CustomerRefId == _customerRefId && a.AssetID.ToUpper() == resolvedAssetId);
                if(hasExisting)
                {
                    await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_AssetIdExistsAlertText,
                                            AppResources.NewAssetPage_Validation_AssetIdExistsAlertTitle);
                    AssetIdError = true;
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(ASSET_ID_TEXTBOX_FOCUS);
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(_barcode))
            {
                BarcodeError = true;
                eventAggregator.GetEvent<FocusChangedEvent>().Publish(ASSET_BARCODE_TEXTBOX_FOCUS);
                await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_BarcodeMissingAlertText, AppResources.Global_Invalid);
                return false;
            }

            if (string.IsNullOrWhiteSpace(_assetType))
            {
                await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_AssetTypeMissingAlertText, AppResources.Global_Invalid);
                return false;
            }

            if (string.IsNullOrWhiteSpace(_description))
            {
                DescriptionError = true;
                eventAggregator.GetEvent<FocusChangedEvent>().Publish(DESCRIPTION_TEXTBOX_FOCUS);
                await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_DescriptionMissingAlertText, AppResources.Global_Invalid);
                return false;
            }

            // With the capacity requirement on, a null or zero capacity is rejected. Any value
            // below 5 (for example, 3) needs the driver's confirmation. The driver's answer is
            // written to the audit log with the capacity shown as a whole number, and "No" keeps
            // the page open.
            if (_requireCapacity)
            {
                if (!TankCapacity.HasValue)
                {
                    CapacityError = true;
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(CAPACITY_FOCUS);
                    await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_CapacityMissingAlertText.UnescapeFormattingCharacters(),
                        AppResources.Global_Invalid);
                    return false;
                }
                else if (TankCapacity == 0)
                {
                    CapacityError = true;
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(CAPACITY_FOCUS);
                    await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_CapacityMissingAlertText.UnescapeFormattingCharacters(),
                        AppResources.Global_Invalid);
                    return false;
                }
                else if (TankCapacity < 5)
                {
                    var response = await userPrompts.ConfirmAsync(string.Format(AppResources.NewAssetPage_Validation_CapacityConfirmTextFormat, TankCapacity),
                                        AppResources.NewAssetPage_Validation_CapacityConfirmTitle,
                                        AppResources.Global_Yes,
                                        AppResources.Global_No);
                    database.CreateAuditRecord($"Driver responded '{(response ? "Yes" : "No")}' when asked if the capacity of '{TankCapacity:F0}' for new asset with barcode '{Barcode}' for customer {CustomerId}",
                                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.VERBOSE, _customerRefId, Customer.EntityType);

                    if (response == false)
                    {
                        return false;
                    }
                }
            }

            // Only tank assets need a monitor ID, and only when the monitor type is set and is not
            // the literal "Not Monitored".
            if (ShouldShowTankAttributes && !string.IsNullOrWhiteSpace(_monitorType) && _monitorType != "Not Monitored")
            {
                if (string.IsNullOrWhiteSpace(_monitorId))
                {
                    MonitorIdError = true;
                    eventAggregator.GetEvent<FocusChangedEvent>().Publish(MONITORID_TEXTBOX_FOCUS);
                    await userPrompts.AlertAsync(AppResources.NewAssetPage_Validation_MonitorIdMissingAlertText, AppResources.Global_Invalid);
                    return false;
                }
            }

            return true;
        }
        private void ClearErrors()
        {
            BarcodeError = false;
            AssetIdError = false;
            DescriptionError = false;
            CapacityError = false;
            MonitorIdError = false;
        }
        private async Task SaveNewAsset()
        {
            try 
            {
                if(!await Validate())
                {
                    return;
                }

                // The selected reading types are joined with '|'. For example, two selected values
                // "P" and "T" give "P|T", and no selection gives an empty string.
                var tankType = AssetReadingTypes.Where(r => r.IsSelected).Select(r => r.Data.ReadingTypeValue).ToArray();
                var assetReadings = "";
                if (tankType.Length > 0)
                {
                    assetReadings = string.Join("|", tankType);
                }

                var resolvedAssetId = SynthesizeAssetId();
                Position gpsPosition = null;
                // The same Guid serves as the GPS event ID and as the asset's AssetRefId, which
                // links the location record to the asset.
                Guid locationEventId = Guid.NewGuid();


                // A failure to read the location is logged, and the asset is saved without
                // coordinates. A GPS event is created only when a position was obtained.
                try
                {
                    gpsPosition = gpsManager.GetLastKnownLocation();
                }
                catch (Exception ex)
                {
                    gpsPosition = null;
                    instrumentation.Error($"NewAssetPageViewModel: Could not get location for asset", ex);
                }
                finally
                {
                    if (gpsPosition is object)
                    {
                        gpsManager.CreateGpsEvent(gpsPosition, "CUSTOMER_ASSET_LOCATION", null, "AssetsEntity", locationEventId, _assetId);
                    }
                }

                // AssetID holds the synthesized ID, while TagID keeps the typed ID uppercased and
                // trimmed. A monitor type of "Not Monitored" is stored as empty. The parent
                // account number becomes the grouping key.
                var asset = new Asset
                {
                    AssetRefId = locationEventId,
                    AssetID = resolvedAssetId,
                    TagID = _assetId.ToUpper().Trim(),
                    AssetBarcode = _barcode.ToUpper(),
                    CustomerRefId = _customerRefId,
                    AssetClass = _assetClass,
                    IsInService = true,
                    InServiceDate = DateTime.Now.Date,
                    Description = _description,
                    AssetType = _assetType,
                    AssetGroupingKey = _parentAccountNumber,
                    IsRentalEquipment = _isRental,
                    VehicleIdentificationNumber = _vin?.ToUpper()?.Trim(),
                    ValidAssetReadings = assetReadings,
                    Capacity = _tankCapacity ?? 0,
                    AssetGroup = _assetGroup?.Value,
                    TankShape = _tankShape,
                    IsBelowGround = _isBelowGround,
                    MonitorType = (_monitorType ?? "") == "Not Monitored" ? string.Empty : _monitorType,
                    MonitorId = _monitorId,
                    LicensePlate = LicensePlate?.ToUpper()?.Trim(),
                    LicenseState = LicenseState?.Item1,
                    Latitude = gpsPosition?.Latitude,
                    Longitude = gpsPosition?.Longitude,
                    IsNew = true
                };

                // If the database rejects the asset, an alert is shown and the page stays open,
                // with no audit record and no navigation.
                if (!database.SaveAsset(asset))
                {
                    await userPrompts.AlertAsync(AppResources.NewAssetPage_SaveErrorAlertText);
                    return;
                }

                database.CreateAuditRecord($"Asset for customer {_customerId} created with ID '{asset.AssetID}' and barcode '{asset.AssetBarcode}'",
                        "DRIVER_ADDED_ASSET", Audit.LogLevel.VERBOSE, _customerRefId, Customer.EntityType);
                // The caller receives the new barcode, the AssetRefId and the entry method so it
                // can continue with the new asset.
                var navResult = await navigationService.GoBackAsync(new NavigationParameters()
                    {
                        { "barcode", asset.AssetBarcode },
                        { "assetRefId", asset.AssetRefId },
                        { "entryMethod", _entryMethod },
                    }, useModalNavigation: !_isiOS);

                if (!navResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "new asset", navResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose(string.Format("Could not close new asset page:\n\n{0}", navResult.Exception));
                }

            }
            catch(Exception)
            {
                var toast = new ToastConfig(AppResources.NewAssetPage_ErrorSavingAssetToastText)
                {
                    BackgroundColor = System.Drawing.Color.Red,
                    MessageTextColor = System.Drawing.Color.Silver
                };
                userDialogs.Toast(toast);
            }
        }

        /// <summary>
        /// Only for a Vehicle, the first letter of TankLocation is appended after a dash. A leading
        /// "A" is left out. An empty or null location makes First() throw, and the catch turns that
        /// into an empty letter. For example, ID "truck1" with location "Basement" gives
        /// "TRUCK1-B". With no location it gives "truck1-", which TrimEnd reduces to "TRUCK1".
        /// Other types give the trimmed ID in upper case.
        /// </summary>
        private string SynthesizeAssetId()
        {
            var firstChar = "";
            try
            {
                firstChar = (TankLocation ?? "").First().ToString();
                if (firstChar == "A")
                {
                    firstChar = "";
                }
            }
            catch
            {
                firstChar = "";
            }
            var ret = _assetId.Trim();
            if (AssetType == "Vehicle")
            {
                ret = _assetId + "-" + firstChar;
            }
            return ret.ToUpper().TrimEnd('-');
        }

        private async Task ScanBarcodeCommandHandler(string control, bool isSimulator)
        {
            await CameraScanBarcodeCommandHandler(control, isSimulator);
        }

        /// <summary>
        /// On a virtual device, or where the camera or photo capture is unavailable, an alert is
        /// shown instead. Otherwise the field key is handed to the CameraScanRequested subscribers.
        /// </summary>
        private async Task CameraScanBarcodeCommandHandler(string control, bool isSimulator)
        {
            if (!isSimulator && Plugin.Media.CrossMedia.Current.IsCameraAvailable
                                     && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                CameraScanRequested?.Invoke(this, new DataEventArgs<string>(control));
            }
            else
            {
                await userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage, AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }

        /// <summary>
        /// Routes a scanned value to the field named by the key. Only the asset barcode has its
        /// prefix removed by podHelpers. VIN and monitor ID take the raw text, and any other key is
        /// ignored.
        /// </summary>
        public void ProcessBarcode(string control, string rawBarcode)
        {
            switch (control)
            {
                case ASSET_BARCODE_TEXTBOX_FOCUS:
                    var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);
                    Barcode = barcode;
                    return;
                case VIN_TEXTBOX_FOCUS:
                    VehicleIdentificationNumber = rawBarcode;
                    return;
                case MONITORID_TEXTBOX_FOCUS:
                    MonitorId = rawBarcode;
                    return;
            }
        }
        #endregion


        /// <summary>
        /// "Yes" goes through the full save path, which may stay on the page if validation fails.
        /// "No" navigates back with cancelNewAsset and alerts if the navigation fails.
        /// </summary>
        public override async Task Close()
        {
            var result = await userDialogs.ConfirmAsync(AppResources.Global_SaveChangesConfirmText, 
                AppResources.Global_SaveChangesConfirmTitle,
                AppResources.Global_Yes,
                AppResources.Global_No);
            if (result)
            {
                await SaveNewAsset();    
            }
            else
            {
                var navResult = await navigationService.GoBackAsync(new NavigationParameters()
                {
                    { "cancelNewAsset", true },
                    { "entryMethod", _entryMethod },
                }, useModalNavigation: !_isiOS);

                if (!navResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "new asset", navResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose(string.Format("Could not close new asset page:\n\n{0}", navResult.Exception));
                }
            }
        }

        /// <summary>
        /// Releases the BarcodeEvent subscription so this instance no longer raises
        /// BarcodeScanRequested after the page is gone.
        /// </summary>
        public override void Dispose()
        {
            eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
        }
    }
}
