using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Commands;
using obbeRa.Components;
using obbeRa.DynamicTableGenerator.Constants;
using obbeRa.DynamicTableGenerator.Providers;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Locator.Services;
using obbeRa.Locator.Services.Interfaces;
using obbeRa.MobileForms.Helpers;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Definitions;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.EnergyViewModels;
using obbeRa.Models.ViewModels.FormsViewModels;
using obbeRa.Models.ViewModels.FormsViewModels.Containers;
using obbeRa.Popups;
using obbeRa.Popups.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Managers.Interfaces;
using obbeRa.Services.Repositories.Interfaces;
using obbeRa.Utils;
using obbeRa.Validation;
using obbeRa.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using static obbeRa.Models.ViewModels.FormsViewModels.AssetCylinderViewModels.CommonHelpers;
using obbeRa.ViewModels.EnergyViewModels;
using TableSpinnerItem = obbeRa.Components.TableSpinnerItem;
using obbeRa.Models.MessageContracts;
using obbeRa.Popups.ViewModels.EnergyViewModels;
using obbeRa.Views.Popups;
using Xamarin.CommunityToolkit.Helpers;
using BindingContext = obbeRa.Views.EnergyViews.BindingContext;
using obbeRa.Services.Repositories.Intrefaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using obbeRa.Events;

namespace obbeRa.ViewModels
{
	public partial class OrderPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Runs only when CanStartStop allows it; if it refuses, nothing is shown and nothing is
		/// started.
		/// </summary>
		public async System.Threading.Tasks.Task OnStartOrderCommand()
		{
			if (await orderManager.CanStartStop(_order, _sequenceEta)) // check we can start order then attempt to
			{
				IProgressDialog progress = userDialogs.Loading($"{AppResources.OrderPage_StartingOrder}...");
				try
				{
					 if (await orderManager.StartOrder(_order, progress) == false)
					 {
                        // Hidden before the alert so the error is not covered by the loading
                        // indicator.
                        progress.Hide();
                        await userPrompts.AlertAsync(AppResources.OrderPage_StartOrderErrorAlertText,
                            AppResources.Global_Error,
                            AppResources.Global_Ok);
                    }

					else
					{
						// Replaces the bound order with a fresh copy from the database by
						// OrderRefId, so state held on the in-memory object is dropped before
						// other screens react.
						Order = database.GetOrder(_order.OrderRefId); //fetch a clean set so include errors are removed and save buttons work correctly
						// Published only after the reload, so listeners see the started order
						// rather than the stale one.
						eventAggregator.GetEvent<StartButtonClickedEvent>().Publish();
					}
				}
				catch (Exception e)
				{
					// Exceptions from starting or reloading are only written to the console; the
					// user sees no alert for them.
					Console.WriteLine(e);
				}
				finally
				{
					// Always hides the dialog, whichever way the try block ends; on the failure
					// path it is hidden a second time here.
					progress.Hide();
				}
			}
		}
	}
}
