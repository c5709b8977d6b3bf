/*
 * Tests that AppSettings reads defaults from an empty store, keeps written values for a later
 * instance and publishes SettingChangedEvent when a setting changes. Each test gets a fresh temp
 * folder through the OBBERA_DATA environment variable before AppSettings is built. Dispose
 * restores the variable and deletes the folder. Published changes are collected in a list so tests
 * can count and inspect them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using obbeRa.Models.Events;
using obbeRa.Services;
using Prism.Events;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// Turning off parallel runs matters because OBBERA_DATA is process-wide, so two tests setting
    /// it at once would share one store.
    /// </summary>
    [CollectionDefinition(nameof(SettingsTests), DisableParallelization = true)]
    public class SettingsCollection
    {
    }

    /// <summary>
    /// AppSettings over the Preferences stand-in, each test on an empty store of its own.
    /// </summary>
    [Collection(nameof(SettingsTests))]
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance per test, and the "N" Guid format gives 32 hex digits
        /// without dashes, so every test gets its own folder name.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-settings-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the value, possibly
        /// null, before it is overwritten.
        /// </summary>
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<SettingChangedEventArgs> changes = new List<SettingChangedEventArgs>();
        readonly AppSettings settings;

        public SettingsTests()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            var events = new EventAggregator();
            // With Prism's default publisher-thread delivery, handlers run during the setter call,
            // so changes can be asserted right after a write.
            events.GetEvent<SettingChangedEvent>().Subscribe(changes.Add);
            settings = new AppSettings(events);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
            // The recursive flag removes whatever files the store wrote into the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void An_empty_store_reads_as_the_defaults()
        {
            Assert.Equal(5, settings.GpsListenerInterval);
            Assert.Equal(new DateTime(2000, 1, 1), settings.LastSync);
            Assert.Equal("", settings.ServerURL);
            Assert.False(settings.IsLoggedIn);
            Assert.Equal(Guid.Empty, settings.TripRefId);
            Assert.False(settings.CanContinueOfflineWorkaround);
        }

        [Fact]
        public void A_setting_is_kept_across_instances()
        {
            settings.TruckName = "T-101";
            settings.GpsListenerInterval = 30;

            // A separate instance with its own aggregator reads the same folder, so these values
            // come from storage rather than the first instance.
            var other = new AppSettings(new EventAggregator());

            Assert.Equal("T-101", other.TruckName);
            Assert.Equal(30, other.GpsListenerInterval);
        }

        [Fact]
        public void A_change_is_published_once_with_its_storage_key_and_value()
        {
            settings.MessagesWaiting = true;
            // Writing the value it already holds again publishes nothing, which is why exactly one
            // change is expected.
            settings.MessagesWaiting = true;

            var change = Assert.Single(changes);
            Assert.Equal("messages_waiting", change.SettingKey);
            Assert.Equal(true, change.NewSettingValue);
        }

        [Fact]
        public void Null_and_empty_server_urls_are_the_same_value()
        {
            // Null counts as equal to the empty default, so nothing is published.
            settings.ServerURL = null;
            Assert.Empty(changes);

            settings.ServerURL = "http://127.0.0.1:5000";
            Assert.Equal("server_url", Assert.Single(changes).SettingKey);
        }

        [Fact]
        public void The_default_url_switch_publishes_on_every_write()
        {
            // Unlike MessagesWaiting, this setting publishes even when the value is unchanged,
            // giving two events.
            settings.UseDefaultURL = false;
            settings.UseDefaultURL = false;

            Assert.Equal(2, changes.Count);
        }

        [Fact]
        public void The_driver_name_is_first_and_last_name()
        {
            settings.UserFirstName = "Ana";
            settings.UserLastName = "Reyes";
            Assert.Equal("Ana Reyes", settings.DriverName);

            // With an empty last name the result is "Ana" with no trailing space.
            settings.UserLastName = "";
            Assert.Equal("Ana", settings.DriverName);
        }
    }
}
