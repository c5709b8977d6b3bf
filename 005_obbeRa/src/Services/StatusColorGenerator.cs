/*
 * Maps order, load, order-line, load-line and activity states to one of four static background
 * colors, plus white or black text for order and load statuses. Each method is a lookup over its
 * argument alone, so calls may come in any order. Blue is the fallback whenever no rule matches.
 */
using System.Collections.Generic;
using System.Linq;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using Xamarin.Forms;

namespace obbeRa.Services
{
    public class StatusColorGenerator : IStatusColorGenerator
    {
        private static readonly Color COLOR_DEFAULT_BLUE;
        private static readonly Color COLOR_YELLOW;
        private static readonly Color COLOR_GREEN;
        private static readonly Color COLOR_RED;

        static StatusColorGenerator()
        {
            COLOR_DEFAULT_BLUE = Color.FromHex("000070");
            COLOR_YELLOW = Color.FromHex("c79c00");
            COLOR_GREEN = Color.FromHex("007000");
            COLOR_RED = Color.FromHex("9a0000");
        }

        /// <summary>
        /// Complete maps to green. Any status not named here, such as a newly added enum member,
        /// falls through to blue.
        /// </summary>
        public Color GetColorForStatus(OrderStatuses status)
        {
            if (status == OrderStatuses.Complete)
            {
                return COLOR_GREEN;
            }
            else if (status == OrderStatuses.Rejected)
            {
                return COLOR_RED;
            }
            else if (status == OrderStatuses.Started)
            {
                return COLOR_YELLOW;
            }

            return COLOR_DEFAULT_BLUE;
        }

        /// <summary>
        /// Only Complete and Rejected, the statuses drawn on green and red, get white text. All
        /// others, including the blue default, get black.
        /// </summary>
        public Color GetTextColorForStatus(OrderStatuses status)
        {
            if (status == OrderStatuses.Complete || status == OrderStatuses.Rejected)
            {
                return Color.White;
            }

            return Color.Black;
        }

        public Color GetColorForStatus(LoadStatuses status)
        {
            if (status == LoadStatuses.Loaded)
            {
                return COLOR_GREEN;
            }
            else if (status == LoadStatuses.Rejected)
            {
                return COLOR_RED;
            }
            else if (status == LoadStatuses.Started)
            {
                return COLOR_YELLOW;
            }

            return COLOR_DEFAULT_BLUE;
        }

        public Color GetTextColorForStatus(LoadStatuses status)
        {
            if (status == LoadStatuses.Loaded || status == LoadStatuses.Rejected)
            {
                return Color.White;
            }

            return Color.Black;
        }

        /// <summary>
        /// The order of checks matters. No delivered quantity gives blue. Delivered equal to
        /// ordered, or a nonzero bulk delivery, gives green. Ordered 10, delivered 6, backorder 4
        /// gives yellow. Ordered 10, delivered 6, no backorder gives red. Ordered 10, delivered 6,
        /// backorder 2 falls through to blue.
        /// </summary>
        public Color GetStatusColorForOrderDetail(OrderDetail detail)
        {
            if (detail.ResolvedDeliveredQuantity == null)
            {
                return COLOR_DEFAULT_BLUE;
            }

            // Abs lets a negative bulk quantity count as received, so only exactly zero fails this
            // test.
            if (detail.ResolvedDeliveredQuantity.Value.Equals(detail.ResolvedOrderedQuanity) ||
                (detail.IsBulk && System.Math.Abs(detail.ResolvedDeliveredQuantity.GetValueOrDefault()) > 0))
            {
                // Received
                return COLOR_GREEN;
            }

            if (detail.BackorderQuantity > 0)
            {
                if ((detail.BackorderQuantity + detail.ResolvedDeliveredQuantity.Value).Equals(detail.ResolvedOrderedQuanity))
                {
                    // Backordered
                    return COLOR_YELLOW;
                }
            }
            else if (!(detail.BackorderQuantity + detail.ResolvedDeliveredQuantity.Value).Equals(detail.ResolvedOrderedQuanity))
            {
                // Rejected
                return COLOR_RED;
            }

            return COLOR_DEFAULT_BLUE;
        }

        /// <summary>
        /// All is true for an empty list, so no details gives green. Any detail with a null
        /// NetQtyLoaded gives red.
        /// </summary>
        public Color GetStatusColorForLoadDetail(List<LoadDetail> details)
        {
            if (details.All(d => d.NetQtyLoaded != null))
            {
                return COLOR_GREEN;
            }

            return COLOR_RED;
        }

        /// <summary>
        /// Flags are tested in priority order, so an activity marked both complete and rejected
        /// shows green.
        /// </summary>
        public Color GetStatusColorForActivity(Activity activity)
        {
            if (activity.IsComplete)
            {
                return COLOR_GREEN;
            }

            if (activity.IsRejected)
            {
                return COLOR_RED;
            }

            if (activity.IsStarted)
            {
                return COLOR_YELLOW;
            }

            return COLOR_DEFAULT_BLUE;
        }
    }
}
