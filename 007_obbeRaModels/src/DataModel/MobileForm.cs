namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// The points in the app where a mobile form can be attached.
    /// </summary>
    public enum MobileFormHook
    {
        Login,
        Trip,
        Load,
        LoadDetail,
        Order,
        OrderDetail,
        UnitFilling,
        General
    }

    /// <summary>
    /// Whether a form must be completed before or after its hook point, or at any time.
    /// </summary>
    public enum MobileFormCompletionSequence
    {
        Any,
        Before,
        After
    }
}
