/*
 * Meter transaction kinds with explicit values 0 to 21, so reordering members keeps each number;
 * past-tense and verb forms such as Flushed and Flush are distinct values.
 */
namespace obbeRa.Models
{
    public enum MeterTxnType
    {
        Delivered = 0,
        Flushed = 1,
        Cleared = 2,
        Returned = 3,
        PumpedOut = 4,
        TransferredTo = 5,
        PumpFromDrum = 6,
        Clear = 7,
        IssueProduct = 8,
        Flush = 9,
        PumpOut = 10,
        Unload = 11,
        Transfer = 12,
        Receive = 13,
        Exchange = 14,
        Test = 15,
        Adjustment = 16,
        PumpOutToDest = 17,
        PumpInFromSupplier = 18,
        Recovery = 19,
        DeliveryToTrailer = 20,
        BalanceToTrailer = 21
    }
}
