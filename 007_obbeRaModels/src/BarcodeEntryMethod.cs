namespace obbeRa.Models
{
    /// <summary>
    /// How a barcode reached the app.
    /// </summary>
    public enum BarcodeEntryMethod
    {
        None,
        Scanner,
        BarcodeScanner,
        Camera,
        Keypad,
        Keyboard,
        Manual,
        UndeliveredAssets,
        AlreadyFilledAssets
    }
}
