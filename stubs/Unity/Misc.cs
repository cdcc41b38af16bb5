// Stand-in for Unity's static services (Time, Input, PlayerPrefs, Random, Debug, Application,
// Screen, scenes), attributes, enums and yield instructions, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static services with plain fields that the host drives: time moves only by
    /// the step passed to BeginFrame, input holds whatever the host set until EndFrame clears the
    /// one-frame presses, and logging, scene loads and quitting are handed to Engine.
    /// </summary>
    public static class Time
    {
        internal static double timeValue, realtimeValue, fixedTimeValue;
        internal static bool inFixedStep;
        static float frameDelta;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeValue : timeValue); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        public static float unscaledDeltaTime { get; private set; }

        /// <summary>
        /// This advances only by the steps given to BeginFrame, not by the wall clock as in Unity,
        /// so a run fed the same steps reads the same realtime every time.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)realtimeValue; }
        }

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            frameDelta = step * timeScale;
            timeValue += frameDelta;
            realtimeValue += step;
        }

        internal static void Reset()
        {
            timeValue = realtimeValue = fixedTimeValue = 0;
            frameDelta = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }

    // Input is set by the host (the player or a test) and read by the scripts; a press is seen as
    // "down" during the next frame only.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static bool mouseDown, mouseUp;
        static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 mousePosition;

        /// <summary>
        /// An axis the host never set reads 0 here, where Unity throws for an axis that is not set
        /// up. The value comes back exactly as set, with none of the smoothing Unity applies to
        /// keyboard axes.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        /// <summary>
        /// Only button 0 is ever reported here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        // ---- host side ----
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        public static void PressButton(string buttonName)
        {
            buttonsDown.Add(buttonName);
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            keysUp.Add(key);
        }

        public static void PressMouse(Vector2 position)
        {
            mousePosition = position;
            mouseDown = true;
        }

        public static void ReleaseMouse(Vector2 position)
        {
            mousePosition = position;
            mouseUp = true;
        }

        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            keysDown.Clear();
            keysUp.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
        }
    }

    // Kept in memory for the run; they survive scene loads. The player also keeps them in a file
    // between runs (Engine.UsePrefsFile, Engine.SavePrefs).
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        // The file holds a line a key: its type (int, float or string), the key and the value,
        // tab-separated, numbers in the invariant culture.
        internal static void Load(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t', 3);
                if (parts[0] == "int")
                {
                    values[parts[1]] = int.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "float")
                {
                    values[parts[1]] = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    values[parts[1]] = parts[2];
                }
            }
        }

        internal static void Save(string path)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                lines.Add(type + "\t" + pair.Key + "\t" + Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            System.IO.File.WriteAllLines(path, lines);
        }
    }

    public static class Random
    {
        /// <summary>
        /// This is seeded with 1 when the class loads, so every run gives the same sequence until
        /// InitState is called. Unity picks a different seed at each launch.
        /// </summary>
        static System.Random generator = new System.Random(1);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// This lies in [0, 1) here, while Unity's value can also be 1.
        /// </summary>
        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>
        /// NextDouble never reaches 1, so max itself is never returned here, while Unity's float
        /// Range can return max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)generator.NextDouble();
        }

        // The maximum is excluded; an empty range gives the minimum.
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Write(message == null ? "Null" : message.ToString(), false);
        }

        public static void LogError(object message)
        {
            Engine.Write("ERROR: " + message, true);
        }

        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? "";
            string[] lines = trace.Split('\n');
            Engine.Write("EXCEPTION: " + exception.GetType().Name + ": " + exception.Message + (lines.Length > 0 ? " " + lines[0].Trim() : ""), true);
        }

        /// <summary>
        /// This draws nothing, while Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction)
        {
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static int loadedLevel { get; internal set; }

        public static string loadedLevelName
        {
            get { return Engine.SceneName(loadedLevel); }
        }

        /// <summary>
        /// This is fixed at false, while Unity gives true on Android and iOS.
        /// </summary>
        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        // No browser here: the address is printed.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        // No hosting web page here: the script is printed.
        public static void ExternalEval(string script)
        {
            Debug.Log("ExternalEval " + script.Replace("\n", " "));
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.SavePrefs();
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;

        // A portrait phone screen; landscape swaps the sides.
        public static int width
        {
            get { return Portrait ? 1080 : 1920; }
        }

        public static int height
        {
            get { return Portrait ? 1920 : 1080; }
        }

        static bool Portrait
        {
            get { return current == ScreenOrientation.Portrait || current == ScreenOrientation.PortraitUpsideDown; }
        }

        public static ScreenOrientation orientation
        {
            get { return current; }
            set { current = value; }
        }
    }

    public static class SystemInfo
    {
        // A stable id for this machine, as Unity gives one per device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Each call builds a new, empty object named by the path, so two calls never give the same
        /// instance. Unity returns the built-in asset itself.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            T resource = new T();
            resource.name = path;
            return resource;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static float ambientIntensity = 1f;
    }

    public static class StaticBatchingUtility
    {
        // Nothing is rendered here, so there is nothing to merge.
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
        internal Coroutine nestedIn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    // Off Android these throw, as Unity's do.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject is only supported on Android (" + className + ")");
        }

        protected AndroidJavaObject()
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw new Exception("AndroidJavaObject is only supported on Android");
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            throw new Exception("AndroidJavaObject is only supported on Android");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw new Exception("AndroidJavaObject is only supported on Android");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new Exception("AndroidJavaClass is only supported on Android (" + className + ")");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped, while Unity keeps it in the attribute's header field for the
        /// Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, Mouse0 = 323
    }

    public enum ScreenOrientation
    {
        Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum TextureWrapMode
    {
        Repeat, Clamp
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal, Ignore, Collide
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            int index = Engine.SceneIndex(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.RequestScene(index);
        }
    }
}
