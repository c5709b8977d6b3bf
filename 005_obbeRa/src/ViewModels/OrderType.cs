namespace obbeRa.ViewModels
{
    /// <summary>
    /// Which delivery page an order line opens.
    /// </summary>
    public enum OrderType
    {
        Packaged,
        BulkMetered,
        BulkNonMetered,
        SerializedPackaged,
        Transport
    }
}
