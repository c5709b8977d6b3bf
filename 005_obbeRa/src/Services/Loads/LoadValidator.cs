/*
 * Checks whether a load can be completed or rejected. It returns a user-facing message for the
 * first problem found, or an empty string when the load passes. Completion checks run in a fixed
 * order: the load exists, a terminal is set, each detail has a net quantity, loaded details have a
 * location, and bulk items that need a BOL have one. Last, when the active trip asset requires it,
 * details with quantity must have a compartment. Rejection is refused for a load that is missing,
 * already arrived, already departed or already rejected.
 */
using obbeRa.Components.Extensions;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using Humanizer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Services.Loads
{
    public class LoadValidator : ILoadValidator, IStopValidator
    {
        IDeliveryDb _db;
        private readonly IPODHelpers podHelpers;

        public LoadValidator(IDeliveryDb db, IPODHelpers podHelpers)
        {
            _db = db;
            this.podHelpers = podHelpers;
        }

        public string ValidateForCompletion(Guid loadRefId)
        {
            var load = _db.GetLoad(loadRefId);
            var trip = _db.GetTrip();
            // The trip and the compartment rule are read before the load null check, so they are
            // fetched even when the load is missing.
            bool requiresCompartments = podHelpers.ShouldValidateCompartment(trip.ActiveTripAssetRefId);

            if (load == null)
            {
                _db.SaveLog(LogLevel.Error, "Could not validate load with ref id {0}.", loadRefId);
                return AppResources.LoadValidator_Completion_NotValid;
            }

            if (!load.TerminalRefId.HasValue)
            {
                return AppResources.LoadValidator_Completion_NoTerminal;
            }

            var detailsWithNoNetOnboard = load.LoadDetails.Where(arg => arg.NetQtyLoaded == null).ToList();
            // A null net quantity counts as zero here, so details already caught by the previous
            // list are not listed again.
            var detailsWithQuantityButNoLocation = load.LoadDetails.Where(arg => arg.NetQtyLoaded.GetValueOrDefault(0) > 0 && arg.InventoryLocationRefId == null).ToList();

            // This is a deferred query, so it is evaluated by Any and again by the foreach below.
            var bulkItemsWithNoBol = load.LoadDetails.Where(det => string.IsNullOrEmpty(det.BolNumber) && _db.IsBulkItem(det.Uom) && det.ResolvedNetQuantity.GetValueOrDefault() > 0);

            if (detailsWithNoNetOnboard.Any())
            {
                var items = String.Join(", ", detailsWithNoNetOnboard.Select(d => d.ItemId).ToArray());
                return String.Format(AppResources.LoadValidator_Completion_LoadItems.UnescapeFormattingCharacters(), items);
            }
            else if (detailsWithQuantityButNoLocation.Any())
            {
                var items = String.Join(", ", detailsWithQuantityButNoLocation.Select(arg => arg.ItemId).ToArray());
                return String.Format(AppResources.LoadValidator_Completion_NoLocation.UnescapeFormattingCharacters(), items);
            }
            else if (bulkItemsWithNoBol.Any())
            {
                var missingBolItems = new List<string>();
                // A bulk item without a BOL is reported only if the trip asset's rule requires a
                // BOL for the item's sub-group. If none qualify, checking moves on to
                // compartments.
                foreach (var detail in bulkItemsWithNoBol)
                {
                    var item = _db.GetItem(detail.ItemRefId);
                    if (podHelpers.IsBOLRequired(trip.ActiveTripAssetRefId, item?.ItemSubGroupName))
                    {
                        missingBolItems.Add(detail.ItemDesc);
                    }

                }
                if (missingBolItems.Any())
                {
                    // Humanizer joins the distinct descriptions into prose, for example "A, B and
                    // C".
                    return string.Format(AppResources.LoadValidator_Completion_NoBolForItemAlertTextFormat, missingBolItems.Distinct().Humanize("and"));
                }
               

            }

            // Reached only when every earlier check passed, or when no listed bulk item needed a
            // BOL.
            if (requiresCompartments)
            {
                var detailsWithNoCompartment = load.LoadDetails.Where(det => string.IsNullOrEmpty(det.ResolvedMobileCompartment) && det.ResolvedNetQuantity.GetValueOrDefault() > 0);
                 if (detailsWithNoCompartment.Any())
                {
                    return string.Format(AppResources.LoadValidator_Completion_CompartmentRequiredTextFormat,
                                         detailsWithNoCompartment.Select(det => det.ItemDesc).Distinct().Humanize());
                }
            }

            return string.Empty;
        }

        public string ValidateForRejection(Guid loadRefId)
        {
            var load = _db.GetLoad(loadRefId);

            if (load == null)
            {
                return AppResources.LoadValidator_Rejection_NotOnTrip;
            }
            else if (load.Rta.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE)
            {
                // A null arrival time maps to DateTime.MinValue, which is never greater than
                // another date, so only a recorded time later than MIN_DATE blocks rejection. The
                // departure time is checked the same way.
                return AppResources.LoadValidator_Rejection_AlreadyStarted; 
            }
            else if (load.Rtd.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE)
            {
                return AppResources.LoadValidator_Rejection_AlreadyFinished;
            }
            else if (load.IsRejected)
            {
                return AppResources.LoadValidator_Rejection_AlreadyRejected;
            }
           
            return string.Empty;
        }
    }
}
