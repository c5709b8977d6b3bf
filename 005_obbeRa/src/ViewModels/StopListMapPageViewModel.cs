/*
 * Receives the list of stops to plot, exposes it as MapStopList for binding, and sets the page
 * title from the trip code when one is passed. Navigation without a stopList fails in
 * InitializeAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using obbeRa.Models.Exceptions;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;
using obbeRa.Events;
using Xamarin.Forms.Maps;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public class StopListMapPageViewModel : ViewModelBase, IDisposable
    {
        public StopListMapPageViewModel() {
            
        }

        private List<StopViewModel> _mapStopList;        

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            // The stopList parameter is required; without it a NavigationParameterException is
            // thrown.
            if(parameters.TryGetValue<List<StopViewModel>>("stopList", out var mapStopList))
            {
                MapStopList = mapStopList;
            }
            else
            {
                throw new NavigationParameterException("stopList", AppResources.StopListMapPage_NavigationErrorMessage);
            }


            // tripCode is optional; without it Title is left as it was.
            if(parameters.TryGetValue<string>("tripCode", out var tripCode))
            {
               Title = String.Format(AppResources.StopListMapPage_Title, tripCode);
            }
        }

        public override void Dispose()
        {   
        }
        
        /// <summary>
        /// The setter raises change notification, so a bound view is told when a new list instance
        /// is assigned.
        /// </summary>
        public List<StopViewModel> MapStopList {
            get => _mapStopList;
            set => SetProperty(ref _mapStopList, value);
        }
    }
}
