// Stand-in for Plugin.Geolocator: this machine's GPS gives the position the host sets in Xamarin.Essentials.Geolocation.Current.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message)
        {
        }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationEnabled { get; }
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Geolocator();

        class Geolocator : IGeolocator
        {
            Timer timer;
            Position last;

            /// <summary>
            /// Stored but never read, so accuracy has no effect on any fix.
            /// </summary>
            public double DesiredAccuracy { get; set; }
            public bool IsGeolocationEnabled => Geolocation.Current != null;
            public bool IsListening => timer != null;
            public event EventHandler<PositionEventArgs> PositionChanged;

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                token?.ThrowIfCancellationRequested();
                // The timeout and includeHeading arguments are ignored, and the fix comes back at
                // once with altitude, heading and speed left at zero.
                var fix = Geolocation.Current ?? throw new GeolocationException("No position fix");
                return Task.FromResult(new Position { Latitude = fix.Latitude, Longitude = fix.Longitude, Timestamp = DateTimeOffset.UtcNow });
            }

            // Reports the fix every minimumTime, when it has moved minimumDistance metres or more since the last report.
            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
            {
                // includeHeading is ignored here, and no reported fix carries heading or speed.
                timer = new Timer(_ =>
                {
                    var fix = Geolocation.Current;
                    if (fix == null || last != null && Location.CalculateDistance(new Location(last.Latitude, last.Longitude), fix, DistanceUnits.Kilometers) * 1000 < minimumDistance)
                    {
                        return;
                    }
                    last = new Position { Latitude = fix.Latitude, Longitude = fix.Longitude, Timestamp = DateTimeOffset.UtcNow };
                    PositionChanged?.Invoke(this, new PositionEventArgs(last));
                }, null, TimeSpan.Zero, minimumTime);
                return Task.FromResult(true);
            }

            public Task<bool> StopListeningAsync()
            {
                timer?.Dispose();
                timer = null;
                last = null;
                return Task.FromResult(true);
            }
        }
    }
}
