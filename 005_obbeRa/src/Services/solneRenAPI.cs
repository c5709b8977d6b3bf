/*
 * Sends requests to a remote sync service over HTTP and turns the replies into models, booleans,
 * tuples or exceptions. Most methods follow the same sequence. They build a solneRenMsg from the
 * settings through one of its Create factories, add named entries to messageData and wrap it in a
 * TransportMessage. They then serialize it with Json.NET and POST it through the Client property
 * under a per-call CancellationTokenSource, parse a JsonReturnMsg and branch on d.status being
 * "OK". PostRequest bundles that sequence and folds failures into an "ERR" reply, while many
 * methods repeat it inline with their own mix of logging, returning false or null, or throwing.
 * The broker URL in _baseUrlString and the cached _client are the shared state; a "server_url"
 * setting change rebuilds the URL and drops the client so the next call reconnects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using obbeRa.Models;
using obbeRa.Models.DTO;
using Newtonsoft.Json;
using obbeRa.Extensions;
using Newtonsoft.Json.Linq;
using System.IO;
using obbeRa.Models.DataModel;
using Plugin.Connectivity;
using System.Threading;
using obbeRa.Services.Interfaces;
using Xamarin.Essentials;
using obbeRa.Resources;
using Prism.Events;
using obbeRa.Models.Events;
using System.Linq;
using Plugin.Geolocator.Abstractions;
using obbeRa.Locator.Extensions;
using Position = Plugin.Geolocator.Abstractions.Position;
using System.Net;

namespace obbeRa.Services
{
    /// <summary>
    /// Client for the back-office sync service. Almost every call wraps a solneRenMsg in a
    /// TransportMessage, posts it as JSON, and reads back a JsonReturnMsg whose d.status is "OK" or
    /// an error status, with details in d.messageData.
    /// </summary>
    public class solneRenAPI : ISolneRenAPI, IDisposable
    {

        /// <summary>
        /// Seconds, applied through TimeSpan.FromSeconds to the per-request CancellationTokenSource
        /// in PostRequest and in most of the inline posts. When it elapses, the pending PostAsync
        /// ends with a TaskCanceledException.
        /// </summary>
        private const int _TIMEOUT = 60;
        /// <summary>
        /// Seconds allowed for the slower trip calls: phase 1 of StartTrip, LegacyStartTrip and
        /// GetTripUpdates. Phase 2 of StartTrip falls back to _TIMEOUT.
        /// </summary>
        private const int _LONGTIMEOUT = 120;
        /// <summary>
        /// Cached client shared by every call that reads the Client property. It is set to null
        /// when the server URL setting changes or when the health check in Client fails, and the
        /// next read of Client builds a new one from _baseUrlString.
        /// </summary>
        private HttpClient _client;
        /// <summary>
        /// Local store read for the active trip and cleared after a successful EndTrip or
        /// UnstartTrip.
        /// </summary>
        private readonly IDeliveryDb _database;

        /// <summary>
        /// Full broker endpoint: the server base plus
        /// "/SyncMobileSuiteJSON.asmx/BrokerMessageJSON". It is the default base address for new
        /// clients, and the search, lookup and pricing calls also pass it explicitly as the request
        /// URI.
        /// </summary>
        private string _baseUrlString;
        private readonly IInstrumentation _instrumentation;
        private readonly IAppSettings _settings;
        /// <summary>
        /// One serializer reused by DeserializeResponse to read response bodies straight from the
        /// stream, without first building a string.
        /// </summary>
        private Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Source of the HttpClient instances built through CreateHttpClient.
        /// </summary>
        private readonly IPlatformSpecific platform;

        /// <summary>
        /// Computes the broker URL once from the current ServerURL setting. It then subscribes to
        /// setting changes so the URL follows the server setting for the life of the object.
        /// </summary>
        public solneRenAPI(IDeliveryDb database, IAppSettings settings, IInstrumentation instrumentation, IEventAggregator eventAggregator, IPlatformSpecific platform)
        {
            this.eventAggregator = eventAggregator;
            this.platform = platform;
            _settings = settings;
            _database = database;
            _instrumentation = instrumentation;

            _baseUrlString = BuildBrokerMessageUrlString(_settings.ServerURL);
            // The handler runs for every SettingChangedEvent published on the aggregator. Requests
            // already in flight keep the client instance they read from Client, so only later
            // calls see the new server.
            this.eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(obj =>
            {
                // Only the "server_url" key matters. Dropping _client here means the next Client
                // read creates a client aimed at the rebuilt URL.
                if (obj.SettingKey == "server_url")
                {
                    _baseUrlString = BuildBrokerMessageUrlString(_settings.ServerURL);
                    _client = null;
                }
            });
        }

        public string BuildBaseUrlString(string serverName)
        {
            string _baseUrl = "";
            if (serverName.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || serverName.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
                _baseUrl = serverName;
            else if (serverName.EndsWith(".corp", StringComparison.CurrentCultureIgnoreCase))
                _baseUrl = string.Format(@"http://{0}", serverName);
            else
                _baseUrl = String.Format(@"https://{0}", serverName);

            return _baseUrl;
        }

        public string BuildRaptorApiString()
        {
            var _baseUrl = _settings.ChatTokenURL;

            // if needed, fallback to server name 
            if (string.IsNullOrEmpty(_baseUrl))
            {
                // Both patterns are tested against the lowercased fallback URL. A match on either
                // replaces the whole base with one fixed address, so any path or port that
                // ServerURL carried is dropped in that case.
                var gov1 = new System.Text.RegularExpressions.Regex("^https?://mh-(est|cst|mst|pst|akst).fleetroute.example");
                var gov2 = new System.Text.RegularExpressions.Regex(@"^https?://sitesupervisor.deliveryhub.example");
                _baseUrl = _settings.ServerURL;
                if (!_baseUrl.ToLowerInvariant().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    _baseUrl = "https://" + _baseUrl;
                }

                if (gov1.IsMatch(_baseUrl.ToLowerInvariant()) || gov2.IsMatch(_baseUrl.ToLowerInvariant()))
                {
                    _baseUrl = "https://dispatch.fleetroute.example";
                }

            }
            // Either the configured ChatTokenURL, or the ServerURL-based fallback after the scheme
            // and pattern steps above.
            return _baseUrl;
        }

        private string BuildBrokerMessageUrlString(string serverName)
        {
            string _baseUrl = BuildBaseUrlString(serverName);
            return string.Format(@"{0}/SyncMobileSuiteJSON.asmx/BrokerMessageJSON", _baseUrl);
        }

        /// <summary>
        /// Same base without the method segment. The terms-of-service calls append their own method
        /// name to it, giving for example ".../SyncMobileSuiteJSON.asmx/GetTermsOfService".
        /// </summary>
        private string BuildSyncServiceUrlString(string serverName)
        {
            string _baseUrl = BuildBaseUrlString(serverName);
            return string.Format(@"{0}/SyncMobileSuiteJSON.asmx", _baseUrl);
        }

        /// <summary>
        /// Apart from the probe client in IsConnected and the one in GetCurrentVersion, every
        /// client here is created through this helper. It defaults to the broker URL, and the
        /// timeout value is handed to the platform helper unchanged.
        /// </summary>
        private HttpClient CreateHttpClient(string url = null, int timeout = 600)
        {
            return platform.GetHttpClient(url ?? _baseUrlString, timeout);
        }

        /// <summary>
        /// Lazily creates and health-checks the shared client on each read. A null _client, a null
        /// BaseAddress or an empty host all leave _client null, either through the catch or through
        /// the if. The finally block then builds a fresh client, so a caller is handed whatever
        /// CreateHttpClient returns in those cases.
        /// </summary>
        private HttpClient Client
        {
            get
            {
                try
                {
                    // When _client is null this line throws NullReferenceException. The empty
                    // catch below turns that into the first-time creation path, so no separate
                    // null check is needed.
                    if (string.IsNullOrEmpty(_client.BaseAddress.Host))
                    {
                        // client not healthy, recreate it
                        _instrumentation.Verbose("solneRenAPI client has an empty host");
                        _client = null;
                    }
                }
                catch
                {
                    // Catches the NullReferenceException from a missing client or base address, as
                    // well as anything else the health check throws.
                    _client = null;
                }
                finally
                {
                    if (_client == null)
                    {
                        // Built with the 600 value regardless of the per-request deadlines. The
                        // base address comes from _baseUrlString as it stands at creation time.
                        _client = CreateHttpClient(timeout: 600);
                    }
                }

                return _client;
            }
        }

        /// <summary>
        /// Reads the body as a stream and deserializes it into JsonReturnMsg with the shared
        /// serializer. Malformed JSON surfaces as a Json.NET exception. PostRequest turns that into
        /// an "ERR" reply, while the inline posts let it reach their own catch blocks.
        /// </summary>
        private async Task<JsonReturnMsg> DeserializeResponse(HttpContent response)
        {
            using (Stream s = await response.ReadAsStreamAsync())
            using (StreamReader sr = new StreamReader(s))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                // Deserialize reads from the JsonTextReader directly. The three using blocks
                // dispose the reader, the stream reader and the stream after it returns.
                return serializer.Deserialize<JsonReturnMsg>(reader);
            }
        }

        // For POSTing messages to API
        private async Task<JsonReturnMsg> PostRequest(solneRenMsg solneRenMSG, HttpClient postClient = null)
        {
            // Wraps the message in the transport envelope, posts it and returns a JsonReturnMsg.
            // Request, timeout and parse failures are all folded into a reply whose d.status is
            // "ERR", with the text under messageData["error"]. Callers therefore branch on the
            // status instead of catching exceptions.
            TransportMessage wrappedMsg = new TransportMessage()
            {
                msg = solneRenMSG
            };
            // Serialization happens before the try, so a payload that Json.NET cannot serialize
            // throws to the caller instead of producing an "ERR" reply.
            string json = JsonConvert.SerializeObject(wrappedMsg);
            // Starts as an empty reply so the error branches below have an object to fill in. It
            // is replaced only when a success response is parsed.
            JsonReturnMsg returnMsg = new JsonReturnMsg();
            try
            {
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                // The post runs on the thread pool through Task.Run. The token source is created
                // and disposed inside the lambda, so its 60-second deadline covers the PostAsync
                // call, and expiry arrives as TaskCanceledException in the first catch.
                using (HttpResponseMessage response = await Task.Run(async () =>
                {
                    using (CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        // Posting to an empty relative URI sends the request to the client's base
                        // address. That is the broker URL for the shared Client, or the method URL
                        // for a client passed in by the terms-of-service calls.
                        return await (postClient ?? Client).PostAsync(string.Empty, content, tokenSource.Token);
                    }
                }))
                {
                    // Only a 2xx status reaches deserialization. The parsed reply's own status is
                    // left for the caller to check.
                    if (response.IsSuccessStatusCode)
                    {
                        returnMsg = await DeserializeResponse(response.Content);
                    }
                    else
                    {
                        // On a non-2xx status nothing was parsed, so d is filled in here if the
                        // fresh reply left it null. The reason phrase, for example "Internal
                        // Server Error" for a 500, becomes the "error" entry.
                        if (returnMsg.d == null)
                        {
                            returnMsg.d = new JsonReturnData();
                            returnMsg.d.messageData = new Dictionary<string, object>();
                        }

                        returnMsg.d.status = "ERR";
                        returnMsg.d.messageData.Add("error", response.ReasonPhrase);
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {

                // Timeout path. For module M and opcode UpdateTrip, the entry reads "Request
                // M/UpdateTrip timed out".
                if (returnMsg.d == null)
                {
                    returnMsg.d = new JsonReturnData();
                    returnMsg.d.messageData = new Dictionary<string, object>();
                }

                returnMsg.d.status = "ERR";
                returnMsg.d.messageData.Add("error", "Request " + solneRenMSG.module + "/" + solneRenMSG.opcode + " timed out");
            }
            catch (Exception ex)
            {
                // Any other failure, such as a network error or a JSON parse error from
                // DeserializeResponse, is reported with the exception message under "error".
                if (returnMsg.d == null)
                {
                    returnMsg.d = new JsonReturnData();
                    returnMsg.d.messageData = new Dictionary<string, object>();
                }

                returnMsg.d.status = "ERR";
                returnMsg.d.messageData.Add("error", ex.Message);
            }
            return returnMsg;
        }

        /// <summary>
        /// Reports only the device's network state from Xamarin.Essentials and never contacts the
        /// server. It returns true just when NetworkAccess is Internet; ConstrainedInternet, Local
        /// and None all return false.
        /// </summary>
        public bool ConnectionAvailable()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Two-step check. First the device must report internet access. Then a GET to the server's
        /// ".asmx" service page must answer with a 2xx status within 3 seconds. With serverName
        /// null the saved ServerURL setting is probed; passing a name probes that server instead.
        /// </summary>
        public async Task<bool> IsConnected(string serverName = null)
        {
            bool result = false;

            // Without internet access the probe is skipped and false is returned at once.
            if (ConnectionAvailable())
            {
                try
                {
                    string baseUrl = serverName == null
                        ? BuildBaseUrlString(_settings.ServerURL)
                        : BuildBaseUrlString(serverName);
                    baseUrl += "/SyncMobileSuiteJSON.asmx";
                    // An unusable URL throws here, inside the outer try. It is logged as invalid
                    // and the result stays false.
                    var URI = new Uri(baseUrl);
                    result = await Task.Run(async () =>
                    {
                        // A separate client with its own 3-second timeout keeps the probe
                        // independent of the shared client and its longer limits.
                        // ResponseHeadersRead lets the call finish once headers arrive, without
                        // buffering the page body.
                        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                        {
                            try
                            {
                                using (var response = await client.GetAsync(URI, HttpCompletionOption.ResponseHeadersRead))
                                {
                                    return response.IsSuccessStatusCode;
                                }
                            }
                            catch
                            {
                                // Timeouts, DNS failures and refused connections all count as not
                                // connected instead of escaping to the caller.
                                return false;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Errors raised while building the URL, such as an invalid URI, reach here.
                    // Request failures were already turned into false inside the task.
                    _instrumentation.Info("Could not test connection because the URI is invalid: " + ex.Message);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the server for the device record and returns it with an error text. Not connected
        /// gives (null, the localized cannot-connect text). An "ERR" reply gives (null, the server
        /// error). A reply whose "deviceAsset" cannot be parsed gives (null, "") after logging.
        /// </summary>
        public async Task<Tuple<MobileDeviceDTO, string>> CheckIfDeviceExists(string deviceId)
        {
            // CreateMessage builds the base message from settings. The device id is its only data
            // entry.
            solneRenMsg solneRenMSG = solneRenMsg.CreateMessage(_settings, "LookupMobileDevice");
            solneRenMSG.messageData.Add("deviceId", deviceId);
            // The connectivity probe runs after the message is built but before any post, so an
            // offline device never sends the lookup request.
            bool isConnected = await IsConnected(null);
            if (!isConnected)
                return new Tuple<MobileDeviceDTO, string>(null, AppResources.solneRenAPI_CannotConnectToServer);
            // Reached only after the probe succeeded. The post itself can still fail and come back
            // as an "ERR" reply.
            var returnMsg = await PostRequest(solneRenMSG);

            string errorMsg = string.Empty;
            MobileDeviceDTO device = null;
            // Any status other than "ERR" is treated as success here. A reply without
            // "deviceAsset" therefore lands in the catch below and returns a null device with an
            // empty error.
            if (returnMsg.d.status != "ERR")
            {
                try
                {
                    // The entry arrives as a JSON object. ToString renders it back to JSON text so
                    // it can be deserialized into the DTO type.
                    device = JsonConvert.DeserializeObject<MobileDeviceDTO>(returnMsg.d.messageData["deviceAsset"].ToString());
                }
                catch (Exception ex)
                {
                    device = null;
                    _instrumentation.Info("Could not parse server data for mobile device with ID of '" + deviceId + "': " + ex.Message);
                }
            }
            else
                errorMsg = returnMsg.d.messageData["error"].ToString();

            // A null device with an empty error text means the reply was not "ERR" but could not
            // be parsed.
            return new Tuple<MobileDeviceDTO, string>(device, errorMsg);
        }

        /// <summary>
        /// Registers the device and returns its asset reference id or an error text. The same
        /// deviceId is sent as both "deviceId" and "extDeviceId", and "deviceCode" is sent empty.
        /// Inside this method the platform parameter hides the injected platform field. So the
        /// caller's value goes into "deviceManufacturer", while deviceType goes into "deviceModel".
        /// </summary>
        public async Task<KeyValuePair<Guid?, string>> RegisterDevice(string deviceId, string deviceName, string deviceType, string platform)
        {
            solneRenMsg solneRenMSG = solneRenMsg.CreateMessage(_settings, "RegisterDevice");
            solneRenMSG.messageData.Add("deviceId", deviceId);
            solneRenMSG.messageData.Add("extDeviceId", deviceId);
            solneRenMSG.messageData.Add("deviceName", deviceName);
            solneRenMSG.messageData.Add("deviceManufacturer", platform);
            solneRenMSG.messageData.Add("deviceModel", deviceType);
            solneRenMSG.messageData.Add("deviceCode", string.Empty);
            var isConnected = await IsConnected(null);
            if (!isConnected)
                return new KeyValuePair<Guid?, string>(null, AppResources.solneRenAPI_CannotConnectToServer);
            var returnMsg = await PostRequest(solneRenMSG);

            // Stays null unless a non-"ERR" reply carries an asset reference.
            Guid? deviceAssetRefID = null;
            string errorMsg = string.Empty;
            // A non-"ERR" reply is read without a guard. A missing "deviceAsset" entry, or a
            // missing or non-Guid "assetRefId", throws out of this method instead of returning an
            // error text.
            if (returnMsg.d.status != "ERR")
            {
                JContainer jDeviceAsset = returnMsg.d.messageData["deviceAsset"] as JContainer;
                deviceAssetRefID = (Guid)jDeviceAsset["assetRefId"];
            }
            else
            {
                deviceAssetRefID = null;
                errorMsg = returnMsg.d.messageData["error"].ToString();
            }

            return new KeyValuePair<Guid?, string>(deviceAssetRefID, errorMsg);
        }

        /// <summary>
        /// Sends the whole trip for update. throwOnError chooses between throwing an exception
        /// carrying the server's "error" text and returning false. True comes back only for an "OK"
        /// status.
        /// </summary>
        public async Task<bool> UpdateTrip(TripDTO trip, bool throwOnError)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "UpdateTrip");
            solnerenMSG.messageData.Add("trip", trip);
            var returnMsg = await PostRequest(solnerenMSG);
            // With throwOnError false, a failure shows only as the false result below.
            if (returnMsg.d.status != "OK" && throwOnError)
                throw new Exception(returnMsg.d.messageData["error"].ToString());
            return returnMsg.d.status == "OK";
        }

        /// <summary>
        /// Posts one odometer reading with its position. It returns the server's checkpoint record,
        /// or null for any status other than "OK".
        /// </summary>
        public async Task<OdometerCheckpointDTO> PostOdometerReading(double odometer, string vehicleCode, DateTime readingTimeUtc, string notes, int checkpointType, double latitude, double longitude, double altitude)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "PostOdometerReading");
            solnerenMSG.messageData.Add("odometer", odometer);
            solnerenMSG.messageData.Add("vehicleCode", vehicleCode);
            solnerenMSG.messageData.Add("readingTime", readingTimeUtc);
            solnerenMSG.messageData.Add("notes", notes);
            solnerenMSG.messageData.Add("checkpointType", checkpointType);
            solnerenMSG.messageData.Add("latitude", latitude);
            solnerenMSG.messageData.Add("longitude", longitude);
            solnerenMSG.messageData.Add("altitude", altitude);
            var returnMsg = await PostRequest(solnerenMSG);
            // The whole messageData dictionary is serialized back to JSON and read as the DTO.
            // Each top-level reply entry maps to a DTO property by name, and under Json.NET's
            // default settings, entries with no matching property are ignored.
            return returnMsg.d.status == "OK" ? JsonConvert.DeserializeObject<OdometerCheckpointDTO>(JsonConvert.SerializeObject(returnMsg.d.messageData)) : null;
        }

        /// <summary>
        /// Posts endplate data for a trip. It returns (true, "") for "OK" and (false, server error
        /// text) otherwise. Transport failures come back as "ERR" from PostRequest, so they also
        /// end as false with the error text.
        /// </summary>
        public async Task<Tuple<bool, string>> AddEndplateAsync(string companyCode, string tripCode, Guid deviceRefId, string endplates)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "AddEndplates");
            solnerenMSG.messageData.Add("companyCode", companyCode);
            solnerenMSG.messageData.Add("tripCode", tripCode);
            solnerenMSG.messageData.Add("deviceRefId", deviceRefId);
            solnerenMSG.messageData.Add("endplates", endplates);
            var returnMsg = await PostRequest(solnerenMSG);
            bool ok = returnMsg.d.status == "OK";
            return new Tuple<bool, string>(ok, ok ? string.Empty : returnMsg.d.messageData["error"].ToString());
        }

        /// <summary>
        /// Checks the device licence for an application version. Offline gives (false, the
        /// cannot-connect text), and "ERR" gives (false, server error). Any other status reads
        /// "isLicensed" and "licenseMessage" from the reply.
        /// </summary>
        public async Task<KeyValuePair<bool, string>> ValidateDeviceLicense(string deviceId, string application, string versionNumber)
        {
            solneRenMsg solneRenMSG = solneRenMsg.CreateMessage(_settings, "ValidateDeviceLicense");
            solneRenMSG.messageData.Add("deviceId", deviceId);
            solneRenMSG.messageData.Add("application", application);
            solneRenMSG.messageData.Add("version", versionNumber);
            var isConnected = await IsConnected(null);
            if (!isConnected)
                return new KeyValuePair<bool, string>(false, AppResources.solneRenAPI_CannotConnectToServer);

            var returnMsg = await PostRequest(solneRenMSG);
            bool licensed = false;
            string message = "";
            // The check is against "ERR" rather than "OK", so any other status is read as a
            // licence answer.
            if (returnMsg.d.status != "ERR")
            {
                // The unboxing cast needs a JSON boolean in "isLicensed". A string such as "true"
                // would throw InvalidCastException out of this method.
                licensed = (bool)returnMsg.d.messageData["isLicensed"];
                message = returnMsg.d.messageData["licenseMessage"].ToString();
            }
            else
            {
                licensed = false;
                message = returnMsg.d.messageData["error"].ToString();
            }

            return new KeyValuePair<bool, string>(licensed, message);
        }

        /// <summary>
        /// Sends the sign-in attempt, with the "application" entry set to the lowercased package
        /// name. The raw reply is returned without checking it, including the "ERR" replies
        /// PostRequest builds, so the caller decides what counts as a successful login.
        /// </summary>
        public async Task<JsonReturnMsg> CheckLogin(string userName, string password, string companyCode)
        {
            solneRenMsg solneRenMSG = solneRenMsg.CreateMessage(_settings, "AuthenticateUser");

            // The arguments override whatever CreateMessage placed on the auth token, so the
            // credentials sent are the ones passed in, not the saved ones.
            solneRenMSG.authToken.CompanyCode = companyCode;
            solneRenMSG.authToken.UserName = userName;
            solneRenMSG.authToken.Password = password;
            // AppInfo.PackageName comes from Xamarin.Essentials and is lowercased before sending.
            solneRenMSG.messageData.Add("application", AppInfo.PackageName.ToLower());

            return await PostRequest(solneRenMSG);
        }

        /// <summary>
        /// Creates a trip on the server. The connectivity check throws before the try, so an
        /// offline caller gets an exception. After that, every failure, including a timeout, is
        /// returned as (false, message), and success as (true, "").
        /// </summary>
        public async Task<Tuple<bool, string>> CreateTrip(TripDTO trip)
        {
            if (!await IsConnected(null))
                throw new Exception(AppResources.solneRenAPI_CannotCreateTrip);

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "CreateTripFromMobile");
            solnerenMSG.messageData.Add("trip", trip);

            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG
            });
            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    // Same thread-pool post pattern as PostRequest. Here, though, the token source
                    // wraps the Task.Run, so the 60-second deadline starts before the task is
                    // queued.
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            // A 2xx reply with any status other than "OK" is turned into an
                            // exception, so it reaches the same catch and becomes (false, server
                            // error).
                            if (returnMsg.d.status != "OK")
                                throw new Exception(returnMsg.d.messageData["error"].ToString());
                        }
                        else
                            throw new Exception(response.ReasonPhrase);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // A timeout gets a fixed message instead of the exception text.
                return new Tuple<bool, string>(false, "Create Trip request timed out");
            }
            catch (Exception e)
            {
                return new Tuple<bool, string>(false, e.Message);
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Lists trips assigned to a driver for a date. Both public ListTrips variants throw when
        /// offline and share the private ListTrips below. They differ only in whether "userRefId"
        /// or "vehicleId" keys the search.
        /// </summary>
        public async Task<List<TripListDTO>> GetTripsAssignedToDriver(System.Guid userRefId, System.DateTime tripDate)
        {
            if (!await IsConnected(null))
                throw new Exception(AppResources.solneRenAPI_CannotGetTrips);

            // Both list variants send the same "ListTrips" opcode.
            solneRenMsg solneRenMSG = solneRenMsg.CreatePODMessage(_settings, "ListTrips");
            solneRenMSG.messageData.Add("userRefId", userRefId);
            // "O" is the round-trip format. It gives ISO 8601 text with fractional seconds and,
            // for local or UTC values, the offset or Z, so the server sees the exact instant.
            solneRenMSG.messageData.Add("tripDate", tripDate.ToString("O"));

            return await ListTrips(solneRenMSG);
        }

        public async Task<List<TripListDTO>> ListTrips(string vehicleID, System.DateTime tripdate)
        {
            if (!await IsConnected(null))
                throw new Exception(AppResources.solneRenAPI_CannotGetTrips);
            solneRenMsg solneRenMSG = solneRenMsg.CreatePODMessage(_settings, "ListTrips");

            solneRenMSG.messageData.Add("vehicleId", vehicleID);
            solneRenMSG.messageData.Add("tripDate", tripdate.ToString("O"));

            return await ListTrips(solneRenMSG);
        }

        /// <summary>
        /// Posts a prepared ListTrips message and parses the "trips" array. Unlike PostRequest it
        /// throws on every failure. A non-"OK" status throws the server error, a non-2xx status
        /// throws the reason phrase, and a timeout becomes a plain Exception with the text "Request
        /// timed out".
        /// </summary>
        private async Task<List<TripListDTO>> ListTrips(solneRenMsg solnerenMSG)
        {
            List<TripListDTO> trips = new List<TripListDTO>();

            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG
            });

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);

                            if (returnMsg.d.status == "OK")
                            {
                                // The entry must be a JSON array or object. Anything else casts to
                                // null, and the following ToString then throws.
                                trips = JsonConvert.DeserializeObject<List<TripListDTO>>((returnMsg.d.messageData["trips"] as JContainer).ToString());
                            }
                            else
                            {
                                throw new Exception(returnMsg.d.messageData["error"].ToString());
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // The timeout is rethrown as a plain Exception, so callers can tell it from a
                // server error only by its message, not by its type.
                throw new Exception("Request timed out");
            }
            catch (Exception e)
            {
                throw e;
            }

            return trips;
        }

        /// <summary>
        /// Single-call start used when the server rejects the two-phase start. It rewrites the
        /// opcode on the existing envelope to "StartTrip" and re-sends the same fields with the
        /// 120-second deadline, returning the parsed "trip".
        /// </summary>
        private async Task<Trip> LegacyStartTrip(TransportMessage wrappedMsg)
        {
            // The envelope still holds the message object used for phase 1, so this assignment
            // changes that object's opcode too. StartTrip returns this method's result directly,
            // so nothing reads the old opcode afterwards.
            wrappedMsg.msg.opcode = "StartTrip";
            var json = JsonConvert.SerializeObject(wrappedMsg);
            Trip trip = null;
            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_LONGTIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                // The "trip" entry is parsed as the full Trip model, the same type
                                // StartTrip returns.
                                trip = JsonConvert.DeserializeObject<Trip>((returnMsg.d.messageData["trip"] as JContainer).ToString());
                            }
                            else
                            {
                                // Every messageData value is concatenated with no separator. For
                                // example, the entries "Trip locked" and "E12" give "Trip
                                // lockedE12". The same pattern builds the error text in most
                                // methods below.
                                string errString = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    errString += Err.Value.ToString();
                                }

                                throw new Exception(errString);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // For an expired deadline the caller sees TimeoutException, not
                // TaskCanceledException.
                throw new TimeoutException("Start Trip request timed out");
            }
            catch (Exception e)
            {
                throw e;
            }

            return trip;
        }
        /// <summary>
        /// Starts a trip in up to two server calls. Phase 1 sends the trip, vehicle, optional
        /// trailer, odometer, notes, local start time, remapped totalizers, obcMacAddress and
        /// obcServiceVersion. If the reply carries a "phase" entry, phase 2 sends the same message
        /// under opcode "StartTripPhase2", and only then is StartTime set locally. A server that
        /// does not know the phase 1 opcode is retried through LegacyStartTrip. Timeouts become
        /// TimeoutException; other failures are rethrown.
        /// </summary>
        public async Task<Trip> StartTrip(Guid tripRefId, string vehicleID, string trailerCode, double odometer, string notes, Guid deviceRefId, string obcMacAddress, string obcServiceVersion, Dictionary<int, decimal> totalizers = null)
        {
            // Placeholder only. On every path that returns normally it is replaced, either by the
            // parsed "trip" from phase 1 or by LegacyStartTrip's result.
            Trip trip = new Trip();

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "StartTripPhase1");
            solnerenMSG.messageData.Add("tripRefId", tripRefId);
            solnerenMSG.messageData.Add("deviceRefId", deviceRefId);
            solnerenMSG.messageData.Add("vehicleId", vehicleID);

            // A null, empty or whitespace trailer code is left out of the message instead of being
            // sent as an empty value.
            if (!String.IsNullOrWhiteSpace(trailerCode))
            {
                solnerenMSG.messageData.Add("trailerCode", trailerCode);
            }
            // Captured once before phase 1 and reused after phase 2. The local StartTime therefore
            // equals the "startTime" the server received, not the time phase 2 finished.
            var tripStartTime = DateTimeOffset.Now.ToLocalTime();
            solnerenMSG.messageData.Add("odometer", odometer);
            solnerenMSG.messageData.Add("notes", notes);
            solnerenMSG.messageData.Add("startTime", tripStartTime);
            // Totalizer keys are copied with key 250 renamed to 1, for the reason given in the
            // comments below, and the values are unchanged. If the input holds both 250 and 1, the
            // second Add throws ArgumentException before anything is sent.
            if (totalizers != null)
            {
                // The caller's dictionary is left untouched; only this copy is sent.
                Dictionary<int, decimal> Totes = new Dictionary<int, decimal>();
                foreach (var key in totalizers.Keys)
                {
                    int totalCode = key;
                    //if compartment 0 (reefer) is passed in as total1, server will assume it is fleet total and ignore parameter
                    //so, force it to list as total 1(this is what server expects)
                    if (totalCode == 250)
                    {
                        totalCode = 1;
                    }

                    Totes.Add(totalCode, totalizers[key]);
                }

                solnerenMSG.messageData.Add("totalizers", Totes);
            }
            solnerenMSG.messageData.Add("obcMacAddress", obcMacAddress);
            solnerenMSG.messageData.Add("obcServiceVersion", obcServiceVersion);

            TransportMessage wrappedMsg = new TransportMessage()
            {
                msg = solnerenMSG
            };

            // Serialized before the try, so a serialization failure escapes directly to the
            // caller.
            var json = JsonConvert.SerializeObject(wrappedMsg);
            try
            {
                using (var phase1TokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_LONGTIMEOUT)))
                {
                    StringContent phase1Content = new StringContent(json, Encoding.UTF8, "application/json");
                    // Phase 1 runs on the thread pool under the 120-second token. The whole phase
                    // 2 block runs inside this using, so the phase 1 response stays open until
                    // phase 2 ends.
                    using (HttpResponseMessage phase1Response = await Task.Run(async () => await Client.PostAsync(string.Empty, phase1Content, phase1TokenSource.Token)))
                    {
                        if (phase1Response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(phase1Response.Content);
                            if (returnMsg.d.status == "OK")
                            {

                                // Parsed before the "phase" check, so a phase 1 reply without a
                                // usable "trip" throws even when phase 2 would follow.
                                JContainer jTrip = returnMsg.d.messageData["trip"] as JContainer;
                                trip = JsonConvert.DeserializeObject<Trip>(jTrip.ToString());
                                // Only the presence of "phase" is checked, not its value. Without
                                // it, the phase 1 trip is returned as parsed, and StartTime keeps
                                // whatever the server sent.
                                if (returnMsg.d.messageData.ContainsKey("phase"))
                                {
                                    using (var phase2TokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                                    {
                                        // solnerenMSG is changed in place. After this point the
                                        // message no longer reads StartTripPhase1.
                                        solnerenMSG.opcode = "StartTripPhase2";
                                        // A new envelope is serialized so the posted JSON carries
                                        // the phase 2 opcode. The phase 2 call gets the shorter
                                        // 60-second deadline.
                                        wrappedMsg = new TransportMessage() { msg = solnerenMSG };
                                        json = JsonConvert.SerializeObject(wrappedMsg);
                                        StringContent phase2content = new StringContent(json, Encoding.UTF8, "application/json");
                                        using (HttpResponseMessage phase2Response = await Task.Run(async () => await Client.PostAsync(string.Empty, phase2content, phase2TokenSource.Token)))
                                        {
                                            if (phase2Response.IsSuccessStatusCode)
                                            {
                                                var phase2Result = await DeserializeResponse(phase2Response.Content);
                                                if (phase2Result.d.status == "OK")
                                                {
                                                    // A phase 2 "OK" sets the start time captured before
                                                    // phase 1. The trip's other fields stay as phase 1
                                                    // returned them.
                                                    trip.StartTime = tripStartTime;
                                                }
                                                else
                                                {
                                                    string errString = "";
                                                    foreach (var Err in phase2Result.d.messageData)
                                                    {
                                                        errString += Err.Value.ToString();
                                                    }

                                                    // A phase 2 failure throws after phase 1 has already
                                                    // succeeded on the server, and nothing here undoes
                                                    // phase 1.
                                                    throw new Exception(errString);
                                                }
                                            }
                                            else
                                            {
                                                throw new Exception(phase2Response.ReasonPhrase);
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                string errString = "";
                                // Only an "error" entry that begins with this text, compared
                                // without regard to case, switches to the legacy path. Any other
                                // phase 1 failure throws the concatenated messageData text.
                                if (returnMsg.d.messageData.TryGetValue("error", out var val) && val.ToString().StartsWith("could not find opcode 'starttripphase1'", StringComparison.OrdinalIgnoreCase))
                                    return await LegacyStartTrip(wrappedMsg);

                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    errString += Err.Value.ToString();
                                }

                                throw new Exception(errString);
                            }
                        }
                        else
                        {
                            throw new Exception(phase1Response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Translates a TaskCanceledException from either phase. LegacyStartTrip raises its
                // own TimeoutException, which passes through the general catch unchanged.
                throw new TimeoutException("Start Trip request timed out");
            }
            catch (Exception e)
            {
                throw e;
            }

            return trip;
        }

        /// <summary>
        /// Requests pretrip inventory for a tractor and trailer on a trip, with an optional weight.
        /// The keys are lowercase here, unlike the camel-case keys of most other calls.
        /// </summary>
        public async Task<Tuple<bool, PretripInventoryDTO>> GetPretripInventoryForAssetByWeight(string tractorId, string trailerId, Guid tripRefId, decimal? weight = null)
        {

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetInventoryForAssetByWeight");
            solnerenMSG.messageData.Add("tractorid", tractorId);
            solnerenMSG.messageData.Add("trailerid", trailerId);
            solnerenMSG.messageData.Add("triprefid", tripRefId);
            // weight.Value sends the decimal, not the nullable wrapper. A null weight leaves the
            // key out entirely.
            if (weight != null) solnerenMSG.messageData.Add("weight", weight.Value);

            return await RetrieveInventoryForAssetByWeight(solnerenMSG);
        }

        /// <summary>
        /// Returns (true, inventory) on "OK", and (false, null) only when the server error is
        /// exactly "No Weight". Every other failure throws. There is no dedicated timeout catch, so
        /// an expired deadline reaches the caller as TaskCanceledException.
        /// </summary>
        private async Task<Tuple<bool, PretripInventoryDTO>> RetrieveInventoryForAssetByWeight(solneRenMsg message)
        {
            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = message
            });

            // Starts empty so that an "OK" reply with an empty "inventory" still yields (true,
            // empty list).
            List<InventoryDTO> inventoryList = new List<InventoryDTO>();

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                JContainer inventory = returnMsg.d.messageData["inventory"] as JContainer;
                                // Each child is deserialized one at a time. For an array of three
                                // items, three InventoryDTO objects are added in the server's
                                // order.
                                if (inventory.Count > 0)
                                {
                                    inventoryList = new List<InventoryDTO>();

                                    foreach (var item in inventory.Children())
                                    {
                                        InventoryDTO inv = (InventoryDTO)JsonConvert.DeserializeObject<InventoryDTO>(item.ToString());
                                        inventoryList.Add(inv);
                                    }
                                }
                            }
                            else
                            {
                                var result = returnMsg.d.messageData["error"].ToString();
                                // Exact, case-sensitive match: "no weight" or "No Weight." would
                                // throw like any other error.
                                if (result == "No Weight")
                                {
                                    return new Tuple<bool, PretripInventoryDTO>(false, null);
                                }

                                throw new Exception(result);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Reached only on the "OK" path, because both failure outcomes have already returned
            // or thrown.
            var _preTripInventory = new PretripInventoryDTO() { Inventory = inventoryList };
            var _returnTuple = new Tuple<bool, PretripInventoryDTO>(true, _preTripInventory);
            return _returnTuple;
        }

        /// <summary>
        /// Same contract as the pretrip weight call: (true, totals) on "OK", (false, null) for the
        /// "No Weight" error, and otherwise an exception. Only the trip reference and the optional
        /// weight are sent.
        /// </summary>
        public async Task<Tuple<bool, PosttripWeightTotalsDTO>> GetPosttripDeliveredTotalForAssetByWeight(Guid tripRefId, decimal? weight = null)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetPosttripDeliveredTotalForAssetByWeight");
            solnerenMSG.messageData.Add("triprefid", tripRefId);
            if (weight != null) solnerenMSG.messageData.Add("weight", weight.Value);

            return await RetrievePosttripDeliveredTotalForAssetByWeight(solnerenMSG);
        }

        private async Task<Tuple<bool, PosttripWeightTotalsDTO>> RetrievePosttripDeliveredTotalForAssetByWeight(solneRenMsg message)
        {
            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = message
            });

            // This variable holds the returned totals DTO, not the requested weight. It stays null
            // if "OK" never arrives, but every such path returns or throws first.
            PosttripWeightTotalsDTO weight = null;

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                weight = (PosttripWeightTotalsDTO)JsonConvert.DeserializeObject<PosttripWeightTotalsDTO>((returnMsg.d.messageData["weight"] as JContainer).ToString());
                            }
                            else
                            {
                                var result = returnMsg.d.messageData["error"].ToString();
                                if (result == "No Weight")
                                {
                                    return new Tuple<bool, PosttripWeightTotalsDTO>(false, null);
                                }

                                throw new Exception(result);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            var _returnValue = new Tuple<bool, PosttripWeightTotalsDTO>(true, weight);
            return _returnValue;
        }

        /// <summary>
        /// Fetches the full inventory picture for one asset: inventory lines, BOL lines,
        /// compartments and prior cargo items.
        /// </summary>
        public async Task<PretripInventoryDTO> GetInventoryForAsset(string assetId)
        {

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetInventoryForAsset");
            solnerenMSG.messageData.Add("assetid", assetId);

            return await RetrieveInventoryForAsset(solnerenMSG);

        }

        /// <summary>
        /// "inventory" is read with the indexer, so the reply must contain it. "bols",
        /// "compartments" and "priorCargoItems" are optional, and each falls back to an empty list
        /// when it is absent, null or empty. Any failure throws.
        /// </summary>
        private async Task<PretripInventoryDTO> RetrieveInventoryForAsset(solneRenMsg message)
        {

            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = message
            });

            // All four lists start empty and are replaced only by non-empty server data, so none
            // of them is null in the returned DTO.
            List<InventoryDTO> inventoryList = new List<InventoryDTO>();
            List<BolInventoryDTO> bolList = new List<BolInventoryDTO>();
            List<CompartmentInventoryDTO> compartmentList = new List<CompartmentInventoryDTO>();
            List<ProductDTO> itemList = new List<ProductDTO>();

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                JContainer inventory = returnMsg.d.messageData["inventory"] as JContainer;
                                // The null-conditional makes a null or non-container "inventory"
                                // value count as empty instead of throwing.
                                if (inventory?.Count > 0)
                                {
                                    inventoryList = JsonConvert.DeserializeObject<List<InventoryDTO>>(inventory.ToString());
                                }

                                if (returnMsg.d.messageData.TryGetValue("bols", out var boListData))
                                {
                                    var bolData = boListData as JContainer;
                                    if (bolData != null && bolData.Count > 0)
                                    {
                                        bolList = JsonConvert.DeserializeObject<List<BolInventoryDTO>>(bolData.ToString());
                                    }
                                }
                                if (returnMsg.d.messageData.TryGetValue("compartments", out var com))
                                {
                                    var comData = com as JContainer;
                                    if (comData != null && comData.Count > 0)
                                    {
                                        compartmentList = JsonConvert.DeserializeObject<List<CompartmentInventoryDTO>>(comData.ToString());
                                    }
                                }

                                if (returnMsg.d.messageData.TryGetValue("priorCargoItems", out var products))
                                {
                                    JContainer prodInventory = products as JContainer;
                                    if (prodInventory != null && prodInventory.Count > 0)
                                    {
                                        // products and prodInventory refer to the same object, so
                                        // either one yields the same JSON text.
                                        itemList = JsonConvert.DeserializeObject<List<ProductDTO>>(products.ToString());
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception(returnMsg.d.messageData["error"].ToString());
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return new PretripInventoryDTO() { Inventory = inventoryList, Compartments = compartmentList, BOLs = bolList, PriorCargoItems = itemList };
        }

        /// <summary>
        /// Posts inventory transactions through PostRequest and reduces the outcome to a bool. Any
        /// non-"OK" status, including the "ERR" replies PostRequest builds for HTTP, timeout and
        /// parse failures, ends as false with nothing logged here.
        /// </summary>
        public async Task<bool> PostInventoryTxns(IEnumerable<InventoryTxn> txns)
        {
            bool success = true;

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "PostInventoryTxns");
            solnerenMSG.messageData.Add("transactions", txns);

            // PostRequest is started before the try. Because it folds its own failures into an
            // "ERR" reply, the try mainly catches the exception thrown below for a non-"OK"
            // status.
            Task<JsonReturnMsg> postTask = PostRequest(solnerenMSG);

            try
            {
                await postTask;
                // The task has already completed at this point, so reading Result does not block.
                JsonReturnMsg returnMsg = postTask.Result;

                if (returnMsg.d.status != "OK")
                {
                    string errString = "";
                    foreach (var Err in returnMsg.d.messageData)
                    {
                        errString += Err.Value.ToString();
                    }

                    throw new Exception(errString);
                }
            }
            catch (Exception)
            {

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Ends the current trip on the server. It sends the trip from the local store, the
        /// remapped totalizers and an optional inventory snapshot. Local data is cleared only after
        /// an "OK" reply, so a failed call leaves it in place. The method returns true or throws;
        /// it never returns false.
        /// </summary>
        public async Task<bool> EndTrip(Dictionary<int, decimal> totalizers = null, FleetVehicleCompartmentBOLInventory inventory = null)
        {
            bool success = false;

            //Trip is optional for EndTrip call.  If no start trip was available when this is called (offline post-trip)
            //, the trip will be null
            var trip = _database.GetTrip();
            // The stored trip goes into the message as it is, and Json.NET writes a null trip as
            // JSON null.
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "EndTrip");
            solnerenMSG.messageData.Add("trip", trip);
            if (totalizers != null)
            {
                // Same totalizer remapping as in StartTrip. Key 250 goes out as 1, and an input
                // holding both keys throws before the post.
                Dictionary<int, decimal> Totes = new Dictionary<int, decimal>();
                foreach (var key in totalizers.Keys)
                {
                    int totalCode = key;
                    //if compartment 0 (reefer) is passed in as total1, server will assume it is fleet total and ignore parameter
                    //so, force it to list as total 1(this is what server expects)
                    if (totalCode == 250)
                    {
                        totalCode = 1;
                    }

                    Totes.Add(totalCode, totalizers[key]);
                }
                solnerenMSG.messageData.Add("totalizers", Totes);
            }
            if (inventory != null)
            {
                solnerenMSG.messageData.Add("inventory", inventory);
            }

            // Serialized before the try. The timeout is not translated here, so an expired
            // deadline reaches the caller as TaskCanceledException.
            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG
            });

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                // Clears compartments, BOLs, all trips and the synced inventory
                                // transactions, in that order. This runs only once the server has
                                // confirmed the end.
                                _database.ClearCompartments();
                                _database.ClearBols();
                                _database.DeleteAllTrips();
                                _database.DeleteSyncedInventoryTransactions();
                                success = true;
                            }
                            else
                            {
                                string errString = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    errString += Err.Value.ToString();
                                }

                                throw new Exception(errString);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return success;
        }

        /// <summary>
        /// Reverts a started trip on the server. On "OK" it deletes the local trips, compartments
        /// and BOLs, and then calls DeleteAllInventory where EndTrip calls
        /// DeleteSyncedInventoryTransactions. The method returns true or throws.
        /// </summary>
        public async Task<bool> UnstartTrip(Guid tripRefId)
        {
            bool success = false;

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "UnstartTrip");
            solnerenMSG.messageData.Add("tripRefId", tripRefId);
            // Local wall-clock time, not UTC.
            solnerenMSG.messageData.Add("eventDate", DateTime.Now);

            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG
            });

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                _database.DeleteAllTrips();
                                _database.ClearCompartments();
                                _database.ClearBols();
                                _database.DeleteAllInventory();
                                success = true;
                            }
                            else
                            {
                                string errString = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    errString += Err.Value.ToString();
                                }

                                throw new Exception(errString);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return success;
        }

        /// <summary>
        /// Returns null without contacting the server when no trip is stored locally. Otherwise it
        /// asks for the trip's ETAs by reference id and code. Non-"OK" replies, HTTP failures and
        /// timeouts all throw.
        /// </summary>
        public async Task<TripEtaUpdateDTO> GetEtaUpdates()
        {
            TripEtaUpdateDTO _etaUpdateDto = null;

            var _activeTrip = _database.GetTrip();

            if (_activeTrip != null)
            {
                solneRenMsg _solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetTripEtas");
                _solnerenMSG.messageData.Add("tripRefId", _activeTrip.TripRefId);
                _solnerenMSG.messageData.Add("tripCode", _activeTrip.TripCode);

                var _transportMsg = new TransportMessage() { msg = _solnerenMSG };
                try
                {
                    string json = JsonConvert.SerializeObject(_transportMsg);
                    using (var _tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage _response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, _tokenSource.Token)))
                        {
                            if (_response.IsSuccessStatusCode)
                            {
                                var _returnMsg = await DeserializeResponse(_response.Content);
                                if (_returnMsg.d.status == "OK")
                                {
                                    // The ETA data arrives under the "trip" key, the same key
                                    // GetTripUpdates reads.
                                    _etaUpdateDto = (TripEtaUpdateDTO)JsonConvert.DeserializeObject<TripEtaUpdateDTO>((_returnMsg.d.messageData["trip"] as JContainer).ToString());
                                }
                                else
                                {
                                    string errString = "";
                                    foreach (var Err in _returnMsg.d.messageData)
                                    {
                                        errString += Err.Value.ToString();
                                    }

                                    throw new Exception(errString);
                                }
                            }
                            else
                            {
                                throw new Exception(_response.ReasonPhrase);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return _etaUpdateDto;
        }

        /// <summary>
        /// Fetches a fresh copy of the stored trip. With no stored trip it returns null. On "OK" it
        /// returns the server copy, which is not written back to the database here, so the store
        /// keeps the old one.
        /// </summary>
        public async Task<Trip> GetTripUpdates()
        {
            var _activeTrip = _database.GetTrip();

            if (_activeTrip != null)
            {
                solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetTrip");
                solnerenMSG.messageData.Add("tripRefId", _activeTrip.TripRefId);
                solnerenMSG.messageData.Add("tripCode", _activeTrip.TripCode);

                TransportMessage wrappedMsg = new TransportMessage()
                {
                    msg = solnerenMSG
                };

                string json = JsonConvert.SerializeObject(wrappedMsg);

                try
                {
                    // 120 seconds, matching the phase 1 deadline of StartTrip. Expiry is converted
                    // to TimeoutException below.
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_LONGTIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var returnMsg = await DeserializeResponse(response.Content);
                                if (returnMsg.d.status == "OK")
                                {
                                    _activeTrip = JsonConvert.DeserializeObject<Trip>((returnMsg.d.messageData["trip"] as JContainer).ToString());

                                }
                                else
                                {
                                    string errString = "";
                                    foreach (var Err in returnMsg.d.messageData)
                                    {
                                        errString += Err.Value.ToString();
                                    }

                                    throw new Exception(errString);
                                }
                            }
                            else
                            {
                                throw new Exception(response.ReasonPhrase);
                            }
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    throw new System.TimeoutException("Get Trip Updates request timed out");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return _activeTrip;
        }

        /// <summary>
        /// Downloads all reference data in one call, with a 480-second deadline; only PostPhotos
        /// allows longer. The reply is returned without checking its status. Only a non-2xx status
        /// throws here, and a timeout reaches the caller as TaskCanceledException.
        /// </summary>
        public async Task<JsonReturnMsg> GetReferenceData()
        {
            JsonReturnMsg returnMsg = new JsonReturnMsg();
            solneRenMsg solnerenMSG = solneRenMsg.CreateReferenceMessage(_settings, "GetAllReferenceData");
            // Sets DeviceRefId from settings on the token that CreateReferenceMessage built.
            solnerenMSG.authToken.DeviceRefId = _settings.DeviceAssetRefId;
            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG

            });
            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(480)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // Returned as parsed even when its status is not "OK", so the caller
                            // must check it.
                            returnMsg = await DeserializeResponse(response.Content);
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnMsg;
        }

        /// <summary>
        /// Replays a queued message. MsgData holds a serialized envelope, and it is parsed before
        /// the try, so bad JSON in the queue entry throws to the caller. Every later failure is
        /// logged and returned as false.
        /// </summary>
        public async Task<bool> PostMessage(MessageQ message)
        {
            TransportMessage wrappedMsg = JsonConvert.DeserializeObject<TransportMessage>(message.MsgData);
            // Replaced on every send, so a message queued before a credential change goes out with
            // the current credentials.
            wrappedMsg.msg.authToken.UserName = _settings.UserName;
            wrappedMsg.msg.authToken.Password = _settings.Password;
            bool status = false;

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    string json = JsonConvert.SerializeObject(wrappedMsg);
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                // An error text containing "could not find opcode", in any case,
                                // is reported as success. For example, "Could not find opcode 'X'"
                                // sets status to true, although the error is still logged on the
                                // next line.
                                status =
                                    status || (error ?? "").ToLower().Contains("could not find opcode");
                                _instrumentation.Error("PostMessage - " + error, null);
                            }
                        }
                        else
                        {
                            // A non-2xx status is only logged, and status stays false.
                            _instrumentation.Error("PostMessage - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error("PostMessage - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Uploads a batch of photos in one message, with the longest per-request deadline in this
        /// class. It returns true only for an "OK" reply. All failures are logged under
        /// Msgs.PostPhoto and come back as false.
        /// </summary>
        public async Task<bool> PostPhotos(List<Photo> photos)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePhotoMessage(_settings, "UploadFileAttachments");
            solnerenMSG.messageData.Add("attachments", photos);

            TransportMessage wrappedMsg = new TransportMessage();
            wrappedMsg.msg = solnerenMSG;

            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                // 600 seconds, ten times _TIMEOUT.
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(600)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.PostPhoto + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.PostPhoto + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.PostPhoto + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Posts a load. The opcode comes from Msgs.PostLoad, and that same value prefixes the
        /// logged errors. It returns true on "OK" and false otherwise, without throwing for network
        /// or server errors.
        /// </summary>
        public async Task<bool> PostLoad(Load load)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.PostLoad);
            solnerenMSG.messageData.Add("load", load);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.PostLoad + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.PostLoad + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.PostLoad + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Posts an order. Unlike the plain post methods, non-"OK" and non-2xx replies are turned
        /// into exceptions, so every failure reaches one catch. That catch reports it with the
        /// company code, user name, trip code and order number, and the method returns false.
        /// </summary>
        public async Task<bool> PostOrder(Order order)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.PostOrder);
            solnerenMSG.messageData.Add("order", order);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                                // Success is logged with the order number and reference id, so
                                // each posting can be traced per order.
                                _instrumentation.Info($"Order '{order.OrderNo}' posted successfully", "MOBILE", order.RefId, nameof(Order));
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                throw new Exception(error);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is reported with these properties and the order reference and then
                // swallowed, so status stays false.
                var properties = new Dictionary<string, string> { { "companyCode", _settings.CompanyCode }, { "userName", _settings.UserName }, { "tripCode", _settings.TripCode }, { "orderNumber", order.OrderNo } };
                _instrumentation.ReportError(e, $"Error posting order '{order.OrderNo}'", properties, order.RefId, nameof(Order));
            }

            return status;
        }

        /// <summary>
        /// Confirms a posted order by its reference id. As in PostMessage, a server that does not
        /// know the opcode counts as confirmed. Other failures are reported with the same
        /// properties as PostOrder and return false.
        /// </summary>
        public async Task<bool> ConfirmPostOrder(Order order)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.ConfirmPostOrder);
            solnerenMSG.messageData.Add("orderRefId", order.RefId);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                                _instrumentation.Info($"Order '{order.OrderNo}' confirmed posted", "MOBILE", order.RefId, nameof(Order));
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                status =
                                    status || (error ?? "").ToLower().Contains("could not find opcode");
                                // Throwing here sends a real server error to the catch below for
                                // reporting. An unknown-opcode reply skips the throw and returns
                                // true.
                                if (!status)
                                    throw new Exception(error);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var properties = new Dictionary<string, string> { { "companyCode", _settings.CompanyCode }, { "userName", _settings.UserName }, { "tripCode", _settings.TripCode }, { "orderNumber", order.OrderNo } };
                // Same reporting as PostOrder, with a different message text.
                _instrumentation.ReportError(e, $"Error confirming posted order '{order.OrderNo}'", properties, order.RefId, nameof(Order));
            }

            return status;
        }

        /// <summary>
        /// Posts an activity using the message from Create3PLMessage instead of CreatePODMessage.
        /// It has the same true/false and logging contract as PostLoad.
        /// </summary>
        public async Task<bool> PostActivity(Activity activity)
        {
            solneRenMsg solnerenMSG = solneRenMsg.Create3PLMessage(_settings, Msgs.PostActivity);
            solnerenMSG.messageData.Add("activity", activity);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error("PostActivity - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error("PostActivity - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error("PostActivity - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Asks whether the stored trip changed on the server, sending its server and ETA versions,
        /// and returns (isChanged, fullChange). With no stored trip it returns (false, false)
        /// before any request.
        /// </summary>
        public async Task<Tuple<bool, bool>> CheckIfTripHasUpdates()
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.CheckTripHasUpdates);
            var _activeTrip = _database.GetTrip();
            if (_activeTrip == null)
                return new Tuple<bool, bool>(false, false);
            solnerenMSG.messageData.Add("tripRefId", _activeTrip.TripRefId);
            // GetValueOrDefault sends 0 for a null version, and the ETA version below does the
            // same.
            solnerenMSG.messageData.Add("serverVersion", _activeTrip.ServerVersion.GetValueOrDefault());
            solnerenMSG.messageData.Add("etaVersion", _activeTrip.EtaVersion.GetValueOrDefault());

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool isChanged = false;
            // Defaults to true, so a failed call returns (false, true). An "OK" reply without
            // "fullChange" also keeps true, even when isChanged is false.
            bool fullChange = true;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                // Convert.ToBoolean accepts a boxed bool or a "True"/"False"
                                // string. A missing "isChanged" entry throws and is logged by the
                                // outer catch.
                                isChanged = Convert.ToBoolean(returnMsg.d.messageData["isChanged"]);
                                // fullChange can only be true together with isChanged. A reply
                                // with isChanged false and fullChange true gives (false, false),
                                // while isChanged true and fullChange false gives (true, false).
                                if (returnMsg.d.messageData.ContainsKey("fullChange"))
                                    fullChange = isChanged && Convert.ToBoolean(returnMsg.d.messageData["fullChange"]);
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error("CheckIfTripHasUpdates - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error("CheckIfTripHasUpdates - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error("CheckIfTripHasUpdates - " + e.Message, null);
            }

            // Failures leave the defaults, (false, true).
            return new Tuple<bool, bool>(isChanged, fullChange);
        }

        /// <summary>
        /// Uploads newly created customer assets in one message. It returns true on "OK"; otherwise
        /// the error is logged under Msgs.UploadNewAssets and false is returned.
        /// </summary>
        public async Task<bool> AddNewCustomerAssets(IEnumerable<Asset> newAssets)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.UploadNewAssets);
            solnerenMSG.messageData.Add("assets", newAssets);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.UploadNewAssets + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.UploadNewAssets + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.UploadNewAssets + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Same pattern for asset readings, sent as one "readings" list and logged under
        /// Msgs.PostAssetReading.
        /// </summary>
        public async Task<bool> PostAssetReadings(IEnumerable<AssetReading> readings)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.PostAssetReading);
            solnerenMSG.messageData.Add("readings", readings);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.PostAssetReading + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.PostAssetReading + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.PostAssetReading + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Sends GPS events in one batch. It uses CreateMessage rather than CreatePODMessage,
        /// returns true on "OK", and otherwise logs and returns false.
        /// </summary>
        public async Task<bool> PostGpsEvents(IEnumerable<GpsEventLog> gpsEvents)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreateMessage(_settings, Msgs.BatchUploadGpsEvents);
            solnerenMSG.messageData.Add("eventList", gpsEvents);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.BatchUploadGpsEvents + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.BatchUploadGpsEvents + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.BatchUploadGpsEvents + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Tells the server that all stops on the trip are complete and includes an inventory
        /// snapshot. It returns true on "OK", and otherwise logs and returns false.
        /// </summary>
        public async Task<bool> NotifyMobileHubAllStopsAreComplete(Trip trip, InventorySnapshotDTO inventory)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.NotifyMobileHubAllStopsAreCompleted);
            // Only the trip's reference id is sent, not the whole trip.
            solnerenMSG.messageData.Add("tripRefId", trip.TripRefId);
            solnerenMSG.messageData.Add("inventory", inventory);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            var json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.NotifyMobileHubAllStopsAreCompleted + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.NotifyMobileHubAllStopsAreCompleted + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.NotifyMobileHubAllStopsAreCompleted + " - " + e.Message, null);
            }

            return status;
        }



        /// <summary>
        /// Searches customers by text and, when a usable position is given, by location. Offline,
        /// it throws NotSupportedException. Server and transport errors are logged and rethrown
        /// with throw, which keeps the original stack. A non-2xx status is not treated as an error
        /// and returns an empty list.
        /// </summary>
        public async Task<List<CustomerDTO>> SearchForCustomers(string filterText, Position pos = null)
        {
            if (await IsConnected(null))
            {
                solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.SearchCustomers);
                solnerenMSG.messageData.Add("searchText", filterText);
                // The position is left out both when pos is null and when the IsEmpty extension
                // reports it empty.
                if (pos != null && !pos.IsEmpty())
                    solnerenMSG.messageData.Add("position", new PositionDTO { Latitude = pos.Latitude, Longitude = pos.Longitude });
                List<CustomerDTO> customers = new List<CustomerDTO>();

                TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

                string error = "";

                string json = JsonConvert.SerializeObject(wrappedMsg);

                try
                {
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        // The absolute broker URL is passed instead of an empty relative URI. Both
                        // reach the same endpoint, because the shared client is rebuilt from
                        // _baseUrlString whenever the server setting changes.
                        using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                                if (returnMsg.d.status == "OK")
                                {
                                    // A missing "customers" key throws, while a null value keeps
                                    // the empty list.
                                    var dCustomers = returnMsg.d.messageData["customers"] as JContainer;
                                    if (dCustomers != null)
                                        customers = JsonConvert.DeserializeObject<List<CustomerDTO>>(dCustomers.ToString());
                                }
                                else
                                {
                                    // The prefix is followed directly by the concatenated values,
                                    // for example "API Error:Not found".
                                    error = "API Error:";
                                    foreach (var Err in returnMsg.d.messageData)
                                    {
                                        error += Err.Value.ToString();
                                    }

                                    throw new Exception(error);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _instrumentation.Error(Msgs.SearchCustomers + " - " + e.Message, null);
                    throw;
                }

                return customers;
            }
            else
            {
                throw new NotSupportedException(AppResources.solneRenAPI_CannotSearchCustomers);
            }
        }

        /// <summary>
        /// Searches orders near the given position. Offline, it throws NotSupportedException.
        /// Otherwise it behaves like SearchForCustomers, with the results read from "orders".
        /// </summary>
        public async Task<List<OrderDTO>> SearchForOrders(Position pos = null)
        {
            if (await IsConnected(null))
            {
                solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.SearchOrders);
                if (!pos.IsEmpty())
                    solnerenMSG.messageData.Add("position", new PositionDTO { Latitude = pos.Latitude, Longitude = pos.Longitude });
                List<OrderDTO> orders = new List<OrderDTO>();

                TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

                string error = "";

                string json = JsonConvert.SerializeObject(wrappedMsg);

                try
                {
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                                if (returnMsg.d.status == "OK")
                                {
                                    var dOrders = returnMsg.d.messageData["orders"] as JContainer;
                                    if (dOrders != null)
                                        orders = JsonConvert.DeserializeObject<List<OrderDTO>>(dOrders.ToString());
                                }
                                else
                                {
                                    error = "API Error:";
                                    foreach (var Err in returnMsg.d.messageData)
                                    {
                                        error += Err.Value.ToString();
                                    }

                                    throw new Exception(error);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _instrumentation.Error(Msgs.SearchOrders + " - " + e.Message, null);
                    throw;
                }

                return orders;
            }
            else
            {
                throw new NotSupportedException(AppResources.solneRenAPI_CannotSearchOrders);
            }
        }

        /// <summary>
        /// Claims an order for a trip. It returns true on "OK" and throws for every failure,
        /// including a timeout, which arrives as TaskCanceledException.
        /// </summary>
        public async Task<bool> ClaimOrderForTrip(Guid tripRefId, Guid orderRefId)
        {
            bool success = false;

            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "ClaimOrderForTrip");
            solnerenMSG.messageData.Add("tripRefId", tripRefId);
            solnerenMSG.messageData.Add("orderRefId", orderRefId);

            string json = JsonConvert.SerializeObject(new TransportMessage()
            {
                msg = solnerenMSG
            });

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                success = true;
                            }
                            else
                            {
                                string errString = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    errString += Err.Value.ToString();
                                }

                                throw new Exception(errString);
                            }
                        }
                        else
                        {
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return success;
        }

        /// <summary>
        /// Searches products for a customer by text. Offline, it throws; the results come from
        /// "items", and a non-2xx status returns an empty list.
        /// </summary>
        public async Task<List<ProductDTO>> SearchForProducts(Guid customerRefId, string filterText)
        {
            if (await IsConnected(null))
            {
                solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.SearchItems);
                solnerenMSG.messageData.Add("searchText", filterText);
                solnerenMSG.messageData.Add("customerRefId", customerRefId);
                List<ProductDTO> items = new List<ProductDTO>();

                TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

                string error = "";

                string json = JsonConvert.SerializeObject(wrappedMsg);

                try
                {
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                                if (returnMsg.d.status == "OK")
                                {
                                    var dItems = returnMsg.d.messageData["items"] as JContainer;
                                    if (dItems != null)
                                        items = JsonConvert.DeserializeObject<List<ProductDTO>>(dItems.ToString());
                                }
                                else
                                {
                                    error = "API Error:";
                                    foreach (var Err in returnMsg.d.messageData)
                                    {
                                        error += Err.Value.ToString();
                                    }

                                    throw new Exception(error);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _instrumentation.Error(Msgs.SearchItems + " - " + e.Message, null);
                    throw;
                }

                return items;
            }
            else
            {
                throw new NotSupportedException(AppResources.solneRenAPI_CannotSearchProducts);
            }
        }

        /// <summary>
        /// Asks the server to create a new order for a customer. The copyLast, isCod and
        /// downloadAssets flags go out as "copy", "cod" and "download". It returns the order with
        /// its assets, items and contacts. Offline, it throws NotSupportedException, and a non-2xx
        /// status returns null.
        /// </summary>
        public async Task<Tuple<Order, List<Asset>, List<Item>, List<CustomerContact>>> CreateNewOrder(Guid customerRefId, bool copyLast = false, bool isCod = false, bool downloadAssets = true)
        {
            var isConnected = await IsConnected(null);
            Tuple<Order, List<Asset>, List<Item>, List<CustomerContact>> ret = null;
            if (isConnected)
            {
                solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.CreateOrder);
                solnerenMSG.messageData.Add("customerRefId", customerRefId);
                solnerenMSG.messageData.Add("copy", copyLast);
                solnerenMSG.messageData.Add("cod", isCod);
                solnerenMSG.messageData.Add("download", downloadAssets);

                Order _order = new Order();
                List<Asset> _assets = new List<Asset>();
                List<Item> _items = new List<Item>();
                List<CustomerContact> _contacts = new List<CustomerContact>();

                TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

                string error = "";

                string json = JsonConvert.SerializeObject(wrappedMsg);

                try
                {
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);

                                if (returnMsg.d.status == "OK")
                                {
                                    // The "order" entry is required. A missing key throws
                                    // KeyNotFoundException, and a null or scalar value throws
                                    // FormatException; both are logged and rethrown.
                                    var dOrder = returnMsg.d.messageData["order"] as JContainer;
                                    if (dOrder != null)
                                        _order = JsonConvert.DeserializeObject<Order>(dOrder.ToString());
                                    else
                                        throw new FormatException("Order segment is invalid");
                                    // Assets, items and contacts are optional, and each stays an
                                    // empty list when absent or not a JSON container.
                                    if (returnMsg.d.messageData.ContainsKey("assets"))
                                    {
                                        var dAssets = returnMsg.d.messageData["assets"] as JContainer;
                                        if (dAssets != null)
                                            _assets = JsonConvert.DeserializeObject<List<Asset>>(dAssets.ToString());
                                    }
                                    if (returnMsg.d.messageData.ContainsKey("items"))
                                    {
                                        var dItems = returnMsg.d.messageData["items"] as JContainer;
                                        if (dItems != null)
                                            _items = JsonConvert.DeserializeObject<List<Item>>(dItems.ToString());
                                    }
                                    if (returnMsg.d.messageData.ContainsKey("contacts"))
                                    {
                                        var dContacts = returnMsg.d.messageData["contacts"] as JContainer;
                                        if (dContacts != null)
                                            _contacts = JsonConvert.DeserializeObject<List<CustomerContact>>(dContacts.ToString());
                                    }

                                    // The tuple is built only on "OK". Every other outcome either
                                    // throws or leaves ret null.
                                    ret = new Tuple<Order, List<Asset>, List<Item>, List<CustomerContact>>(_order, _assets, _items, _contacts);
                                }
                                else
                                {
                                    error = "API Error:";
                                    foreach (var Err in returnMsg.d.messageData)
                                    {
                                        error += Err.Value.ToString();
                                    }

                                    throw new Exception(error);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _instrumentation.Error(Msgs.CreateOrder + " - " + e.Message, null);
                    throw;
                }

                return ret;
            }
            else
            {
                throw new NotSupportedException(AppResources.solneRenAPI_CannotCreateOrder);
            }
        }

        /// <summary>
        /// Checks a reset PIN for this device. "usage" defaults to "reset". It returns true only
        /// for "OK"; failures are logged and return false.
        /// </summary>
        public async Task<bool> CheckIfResetPINIsValid(string pin, string usage = "reset", string username = null, string password = null)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreateAppHelpersMessage(_settings, Msgs.CheckResetPinValidity);
            // ?? keeps the values CreateAppHelpersMessage put on the token when no override is
            // passed.
            solnerenMSG.authToken.UserName = username ?? solnerenMSG.authToken.UserName;
            solnerenMSG.authToken.Password = password ?? solnerenMSG.authToken.Password;
            solnerenMSG.messageData.Add("resetcode", pin);
            // The device id comes from the DeviceInfoId setting, not from an argument.
            solnerenMSG.messageData.Add("deviceID", _settings.DeviceInfoId);
            solnerenMSG.messageData.Add("usage", usage);

            var wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            bool status = false;

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                status = true;
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.CheckResetPinValidity + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.CheckResetPinValidity + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.CheckResetPinValidity + " - " + e.Message, null);
            }

            return status;
        }

        /// <summary>
        /// Reads the terms-of-service version for a company. A temporary client aimed at
        /// ".../SyncMobileSuiteJSON.asmx/GetTermsOfServiceVersion" is handed to PostRequest, so the
        /// post goes to that method URL. Any reply without a "version" entry makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public async Task<string> GetTermsOfServiceVersion(string companyCode)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreateMessage(_settings, "GetTermsOfServiceVersion");
            solnerenMSG.authToken.CompanyCode = companyCode;
            var baseUrl = BuildSyncServiceUrlString(_settings.ServerURL) + "/GetTermsOfServiceVersion";
            // This client is built with _TIMEOUT rather than the 600 used for the shared client.
            // The using disposes it when the call finishes.
            using (var tosClient = CreateHttpClient(baseUrl, _TIMEOUT))
            {
                var returnMsg = await PostRequest(solnerenMSG, tosClient);
                return returnMsg.d.messageData["version"].ToString();
            }
        }

        /// <summary>
        /// Same as the version call, but reads the "tos" entry from the GetTermsOfService method
        /// URL.
        /// </summary>
        public async Task<string> GetTermsOfService(string companyCode)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreateMessage(_settings, "GetTermsOfService");
            solnerenMSG.authToken.CompanyCode = companyCode;
            var baseUrl = BuildSyncServiceUrlString(_settings.ServerURL) + "/GetTermsOfService";
            using (var tosClient = CreateHttpClient(baseUrl, _TIMEOUT))
            {
                var returnMsg = await PostRequest(solnerenMSG, tosClient);
                return returnMsg.d.messageData["tos"].ToString();
            }

        }

        /// <summary>
        /// Lists vehicle codes planned for a date. Errors are logged and rethrown, and a non-2xx
        /// status returns an empty list. The DateTime is added as it is, so Json.NET writes it in
        /// its default ISO 8601 form.
        /// </summary>
        public async Task<List<string>> GetPlannedVehiclesForDate(DateTime plannedDate)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, "GetPlannedVehiclesForDate");
            solnerenMSG.messageData.Add("plannedDate", plannedDate);

            List<string> vehicles = new List<string>();

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                var dVehicles = returnMsg.d.messageData["vehicles"] as JContainer;
                                if (dVehicles != null)
                                    vehicles = JsonConvert.DeserializeObject<List<string>>(dVehicles.ToString());
                            }
                            else
                            {
                                error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                throw new Exception(error);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error("GetPlannedVehiclesForDate - " + e.Message, null);
                throw;
            }

            return vehicles;
        }

        /// <summary>
        /// Checks whether a scanned barcode belongs to a stale asset for an account. On "OK" it
        /// returns the "assetStatus" text with the asset or null. Every failure is logged and
        /// returns ("error", null).
        /// </summary>
        public async Task<Tuple<string, Asset>> CheckIfAssetIsStale(string barcode, string accountNumber, string parentAccountNumber)
        {
            var solnerenMSG = solneRenMsg.CreateAssetTrackingMessage(_settings, Msgs.CheckIfAssetIsStale);
            solnerenMSG.messageData.Add("barcode", barcode);
            solnerenMSG.messageData.Add("accountNumber", accountNumber);
            solnerenMSG.messageData.Add("parentAccountNumber", parentAccountNumber);

            var json = JsonConvert.SerializeObject(new TransportMessage { msg = solnerenMSG });

            try
            {
                // Only 3 seconds, so a slow server leads to ("error", null) quickly.
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(string.Empty, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                Asset stale = null;
                                // "assetStatus" is required. If it is absent, the throw lands in
                                // the general catch, giving ("error", null).
                                if (!returnMsg.d.messageData.TryGetValue("assetStatus", out var status))
                                    throw new InvalidOperationException("missing 'assetStatus' return data");
                                _ = status.ToString(); //eat the return value.  We don't need it, only the existence
                                // "asset" is optional. A missing entry or a non-container value
                                // leaves the asset null.
                                if (returnMsg.d.messageData.TryGetValue("asset", out var val))
                                {
                                    if (val is JContainer jAsset)
                                        stale = (Asset)JsonConvert.DeserializeObject<Asset>(jAsset.ToString());
                                }

                                // The status text is returned whatever it holds; this method does
                                // not interpret it.
                                return new Tuple<string, Asset>(status.ToString(), stale);
                            }
                            else
                            {
                                string error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                _instrumentation.Error(Msgs.CheckIfAssetIsStale + " - " + error, null);
                            }
                        }
                        else
                        {
                            _instrumentation.Error(Msgs.CheckIfAssetIsStale + " - " + response.ReasonPhrase, null);
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                // An expired deadline normally arrives as TaskCanceledException in the next catch.
                // Both cases are logged at info level, not as errors.
                _instrumentation.Info("Request timeout checking staleness of barcode");
            }
            catch (TaskCanceledException)
            {
                _instrumentation.Info("Request cancelled checking staleness of barcode");
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.CheckIfAssetIsStale, e);
            }

            // Shared fallback for every failure above, including non-"OK" replies and non-2xx
            // statuses.
            return new Tuple<string, Asset>("error", null);
        }

        /// <summary>
        /// Fetches pending truck-to-truck transfers for an inventory location, together with the
        /// products they reference. Both "transfers" and "products" must be present in the reply,
        /// and null values leave the empty default lists. Errors are logged and rethrown, and a
        /// non-2xx status returns two empty lists.
        /// </summary>
        public async Task<Tuple<List<InvTxnDTO>, List<ProductDTO>>> GetUnpostedTruckToTruckTransfers(Guid truckInventoryLocationRefId)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.GetPendingTransfers);
            solnerenMSG.messageData.Add("inventorylocation", truckInventoryLocationRefId);

            List<InvTxnDTO> txns = new List<InvTxnDTO>();
            List<ProductDTO> products = new List<ProductDTO>();

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";
            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                // The indexer throws KeyNotFoundException when "transfers" is
                                // missing, and the catch logs and rethrows it.
                                JContainer jTxns = returnMsg.d.messageData["transfers"] as JContainer;

                                if (jTxns != null)
                                {
                                    txns = JsonConvert.DeserializeObject<List<InvTxnDTO>>(jTxns.ToString());
                                }

                                JContainer jProds = returnMsg.d.messageData["products"] as JContainer;
                                if (jProds != null)
                                    products = JsonConvert.DeserializeObject<List<ProductDTO>>(jProds.ToString());
                            }
                            else
                            {
                                error = "";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                throw new Exception(error);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.GetPendingTransfers, e);
                throw;
            }

            return new Tuple<List<InvTxnDTO>, List<ProductDTO>>(txns, products);
        }

        /// <summary>
        /// Reads the current mobile version string from the web API base chosen by
        /// BuildRaptorApiString. A 200 reply returns the body decoded as UTF-8. Any other status or
        /// error is logged and thrown.
        /// </summary>
        public async Task<string> GetCurrentVersion()
        {

            HttpClient client = new HttpClient();
            // The version endpoint sits under the web API base, not the broker URL the other calls
            // use.
            var _baseUrl = BuildRaptorApiString();
            string versionProviderUrl = _baseUrl + "/WebApi/reference/getcurrentmobileversion";
            // The reachability probe gets 1 second. If the host is unreachable, an empty string is
            // returned below without throwing.
            var reachable = await CrossConnectivity.Current.IsRemoteReachable(new Uri(versionProviderUrl), TimeSpan.FromSeconds(1));
            if (reachable)
            {
                try
                {
                    using (CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                    {
                        var response = await client.GetAsync(versionProviderUrl, tokenSource.Token);

                        // Only 200 counts. Other 2xx codes, such as 204, throw with the response
                        // description.
                        if (response.StatusCode.Equals(System.Net.HttpStatusCode.OK))
                        {
                            var encoding = System.Text.Encoding.UTF8;
                            // The raw body bytes are decoded as UTF-8 and returned unchanged,
                            // including any quotes or whitespace.
                            var version = encoding.GetString(await response.Content.ReadAsByteArrayAsync());
                            _instrumentation.Verbose("Got current version: " + version);
                            return version.ToString();
                        }
                        throw new Exception(response.ToString());
                    }
                }
                catch (Exception e)
                {
                    _instrumentation.Error("Can't get version, version checker encountered exception " + e.Message);
                    throw e;
                }
            }

            // An empty string is returned only when the probe reports the host unreachable.
            return String.Empty;
        }

        /// <summary>
        /// Gets the last odometer reading for a vehicle. It returns the number on "OK". Every
        /// failure is logged and returns null, and a non-2xx status also falls through to null.
        /// </summary>
        public async Task<double?> GetLastOdometerReading(Guid vehicleRefId)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.GetLastOdometer);
            solnerenMSG.messageData.Add("vehicleRefId", vehicleRefId);

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                if (!returnMsg.d.messageData.TryGetValue("odometer", out var val))
                                    throw new InvalidOperationException("missing 'odometer' return data");
                                // The value is parsed from its text in the current culture. A
                                // boxed double such as 12345.6 formats and parses back in the same
                                // culture, while a non-numeric value throws and ends as null.
                                if (!double.TryParse(val.ToString(), out var oMeter))
                                    throw new InvalidCastException("'odometer' is not a number.");
                                // Returned from inside the try, so the null below is reached only
                                // through failures.
                                return oMeter;
                            }

                            error = "";
                            foreach (var Err in returnMsg.d.messageData)
                            {
                                error += Err.Value.ToString();
                            }

                            throw new Exception(error);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.GetLastOdometer, e);
            }

            return null;
        }

        /// <summary>
        /// Gets the last totalizer readings for a vehicle. It returns the parsed list on "OK".
        /// Every failure, including a missing or malformed "totalizers" value, is logged and
        /// returns an empty list.
        /// </summary>
        public async Task<List<TotalizerDTO>> GetLastTotalizerReadings(Guid vehicleRefId)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.GetLastTotalizers);
            solnerenMSG.messageData.Add("vehicleRefId", vehicleRefId);

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                if (!returnMsg.d.messageData.TryGetValue("totalizers", out var val))
                                    throw new InvalidOperationException("missing 'totalizers' return data");
                                try
                                {
                                    return JsonConvert.DeserializeObject<List<TotalizerDTO>>(val.ToString());
                                }
                                catch
                                {
                                    // Any deserialization error is replaced by a FormatException,
                                    // which the outer catch logs.
                                    throw new FormatException("the returned value is not in the correct format");
                                }
                            }

                            error = "";
                            foreach (var Err in returnMsg.d.messageData)
                            {
                                error += Err.Value.ToString();
                            }

                            throw new Exception(error);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.GetLastTotalizers, e);
            }

            return new List<TotalizerDTO>();
        }

        /// <summary>
        /// Requests tax lines for an order with a 5-second deadline. Errors, including an expired
        /// deadline, are logged and rethrown, and a non-2xx status returns null.
        /// </summary>
        public async Task<List<TaxResponseDTO>> GetOrderTaxes(TaxRequestDTO taxRequest)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.GetOrderPricing);
            solnerenMSG.messageData.Add("request", taxRequest);

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                if (!returnMsg.d.messageData.TryGetValue("response", out var val))
                                    throw new InvalidOperationException("missing 'response' return data");
                                try
                                {
                                    return JsonConvert.DeserializeObject<List<TaxResponseDTO>>(val.ToString());
                                }
                                catch
                                {
                                    // The exception text includes the raw reply value, so the
                                    // unparseable data appears in the log.
                                    throw new InvalidCastException($"Could not deserialize tax response: {val}");
                                }
                            }

                            error = "";
                            foreach (var Err in returnMsg.d.messageData)
                            {
                                error += Err.Value.ToString();
                            }

                            throw new Exception(error);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.GetOrderPricing, e);
                throw e;
            }

            // Reached only when the status is not 2xx.
            return null;
        }

        /// <summary>
        /// Same request shape and 5-second deadline as GetOrderTaxes, with the reply parsed as
        /// order detail lines.
        /// </summary>
        public async Task<List<OrderDetail>> GetOrderCharges(TaxRequestDTO taxRequest)
        {
            solneRenMsg solnerenMSG = solneRenMsg.CreatePODMessage(_settings, Msgs.GetOrderCharges);
            solnerenMSG.messageData.Add("request", taxRequest);

            TransportMessage wrappedMsg = new TransportMessage() { msg = solnerenMSG };

            string error = "";

            string json = JsonConvert.SerializeObject(wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);
                            if (returnMsg.d.status == "OK")
                            {
                                if (!returnMsg.d.messageData.TryGetValue("response", out var val))
                                    throw new InvalidOperationException("missing 'response' return data");
                                try
                                {
                                    return JsonConvert.DeserializeObject<List<OrderDetail>>(val.ToString());
                                }
                                catch
                                {
                                    throw new InvalidCastException($"Could not deserialize charges response: {val}");
                                }
                            }

                            error = "";
                            foreach (var Err in returnMsg.d.messageData)
                            {
                                error += Err.Value.ToString();
                            }

                            throw new Exception(error);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.GetOrderCharges, e);
                throw e;
            }

            return null;
        }
        /// <summary>
        /// Searches points of interest. Offline, it throws NotSupportedException. Other errors are
        /// logged and rethrown. A non-2xx status or a null "response" entry returns null.
        /// </summary>
        public async Task<PointOfInterestSearchResultDTO> SearchPointsOfInterest(PointOfInterestSearchDTO poiSearch)
        {
            if (!(await IsConnected(null)))
            {
                throw new NotSupportedException(AppResources.solneRenAPI_CannotSearchPOIs);
            }

            // Uses CreateReferenceMessage, the same factory as GetReferenceData.
            solneRenMsg solnerenMSG = solneRenMsg.CreateReferenceMessage(_settings, Msgs.SearchPointsOfInterest);
            solnerenMSG.messageData.Add("request", poiSearch);

            PointOfInterestSearchResultDTO _returnValue = null;
            string error = "";

            TransportMessage _wrappedMsg = new TransportMessage() { msg = solnerenMSG };
            string json = JsonConvert.SerializeObject(_wrappedMsg);

            try
            {
                using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent _content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, _content, tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg returnMsg = await DeserializeResponse(response.Content);

                            if (returnMsg.d.status == "OK")
                            {
                                var dResponse = returnMsg.d.messageData["response"] as JContainer;
                                if (dResponse != null)
                                    _returnValue =
                                        (PointOfInterestSearchResultDTO)JsonConvert.DeserializeObject<PointOfInterestSearchResultDTO>(
                                            dResponse
                                                .ToString());
                            }
                            else
                            {
                                error = "API Error:";
                                foreach (var Err in returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                throw new Exception(error);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error(Msgs.SearchPointsOfInterest + " - " + e.Message, null);
                throw;
            }

            return _returnValue;
        }


        /// <summary>
        /// Downloads all mobile forms. It returns null, not an empty list, when the status is
        /// non-2xx or "forms" is null. Server errors are logged and rethrown.
        /// </summary>
        public async Task<List<MobileForm>> GetMobileForms()
        {
            var _solnerenMsg = solneRenMsg.CreateMobileFormsMessage(_settings, "GetAllForms");
            List<MobileForm> ret = null;

            var _transportMsg = new TransportMessage() { msg = _solnerenMsg };

            string error = "";
            string json = JsonConvert.SerializeObject(_transportMsg);

            try
            {
                using (var _tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_TIMEOUT)))
                {
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await Task.Run(async () => await Client.PostAsync(_baseUrlString, content, _tokenSource.Token)))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            JsonReturnMsg _returnMsg = await DeserializeResponse(response.Content);
                            if (_returnMsg.d.status == "OK")
                            {
                                // A missing "forms" key throws and is rethrown by the catch below.
                                var dForms = _returnMsg.d.messageData["forms"] as JContainer;
                                if (dForms != null)
                                    ret = JsonConvert.DeserializeObject<List<MobileForm>>(dForms.ToString());
                            }
                            else
                            {
                                error = "API Error:";
                                foreach (var Err in _returnMsg.d.messageData)
                                {
                                    error += Err.Value.ToString();
                                }

                                throw new Exception(error);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _instrumentation.Error("GetAllForms - " + e.Message, null);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Disposes only the client currently cached in _client.
        /// </summary>
        public void Dispose()
        {
            _client?.Dispose();
        }
    }
}
