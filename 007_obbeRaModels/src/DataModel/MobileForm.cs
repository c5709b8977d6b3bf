using System;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    /// <summary>
    /// A mobile form the server assigns to a point in the app; Definition is the form's JSON.
    /// </summary>
    public class MobileForm
    {
        [PrimaryKey]
        public Guid FormRefId { get; set; }
        public string Name { get; set; }
        public MobileFormHook AssociatedWith { get; set; }
        public MobileFormCompletionSequence CompletionSequence { get; set; }
        public bool IsRequired { get; set; }
        public string Definition { get; set; }
    }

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
        General,
        Asset,
        Odometer,
        Posttrip
    }

    /// <summary>
    /// Whether a form must be completed before or after its hook point, or at any time.
    /// </summary>
    public enum MobileFormCompletionSequence
    {
        Any,
        Before,
        After,
        Normal,
        Pretrip,
        OnSubmit
    }
}
