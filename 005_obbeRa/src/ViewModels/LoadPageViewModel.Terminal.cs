/*
 * Handles the load's terminal, its product blending and its map navigation, and sets the page's
 * display values whenever the load changes. Picking a terminal runs through FillTerminalInfo,
 * which copies the terminal onto the Load and the bound properties. The same pick then reloads the
 * terminal's inventory locations and publishes LoadTerminalChangedEvent. BlendProducts groups
 * positive compartment inventory and keeps prompting until the driver picks a recipe for each
 * two-product compartment. Map launching tries a truck-routing URL first and falls back to the
 * device maps app. Dispose releases the event subscriptions that other parts of the class hold as
 * tokens.
 */
using Acr.UserDialogs;
using solneRen.MobileForms;
using obbeRa.Components;
using obbeRa.Controls;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Models.Events.Loads;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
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
        /// <summary>
        /// Only compartments holding exactly two products are blended. A compartment with one
        /// product, or with three or more, is skipped without a prompt or a log.
        /// </summary>
        private async Task BlendProducts()
        {
            RefreshCompartments();

            // Rows with zero or negative quantity are left out, so an emptied compartment never
            // forms a pair.
            List<CompartmentViewModel> compartments = database.GetTable<CompartmentInventory>(c => c.Quantity > 0)
                .Select(c => new CompartmentViewModel { Compartment = c.Compartment, Quantity = c.Quantity, ItemRefId = c.ItemRefId })
                .ToList();

            // When the item lookup returns null, the product code becomes the Global_NotFound
            // text, so the log message and description fallback below always have a value.
            compartments.ForEach(c => c.ProductCode = database.GetItem(c.ItemRefId)?.ItemId ?? AppResources.Global_NotFound);

            foreach (IGrouping<string, CompartmentViewModel> compartment in
                from c in compartments
                group c by c.Compartment)
            {
                if (compartment.Count() == 2)
                {
                    var prod1 = compartment.First();

                    // Falls back to the product code when the item or its description is missing.
                    var item1Desc = database.GetItem(prod1.ItemRefId)?.Description ?? prod1.ProductCode;

                    var prod2 = compartment.Last();

                    var item2Desc = database.GetItem(prod2.ItemRefId)?.Description ?? prod2.ProductCode;

                    // Recipes are matched in both directions, prod1 into prod2 or prod2 into
                    // prod1, because grouping order says nothing about which product is the base.
                    var possibleBlends = blender.GetBlendingRecipes(m => (m.FromItemRefId == prod1.ItemRefId && m.AddItemRefId == prod2.ItemRefId)
                                                                        || (m.FromItemRefId == prod2.ItemRefId && m.AddItemRefId == prod1.ItemRefId));

                    // With no recipe, the pair is only logged and the compartment is left as it
                    // is. The loop then moves on to the next compartment.
                    if (!possibleBlends.Any())
                    {
                        instrumentation.Info($"Products {prod1.ProductCode} and {prod2.ProductCode} share the same compartment ({compartment.Key}) but there are no blending recipes available",
                                              "BLENDING_ERROR", _load.LoadRefId, nameof(Load));
                        continue;
                    }

                    ProductBlendViewModel selectedBlend;

                    // The loop can only end with a chosen blend. Each null result shows the
                    // blend-required alert and asks again, so the driver cannot skip a compartment
                    // that has recipes.
                    do
                    {
                        string prompt = null;

                        string singlePrompt = null;

                        // If either description or the compartment key is empty, both prompts stay
                        // null and are passed on that way.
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

                    // `.Value` throws InvalidOperationException if the active trip asset has no
                    // inventory location.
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
        /// Returns null when the load's current inventory location is not found in the database.
        /// Otherwise the sheet title shows that location's name and the picked name is mapped back
        /// to a location. `.Value` below throws if the load has no location ref id.
        /// </summary>
        private async Task<InventoryLocation> SelectInventoryLocation()
        {
            InventoryLocation selectedInventoryLocation = null;

            if (database.TryGetInventoryLocation(_load.InventoryLocationRefId.Value,
                location => selectedInventoryLocation = location))
            {
                var locations = _inventoryLocations.Select(i => i.Name).ToArray();

                string action = await userDialogs.ActionSheetAsync($"{AppResources.LoadPage_InvLocPickerTitle} {selectedInventoryLocation?.Name}", AppResources.Global_Yes, null, null, locations);

                if (!string.IsNullOrEmpty(action))
                {
                    // SingleOrDefault throws if two locations share a name, because the choice is
                    // matched back by name only. Yes, the sheet's own button, keeps the location
                    // its title shows.
                    return _inventoryLocations.SingleOrDefault(s => s.Name == action) ?? selectedInventoryLocation;
                }
            }

            // Reached when the lookup fails or the sheet returns an empty string.
            return null;
        }

        /// <summary>
        /// Does nothing when FullAddress is empty. With truck routing on, it builds the navigation
        /// URL from the destination and the trip's routing profile, which may be null.
        /// </summary>
        private async Task LaunchMapCommandHandler()
        {
            if (!string.IsNullOrEmpty(FullAddress))
            {
                var destination = _load.DestinationForNavigation;

                if (useTruckRouting)
                {
                    var parameters = new NavigationParameters { { "destination", _load.DestinationForNavigation } };

                    var routingProfile = database.GetTrip().RoutingProfile;

                    if (routingProfile != null)
                    {
                        parameters.Add("truck", routingProfile);
                    }

                    var tbtUpUrl = MapHelper.BuildTbtNavigationUrl(_load.DestinationForNavigation, routingProfile, database, settings);

                    // If opening the custom URL throws, the failure is logged and the same
                    // destination opens in the maps app instead.
                    try
                    {
                        platform.OpenCustomUrl(tbtUpUrl);
                    }
                    catch
                    {
                        instrumentation.Error("Commercial TBT navigation app not installed", category: "NAVIGATION", parentRefId: _load.LoadRefId, parentType: nameof(Load));

                        await OpenViaMapsApp(destination);
                    }
                }
                else
                {
                    await OpenViaMapsApp(destination);
                }
            }
        }

        /// <summary>
        /// Prefers the terminal coordinates, labelled with the terminal name, and only uses them
        /// when both latitude and longitude are set. Otherwise it navigates to the placemark.
        /// Failures are reported with the error context and are not rethrown, so the command never
        /// surfaces an exception.
        /// </summary>
        private async Task OpenViaMapsApp(Placemark destination)
        {
            try
            {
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

        /// <summary>
        /// A null prompt uses the default title. Cancel returns null. For any other reply, the
        /// first terminal with that name is returned, so duplicate names resolve to the first, and
        /// an unknown name gives null.
        /// </summary>
        private async Task<Terminal> GetTerminal(string prompt)
        {
            var terminalName = await userDialogs.ActionSheetAsync(prompt ?? AppResources.LoadPage_GetTerminalDefaultPickerTitle,
                                                                  AppResources.Global_Cancel,
                                                                  null,
                                                                  null,
                                                                  Terminals.Select(t => t.Name).ToArray());

            if (terminalName == AppResources.Global_Cancel)
            {
                return null;
            }
            
            return _terminals.FirstOrDefault(t => t.Name == terminalName);
        }

        /// <summary>
        /// Candidate terminals come from the trip's depot, or from the vehicle's site when the trip
        /// has no depot. The local list shadows the _terminals field, which stays unchanged. Cancel
        /// returns false and changes nothing.
        /// </summary>
        private async Task<bool> SelectLoadTerminal()
        {
            var trip= database.GetTrip();
            var vehicleRefId = trip.ActiveTripAssetRefId;
            var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == vehicleRefId);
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

            var terminal = _terminals.FirstOrDefault(t => t.Name == terminalName);
            // The Load is filled first, then the inventory locations are reloaded for the new
            // terminal and sorted by name, and only then is the change published. Subscribers
            // therefore see the updated load and locations.
            FillTerminalInfo(terminal);
            _inventoryLocations = this.database.GetInventoryLocationsForAssociatedObject(terminal.TerminalRefId).OrderBy(arg => arg.Name).ToList();
            this.eventAggregator.GetEvent<Models.Events.Loads.LoadTerminalChangedEvent>().Publish(terminal);
            return true;
        }

        /// <summary>
        /// Every field uses `??` to keep its current value, so a null terminal leaves the Load as
        /// it is and only refreshes the bound properties. Terminal values that are themselves null
        /// keep the old values too.
        /// </summary>
        protected void FillTerminalInfo(Terminal selectedTerminal)
        {
            Load.TerminalRefId = selectedTerminal?.TerminalRefId ?? Load.TerminalRefId;

            Load.TerminalId = selectedTerminal?.TerminalId ?? Load.TerminalId;

            Load.TerminalName = selectedTerminal?.Name ?? Load.TerminalName;

            Load.TerminalLatitude = selectedTerminal?.Latitude ?? Load.TerminalLatitude;

            Load.TerminalLongitude = selectedTerminal?.Longitude ?? Load.TerminalLongitude;

            Load.TerminalPhone = selectedTerminal?.Phone ?? Load.TerminalPhone;

            // Whitespace-only phone numbers count as no phone.
            HasPhone = !string.IsNullOrWhiteSpace(Load.TerminalPhone);

            // A null terminal or null address splits into one empty part, which takes the else
            // branch and keeps everything.
            var addrParts = (selectedTerminal?.Address ?? "").Split(',');

            // Exactly three comma parts are read as street, city and state, e.g. "12 Main St,
            // Springfield, IL" gives "12 Main St", "Springfield" and "IL". Zip is not touched. Any
            // other count copies the address fields whole.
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

            // Recomputed after all Load fields are set, so it reflects the new terminal.
            FullAddress = _load.GetFullAddress();
        }

        /// <summary>
        /// WorkItemStartedEvent appears twice because two separate tokens were taken on it, and
        /// each must be released.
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

        /// <summary>
        /// Reads _load.TicketId, so calling it while _load is null throws NullReferenceException.
        /// </summary>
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
        /// Static, so one value is shared by every instance of the view model.
        /// </summary>
        static bool _canSelectItem = true;
        #endregion

        #region Overrides
        /// <summary>
        /// Does nothing while _load is null. The terminal is looked up first in Terminals, then in
        /// the database table by ref id.
        /// </summary>
        private void OnLoadChanged()
        {
            if (_load != null)
            {
                TicketNumber = _load.TicketId;

                Terminal selectedTerminal = Terminals.FirstOrDefault(t => t.TerminalRefId == _load.TerminalRefId);

                if (selectedTerminal == null)
                {
                    if (_load.TerminalRefId.HasValue)
                    {
                        selectedTerminal = database.GetTable<Terminal>()
                                       .SingleOrDefault(t => t.TerminalRefId == _load.TerminalRefId.Value);
                    }
                }

                // The backing field is set directly and the change is raised by hand, so no setter
                // logic runs. A terminal that is still not found leaves SelectedTerminal as it
                // was.
                if (selectedTerminal != null)
                {
                    _selectedTerminal = selectedTerminal;

                    RaisePropertyChanged(nameof(SelectedTerminal));
                }

                // Called even with a null terminal, so the bound terminal properties still refresh
                // from the load.
                FillTerminalInfo(selectedTerminal);

                FullAddress = _load.GetFullAddress();

                // A missing arrival time, or one within a day of DateTime.MinValue, counts as not
                // started, so default values do not look like real arrivals.
                IsNotStarted = !_load.Rta.HasValue || _load.Rta.Value <= DateTime.MinValue.AddDays(1);

                StatusColor = colorGenerator.GetColorForStatus(_load.LoadStatus);

                StatusTextColor = colorGenerator.GetTextColorForStatus(_load.LoadStatus);

                StartTimeInfo = _load.GetStartTimeInfo(AppResources.Culture);

                EndTimeInfo = _load.GetEndTimeInfo(AppResources.Culture);

                // Instructions win over comments, and "<br>" tags become line breaks.
                Instructions = (_load.Instructions ?? _load.Comments)?.Replace("<br>", Environment.NewLine);

                // The Complete button shows only after arrival and before a real departure time.
                // It stays hidden when the load is not started or Rtd is past the MinValue
                // threshold.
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

                // Editing is blocked only for the Loaded status; every other status stays
                // editable.
                CanEdit = !(_load.LoadStatus == LoadStatuses.Loaded);

                EvaluateForCompletability(_load.LoadRefId);
            }
        }
        #endregion
    }
}
