// Stands in for the platform implementation of ISettings (Xam.Plugins.Settings): the values persist in a JSON file
// directly in the app's data folder, read at each access and written at each change, so they outlive the program.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    class SettingsFile : ISettings
    {
        /// <summary>
        /// Texts that look like dates stay texts.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private readonly object _lock = new object();

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return Read(key, defaultValue, fileName);
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            return Read(key, defaultValue, fileName);
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            return Write(key, value, fileName);
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            return Write(key, value, fileName);
        }

        private T Read<T>(string key, T defaultValue, string fileName)
        {
            lock (_lock)
            {
                return Load(fileName).TryGetValue(key, out var value) ? (T)value : defaultValue;
            }
        }

        /// <summary>
        /// A null value removes the key, so its default comes back.
        /// </summary>
        private bool Write(string key, object value, string fileName)
        {
            lock (_lock)
            {
                var values = Load(fileName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                File.WriteAllText(FilePath(fileName), JsonConvert.SerializeObject(values));
                return true;
            }
        }

        private static Dictionary<string, object> Load(string fileName)
        {
            var path = FilePath(fileName);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), JsonSettings)
                : new Dictionary<string, object>();
        }

        /// <summary>
        /// A file, not a folder, in the data folder: the app deletes every folder there when it wipes its dossiers.
        /// </summary>
        private static string FilePath(string fileName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(folder, (fileName ?? "Settings") + ".json");
        }
    }
}
