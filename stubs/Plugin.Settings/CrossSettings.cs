// Stands in for Plugin.Settings (CrossSettings.Current): string and bool values kept in settings.json in the app's
// files folder (Context.FilesDir); every read goes to the file, so a second start reads what the first saved.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static partial class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal sealed class SettingsImplementation : ISettings
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// Values are kept in a JSON file in the app's files folder, unlike the plugin on Android,
        /// which keeps them in SharedPreferences.
        /// </summary>
        private static string FilePath => Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "settings.json");

        private static JsonObject Read() =>
            File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject() : new JsonObject();

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Lock)
                return Read()[key] is JsonValue v && v.TryGetValue(out T value) ? value : defaultValue;
        }

        private static bool Set(string key, JsonNode value)
        {
            lock (Lock)
            {
                var all = Read();
                all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var temp = FilePath + ".tmp";
                File.WriteAllText(temp, all.ToJsonString());
                File.Move(temp, FilePath, true);
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        /// <summary>A null string removes the key, as the plugin does.</summary>
        public bool AddOrUpdateValue(string key, string value) => Set(key, value == null ? null : JsonValue.Create(value));
        public bool AddOrUpdateValue(string key, bool value) => Set(key, JsonValue.Create(value));
    }
}
