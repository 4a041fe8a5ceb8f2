// Stand-in for NGUI (Tasharen Entertainment): EventDelegate (the delegate lists buttons run), UIEventListener
// (per-object event delegates fed by UICamera's messages), NGUITools and Localization.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>A call to run on an event: a delegate, or a target behaviour and method name (as an inspector sets it).</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	public bool oneShot;
	Callback mCachedCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }

	public bool isValid { get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public void Set(Callback call)
	{
		mCachedCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = mTarget != null ? call.Method.Name : null;
	}

	public bool Execute()
	{
		if (mCachedCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			MethodInfo m = null;
			for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			MonoBehaviour target = mTarget;
			if (m != null) mCachedCallback = m.ReturnType == typeof(void) ? (Callback)Delegate.CreateDelegate(typeof(Callback), target, m) : () => m.Invoke(target, null);
		}
		if (mCachedCallback == null) return false;
		mCachedCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback callback)
			return callback.Equals(mCachedCallback) || (mTarget != null && mTarget == callback.Target as MonoBehaviour && mMethodName == callback.Method.Name);
		if (obj is EventDelegate del) return ReferenceEquals(this, del) || (mTarget == del.mTarget && mMethodName == del.mMethodName && (mTarget != null || mCachedCallback == del.mCachedCallback));
		return false;
	}
	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	/// <summary>Runs every delegate of the list in order (one-shot ones are removed after running).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try { del.Execute(); }
				catch (Exception ex) { Debug.LogException(ex); }
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	/// <summary>Adds a delegate for the callback, unless the list has one for it already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		return false;
	}
}

/// <summary>Turns the messages UICamera sends to an object (OnClick, OnPress, OnDrag...) into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public static class NGUITools
{
	/// <summary>Instantiates the prefab as a child of the parent, reset to the parent's origin and layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>One more than the highest widget depth under the object.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	public static void Destroy(UnityEngine.Object obj)
	{
		if (!obj) return;
		if (obj is GameObject go) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state) { if (go) go.SetActive(state); }
	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform) child.gameObject.SetActive(state);
	}
}

/// <summary>Reads the game's localization file (Resources/Localization, NGUI's CSV form: a "KEY,English,..."
/// header, then one key per line) and answers in the chosen language; a missing key answers itself.</summary>
public static class Localization
{
	static Dictionary<string, string[]> entries;
	static string[] languages = new string[0];
	static string current;

	static void load()
	{
		if (entries != null) return;
		entries = new Dictionary<string, string[]>();
		var asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		using (var reader = new StringReader(asset.text))
		{
			List<string> header = readLine(reader);
			if (header == null || header.Count < 2) return;
			languages = header.GetRange(1, header.Count - 1).ToArray();
			for (List<string> row = readLine(reader); row != null; row = readLine(reader))
				if (row.Count > 1 && row[0] != "") entries[row[0]] = row.GetRange(1, row.Count - 1).ConvertAll(v => v.Replace("\\n", "\n")).ToArray();
		}
	}

	// One CSV record: fields split on commas, quoted fields may hold commas, doubled quotes and line breaks.
	static List<string> readLine(StringReader reader)
	{
		string line = reader.ReadLine();
		if (line == null) return null;
		var fields = new List<string>();
		var sb = new StringBuilder();
		bool quoted = false;
		for (int i = 0; ; i++)
		{
			if (i == line.Length)
			{
				if (!quoted) break;
				string next = reader.ReadLine();
				if (next == null) break;
				sb.Append('\n'); line = next; i = -1; continue;
			}
			char c = line[i];
			if (quoted)
			{
				if (c != '"') sb.Append(c);
				else if (i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { fields.Add(sb.ToString()); sb.Clear(); }
			else sb.Append(c);
		}
		fields.Add(sb.ToString());
		return fields;
	}

	/// <summary>The language in use: the one saved in PlayerPrefs ("Language"), else the file's first.</summary>
	public static string language
	{
		get
		{
			load();
			if (current == null) current = PlayerPrefs.GetString("Language", languages.Length > 0 ? languages[0] : "English");
			return current;
		}
		set { current = value; PlayerPrefs.SetString("Language", value); }
	}

	public static string Get(string key)
	{
		load();
		int index = Array.IndexOf(languages, language);
		if (key != null && entries.TryGetValue(key, out string[] values)) return index >= 0 && index < values.Length ? values[index] : values[0];
		return key;
	}

	public static string Localize(string key) { return Get(key); }
}
