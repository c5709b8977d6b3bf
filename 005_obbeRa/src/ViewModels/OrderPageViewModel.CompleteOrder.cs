/*
 * Drives the last steps of completing a delivery order from the order page. It first records a
 * reason for each short-delivered line, then runs stop validation. After that it enforces photos,
 * takes an optional status code and notes for the customer's unfilled units, and prices the order
 * before opening the summary page. The steps share the view model's order, IsBusy, _isCompleting
 * and the reason lists. Each answer is saved to the database before the order is reloaded with
 * GetOrder, so later steps and the summary page work from the stored record.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
	public partial class OrderPageViewModel : ViewModelBase
	{
		/// <summary>
		/// Completion flow: capture short-delivery reasons, validate the stop, enforce photos, take
		/// an optional status code, record unfilled customer tanks, price the order, then open the
		/// summary. Any cancel or failed prompt returns early with nothing completed; those early
		/// returns clear IsBusy but leave _isCompleting as it was.
		/// </summary>
		private async Task CompleteOrder()
		{
			if (this._captureNonDeliveryReason)
			{
				// GetUnderDeliveredOrderDetails yields detail ids, and each id is matched back
				// with Single, which throws if no detail or more than one detail carries that id.
				foreach (var detailId in this.orderManager.GetUnderDeliveredOrderDetails(this.Order.OrderDetails))
				{
					var detail = this.Order.OrderDetails.Single(d => d.DetailRefId == detailId);
					// Quantities are compared as absolute values, and a null delivered quantity
					// counts as zero. Example: ordered 10, delivered 6 and backordered 4 gives 10
					// - (6 + 4) = 0, so there is no prompt; with a backorder of 2 the line is 2
					// short and prompts.
					var ordered = Math.Abs(detail.ResolvedOrderedQuanity);
					var delivered = Math.Abs(detail.ResolvedDeliveredQuantity ?? 0);
					if (ordered - (delivered + Math.Abs(detail.BackorderQuantity)) > 0)
					{
						var deliveryType = AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery;
						// The wording switches from partial delivery to non-delivery only when
						// nothing at all was delivered.
						if (delivered == 0)
						{
							deliveryType = AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDelivery;
						}

						// If the chosen resource text is blank, the detail is passed over with no
						// prompt and no saved reason.
						if (!string.IsNullOrWhiteSpace(deliveryType))
						{
							await this.userDialogs.AlertAsync(
								string.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat, delivered, ordered, detail.ItemID),
								AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle,
								AppResources.Global_Next);

							var underDeliverReason = await this.userDialogs.ActionSheetAsync(
								string.Format(AppResources.OrderPage_UnderDeliverActionSheetTitleFormat, deliveryType, detail.ItemID),
								AppResources.Global_Cancel,
								null,
								null,
								this._nonDeliveryReasons.ToArray());

							// When this preference is on, every reason goes through the extra text
							// prompt below, not only Other.
							var otherRequiresContext =
								this.database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY,
								AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);

							//dirty up the data with the missing context
							if (underDeliverReason == AppResources.Global_Cancel)
							{
								// Cancelling clears this detail's reason in memory only and
								// abandons the whole completion; details handled earlier in the
								// loop keep the reasons already saved for them.
								detail.NonDeliveryReason = null;
								this.IsBusy = false;
								return;
							}
							else if (underDeliverReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase) || otherRequiresContext)
							{
								var otherReason = await this.userDialogs.PromptAsync(
									AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText,
									AppResources.Global_Other,
									AppResources.Global_Save,
									AppResources.Global_Cancel);

								// A cancelled, blank or too-short entry aborts only when Other was
								// picked; for any other reason the flow goes on, still appending
								// any non-blank text that was typed.
								if (!otherReason.Ok || string.IsNullOrWhiteSpace(otherReason.Text) || otherReason.Text.Trim().Length < this._minimumOtherLength)
								{
									if (underDeliverReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
									{
										this.IsBusy = false;
										return;
									}
								}

								var concatStr = string.Empty;
								if (!string.IsNullOrWhiteSpace(otherReason.Text))
								{
									// Extra text follows a pipe, so Other plus "gate locked" is
									// stored as "Other|gate locked".
									concatStr = $"|{otherReason.Text.Trim()}";
								}

								underDeliverReason = underDeliverReason + concatStr;
							}

							detail.NonDeliveryReason = underDeliverReason;

							// Each detail's reason is saved as soon as it is chosen, before the
							// next detail is prompted.
							this.database.SaveOrderDetailInfo(detail);
							underDeliverReason = null;
						}

						deliveryType = null;
					}

					detail = null;
				}
			}

			// The order manager is used through IStopValidator; a null or empty result lets
			// completion go on, and any other text is shown as the reason it cannot.
			var orderValidationResult = ((IStopValidator)this.orderManager).ValidateForCompletion(this._order.OrderRefId);
			if (string.IsNullOrEmpty(orderValidationResult))
			{
				// When photos are required, a missing photo or a yes to more photos opens the
				// photo flow and ends this run, so the user must start completion again; only a no
				// lets it continue.
				if (this.database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_PHOTOS_TO_COMPLETE_ORDER_PREFERENCE_KEY,
						AppConstants.g_REQUIRE_PHOTOS_TO_COMPLETE_ORDER_DEFAULT_VALUE))
				{
					//check to see if a photo has been taken
					if (!this.database.GetTable<EntityPhoto>().Any(p => p.EntityRefId == this.Order.OrderRefId))
					{
						await this.userPrompts.AlertAsync(AppResources.OrderPage_PhotoRequiredForCompletionAlertText,
							AppResources.OrderPage_PhotoRequiredForCompletionAlertTitle,
							AppResources.Global_Ok);

						await this.AddCustomerPhotos();
						this.IsBusy = false;
						return;
					}
					else
					{
						var takeAnother = await this.userPrompts.ConfirmAsync(
							AppResources.OrderPage_AdditionalPhotosConfirmText,
							AppResources.OrderPage_AdditionalPhotosConfirmTitle,
							AppResources.Global_Yes,
							AppResources.Global_No);

						if (takeAnother)
						{
							await this.AddCustomerPhotos();
							this.IsBusy = false;
							return;
						}
					}
				}

				try
				{
					// A missing preference becomes an empty list, so the status prompt is skipped.
					var orderStatusCodes = this.database.GetPreferenceValue<List<string>>(AppConstants.g_DELIVERY_STATUS_CODES_PREFERENCE_KEY) ?? new List<string>();
					if (orderStatusCodes != null && orderStatusCodes.Any())
					{
						var orderStatus = await this.userDialogs.ActionSheetAsync(
							AppResources.OrderPage_OrderStatusCodeActionSheetTitle,
							AppResources.Global_None,
							null,
							null,
							orderStatusCodes.ToArray());

						// Picking None leaves the order status and header unchanged.
						if (!orderStatus.Equals(AppResources.Global_None, StringComparison.OrdinalIgnoreCase))
						{
							var comments = await this.userDialogs.PromptAsync(
								AppResources.OrderPageViewModel_OrderStatusCodeCommentPromptText,
								AppResources.Global_Comment,
								AppResources.Global_Save,
								AppResources.Global_Cancel);

							var orderComment = string.Empty;
							// Any non-empty comment is appended after a pipe, in the same way as
							// the reasons above.
							if (!string.IsNullOrEmpty(comments.Text.Trim()))
							{
								orderComment = $"|{comments.Text.Trim()}";
							}

							orderStatus = orderStatus + orderComment;
							this._order.OrderStatus = orderStatus;
							this.database.SaveOrderHeader(this._order);
						}

						orderStatus = null;
					}
				}
				catch (Exception e)
				{
					// Any exception in the status step is shown with its message and ends the run
					// before pricing or navigation.
					await this.userPrompts.AlertAsync(
						string.Format(AppResources.OrderPage_OrderStatusErrorAlertMessageFormat.UnescapeFormattingCharacters(), e.Message),
						AppResources.Global_Error);

					this.IsBusy = false;

					//and Punch out!			
					return;
				}

				//reset everything into the order page as needed
				this.Order = this.database.GetOrder(this.Order.OrderRefId, false);

				if (this._captureNoFillReason)
				{
					//determine the filled assets for the order

					var assetFillRefIds = this._order.OrderDetails.SelectMany(d => d.AssetFillingRecords).Select(f => f.AssetRefId).Distinct();

					// Order assets are the customer's assets that have a filling record on this
					// order; every other customer asset, matched through
					// CustomerAssetEqualityComparer, counts as a unit left unfilled.
					var orderAssets = this.database.GetTable<Asset>().Where(a => assetFillRefIds.Contains(a.AssetRefId) && a.CustomerRefId == this._order.CustomerRefId);
					var nonOrderAssets = this.database.GetCustomerAssets(this._order.CustomerRefId, null)
						.Except(orderAssets, new CustomerAssetEqualityComparer()).ToList();

					if (nonOrderAssets.Any())
					{
						var assetIds = "";
						// Unit ids are joined one per line, with null ids as empty lines, for both
						// the confirm text and the order notes.
						assetIds = string.Join('\n', nonOrderAssets.Select(a => a.AssetID ?? "").ToArray());

						var missingUnitsConfirm = await this.userPrompts.ConfirmAsync(
							string.Format(AppResources.OrderPage_MissingUnitsAlertTextFormat.UnescapeFormattingCharacters(), assetIds),
							AppResources.OrderPage_MissingUnitsAlertTitle,
							AppResources.Global_Finish,
							AppResources.Global_GoBack);

						// Choosing go back abandons completion so the user can still fill the
						// listed units.
						if (!missingUnitsConfirm)
						{
							this.IsBusy = false;
							//and punch out
							return;
						}

						// Other is added to the shared list only if absent, so repeated runs do
						// not add it twice.
						if (!this._noFillReasons.Contains(AppResources.Global_Other))
						{
							this._noFillReasons.Add(AppResources.Global_Other);
						}

						//need to ask for no-fill reason code
						var noFillReason = await this.userDialogs.ActionSheetAsync(
							AppResources.OrderPage_MissingUnitsActionSheetAlertTitle,
							AppResources.Global_Cancel,
							null,
							null,
							this._noFillReasons.ToArray());

						//dirty up the data with the missing context
						if (noFillReason == AppResources.Global_Cancel)
						{
							this.IsBusy = false;
							return;
						}
						else if (noFillReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
						{
							var otherReason = await this.userDialogs.PromptAsync(
								AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText,
								AppResources.Global_Other,
								AppResources.Global_Save,
								AppResources.Global_Cancel);

							if (!otherReason.Ok || string.IsNullOrWhiteSpace(otherReason.Text) || otherReason.Text.Trim().Length < this._minimumOtherLength)
							{
								if (noFillReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
								{
									this.IsBusy = false;
									return;
								}
							}

							var concatStr = string.Empty;
							if (!string.IsNullOrWhiteSpace(otherReason.Text))
							{
								concatStr = $"|{otherReason.Text.Trim()}";
							}

							noFillReason = noFillReason + concatStr;
						}

						// The notes are rebuilt from the unit ids and the reason, replacing any
						// earlier notes.
						this._order.OrderNotes = string.Format(AppResources.OrderPage_MissingUnitsOrderNotesFormat, assetIds, noFillReason);

						assetIds = null;
						noFillReason = null;
					}
					else
					{
						// With no unfilled units, notes from an earlier attempt are cleared.
						this._order.OrderNotes = null;
					}

					// The header is saved and the order reloaded before splitting, so the split
					// works on the stored notes.
					this.database.SaveOrderHeader(this._order);
					this.Order = this.database.GetOrder(this.Order.OrderRefId, false);
				}

				// The split result replaces Order and is what pricing and the summary page
				// receive.
				this.Order = this.orderManager.AutoSplitOrderDetails(this.Order);


				if (this._order.GetItemPricing)
				{
					// The loading dialog is disposed when the using block ends; the catch hides it
					// first so the error alert is not covered.
					using (var loadingModal = this.userDialogs.Loading(
						$"{AppResources.OrderPage_GettingTaxesLoadingMessage}...",
						null,
						null,
						true))
					{
						try
						{
							this.Order = await this.orderManager.GetOrderTaxesAndFees(this._order);

							// A pricing error is only reported to the user when prices are shown
							// or cash on delivery is required.
							if(this.Order.PricingError && (this.Order.ShowPrice || this.Order.IsRequiredCod))
							{
								await this.userPrompts.AlertAsync(
									AppResources.OrderPage_PricingErrorAlertText,
									AppResources.OrderPage_PricingErrorAlertTitle);
							}
						}
						catch
						{
							loadingModal.Hide();

							// A failed pricing call is flagged on the order and saved, so the
							// reload below keeps the error.
							this.Order.PricingError = true;
							this.database.SaveOrderHeader(this.Order);
							if (this.Order.ShowPrice || this.Order.IsRequiredCod)
							{
								await this.userPrompts.AlertAsync(
									AppResources.OrderPage_PricingErrorAlertText,
									AppResources.OrderPage_PricingErrorAlertTitle);
							}
						}
					}

					// Reloading hands the summary page the stored copy, including taxes, fees or
					// the error flag.
					this.Order = this.database.GetOrder(this.Order.OrderRefId, false);
				}

				var param = new NavigationParameters
				{
					{ "order", this.Order }
				};
				// A failed navigation is both shown to the user and logged against the order, and
				// the run still reaches the reset below.
				var soNav = await this.navigationService.NavigateAsync("OrderSummaryPage", param, false, true);
				if (!soNav.Success)
				{
					await this.userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "order summary page", soNav.Exception.Message), AppResources.Global_NavigationErrorTitle);
					this.instrumentation.Error($"Error navigating to order summary page: {soNav.Exception}", soNav.Exception, "MOBILE", this._order.OrderRefId, "Order");
				}
			}
			else
			{
				await this.userPrompts.AlertAsync(orderValidationResult,
					AppResources.CompleteOrderPage_CannotCompleteOrderAlertTitle,
					AppResources.Global_Ok);
			}

			// Only the paths that reach navigation or fail validation clear this flag; every early
			// return above skips it.
			this._isCompleting = false;
		}
	}
}
