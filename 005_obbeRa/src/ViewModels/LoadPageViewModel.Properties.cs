/*
 * Holds the bindable state and command handlers of the load page view model: terminal details,
 * status text and colours, the load and its details, and the map shown for the terminal. Choosing
 * a terminal updates the load's terminal reference and rebuilds the map pins, either from stored
 * coordinates or by geocoding the load's address. The pin list and the image size together drive
 * the static map image URL. The menu's load-as-ordered path and the start-load command share one
 * start sequence: check that starting is allowed, make sure a terminal is set, start through the
 * load manager, then reload the load from the database.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Locator.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Events.Loads;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using MoreLinq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Rebuilds compartmentsInUse from two sources: the stored compartment inventory and the
        /// compartments named by load details that already have a loaded quantity. Inventory
        /// entries come first in the Union, so when the comparer treats two entries as equal, the
        /// inventory entry is the one kept. Duplicates inside the inventory list are also
        /// collapsed.
        /// </summary>
        private void RefreshCompartments()
        {
            // The filter is >= 0.0, so compartments holding zero quantity are still included; only
            // negative quantities drop out.
            var loaded = this.database.GetTable<CompartmentInventory>(c => c.Quantity >= 0.0)
                .Select(c => new CompartmentViewModel { Compartment = c.Compartment, Quantity = c.Quantity, ItemRefId = c.ItemRefId }).ToList();
            loaded.ForEach(c =>
            {
                // If the item lookup finds nothing, the null-conditional falls through to the
                // localized not-found text instead of leaving ProductCode null.
                c.ProductCode = this.database.GetItem(c.ItemRefId)?.Description ?? AppResources.Global_NotFound;
            });

            // A null GrossQtyLoaded compares false against 0.0 and is filtered out here. Because
            // of that, the GetValueOrDefault below only ever sees values above zero.
            var ordered = this.LoadDetails.SelectMany(d => d.Details)
                .Where(d => !string.IsNullOrEmpty(d.MobileCompartment) && d.GrossQtyLoaded > 0.0)
                .Select(d => new CompartmentViewModel { Compartment = d.MobileCompartment, ItemRefId = d.ItemRefId, ProductCode = d.ItemDesc, Quantity = d.GrossQtyLoaded.GetValueOrDefault() });

            this.compartmentsInUse = loaded.Union(ordered, new CompartmentViewModelEqualityComparer()).ToList();
        }
        
        public bool CanCompleteLoad
        {
            get { return this._canCompleteLoad; }
            set { this.SetProperty(ref this._canCompleteLoad, value); }
        }

        public ObservableCollection<Terminal> Terminals
        {
            get { return this._terminals; }
            set { this.SetProperty(ref this._terminals, value); }
        }

        public Terminal SelectedTerminal
        {
            get { return this._selectedTerminal; }
            set
            {
                // The callback runs only when the terminal actually changes, and SetProperty does
                // not await it. Listeners of LoadTerminalChangedEvent run first, while the load
                // still holds the old terminal, and the setter can return before the pins are
                // rebuilt.
                this.SetProperty(ref this._selectedTerminal, value, async () =>
                {
                    // This callback body runs synchronously up to the first await inside
                    // InitMapPins. A caller that sets SelectedTerminal therefore sees
                    // Load.TerminalRefId already updated on the next line.
                    this.eventAggregator.GetEvent<LoadTerminalChangedEvent>().Publish(this._selectedTerminal);
                    this.FillTerminalInfo(this._selectedTerminal);
                    // A null terminal clears the load's terminal reference.
                    this.Load.TerminalRefId = this._selectedTerminal?.TerminalRefId;
                    // InitMapPins reads the load's terminal coordinates and address, so it must
                    // run after the terminal data above has been applied.
                    await this.InitMapPins();
                });
            }
        }
        

        public string TerminalName
        {
            get { return this._terminalName; }
            set { this.SetProperty(ref this._terminalName, value); }
        }

        /// <summary>
        /// OnLoadStarted clears this flag. MarkAllItemsAsLoaded reads it to decide whether the load
        /// must be started before items are marked loaded.
        /// </summary>
        public bool IsNotStarted
        {
            get { return this._isNotStarted; }
            set { this.SetProperty(ref this._isNotStarted, value); }
        }

        public string FullAddress
        {
            get { return this._fullAddress; }
            set { this.SetProperty(ref this._fullAddress, value); }
        }

        public string TerminalPhone
        {
            get { return this._terminalPhone; }
            set { this.SetProperty(ref this._terminalPhone, value); }
        }

        public Load Load
        {
            get { return this._load; }
            set
            {
                // OnLoadChanged runs only when SetProperty sees a different value, so reassigning
                // the same instance does not trigger it. SelectTerminalCommandHandler raises the
                // Load notification by hand for that case.
                this.SetProperty(ref this._load, value, this.OnLoadChanged);
            }
        }

        public bool HasPhone
        {
            get { return this._hasPhone; }
            set { this.SetProperty(ref this._hasPhone, value); }
        }

        /// <summary>
        /// This page property is separate from the load's own TerminalId. The menu's navigate entry
        /// checks the load's value, not this one.
        /// </summary>
        public string TerminalId
        {
            get { return this.terminalId; }
            set
            {
                this.SetProperty(ref this.terminalId, value);
            }
        }

        /// <summary>
        /// Computed on every read, so it has no backing field. The setters of ImageWidth,
        /// ImageHeight and MapPinList raise its change notification instead.
        /// </summary>
        public string StopLocationUrl
        {
            get
            {
                // A null or empty pin list gives a null location here, which sends the URL to the
                // device's last known position.
                var pinLocation = this.MapPinList?.FirstOrDefault()?.Location;
                var lastKnown = this.gpsManager.GetLastKnownLocation();
                var position = pinLocation ?? new Position(lastKnown.Latitude, lastKnown.Longitude);
                // Invariant culture keeps a dot as the decimal separator: a latitude of 45.5 stays
                // "45.5" rather than "45,5" on a comma-decimal device. F0 rounds the sizes, so a
                // width of 320.6 is sent as 321. The same point is used both as the map centre and
                // as the marker.
                return $"https://image.maps.ls.hereapi.com/mia/1.6/mapview?apikey=YOUR_HERE_API_KEY&f=0&c={position.Latitude.ToString(CultureInfo.InvariantCulture)},{position.Longitude.ToString(CultureInfo.InvariantCulture)}&z=14&w={this.ImageWidth:F0}&h={this.ImageHeight:F0}&poi={position.Latitude.ToString(CultureInfo.InvariantCulture)},{position.Longitude.ToString(CultureInfo.InvariantCulture)}";
            }
        }

        public double ImageWidth
        {
            get { return this._imageWidth; }
            set
            {
                this.SetProperty(ref this._imageWidth, value, () => this.RaisePropertyChanged(nameof(this.StopLocationUrl)));
            }
        }

        public double ImageHeight
        {
            get { return this._imageHeight; }
            set
            {
                this.SetProperty(ref this._imageHeight, value, () => this.RaisePropertyChanged(nameof(this.StopLocationUrl)));
            }
        }


        public bool CanEdit {
            get { return this._canEdit; }
            set { this.SetProperty(ref this._canEdit, value); }
        }

        public ICommand LaunchMapCommand { get; protected set; }
        public ICommand LaunchPhoneCommand { get; protected set; }
        public ICommand CompleteLoadCommand { get; protected set; }
        public ICommand InstructionsCommand { get; protected set; }
        public ICommand StartLoadCommand { get; protected set; }
        public ICommand AddPhotoCommand { get; protected set; }

        public ICommand SelectTerminalCommand { get; protected set; }

        public string TicketNumber
        {
            get { return this._ticketNumber; }
            set { this.SetProperty(ref this._ticketNumber, value); }
        }

        public Color StatusColor
        {
            get { return this._statusColor; }
            set { this.SetProperty(ref this._statusColor, value); }
        }

        public Color StatusTextColor
        {
            get { return this._statusTextColor; }
            set { this.SetProperty(ref this._statusTextColor, value); }
        }

        public bool CompleteButtonVisible
        {
            get { return this._completeButtonVisible; }
            set { this.SetProperty(ref this._completeButtonVisible, value); }
        }

        public string StartTimeInfo
        {
            get { return this._startTimeInfo; }
            set { this.SetProperty(ref this._startTimeInfo, value); }
        }

        public ObservableCollection<ILocationViewModel> MapPinList
        {
            get { return this._mapPinList; }
            set
            {
                this.SetProperty(ref this._mapPinList, value, () => this.RaisePropertyChanged(nameof(this.StopLocationUrl)));
            }
        }

        /// <summary>
        /// Builds a fresh pin list and assigns it at the end. Replacing the collection, rather than
        /// mutating it, is what fires the MapPinList setter and with it the StopLocationUrl
        /// notification. If there are no usable coordinates and no address, the list ends up empty.
        /// </summary>
        protected async Task InitMapPins()
        {
            // Missing latitude or longitude becomes 0.0 before the emptiness check below.
            var position = new Position(Load.TerminalLatitude.GetValueOrDefault(0.0), Load.TerminalLongitude.GetValueOrDefault(0.0));
            var pinList = new ObservableCollection<ILocationViewModel>();
            if (!position.IsEmpty())
            {
                pinList.Add(new LoadMapViewModel(_load, position));
            }
            else if (!string.IsNullOrEmpty(this._load.AddressForGeocoding))
            {
                // attempts counts only failures. A geocoding call is retried once after an
                // exception, so there are at most two calls.
                int attempts = 0;
                var geoCoder = new Geocoder();
                do
                {
                    try
                    {
                        var positions = (await geoCoder.GetPositionsForAddressAsync(this._load.AddressForGeocoding)).ToList();

                        if (positions.Count > 0)
                            pinList.Add(new LoadMapViewModel(_load, positions[0]));

                        // Any call that returns without throwing ends the loop, even with no
                        // results. In that case no pin is added and no retry happens.
                        break;
                    }
                    catch (Exception ex)
                    {
                        this.instrumentation.Info($"Could not geocode terminal '{(this._load.TerminalName ?? "N/A")}': {ex}");
                        attempts++;
                    }
                } while (attempts < 2);
            }

            this.MapPinList = pinList;
        }

        public string EndTimeInfo
        {
            get { return this._endTimeInfo; }
            set { this.SetProperty(ref this._endTimeInfo, value); }
        }

        public string Comments
        {
            get { return this._comments; }
            set { this.SetProperty(ref this._comments, value); }
        }

        public string Instructions
        {
            get { return this._instructions; }
            set { this.SetProperty(ref this._instructions, value); }
        }

        /// <summary>
        /// True only on a physical phone; tablets and emulators hide the phone feature. The value
        /// is computed on each read and never raises change notification.
        /// </summary>
        public bool IsPhoneVisible => DeviceInfo.Idiom == DeviceIdiom.Phone && DeviceInfo.DeviceType == DeviceType.Physical;

        public ICommand BlendSelectedCommand { get; private set; }

        /// <summary>
        /// Returns the items to add for a chosen product. A null product, or a blend prompt the
        /// user backs out of, gives an empty list. If the user picks a blend, the list holds its
        /// two ingredients. Otherwise it holds the single catalogue item.
        /// </summary>
        private async Task<List<Item>> GetItemsToLoad(ProductDTO newItem)
        {
            if (newItem == null)
            {
                return new List<Item>();
            }

            List<Item> itemsToLoad = new List<Item>();
            var blendsForNewItem = this.blender.GetBlendingRecipes(m => m.BecomesItemRefId == newItem.ItemRefId);

            // Thanks to &&, the dialog appears only when at least one recipe produces this item.
            // Confirming picks the splash-blend button; declining, the pre-blend button, falls to
            // the single-item branch.
            if (blendsForNewItem.Any() && await this.userDialogs.ConfirmAsync(string.Format(AppResources.StopListPage_AddLoad_BlendConfirmText, newItem.Description),
                                                           AppResources.StopListPage_AddLoad_BlendConfirmTitle,
                                                           AppResources.StopListPage_AddLoad_SplashBlendButton,
                                                           AppResources.StopListPage_AddLoad_PreBlendButton))
            {
                ProductBlendViewModel selectedBlend = await this.SelectProductBlend(blendsForNewItem);

                if (selectedBlend == null)
                {
                    return itemsToLoad;
                }

                itemsToLoad.Add(selectedBlend.FromItem);
                itemsToLoad.Add(selectedBlend.AddItem);

            }
            else
            {
                itemsToLoad.Add(this.database.GetItem(newItem.ItemRefId));
            }

            return itemsToLoad;
        }

        public MvvmHelpers.ObservableRangeCollection<LoadDetailViewModel> LoadDetails
        {
            get { return this._loadDetails; }
            set { this.SetProperty(ref this._loadDetails, value); }
        }

        public IPODHelpers PodHelpers { get; }

        /// <summary>
        /// Setting SelectedTerminal updates Load.TerminalRefId synchronously before the save. If
        /// the same terminal is picked again, no callback runs, but the load is still saved and
        /// refreshed.
        /// </summary>
        private async Task SelectTerminalCommandHandler()
        {
            var terminal = await this.GetTerminal("Select a new terminal");

            if (terminal == null)
                return;

            this.SelectedTerminal = terminal;
            int ret;
            // The returned count in ret is not used.
            this.database.SaveLoad(this._load, out ret, null);
            // The Load reference itself has not changed, so bindings on the load are refreshed by
            // hand.
            this.RaisePropertyChanged(nameof(this.Load));
        }

        public ICommand LoadDetailSelectedCommand { get; protected set; }

        public DelegateCommand MenuCommand { get; protected set; }

        /// <summary>
        /// Shows only the menu entries that apply and runs whichever one the user picks. If no
        /// entry applies, no sheet is shown. Cancel or an unmatched choice does nothing.
        /// </summary>
        protected async Task MenuCommandHandler()
        {
            // The lifted ! keeps null when LoadDetails is null, and ?? turns that into false. An
            // empty list gives All == true and so also false. The entry appears only when at least
            // one detail is not a bulk unit of measure.
            var loadedAllowed = !this.LoadDetails?.All(d => this.database.IsBulkItem(d.Uom)) ?? false;
            var menuItems = new List<string>();

            if (!string.IsNullOrEmpty(this._load.TerminalId))
            {
                menuItems.Add(AppResources.LoadPage_Menu_NavigateToTerminal);
            }

            // IsComplete is nullable, so both null and false allow load-as-ordered.
            if (loadedAllowed && this.Load.IsComplete != true)
            {
                menuItems.Add(AppResources.LoadPage_Menu_LoadAsOrdered);
            }

            if (this.database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_LOAD_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_LOAD_DEFAULT_VALUE))
            {
                menuItems.Add(AppResources.LoadPage_Menu_AddProduct);
            }

            if (menuItems.Any())
            {
                // The empty string leaves the sheet without a destructive button, and null is
                // passed for the cancellation token.
                string action = await this.userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, string.Empty, null, menuItems.ToArray());
                
                if (action == AppResources.LoadPage_Menu_LoadAsOrdered)
                {
                    await this.MarkAllItemsAsLoaded();
                }
                else if (action == AppResources.LoadPage_Menu_AddProduct)
                {
                    await this.GoToProductSearchPageCommand();
                }
                else if (action == AppResources.LoadPage_Menu_NavigateToTerminal)
                {
                    await LaunchMapCommandHandler();
                }
            }

        }

        /// <summary>
        /// Marks every detail as loaded in one step. If the load has not started, the user must
        /// first agree to start it, and every failure on that path stops before any detail changes.
        /// After that, an inventory location and, when the active asset requires it, a compartment
        /// number must both be provided.
        /// </summary>
        private async Task MarkAllItemsAsLoaded()
        {
            if (this.IsNotStarted && this.Load != null)
            {
                if (await this.userDialogs.ConfirmAsync(AppResources.LoadPage_StartLoadMarkLoadedConfirmText.UnescapeFormattingCharacters(),
                                              AppResources.LoadPage_LoadNotStartedAlertTitle, AppResources.Global_Yes,
                                              AppResources.Global_No))
                {
                    if (!await this.loadManager.CanStartStop(this._load, this._sequenceEta))
                    {
                        return;
                    }

                    var progress = this.userDialogs.Loading(AppResources.LoadPage_StartingLoad + "...");
                    try
                    {
                        if (this._load.TerminalRefId == null)
                        {
                            if(!await SelectLoadTerminal())
                            {
                                // A return inside the try still passes through finally, so the
                                // loading indicator is hidden.
                                return;
                            }
                        }

                        if (await this.loadManager.StartLoad(this.Load, null))
                        {
                            // Reloading from the database replaces the Load instance, so the
                            // setter's OnLoadChanged sees the started state.
                            this.Load = this.database.GetLoad(this.Load.LoadRefId);
                        }
                        else
                        {
                            await this.userDialogs.AlertAsync(AppResources.LoadPage_StartLoadErrorAlertText, AppResources.Global_Error, AppResources.Global_Ok);

                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception while starting is reported to the user and stops here,
                        // so nothing is marked loaded. The page
                        // also does not refresh IsNotStarted here.
                        Console.WriteLine(e);
                        await this.userDialogs.AlertAsync(AppResources.LoadPage_StartLoadErrorAlertText, AppResources.Global_Error, AppResources.Global_Ok);
                        return;
                    }
                    finally
                    {
                        progress.Hide();
                    }
                }
                else
                {
                    return;
                }
            }

            var invLoc = await this.SelectInventoryLocation();

            if (invLoc == null) return;

            string complectId = null;
            // Only assets that need compartment validation are asked for a compartment. For the
            // others, complectId stays null.
            if (this.podHelpers.ShouldValidateCompartment(this._trip.ActiveTripAssetRefId))
            {
                complectId = await this.loadManager.GetCompartmentNumberForLoadAsOrdered(this._trip.ActiveTripAssetRefId);

                if (string.IsNullOrEmpty(complectId))
                    return;
            }
           
            // LoadAsOrdered builds replacement details from the current ones, the chosen location,
            // the on-board quantity and the compartment. LoadTappedAsync then continues with
            // askComplete set.
            this.Load.LoadDetails = this.loadManager.LoadAsOrdered(this.Load.LoadDetails, invLoc, this._currentOnBoardQty, complectId);
            await LoadTappedAsync(askComplete: true);
        }

        /// <summary>
        /// Clears IsNotStarted whenever the start event arrives; the event arguments are not read.
        /// </summary>
        private void OnLoadStarted(WorkItemStartedEventArgs args)
        {
            this.IsNotStarted = false;
        }

        /// <summary>
        /// Starts the load from the start button. The allowed-to-start check runs before the
        /// loading indicator appears. A load without a terminal asks for one first, and a cancelled
        /// choice ends the handler. An exception is only written to the console, with no alert to
        /// the user.
        /// </summary>
        private async Task StartLoadCommandHandler()
        {
            if (!await this.loadManager.CanStartStop(this._load, this._sequenceEta))
            {
                return;
            }

            var progress = this.userDialogs.Loading(AppResources.LoadPage_StartingLoad + "...");
            try
            {
                // if we don't have location info, ask user to select terminal
                if (this._load.TerminalRefId == null)
                {
                    // The indicator is hidden before the terminal prompt appears. The finally
                    // block hides it again, which covers every exit.
                    progress.Hide();
                    var terminal = await this.GetTerminal(null);

                    if (terminal == null) return;

                    // The callback sets Load.TerminalRefId synchronously, so StartLoad below sees
                    // the chosen terminal.
                    this.SelectedTerminal = terminal;
                }

                if (await this.loadManager.StartLoad(this.Load, null))
                {
                    // The load is reloaded so it reflects the started state. The button event is
                    // published only after a successful start.
                    this.Load = this.database.GetLoad(this.Load.LoadRefId);
                    this.eventAggregator.GetEvent<StartButtonClickedEvent>().Publish();
                }
                else
                {
                    progress.Hide();
                    await this.userDialogs.AlertAsync(AppResources.LoadPage_StartLoadErrorAlertText, AppResources.Global_Error, AppResources.Global_Ok);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                progress.Hide();
            }
        }
    }
}
