/*
 * Handles the load page's user and event actions: finishing after a photo capture, opening the
 * photo page for the current load, swapping in a newly started load, selecting a tapped detail and
 * passing on moved-detail events. The handlers share the Load property and the _canSelectItem
 * flag.
 */
using obbeRa.Components.Extensions;
using obbeRa.Models;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using DetailModels = obbeRa.Models.DataModel;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Prism.Services;
using obbeRa.Models.Events;
using obbeRa.Resources;
using System.Linq.Expressions;
using Plugin.Geolocator.Abstractions;
using System.Timers;
using Humanizer;
using Newtonsoft.Json;
using System.Resources;
using ZXing.Net.Mobile.Forms;
using Syncfusion.SfNumericTextBox.XForms;

namespace obbeRa.ViewModels  {
    public partial class LoadPageViewModel : ViewModelBase    {
        public async Task GetImages()
        {
            // Completion runs only when this check returns true; otherwise the call does nothing.
            if (await CanPerformLoadAfterBolPhotoCaptureAsync())
            {
                await CompleteCommandHandler();
            }
        }
        public async Task LaunchPhotoPageCommandHandler()
        {
            // The photo page gets the load's reference id, the load parent type and its ticket id
            // as parameters.
            var navResult = await navigationService.NavigateAsync("PhotoPage", new NavigationParameters
            {
                { "parentRefId", Load.LoadRefId },
                { "parentType", DetailModels.Photo.PARENT_TYPE_LOAD },
                { "parentNumber", Load.TicketId }
            }, false, true);
            if (!navResult.Success)
            {
                // The failure's exception message is formatted into the alert text.
                await userPrompts.AlertAsync(message: string.Format(AppResources.LoadPage_AttachPhotoPageNavigationErrorAlertTextFormat, navResult.Exception.Message), title: AppResources.Global_NavigationErrorTitle);
            }
        }
        private async void OnWorkItemStarted(object sender, WorkItemStartedEventArgs args) {
            var load = database.GetLoad(args.RefId);
            // An unknown reference id leaves the current Load and its pins untouched.
            if (load == null) return;
            Load = load;
            await InitMapPins();
        }
        private async Task OnItemTappedCommandHandler(LoadDetailViewModel item)
        {
            if (_canSelectItem) {
                // The flag is cleared before awaiting, so taps arriving during selection are
                // dropped. A null item still uses up the flag, and nothing here sets it back.
                _canSelectItem = false;
                if (item != null) {
                    await ExecuteSelectItemCommand(item.Details);
                }
            }
        }
        private async void MovedLoadItemAcrossFilters(object sender, DetailModels.LoadDetail arg) => await HandleMoveLoadItemEvent(arg);
    }
}
