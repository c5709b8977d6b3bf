/*
 * Declares what an object with arrival and departure times must offer: start and end text
 * formatted for a culture, nullable Eta and Etd getters, and local Eta, Rta, Etd and Rtd values.
 */
namespace obbeRa.Models.DataModel
{
    using System;
    using System.Globalization;

    public interface IArriveDepartBase
    {
        string GetStartTimeInfo(CultureInfo culture);

        string GetEndTimeInfo(CultureInfo culture);

        DateTime? GetEta();

        DateTime? GetEtd();

        DateTime? LocalEta { get; }

        DateTime? LocalRta { get; }

        DateTime? LocalEtd { get; }

        DateTime? LocalRtd { get; }
    }
}
