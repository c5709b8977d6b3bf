/*
 * Reloads the current order from the local database, keeping the signer name and signature bytes
 * held in memory when the stored copy lacks them. It then refreshes the detail info. If that
 * refresh fails, it reports the error, alerts the user and navigates back to the stop list page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;

namespace obbeRa.ViewModels
{
	public partial class OrderPageViewModel : ViewModelBase
	{
		private async Task ReloadOrderFromDatabase()
		{
			if (_order != null)
			{
				var order = database.GetOrder(_order.OrderRefId);
				if (order != null)
				{
					// Restore critical data that was just captured but might not be persisted yet
					if (string.IsNullOrEmpty(order.SignedBy) && !string.IsNullOrEmpty(_order.SignedBy))
					{
						order.SignedBy = _order.SignedBy;
					}
					// A signature counts as missing when it is null or zero-length. The in-memory
					// signature is copied only if it has bytes, so an empty array never replaces
					// stored data.
					if ((order.b64Signature == null || order.b64Signature.Length == 0) && _order.b64Signature != null && _order.b64Signature.Length > 0)
					{
						order.b64Signature = _order.b64Signature;
					}
					Order = order;
				}
			}
			try
			{
				// This runs even when _order is null or the database finds no order, which is why
				// the error path below uses null-conditional access.
				await RefreshDetailInfo();
			}
			catch (Exception e)
			{
				instrumentation.ReportError(e, $"Error loading details for order '{_order?.OrderNo}'", BuildErrorContext(), _order?.OrderRefId, "Order");
				await userPrompts.AlertAsync(AppResources.OrderPage_ProblemOpeningOrder, AppResources.Global_NavigationErrorTitle);
				await navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage");
			}
		}
	}
}
