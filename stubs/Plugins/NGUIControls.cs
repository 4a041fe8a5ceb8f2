// Stand-in for NGUI (Tasharen Entertainment): buttons, toggles, sliders, inputs, grids, scroll views, sprite
// animations and the cameras (UIButton, UIToggle, UISlider, UIInput, UIGrid, UIScrollView, UISpriteAnimation,
// UIDraggableCamera, UIDragCamera, UICamera). A tap is the OnPress/OnClick messages UICamera sends to an object.
// Where the game's NGUI was customised (UISpriteAnimation.PlayWithCallback, UIDraggableCamera focusing), the
// members follow the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }
	protected State mState;

	public State state { get { return mState; } set { SetState(value, false); } }
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
	public virtual void SetState(State state, bool instant) { mState = state; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Clickable while enabled with its collider enabled; a button without a collider (no art here)
	/// counts by its enabled flag alone.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			if (c != null) return c.enabled;
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = GetComponent<Collider>();
			Collider2D c2 = GetComponent<Collider2D>();
			if (c != null) c.enabled = value;
			else if (c2 != null) c2.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIImageButton : MonoBehaviour
{
	/// <summary>Its collider's enabled flag (its own, when it has no collider).</summary>
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c != null ? c.enabled : enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; else enabled = value; }
	}
}

public class UIToggle : UIWidgetContainer
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;
	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool started, active;

	public bool value
	{
		get { return started ? active : startsActive; }
		set { if (!started) startsActive = value; else if (group == 0 || value || optionCanBeNone) Set(value); }
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start()
	{
		if (started) return;
		active = !startsActive;
		started = true;
		Set(startsActive);
	}
	void OnClick() { if (enabled) value = !value; }

	/// <summary>Sets the state; switching one of a group on switches the others off; onChange runs with current set.</summary>
	public void Set(bool state)
	{
		if (!started) { active = startsActive = state; return; }
		if (active == state) return;
		if (group != 0 && state)
			foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		active = state;
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	/// <summary>A value from 0 to 1; a change runs onChange with current set.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";

	/// <summary>Submits the typed text (Return on the input): runs onSubmit with current set.</summary>
	public void Submit()
	{
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}

	/// <summary>The text typed in; it shows on the label, and a change runs onChange with current set.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			if (label != null) label.text = value;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

/// <summary>Lays out its active children in a grid of cellWidth by cellHeight, maxPerLine to a line (0: one line).</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow { get; set; }

	void Start() { Reposition(); }
	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}

	public void Reposition()
	{
		var children = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
		for (int i = 0; i < children.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
			int x = arrangement == Arrangement.Horizontal ? pos : line, y = arrangement == Arrangement.Horizontal ? line : pos;
			children[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, children[i].localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIWidget.Pivot contentPivot { get; set; } = UIWidget.Pivot.TopLeft;
	/// <summary>Scrolls back to the start; nothing scrolls here (no drags), so the content is there already.</summary>
	public void ResetPosition() { }
}

/// <summary>Flips frames firstFrame..lastFrame (or one second's worth) at framesPerSecond, after startDelay and
/// before endDelay. Play and PlayWithCallback start it and hand back an enumerator that runs until one pass ends
/// (then the callback runs; a looping animation goes on playing).</summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	public bool autoPlay;
	public int firstFrame;
	public int lastFrame;
	public float startDelay;
	public float endDelay;
	bool playing;
	float startedAt;

	float length
	{
		get
		{
			int frames = lastFrame >= firstFrame && lastFrame > 0 ? lastFrame - firstFrame + 1 : framesPerSecond;
			return startDelay + (framesPerSecond > 0 ? frames / (float)framesPerSecond : 0f) + endDelay;
		}
	}
	public bool isPlaying { get { return playing && (loop || Time.unscaledTime - startedAt < length); } }

	void Start() { if (autoPlay) Play(); }

	public IEnumerator Play() { return PlayWithCallback(null); }
	public IEnumerator PlayWithCallback(Action callback)
	{
		playing = true;
		startedAt = Time.unscaledTime;
		return wait(callback);
	}
	IEnumerator wait(Action callback)
	{
		float end = startedAt + length;
		while (playing && Time.unscaledTime < end) yield return null;
		if (playing && callback != null) callback();
	}
}

/// <summary>A camera moved by drags (on its UIDragCamera objects) and, as the game's version has it, focused on a
/// target: FocusOnObjectOffset glides it to the target's height plus an offset in half a second.</summary>
public class UIDraggableCamera : MonoBehaviour
{
	const float focusTime = 0.5f;
	public Transform rootForBounds { get; set; }
	public Vector2 scale = Vector2.one;
	public bool IgnorePressInput;
	public Vector2 currentMomentum { get; set; }
	bool focusing;
	float focusStart;
	Vector3 focusFrom, focusTo;

	public void Press(bool isPressed) { if (isPressed && !IgnorePressInput) currentMomentum = Vector2.zero; }
	public void Drag(Vector2 delta)
	{
		if (IgnorePressInput) return;
		var offset = new Vector3(-delta.x * scale.x, -delta.y * scale.y, 0f);
		transform.localPosition += offset;
	}

	public void FocusOnObjectOffset(Transform target, float offset)
	{
		focusFrom = transform.position;
		focusTo = new Vector3(focusFrom.x, target.position.y + offset, focusFrom.z);
		focusStart = Time.time;
		focusing = true;
		currentMomentum = Vector2.zero;
	}
	public bool CheckIsFocusing() { return focusing; }

	void Update()
	{
		if (!focusing) return;
		float t = (Time.time - focusStart) / focusTime;
		transform.position = Vector3.Lerp(focusFrom, focusTo, t);
		if (t >= 1f) focusing = false;
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera { get; set; }
	void OnPress(bool isPressed) { if (enabled && draggableCamera != null) draggableCamera.Press(isPressed); }
	void OnDrag(Vector2 delta) { if (enabled && draggableCamera != null) draggableCamera.Drag(delta); }
}

/// <summary>A tap from the host hits the screen at the touched object's position: UICamera records that hit.</summary>
static class UICameraTaps
{
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Listen()
	{
		EngineHost.Tapping += (touched, receiver) =>
			UICamera.lastHit = new RaycastHit { point = touched.transform.position, collider = receiver.GetComponent<Collider>() };
	}
}

/// <summary>NGUI's event camera. The host taps objects directly (OnPress/OnClick); ProcessTouch sends the same
/// messages for the current touch.</summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
		public Camera pressedCam;
	}

	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
	static Camera currentCameraValue;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition;

	/// <summary>The camera of the event being sent; outside an event, the first event camera's (or the main one).</summary>
	public static Camera currentCamera
	{
		get
		{
			if (currentCameraValue != null) return currentCameraValue;
			UICamera first = FindObjectOfType<UICamera>();
			Camera cam = first != null ? first.GetComponent<Camera>() : null;
			return cam != null ? cam : Camera.main;
		}
		set { currentCameraValue = value; }
	}

	public static MouseOrTouch GetTouch(int id)
	{
		if (!touches.TryGetValue(id, out MouseOrTouch touch)) touches[id] = touch = new MouseOrTouch();
		return touch;
	}
	public static void RemoveTouch(int id) { touches.Remove(id); }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Sends OnPress(true) to the current touch's object when pressed, and OnPress(false) then OnClick
	/// (if still over the pressed object) when released.</summary>
	public void ProcessTouch(bool pressed, bool unpressed)
	{
		MouseOrTouch touch = currentTouch;
		if (touch == null) return;
		currentCameraValue = touch.pressedCam ?? GetComponent<Camera>();
		lastTouchPosition = touch.pos;
		if (pressed)
		{
			touch.pressed = touch.current;
			Notify(touch.pressed, "OnPress", true);
		}
		if (unpressed)
		{
			GameObject was = touch.pressed;
			Notify(was, "OnPress", false);
			if (was != null && was == touch.current) Notify(was, "OnClick", null);
			touch.pressed = null;
		}
		currentCameraValue = null;
	}
}
