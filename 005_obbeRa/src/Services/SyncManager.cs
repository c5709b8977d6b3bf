/*
 * Synchronizes a local delivery database with a remote API. Start runs a background loop on the
 * thread pool that repeatedly runs full sync passes, waiting 180 seconds before each pass once a
 * previous sync time is recorded. StartManualSync and StartUploadSync run a full pass or an
 * upload-only pass on demand, once no other pass is running. All passes share the static State: a
 * pass only begins from Waiting, and finally blocks reset State to Waiting. Order open and close
 * events set and clear _skip, which cuts most steps out of a pass while an order is open. Each
 * step logs its own failure and folds it into a boolean result instead of aborting the pass.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Events;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Prism.Events;

namespace obbeRa.Services
{
    public class SyncManager : ISyncManager
    {
        /// <summary>
        /// Static, so every SyncManager instance reads and writes the same state through the State
        /// property.
        /// </summary>
        private static SyncState _syncState;

        private readonly ISyncWorker _worker;
        private readonly IDeliveryDb _database;
        private readonly IAppSettings _settings;
        private readonly IInstrumentation _instruments;
        /// <summary>
        /// Keeps the background loop running; Stop clears it, and the loop exits the next time it
        /// checks the flag.
        /// </summary>
        private bool _syncing;
        private readonly ISolneRenAPI _api;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// While true, PerformSyncAsync and SyncPostableItems skip every step except posting
        /// messages; steps already past their check still finish.
        /// </summary>
        private bool _skip;
        private ManualResetEvent _pauseEvent;

        private readonly IEventAggregator eventAggregator;
        private readonly IAuthentication authentication;

        public SyncManager(
            ISyncWorker worker,
            IDeliveryDb database,
            IAppSettings settings,
            ISolneRenAPI api,
            IUserDialogs userDialogs,
            IInstrumentation instrumentation,
            IEventAggregator eventAggregator,
            IAuthentication authentication)
        {
            this.authentication = authentication;
            this.eventAggregator = eventAggregator;
            _settings = settings;
            _database = database;
            _worker = worker;
            _api = api;
            _userDialogs = userDialogs;
            _instruments = instrumentation;
            _pauseEvent = new ManualResetEvent(false);

            // An opened order sets _skip and a closed order clears it, so sync work is reduced
            // while an order is in progress.
            this.eventAggregator.GetEvent<OrderOpenedEvent>().Subscribe(OrderStartedMessageHandler);
            this.eventAggregator.GetEvent<OrderClosedEvent>().Subscribe(OrderCompletedMessageHandler);
        }

        private void OrderStartedMessageHandler(Order obj)
        {
            _skip = true;
        }

        private void OrderCompletedMessageHandler(Order obj)
        {
            _skip = false;
        }

        /// <summary>
        /// Puts State in Waiting before the loop starts, because the loop only runs a pass when it
        /// finds State in Waiting.
        /// </summary>
        public Task Start()
        {
            State = SyncState.Waiting;
            _syncing = true;
            _skip = false;

            // The catch only sees exceptions thrown while scheduling the work; failures inside the
            // background loop end up in the returned Task instead.
            try
            {
                return Task.Run(() =>
                {
                    return StartBackgroundSync();
                });
            }
            catch (Exception ex)
            {
                _instruments.Error($"An error occurred in the sync process: {ex.Message}");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Disabled makes manual and upload syncs return false at once; a pass already running is
        /// not interrupted.
        /// </summary>
        public void Stop()
        {
            State = SyncState.Disabled;
            _syncing = false;
            _skip = false;
        }

        /// <summary>
        /// Returns false without syncing when State is Disabled; otherwise the result is
        /// PerformSyncAsync's combined success flag.
        /// </summary>
        public Task<bool> StartManualSync(bool forceRefDataSync = false)
        {
            return Task.Run(async () =>
            {
                if (State == SyncState.Disabled)
                {
                    _instruments.Info("Manual Sync cancelled because sync is disabled");
                    return false;
                }

                // Clearing _skip makes this pass run every step, even while an order is open.
                _skip = false;

                // Polls every 100 ms until the running pass's finally block puts State back to
                // Waiting.
                while (State == SyncState.Syncing)
                {
                    await Task.Delay(100);
                }

                return await PerformSyncAsync(forceRefDataSync);
            });
        }

        /// <summary>
        /// Same gating as StartManualSync, but it only posts outgoing items and does not pull data
        /// from the server.
        /// </summary>
        public Task<bool> StartUploadSync()
        {
            return Task.Run(async () =>
            {
                if (State == SyncState.Disabled)
                {
                    _instruments.Info("Upload Sync cancelled because sync is disabled");
                    return false;
                }

                _skip = false;

                while (State == SyncState.Syncing)
                {
                    await Task.Delay(100);
                }

                return await PerformPostableSyncAsync();
            });
        }

        public SyncState State
        {
            get { return _syncState; }
            private set { _syncState = value; }
        }

        /// <summary>
        /// Each iteration waits out any running pass, then runs a pass when State is Waiting. The
        /// loop keeps going until Stop clears _syncing.
        /// </summary>
        protected async Task<bool> StartBackgroundSync()
        {
            while (_syncing)
            {
                while (State == SyncState.Syncing)
                {
                    await Task.Delay(100);
                }

                if (State == SyncState.Waiting)
                {
                    // The LastSync comparison means a sync time has been recorded. Example: at
                    // first launch the setting may be at or before the cutoff, so the first pass
                    // runs immediately. After a successful login pass, LastSync is set to the
                    // current time, so later iterations wait 180 seconds first.
                    if (_settings.LastSync.CompareTo(new DateTime(2000, 1, 1)) > 0)
                    {
                        eventAggregator.GetEvent<SyncCompleteEvent>().Publish();
                        // Wait() blocks this thread-pool thread for the full delay, so a Stop
                        // during that time only takes effect after it ends.
                        Task.Delay(TimeSpan.FromSeconds(180)).Wait();
                    }

                    eventAggregator.GetEvent<SyncStartedEvent>().Publish();
                    await PerformSyncAsync();
                }

                // Puts State back to Waiting so the next iteration runs another pass, unless Stop
                // has cleared _syncing.
                if (_syncing && State != SyncState.Syncing)
                {
                    State = SyncState.Waiting;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs only the posting steps, with the same connectivity and State gating as
        /// PerformSyncAsync.
        /// </summary>
        protected async Task<bool> PerformPostableSyncAsync()
        {
            bool ret = true;

            try
            {
                if (await _api.IsConnected() && State == SyncState.Waiting)
                {
                    State = SyncState.Syncing;

                    try
                    {
                        // The non-short-circuit & still awaits SyncPostableItems even when ret is
                        // already false. With &&, the call would be skipped.
                        ret = ret & await SyncPostableItems();
                    }
                    finally
                    {
                        State = SyncState.Waiting;
                    }
                }
                else
                {
                    // This branch is taken when the API is unreachable or when State is not
                    // Waiting; in both cases the result is false.
                    _instruments.Verbose("Network not available...");
                    _userDialogs.Toast(AppResources.SyncManager_NoNetworkConnection);
                    ret = false;
                }
            }
            finally
            {
                // Listeners receive SyncCompleteEvent after every attempt, including ones that did
                // nothing.
                eventAggregator.GetEvent<SyncCompleteEvent>().Publish();
            }
            return ret;
        }

        /// <summary>
        /// Order of a pass: login check, truck-to-truck transfers, posting, trip updates,
        /// last-order notification, then reference data. Every step except posting is skipped while
        /// _skip is set. A failed step makes the result false, and later steps still run.
        /// </summary>
        protected async Task<bool> PerformSyncAsync(bool forceReferenceDataSync = false)
        {
            bool ret = true;

            try
            {
                if (await _api.IsConnected() && State == SyncState.Waiting)
                {
                    State = SyncState.Syncing;

                    try
                    {
                        // CheckLogin returns a tuple: Item1 is success and Item2 is a status text.
                        // Only a text ending in 403 triggers the authentication-failed event. Any
                        // other failure leaves ret true and syncs nothing.
                        var loginStatus = await authentication.CheckLogin(_settings.UserName, _settings.Password, _settings.CompanyCode, true);
                        if (loginStatus.Item1)
                        {
                            if (!_skip)
                            {
                                try
                                {
                                    await _worker.GetTruckToTruckTransfers();
                                    _instruments.Verbose("GetTruckToTruckTransfers() successful...");
                                }
                                catch (Exception ex)
                                {
                                    ret = false;
                                    _instruments.Error("Error getting truck to truck transfers", ex);
                                }
                            }

                            // Posting runs even while _skip is set, but SyncPostableItems then
                            // posts only messages.
                            ret = ret & await SyncPostableItems();

                            if (!_skip)
                            {
                                try
                                {
                                    await _worker.GetTripUpdates();
                                    _instruments.Verbose("GetTripUpdates() successful...");
                                }
                                catch (Exception ex)
                                {
                                    ret = false;
                                    _instruments.Error("Error getting trip updates", ex);
                                }
                            }

                            if (!_skip)
                            {
                                try
                                {
                                    await _worker.NotifyLastOrderOnTripIsComplete();
                                }
                                catch (Exception ex)
                                {
                                    ret = false;
                                    _instruments.Error("Error notifying MobileHub all stops on trip are complete", ex);
                                }
                            }

                            if (!_skip)
                            {
                                try
                                {
                                    _instruments.Verbose("Updating reference data...");
                                    await RefreshReferenceData(forceReferenceDataSync);
                                }
                                catch (Exception ex)
                                {
                                    ret = false;
                                    _instruments.Error("Error getting all reference data", ex);
                                }
                            }

                            State = SyncState.Waiting;
                            // LastSync is updated whenever login succeeds, even when some steps
                            // failed, so the background loop still delays its next pass.
                            _settings.LastSync = DateTime.UtcNow;
                        }
                        else if (loginStatus.Item2.EndsWith("403", StringComparison.OrdinalIgnoreCase))
                        {
                            // Subscribers are told that stored credentials were rejected.
                            eventAggregator.GetEvent<SyncAuthenticationFailedEvent>().Publish();
                        }
                    }
                    finally
                    {
                        // Resets State even if CheckLogin throws, so waiting callers and the
                        // background loop are not blocked.
                        State = SyncState.Waiting;
                    }
                }
                else
                {
                    _instruments.Verbose("Network not available...");
                    _userDialogs.Toast(AppResources.SyncManager_NoNetworkConnection);
                    ret = false;
                }

                // Runs after every attempt, online or not, so the trip-complete toast can appear
                // on each pass once all orders are done.
                if (_database.GetTrip() != null && _database.AllOrdersOnTripAreComplete())
                {
                    _userDialogs.Toast(AppResources.SyncManager_TripCompleteToastText);
                }
                return ret;
            }
            finally
            {
                eventAggregator.GetEvent<SyncCompleteEvent>().Publish();
            }
        }

        /// <summary>
        /// Returns without changes when no trip matches tripId.
        /// </summary>
        public async Task ReloadDeliveryDBWithTripMetadata(Guid tripId, string driver, Guid? actualTrailerRefId, Guid? actualTruckRefId, double? mileageStart, DateTime startTime, string notes, bool startedOnline)
        {
            var trip = await _database.GetTripByRefIdAsync(tripId);
            if (trip == null)
            {
                return;
            }
            // A null truck or mileage keeps the stored value. The trailer is always overwritten,
            // so a null clears it.
            trip.VehicleRefId = actualTruckRefId ?? trip.VehicleRefId;
            trip.TrailerRefId = actualTrailerRefId;
            trip.PretripOdometer = mileageStart ?? trip.PretripOdometer;
            trip.StartTime = startTime;
            trip.PreTripNotes = notes;
            // ChangeStamp is set to UTC now on every save.
            trip.ChangeStamp = DateTime.UtcNow;
            _database.SaveTrip(trip);
            _instruments.Info($"Trip {trip.TripCode ?? tripId.ToString()} set up by {driver} ({(startedOnline ? "online" : "offline")})");
        }

        /// <summary>
        /// Fetches reference data when the last fetch is more than 12 hours old, or when forced.
        /// Example: a fetch 13 hours ago triggers a new one; a fetch 6 hours ago is skipped unless
        /// forceReferenceDataSync is true.
        /// </summary>
        public async Task RefreshReferenceData(bool forceReferenceDataSync)
        {
            var rds = _database.GetSetting("lastrefdatasync");
            DateTime lastRefDataSync;

            // A missing timestamp is treated as one day old, which is past the 12-hour limit, so
            // the first call always fetches.
            if (string.IsNullOrEmpty(rds))
            {
                rds = DateTime.Now.AddDays(-1).ToString("O");
            }

            // An unparsable stored value is also treated as one day old, so it triggers a fetch.
            if (!DateTime.TryParse(rds, out lastRefDataSync))
            {
                lastRefDataSync = DateTime.Now.AddDays(-1);
            }

            // The stored time comes from local DateTime.Now in round-trip "O" format, while
            // LastSync uses UTC.
            if (lastRefDataSync < DateTime.Now.AddHours(-12) | forceReferenceDataSync)
            {
                await _worker.GetReferenceData();
                // The timestamp is only saved after GetReferenceData returns. If the fetch throws,
                // the exception reaches the caller and the next pass tries again.
                _database.SaveSetting("lastrefdatasync", DateTime.Now.ToString("O"));
            }
            else
            {
                _instruments.Verbose("Skipping refdata...already have it in last 12 hours");
            }
        }

        /// <summary>
        /// Posts in a fixed order: messages, GPS events, photos, fleet asset readings, inventory
        /// transactions, activities, loads, orders, asset readings. _skip is checked before each
        /// step after messages, so opening an order mid-pass stops the remaining posts. A worker
        /// returning false also makes the result false.
        /// </summary>
        protected async Task<bool> SyncPostableItems()
        {
            bool ret = true;

            try
            {
                _instruments.Verbose("Posting Messages...");
                ret = ret & await _worker.PostMessages();
            }
            catch (Exception ex)
            {
                // An exception from the message, GPS or photo step is only logged and leaves ret
                // unchanged. From fleet asset readings onward, an exception also sets ret to
                // false.
                _instruments.Error("Error Posting Messages", ex);
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting GPS Events...");
                    ret = ret & await _worker.PostGpsEvents();
                }
                catch (Exception ex)
                {
                    _instruments.Error("Error Posting GPS Events", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting photos...");
                    ret = ret & await _worker.PostPhotos();
                }
                catch (Exception ex)
                {
                    _instruments.Error("Error Posting photos", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting fleet asset readings...");
                    ret = ret & await _worker.PostFleetAssetReadings();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("Error posting fleet asset readings", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting inventory transactions...");
                    ret = ret & await _worker.PostInventoryTransactions();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("Error posting inventory transactions", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting activities...");
                    ret = ret & await _worker.PostActivities();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("SyncManager.SyncPostableItems: error posting activities - " + ex.Message);

                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting loads...");
                    ret = ret & await _worker.PostLoads();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("Error posting loads", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting orders...");
                    ret = ret & await _worker.PostOrders();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("Error posting orders", ex);
                }
            }

            if (!_skip)
            {
                try
                {
                    _instruments.Verbose("Posting asset readings...");
                    ret = ret & await _worker.PostAssetReadings();
                }
                catch (Exception ex)
                {
                    ret = false;
                    _instruments.Error("Error posting asset readings", ex);
                }
            }

            // The result is true only when no worker call returned false and none of the later
            // steps threw.
            return ret;
        }

    }
}
