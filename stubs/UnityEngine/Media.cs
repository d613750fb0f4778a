// Stand-in for Unity's rendering, audio and asset pieces (Sprite, Renderer, Camera, AudioSource, Resources, PlayerPrefs): state only; a played sound prints its name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public static Sprite Create(string name) { return new Sprite { name = name }; }
    }

    public class Texture : Object { }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float[] layerCullDistances { get; set; } = new float[32];
    }

    public class Animation : Behaviour { }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports one second here, whatever file it came from; Unity gives the real
        /// duration of the audio.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float endTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return playing && (loop || Time.unscaledTime < endTime); } }

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("[sound] " + clip.name);
            playing = true;
            endTime = Time.unscaledTime + clip.length;
        }

        public void Stop() { playing = false; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        // Clips are the files under Resources/path beside the program, named after the file.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only AudioClip loads in this stub, one per file with just a name; any other type
            // gives an empty array, where Unity would load the matching assets under Resources.
            if (typeof(T) != typeof(AudioClip) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => (T)(Object)new AudioClip { name = n })
                .ToArray();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;

        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; } }

        // Read lazily, and again if PLAYERPREFS now names another file.
        static Dictionary<string, object> Data
        {
            get
            {
                string path = FilePath;
                if (data != null && loadedFrom == path) return data;
                data = new Dictionary<string, object>();
                loadedFrom = path;
                if (!File.Exists(path)) return data;
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq < 0 || line.Length < eq + 3) continue;
                    string key = Unescape(line.Substring(0, eq)), val = Unescape(line.Substring(eq + 3));
                    if (line[eq + 1] == 'i' && int.TryParse(val, out int i)) data[key] = i;
                    else if (line[eq + 1] == 's') data[key] = val;
                }
                return data;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s) { return s.Replace("\\\\", "\0").Replace("\\n", "\n").Replace("\\r", "\r").Replace("\0", "\\"); }

        /// <summary>
        /// Each set rewrites the whole file at once in this stub; Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Data.Select(p => Escape(p.Key) + "=" + (p.Value is int ? "i:" : "s:") + Escape(p.Value.ToString())));
        }
    }
}
