// Stand-in for the Unity engine: Time (a simulated clock), Debug, Application, PlayerPrefs, Input, the attributes
// and UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Simulates engine services for a host that drives frames itself: time advances a fixed 1/30 s
	/// per frame instead of by the wall clock, logs go to an event and standard output, player
	/// prefs persist as a JSON file, scenes are built from registered prefabs, and keys are pressed
	/// by the host.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get { return fixedFrame * timeScale; } }
		public static float unscaledDeltaTime { get { return fixedFrame; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		const float fixedFrame = 1f / 30f;
		static float levelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			// With timeScale 0.5 each frame adds 1/60 s to time, while unscaledTime and
			// realtimeSinceStartup still add 1/30 s; in Unity all three follow the real frame
			// duration.
			time += fixedFrame * timeScale;
			unscaledTime += fixedFrame;
			realtimeSinceStartup += fixedFrame;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void ResetClock() { time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { write(LogType.Log, message); }
		public static void Log(object message, Object context) { write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { write(LogType.Error, message); }
		public static void LogError(object message, Object context) { write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) write(LogType.Assert, message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void Break() { }

		static void write(LogType type, object message)
		{
			string text = message?.ToString() ?? "Null";
			// For exceptions, both the condition and the stack trace argument are the whole
			// exception text; other types get an empty stack trace, where Unity passes the
			// captured stack.
			Application.RaiseLog(text, type == LogType.Exception ? message?.ToString() : "", type);
			if (!Application.logToConsole) return;
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.WriteLine(prefix + text);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>Whether Debug output goes to standard output (the host may turn it off).</summary>
		public static bool logToConsole = true;
		static string dataPathValue;

		/// <summary>
		/// Settable here and Android by default, whereas Unity reports the platform actually
		/// running and has no setter.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string version { get; set; } = "1.0.0";
		public static string bundleIdentifier { get { return "com.pellano.slingo"; } }
		public static string identifier { get { return bundleIdentifier; } }
		public static string productName { get { return "Slingo"; } }
		public static string unityVersion { get { return "5.3.4f1"; } }
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isQuitting { get; private set; }
		/// <summary>The last URL the game opened (no browser here).</summary>
		public static string lastOpenedUrl { get; private set; }

		/// <summary>Where PlayerPrefs and saved files go: a setting (SLINGO_DATA_PATH) or a folder the host chooses.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPathValue == null)
					dataPathValue = Environment.GetEnvironmentVariable("SLINGO_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "slingo-data");
				Directory.CreateDirectory(dataPathValue);
				return dataPathValue;
			}
			// Unity offers no setter; here, changing the folder also drops the cached PlayerPrefs
			// so that they are reread from the new folder's file.
			set { dataPathValue = value; PlayerPrefs.Unload(); }
		}
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		public static string dataPath { get { return Path.Combine(Resources.ProjectRoot, "001_Assets", "src", "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static string loadedLevelName { get { return SceneLoader.current; } }
		public static int loadedLevel { get { return SceneLoader.currentIndex; } }
		public static void LoadLevel(string name) { SceneLoader.Request(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.Request(name); }
		/// <summary>
		/// Only records and logs the URL; Unity would hand it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedUrl = url; Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			if (isQuitting) return;
			isQuitting = true;
			PlayerLoop.Broadcast("OnApplicationQuit");
		}
		internal static void RaiseLog(string condition, string stack, LogType type) { logMessageReceived?.Invoke(condition, stack, type); }
		internal static void ResetState() { isQuitting = false; SceneLoader.Reset(); }
	}

	/// <summary>Scenes by name: the host registers, per scene, the root prefabs it holds (engine scenes are not written).</summary>
	public static class SceneLoader
	{
		static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>();
		static readonly List<string> order = new List<string>();
		internal static string current = "";
		internal static int currentIndex = -1;
		static string pending;
		static AsyncOperation pendingOp;

		public static void Register(string scene, params string[] rootPrefabPaths)
		{
			if (!order.Contains(scene)) order.Add(scene);
			scenes[scene] = rootPrefabPaths;
		}

		internal static AsyncOperation Request(string name)
		{
			pending = name;
			pendingOp = new AsyncOperation();
			PlayerLoop.AtEndOfFrame(LoadPending);
			return pendingOp;
		}

		static void LoadPending()
		{
			if (pending == null) return;
			string name = pending; AsyncOperation op = pendingOp;
			pending = null; pendingOp = null;
			Load(name);
			op.Complete();
		}

		/// <summary>Loads a scene now: every root object not kept with DontDestroyOnLoad goes, the scene's prefabs come.</summary>
		public static void Load(string name)
		{
			if (!scenes.TryGetValue(name, out string[] prefabs))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in GameObject.live.ToArray())
				if (go.transform.parent == null && !go.dontDestroy) go.DestroyNow();
			current = name;
			currentIndex = order.IndexOf(name);
			Time.LevelLoaded();
			foreach (string path in prefabs)
			{
				var prefab = Resources.Load(path) as GameObject;
				if (prefab == null) { Debug.LogError("Scene " + name + ": no prefab " + path); continue; }
				Object.Instantiate(prefab).name = prefab.name;
			}
			PlayerLoop.Broadcast("OnLevelWasLoaded", currentIndex);
		}
		internal static void Reset() { current = ""; currentIndex = -1; pending = null; pendingOp = null; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, JsonElement> all
		{
			get
			{
				if (values == null)
					values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		internal static void Unload() { values = null; }
		/// <summary>
		/// Every set writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quitting.
		/// </summary>
		static void set(string key, object value) { all[key] = JsonSerializer.SerializeToElement(value); Save(); }

		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetFloat(string key, float value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return all.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return all.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { all.Remove(key); Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(all)); }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Menu = 319, Mouse0 = 323 }

	/// <summary>Input fed by the host: keys pressed for one frame (no device here).</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
		static int frame = -1;

		/// <summary>The host presses a key: it is down during the next frame.</summary>
		public static void Press(KeyCode key) { next.Add(key); }
		static void refresh()
		{
			if (frame == Time.frameCount) return;
			frame = Time.frameCount;
			down.Clear();
			down.UnionWith(next);
			next.Clear();
		}
		public static bool GetKeyDown(KeyCode key) { refresh(); return down.Contains(key); }
		/// <summary>
		/// GetKeyUp answers true in the same frame as the press, unlike Unity, which reports the
		/// frame the key is released; GetKey likewise holds for that single frame only.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { refresh(); return down.Contains(key); }
		public static bool GetKey(KeyCode key) { refresh(); return down.Contains(key); }
		public static bool GetKeyDown(string key) { return Enum.TryParse(key, true, out KeyCode k) && GetKeyDown(k); }
		public static bool anyKeyDown { get { refresh(); return down.Count > 0; } }
		public static bool anyKey { get { return anyKeyDown; } }
		/// <summary>The host taps the screen: the first mouse button (a finger) is down during the next frame.</summary>
		internal static void Tap() { next.Add(KeyCode.Mouse0); }
		public static bool GetMouseButton(int button) { return button == 0 && GetKey(KeyCode.Mouse0); }
		/// <summary>
		/// Down and held are the same single tapped frame, and no release is ever reported.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && GetKey(KeyCode.Mouse0); }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		internal static void Reset() { down.Clear(); next.Clear(); frame = -1; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { } public RequireComponent(Type type, Type type2) { }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { public AssertionException(string message, string userMessage) : base(message + " " + userMessage) { } }

	public static class Assert
	{
		public static bool raiseExceptions = true;
		static void fail(string message, string user)
		{
			if (raiseExceptions) throw new AssertionException(message, user);
			Debug.LogError(message + " " + user);
		}
		public static void IsTrue(bool condition, string message = null) { if (!condition) fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!(value == null || (value is Object o && o == null))) fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (value == null || (value is Object o && o == null)) fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) fail("Values are equal: " + expected, message); }
	}
}
