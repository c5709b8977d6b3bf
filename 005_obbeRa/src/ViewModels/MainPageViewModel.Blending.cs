/*
 * Blends an added item into a tanker compartment's product, adds trip and user details to error
 * reports, and detaches the page's event subscriptions on dispose. Blending finds the inventory
 * location tied to the active trip's asset, filters recipes by the compartment's current item and
 * the added item, and awaits a recipe choice. It then hands that recipe and both quantities to the
 * blender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MeterService;
using MeterService.Models;
using MeterService.Models.Events;

using Acr.UserDialogs;
using Humanizer;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using NavigationParameters = Prism.Navigation.NavigationParameters;

namespace obbeRa.ViewModels
{
	public partial class MainPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Being static, this flag is shared by every MainPageViewModel instance rather than held
		/// per page.
		/// </summary>
		static bool _canNavigate = true;

		/// <summary>
		/// Returns true only when an inventory location exists and a recipe is chosen; every other
		/// path returns false without blending.
		/// </summary>
		private async Task<bool> BlendProducts(CompartmentViewModel compartment, Guid addItemRefId, double quantity)
		{
			Trip activeTrip = database.GetTrip();
			// With no trip or no active asset the lookup receives Guid.Empty, and blending goes
			// ahead only if a location comes back.
			Guid? invLocRefId = database.GetInventoryLocationRefIdForAssociatedObject(activeTrip?.ActiveTripAssetRefId ?? Guid.Empty);
			if (invLocRefId.HasValue)
			{
				// Only recipes whose source is the compartment's current item and whose addition
				// is the incoming item are offered.
				IEnumerable<ProductBlendViewModel> recipes = blender.GetBlendingRecipes(m => m.FromItemRefId == compartment.ItemRefId && m.AddItemRefId == addItemRefId);
				// A null selection ends the call with false before the blender is touched.
				ProductBlendViewModel selectedRecipe = await SelectProductBlend(recipes, compartment, database.GetItem(addItemRefId));
				if (selectedRecipe == null)
				{
					return false;
				}
				// The compartment's existing quantity and the added quantity are passed separately
				// so the blender receives both amounts.
				blender.BlendProducts(selectedRecipe, invLocRefId.Value, compartment.Quantity, quantity, compartment.Compartment);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Dictionary.Add throws if the base context already holds any of these keys.
		/// </summary>
		protected override Dictionary<string, string> BuildErrorContext()
		{
			Dictionary<string, string> context = base.BuildErrorContext();
			Trip trip = database.GetTrip();
			// Without a trip, tripCode is stored as null while vehicle and trailer fall back to
			// empty strings.
			context.Add("tripCode", trip?.TripCode);
			context.Add("vehicle", trip?.VehicleCode ?? "");
			context.Add("trailer", trip?.TrailerCode ?? "");
			context.Add("companyCode", settings.CompanyCode);
			context.Add("driver", settings.UserName);
			return context;
		}

		public override void Dispose()
		{
			// unsubscribe from mvvm messages so the viewmodel can be cleaned up

			eventAggregator.GetEvent<SyncCompleteEvent>().Unsubscribe(syncCompleteToken);
			// Each token must be the one returned by the matching Subscribe call, or that handler
			// stays attached.
			eventAggregator.GetEvent<TripStartedEvent>().Unsubscribe(tripStartToken);
			eventAggregator.GetEvent<TripCompletedEvent>().Unsubscribe(tripCompleteToken);
			eventAggregator.GetEvent<TripUpdatedEvent>().Unsubscribe(tripUpdateToken);
			eventAggregator.GetEvent<DatabasePurgedEvent>().Unsubscribe(dbPurgeToken);
			eventAggregator.GetEvent<WifiSignalStrengthChangedEvent>().Unsubscribe(wifiStatusToken);
			eventAggregator.GetEvent<MessagesReadEvent>().Unsubscribe(messageReadToken);
			eventAggregator.GetEvent<ChatMessageReceivedEvent>().Unsubscribe(messageReceivedToken);
			eventAggregator.GetEvent<SettingChangedEvent>().Unsubscribe(settingsChangedToken);
			eventAggregator.GetEvent<SyncAuthenticationFailedEvent>().Unsubscribe(syncAuthFailedToken);
			eventAggregator.GetEvent<InventoryUpdatedEvent>().Unsubscribe(inventoryUpdatedToken);
			eventAggregator.GetEvent<MeterWaitEvent>().Unsubscribe(meterWaitToken);

		}
	}
}
