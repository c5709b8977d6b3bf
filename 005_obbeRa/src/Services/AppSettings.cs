/*
 * Stores the app's settings as typed properties over Xamarin.Essentials Preferences, and keeps the
 * password and WPA key in SecureStorage instead. Every property reads or writes its store entry on
 * each access, so nothing is cached in the object. Setters come in three kinds. Some write and
 * publish only when the stored value differs, some always write and publish, and some just write
 * without any event. Published SettingChangedEvent payloads carry the storage key string, not the
 * property name, along with the new value.
 */
using obbeRa.Services.Interfaces;
using System;
using Xamarin.Essentials;
using obbeRa.Models.Events;
using Prism.Events;
using Prism.Ioc;
using Prism;

namespace obbeRa.Services
{
    /// <summary>
    /// Keeps no setting values in fields; the only state is the aggregator, so several instances
    /// read and write the same stored values.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// The aggregator is not checked here; a null one only fails when a publishing setter
        /// reaches OnSettingsChanged.
        /// </summary>
        public AppSettings(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }
        #region AppCulture

        /// <summary>
        /// Key strings are the identity of stored data. Changing one leaves earlier values unread
        /// under the old key, and for publishing settings it also changes the name subscribers
        /// receive.
        /// </summary>
        private const string AppCultureKey = "app_culture";
        /// <summary>
        /// With a null default the getter returns null until a culture has been stored, so an unset
        /// culture reads as null rather than empty.
        /// </summary>
        private const string AppCultureDefault = null;

        public string AppCulture
        {
            get => Preferences.Get(AppCultureKey, AppCultureDefault);
            set => Preferences.Set(AppCultureKey, value);
        }


        #endregion


        #region MessagesWaitingKey
        //if true then we have new messages
        private const string MessagesWaitingKey = "messages_waiting";
        public bool MessagesWaiting
        {
            get => Preferences.Get(MessagesWaitingKey, false);
            set
            {
                // Compares with the stored value first, so writing the same flag again stores and
                // publishes nothing; setting true twice publishes only once.
                if (!Preferences.Get(MessagesWaitingKey, false).Equals(value))
                {
                    Preferences.Set(MessagesWaitingKey, value);
                    OnSettingsChanged(MessagesWaitingKey, value);
                }
            }
        }
        #endregion


        #region GpsListenerInterval
        private const string GpsListenerIntervalKey = "gps_listener_interval";
        /// <summary>
        /// Returned on every read until a value is stored, and never written back, so changing it
        /// alters what any install without a stored interval sees.
        /// </summary>
        private const int GpsListenerIntervalDefault = 5;

        public int GpsListenerInterval
        {
            get => Preferences.Get(GpsListenerIntervalKey, GpsListenerIntervalDefault);
            set
            {
                if (!Preferences.Get(GpsListenerIntervalKey, GpsListenerIntervalDefault).Equals(value))
                {
                    Preferences.Set(GpsListenerIntervalKey, value);
                    OnSettingsChanged(GpsListenerIntervalKey, value);
                }
            }
        }
        #endregion


        #region TermsOfService
        private const string TermsOfServiceKey = "terms_of_service";

        /// <summary>
        /// Reads as empty until a version is stored, and writes publish no event.
        /// </summary>
        public string TermsOfServiceVersion
        {
            get => Preferences.Get(TermsOfServiceKey, string.Empty);
            set => Preferences.Set(TermsOfServiceKey, value);
        }
        #endregion


        #region UseDefaultURL
        private const string UseDefaultURLKey = "use_default_url";

        public bool UseDefaultURL
        {
            get => Preferences.Get(UseDefaultURLKey, false);
            set
            {
                // Unlike the guarded setters, this writes and publishes on every assignment, even
                // when the value is unchanged.
                Preferences.Set(UseDefaultURLKey, value);
                OnSettingsChanged(UseDefaultURLKey, value);
            }
        }
        #endregion


        #region ServerURL

        private const string ServerURLKey = "server_url";
        /// <summary>
        /// An empty default keeps an unset server URL non-null, which the StartsWith calls in
        /// RootChatChannelName need.
        /// </summary>
        private static readonly string ServerURLDefault = "";

        public string ServerURL
        {
            get => Preferences.Get(ServerURLKey, AppSettings.ServerURLDefault);
            set
            {
                // The incoming value is coalesced to empty before comparing, so assigning null
                // over an unset or empty URL counts as no change and publishes nothing.
                if (Preferences.Get(ServerURLKey, AppSettings.ServerURLDefault) != (value ?? ""))
                {
                    Preferences.Set(ServerURLKey, value);
                    OnSettingsChanged(ServerURLKey, value);
                }
            }
        }
        #endregion


        #region Server

        private const string ChatTokenURLKey = "chat_token_url";
        private static readonly string ChatTokenURLDefault = "";

        public string ChatTokenURL
        {
            get => Preferences.Get(ChatTokenURLKey, AppSettings.ChatTokenURLDefault);
            set
            {
                // Both sides are coalesced to empty, so null and empty count as the same URL and
                // switching between them publishes nothing.
                if ((Preferences.Get(ChatTokenURLKey, AppSettings.ChatTokenURLDefault) ?? "") != (value ?? ""))
                {
                    Preferences.Set(ChatTokenURLKey, value);
                    OnSettingsChanged(ChatTokenURLKey, value);
                }
            }
        }
        #endregion


        #region Meter

        /// <summary>
        /// These four meter settings live in the separate "MeterController" preferences store, so
        /// every read and write of them must name that store or it reaches a different entry.
        /// </summary>
        private const string MeterURLKey = "meter_url_key";
        private const string ObcMacAddressKey = "obc_mac_address";
        private const string ObcServiceVersionKey = "obc_service_version";
        private const string NoFlowTimerKey = "no_flow_timer";

        public string MeterURL
        {
            get => Preferences.Get(AppSettings.MeterURLKey, "", "MeterController");
            set
            {
                // The comparison ignores case. With "ab" stored, assigning "AB" counts as no
                // change, so the new casing is never written and no event fires.
                if (!Preferences.Get(AppSettings.MeterURLKey, "", "MeterController").Equals(value ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    Preferences.Set(AppSettings.MeterURLKey, value, "MeterController");
                    OnSettingsChanged(MeterURLKey, value);
                }
            }
        }

        public string ObcMacAddress
        {
            get => Preferences.Get(AppSettings.ObcMacAddressKey, "", "MeterController");
            set
            {
                // Same case-insensitive rule as MeterURL, so an address that differs only in
                // letter case keeps its stored casing.
                if (!Preferences.Get(AppSettings.ObcMacAddressKey, "", "MeterController").Equals(value ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    Preferences.Set(AppSettings.ObcMacAddressKey, value, "MeterController");
                    OnSettingsChanged(ObcMacAddressKey, value);
                }
            }
        }

        public string ObcServiceVersion
        {
            get => Preferences.Get(AppSettings.ObcServiceVersionKey, "", "MeterController");
            set
            {
                if (!Preferences.Get(AppSettings.ObcServiceVersionKey, "", "MeterController").Equals(value ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    Preferences.Set(AppSettings.ObcServiceVersionKey, value, "MeterController");
                    OnSettingsChanged(ObcServiceVersionKey, value);
                }
            }
        }

        public int NoFlowTimer
        {
            // Reads 0 when unset, so assigning 0 to an unset timer stores nothing and publishes
            // nothing.
            get => Preferences.Get(AppSettings.NoFlowTimerKey, 0, "MeterController");
            set
            {
                if (!Preferences.Get(AppSettings.NoFlowTimerKey, 0, "MeterController").Equals(value))
                {
                    Preferences.Set(AppSettings.NoFlowTimerKey, value, "MeterController");
                    OnSettingsChanged(NoFlowTimerKey, value);
                }
            }
        }

        #endregion


        #region CompanyCode

        private const string CompanyCodeKey = "company_code";
        private static readonly string CompanyCodeDefault = "";

        public string CompanyCode
        {
            get => Preferences.Get(AppSettings.CompanyCodeKey, AppSettings.CompanyCodeDefault);
            set
            {
                // As with ServerURL, a null assignment is compared as empty, so it changes nothing
                // when the stored code is empty.
                if (Preferences.Get(AppSettings.CompanyCodeKey, AppSettings.CompanyCodeDefault) != (value ?? ""))
                {
                    Preferences.Set(AppSettings.CompanyCodeKey, value);
                    OnSettingsChanged(AppSettings.CompanyCodeKey, value);
                }
            }
        }

        #endregion


        #region LogLevel

        private const string LogLevelKey = "log_level";
        private static readonly string LogLevelDefault = "Info";

        public string LogLevel
        {
            // Reads "Info" until a level is stored; the setter always writes and publishes, even
            // for the same level.
            get => Preferences.Get(AppSettings.LogLevelKey, AppSettings.LogLevelDefault);
            set
            {
                Preferences.Set(AppSettings.LogLevelKey, value);
                OnSettingsChanged(AppSettings.LogLevelKey, value);
            }
        }

        #endregion


        #region Printing

        private const string PrinterNameKey = "printer_name_key";
        private const string PrinterAddressKey = "printer_address_key";
        /// <summary>
        /// An unset printer address reads as this text rather than empty, so a check for no printer
        /// has to compare against it.
        /// </summary>
        private const string PrinterAddressDefault = "No Printer";

        public string PrinterName
        {
            get => Preferences.Get(AppSettings.PrinterNameKey, "");
            set
            {
                Preferences.Set(AppSettings.PrinterNameKey, value);
                OnSettingsChanged(AppSettings.PrinterNameKey, value);
            }
        }
        public string PrinterAddress
        {
            get => Preferences.Get(AppSettings.PrinterAddressKey, AppSettings.PrinterAddressDefault);
            set
            {
                Preferences.Set(AppSettings.PrinterAddressKey, value);
                OnSettingsChanged(AppSettings.PrinterAddressKey, value);
            }
        }
        #endregion


        #region LastSync

        private const string LastSyncKey = "last_sync";
        /// <summary>
        /// Returned when the key was never set, so a fresh install reports a sync time far in the
        /// past rather than none.
        /// </summary>
        private static readonly DateTime LastSyncDefault = new DateTime(2000, 1, 1);

        public DateTime LastSync
        {
            get
            {
                DateTime ret;
                // Reading as DateTime can throw when the stored entry is of another type, such as
                // text; the catch then reads it as a string instead.
                try
                {
                    ret = Preferences.Get(AppSettings.LastSyncKey, AppSettings.LastSyncDefault);
                }
                catch
                {
                    if (!DateTime.TryParse(Preferences.Get(AppSettings.LastSyncKey, string.Empty), out ret))
                    {
                        // Text that does not parse as a date falls back to the current UTC time,
                        // so an unreadable entry reads as just synced.
                        ret = DateTime.UtcNow;
                    }

                    // The recovered value is written back as a DateTime so later reads take the
                    // try path; this makes the getter itself write and publish once.
                    Preferences.Set(AppSettings.LastSyncKey, ret);
                    OnSettingsChanged(AppSettings.LastSyncKey, ret);
                }

                return ret;
            }
            set
            {
                Preferences.Set(AppSettings.LastSyncKey, value);
                OnSettingsChanged(AppSettings.LastSyncKey, value);
            }
        }
        #endregion


        #region UserCredentials

        private const string IsLoggedInKey = "is_logged_in";

        private const string UserNameKey = "user_name";
        private const string UserRefIdKey = "user_refid";
        private const string UserFirstNameKey = "user_first_name";
        private const string UserLastNameKey = "user_last_name";
        private const string UserEmailKey = "user_email";
        private const string PasswordKey = "password";
        private const string DispatcherChatChannelIdKey = "dispatcher_chat_channel_id";

        public string UserName
        {
            get => Preferences.Get(UserNameKey, "");
            set
            {
                Preferences.Set(UserNameKey, value);
                OnSettingsChanged(UserNameKey, value);
            }
        }
        public Guid UserRefId
        {
            get
            {
                Guid userRefId;
                Guid g = Guid.Empty;
                // The default is Guid.Empty's text, which parses back to Guid.Empty. Stored text
                // that is not a GUID also yields Guid.Empty, so unset and invalid look the same.
                if (!Guid.TryParse(Preferences.Get(UserRefIdKey, g.ToString()), out userRefId))
                {
                    userRefId = Guid.Empty;
                }
                return userRefId;
            }
            set
            {
                // Stored as text, which the getter parses back.
                Preferences.Set(UserRefIdKey, value.ToString());
                OnSettingsChanged(UserRefIdKey, value);
            }
        }
        public string UserFirstName
        {
            get => Preferences.Get(UserFirstNameKey, "");
            set
            {
                // Writes without publishing a change event, unlike UserLastName.
                Preferences.Set(UserFirstNameKey, value);
            }
        }
        public string UserLastName
        {
            get => Preferences.Get(UserLastNameKey, "");
            set
            {
                Preferences.Set(UserLastNameKey, value);
                OnSettingsChanged(UserLastNameKey, value);
            }
        }
        /// <summary>
        /// Joins first and last name with a space and trims the result. First name "Ann" with an
        /// empty last name gives "Ann", and both empty give an empty string.
        /// </summary>
        public string DriverName => $"{UserFirstName} {UserLastName}".Trim();
        /// <summary>
        /// Read-only here: the key is an inline literal with no setter in this class, and it reads
        /// false when never set.
        /// </summary>
        public bool CanContinueOfflineWorkaround => Preferences.Get("can_continue_offline_workaround", false);
        public string UserEmail
        {
            get => Preferences.Get(UserEmailKey, "");
            set
            {
                Preferences.Set(UserEmailKey, value);
                OnSettingsChanged(UserEmailKey, value);
            }
        }
        public string ChatUserName
        {
            // Invariant lower-casing keeps the chat name the same whatever the device culture.
            get => this.UserName.ToLowerInvariant();
        }

        public string RootChatChannelName
        {
            get
            {
                var urlToTry = "";
                if (ServerURL.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) ||
                    ServerURL.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
                {
                    urlToTry = ServerURL;
                }
                else
                {
                    urlToTry = $"http://{ServerURL}";
                }

                Uri out_uri;
                var created = Uri.TryCreate(urlToTry, UriKind.Absolute, out out_uri);
                if (!created)
                {
                    // If the URL still does not parse, the channel name is just the lower-cased
                    // company code with no host part.
                    return (this.CompanyCode ?? "").ToLower();
                }
                return $"{out_uri.Host}/{this.CompanyCode}".ToLower();
            }
        }
        public string DispatcherChannelId
        {
            get => Preferences.Get(DispatcherChatChannelIdKey, "");
            // Stored and read without publishing any change event.
            set => Preferences.Set(DispatcherChatChannelIdKey, value);
        }
        public string Password
        {
            // Kept in SecureStorage rather than Preferences; each read blocks on the async
            // secure-storage call through GetSecureValue.
            get => GetSecureValue(PasswordKey);
            set
            {
                SetSecureValue(PasswordKey, value);
                OnSettingsChanged(PasswordKey, value);
            }
        }
        public bool IsLoggedIn
        {
            get => Preferences.Get(IsLoggedInKey, false);
            set
            {
                // Always writes and publishes, even when the flag is unchanged.
                Preferences.Set(IsLoggedInKey, value);
                OnSettingsChanged(IsLoggedInKey, value);
            }
        }
        #endregion


        #region DeviceInformation

        /// <summary>
        /// DeviceAssetRefId and DeviceId share this one key. DeviceAssetRefId reads it as a Guid
        /// and DeviceId as raw text, so writing either changes what the other returns.
        /// </summary>
        private const string DeviceAssetRefIDKey = "device_ref_id";
        private static readonly string DeviceAssetRefIdDefault = Guid.Empty.ToString();
        private const string DeviceNameKey = "device_name";
        private const string DeviceLicenseKey = "device_license";
        private const string DeviceInfoIdKey = "device_info_id_key";
        private static readonly string DeviceInfoIdDefault = string.Empty;
        private const string AppIdKey = "app_id";

        public Guid DeviceAssetRefId
        {
            get
            {
                Guid deviceAssetRefId;
                // Text that is not a GUID, such as an arbitrary string written through DeviceId,
                // reads as Guid.Empty.
                if (!Guid.TryParse(Preferences.Get(DeviceAssetRefIDKey, DeviceAssetRefIdDefault), out deviceAssetRefId))
                {
                    deviceAssetRefId = Guid.Empty;
                }
                return deviceAssetRefId;
            }
            set
            {
                // Stored as the GUID's text, the same form DeviceId reads back.
                Preferences.Set(DeviceAssetRefIDKey, value.ToString());
                OnSettingsChanged(DeviceAssetRefIDKey, value);
            }
        }
        public string DeviceName
        {
            get => Preferences.Get(DeviceNameKey, string.Empty);
            set
            {
                Preferences.Set(DeviceNameKey, value);
                OnSettingsChanged(DeviceNameKey, value);
            }
        }
        public string DeviceInfoId
        {
            get => Preferences.Get(DeviceInfoIdKey, AppSettings.DeviceInfoIdDefault);
            set
            {
                // Writes without publishing a change event.
                Preferences.Set(DeviceInfoIdKey, value);
            }
        }
        public string DeviceId
        {
            get
            {
                // Reads with an empty default so an unset key can be detected. The first such read
                // creates a random GUID and stores it through the setter, so later reads return
                // the same ID.
                var deviceAssetRefId = Preferences.Get(AppSettings.DeviceAssetRefIDKey, string.Empty);
                if (deviceAssetRefId == string.Empty)
                {
                    deviceAssetRefId = System.Guid.NewGuid().ToString();
                    // Going through the setter also publishes a change event, so the first read of
                    // an unset ID has side effects.
                    this.DeviceId = deviceAssetRefId;
                }

                return deviceAssetRefId;
            }
            set
            {
                Preferences.Set(AppSettings.DeviceAssetRefIDKey, value);
                OnSettingsChanged(AppSettings.DeviceAssetRefIDKey, value);
            }
        }
        public string DeviceLicense
        {

            get => Preferences.Get(DeviceLicenseKey, string.Empty);
            set
            {
                Preferences.Set(DeviceLicenseKey, value);
                OnSettingsChanged(DeviceLicenseKey, value);
            }
        }
        public string AppId
        {
            get => Preferences.Get(AppIdKey, string.Empty);
            set
            {
                Preferences.Set(AppIdKey, value);
                OnSettingsChanged(AppIdKey, value);
            }
        }
        #endregion


        #region SSID

        private const string SSIDKey = "ssid_key";
        private static readonly string SSIDDefault = string.Empty;

        public string SSID
        {
            get => Preferences.Get(AppSettings.SSIDKey, AppSettings.SSIDDefault);
            set
            {
                Preferences.Set(AppSettings.SSIDKey, value);
                OnSettingsChanged(AppSettings.SSIDKey, value);
            }
        }
        #endregion


        #region CurrentSSID

        private const string CurrentSSIDKey = "current_ssid_key";
        private static readonly string CurrentSSIDDefault = string.Empty;

        public string CurrentSSID
        {
            get => Preferences.Get(AppSettings.CurrentSSIDKey, AppSettings.CurrentSSIDDefault);
            set
            {
                Preferences.Set(AppSettings.CurrentSSIDKey, value);
                OnSettingsChanged(AppSettings.CurrentSSIDKey, value);
            }
        }
        #endregion


        #region WPAKey

        private const string WPAPasswordKey = "wpapassword_key";
        private static readonly string WPAPasswordDefault = string.Empty;

        public string WPAKey
        {
            // Kept in SecureStorage like Password, with an empty default; unlike Password, the
            // setter publishes no event.
            get => GetSecureValue(AppSettings.WPAPasswordKey, AppSettings.WPAPasswordDefault);
            set => SetSecureValue(AppSettings.WPAPasswordKey, value);
        }
        #endregion


        #region TruckName

        private const string TruckNameKey = "truck_name";
        private static readonly string TruckNameDefault = string.Empty;

        public string TruckName
        {
            get => Preferences.Get(AppSettings.TruckNameKey, AppSettings.TruckNameDefault);
            set => Preferences.Set(AppSettings.TruckNameKey, value);
        }
        #endregion


        #region TripCode
        private const string TripCodeKey = "trip_code";

        private static readonly string TripCodeDefault = string.Empty;
        public string TripCode
        {
            get => Preferences.Get(AppSettings.TripCodeKey, AppSettings.TripCodeDefault);
            set => Preferences.Set(AppSettings.TripCodeKey, value);
        }
        #endregion


        #region TripGuid
        private const string TripRefIdKey = "trip_ref_id";

        private static readonly string TripRefIdDefault = Guid.Empty.ToString();
        public Guid TripRefId
        {
            get
            {
                Guid tripRefId;
                // Same parsing rule as DeviceAssetRefId: unset or non-GUID text reads as
                // Guid.Empty.
                if (!Guid.TryParse(Preferences.Get(TripRefIdKey, TripRefIdDefault), out tripRefId))
                {
                    tripRefId = Guid.Empty;
                }

                return tripRefId;
            }

            // Stored as text; no change event is published.
            set => Preferences.Set(TripRefIdKey, value.ToString());
        }
        #endregion


        #region ShowReconciliationScreen

        private const string ShowReconciliationScreenKey = "show_reconciliation_key";
        private static readonly bool ShowReconciliationScreenDefault = false;
        public bool ShowReconciliationScreen
        {
            get => Preferences.Get(AppSettings.ShowReconciliationScreenKey, ShowReconciliationScreenDefault);
            set => Preferences.Set(AppSettings.ShowReconciliationScreenKey, value);
        }

        #endregion


        #region IsVehicleMetered
        private const string IsVehicleMeteredKey = "is_vehicle_metered";
        private static readonly bool IsVehicleMeteredDefault = false;
        public bool IsVehicleMetered
        {
            get => Preferences.Get(AppSettings.IsVehicleMeteredKey, IsVehicleMeteredDefault);
            set => Preferences.Set(AppSettings.IsVehicleMeteredKey, value);
        }

        #endregion


        #region DeviceModel

        private const string DeviceModelKey = "device_model_key";
        private static readonly string DeviceModelDefault = string.Empty;
        public string DeviceModel
        {
            get => Preferences.Get(AppSettings.DeviceModelKey, AppSettings.DeviceModelDefault);
            set => Preferences.Set(AppSettings.DeviceModelKey, value);
        }
        #endregion


        #region DevicePlatform
        private const string DevicePlatformKey = "device_platform_key";
        /// <summary>
        /// An unset platform reads as the Android platform's name rather than empty.
        /// </summary>
        private static readonly string DevicePlatformDefault = Xamarin.Essentials.DevicePlatform.Android.ToString();
        public string DevicePlatform
        {
            get => Preferences.Get(AppSettings.DevicePlatformKey, AppSettings.DevicePlatformDefault);
            set => Preferences.Set(AppSettings.DevicePlatformKey, value);
        }

        #endregion


        #region DeliveryData

        private const string DeliveryDataKey = "delivery_data_key";
        private static readonly string DeliveryDataDefault = string.Empty;

        public string DeliveryData
        {
            get => Preferences.Get(AppSettings.DeliveryDataKey, AppSettings.DeliveryDataDefault);
            set => Preferences.Set(AppSettings.DeliveryDataKey, value);
        }

        #endregion


        #region TripUpdateAcknowledged
        private const string TripUpdateAcknowledgedKey = "trip_update_acknowledged";

        public bool TripUpdateAcknowledged
        {
            // Reads true until a value is stored, so an install that never set it counts as
            // acknowledged.
            get => Preferences.Get(AppSettings.TripUpdateAcknowledgedKey, true);
            set => Preferences.Set(AppSettings.TripUpdateAcknowledgedKey, value);
        }
        #endregion


        #region UseTruckRouting
        private const string UseTruckRoutingKey = "use_truck_routing";
        private static readonly bool UseTruckRoutingDefaultValue = false;

        public bool UseTruckRouting
        {
            get => Preferences.Get(UseTruckRoutingKey, UseTruckRoutingDefaultValue);
            set
            {
                // Guarded like MessagesWaiting: only a real change is stored and published.
                if (!Preferences.Get(UseTruckRoutingKey, UseTruckRoutingDefaultValue).Equals(value))
                {
                    Preferences.Set(UseTruckRoutingKey, value);
                    OnSettingsChanged(UseTruckRoutingKey, value);
                }
            }
        }

        #endregion


        #region GlobalManualMode
        private const string GlobalManualModeKey = "global_manual_mode";
        private static readonly bool GlobalManualModeDefaultValue = false;

        public bool GlobalManualMode
        {
            get => Preferences.Get(GlobalManualModeKey, GlobalManualModeDefaultValue);
            // Unlike UseTruckRouting above, writes here publish no event.
            set => Preferences.Set(GlobalManualModeKey, value);
        }
        #endregion


        #region TbTKey
        private const string TbTActivationCodeKey = "tbt_activation_code";
        private static readonly string TbtActivationCodeDefault = "";

        public string TbTActivationCode
        {
            get => Preferences.Get(TbTActivationCodeKey, TbtActivationCodeDefault);
            set => Preferences.Set(TbTActivationCodeKey, value);
        }

        #endregion


        #region SystemIdentifier

        private const string SystemIdentifierKey = "system_identifier";

        public string SystemIdentifier
        {
            get => Preferences.Get(SystemIdentifierKey, string.Empty);
            set => Preferences.Set(SystemIdentifierKey, value);
        }

        #endregion

        #region UserSignature

        private const string UserSignatureKey = "user_signature";
        private static readonly string UserSignatureDefault = "";

        public string UserSignature
        {
            get => Preferences.Get(UserSignatureKey, UserSignatureDefault);
            set => Preferences.Set(UserSignatureKey, value);
        }

        #endregion

        /// <summary>
        /// Blocks the calling thread on SecureStorage's async read. If secure storage has no value
        /// but a plain preference exists under the same key, that value is copied into secure
        /// storage and SetSecureValue removes the preference. Each old plain value therefore moves
        /// over once, and later reads come from secure storage.
        /// </summary>
        private static string GetSecureValue(string key, string defaultValue = "")
        {
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value == null && Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, defaultValue);
                SetSecureValue(key, value);
            }
            // When neither store holds the key, defaultValue is returned.
            return value ?? defaultValue;
        }

        private static void SetSecureValue(string key, string value)
        {
            // The plain preference is removed first, so after any write the value exists only in
            // secure storage; a null value deletes the secure entry instead of storing it.
            Preferences.Remove(key);
            if (value == null)
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Each publishing setter calls this after its write, so a subscriber that reads the
        /// setting back already sees the new value.
        /// </summary>
        private void OnSettingsChanged(string settingName, object newValue)
        {
            eventAggregator.GetEvent<SettingChangedEvent>().Publish(new SettingChangedEventArgs(settingName, newValue));
        }

    }
}
