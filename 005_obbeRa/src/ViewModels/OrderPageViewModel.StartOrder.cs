/*
 * Starts the page's current order: once orderManager confirms it can start, a loading dialog stays
 * up while StartOrder runs. On failure an error alert is shown; on success the order is reloaded
 * from the database and StartButtonClickedEvent is published.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using obbeRa.Views.Popups;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using obbeRa.Events;

namespace obbeRa.ViewModels
{
	public partial class OrderPageViewModel : ViewModelBase
	{
		public async System.Threading.Tasks.Task OnStartOrderCommand()
		{
			if (await orderManager.CanStartStop(_order, _sequenceEta)) // check we can start order then attempt to
			{
				IProgressDialog progress = userDialogs.Loading($"{AppResources.OrderPage_StartingOrder}...");
				try
				{
					 // StartOrder receives the dialog and reports failure by returning false.
					 if (await orderManager.StartOrder(_order, progress) == false)
					 {
                        // Hiding here keeps the loading dialog from staying over the alert until
                        // the finally block runs.
                        progress.Hide();
                        await userPrompts.AlertAsync(AppResources.OrderPage_StartOrderErrorAlertText,
                            AppResources.Global_Error,
                            AppResources.Global_Ok);
                    }

					else
					{
						Order = database.GetOrder(_order.OrderRefId); //fetch a clean set so include errors are removed and save buttons work correctly
						eventAggregator.GetEvent<StartButtonClickedEvent>().Publish();
					}
				}
				catch (Exception e)
				{
					// The exception is logged and not rethrown, so the caller's task completes
					// normally.
					Console.WriteLine(e);
				}
				finally
				{
					// This runs on every path, so on the failure path Hide is called a second
					// time.
					progress.Hide();
				}
			}
		}
	}
}
