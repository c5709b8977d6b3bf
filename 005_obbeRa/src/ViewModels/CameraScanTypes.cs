namespace obbeRa.ViewModels
{
    /// <summary>
    /// What a camera scan is for.
    /// </summary>
    public enum CameraScanTypes
    {
        Asset,
        Compartment
    }
}
