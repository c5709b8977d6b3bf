/*
 * Polls the device position in a loop on a background task until the token is cancelled. Each pass
 * reads the interval from app settings, waits, asks for a fresh fix with a fallback to the last
 * known one, then publishes the result through the event aggregator. Failures inside a pass are
 * logged and published as an error event instead of ending the loop, so subscribers get both
 * updates and errors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using obbeRa.Services.Interfaces;
using obbeRa.Models.Events;
using Prism.Events;

namespace obbeRa.Helpers.Location
{
    public class GetLocationService
    {
        readonly bool stopping;
        readonly IEventAggregator eventAggregator;
        readonly IAppSettings appSettings;
        readonly IInstrumentation instrumentation;

        public GetLocationService(IEventAggregator eventAggregator, IAppSettings appSettings, IInstrumentation instrumentation)
        {
            this.eventAggregator = eventAggregator;
            this.appSettings = appSettings;
            this.instrumentation = instrumentation;
        }

        /// <summary>
        /// The returned task ends by cancellation: a cancelled token also interrupts the delay,
        /// whose exception is reported as an error event before the check at the top of the next
        /// pass throws.
        /// </summary>
        public async Task Run(CancellationToken token)
        {
            await Task.Run(async () =>
            {
                while (!stopping)
                {
                    token.ThrowIfCancellationRequested();

                    try
                    {
                        // Read on every pass so a changed setting applies from the next wait on.
                        var getLocationInterval = appSettings.GpsListenerInterval;
                        var getLocationIntervalSpan = TimeSpan.FromMinutes(getLocationInterval);

                        if (getLocationInterval > 100) // going to assume everything above 100 is milliseconds
                        {
                            // Example: 5 gives five minutes, 500 is raised to 1000 ms, and 30000
                            // stays 30 seconds.
                            getLocationIntervalSpan = TimeSpan.FromMilliseconds(Math.Max(getLocationInterval, 1000));
                        }

                        // wait then run
                        await Task.Delay(getLocationIntervalSpan, token);

                        var locator = new GeolocationRequest(GeolocationAccuracy.Default);
                        // A fresh fix gets ten seconds; on timeout or any other failure the last
                        // known position, possibly stale, is used instead.
                        var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                        Xamarin.Essentials.Location location = null;
                        try
                        {
                            location = await Geolocation.GetLocationAsync(locator, cancellation.Token);
                        }
                        catch
                        {
                            // failed to get a fresh location
                            location = await Geolocation.GetLastKnownLocationAsync();
                        }


                        // The last known position can be null, in which case nothing is published
                        // this pass.
                        if (location != null)
                        {
                            instrumentation.Verbose(String.Format("Got location lat:{0:F6} lon:{1:F6} ts:{2} at {3}",
                                                             location.Latitude, location.Longitude, location.Timestamp, DateTimeOffset.Now), "GPS");
                            eventAggregator.GetEvent<LocationServiceLocationUpdateEvent>().Publish(location);
                        }

                        location = null;
                    }
                    catch (Exception exception)
                    {
                        instrumentation.Verbose("There was an error getting the location: " + exception.Message, "GPS");
                        eventAggregator.GetEvent<LocationServiceErrorEvent>().Publish(exception);
                    }
                }
            }, token);
        }
    }
}
