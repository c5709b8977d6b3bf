/*
 * Declares mappings to Xamarin.Forms colors from order and load statuses, order and load details,
 * and activities. Order and load statuses also get their own text colors.
 */
using obbeRa.Models.DataModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace obbeRa.Services.Interfaces
{
    public interface IStatusColorGenerator
    {
        /// <summary>
        /// Gets the color for status.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        Color GetColorForStatus(OrderStatuses status);

        Color GetTextColorForStatus(OrderStatuses status);

        Color GetColorForStatus(LoadStatuses status);

        Color GetTextColorForStatus(LoadStatuses status);

        Color GetStatusColorForOrderDetail(OrderDetail detail);

        /// <summary>
        /// It takes the whole list of load details, so one color stands for the set.
        /// </summary>
        Color GetStatusColorForLoadDetail(List<LoadDetail> details);
        Color GetStatusColorForActivity(Activity activity);
    }
}
