// Stands in for Plugin.Settings.Abstractions.ISettings (Xam.Plugins.Settings): the typed reads and writes the app uses.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);

        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}
