/*
 * Moves delivery data between the device's local database and the server. The Post methods read
 * the rows the local store reports as unsynced and send them through the API client. They mark or
 * delete each row locally once the server accepts it, so anything that failed is picked up again
 * on a later call. The Get methods pull trip changes, reference tables, mobile forms and
 * truck-to-truck transfers, reload the matching local tables and publish Prism events so
 * subscribers can react. Several methods combine per-item results with &=, so one failure makes
 * the call return false while the remaining items are still attempted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Components;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Xamarin.Essentials;

namespace obbeRa.Services
{
    /// <summary>
    /// This class manages the work required to sync data between the mobile device and server
    /// </summary>
    public class SyncWorker : ISyncWorker
    {
        /// <summary>
        /// API client used for every server call; the methods that check connectivity ask it
        /// through IsConnected.
        /// </summary>
        private readonly ISolneRenAPI _api;
        /// <summary>
        /// Local store that supplies the unsynced rows and records each row's outcome; every sync
        /// method both reads it and writes back to it.
        /// </summary>
        private readonly IDeliveryDb _database;
        private readonly IFileManager _fileManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Supplies the user, company and server values attached to error reports. It also receives
        /// settings derived from reference data and holds the trip-update acknowledgement flag.
        /// </summary>
        private readonly IAppSettings appSettings;
        private readonly IInstrumentation instrumentation;
        private readonly IPODHelpers podHelpers;

        /// <summary>
        /// All dependencies are stored as given, with no null checks, so a missing dependency only
        /// surfaces when a method that uses it runs.
        /// </summary>
        public SyncWorker(ISolneRenAPI api, IDeliveryDb db, IFileManager fm, IEventAggregator eventAggregator, IAppSettings appSettings, IInstrumentation instrumentation, IPODHelpers podHelpers)
        {
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.appSettings = appSettings;
            this.eventAggregator = eventAggregator;
            this._api = api;
            this._database = db;
            this._fileManager = fm;
        }

        /// <summary>
        /// Post all messages to the server
        /// </summary>
        /// <returns>true if all posts were sent succesfully</returns>
        public Task<bool> PostMessages()
        {
            // The work runs on a thread-pool task, so the synchronous database calls inside do not
            // block the caller's thread.
            return Task.Run(
                async () =>
                {
                    var messages = _database.GetMessageQtoProcess();
                    // Starts true, so an empty queue reports success.
                    var status = true;

                    foreach (var msg in messages)
                    {
                        bool result;
                        // A payload carrying the ISO form of DateTime's default value is never
                        // sent. It is treated as a successful post, so it leaves the queue by the
                        // same branches as a real success.
                        if (msg.MsgData.Contains("0001-01-01T00:00:00Z")) //this is due to a bug in the DateTime C# library
                        {
                            result = true; // Just remove this msg from the queue and move on
                        }
                        else
                        {
                            // Each message is posted on its own and awaited before the next one,
                            // so queued messages reach the server in the order the queue returns
                            // them.
                            result = await _api.PostMessage(msg);
                        }

                        if (result)
                        {
                            // PostForm messages are kept and flagged IsPosted instead of being
                            // deleted, so the local row survives a successful post.
                            if (msg.MsgType == Msgs.PostForm)
                            {
                                // We have to keep the form row hanging around until it's posted successfully
                                msg.IsPosted = true;
                                _database.SaveMessageQ(msg);
                            }
                            else
                            {
                                // if post was succesful, delete it from our local cache
                                _database.DeleteMessageQ(msg);
                            }
                        }
                        else
                        {
                            // if not successful, keep it in our cache and flag it with an attempt
                            msg.Attempts += 1;
                            // The failed message stays queued with a higher Attempts count. For
                            // example, a message that has failed twice before is saved with
                            // Attempts 3 and is tried again on the next call.
                            _database.SaveMessageQ(msg);
                        }

                        // Example: results true, false, true give true, then false, then false, so
                        // the call returns false while the first and third messages were still
                        // handled.
                        status &= result;
                    }

                    return status;
                }
            );
        }

        /// <summary>
        /// Posts orders to the server and posts the assets on those orders
        /// </summary>
        /// <returns>True if all orders posted correclty, false otherwise</returns>
        public Task<bool> PostOrders()
        {
            return Task.Run(
                async () =>
                {
                    // ret collects the outcome of every step, and status holds only the most
                    // recent API result, which decides whether local rows are updated.
                    var ret = true;
                    var status = true;
                    // The trip is used only to tag log entries; when there is none, Guid.Empty is
                    // logged instead.
                    var trip = _database.GetTrip();

                    // New or changed customer assets are posted before any orders. A failed asset
                    // post lowers ret but does not stop the order loop.
                    var newAssets = _database.GetTable<Asset>(a => a.IsNew);
                    if (newAssets.Any())
                    {
                        instrumentation.Info($"Posting { newAssets.Count() } new or updated assets", "MOBILE", trip?.TripRefId ?? Guid.Empty, "Trip");

                        // All new assets go in one request, so the IsNew flags are cleared for all
                        // of them or for none.
                        status = await _api.AddNewCustomerAssets(newAssets.ToList());
                        ret &= status;
                        
                        if (status)
                        {
                            foreach(var asset in newAssets)
                            {
                                // Clearing IsNew and saving takes the asset out of the next call's
                                // filter, so it is not posted again.
                                asset.IsNew = false;
                                _database.SaveAsset(asset);
                            }
                        }
                    }

                    var orders = _database.GetOrdersToSync();
                    if (orders.Any())
                    {
                        var orderNos = orders.Select(o => o.OrderNo);
                        // Logs the order numbers found before posting, so the later confirmation
                        // line can be compared against them.
                        instrumentation.Info($"Found { orders.Count } un-synced orders ({ string.Join(',', orderNos) }) to post", "MOBILE", trip?.TripRefId ?? Guid.Empty, "Trip");
                        
                        var postedOrderNumbers = new List<string>();
                        foreach (var order in orders)
                        {
                            instrumentation.Info($"Posting order {order.OrderNo}", "MOBILE", order.OrderRefId, "Order");
                            
                            // Each order needs two successful calls, PostOrder and then
                            // ConfirmPostOrder. Confirmation is skipped when the first call fails.
                            status = await _api.PostOrder(order);
                            ret &= status;

                            if (status)
                            {
                                status = await _api.ConfirmPostOrder(order);
                                ret &= status;

                                if (status) // don't mark it posted unless we know it was fully successful
                                {
                                    // An order is marked posted only after both calls succeed. An
                                    // order that fails either call stays unsynced and is retried
                                    // by the next PostOrders call.
                                    _database.MarkOrderPosted(order);
                                    postedOrderNumbers.Add(order.OrderNo);

                                    instrumentation.Info($"Finished posting order {order.OrderNo}", "MOBILE", order.OrderRefId, "Order");
                                }
                            }
                        }
                        // Summary count, for example 2/3 when one of three orders failed either
                        // step, followed by the order numbers that made it.
                        instrumentation.Info($"Confirmed posted {postedOrderNumbers.Count}/{orders.Count} un-synced orders ({string.Join(',', postedOrderNumbers)})", "MOBILE", trip?.TripRefId ?? Guid.Empty, "Trip");
                    }

                    // False when the asset post or any order's post or confirmation failed.
                    return ret;
                }
            );
        }

        /// <summary>
        /// Post Loads To Server
        /// </summary>
        public Task<bool> PostLoads() {

            return Task.Run(
                async () =>
                {
                    var ret = true;
                    // Loads are posted one at a time, and a failure does not stop the remaining
                    // loads.
                    var loads = _database.GetLoadsToSync();

                    foreach (var load in loads)
                    {
                        var result = await _api.PostLoad(load);
                        ret &= result;

                        if (result)
                        {
                            // only update the sync flag in the DB if the response from the server shows that it processed successfully
                            load.IsSynced = true;
                            // Only the IsSynced change is persisted here; SaveLoad's out value is
                            // discarded.
                            _database.SaveLoad(load, out _);
                        }
                    }

                    return ret;
                }
            );

        }

        /// <summary>
        /// Post activities to the server
        /// </summary>
        /// <returns>True if all posts were successful</returns>
        public async Task<bool> PostActivities()
        {
            var status = true;
            var ret = true;
            var actioniter = _database.GetActivitiesToSync();

            foreach (var act in actioniter)
            {
                status = await _api.PostActivity(act);
                // status decides whether this activity is marked, and ret remembers whether any
                // activity failed.
                ret &= status;

                if (status)
                {
                    // Marking happens per activity, so successful ones are not resent even when a
                    // later one fails.
                    _database.MarkActivityPosted(act);
                }
            }
            return ret;
        }

        /// <summary>
        /// Posts all asset readings to the service
        /// </summary>
        /// <returns>True if posting was successful</returns>
        public Task<bool> PostAssetReadings()
        {
            return Task.Run(
                async () =>
                {
                    var readings = _database.GetAssetReadingsToSync();
                    // Passes every unsynced reading, for all assets, to the shared batch poster
                    // below.
                    return await PostAssetReadings(readings);
                }
            );
        }

        /// <summary>
        /// Posts fleet readings to the service
        /// </summary>
        /// <returns>True if posting was successful</returns>
        public Task<bool> PostFleetAssetReadings()
        {
            return Task.Run(
                async () =>
                {
                    // Only readings for the trip's active asset are sent here; readings for other
                    // assets are left for PostAssetReadings.
                    var trip = _database.GetTrip();

                    var assetRefId = trip?.ActiveTripAssetRefId;
                    // Without a trip or an active asset there is nothing to send, and the call
                    // reports success.
                    if (assetRefId.HasValue)
                    {
                        var readings = _database.GetAssetReadingsToSync()
                            .Where(r => r.AssetRefId == assetRefId.Value);

                        return await PostAssetReadings(readings);
                    }
                    return true;
                }
            );
        }

        /// <summary>
        /// Sends all given readings in one request and returns true when there were none. The
        /// readings are copied to a list once, so the same objects are posted and then flagged.
        /// </summary>
        private async Task<bool> PostAssetReadings(IEnumerable<AssetReading> readings)
        {
            var status = true;
            var ret = true;
            if (readings.Any())
            {
                var readingsList = readings.ToList();

                status = await _api.PostAssetReadings(readingsList);
                ret &= status;

                if (status)
                {
                    // Flags are set on the posted objects themselves and written back together
                    // with one BulkUpdate call.
                    readingsList.ForEach(r => r.IsSynced = true);
                    _database.BulkUpdate(readingsList, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// Posts all GPS Events to service for Unit Maintenance and Anomaly Detection
        /// </summary>
        /// <returns>True if posting was successful</returns>
        public Task<bool> PostGpsEvents()
        {
            return Task.Run(
                async () =>
                {
                    var status = true;
                    var ret = true;

                    // GPS events are sent in batches of at most 100 unsynced rows. For example,
                    // 250 pending events go out as 100, 100 and 50.
                    var gpsEvents = _database
                        .GetTable<GpsEventLog>(gps => !gps.IsSynced)
                        .Take(100);

                    while (gpsEvents.Any())
                    {
                        var gpsEventsList = gpsEvents.ToList();

                        status = await _api.PostGpsEvents(gpsEventsList);
                        ret &= status;

                        // The first failed batch ends the loop. That batch and all later events
                        // stay unsynced and the call returns false.
                        if (!status) break;

                        gpsEventsList.ForEach(e => e.IsSynced = true);
                        // Each batch is flagged before the next query, so the query at the end of
                        // the loop skips it and finds the next 100.
                        _database.BulkUpdate(gpsEventsList, true);

                        // set up for next loop iteration
                        gpsEvents = _database
                            .GetTable<GpsEventLog>(gps => !gps.IsSynced)
                            .Take(100);
                    }

                    return ret;
                }
            );
        }

        /// <summary>
        /// Sends every unsynced inventory transaction in a single request and marks all of them
        /// synced when it succeeds. Any exception is reported with user, company and server
        /// details, and the call then returns false.
        /// </summary>
        public Task<bool> PostInventoryTransactions()
        {
            return Task.Run(
                async () =>
                {
                    var ret = true;

                    try
                    {
                        var txns = _database.GetUnsyncedInventoryTxns();
                        if (txns.Any())
                        {
                            instrumentation.Verbose($"Attempting to post {txns.Count} inventory txns...", "MOBILE");
                            // ret takes the API result directly, so an empty list of transactions
                            // leaves it true.
                            ret = await _api.PostInventoryTxns(txns);

                            if (ret) _database.MarkedTransactionsSynced(txns);
                        }
                    }
                    catch (Exception e)
                    {
                        var additionalProperties = new Dictionary<string, string>
                            {
                                { "userName", appSettings.UserName},
                                { "companyCode", appSettings.CompanyCode},
                                { "serverUrl", appSettings.ServerURL}
                            };

                        instrumentation.ReportError(e, $"PostInventoryTransactions - {e.Message}", additionalProperties);
                        ret = false;
                    }

                    return ret;
                }
            );
        }

        /// <summary>
        /// Uploads unsynced photos one at a time, querying for the next one after each success,
        /// until none remain or a post fails. Any exception is reported with user, company and
        /// server details and makes the call return false.
        /// </summary>
        public Task<bool> PostPhotos()
        {
            return Task.Run(
                async () =>
                {
                    var ret = true;

                    try
                    {
                        // Take(1) limits each request to a single photo.
                        var photosToSync = _database.GetUnsyncedPhotos().Take(1);
                        while (photosToSync.Any())
                        {
                            instrumentation.Verbose($"Attempting to post {photosToSync.Count()} photos...", "MOBILE");

                            foreach (var p in photosToSync)
                            {
                                try
                                {
                                    // File bytes are read from disk and base64-encoded only when
                                    // the record has no data yet.
                                    if (p.FileData == null)
                                        p.FileData = Convert.ToBase64String(_fileManager.GetFileData(p.FilePath));
                                }
                                catch
                                {
                                    // When the file cannot be read, the photo is sent with the
                                    // base64 form of an empty byte array instead of failing the
                                    // whole sync.
                                    p.FileData = Convert.ToBase64String(Array.Empty<byte>());
                                }
                            }

                            ret = await _api.PostPhotos(photosToSync.Where(p => p.FileData != null).ToList());
                            if (!ret) {
                                instrumentation.Error("A problem occurred attempting to Post Photos", null, "MOBILE");
                                // A rejected post ends the loop and leaves that photo and any
                                // later photos unsynced.
                                break;
                            }

                            // Photos are marked by FileRefId, so the next query at the end of the
                            // loop returns the following photo.
                            _database.MarkSyncedPhotos(photosToSync.Select(p => p.FileRefId).ToList());

                            photosToSync = _database.GetUnsyncedPhotos().Take(1);
                        }
                    }
                    catch (Exception e)
                    {
                        var additionalProperties = new Dictionary<string, string>
                            {
                                { "userName", appSettings.UserName},
                                { "companyCode", appSettings.CompanyCode},
                                { "serverUrl", appSettings.ServerURL}
                            };

                        instrumentation.ReportError(e, $"PostPhotos - {e.Message}", additionalProperties);
                        ret = false;
                    }

                    return ret;
                }
            );
        }

        /// <summary>
        /// Gets trip updates from the server
        /// </summary>
        public Task GetTripUpdates()
        {
            return Task.Run(
                async () =>
                {
                    // The server answers two questions: whether there is anything to apply, and
                    // whether it is a full trip or only ETA changes. This call is outside the try
                    // below, so an exception from it faults the returned task.
                    var (shouldUpdate, isWholeTrip) = await _api.CheckIfTripHasUpdates();

                    // Nothing new and the last update already acknowledged: nothing to do.
                    if (!shouldUpdate && appSettings.TripUpdateAcknowledged) return;
                    // Nothing new but the previous update is still unacknowledged: the event is
                    // published again without touching local data.
                    if (!shouldUpdate && !appSettings.TripUpdateAcknowledged)
                    {
                        eventAggregator.GetEvent<TripUpdatedEvent>().Publish(TripUpdateSource.FromServer);
                        return;
                    }

                    try
                    {
                        // The whole-trip path replaces the local trip with the server's copy.
                        if (shouldUpdate && isWholeTrip)
                        {
                            var tripFromServer = await _api.GetTripUpdates();

                            // A missing trip is turned into an exception so it reaches the catch
                            // below and is logged.
                            if (tripFromServer == null)
                                throw new System.NullReferenceException("Trip not found");

                            // The previous version defaults to 0 when there is no local trip. For
                            // example, with local version 3 and server version 5 the audit text
                            // reads "updated from version 3 to version 5".
                            var prevTripVersion = _database.GetTrip()?.ServerVersion ?? 0;
                            _database.CreateAuditRecord($"Trip '{tripFromServer.TripCode}' updated from version {prevTripVersion} to version {tripFromServer.ServerVersion}", 
                                "MOBILE_TRIP_UPDATE", 
                                Audit.LogLevel.Info,
                                tripFromServer.TripRefId,
                                nameof(Trip));

                            // The downloaded trip is saved with LastStopComplete false, whatever
                            // value it arrived with.
                            tripFromServer.LastStopComplete = false;
                            // Stops and their orders are written before the trip row itself is
                            // saved.
                            _database.UpdateTripStops(tripFromServer); // update the TripStops and their Orders
                            _database.SaveTrip(tripFromServer);  // save the newly updated Trip

                            // The acknowledgement flag is cleared before publishing, so a later
                            // call with no new changes takes the republish branch until the flag
                            // is set true again.
                            appSettings.TripUpdateAcknowledged = false;
                            eventAggregator.GetEvent<TripUpdatedEvent>().Publish(TripUpdateSource.FromServer);
                        }
                        else if (shouldUpdate && !isWholeTrip) // not isWholeTrip means we just want the ETA updates for an existing open trip
                        {
                            var tripEtaUpdates = await _api.GetEtaUpdates();

                            if (tripEtaUpdates == null)
                                throw new System.NullReferenceException("Trip Updates not found");

                            // The ETA path signals only when the local update reports success;
                            // otherwise nothing is published.
                            var itWorked = _database.UpdateTripEtas(tripEtaUpdates);
                            if (itWorked)
                            {
                                appSettings.TripUpdateAcknowledged = false;
                                eventAggregator.GetEvent<TripUpdatedEvent>().Publish(TripUpdateSource.FromServer);
                            }
                            return;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Every failure inside the try ends up here and is logged, and the
                        // returned task still completes normally.
                        instrumentation.Error("No Trip Available on server: " + ex.Message, ex);
                    }
                }
            );
        }

        /// <summary>
        /// When connected and the local store says the all-stops-complete notice is due, builds a
        /// post-trip inventory snapshot and sends it with the trip to the server.
        /// </summary>
        public Task NotifyLastOrderOnTripIsComplete()
        {
            return Task.Run(
                async () =>
                {
                    // Without a connection the method returns at once, and the notice is attempted
                    // on a later call.
                    if (!await _api.IsConnected()) return;

                    if (_database.ShouldSendNotificationThatAllTripStopsAreComplete())
                    {
                        var trip = _database.GetTrip();
                        var stats = podHelpers.BuildInventorySnapshot("POSTTRIP", trip.TripRefId);
                        // The local flag is set only when the server accepts the notice, so a
                        // rejected notice is sent again next time.
                        if (await _api.NotifyMobileHubAllStopsAreComplete(trip, stats)) 
                            _database.SetLastStopComplete(true);
                    }
                }
            );
        }

        /// <summary>
        /// Gets the latest depots and prefences data from the server
        /// </summary>
        /// <returns>Task</returns>
        public Task GetReferenceData()
        {
            // Reference data and mobile forms are loaded in two independent blocks, so a failure
            // in the first does not prevent the forms from being fetched.
            return Task.Run(
                async () =>
                {
                    using (var stopwatch = new StopwatchTest("GetReferenceData"))
                    {
                        try
                        {
                            // A null response or a missing container in it throws here and is
                            // handled by the outer catch for this block.
                            var referenceData = await _api.GetReferenceData();

                            // Each section is optional and is reloaded only when its key is
                            // present.
                            if (referenceData.d.messageData.ContainsKey("FuelVendors"))
                            {
                                try
                                {
                                    // Each section is turned back into JSON text and deserialized
                                    // into typed rows. A value that is not a JContainer makes the
                                    // as-cast yield null, so ToString throws and the inner catch
                                    // reports that section.
                                    var vendors = JsonConvert.DeserializeObject<List<FuelVendor>>((referenceData.d.messageData["FuelVendors"] as JContainer).ToString());
                                    this._database.Reload(vendors);
                                }
                                catch (Exception ex)
                                {
                                    // Each inner catch rethrows with the section's label, so the
                                    // outer catch stops all later sections. Sections already
                                    // reloaded keep their new data; for example, a bad Lookups
                                    // section leaves Sites, Tags and the rest unreloaded.
                                    throw new Exception("Error reloading Suppliers: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Preferences"))
                            {
                                try
                                {
                                    var prefs = JsonConvert.DeserializeObject<List<Preference>>((referenceData.d.messageData["Preferences"] as JContainer).ToString());
                                    _database.Reload(prefs);

                                    // These reads come after the Preferences reload, so they see
                                    // the new server values and fall back to the given defaults
                                    // when a key is absent.
                                    var gpsInterval = _database.GetPreferenceValue<int>(AppConstants.g_GPS_LISTENER_INTERVAL_PREFERENCE_KEY, AppConstants.g_GPS_LISTENER_INTERVAL_DEFAULT_VALUE);
                                    appSettings.GpsListenerInterval = gpsInterval;

                                    var logLevel = _database.GetPreferenceValue<string>(AppConstants.g_MOBILE_LOG_LEVEL_PREFERENCE_KEY, Log.LogLevel.Info.ToString());
                                    appSettings.LogLevel = logLevel;

                                    var subgroupColors = _database.GetPreferenceValue<string>(AppConstants.g_ITEM_SUBGROUP_COLOR_MAP_PREFERENCE_KEY, "");
                                    // The colour maps are stored in Xamarin.Essentials Preferences
                                    // under fixed keys rather than in appSettings.
                                    Preferences.Set("item_subgroup_color_map", subgroupColors);

                                    var orderTypeColors = _database.GetPreferenceValue<string>(AppConstants.g_ORDER_TYPE_COLOR_MAP_PREFERENCE_KEY, "");
                                    Preferences.Set("order_type_color_map", orderTypeColors);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Preferences: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Lookups"))
                            {
                                try
                                {
                                    var look = JsonConvert.DeserializeObject<List<Lookup>>((referenceData.d.messageData["Lookups"] as JContainer).ToString());
                                    _database.Reload(look);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Lookups: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Sites"))
                            {
                                try
                                {
                                    var depts = JsonConvert.DeserializeObject<List<Site>>((referenceData.d.messageData["Sites"] as JContainer).ToString());
                                    _database.Reload(depts);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Depots: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Tags"))
                            {
                                try
                                {
                                    var tags = JsonConvert.DeserializeObject<List<Tag>>((referenceData.d.messageData["Tags"] as JContainer).ToString());
                                    _database.Reload(tags);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Tags: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Terminals"))
                            {
                                try
                                {
                                    var terms = JsonConvert.DeserializeObject<List<Terminal>>((referenceData.d.messageData["Terminals"] as JContainer).ToString());
                                    _database.Reload(terms);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Terminals: " + ex.Message);
                                }
                            }

                            // this is a list of trucks, depots, terminals, buildings, vaults, etc
                            if (referenceData.d.messageData.ContainsKey("InventoryLocations"))
                            {
                                try
                                {
                                    var locs = JsonConvert.DeserializeObject<List<InventoryLocation>>((referenceData.d.messageData["InventoryLocations"] as JContainer).ToString());
                                    _database.Reload(locs);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading InventoryLocations: " + ex.Message);
                                }
                            }


                            if (referenceData.d.messageData.ContainsKey("Orgs"))
                            {
                                try
                                {
                                    var orgs = JsonConvert.DeserializeObject<List<Organization>>((referenceData.d.messageData["Orgs"] as JContainer).ToString());
                                    _database.Reload(orgs);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Orgs: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.ContainsKey("Items"))
                            {
                                try
                                {
                                    var items = JsonConvert.DeserializeObject<List<Item>>((referenceData.d.messageData["Items"] as JContainer).ToString());
                                    _database.Reload(items);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Products: " + ex.Message);
                                }
                            }

                            // The sections from here on use TryGetValue, which checks the key and
                            // fetches its value in one call.
                            if (referenceData.d.messageData.TryGetValue("OrgAssets", out var orgAssets))
                            {
                                try {
                                    var assetType = JsonConvert.DeserializeObject<List<OrgAsset>>((orgAssets as JContainer).ToString());
                                    _database.Reload(assetType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Org Assets: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.TryGetValue("ProductCompatibilityMatrix", out var prodCompatMatrix))
                            {
                                try
                                {
                                    var assetType = JsonConvert.DeserializeObject<List<ProductCompatibilityMatrix>>((prodCompatMatrix as JContainer).ToString());
                                    _database.Reload(assetType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Product Compatibility Matrix: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.TryGetValue("ProductBlendingMatrix", out var prodBlendingMatrix))
                            {
                                try
                                {
                                    var assetType = JsonConvert.DeserializeObject<List<ProductBlendingMatrix>>((prodBlendingMatrix as JContainer).ToString());
                                    _database.Reload(assetType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Product Blending Matrix: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.TryGetValue("DepotTerminals", out var defaultDeliveryAffiliates))
                            {
                                try
                                {
                                    var assetType = JsonConvert.DeserializeObject<List<DepotTerminal>>((defaultDeliveryAffiliates as JContainer).ToString());
                                    _database.Reload(assetType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Depot/Terminal list: " + ex.Message);
                                }
                            }

                            if (referenceData.d.messageData.TryGetValue("TerminalSuppliers", out var defaultPickupAffiliates))
                            {
                                try
                                {
                                    var assetType = JsonConvert.DeserializeObject<List<TerminalSupplier>>((defaultPickupAffiliates as JContainer).ToString());
                                    _database.Reload(assetType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error reloading Terminal/Supplier list: " + ex.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from any reference section are reported with user, company
                            // and server details and are not rethrown, so the method continues to
                            // the forms block.
                            var additionalProperties = new Dictionary<string, string>
                            {
                                { "userName", appSettings.UserName},
                                { "companyCode", appSettings.CompanyCode},
                                { "serverUrl", appSettings.ServerURL}
                            };

                            instrumentation.ReportError(ex, $"Error retrieving reference data: {ex.Message}", additionalProperties);
                        }
                    }

                    using (var stopwatch1 = new StopwatchTest("GetMobileForms"))
                    {
                        try
                        {
                            // All mobile forms are fetched and reloaded in one step. A failure is
                            // reported but does not fault the returned task.
                            var forms = await _api.GetMobileForms();
                            _database.Reload(forms);
                        }
                        catch (Exception ex)
                        {
                            var additionalProperties = new Dictionary<string, string>
                            {
                                { "userName", appSettings.UserName},
                                { "companyCode", appSettings.CompanyCode},
                                { "serverUrl", appSettings.ServerURL}
                            };

                            instrumentation.ReportError(ex, $"Error retrieving mobile forms: {ex.Message}", additionalProperties);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Retrieve any unposted truck to truck transfers that were posted on another device, or in the WebUI
        /// </summary>
        /// <returns>True  - there were transactions downloaded<br/>False - there were not any transactions downloaded</returns>
        public Task<bool> GetTruckToTruckTransfers()
        {
            // Returns false when there is no trip or no inventory location linked to the trip's
            // active asset. Otherwise it returns true once the transfers have been handled,
            // whether or not any new ones arrived.
            return Task.Run(
                async () =>
                {
                    var trip = _database.GetTrip();
                    if (trip == null) return false;

                    var activeAssetRefId = trip.ActiveTripAssetRefId;
                    // The active asset's inventory location identifies which truck's transfers to
                    // request.
                    var inventoryLocationRefId = _database.GetInventoryLocationRefIdForAssociatedObject(activeAssetRefId);

                    if (!inventoryLocationRefId.HasValue) return false;
                    (List<InvTxnDTO> unpostedTransactions, List<ProductDTO> products) = await _api.GetUnpostedTruckToTruckTransfers(inventoryLocationRefId.Value);

                    var tran2Add = new List<InventoryTxn>();

                    foreach (var ut in unpostedTransactions)
                    {
                        // Transfers already present locally, matched by InventoryTxnRefID, are
                        // skipped, so running this again does not apply the same transfer twice.
                        if (_database.GetTable<InventoryTxn>().Any(t => t.InventoryTxnRefID == ut.InventoryTxnRefID)) continue;

                        // The server DTO is copied field by field into a local InventoryTxn.
                        var txn = new InventoryTxn
                        {
                            InventoryTxnRefID = ut.InventoryTxnRefID,
                            ItemRefID = ut.itemrefid,
                            Qty = ut.qty,
                            Comment = ut.comment,
                            ReferenceNumber = ut.referenceno,
                            FromLocRefID = ut.fromlocrefid,
                            ToLocRefID = ut.tolocrefid,
                            TransDateTime = ut.transdatetime,
                            TransType = ut.transtype,
                            TransUserRefID = ut.transuserrefid
                        };
                        tran2Add.Add(txn);
                    }

                    // Products from the response are saved whether or not any new transactions
                    // were found.
                    foreach (var p in products)
                    {
                        _database.SaveItem(p);
                    }


                    if (tran2Add.Any())
                    {
                        _database.ProcessInventoryTransactions(tran2Add, true); // don't record the update to the local truck
                        var processedRefIds = tran2Add.Select(t => t.InventoryTxnRefID).ToList();
                        // The event carries only the server DTOs that were applied. For example,
                        // if the server returns A and B and A already exists locally, only B's DTO
                        // is published.
                        eventAggregator.GetEvent<Models.Events.InventoryUpdatedEvent>().Publish(unpostedTransactions.Where(t => processedRefIds.Contains(t.InventoryTxnRefID)).ToList());
                    }
                    return true;
                }
            );
        }
    }
}
