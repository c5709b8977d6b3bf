/*
 * Holds fixed key names and default values for the stored mock meter totalizers and the mock meter
 * count, which defaults to two.
 */
using Xamarin.Essentials;

namespace MockMeterService.Helpers
{
    public static class Settings
    {
        public static readonly string SettingsKey = "mock_meter_totalizers";
        public static readonly string SettingsDefault = string.Empty;
        public static readonly string MockMeterCountKey = "mock_meter_count";
        public static readonly int MockMeterCountDefault = 2;
    }
}
