// Stand-in for UnityEngine.Application, Screen, Time, PlayerPrefs, Resources, Debug, JsonUtility, attributes (engine core).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => Engine.Reachability;
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's Player settings.
        /// </summary>
        public static string version => "1.0.0";
        /// <summary>
        /// This and targetFrameRate are only stored in this stub, and frames keep Engine's fixed
        /// step; Unity applies both to the running player.
        /// </summary>
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only writes the address to Engine.Output; Unity opens it with the device's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Engine.Output("[url] " + url);

        /// <summary>
        /// Only sets Engine.QuitRequested and logs, so nothing shuts down here, whereas Unity quits
        /// the player application.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Output("[quit]");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width, height and dpi are fixed at 1280 by 720 and 320 here, unlike Unity, which reports
        /// the real display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // The frame clock: the host steps frames of Engine.FrameTime.
    public static class Time
    {
        public static float time => Engine.s_Time;
        public static float deltaTime => Engine.FrameTime;
        /// <summary>
        /// Read-only and the same as deltaTime here; in Unity fixedDeltaTime is settable and
        /// separate from the frame time.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
    }

    // Kept in Engine.PrefsPath, one "type key value" line each (key and value URL-escaped), loaded on
    // first use and saved on each Set; memory only when PrefsPath is null.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    string[] lines = Engine.PrefsPath != null && File.Exists(Engine.PrefsPath) ? File.ReadAllLines(Engine.PrefsPath) : new string[0];
                    foreach (string[] p in lines.Select(l => l.Split(' ')).Where(p => p.Length == 3))
                    {
                        string v = Uri.UnescapeDataString(p[2]);
                        s_Values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        private static void Set(string key, object value)
        {
            Values[key] = value;
            if (Engine.PrefsPath != null)
            {
                File.WriteAllLines(Engine.PrefsPath, s_Values.Select(kv => (kv.Value is int ? "i " : kv.Value is float ? "f " : "s ")
                    + Uri.EscapeDataString(kv.Key) + " " + Uri.EscapeDataString(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
            }
        }
    }

    // Answers from what the host registered with Engine.AddResource; LoadAll(path) = everything under path + "/".
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.s_Resources.LastOrDefault(kv => kv.Key == path && kv.Value is T).Value as T;
        public static T[] LoadAll<T>(string path) where T : Object => Engine.s_Resources.Where(kv => kv.Key.StartsWith(path + "/")).Select(kv => kv.Value).OfType<T>().ToArray();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output(message == null ? "Null" : message.ToString());
        public static void LogError(object message) => Engine.Output("[error] " + message);
        public static void LogException(Exception exception) => Engine.Report(exception);

        // Nothing is drawn here.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }

    // Public fields, enums as numbers, null strings written as "" (as the engine does).
    public static class JsonUtility
    {
        private sealed class NullAsEmpty : JsonConverter<string>
        {
            public override bool HandleNull => true;
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => reader.TokenType == JsonTokenType.Null ? "" : reader.GetString();
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value ?? "");
        }

        /// <summary>
        /// Public properties are serialized too, unlike Unity's JsonUtility, which handles only
        /// serializable fields and ignores properties.
        /// </summary>
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new NullAsEmpty() }
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) => this.header = header;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
