namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Zero is Never, so an unset value defaults to Never.
    /// </summary>
    public enum TriStateSettingsPreferences
    {
        Never,
        Optional,
        Required,
        // The values the settings of the app also take.
        FALSE, TRUE, UNDEFINED, UNSPECIFIED,
        No, Yes, Maybe, Ask, PreferYes,
        Off, Pin, NoPin, PinRequired, RequestPIN, AllowWithPin,
        Always, WhenOutOfSequence, AddItemOnly, AlertOnly, Alert,
        Disabled, Disable, Disallow, AllowNotification, ALLOWED, REQUIRED, DISABLED,
        Prompt, PromptAlwaysProceed, PromptOverridePin,
        Authorized, Unauthorized, Restricted
    }
}
