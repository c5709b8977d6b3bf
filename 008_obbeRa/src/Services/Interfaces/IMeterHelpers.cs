using obbeRa.Models.DataModel;
using MeterService.Models;
using MeterService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Contract for digital meter (truck computer) access, printing and meter sessions.
    /// </summary>
    public interface IMeterHelpers
    {
        /// <summary>
        /// Gets the meter service.
        /// </summary>
        IMeterService MeterService { get; }

        /// <summary>
        /// Determines whether the system is ready for digital meter capabilities
        /// </summary>
        /// <returns></returns>
        bool IsMeterConnectionSupported();
        /// <summary>
        /// Both callbacks are optional. The failure callback receives a string, presumably
        /// describing the failure. forceRefresh defaults to false.
        /// </summary>
        Task<MeterConnectionResults> Connect(Func<Task> connectCallback = null, Func<string, Task> failureCallback = null, 
            int? regCount = null, bool forceRefresh = false);
        /// <summary>
        /// Returns the same result type as Connect.
        /// </summary>
        Task<MeterConnectionResults> RunMeterTest();

        /// <summary>
        /// Shutsdown the meter connection with the truck computer.
        /// </summary>
        /// <returns>Flag indicating whether the truck computer was disconnected.</returns>
        Task<bool> Disconnect();
        /// <summary>
        /// When useAllProducts is false (the default), not all products may be included.
        /// </summary>
        Task<RegistersAndTotalizers> GetTotalizers(bool useAllProducts = false);
        /// <summary>
        /// The register is addressed by a byte. The result is null when there is no total.
        /// </summary>
        Task<double?> GetShiftTotal(byte registerNumber);
        /// <summary>
        /// Returns the list of meter registers.
        /// </summary>
        List<RegisterInfo> GetRegisters();

        /// <summary>
        /// Ends the order delivery.
        /// In meter mode this involves shutting down the meter and collecting the totalizer values at that time.
        /// </summary>
        /// <param name="registerNumber">The meter that is currently active.</param>
        /// <returns><see cref="DeviceSaleInfo"/> corresponding to the current sale.  Will be null if not using meters.</returns>
        Task<DeviceSaleInfo> EndDelivery(byte registerNumber);
        /// <summary>
        /// Prints a shift report for the given register.
        /// </summary>
        Task<bool> IssueShiftPrint(RegisterInfo register);
        /// <summary>
        /// Prints a shift report with no register given, so the implementation chooses which one.
        /// </summary>
        Task<bool> IssueShiftPrint();
        /// <summary>
        /// Issues a test page print.
        /// </summary>
        /// <param name="register"></param>
        /// <returns></returns>
        Task<Tuple<bool, string>> PrintTestPage(RegisterInfo register);
        /// <summary>
        /// The bool reports whether the print succeeded.
        /// </summary>
        Task<bool> PrintInventoryReport(RegisterInfo register, Models.Printing.InventoryReportContext inventoryReport);
        /// <summary>
        /// Prints the given text on the register and returns a string result.
        /// </summary>
        Task<string> UserPrint(RegisterInfo register, string dataToPrint);
        /// <summary>
        /// When transDate is null, the implementation supplies a date.
        /// </summary>
        Task PrintTransferTicket(RegisterInfo register, string itemId,
            InventoryLocation from, InventoryLocation to, decimal qty, DateTime? transDate = null);
        /// <summary>
        /// Prints the meter ticket receipt for the order.
        /// </summary>
        Task PrintMeterTicketReceipt(RegisterInfo register, Order order);

        /// <summary>
        /// Returns sale info for the last sale on the given register.
        /// </summary>
        Task<DeviceSaleInfo> GetLastMeterSaleInfo(byte registerNumber);
        /// <summary>
        /// Prompt the user for a meter value.
        /// </summary>
        /// <param name="meterName"></param>
        /// <param name="startValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        Task<double> PromptForMeterValue(string meterName, double startValue = 0, double maxValue = double.MaxValue);
        /// <summary>
        /// Checks whether the truck computer can be reached.
        /// </summary>
        Task<bool> CanConnectToTruckComputer();
        /// <summary>
        /// resetPreset defaults to false, so by default the preset is kept.
        /// </summary>
        void ResetRegisterForNewSession(byte registerNumber, bool resetPreset = false);
        /// <summary>
        /// Builds the receipt text from the order. The same text can be passed to
        /// CreateMeterTicketPDFMessage.
        /// </summary>
        string BuildMeterTicketReceipt(Order order);

        /// <summary>
        /// Opens a meter session.
        /// </summary>
        /// <param name="register">A <see cref="RegisterInfo"/> containing information about the register.</param>
        /// <param name="detailRefId">A <see cref="Guid"/> referencing the sub-object of a Document associated with the meter session.</param>
        /// <param name="initialTotalizerValue">The initial totalizer value.  If no value is provided, the initial totalizer value read from the meter will be used.</param>
        Task OpenMeterSession(RegisterInfo register, Guid detailRefId, decimal? initialTotalizerValue = null);

        /// <summary>
        /// Closes a meter session.
        /// </summary>
        /// <param name="register">A <see cref="RegisterInfo"/> containing information about the register.</param>
        /// <param name="saleInfo">A <see cref="DeviceSaleInfo"/> containing information about the sale.</param>
        /// <param name="detailRefId">A <see cref="Guid"/> referencing the sub-object of a Document associated with the meter session.</param>
        Task CloseMeterSession(RegisterInfo register, DeviceSaleInfo saleInfo, Guid detailRefId, List<AssetFillingRecord> newFilling);

        /// <summary>
        /// Determines which meter will be used on the trip.
        /// </summary>
        /// <remarks>
        /// Checks customer and truck settings, and generates a <see cref="Tuple"/> with truth value indication whether any meter
        /// will be required or not, and a message to be displayed to the end-user indicating any issues.
        /// </remarks>
        Tuple<bool, string> ConfirmWiFiConfiguration(OrgAsset vehicleToUse);

        /// <summary>
        /// Determines which vehicle (truck/trailer) should be used for servicing the load.
        /// </summary>
        /// <remarks>
        /// Current priority of meter usage is as follows: 
        /// - Red Room Metered Truck
        /// - Red Room Metered Trailer
        /// - Blue/Green Room Metered Truck
        /// 
        /// In the future, other priorities may be included.  If none of the vehicles are considered metered, this method will return either the truck or the trailer as a default.
        /// </remarks>
        OrgAsset CoalesceMeteredVehicleForTrip(Guid truckRefId, Guid? trailerRefId);
        /// <summary>
        /// Same lookup as the overload above, but by truck and trailer numbers.
        /// </summary>
        OrgAsset CoalesceMeteredVehicleForTrip(string truckNumber, string trailerNumber);
        /// <summary>
        /// Same lookup as the overloads above, using asset objects that are already loaded.
        /// </summary>
        OrgAsset CoalesceMeteredVehicleForTrip(OrgAsset truck, OrgAsset trailer);
        /// <summary>
        /// Stores the given meter sale info.
        /// </summary>
        void SaveMeterSaleInfo(MeterSaleInfo saleInfo);
        /// <summary>
        /// The reading state defaults to Before. Pass a different state for readings taken at other
        /// points.
        /// </summary>
        void SaveTotalizerReading(TotalizerReading totalizerReading, StickReadingStates state = StickReadingStates.Before);
        /// <summary>
        /// Applies the sale number to the given fill records.
        /// </summary>
        void UpdateSaleNumber(int saleNumber, List<AssetFillingRecord> newFilling);
        /// <summary>
        /// When isMetered is null, the implementation works out the value itself.
        /// </summary>
        bool GetHasDigitalMeters(bool? isMetered = null);
        /// <summary>
        /// Checked per delivery asset.
        /// </summary>
        bool GetHasMechanicalMeters(Guid deliveryAssetRefId);
        /// <summary>
        /// The trip is optional. When it is null, the implementation decides which trip applies.
        /// </summary>
        bool GetIsVehicleMetered(Trip trip = null);
        /// <summary>
        /// Registers are addressed as an int here but as a byte elsewhere in this interface.
        /// </summary>
        Task<string> GetLastProductThroughRegister(int registerNumber);
    }
}
