/*
 * Declares printing operations. The Bluetooth jobs for reports, receipts, trip summaries and
 * transfer tickets give an awaited bool for success, while the two HTML generators return their
 * markup synchronously.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface IPrintingHelpers
    {
        Task<bool> PrintBluetoothInventoryReport(InventoryReportContext inventoryReport);
        Task<bool> PrintBluetoothTripSummary();
        Task<bool> PrintTestPage();
        Task<bool> PrintTransferTicket(string product, InventoryLocation fromLoc, InventoryLocation toLoc, decimal qty);
        Task<bool> PrintBluetoothReceipt(Order order, byte[] sig, int copies);

        string GenerateOrderSummaryHtml(Order order);
        string GenerateTripSummaryHtml();
        /// <summary>
        /// data is typed as object, so its expected shape is set by the implementation.
        /// </summary>
        Task<bool> PrintBluetoothPostTripSummary(object data, Acr.UserDialogs.IProgressDialog dialog);
    }
}
