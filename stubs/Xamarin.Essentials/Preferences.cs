// Stand-in for Xamarin.Essentials' Preferences, whose served build throws off a device: the
// values are kept in a JSON file under the user's local application data, so that settings
// survive restarts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object gate = new object();

        public static int Get(string key, int defaultValue) =>
            int.Parse(Get(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);

        public static bool Get(string key, bool defaultValue) => bool.Parse(Get(key, defaultValue.ToString()));

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        /// <summary>
        /// One file an application, named after the program that runs it; the folder follows
        /// XDG_DATA_HOME.
        /// </summary>
        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app", "preferences.json");

        private static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();
    }
}
