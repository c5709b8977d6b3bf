/*
 * Part of the stop list page that handles teardown: when Prism destroys the page, it logs the trip
 * name and then disposes the page's view model.
 */
using obbeRa.Components;
using obbeRa.Constants.Barcode;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using MvvmHelpers;
using Plugin.Geolocator.Abstractions;
using Prism.Ioc;
using Prism.Navigation;
using ZXing.Net.Mobile.Forms;
using Device = Xamarin.Forms.Device;
using XCT.Popups;
using obbeRa.Constants;
using obbeRa.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using obbeRa.Behaviors.EventHandlers;

namespace obbeRa.Views
{
    public partial class StopListPage : Xamarin.Forms.ContentPage, IDestructible
    {
        /// <summary>
        /// Prism calls this through IDestructible when the page leaves the navigation stack.
        /// </summary>
        public void Destroy()
        {
            // Logging comes before disposal, so the trip name is read while the view model is
            // still intact. The cast requires BindingContext to be a StopListViewModel.
            Logger.Log("[StopListPage] Destroy() - " + _viewModel.TripName);
            ((StopListViewModel)BindingContext).Dispose();
        }
    }
}
