/*
 * Turns planned and actual arrival and departure times into localized status text for display. One
 * base class reads properties named Eta/Etd/Rta/Rtd, and a parallel class runs identical logic on
 * the UTC-suffixed names. Each text method sets the shared AppResources.Culture before reading
 * format strings and treats any time not later than one day after DateTime.MinValue as
 * unconfirmed. Times are converted to local time only when they are formatted. Checks run in a
 * fixed order, so later, more advanced states overwrite earlier text.
 */
using System;
using Humanizer;
using Humanizer.Localisation;
using System.Globalization;

using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite.Net.Attributes;
using obbeRa.Models.Resources;

namespace obbeRa.Models.DataModel
{
    public abstract class ArriveDepartBase : IArriveDepartBase
    {
        public DateTime? Eta { get; set; }
        public DateTime? Etd { get; set; }

        public DateTime? Rta { get; set; }
        public DateTime? Rtd { get; set; }

        /// <summary>
        /// ToLocalTime converts values whose Kind is Unspecified as if they were UTC.
        /// </summary>
        public DateTime? LocalEta => Eta?.ToLocalTime();
        public DateTime? LocalRta => Rta?.ToLocalTime();

        public DateTime? LocalEtd => Etd?.ToLocalTime();
        public DateTime? LocalRtd => Rtd?.ToLocalTime();

        /// <summary>
        /// Later branches overwrite earlier ones, so completed text wins over started, and started
        /// wins over planned; if no branch matches, the result is an empty string. For example, Eta
        /// 10:00 and Etd 11:30 give the planned format with local 10:00 and a duration of "1 hour",
        /// because precision 1 keeps only the largest unit between hours and minutes.
        /// </summary>
        public string GetStartTimeInfo(CultureInfo culture)
        {
            // This property is static and shared, so the change affects every later resource
            // lookup, not just this call.
            AppResources.Culture = culture;
            string timeInfo = "";

            DateTime unconfirmedDate = DateTime.MinValue.AddDays(1);
            var dateFormat = AppResources.ArriveDepartBase_DateFormat;
            if (Eta != null && Etd != null && Eta.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                TimeSpan eta = Etd.Value - Eta.Value;
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_NotStartedFormat, Eta.Value.ToLocalTime().ToString(dateFormat), eta.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));
            };
            if (Rta != null && Rta.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_StartedFormat, Rta.Value.ToLocalTime().ToString(dateFormat));
            };
            // Requires Rta to be present for the visit length, but does not test Rta against the
            // unconfirmed threshold.
            if (Rtd != null && Rta != null && Rtd.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                TimeSpan visitTime = Rtd.Value.Subtract(Rta.Value);
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_CompletedFormat, Rtd.Value.ToLocalTime().ToString(dateFormat), visitTime.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));

            };
            return timeInfo;
        }

        /// <summary>
        /// Shows the planned departure alone until an actual departure exists. It is then replaced
        /// by completed text, which adds the visit length when Rta is set.
        /// </summary>
        public string GetEndTimeInfo(CultureInfo culture)
        {
            AppResources.Culture = culture;
            string timeInfo = "";

            DateTime unconfirmedDate = DateTime.MinValue.AddDays(1);

            var dateFormat = AppResources.ArriveDepartBase_DateFormat;
            // For a plain planned departure, the formatted date is itself used as the format
            // string, so the text is just the local time.
            if (Etd != null && Etd.Value > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(Etd.Value.ToLocalTime().ToString(dateFormat));

            };
            if (Rtd != null && Rtd.Value > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(AppResources.ArriveDepartBase_EndTimeInfo_CompletedAt, Rtd.Value.ToLocalTime().ToString(dateFormat));
                if (Rta != null)
                {
                    TimeSpan visitTime = Rtd.Value.Subtract(Rta.Value);

                    timeInfo += " " + string.Format(AppResources.ArriveDepartBase_EndTimeInfo_In, visitTime.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));
                }

            };
            return timeInfo;
        }

        /// <summary>
        /// Returns the stored value unchanged, without local conversion.
        /// </summary>
        public DateTime? GetEta()
        {
            return Eta;
        }

        public DateTime? GetEtd()
        {
            return Etd;
        }
    }

    /// <summary>
    /// Runs the same logic as ArriveDepartBase but reads the UTC-named properties; a change to one
    /// class needs mirroring in the other.
    /// </summary>
    public abstract class ArriveDepartBaseUtc : IArriveDepartBase
    {
        public DateTime? EtaUTC { get; set; }
        public DateTime? EtdUTC { get; set; }

        public DateTime? RtaUTC { get; set; }
        public DateTime? RtdUTC { get; set; }

        public DateTime? LocalEta => EtaUTC?.ToLocalTime();
        public DateTime? LocalRta => RtaUTC?.ToLocalTime();

        public DateTime? LocalEtd => EtdUTC?.ToLocalTime();
        public DateTime? LocalRtd => RtdUTC?.ToLocalTime();

        public string GetStartTimeInfo(CultureInfo culture)
        {
            AppResources.Culture = culture;
            string timeInfo = "";

            DateTime unconfirmedDate = DateTime.MinValue.AddDays(1);

            var dateFormat = AppResources.ArriveDepartBase_DateFormat;

            // The duration is Etd minus Eta; for 08:15 and 08:40 this humanizes to 25 minutes.
            if (EtaUTC != null && EtdUTC != null && EtaUTC.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                TimeSpan eta = EtdUTC.Value - EtaUTC.Value;
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_NotStartedFormat, EtaUTC.Value.ToLocalTime().ToString(dateFormat), eta.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));
            };
            if (RtaUTC != null && RtaUTC.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_StartedFormat, RtaUTC.Value.ToLocalTime().ToString(dateFormat));
            };
            if (RtdUTC != null && RtaUTC != null && RtdUTC.GetValueOrDefault() > unconfirmedDate)
            {
                // need to show in local time
                TimeSpan visitTime = RtdUTC.Value.Subtract(RtaUTC.Value);
                timeInfo = string.Format(AppResources.ArriveDepartBase_StartTimeInfo_CompletedFormat, RtdUTC.Value.ToLocalTime().ToString(dateFormat), visitTime.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));
            };
            return timeInfo;
        }

        public string GetEndTimeInfo(CultureInfo culture)
        {
            AppResources.Culture = culture;
            string timeInfo = "";

            DateTime unconfirmedDate = DateTime.MinValue.AddDays(1);

            var dateFormat = AppResources.ArriveDepartBase_DateFormat;
            if (EtdUTC != null && EtdUTC.Value > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(EtdUTC.Value.ToLocalTime().ToString(dateFormat));

            };
            // Completion text replaces the planned departure set just above.
            if (RtdUTC != null && RtdUTC.Value > unconfirmedDate)
            {
                // need to show in local time
                timeInfo = string.Format(AppResources.ArriveDepartBase_EndTimeInfo_CompletedAt, RtdUTC.Value.ToLocalTime().ToString(dateFormat));
                if (RtaUTC != null)
                {
                    TimeSpan visitTime = RtdUTC.Value.Subtract(RtaUTC.Value);

                    timeInfo += " " + string.Format(AppResources.ArriveDepartBase_EndTimeInfo_In, visitTime.Humanize(1, culture, TimeUnit.Hour, TimeUnit.Minute));
                }

            };
            return timeInfo;
        }

        /// <summary>
        /// Like the base class getters, these return the raw stored values with no local
        /// conversion.
        /// </summary>
        public DateTime? GetEta()
        {
            return EtaUTC;
        }

        public DateTime? GetEtd()
        {
            return EtdUTC;
        }
    }
}
