// Stand-in for the Unity engine (UnityEngine): time, input, the screen, the log, PlayerPrefs kept in a plain
// file, the device's vibration, and the particle, trail and JSON parts the game uses. Not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    // Scaled game time, stepped by the player loop.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    // The mouse (the first finger) as the host sets it for the frames that it runs.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool buttonDown, buttonUp;
        public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && buttonUp; }
    }

    // A portrait phone screen; the origin is at the bottom left.
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    // The log goes to standard error: standard output is the host's screen.
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    // Records the device's vibrations.
    public static class Handheld
    {
        public static int Vibrations { get; private set; }
        public static void Vibrate() { Vibrations++; }
    }

    // The saved keys, one a line in a plain file: PLAYERPREFS names it, else ~/.config/Program/PlayerPrefs.txt.
    public static class PlayerPrefs
    {
        public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Program", "PlayerPrefs.txt");
        static Dictionary<string, object> values;
        static string loadedFrom;
        static bool dirty;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, object>();
                    foreach (string[] line in File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 3)) : new string[0][])
                    {
                        values[line[0]] = line[1] == "int" ? int.Parse(line[2]) : line[2];
                    }
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void DeleteKey(string key) { dirty |= Values.Remove(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            dirty = true;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            dirty = true;
        }

        public static void Save()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));
        }
    }

    // Alive for its duration after it is created in the scene.
    public class ParticleSystem : Component
    {
        public float duration = 1;
        float startTime;

        void Awake() { startTime = Time.time; }

        public bool IsAlive(bool withChildren) { return Time.time - startTime < duration; }
    }

    // With no renderer there is no trail to draw.
    public class TrailRenderer : Component
    {
        public void Clear() { }
    }

    // Public fields from JSON; the engine's objects (prefabs, sprites) are not in it.
    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object)
                        {
                            return;
                        }
                        info.CreateObject ??= () => RuntimeHelpers.GetUninitializedObject(info.Type);
                        foreach (JsonPropertyInfo property in info.Properties.Where(p => typeof(Object).IsAssignableFrom(p.PropertyType)).ToList())
                        {
                            info.Properties.Remove(property);
                        }
                    }
                }
            }
        };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}
