/*
 * Parses pipe-delimited setup barcodes into configuration values. The two obsolete classes accept
 * only fixed segment counts and throw ArgumentException otherwise. AppSetupInformation takes any
 * string with at least two segments and assigns them by position. The longest layout is server
 * URL, company code, truck number, meter controller, SSID, Wi-Fi key and chat URL.
 */
using obbeRa.Resources;
using System;
using System.Linq;

namespace obbeRa.Models
{
    [Obsolete]
    public class TruckSetupInformation
    {
        /// <summary>
        /// Four segments are truck number, meter controller, SSID and Wi-Fi key; six segments carry
        /// two leading values that are skipped here.
        /// </summary>
        public TruckSetupInformation(string value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentException(AppResources.SetupInformation_InvalidTruckConfigBarcode);
            }

            //Removes newline or carriage return from the barcode.
            var parsed = value.Trim('\r', '\n').Split('|');

            if (parsed.Length == 4)
            {
                TruckNumber = parsed[0];
                MeterControllerName = parsed[1];
                SSID = parsed[2];
                WiFiKey = parsed[3];
            }
            else if (parsed.Length == 6)
            {
                TruckNumber = parsed[2];
                MeterControllerName = parsed[3];
                SSID = parsed[4];
                WiFiKey = parsed[5];
            }
        }

        public static bool IsValid(string barcode)
        {
            // Only trailing CR/LF is removed before counting; a null barcode throws
            // NullReferenceException.
            var segments = barcode.TrimEnd('\r', '\n').Split('|');

            //Check for old barcode (4 segments)  or the new barcode (6 segments)
            return (segments.Length == 4 || segments.Length == 6);
        }

        public string SSID { get; set; }
        public string WiFiKey { get; set; }

        public string TruckNumber { get; set; }
        public string MeterControllerName { get; set; }
    }

    [Obsolete]
    public class CompanySetupInformation
    {
        public CompanySetupInformation(String barcode)
        {
            if (!IsValid(barcode))
            {
                throw new ArgumentException(AppResources.SetupInformation_InvalidCompanyConfigBarcode);
            }

            //format should be ServerURL, CompanyCode
            var parsed = barcode.Trim('\r', '\n').Split('|');
            // In both accepted layouts the first two segments are server URL then company code, so
            // six-segment barcodes also read correctly here.
            CompanyCode = parsed[1];
            ServerUrl = parsed[0];
        }

        public static bool IsValid(string barcode)
        {
            // Two segments is the old layout and six the current one; the seven-segment layout
            // with a chat URL fails here.
            var segments = barcode.TrimEnd('\r', '\n').Split('|');

            // check for old barcode (2 segments) or current barcode (6 segments)
            return (segments.Length == 2 || segments.Length == 6);
        }

        public string CompanyCode { get; set; }
        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// Current setup barcode reader; fields beyond the segments present stay null, and segments
    /// past the seventh are ignored.
    /// </summary>
    public class AppSetupInformation
    {
        const int SERVER_URL = 0;
        const int COMPANY_CODE = 1;
        const int TRUCK_NUM = 2;
        const int METER_CONTROLLER = 3;
        const int SSID_CONFIG = 4;
        const int WIFI_KEY = 5;
        const int CHAT_URL = 6;


        string[] parts;

        public string SSID { get; set; }
        public string WiFiKey { get; set; }
        public string TruckNumber { get; set; }
        public string MeterControllerName { get; set; }
        public string CompanyCode { get; set; }
        public string ServerUrl { get; set; }
        public string ChatUrl { get; set; }

        public AppSetupInformation(String barcode)
        {
            parts = barcode.TrimEnd('\r', '\n').Split('|');

            // An empty string splits into one segment, so it fails here like any barcode without a
            // '|'.
            if(parts.Length < 2)
            {
                throw new FormatException(AppResources.SetupInformation_InvalidConfigBarcode);
            }

            int x = 0;

            // x counts the segments and selects the property named by the constants above.
            // Example: "srv|C1|T7" sets ServerUrl "srv", CompanyCode "C1" and TruckNumber "T7",
            // and leaves the rest null.
            foreach (var part in parts)
            {
                switch(x)
                {
                    case SERVER_URL:
                        ServerUrl = part;
                        break;
                    case COMPANY_CODE:
                        CompanyCode = part;
                        break;
                    case TRUCK_NUM:
                        TruckNumber = part;
                        break;
                    case METER_CONTROLLER:
                        MeterControllerName = part;
                        break;
                    case SSID_CONFIG:
                        SSID = part;
                        break;
                    case WIFI_KEY:
                        WiFiKey = part;
                        break;
                    case CHAT_URL:
                        ChatUrl = part;
                        break;
                }

                ++x;
            }
        }
    }
}
