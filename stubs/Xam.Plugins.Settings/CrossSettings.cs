// Stands in for Plugin.Settings.CrossSettings (Xam.Plugins.Settings): the entry point to the app's settings.
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsFile();
    }
}
