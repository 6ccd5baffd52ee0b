// Stand-in for the Unity engine, which no package registry serves: only the members that src/ calls.
// Debug writes to standard output; Resources.Load reads Resources/<path>.json beside the running program.
using System;
using System.IO;

using Newtonsoft.Json;

namespace UnityEngine {
    public class Object {
    }

    public class ScriptableObject : Object {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color white => new Color { r = 1f, g = 1f, b = 1f, a = 1f };
    }

    public static class ColorUtility {
        /// <summary>
        /// Uppercase RRGGBBAA, each channel clamped to 0..1 and scaled to 0..255.
        /// </summary>
        public static string ToHtmlStringRGBA(Color color) {
            return ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ToHex(color.a);
        }

        static string ToHex(float channel) {
            return ((int) Math.Round(Math.Clamp(channel, 0f, 1f) * 255f)).ToString("X2");
        }
    }

    public static class Debug {
        public static void Log(object message, Object context = null) {
            Write("log", message, context);
        }

        public static void LogWarning(object message, Object context = null) {
            Write("warning", message, context);
        }

        public static void LogError(object message, Object context = null) {
            Write("error", message, context);
        }

        static void Write(string type, object message, Object context) {
            Console.WriteLine(type + ": " + message + (context != null ? " (context: " + context + ")" : ""));
        }
    }

    public static class Resources {
        /// <summary>
        /// Reads Resources/<path>.json beside the running program into a new T; null when there is no such file.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : null;
        }
    }
}
