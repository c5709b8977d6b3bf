namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// Zero is Never, so an unset value defaults to Never.
    /// The stored preference is 0, 1 or 2; each setting reads it under its own names (aliases of
    /// equal value): 0 none/refused/no PIN, 1 the middle choice, 2 the strictest (required/PIN).
    /// </summary>
    public enum TriStateSettingsPreferences
    {
        Never,
        Optional,
        Required,

        UNDEFINED = -1,

        No = Never,
        Maybe = Optional,
        Yes = Required,
        FALSE = Never,
        TRUE = Optional,
        UNSPECIFIED = Required,
        Off = Never,
        NoPin = Optional,
        Pin = Required,
        WhenOutOfSequence = Optional,
        Always = Required,
        Ask = Optional,
        Restricted = Optional,
        PromptAlwaysProceed = Never,
        Prompt = Optional,
        PromptOverridePin = Required,

        ALLOWED = Never,
        Authorized = Never,
        AllowNotification = Never,
        DISABLED = Optional,
        Disabled = Optional,
        Unauthorized = Optional,
        Disallow = Optional,
        REQUIRED = Required,
        PinRequired = Required,
        RequestPIN = Required,

        Disable = Never,
        AddItemOnly = Optional,
        Alert = Optional,
        AlertOnly = Optional,
        AllowWithPin = Required,
        PreferYes = Required
    }
}
