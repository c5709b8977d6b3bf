namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Zero is Never, so an unset value defaults to Never.
    /// </summary>
    public enum TriStateSettingsPreferences
    {
        Never,
        Optional,
        Required
    }
}
