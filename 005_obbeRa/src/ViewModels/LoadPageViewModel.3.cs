using Acr.UserDialogs;
using solneRen.MobileForms;
using solneRen.MobileForms.Shared;
using obbeRa.Components;
using obbeRa.Components.Toasts;
using obbeRa.Constants;
using obbeRa.Controls;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Models.DataModel.BlendRules;
using obbeRa.Models.Events;
using obbeRa.Models.Events.Loads;
using obbeRa.Models.ViewModels;
using obbeRa.ProofOfDelivery.Wire;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using obbeRa.XCT.Popups;
using MoreLinq;
using Newtonsoft.Json;
using Prism.Decorators;
using Prism.Navigation;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        #region Private Methods
        private async Task BlendProducts()
        {
            RefreshCompartments();

            // Only inventory with a positive quantity counts, so a product already drained to zero
            // does not make a compartment look shared.
            List<CompartmentViewModel> compartments = database.GetTable<CompartmentInventory>(c => c.Quantity > 0)
                .Select(c => new CompartmentViewModel { Compartment = c.Compartment, Quantity = c.Quantity, ItemRefId = c.ItemRefId })
                .ToList();

            // A missing item falls back to the not-found text, so the product code is never null
            // when it is logged or shown.
            compartments.ForEach(c => c.ProductCode = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound);

            // Compartments are grouped by compartment name; only a compartment holding exactly two
            // products with quantity above zero is offered a blend. One product, or three or more,
            // is left as it is.
            foreach (IGrouping<string, CompartmentViewModel> compartment in
                from c in compartments
                group c by c.Compartment)
            {
                if (compartment.Count() == 2)
                {
                    // First and Last keep the order the table returned; the recipe lookup below
                    // tries both directions, so which product is the "from" side does not depend
                    // on that order.
                    var prod1 = compartment.First();

                    var item1Desc = database.GetItem(prod1.ItemRefId)?.Description ?? prod1.ProductCode;

                    var prod2 = compartment.Last();

                    var item2Desc = database.GetItem(prod2.ItemRefId)?.Description ?? prod2.ProductCode;

                    var possibleBlends = blender.GetBlendingRecipes(m => (m.FromItemRefId == prod1.ItemRefId && m.AddItemRefId == prod2.ItemRefId)
                                                                        || (m.FromItemRefId == prod2.ItemRefId && m.AddItemRefId == prod1.ItemRefId));

                    // With no recipe for either direction the pair is only logged and skipped, and
                    // the compartment keeps both products unblended.
                    if (!possibleBlends.Any())
                    {
                        instrumentation.Info($"Products {prod1.ProductCode} and {prod2.ProductCode} share the same compartment ({compartment.Key}) but there are no blending recipes available",
                                              "BLENDING_ERROR", _load.LoadRefId, nameof(Load));
                        continue;
                    }

                    ProductBlendViewModel selectedBlend;

                    // The driver cannot leave this loop without choosing a recipe. Each null
                    // choice shows an alert and prompts again, so there is no cancel path once a
                    // recipe exists.
                    do
                    {
                        string prompt = null;

                        string singlePrompt = null;

                        // The custom prompts are built only when both descriptions and the
                        // compartment name are present; otherwise null is passed and the picker
                        // uses its own default text.
                        if (!string.IsNullOrEmpty(item1Desc) && !string.IsNullOrEmpty(item2Desc) && !string.IsNullOrEmpty(compartment.Key))
                        {
                            prompt = string.Format(AppResources.LoadPage_BlendProductsPickerPromptText, item1Desc, item2Desc, compartment.Key);
                            singlePrompt = string.Format(AppResources.LoadPage_BlendProductsSingleRecipePromptText, item1Desc, item2Desc);
                        }

                        selectedBlend = await SelectProductBlend(possibleBlends, prompt, singlePrompt);

                        if (selectedBlend == null)
                        {
                            await userDialogs.AlertAsync(string.Format(AppResources.LoadPage_BlendRequiredAlertTextFormat, item1Desc, item2Desc),
                                                                       AppResources.LoadPage_BlendRequiredAlertTitle);
                        }
                    } while (selectedBlend == null);

                    // The blend is written against the inventory location of the active trip
                    // asset. Value throws if that asset has no associated location.
                    var vehicleInventoryLocationRefId = database.GetInventoryLocationRefIdForAssociatedObject(_trip.ActiveTripAssetRefId);

                    blender.BlendProducts(selectedBlend, vehicleInventoryLocationRefId.Value, compartment);
                }
            }
        }

        private async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends, string prompt = null, string singlePrompt = null)
        {
            return await blenderUI.SelectProductBlend(possibleBlends, prompt, singlePrompt);
        }

        /// <summary>
        /// Returns null when the load's current location cannot be found or the driver picks
        /// nothing. Value throws if the load has no inventory location set.
        /// </summary>
        private async Task<InventoryLocation> SelectInventoryLocation()
        {
            InventoryLocation selectedInventoryLocation = null;

            if (database.TryGetInventoryLocation(_load.InventoryLocationRefId.Value,
                location => selectedInventoryLocation = location))
            {
                var locations = _inventoryLocations.Select(i => i.Name).ToArray();

                string action = await userDialogs.ActionSheetAsync($"{AppResources.LoadPage_InvLocPickerTitle} {selectedInventoryLocation?.Name}", AppResources.Global_Yes, null, null, locations);

                if (!action.IsNullOrEmpty())
                {
                    // Single throws if two locations share a name, because the choice is matched
                    // back by name only.
                    return _inventoryLocations.Single(s => s.Name == action);
                }
            }

            return null;
        }

        private async Task InstructionsCommandHandler()
        {
            try
            {
                popupService.DismissAll();

                // The detail area is given a larger height on iOS than on other platforms.
                int detailHeightRequest =  Device.RuntimePlatform == Device.iOS ? 276 : 250;

                var options = new InstructionsPopupOptions(_load?.Instructions, detailHeightRequest);

                await popupService.SendAsync(new InstructionsPopup(options));
            }
            catch (Exception ex)
            {
                string actualCtx = $"Instructions: {_load?.Instructions}\nComments: {_load?.Comments}";
                // The instructions and comments are sent with the error to show what text the
                // popup failed on.
                instrumentation.ReportError(ex, "LoadPageViewModel.InstructionsCommandHandler", new Dictionary<string, string> { { "content", actualCtx } }, _load.LoadRefId, nameof(Load));
            }
        }

        private async Task LaunchMapCommandHandler()
        {
            // Navigation is skipped entirely when there is no address to show, even if coordinates
            // exist.
            if (!string.IsNullOrEmpty(FullAddress))
            {
                var destination = _load.DestinationForNavigation;

                if (useTruckRouting)
                {
                    // These parameters are built but the launch below goes through the custom URL,
                    // not through them.
                    var parameters = new NavigationParameters { { "destination", _load.DestinationForNavigation } };

                    var routingProfile = database.GetTrip().RoutingProfile;

                    if (routingProfile != null)
                    {
                        parameters.Add("truck", routingProfile);
                    }

                    var tbtUpUrl = MapHelper.BuildTbtNavigationUrl(_load.DestinationForNavigation, routingProfile, database, settings);

                    // If the truck routing app cannot be opened the plain maps app is used
                    // instead, so the driver still gets directions.
                    try
                    {
                        platform.OpenCustomUrl(tbtUpUrl);
                    }
                    catch
                    {
                        instrumentation.Error("Commercial TBT navigation app not installed", source: "NAVIGATION", id: _load.LoadRefId, entityType: nameof(Load));

                        await OpenViaMapsApp(destination);
                    }
                }
                else
                {
                    await OpenViaMapsApp(destination);
                }
            }
        }

        private async Task OpenViaMapsApp(Placemark destination)
        {
            try
            {
                // Terminal coordinates take precedence over the address placemark, because a point
                // is more exact than a geocoded address.
                if (_load.TerminalLatitude.HasValue &&
                    _load.TerminalLongitude.HasValue)
                {
                    var location = new Xamarin.Essentials.Location(_load.TerminalLatitude.Value, _load.TerminalLongitude.Value);

                    await location.OpenMapsAsync(
                        new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving,
                                               Name = _load.TerminalName });
                }
                else
                {
                    await destination.OpenMapsAsync(new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving });
                }
            }
            catch (Exception ex)
            {
                var context = BuildErrorContext();

                instrumentation.ReportError(ex, "LoadMasterPageViewModel.LaunchMapCommandHandler", context, _load.LoadRefId, nameof(Load));
            }
        }

        private async Task LaunchPhoneCommandHandler()
        {
            if (HasPhone)
            {
                // The number is formatted first; if formatting leaves it empty no dial prompt is
                // shown.
                var number = Load.TerminalPhone.FormatForCoreLocationImplementation();

                if (!string.IsNullOrEmpty(number)
                    && await userDialogs.ConfirmAsync($"{AppResources.LoadPage_DialPromptText} {number}?"))
                {
                    device.OpenTelUrl(number);
                }
            }
        }

        private async Task<Terminal> GetTerminal(string prompt)
        {
            var terminalName = await userDialogs.ActionSheetAsync(prompt ?? AppResources.LoadPage_GetTerminalDefaultPickerTitle,
                                                                  AppResources.Global_Cancel,
                                                                  null,
                                                                  null,
                                                                  Terminals.Select(t => t.Name).ToArray());

            // The picker returns the cancel text when the driver backs out. A name that matches no
            // terminal also yields null from the lookup below.
            if (terminalName == AppResources.Global_Cancel)
            {
                return null;
            }
            
            var terminal = _terminals.FirstOrDefault(t => t.Name == terminalName);

            return terminal;
        }

        private async Task<bool> SelectLoadTerminal()
        {
            var trip= database.GetTrip();
            var vehicleRefId = trip.ActiveTripAssetRefId;
            var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == vehicleRefId);
            // This local list hides the field of the same name, so the terminals offered here come
            // from the trip's depot, or from the vehicle's site when the trip has none, not from
            // the cached list.
            var _terminals = database.GetTerminalsHavingLocations(trip.DepotRefId ?? vehicle?.SiteRefId);

            var terminalName = await userDialogs.ActionSheetAsync(AppResources.LoadPage_GetTerminalDefaultPickerTitle,
                                                                  AppResources.Global_Cancel,
                                                                  null,
                                                                  null,
                                                                  _terminals.Select(t => t.Name).ToArray());

            if (terminalName == AppResources.Global_Cancel)
            {
                return false;
            }

            // With duplicate names the first match wins. A null here throws on the location lookup
            // two lines down.
            var terminal = _terminals.FirstOrDefault(t => t.Name == terminalName);
            FillTerminalInfo(terminal);
            _inventoryLocations = this.database.GetInventoryLocationsForAssociatedObject(terminal.TerminalRefId).OrderBy(arg => arg.Name).ToList();
            // Publishing lets the handler for a changed terminal clear stale storage locations on
            // the load details.
            this.eventAggregator.GetEvent<Models.Events.Loads.LoadTerminalChangedEvent>().Publish(terminal);
            return true;
        }

        /// <summary>
        /// A null terminal leaves every field unchanged, because each value falls back to the one
        /// already on the load. This is how a refresh with no terminal selected keeps the current
        /// data.
        /// </summary>
        protected void FillTerminalInfo(Terminal selectedTerminal)
        {
            Load.TerminalRefId = selectedTerminal?.TerminalRefId ?? Load.TerminalRefId;

            Load.TerminalId = selectedTerminal?.TerminalId ?? Load.TerminalId;

            Load.TerminalName = selectedTerminal?.Name ?? Load.TerminalName;

            Load.TerminalLatitude = selectedTerminal?.Latitude ?? Load.TerminalLatitude;

            Load.TerminalLongitude = selectedTerminal?.Longitude ?? Load.TerminalLongitude;

            Load.TerminalPhone = selectedTerminal?.Phone ?? Load.TerminalPhone;

            HasPhone = !string.IsNullOrWhiteSpace(Load.TerminalPhone);

            var addrParts = (selectedTerminal?.Address ?? "").Split(',');

            // An address of exactly three comma-separated parts, such as "12 Main St, Springfield,
            // IL", is split into street, city and state. The zip is left as it was.
            if (addrParts.Length == 3)
            {
                //Address is address along with city and state the edit boxes should be addres, city and state and zip should remain the same as that of previoud terminal.
                Load.TerminalAddress = addrParts[0].Trim();
                Load.TerminalCity = addrParts[1].Trim();
                Load.TerminalState = addrParts[2].Trim();
            }
            else
            {
                Load.TerminalAddress = selectedTerminal?.Address ?? Load.TerminalAddress;

                Load.TerminalCity = selectedTerminal?.City ?? Load.TerminalCity;

                Load.TerminalState = selectedTerminal?.State ?? Load.TerminalState;

                Load.TerminalZip = selectedTerminal?.Zip ?? Load.TerminalZip;
            }

            TerminalName = Load.TerminalName;

            TerminalPhone = Load.TerminalPhone;

            TerminalId = Load.TerminalId;

            // The full address is rebuilt after the parts change so the map command sees the new
            // text.
            FullAddress = _load.GetFullAddress();
        }

        /// <summary>
        /// Every subscription token is released so the aggregator does not keep calling a disposed
        /// view model.
        /// </summary>
        public override void Dispose()
        {
            eventAggregator.GetEvent<WorkItemStartedEvent>()
                           .Unsubscribe(_workItemStartedToken);

            eventAggregator.GetEvent<RouteCalculatedEvent>()
                           .Unsubscribe(_navigationToken);

            eventAggregator.GetEvent<LoadDetailEditedEvent>()
                           .Unsubscribe(_detailEditedToken);

            eventAggregator.GetEvent<LoadDetailUpdatedEvent>()
                           .Unsubscribe(_detailUpdatedToken);

            eventAggregator.GetEvent<WorkItemStartedEvent>()
                           .Unsubscribe(loadStartedToken);

            eventAggregator.GetEvent<LoadTerminalChangedEvent>()
                           .Unsubscribe(terminalChangedToken);
            
            eventAggregator.GetEvent<MoveLoadItemEvent>()
                           .Unsubscribe(_moveLoadItemToken);
        }

        protected override Dictionary<string, string> BuildErrorContext()
        {
            return new Dictionary<string, string>
            {
                { "companyCode", settings.CompanyCode },
                { "userName", settings.UserName },
                { "tripCode", settings.TripCode },
                { "loadTicket", _load.TicketId }
            };
        }
        #endregion

        #region private fields
        /// <summary>
        /// This field is static, so its value is shared by every instance of the page.
        /// </summary>
        static bool _canSelectItem = true;
        #endregion

        #region Overrides
        private void OnLoadChanged()
        {
            if (_load != null)
            {
                TicketNumber = _load.TicketId;

                // The cached terminal list is tried first; the database is read only when the load
                // refers to a terminal that is not in that list.
                Terminal selectedTerminal = Terminals.FirstOrDefault(t => t.TerminalRefId == _load.TerminalRefId);

                if (selectedTerminal == null)
                {
                    if (_load.TerminalRefId.HasValue)
                    {
                        selectedTerminal = database.GetTable<Terminal>()
                                       .SingleOrDefault(t => t.TerminalRefId == _load.TerminalRefId.Value);
                    }
                }

                if (selectedTerminal != null)
                {
                    _selectedTerminal = selectedTerminal;

                    RaisePropertyChanged(nameof(SelectedTerminal));
                }

                FillTerminalInfo(selectedTerminal);

                FullAddress = _load.GetFullAddress();

                // A start time within a day of DateTime.MinValue counts as not started, so a
                // default or placeholder date is treated the same as no value.
                IsNotStarted = !_load.Rta.HasValue || _load.Rta.Value <= DateTime.MinValue.AddDays(1);

                StatusColor = colorGenerator.GetColorForStatus(_load.LoadStatus);

                StatusTextColor = colorGenerator.GetTextColorForStatus(_load.LoadStatus);

                StartTimeInfo = _load.GetStartTimeInfo(AppResources.Culture);

                EndTimeInfo = _load.GetEndTimeInfo(AppResources.Culture);

                Instructions = (_load.Instructions ?? _load.Comments)?.Replace("<br>", Environment.NewLine);

                // Complete is shown only when the load has started and has no real end time yet;
                // the same near-minimum rule applies to the end time.
                if (IsNotStarted)
                {
                    CompleteButtonVisible = false;
                }
                else
                {
                    if (_load.Rtd.HasValue && _load.Rtd.Value > DateTime.MinValue.AddDays(1))
                    {
                        CompleteButtonVisible = false;
                    }
                    else
                    {
                        CompleteButtonVisible = true;
                    }
                }

                // Any status other than Completed leaves the load editable.
                CanEdit = !(_load.LoadStatus == LoadStatuses.Completed);

                EvaluateForCompletability(_load.LoadRefId);
            }
        }
        #endregion

        private sealed partial class CommandHandlers
        {
            public LoadPageViewModel viewModel;
            public Prism.Navigation.INavigationService navigationService;
            public IDeliveryDb database;

            internal void OnStartButton()
            {
                viewModel.StartButtonClicked?.Invoke(viewModel, EventArgs.Empty);
            }

            internal void OnCompleteButton()
            {
                // Completability is checked again right before the event fires, so the handler
                // sees current state. An empty Guid is passed when there is no load.
                viewModel.EvaluateForCompletability(viewModel.Load?.LoadRefId ?? Guid.Empty);

                viewModel.CompleteButtonClicked?.Invoke(viewModel, EventArgs.Empty);
            }

            /// <summary>
            /// These handlers are async void, so an exception they do not catch is not returned to
            /// the command that called them.
            /// </summary>
            internal async void OnStartLoad()
            {
                await viewModel.StartLoadCommandHandler();
            }

            internal async void OnSignLoad()
            {
                await viewModel.SignLoadCommandHandler();
            }

            internal bool CanCompleteLoad()
            {
                return this.viewModel.IsBusy != true &&
                       this.viewModel.CanCompleteLoad == true;
            }

            internal async void OnChangeTerminalPhone()
            {
                try
                {
                    Terminal terminal = await viewModel.GetTerminal(AppResources.LoadPage_GetTerminalForPhonePickerTitle);

                    if (terminal == null)
                    {
                        await viewModel.userDialogs.AlertAsync(AppResources.Global_NotValidResult, AppResources.Global_Error_Title);
                        return;
                    }

                    viewModel.FillTerminalInfo(terminal);
                    // The change notices are raised by hand after the fill so the bound fields
                    // refresh.
                    viewModel.RaisePropertyChanged(nameof(TerminalName));
                    viewModel.RaisePropertyChanged(nameof(TerminalId));
                    viewModel.RaisePropertyChanged(nameof(FullAddress));
                    viewModel.RaisePropertyChanged(nameof(TerminalPhone));
                }
                catch (Exception ex)
                {
                    var context = viewModel.BuildErrorContext();

                    viewModel.instrumentation.ReportError(ex,
                                                     "LoadPageViewModel.ChangeTerminalPhoneCommandHandler",
                                                     context, viewModel._load.LoadRefId, nameof(Load));
                }
            }

            internal bool CanChangeTerminal()
            {
                return viewModel.SelectedTerminal != null &&
                       viewModel.CanEdit == true;
            }

            internal async void OnChangeTerminalAddress()
            {
                try
                {
                    Terminal terminal = await viewModel.GetTerminal(AppResources.LoadPage_GetTerminalForAddressPickerTitle);

                    if (terminal == null)
                    {
                        await viewModel.userDialogs.AlertAsync(AppResources.Global_NotValidResult, AppResources.Global_Error_Title);
                        return;
                    }

                    viewModel.FillTerminalInfo(terminal);

                    viewModel.RaisePropertyChanged(nameof(TerminalName));

                    viewModel.RaisePropertyChanged(nameof(TerminalId));

                    viewModel.RaisePropertyChanged(nameof(FullAddress));

                    viewModel.RaisePropertyChanged(nameof(TerminalPhone));

                    // The map and phone commands depend on the terminal id and phone, so their
                    // enabled state is rechecked after the change.
                    viewModel.MapComand.RaiseCanExecuteChanged();

                    viewModel.LaunchPhoneCommand.RaiseCanExecuteChanged();
                }
                catch (Exception ex)
                {
                    var context = viewModel.BuildErrorContext();

                    viewModel.instrumentation.ReportError(ex,
                                                     "LoadPageViewModel.ChangeTerminalAddressCommandHandler",
                                                      context, viewModel._load.LoadRefId, nameof(Load));
                }
            }

            internal async void OnBlendProducts()
            {
                await viewModel.BlendProducts();

                // Load contents are refilled after blending so the list shows the blended
                // quantities.
                viewModel.FillLoadContents();
            }

            internal bool CanLaunchMap()
            {
                return !string.IsNullOrEmpty(viewModel.TerminalId);
            }

            internal async void OnLaunchMap()
            {
                await viewModel.LaunchMapCommandHandler();
            }

            internal bool CanLaunchPhone()
            {
                return viewModel.HasPhone;
            }

            internal async void OnLaunchPhone()
            {
                await viewModel.LaunchPhoneCommandHandler();
            }

            internal async void OnWorkItemStarted(WorkItemStartedEventArgs args)
            {
                // The event is ignored unless one of the started loads is this page's load.
                if (!args.Loads.Any(l => l.LoadRefId == viewModel.Load?.LoadRefId))
                {
                    return;
                }

                viewModel.TabLabel = AppResources.LoadPage_Title;

                viewModel.FillTerminalInfo(viewModel.SelectedTerminal);
                viewModel.FillLoadContents();
                await viewModel.UpdateOnBoardQty().ConfigureAwait(false);
            }

            internal void OnOnBoardQtyChanged(Tuple<Guid, float> obj)
            {
                // The last quantity reported for each key is kept, and a later report overwrites
                // it; this cache is passed to the detail page when it opens.
                viewModel._currentOnBoardQty[obj.Item1] = obj.Item2;
            }

            internal void OnLoadDetailEdited(LoadDetail obj)
            {
                viewModel.EvaluateForCompletability(obj.LoadRefId);
            }

            internal async void OnEditLoadDetail(LoadDetailViewModel item)
            {
                Load selectedLoad = viewModel.Load;

                var para = new NavigationParameters
                {
                    { nameof(Load), selectedLoad },
                    { nameof(LoadDetail), item.ToLoadDetail() },
                    { nameof(selectedLoad.IsComplete), viewModel.Load?.IsComplete ?? true },
                    { "allowDelete", true },
                    { "allowEdit", true },
                    { "LoadDetailViewModel", item },
                    { nameof(viewModel.CachedOnBoardQty), viewModel._currentOnBoardQty }
                };

                await navigationService.PushModal(nameof(LoadDetailPage), para);
            }

            internal bool IsLoadIncomplete()
            {
                // A missing load counts as complete, so the commands guarded by this stay
                // disabled.
                return !(viewModel.Load?.IsComplete ?? true);
            }

            internal void OnLoadTerminalChanged(Terminal arg)
            {
                if (viewModel.Load != null)
                {
                    // Locations are reset first so that a null terminal leaves the details with an
                    // empty list, not the old terminal's locations.
                    viewModel._inventoryLocations = new List<InventoryLocation>();

                    if (arg != null)
                    {
                        viewModel._inventoryLocations = database.GetInventoryLocationsForAssociatedObject(arg.TerminalRefId).OrderBy(i => i.Name).ToList();
                    }

                    // Storage locations chosen on the details are cleared only when a different
                    // terminal replaces one that was already set, because they belong to the old
                    // terminal.
                    if (viewModel.Load.TerminalRefId.HasValue && viewModel.Load.TerminalRefId != arg?.TerminalRefId)
                    {
                        viewModel.loadManager.ClearInventoryLocation(viewModel.Load.LoadDetails);
                    }

                    viewModel.Load.TerminalRefId = arg?.TerminalRefId;

                    viewModel.FillTerminalInfo(arg);

                    foreach (var detail in viewModel.LoadDetails)
                    {
                        detail.InventoryLocations = viewModel._inventoryLocations;
                    }
                }
            }

            internal async void OnLoadDetailUpdated(LoadDetail arg)
            {
                // An update from another trip is rejected; a null detail compares as an empty trip
                // code and is rejected unless the current trip code is empty too.
                if (string.Compare(arg?.TripCode ?? "", viewModel.settings.TripCode, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    await viewModel.userDialogs.AlertAsync(AppResources.Message_ActiveTripDoesNotMatchSelectedLoad, AppResources.Global_Error_Title);
                    return;
                }

                viewModel.FillTerminalInfo(viewModel.SelectedTerminal);
                viewModel.FillLoadContents();
                await viewModel.UpdateOnBoardQty().ConfigureAwait(false);
            }
        }
    }
}
