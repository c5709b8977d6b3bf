/*
 * Tracks the device's location through the cross-platform geolocator, keeping the last accepted
 * position and writing breadcrumb GPS rows to the delivery database. Listener updates pass a
 * 15-foot movement filter before being published as a LocationUpdateEvent and stored, while
 * GetLocationAsync takes a one-off fix and stores it unfiltered. Start and Stop wrap the listener
 * using an interval field that a settings-changed subscription can update, restarting a running
 * listener so the new value applies. Dispose removes that subscription and stops listening.
 */
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Plugin.Geolocator;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.Models.Events;
using obbeRa.Components.Extensions;
using obbeRa.Locator.Extensions;

namespace obbeRa.Services
{
    public class GpsManager : IGpsManager, IDisposable
    {

        public bool IsGeolocationEnabled => _locator.IsGeolocationEnabled;

        public bool IsListening => _locator.IsListening;

        private readonly IGeolocator _locator;
        private readonly IDeliveryDb _database;
        private readonly IAppSettings _settings;

        private SubscriptionToken settingsChangedToken;
        /// <summary>
        /// Listener interval from settings; Start reads values up to 100 as minutes and larger ones
        /// as milliseconds.
        /// </summary>
        private int _interval;
        private readonly IEventAggregator eventAggregator;
        private readonly IInstrumentation instrumentation;

        public GpsManager(IDeliveryDb database, IAppSettings settings, IEventAggregator eventAggregator, IInstrumentation instrumentation)
        {
            this.eventAggregator = eventAggregator;
            this.instrumentation = instrumentation;
            _database = database;
            _settings = settings;
            _interval = _settings.GpsListenerInterval;
            _locator = CrossGeolocator.Current;
            _locator.DesiredAccuracy = 50;
            _locator.PositionChanged += (sender, e) =>
            {
                // An empty last breadcrumb always lets the new fix through, so the first fix is
                // stored whatever distance reports.
                var lastKnownPositionIsEmpty = lastBreadcrumbPosition.IsEmpty();
                var distance = e.Position.DistanceTo(lastBreadcrumbPosition, DistanceUnitEnum.Feet);

                if (!e.Position.IsEmpty())
                { 
                    // A fix is kept only if it moved more than 15 feet. At 14 feet from the last
                    // breadcrumb it is dropped; at 16 it is published, stored and becomes the new
                    // reference.
                    if (lastKnownPositionIsEmpty || distance > 15)
                    {
                        lastBreadcrumbPosition = e.Position;
                        eventAggregator.GetEvent<LocationUpdateEvent>().Publish(e.Position);
                        CreateGpsEvent(e.Position);
                    }
                }
            };
            settingsChangedToken = (eventAggregator.GetEvent<SettingChangedEvent>()).Subscribe(async obj =>
            {
                if (obj.SettingKey == "gps_listener_interval")
                {
                    // Start reads this field, so a running listener is stopped and started again
                    // to pick up the new interval. A stopped listener uses it at its next Start.
                    _interval = Convert.ToInt32(obj.NewSettingValue);
                    if (IsListening)
                    {
                        await Stop();
                        await Start();
                    }
                }
            });
        }

        /// <summary>
        /// Writes one breadcrumb row for the device. When a trip exists, it also writes one for the
        /// trip's vehicle and one for its trailer if set, tagging those trip rows with the trip
        /// code.
        /// </summary>
        private void CreateGpsEvent(Position position)
        {
            CreateGpsEvent(position, "BREADCRUMB", null, "AssetsEntity", _settings.DeviceAssetRefId, null);

            var trip = _database.GetTrip();
            if (trip != null)
            {
                CreateGpsEvent(position, "BREADCRUMB", null, "AssetsEntity", trip.VehicleRefId, trip.TripCode);
                if (trip.TrailerRefId.HasValue)
                {
                    CreateGpsEvent(position, "BREADCRUMB", null, "AssetsEntity", trip.TrailerRefId.Value, trip.TripCode);
                }
            }
        }

        public void CreateGpsEvent(Position position, string eventCode, string eventType, string associatedObjectType, Guid associatedObjectRefId, string comment)
        {
            // Positions with an unset timestamp are skipped, since EventDate is taken from it.
            if (position.Timestamp == DateTimeOffset.MinValue)
            {
                return;
            }
            var gps = new GpsEventLog
            {
                DeviceRefId = _settings.DeviceAssetRefId,
                EventCode = eventCode,
                EventDate = position.Timestamp.UtcDateTime,
                EventType = eventType,
                Heading = position.Heading,
                Speed = position.Speed,
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                Comment = comment,
                AssociatedObjectType = associatedObjectType,
                AssociatedObjectRefId = associatedObjectRefId
            };
            var result = _database.AddGpsEvent(gps);
            if (result == 0)
            {
                // Hack to fix duplicate ID error; may need to discover why this error happens
                Task.Delay(250).Wait();
                _database.AddGpsEvent(gps);
            }
        }

        public async Task<Position> GetLocationAsync(int timeout)
        {
            Position position = null;
            try
            {
                // The token fires 200 ms after the geolocator timeout, for example at 5200 ms for
                // a 5000 ms timeout, so the plugin's own timeout gets the first chance.
                CancellationTokenSource source = new CancellationTokenSource(timeout + 200);
                position = await _locator.GetPositionAsync(TimeSpan.FromMilliseconds(timeout), source.Token);
                // A one-off fix bypasses the 15-foot filter and always replaces the last
                // breadcrumb.
                lastBreadcrumbPosition = position;
                CreateGpsEvent(position);
            }
            catch (Exception ex)
            {
                instrumentation.Error("Could not get location", ex);
                position = null;
            }
            // Any exception is logged, and callers get an empty Position rather than null.
            return position ?? new Position();
        }

        public Task<bool> Start()
        {
            try
            {
                if (!_locator.IsListening && _locator.IsGeolocationEnabled)
                {
                    // With _interval 5 this is 5 minutes. Above 100 the value is read as
                    // milliseconds with a 1000 ms floor, so 30000 gives 30 seconds and 150 gives
                    // 1000 ms.
                    TimeSpan intervalTimeSpan = TimeSpan.FromMinutes(_interval);
                    if (_interval > 100)
                    {
                        intervalTimeSpan = TimeSpan.FromMilliseconds(Math.Max(_interval, 1000));
                    }
                    return _locator.StartListeningAsync(intervalTimeSpan, 10);
                }
            }
            catch (GeolocationException gex)
            {
                instrumentation.Error("Could not start listening for location updates", gex);
            }
            // Reached when already listening, when geolocation is off, or after a caught
            // GeolocationException, and each of these cases reports true.
            return Task.FromResult<bool>(true);
        }

        public Task<bool> Stop()
        {
            try
            {
                // Stop only calls the plugin when it is listening and geolocation is enabled;
                // otherwise it falls through to a completed true result.
                if (_locator.IsListening && _locator.IsGeolocationEnabled)
                {
                    return _locator.StopListeningAsync();
                }
            }
            catch (GeolocationException gex)
            {
                instrumentation.Error("Could not stop listening for location updates", gex);
            }
            return Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Starts empty. It is set by the movement filter and by GetLocationAsync, and read by the
        /// coordinate properties and GetLastKnownLocation.
        /// </summary>
        private Position lastBreadcrumbPosition = new Position();


        /// <summary>
        /// These coordinates stay null until a breadcrumb has been accepted.
        /// </summary>
        public double? Latitude => lastBreadcrumbPosition.IsEmpty() ? (double?)null : lastBreadcrumbPosition.Latitude;
        public double? Longitude => lastBreadcrumbPosition.IsEmpty() ? (double?)null : lastBreadcrumbPosition.Longitude;
        public double? Altitude => lastBreadcrumbPosition.IsEmpty() ? (double?)null : lastBreadcrumbPosition.Altitude;

        public Position GetLastKnownLocation()
        {
            return lastBreadcrumbPosition;
        }

        public void Dispose()
        {
            eventAggregator.GetEvent<SettingChangedEvent>().Unsubscribe(settingsChangedToken);
            // Blocks until the listener has stopped.
            Stop().Wait();
        }
    }
}
