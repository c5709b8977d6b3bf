/*
 * Decides whether an order may be completed or rejected, returning a localized message naming the
 * blocking problem, or an empty string when the action may go ahead. Each check reads from the
 * delivery database passed to the constructor: completion looks at the order's detail lines,
 * rejection at the order header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obbeRa.Components.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Orders;
using Unity;

namespace obbeRa.Services.Orders
{
    public class OrderValidator : IOrderValidator, IStopValidator
    {
        private readonly IDeliveryDb database;

        public OrderValidator(IDeliveryDb db)
        {
            database = db;
        }

        public string ValidateForCompletion(Guid orderRefId)
        {
            var details = database.GetDetailsForOrder(orderRefId);
            details.ForEach(d => d.IsBulk = database.IsBulkItem(d.Uom));
            // The query is lazy and is run twice, once by Any and again by Select. If codes A and
            // B both lack a resolved quantity, "A, B" goes into the message.
            IEnumerable<OrderDetail> detailsWithoutResolvedDelivery = details.Where(d => !d.ResolvedDeliveredQuantity.HasValue);
            if (detailsWithoutResolvedDelivery.Any())
            {
                string hpc = string.Join(", ", detailsWithoutResolvedDelivery.Select(arg => arg.HarmonizedProductCode).ToArray());
                return string.Format(AppResources.OrderValidator_Completion_NoDeliveredQuantities.UnescapeFormattingCharacters(), hpc);
            }
            return string.Empty;
        }

        public string ValidateForRejection(Guid orderRefId)
        {
            Order orderInfo = database.GetOrder(orderRefId, false);
            if (orderInfo != null)
            {
                // A missing time becomes DateTime.MinValue, so only a time later than MIN_DATE
                // counts as set. Because this check runs first, an order with both times set
                // reports "already started".
                if (orderInfo.Rta.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE)
                {
                    return AppResources.OrderValidator_Rejection_AlreadyStarted;
                }
                if (orderInfo.Rtd.GetValueOrDefault(DateTime.MinValue) > AppConstants.MIN_DATE)
                {
                    return AppResources.OrderValidator_Rejection_AlreadyCompleted;
                }
                // A rejected order gets the same message as a started one.
                if (orderInfo.IsRejected)
                {
                    return AppResources.OrderValidator_Rejection_AlreadyStarted;
                }
                else
                {
                    return string.Empty;
                }
            }
            return AppResources.OrderValidator_Rejection_NotFound;
        }

        private bool IsBOLRequired(Guid assetRefId)
        {
            // The preference supplies the starting value. If an asset has both the enforce tag and
            // the NO_ tag, the enforce tag wins and the result is true.
            bool isReqd = database.GetPreferenceValue<bool>(AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY, AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_DEFAULT_VALUE);
            // Tag SKIP BOL for truck overrides tag configuration
            if (database.IsTagDefinedFor(assetRefId, AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY))
            {
                isReqd = true;
            }
            else if (database.IsTagDefinedFor(assetRefId, $"NO_{AppConstants.g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY}"))
            {
                isReqd = false;
            }

            return isReqd;
        }
    }
}
