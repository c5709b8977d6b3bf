/*
 * Declares building a printable receipt context from an order, with version defaulting to "0", and
 * regrouping asset filling records by unit number or by tank.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using System.Collections.Generic;

namespace obbeRa.Services.Interfaces
{
    public interface IReceiptContextBuilder
    {
        ReceiptContext BuildContext(Order order, string version = "0");
        List<AssetFillingRecord> GroupFillsByUnitNumber(List<AssetFillingRecord> units);
        List<AssetFillingRecord> GroupFillsByTank(List<AssetFillingRecord> units);
    }
}
