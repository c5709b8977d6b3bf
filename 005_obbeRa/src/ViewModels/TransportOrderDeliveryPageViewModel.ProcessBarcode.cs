using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

using obbeRa.Components;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.Models;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;

using Prism.Navigation;

using ZXing.Net.Mobile.Forms;

using obbeRa.Resources;

namespace obbeRa.ViewModels
{
	public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
	{
		/// <summary>
		/// Clears both reason fields before validating, so a reason kept from an earlier attempt is
		/// never saved with the current quantity. Returns false when the BOL is missing, the reason
		/// sheet is cancelled, or an "Other" description is too short.
		/// </summary>
		private async Task<bool> ValidateRequiredFields()
		{
			// reset reason fields if they are filled in
			_detail.NonDeliveryReason = _detail.BackorderReason = null;

			// if BOL is null, alert that it is required
			if (BOL is null)
			{
				await userPrompts.AlertAsync(AppResources.TransportDeliveryPage_Validation_BOLRequired, AppResources.InvMgmtOpsPage_BOLRequiredAlertTitle);
				return false;
			}

			// Require the reason is specified if the quantity is 0
			if (_captureNondeliveryReason && _deliveredQty.GetValueOrDefault(0) == 0)// GA 101258 : Not delivered reason drop down list isn't displaying
			{
				string nonDelReason = await userDialogs.ActionSheetAsync(AppResources.DeliveryPage_Validation_NonDeliveryReasonActionSheetTitle, AppResources.Global_Cancel, null, null, _nonDeliveryReasons.ToArray());
				bool requireAtLeastTwoWordsOnNonDelEntry = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);

				// The cancel text is still stored as the reason before returning false.
				if (nonDelReason == AppResources.Global_Cancel)
				{
					_detail.NonDeliveryReason = nonDelReason;
					return false; // resets in OrderPage.xaml.cs for Picker.
				}
				else if (nonDelReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase) || requireAtLeastTwoWordsOnNonDelEntry)
				{
					// This prompt appears for "Other", or for any reason when the preference
					// requires extra context.
					var response = await userDialogs.PromptAsync(AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText, AppResources.Global_Other, AppResources.Global_Save, AppResources.Global_Cancel);

					// GA 101512: Comment box isn't restricting the user to enter a minimum 2 words
					if (!response.Ok || string.IsNullOrWhiteSpace(response.Text) || response.Text.Trim().Length < _minimumOtherLength)
					{
						// let them try again
						if (nonDelReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
						{
							// Only an "Other" choice is rejected for a cancelled or short
							// description. A preference-forced prompt still accepts the plain
							// reason, or whatever text was typed.
							return false;
						}
					}
					
					var otherDescription = string.Empty;
					
					// save the user description as part of the reason
					if (!string.IsNullOrWhiteSpace(response.Text))
					{
						// The description is appended after a pipe, so "Other" with "gate locked"
						// becomes "Other|gate locked". If no text is entered, the reason is stored
						// alone.
						otherDescription = "|" + response.Text.Trim();
					}
					
					nonDelReason = nonDelReason + otherDescription;
				}

				_detail.NonDeliveryReason = nonDelReason;
			}

			return true;
		}

		/// <summary>
		/// Picks the action from the current state. With no asset, the barcode must be an asset.
		/// With an asset but no compartment, it may be a compartment or a different asset. With
		/// both, it may be another compartment.
		/// </summary>
		private async Task ProcessBarcode(string rawBarcode, Asset asset = null)
		{
			var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);

			if (!string.IsNullOrWhiteSpace(barcode))
			{
				if (BOL is null)
				{
					await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_BolRequiredAlertText, AppResources.Global_BOLRequired);
					// Scans are ignored until a BOL exists, but the scan is still marked as
					// processed.
					OnBarcodeProcessed();
				}
				else
				{
					// There is no selected asset, but they scanned an asset barcode
					if (CurrentAsset is null && Compartment is null)
					{
						var result = await IsBarcodeValid(barcode, asset);

						if (result.Item1)
						{
							try
							{
								if (await ResetForNextAsset())
								{
									// The asset is assigned only after the reset succeeds. A
									// cancelled reset leaves the asset box empty.
									CurrentAsset = result.Item3;
								}
								else
								{
									// prevent showing items in asset box if they decided to cancel the scan
									CurrentAssetFillingRecord = null;
									Barcode = string.Empty;
								}
							}
							finally
							{
								OnBarcodeProcessed();
							}
						}
						else
						{
							OnBarcodeProcessed();
						}
					}
					// There is a selected asset, but no selected compartment, so either they scanned another asset
					// or a compartment
					else if (CurrentAsset is object && Compartment is null)
					{
						try
						{
							var result = IsCompartmentValid(barcode);

							if (result.Item1)
							{
								// The previous compartment state is reset before the new
								// compartment is assigned and its filling model is built.
								await ResetForNextCompartment(false, false);
								Compartment = result.Item2;
								await AssetBarcodeProcessed(CurrentAsset);
							}
							else
							{
								// A barcode that is not a valid compartment is retried as an asset
								// barcode. The compartment error is shown only if that check also
								// fails.
								var result2 = await IsBarcodeValid(barcode, default(Asset));

								if (result2.Item1)
								{
									// Check if they cancelled out of entering a BOL.
									if (!await ResetForNextAsset(true))
									{
										// prevent showing items in asset box if they decided to cancel the scan
										CurrentAssetFillingRecord = null;
										Barcode = string.Empty;
									}
									else
									{
										CurrentAsset = result2.Item3;
									}
								}
								else
								{
									await userDialogs.AlertAsync(result.Item3, AppResources.TransportDeliveryPage_CompartmentErrorAlertTitle);
								}
							}
						}
						finally
						{
							OnBarcodeProcessed();
						}
					}
					// There is both a selected asset && selected compartment. We want to look for a compartment
					// barcode that is not the current compartment
					else if (CurrentAsset is object && Compartment is object)
					{
						try
						{
							// Rescanning the current compartment changes nothing.
							if (Compartment.Compartment.Equals(barcode, StringComparison.OrdinalIgnoreCase))
							{
								// they scanned the same compartment; do nothing
							}
							else
							{
								var result = IsCompartmentValid(barcode);

								if (result.Item1)
								{
									// The "old" way of dealing with repeatedly filling a compartment was to append to the last filling record saved.
									// Now we set this to 0 and make a new filling record so that we capture it as a separate set of values from the
									// last time the compartment was filled
									// It was those End values so it would be the starting point for the meter next fillment but now it needs to be a new
									// process so the metered value starts at 0
									var lastAssetFillingRecordToRemove = AssetFillingRecords?.LastOrDefault();
									// The last filling record is removed and the meters are
									// zeroed, so refilling starts a separate record from 0 instead
									// of continuing from the previous end value.
									int indexOfLastAssetFillingRecordToRemove;
									if (lastAssetFillingRecordToRemove is object)
									{
										indexOfLastAssetFillingRecordToRemove = AssetFillingRecords.IndexOf(lastAssetFillingRecordToRemove);
										if (indexOfLastAssetFillingRecordToRemove >= 0)
										{
											AssetFillingRecords.RemoveAt(indexOfLastAssetFillingRecordToRemove);
										}
									}

									MeterStartValue = MeterEndValue = 0;

									Compartment = result.Item2;
									// The new filling model is built only after the compartment
									// and meter values are set.
									await AssetBarcodeProcessed(CurrentAsset);
								}
								else
								{
									await userPrompts.AlertAsync(result.Item3, AppResources.TransportDeliveryPage_CompartmentErrorAlertTitle);
								}
							}
						}
						finally
						{
							OnBarcodeProcessed();
						}
					}
					else
					{
						OnBarcodeProcessed();
					}
				}
			}
			else
			{
				OnBarcodeProcessed();
			}
		}
	}
}
