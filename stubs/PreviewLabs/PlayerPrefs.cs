// Working replacement for PreviewLabs.PlayerPrefs, saved settings kept in a file: values live in
// memory, Flush writes them to PlayerPrefs.txt in Application.persistentDataPath, and the next
// start (or a host Reset) reads them back from there.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PreviewLabs {

    /// <summary>
    /// Setters change only the in-memory table, so nothing reaches the file until Flush. Flush
    /// escapes keys and values, so tabs and line breaks inside them cannot split a saved line. When
    /// reading the file back, any line without exactly one tab is skipped.
    /// </summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> _values;
        static string _loadedFrom;

        static PlayerPrefs() { EngineHost.Resetting += () => _values = null; }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// <summary>Read from the file on first use and whenever the data folder changes.</summary>
        static Dictionary<string, string> Values {
            get {
                string file = FilePath;
                if (_values != null && _loadedFrom == file) return _values;
                _values = new Dictionary<string, string>();
                _loadedFrom = file;
                if (File.Exists(file)) {
                    foreach (string line in File.ReadAllLines(file)) {
                        string[] pair = line.Split('\t');
                        if (pair.Length == 2) _values[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1]);
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue) {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue) {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue) {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetBool(string key, bool value) { Values[key] = value.ToString(); }

        public static void Flush() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values) {
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
