// Stand-in for the Unity engine: the host API that example/ and the tests drive the game with
// (what the Unity player and a person's fingers would do): scenes, frames, keys, taps, the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Registers a scene by name with the root prefabs (Resources paths) it holds.</summary>
		public static void RegisterScene(string name, params string[] rootPrefabPaths) { SceneLoader.Register(name, rootPrefabPaths); }
		/// <summary>Loads a scene at once (the first scene, as the player does at start).</summary>
		public static void LoadScene(string name) { SceneLoader.Load(name); }
		public static void RunFrames(int frames) { for (int i = 0; i < frames && !Application.isQuitting; i++) PlayerLoop.Step(); }
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds * 30f)); }
		/// <summary>Runs frames until the condition holds (true) or the frames run out (false).</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				if (Application.isQuitting) return false;
				PlayerLoop.Step();
			}
			return condition();
		}
		public static void PressKey(KeyCode key) { Input.Press(key); PlayerLoop.Step(); }

		/// <summary>Finds an active object by name or by the end of its path ("Popup/PlayButton"), the newest first; a quoted
		/// text ("\"SYM_DEVIL\"") finds the object that shows it (as a person picks one of many alike by its label).</summary>
		public static GameObject Find(string nameOrPath)
		{
			if (nameOrPath.Length > 1 && nameOrPath[0] == '"' && nameOrPath[nameOrPath.Length - 1] == '"')
				return GameObject.live.Where(g => g.activeInHierarchy).Reverse().FirstOrDefault(g => g.components.Any(c => text(c) == nameOrPath.Trim('"')));
			return GameObject.live.Where(g => g.activeInHierarchy).Reverse()
				.FirstOrDefault(g => g.name == nameOrPath || g.transform.GetPath().EndsWith("/" + nameOrPath) || g.transform.GetPath() == nameOrPath);
		}

		/// <summary>Taps an object as a finger on the screen at its position does: the touch goes to the first object from it
		/// upward that takes touches (as to the collider under the finger), OnPress(true), OnPress(false), then OnClick.</summary>
		public static bool Tap(string nameOrPath)
		{
			GameObject go = Find(nameOrPath);
			if (go == null) return false;
			Tap(go);
			return true;
		}
		/// <summary>Raised before a tap with the touched object and the one that receives it (NGUI's UICamera records the hit).</summary>
		public static event Action<GameObject, GameObject> Tapping;
		public static void Tap(GameObject go)
		{
			GameObject receiver = go;
			while (receiver.transform.parent != null && !takesTouches(receiver)) receiver = receiver.transform.parent.gameObject;
			if (!takesTouches(receiver)) receiver = go;
			Tapping?.Invoke(go, receiver);
			Input.Tap();
			receiver.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			if (receiver) receiver.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (receiver) receiver.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			PlayerLoop.Step();
		}
		static bool takesTouches(GameObject go)
		{
			return go.components.OfType<MonoBehaviour>().Any(m => Messages.Find(m.GetType(), "OnClick") != null || Messages.Find(m.GetType(), "OnPress") != null);
		}

		/// <summary>The screen as text: the active objects that show a text or take a tap, with their texts.</summary>
		public static string ScreenText()
		{
			var sb = new StringBuilder();
			foreach (GameObject root in GameObject.live.Where(g => g.transform.parent == null && g.activeInHierarchy).ToArray())
				print(root, 0, sb);
			return sb.ToString();
		}

		/// <summary>What a person hears: the clips of the audio sources playing unmuted, one a line.</summary>
		public static string SoundsText()
		{
			var sb = new StringBuilder();
			foreach (AudioSource source in GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<AudioSource>()).ToArray())
				if (source.enabled && source.isPlaying && !source.mute) sb.AppendLine(source.clip.name);
			return sb.ToString();
		}

		static string text(Component c)
		{
			PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.PropertyType == typeof(string) ? p.GetValue(c) as string : null;
		}
		static bool clickable(GameObject go) { return go.components.OfType<MonoBehaviour>().Any(m => Messages.Find(m.GetType(), "OnClick") != null); }
		/// <summary>Takes no taps: a component of it is not enabled by NGUI's isEnabled (on a device, its collider is off).</summary>
		static bool disabled(GameObject go) { return go.components.OfType<MonoBehaviour>().Any(m => m.GetType().GetProperty("isEnabled")?.GetValue(m) is false); }
		static bool shows(GameObject go) { return go.activeInHierarchy && (clickable(go) || go.components.Any(c => !string.IsNullOrEmpty(text(c))) || go.transform.children.Any(c => shows(c.gameObject))); }

		static void print(GameObject go, int depth, StringBuilder sb)
		{
			if (!shows(go)) return;
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.components) { string t = text(c); if (!string.IsNullOrEmpty(t)) sb.Append(" \"").Append(t.Replace("\n", "\\n")).Append('"'); }
			if (clickable(go)) sb.Append(disabled(go) ? " [disabled]" : " [tap]");
			sb.AppendLine();
			foreach (Transform child in go.transform.children.ToArray()) print(child.gameObject, depth + 1, sb);
		}

		/// <summary>Destroys every object and resets the clock, input and scenes, for a fresh start.</summary>
		public static void Reset() { PlayerLoop.Reset(); }
	}
}
