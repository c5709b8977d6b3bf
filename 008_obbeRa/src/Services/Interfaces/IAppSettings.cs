/*
 * Declares the settings the app reads and writes: server endpoints, the signed-in user, device
 * identity, Wi-Fi, the current trip and truck, the printer and routing options. Each is a plain
 * property, so every caller sees whatever the one implementation instance holds.
 */
using System;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// The app's settings, kept in device storage (AppSettings).
    /// </summary>
    public interface IAppSettings
    {
        string AppCulture { get; set; }
        bool MessagesWaiting { get; set; }
        int GpsListenerInterval { get; set; }
        string TermsOfServiceVersion { get; set; }
        /// <summary>
        /// UseDefaultURL and ServerURL are separate values, and the interface does not say which
        /// one takes precedence.
        /// </summary>
        bool UseDefaultURL { get; set; }
        string ServerURL { get; set; }
        string ChatTokenURL { get; set; }
        string MeterURL { get; set; }
        string ObcMacAddress { get; set; }
        string ObcServiceVersion { get; set; }
        int NoFlowTimer { get; set; }
        string CompanyCode { get; set; }
        string LogLevel { get; set; }
        /// <summary>
        /// PrinterName and PrinterAddress are read by TestPageContext to fill in the printer test
        /// page.
        /// </summary>
        string PrinterName { get; set; }
        string PrinterAddress { get; set; }
        /// <summary>
        /// A DateTime with no stated kind; the interface says nothing about whether it is UTC or
        /// local time.
        /// </summary>
        DateTime LastSync { get; set; }
        string UserName { get; set; }
        Guid UserRefId { get; set; }
        string UserFirstName { get; set; }
        string UserLastName { get; set; }
        string UserEmail { get; set; }
        string DispatcherChannelId { get; set; }
        string Password { get; set; }
        bool IsLoggedIn { get; set; }
        Guid DeviceAssetRefId { get; set; }
        string DeviceName { get; set; }
        string DeviceInfoId { get; set; }
        string DeviceLicense { get; set; }
        string AppId { get; set; }
        string SystemIdentifier { get; set; }
        string SSID { get; set; }
        string CurrentSSID { get; set; }
        string WPAKey { get; set; }
        string TruckName { get; set; }
        string TripCode { get; set; }
        Guid TripRefId { get; set; }
        bool IsVehicleMetered { get; set; }
        string DeviceModel { get; set; }
        string DevicePlatform { get; set; }
        string DeliveryData { get; set; }
        bool TripUpdateAcknowledged { get; set; }
        bool UseTruckRouting { get; set; }
        bool GlobalManualMode { get; set; }
        string TbTActivationCode { get; set; }
        string UserSignature { get; set; }
        /// <summary>
        /// The last two properties are get-only, so callers cannot set them and only the
        /// implementation derives their values.
        /// </summary>
        string DriverName { get; }
        bool CanContinueOfflineWorkaround { get; }
    }
}
