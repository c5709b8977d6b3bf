/*
 * Collects the outcome of each connection check (computer reachable, controller service running
 * and compatible, meters online, printer test) and turns it into a status report and a numeric
 * error code. The checks form a chain: ToString reports a later check only when every earlier one
 * passed, and ErrorCode and HelpText both pick the first failing check in the same order.
 * Constructing an instance sets the resource culture used for all these strings.
 */
using obbeRa.Components.Extensions;
using obbeRa.Services.Interfaces;
using MeterService.Models.Resources;
using System.Globalization;
using System.Text;

namespace MeterService.Models
{
    public class MeterConnectionResults
    {
        private readonly IAppSettings appSettings;

        /// <summary>
        /// Print test and compatibility start as passed, so until callers set them, IsConnected
        /// depends on the remaining three flags; the placeholder version shows until a real one is
        /// assigned.
        /// </summary>
        public MeterConnectionResults(CultureInfo culture)
        {
            PrintTestResult = true;
            ControllerServiceCompatible = true;
            ControllerServiceVersion = "0.0.0.0";
            // Culture is assigned on the AppResources type, not the instance, so it changes every
            // later resource lookup, including those made by other instances.
            AppResources.Culture = culture;
        }

        /// <summary>
        /// True only when all five checks passed; any single false flag makes ErrorCode nonzero and
        /// makes ToString append help text.
        /// </summary>
        public bool IsConnected =>
            ObcAvailable &&
            ControllerServiceRunning &&
            ControllerServiceCompatible &&
            MetersOnline &&
            PrintTestResult;

        public string ObcEndpointAddress { get; set; }
        public bool ObcAvailable { get; set; }
        public string ObcStatus { get; set; }

        public bool ControllerServiceRunning { get; set; }
        public string ControllerServiceStatus { get; set; }

        public string ControllerServiceVersion { get; set; }

        public bool ControllerServiceCompatible { get; set; }

        public bool MetersOnline { get; set; }
        public int RegisterCount { get; set; }
        public string MeterStatus { get; set; }

        public bool PrintTestResult { get; set; }
        public string PrintTestStatus { get; set; }

        public string CurrentHotSpot { get; set; }

        public IAppSettings Settings { get; set; }

        /// <summary>
        /// The hash comes from the rendered report, so it follows every value shown there and can
        /// change when the resource culture changes.
        /// </summary>
        public override int GetHashCode()
        {
            var val = ToString();
            return val.GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder outMessageSB = new StringBuilder();

            // Each status is wrapped in parentheses; the meters status includes the count when
            // online, e.g. RegisterCount 3 gives "(3 " plus the online text and ")".
            string obcAvailabilityString = $"({(ObcAvailable ? AppResources.MeterConnectionResults_Online : AppResources.MeterConnectionResults_Offline)})";
            string controllerIsRunning = $"({(ControllerServiceRunning ? AppResources.MeterConnectionResults_Running : AppResources.MeterConnectionResults_NotRunning)})";
            string metersOnlineString = $"({(MetersOnline ? $"{RegisterCount} {AppResources.MeterConnectionResults_Online}" : AppResources.MeterConnectionResults_Offline)})";
            string printTestString = $"({(PrintTestResult ? AppResources.MeterConnectionResults_Pass : AppResources.MeterConnectionResults_Fail)})";

            // The hotspot and computer lines are always written; every later line depends on the
            // checks before it.
            outMessageSB.AppendFormat(AppResources.MeterConnectionResults_HotspotFormat.UnescapeFormattingCharacters(), $"({CurrentHotSpot.SafeSubstring(23)})");

            outMessageSB.AppendFormat(AppResources.MeterConnectionResults_ComputerOnlineFormat.UnescapeFormattingCharacters(), obcAvailabilityString);

            // Nesting mirrors the check chain: e.g. when the controller service is not running,
            // the version, meters and printer lines are all left out.
            if (ObcAvailable)
            {
                outMessageSB.AppendFormat(AppResources.MeterConnectionResults_ControllerRunningFormat.UnescapeFormattingCharacters(), controllerIsRunning);
                if (ControllerServiceRunning)
                {
                    outMessageSB.AppendFormat(AppResources.MeterConnectionResults_ControllerVersionFormat.UnescapeFormattingCharacters(), ControllerServiceVersion);

                    if (ControllerServiceCompatible)
                    {
                        outMessageSB.AppendFormat(AppResources.MeterConnectionResults_MetersOnlineFormat.UnescapeFormattingCharacters(), metersOnlineString);
                        if (MetersOnline)
                        {
                            outMessageSB.AppendFormat(AppResources.MeterConnectionResults_MeterPrinterOnlineFormat.UnescapeFormattingCharacters(), printTestString);
                        }
                    }
                }
            }

            // Only a failing result gets help text, and it explains the first failed check.
            if (!IsConnected)
            {
                outMessageSB.AppendLine("\n");
                outMessageSB.Append(HelpText);
            }

            // The error code line is appended in every case, showing 0 on success.
            outMessageSB.AppendLine("\n");
            outMessageSB.AppendFormat(AppResources.MeterConnectionResults_ErrorCodeFormat, ErrorCode);
            return outMessageSB.ToString();
        }

        /// <summary>
        /// Codes follow the check order: 1 computer, 2 service, 3 compatibility, 4 meters. Code 5
        /// is reached only when the print test alone failed, since every other flag is then true
        /// while IsConnected is false. E.g. ObcAvailable true and ControllerServiceRunning false
        /// gives 2.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                if (IsConnected) return 0;
                else if (!ObcAvailable) return 1;
                else if (!ControllerServiceRunning) return 2;
                else if (!ControllerServiceCompatible) return 3;
                else if (!MetersOnline) return 4;
                else return 5;
            }
        }

        /// <summary>
        /// Checks run in ErrorCode order, so the text matches the reported code; e.g. meters
        /// offline yields the fourth help text with MeterStatus inserted. Returns an empty string
        /// when every check passed.
        /// </summary>
        public string HelpText
        {
            get
            {
                if (!ObcAvailable)
                    return string.Format(AppResources.MeterConnectionResults_HelpText_1.UnescapeFormattingCharacters(), ObcStatus, appSettings?.SSID ?? "N/A");
                if (!ControllerServiceRunning)
                    return string.Format(AppResources.MeterConnectionResults_HelpText_2.UnescapeFormattingCharacters(), ControllerServiceStatus);
                if (!ControllerServiceCompatible)
                    return string.Format(AppResources.MeterConnectionResults_HelpText_3.UnescapeFormattingCharacters(), ControllerServiceVersion);
                if (!MetersOnline)
                    return string.Format(AppResources.MeterConnectionResults_HelpText_4.UnescapeFormattingCharacters(), MeterStatus);
                if (!PrintTestResult)
                    return string.Format(AppResources.MeterConnectionResults_HelpText_5.UnescapeFormattingCharacters(), PrintTestStatus);

                return string.Empty;
            }
        }
    }
}
