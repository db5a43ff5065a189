// Part of the plain stand-in for the game engine, written from the calls in src/: PlayerPrefs (one
// file in persistentDataPath), the log, the screen, input that the player hands in, and WWW, which
// reads file: URLs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Store Current
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        private static void Save() => File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));

        private static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            DeleteKey(key);
            into[key] = value;
            // The file is written on every set, whereas Unity writes PlayerPrefs to disk later, on
            // quit or on PlayerPrefs.Save.
            Save();
        }

        public static void SetInt(string key, int value) => Set(Current.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Current.floats, key, value);
        public static void SetString(string key, string value) => Set(Current.strings, key, value);
        public static int GetInt(string key) => Current.ints.TryGetValue(key, out int v) ? v : 0;
        public static float GetFloat(string key) => Current.floats.TryGetValue(key, out float v) ? v : 0f;
        public static string GetString(string key) => Current.strings.TryGetValue(key, out string v) ? v : string.Empty;
        public static bool HasKey(string key) => Current.ints.ContainsKey(key) || Current.floats.ContainsKey(key) || Current.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Current.ints.Remove(key) | Current.floats.Remove(key) | Current.strings.Remove(key))
                Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1024 by 768, unlike Unity, which reports the current window or
        /// display size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    // Keys and mouse buttons that the player's commands hold down for the next frame.
    public static class Input
    {
        private static readonly HashSet<string> keys = new HashSet<string>();
        private static bool mouse;

        public static void Press(string key) => keys.Add(key);
        public static void Click() => mouse = true;
        public static bool GetKey(string name) => keys.Contains(name);
        /// <summary>
        /// Only button 0 can be down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse;

        internal static void Clear()
        {
            keys.Clear();
            mouse = false;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public Hashtable headers => new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    // Reads file: URLs at once; a form is sent nowhere, the file is read as the answer.
    public class WWW
    {
        public string text { get; } = string.Empty;
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                Uri uri = new Uri(url);
                if (!uri.IsFile)
                    throw new IOException("Only file: URLs can be read here");
                bytes = File.ReadAllBytes(Uri.UnescapeDataString(uri.AbsolutePath));
                text = Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
