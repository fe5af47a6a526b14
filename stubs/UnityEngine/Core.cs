// Stand-in for UnityEngine's small services (Unity engine not rebuilt): Time, Input, KeyCode, PlayerPrefs, Resources, TextAsset, ScriptableObject, Application, Debug, Random, LayerMask, Screen, inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    // Fixed step, so runs repeat
    public static class Time
    {
        public static int frameCount { get; internal set; }

        public static float deltaTime
        {
            get { return 1f / 30f; }
        }

        /// <summary>
        /// Derived from the frame count rather than a clock: frame 90 gives 90 × 1/30 = 3 seconds,
        /// whereas Unity's Time.time is the real time since startup.
        /// </summary>
        public static float time
        {
            get { return frameCount * deltaTime; }
        }
    }

    /// <summary>
    /// Only Escape is defined here; Unity's KeyCode has a value for every key and mouse button.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
    }

    // Set by the Host for one frame
    public static class Input
    {
        internal static bool down, up;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 ever reports a press or release here; buttons 1 and 2 always give false,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void EndFrame()
        {
            down = false;
            up = false;
            keys.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    // In memory, and in Host.PlayerPrefsFile when set: one line per key, "i|f|s key value" (key and value escaped)
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        internal static string file;

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        /// <summary>
        /// Each Set rewrites the whole file at once here, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { values[key] = value; Save(); }
        public static void SetString(string key, string value) { values[key] = value; Save(); }

        public static void Save()
        {
            if (file == null)
                return;
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(type + " " + Uri.EscapeDataString(kv.Key) + " " + Uri.EscapeDataString(value));
            }
            File.WriteAllLines(file, lines);
        }

        // Forgets what is in memory, then reads path (null: no file)
        internal static void Open(string path)
        {
            values.Clear();
            file = path;
            if (path == null || !File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split(' ');
                if (p.Length != 3)
                    continue;
                string key = Uri.UnescapeDataString(p[1]);
                string value = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i")
                    values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (p[0] == "f")
                    values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else
                    values[key] = value;
            }
        }
    }

    public class TextAsset : Object
    {
        string m_Text;

        internal TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    // Files shipped under the output's Resources/ folder
    public static class Resources
    {
        // path without extension, e.g. "levels" for Resources/levels.txt
        public static T Load<T>(string path) where T : Object
        {
            // Only TextAsset or a base type of it can load; any other type gives null here, while
            // Unity loads every asset type.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
                return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            string file = File.Exists(full) ? full : null;
            if (file == null)
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                {
                    file = f;
                    break;
                }
            if (file == null)
                return null;
            var asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return (T)(Object)asset;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false while the editor is not in play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        // Asks the host to stop
        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // Seeded (reset by Host.Reset), so runs repeat
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        internal static void Reset()
        {
            rng = new System.Random(0);
        }

        // max excluded
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        // max included
        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }
    }

    public struct LayerMask
    {
        // The game's "3D" layer
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "3D", 8 },
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            return layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here; Unity reports the real screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    // Inspector attributes: no behaviour here
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
