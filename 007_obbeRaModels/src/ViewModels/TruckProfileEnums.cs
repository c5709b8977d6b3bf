/*
 * Enumerations for hazardous-material routing class and vehicle duty class that Newtonsoft.Json
 * reads and writes as text through StringEnumConverter, using each EnumMember value as the JSON
 * string rather than the number.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace obbeRa.Models.ViewModels
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum HazMatRoutingEnum
    {
        [EnumMember(Value = "None")]
        None,

        [EnumMember(Value = "General")]
        General,

        [EnumMember(Value = "Explosives")]
        Explosives,

        [EnumMember(Value = "Flammable")]
        Flammable,

        [EnumMember(Value = "Inhalants")]
        Inhalants,

        [EnumMember(Value = "Caustic")]
        Caustic,

        [EnumMember(Value = "Radioactive")]
        Radioactive,

        [EnumMember(Value = "HarmfulToWater")]
        HarmfulToWater,

        /// <summary>
        /// WaterPolluting shares HarmfulToWater's underlying value, so the two compare equal and
        /// cannot be told apart once set.
        /// </summary>
        WaterPolluting = HarmfulToWater,
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum VehicleTypeEnum
    {
        [EnumMember(Value = "LightDuty")]
        LightDuty,

        [EnumMember(Value = "MediumDuty")]
        MediumDuty,

        [EnumMember(Value = "HeavyDuty")]
        HeavyDuty,
    }
}
