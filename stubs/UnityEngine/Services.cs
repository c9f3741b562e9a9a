// Stand-in for Unity's engine services: Time (one frame is one fixed step of 0.02 s), Input (set by
// the host for each frame), Cursor, Application, Debug (to standard output), JsonUtility (handed
// on to Newtonsoft.Json, public fields only) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frameCount;
        public static float time => frameCount * 0.02f;
        /// <summary>
        /// deltaTime is fixed at 0.02 here, where Unity reports each frame's measured length.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        A,
        D,
        E,
        F,
        N,
        S,
        W,
        Z,
        Space,
        LeftShift,
        LeftControl,
        Escape
    }

    // The host fills held (key names, "Mouse0".."Mouse2", named buttons) and axes before each frame;
    // Down and Up come from the change since the last frame.
    public static class Input
    {
        public static readonly HashSet<string> held = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> last = new HashSet<string>();
        internal static bool muted;

        static bool Now(string name) => !muted && held.Contains(name);
        static bool Before(string name) => !muted && last.Contains(name);

        internal static void EndFrame()
        {
            last = new HashSet<string>(held);
        }

        public static bool GetKey(KeyCode key) => Now(key.ToString());
        public static bool GetKeyDown(KeyCode key) => Now(key.ToString()) && !Before(key.ToString());
        public static bool GetKeyUp(KeyCode key) => !Now(key.ToString()) && Before(key.ToString());
        public static bool GetMouseButton(int button) => Now("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => Now("Mouse" + button) && !Before("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => !Now("Mouse" + button) && Before("Mouse" + button);
        public static bool GetButton(string buttonName) => Now(buttonName);
        public static bool GetButtonDown(string buttonName) => Now(buttonName) && !Before(buttonName);
        public static bool GetButtonUp(string buttonName) => !Now(buttonName) && Before(buttonName);

        public static float GetAxis(string axisName)
        {
            if (muted)
            {
                return 0;
            }
            if (axes.TryGetValue(axisName, out float value))
            {
                return value;
            }
            // Keys move Horizontal and Vertical straight between -1, 0 and 1 here, where Unity
            // eases keyboard axes in and out; an axis name that is neither set nor one of these
            // two gives 0 here, where Unity throws an ArgumentException.
            string[] keys = axisName == "Horizontal" ? new[] { "D", "A" } : axisName == "Vertical" ? new[] { "W", "S" } : null;
            return keys == null ? 0 : (held.Contains(keys[0]) ? 1 : 0) - (held.Contains(keys[1]) ? 1 : 0);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; } = true;

        // Set by Quit: the host ends its loop.
        public static bool hasQuit;

        public static void Quit()
        {
            hasQuit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class JsonUtility
    {
        class PublicFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFields() };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here; Unity's attribute keeps it in a public field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class ExecuteAlways : Attribute
    {
    }
}
