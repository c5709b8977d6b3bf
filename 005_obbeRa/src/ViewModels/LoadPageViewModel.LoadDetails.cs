/*
 * Builds and drives the item list of a load and the navigation from it. Load details are grouped
 * by ItemRefId, and each group becomes one LoadDetailViewModel resolved from the Unity container.
 * Each view model gets flags derived from the load status. After a rebuild, the user may be
 * offered to complete the load, which is handed on as an event. Selecting a group first offers to
 * start a load that has not started, then opens the edit page modally. Where the selection is
 * given up or fails, _canSelectItem is set back to true.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Unity;
using Unity.Resolution;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaces the whole LoadDetails list with one view model per item. When Load or its
        /// details are null or empty, the existing list is left as it was. The completion prompt is
        /// optional and comes after the list is built.
        /// </summary>
        private async Task LoadTappedAsync(bool askComplete)
        {
            try
            {
                // The indicator is hidden in the finally block, so it is dismissed even if
                // resolving a view model or choosing a colour throws.
                userDialogs.ShowLoading($"{AppResources.Global_Loading}...");

                var list = new List<LoadDetailViewModel>();

                if (Load?.LoadDetails?.Any() == true)
                {
                    foreach (var item in Load.LoadDetails.GroupBy(d => d.ItemRefId))
                    {
                        // An item missing from _currentOnBoardQty is treated as having nothing on
                        // board, so it gets 0.
                        if (!_currentOnBoardQty.TryGetValue(item.Key, out var onBoardQty))
                        {
                            onBoardQty = 0f;
                        }

                        // The override names "details" and "onBoardQty" must match the
                        // LoadDetailViewModel constructor parameter names. Unity supplies the
                        // remaining dependencies.
                        var itemListViewModel = App.IocContainer
                            .Resolve<LoadDetailViewModel>(
                                new ParameterOverride("details", item),
                                new ParameterOverride("onBoardQty", onBoardQty));

                        // Editing is allowed only for a Started load, and IsLoadComplete is true
                        // only for a Loaded load. A load in any other status gets false for both.
                        itemListViewModel.CanEdit = Load.LoadStatus == LoadStatuses.Started;
                        itemListViewModel.IsLoadComplete = Load.LoadStatus == LoadStatuses.Loaded;
                        itemListViewModel.InventoryLocations = _inventoryLocations;
                        itemListViewModel.StatusColor =
                            colorGenerator.GetStatusColorForLoadDetail(item.ToList());
                        list.Add(itemListViewModel);
                    }

                    LoadDetails.ReplaceRange(list);
                }
            }
            finally
            {
                userDialogs.HideLoading();
            }

            // A null Load counts as complete, so no prompt is shown. A null details list makes the
            // All check null, and GetValueOrDefault turns that into false. The prompt therefore
            // needs askComplete, an incomplete load, and NetQtyLoaded set on every detail.
            if (askComplete &&
                !(Load?.IsComplete ?? true) &&
                (Load?.LoadDetails?.All(d => d.NetQtyLoaded.HasValue)).GetValueOrDefault())
            {
                var complete =
                    await userPrompts.ConfirmAsync(
                        AppResources.LoadPage_CompleteLoadConfirmText,
                        $"{AppResources.Global_Complete}?",
                        AppResources.Global_Yes,
                        AppResources.Global_No);

                if (complete)
                {
                    // The load is not completed here. Publishing the event hands completion to its
                    // subscribers.
                    eventAggregator.GetEvent<CompleteButtonClickedEvent>().Publish();
                }
            }
        }

        /// <summary>
        /// Opens the edit page for one item group. If the load has not started, the user is first
        /// asked to start it. _canSelectItem is reset to true on decline, refused start, cancelled
        /// terminal choice, failed navigation or a caught exception.
        /// </summary>
        private async Task ExecuteSelectItemCommand(IGrouping<Guid, LoadDetail> item)
        {
            try
            {
                if (IsNotStarted)
                {
                    var start = await userDialogs.ConfirmAsync(StringExtensions.UnescapeFormattingCharacters(AppResources.LoadPage_LoadNotStartedAlertText), AppResources.LoadPage_LoadNotStartedAlertTitle, AppResources.Global_Yes,AppResources.Global_No);
                    
                    if (start == true)
                    {
                        // CanStartStop checks _load and _sequenceEta before any attempt to start
                        // the load.
                        var canStart = await loadManager.CanStartStop(_load, _sequenceEta);
                        if (canStart)
                        {
                            // A load without a terminal needs SelectLoadTerminal to succeed first.
                            // If no terminal is chosen, the selection is abandoned.
                            if (_load.TerminalRefId == null)
                            {
                                var terminalSelected = await SelectLoadTerminal();
                                if (!terminalSelected)
                                {
                                    _canSelectItem = true;
                                    return;
                                }
                            }

                            var loadStarted = await loadManager.StartLoad(_load, null);
                            // A failed start only shows an alert. Execution continues to the
                            // editing steps below.
                            if (!loadStarted)
                            {
                                await userDialogs
                                    .AlertAsync(AppResources.LoadPage_LoadStartErrorAlertText,
                                                AppResources.Global_Error,
                                                AppResources.Global_Ok);
                            }
                        }
                        else
                        {
                            _canSelectItem = true;
                            return;
                        }
                    }
                    else
                    {
                        _canSelectItem = true;
                        return;
                    }
                }

                // Navigation goes ahead only while Rtd is null or no later than one day after
                // DateTime.MinValue. Any later Rtd makes the method return here without opening
                // the page.
                if (_load.Rtd == null || _load.Rtd <= DateTime.MinValue.AddDays(1))
                {
                    await userDialogs
                        .ShowLoadingWithDelay($"{AppResources.Global_Loading}...", 250);
                }
                else
                {
                    return;
                }

                // The original on-board quantity defaults to 0 when the item has no entry.
                if (!_origOnBoardQty.TryGetValue(item.Key, out var originalOnBoard))
                {
                    originalOnBoard = 0f;
                }

                var sameItems = LoadDetails.Where(d => d.Details.Key == item.Key && !d.Details.Key.Equals(item.Key));

                var grossQty = sameItems.Sum(d => d.GrossQty);

                if (sameItems.Any(d => d.NetQty.HasValue))
                {
                    var netQty = sameItems.Sum(d => d.NetQty);
                }

                RefreshCompartments();

                var parameters = new NavigationParameters();
                parameters.Add("loadDetails", item.ToList());
                parameters.Add("onBoardQty", originalOnBoard);
                parameters.Add("loadedQty", grossQty);
                // "retained" is derived from the original on-board quantity. For example, 0 gives
                // false and 12.5 gives true.
                parameters.Add("retained", originalOnBoard > 0f);
                parameters.Add("inventoryLocations", _inventoryLocations);
                parameters.Add("compartmentsInUse", compartmentsInUse);
                parameters.Add("terminal", _load.TerminalRefId);

                // The "NavigationPage/" prefix wraps the edit page in a NavigationPage, and the
                // pair is pushed modally.
                var navResult =
                    await navigationService.NavigateAsync($"NavigationPage/{nameof(AppNavigation.EditLoadDetailPage)}",
                                                          parameters, useModalNavigation: true);

                // This dismisses the loading indicator shown with a delay before navigation,
                // whether or not navigation succeeded.
                userDialogs.HideLoading();

                if (!navResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources
                                                                   .LoadPage_ErrorOpeningItemNavigationErrorText,
                                                               navResult.Exception.Message),
                                                 AppResources.Global_Error,
                                                 null);

                    _canSelectItem = true;
                }
            }
            catch (Exception e)
            {
                // The alert text is unescaped first, then its format placeholder is filled with
                // the exception message.
                await userPrompts.AlertAsync(string.Format(StringExtensions.UnescapeFormattingCharacters(AppResources.LoadPage_ErrorSelectingDetailAlertTextFormat), e.Message), AppResources.Global_Error, null);

                _canSelectItem = true;
            }
        }

        /// <summary>
        /// Pushes the product search page without a modal, passing Guid.Empty as the customer and
        /// "Load" as the stop type.
        /// </summary>
        private async Task GoToProductSearchPageCommand()
        {
            var navResult =
                await navigationService.NavigateAsync($"{nameof(AppNavigation.ProductSearchPage)}",
                                                      new NavigationParameters
                                                      {
                                                          { "customerRefId", Guid.Empty },
                                                          { "stopType", "Load" }
                                                      }, useModalNavigation: false);

            // When navigation fails, the user sees an alert and the exception is logged at verbose
            // level.
            if (!navResult.Success)
            {
                await userPrompts.AlertAsync(AppResources.LoadPage_ProductSearchPageNavigationErrorMessage,
                                             AppResources.Global_NavigationErrorTitle);

                instrumentation.Verbose($"Could not navigate to product search page: {navResult.Exception}");
            }
        }
    }
}
