// Stand-in for Xamarin.Essentials' Preferences: values kept in preferences.xml in the folder named by FENTEVIK_PREFERENCES_DIR, else the app's own folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string FileName = "preferences.xml";
        private static readonly object Gate = new object();
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        public static string Get(string key, string defaultValue)
        {
            lock (Gate)
                return Values().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            lock (Gate)
                return Values().TryGetValue(key, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                    ? number
                    : defaultValue;
        }

        /// <summary>A null value removes the key, as on the device.</summary>
        public static void Set(string key, string value) => Store(key, value);

        public static void Set(string key, int value) => Store(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Rewrites the whole XML file on every change; Xamarin.Essentials on Android keeps each
        /// key in the app's shared preferences instead.
        /// </summary>
        private static void Store(string key, string value)
        {
            lock (Gate)
            {
                var values = Values();
                if (value == null) values.Remove(key);
                else values[key] = value;
                var path = FilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XElement("preferences", values.Select(pair => new XElement("value", new XAttribute("key", pair.Key), pair.Value)))
                    .Save(path);
            }
        }

        /// <summary>
        /// The store's location comes from an environment variable here; Xamarin.Essentials has no
        /// folder setting.
        /// </summary>
        private static string FilePath()
        {
            var folder = Environment.GetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR");
            return Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, FileName);
        }

        /// <summary>Reads the file at first use, and again whenever the folder setting names another file.</summary>
        private static Dictionary<string, string> Values()
        {
            var path = FilePath();
            if (_values != null && path == _loadedFrom) return _values;
            _values = File.Exists(path)
                ? XElement.Load(path, LoadOptions.PreserveWhitespace).Elements("value").ToDictionary(e => (string)e.Attribute("key"), e => e.Value)
                : new Dictionary<string, string>();
            _loadedFrom = path;
            return _values;
        }
    }
}
