// Stand-in for HOTween (Holoville) and its visual editor's HOTweenComponent: tweens move their target's named
// properties or fields (found by reflection) on the simulated clock, run from UnityEngine.PlayerLoop.BeforeFrame,
// and fire their callbacks. A tween whose target object is destroyed is killed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using DG.Tweening.Core;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic,
		EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseInExpo, EaseOutExpo, EaseInOutExpo,
		EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic, EaseInBack, EaseOutBack, EaseInOutBack,
		EaseInBounce, EaseOutBounce, EaseInOutBounce
	}
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum CallbackType { OnStart, OnUpdate, OnStepComplete, OnComplete, OnPause, OnPlay }

	public class TweenEvent
	{
		internal TweenEvent(ABSTweenComponent tween, object[] parms) { this.tween = tween; this.parms = parms; }
		public ABSTweenComponent tween { get; private set; }
		public object[] parms { get; private set; }
	}

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal readonly List<Action<ABSTweenComponent>> callbacks = new List<Action<ABSTweenComponent>>();
		internal string id = "";
		internal EaseType easeType = HOTween.defEaseType;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool autoKill = true, paused;

		public TweenParms Prop(string p_propName, object p_endVal) { props.Add(new KeyValuePair<string, object>(p_propName, p_endVal)); return this; }
		public TweenParms Id(string p_id) { id = p_id; return this; }
		public TweenParms Ease(EaseType p_easeType) { easeType = p_easeType; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Loops(int p_loops) { loops = p_loops; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public TweenParms AutoKill(bool p_active) { autoKill = p_active; return this; }
		public TweenParms Pause() { paused = true; return this; }
		public TweenParms Pause(bool p_pause) { paused = p_pause; return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallback p_function) { callbacks.Add(t => t.ApplyCallback(CallbackType.OnStart, p_function)); return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function) { callbacks.Add(t => t.ApplyCallback(CallbackType.OnUpdate, p_function)); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { callbacks.Add(t => t.ApplyCallback(CallbackType.OnComplete, p_function)); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms) { callbacks.Add(t => t.ApplyCallback(CallbackType.OnComplete, p_function, p_funcParms)); return this; }
	}

	public static class HOTween
	{
		public static EaseType defEaseType = EaseType.EaseOutQuad;
		internal static readonly List<Tweener> tweens = new List<Tweener>();
		internal static bool overwriteManager;

		/// <summary>From now on a starting tween takes over the properties other tweens move on its target.</summary>
		public static void EnableOverwriteManager(bool p_logWarnings) { overwriteManager = true; }

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, false); }
		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}
		/// <summary>Sends the target's properties to the given values at once and tweens them back to where they were.</summary>
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, true); }

		static int each(Func<Tweener, bool> match, Action<Tweener> action)
		{
			Tweener[] found = tweens.Where(t => !t.destroyed && match(t)).ToArray();
			foreach (Tweener t in found) action(t);
			return found.Length;
		}
		public static int Play(string p_id) { return each(t => t.id == p_id, t => t.Play()); }
		public static int Pause(string p_id) { return each(t => t.id == p_id, t => t.Pause()); }
		public static int Kill(object p_target) { return each(t => ReferenceEquals(t.target, p_target), t => t.Kill()); }

		internal static void Track(Tweener t)
		{
			tweens.Add(t);
			PlayerLoop.BeforeFrame -= tick;
			PlayerLoop.BeforeFrame += tick;
		}

		static void tick()
		{
			foreach (Tweener t in tweens.ToArray())
			{
				if (t.destroyed) { tweens.Remove(t); continue; }
				if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
				try { t.Advance(Time.deltaTime); }
				catch (Exception e) { Debug.LogException(e); t.Kill(); }
			}
		}
	}

	/// <summary>Tweens the target's public properties or fields (float, int, Vector2/3/4, Color, Quaternion, Rect).</summary>
	public class Tweener : ABSTweenComponent
	{
		class Prop { public string name; public object end, start; public PropertyInfo property; public FieldInfo field; public Type type; }
		readonly List<Prop> props = new List<Prop>();
		readonly bool isFrom;

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			this.target = target;
			this.duration = duration;
			this.isFrom = isFrom;
			id = parms.id;
			easeType = parms.easeType;
			delay = parms.delay;
			loops = parms.loops;
			loopType = parms.loopType;
			autoKillOnComplete = parms.autoKill;
			isPaused = parms.paused;
			foreach (var p in parms.props)
			{
				var prop = new Prop { name = p.Key };
				prop.property = target.GetType().GetProperty(p.Key, BindingFlags.Instance | BindingFlags.Public);
				if (prop.property == null) prop.field = target.GetType().GetField(p.Key, BindingFlags.Instance | BindingFlags.Public);
				prop.type = prop.property?.PropertyType ?? prop.field?.FieldType;
				if (prop.type == null) { Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property " + p.Key); continue; }
				prop.end = convert(p.Value, prop.type);
				props.Add(prop);
			}
			foreach (Action<ABSTweenComponent> apply in parms.callbacks) apply(this);
			if (isFrom) { started = true; Startup(); }
			HOTween.Track(this);
		}

		public object target { get; private set; }
		public EaseType easeType { get; set; }

		object get(Prop p) { return p.property != null ? p.property.GetValue(target) : p.field.GetValue(target); }
		void set(Prop p, object v) { if (p.property != null) p.property.SetValue(target, v); else p.field.SetValue(target, v); }

		internal override void Startup()
		{
			if (HOTween.overwriteManager)
				foreach (Tweener other in HOTween.tweens.ToArray())
					if (other != this && !other.destroyed && ReferenceEquals(other.target, target))
					{
						other.props.RemoveAll(o => props.Any(p => p.name == o.name));
						if (other.props.Count == 0) other.Kill();
					}
			foreach (Prop p in props)
			{
				p.start = get(p);
				if (isFrom) { object from = p.end; p.end = p.start; p.start = from; set(p, from); }
			}
		}

		internal override void Apply(float time, int loop)
		{
			// EaseType lists the same curves as DOTween's Ease, in the same order, one place earlier
			float f = duration > 0f ? EaseManager.Evaluate((DG.Tweening.Ease)((int)easeType + 1), time / duration) : 1f;
			if (loopType == LoopType.Incremental) f += loop;
			foreach (Prop p in props) set(p, lerp(p.start, p.end, f, p.type));
		}

		internal static object convert(object v, Type type)
		{
			if (type.IsInstanceOfType(v)) return v;
			if (v is float[] a)
			{
				float at(int i, float d) { return i < a.Length ? a[i] : d; }
				if (type == typeof(Vector2)) return new Vector2(at(0, 0), at(1, 0));
				if (type == typeof(Vector3)) return new Vector3(at(0, 0), at(1, 0), at(2, 0));
				if (type == typeof(Vector4)) return new Vector4(at(0, 0), at(1, 0), at(2, 0), at(3, 0));
				if (type == typeof(Color)) return new Color(at(0, 0), at(1, 0), at(2, 0), at(3, 1));
				return Convert.ChangeType(at(0, 0), type);
			}
			if (v is Vector2 v2 && type == typeof(Vector3)) return (Vector3)v2;
			if (v is Vector3 v3 && type == typeof(Vector2)) return (Vector2)v3;
			return Convert.ChangeType(v, type);
		}

		static object lerp(object a, object b, float t, Type type)
		{
			if (type == typeof(float)) return (float)a + ((float)b - (float)a) * t;
			if (type == typeof(int)) return (int)Math.Round((int)a + ((int)b - (int)a) * (double)t);
			if (type == typeof(Vector3)) return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, t);
			if (type == typeof(Vector2)) return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
			if (type == typeof(Quaternion)) return Quaternion.Lerp((Quaternion)a, (Quaternion)b, t);
			if (type == typeof(Color)) { Color x = (Color)a, y = (Color)b; return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
			if (type == typeof(Vector4)) { Vector4 x = (Vector4)a, y = (Vector4)b; return new Vector4(x.x + (y.x - x.x) * t, x.y + (y.y - x.y) * t, x.z + (y.z - x.z) * t, x.w + (y.w - x.w) * t); }
			if (type == typeof(Rect)) { Rect x = (Rect)a, y = (Rect)b; return new Rect(x.x + (y.x - x.x) * t, x.y + (y.y - x.y) * t, x.width + (y.width - x.width) * t, x.height + (y.height - x.height) * t); }
			// Any type other than the eight above throws here; when the tween is advanced by tick,
			// the exception is logged and the tween is killed. HOTween itself also tweens other
			// types, such as uint, Color32 and string, through its plugins.
			throw new NotSupportedException("HOTween: cannot tween a " + type.Name);
		}
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}

	/// <summary>A tween's clock: delay, loops (Restart, Yoyo, Incremental), pause, go-to and callbacks.</summary>
	public abstract class ABSTweenComponent
	{
		readonly Dictionary<CallbackType, Action> callbacks = new Dictionary<CallbackType, Action>();
		internal bool started;
		float waited, position;

		public string id = "";
		public bool autoKillOnComplete = true;
		public float duration { get; protected set; }
		public float delay { get; protected set; }
		public int loops { get; protected set; } = 1;
		public LoopType loopType { get; protected set; }
		public bool isPaused { get; protected set; }
		public bool isComplete { get; private set; }
		public bool isReversed { get; private set; }
		public bool destroyed { get; private set; }
		public float fullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

		internal abstract void Startup();
		internal abstract void Apply(float time, int loop);

		void fire(CallbackType type) { if (callbacks.TryGetValue(type, out Action a)) a(); }
		public void ApplyCallback(CallbackType p_callbackType, TweenDelegate.TweenCallback p_callback) { callbacks[p_callbackType] = () => p_callback(); }
		public void ApplyCallback(CallbackType p_callbackType, TweenDelegate.TweenCallbackWParms p_callback, params object[] p_callbackParms)
		{
			callbacks[p_callbackType] = () => p_callback(new TweenEvent(this, p_callbackParms));
		}

		int loopOf(float p)
		{
			if (duration <= 0f) return Math.Max(loops, 1) - 1;
			int loop = (int)(p / duration);
			return loops > 0 && loop >= loops ? loops - 1 : loop;
		}

		internal void Advance(float dt)
		{
			if (isPaused || isComplete || destroyed) return;
			if (isReversed)
			{
				goTo(Math.Max(0f, position - dt));
				if (position <= 0f) isPaused = true;
				return;
			}
			if (waited < delay)
			{
				waited += dt;
				if (waited < delay) return;
				dt = waited - delay;
			}
			goTo(position + dt);
		}

		void goTo(float p)
		{
			if (!started) { started = true; Startup(); fire(CallbackType.OnStart); }
			float total = fullDuration;
			if (p > total) p = total;
			int before = loopOf(position), loop = loopOf(p);
			position = p;
			float local = duration <= 0f ? 0f : p - loop * duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
			Apply(local, loop);
			fire(CallbackType.OnUpdate);
			for (int i = before; i < loop; i++) fire(CallbackType.OnStepComplete);
			if (p >= total && !isComplete)
			{
				isComplete = true;
				fire(CallbackType.OnStepComplete);
				fire(CallbackType.OnComplete);
				if (autoKillOnComplete) Kill();
			}
		}

		public void Play() { if (isPaused) { isPaused = false; fire(CallbackType.OnPlay); } }
		public void Pause() { if (!isPaused) { isPaused = true; fire(CallbackType.OnPause); } }
		public void Kill() { destroyed = true; }
		public void Complete() { if (!destroyed && loops >= 0) goTo(fullDuration); }
		/// <summary>Goes back to the start (before the delay) and stays paused.</summary>
		public void Rewind()
		{
			if (destroyed) return;
			position = waited = 0f;
			isComplete = false;
			isPaused = true;
			if (started) Apply(0f, 0);
		}
		public void Restart() { Rewind(); isReversed = false; isPaused = false; }
		/// <summary>Turns the direction of play (a reversed tween plays back to its start, then pauses).</summary>
		public void Reverse(bool p_forcePlay = false)
		{
			isReversed = !isReversed;
			isComplete = false;
			if (p_forcePlay) Play();
		}
		/// <summary>Goes to the given time (past the delay; the end if beyond it) and stays paused or playing as it was.</summary>
		public void GoTo(float p_time)
		{
			if (destroyed) return;
			waited = delay;
			isComplete = false;
			goTo(Math.Max(0f, p_time));
		}
		public void GoToAndPlay(float p_time) { GoTo(p_time); isPaused = false; }
		public IEnumerator WaitForCompletion() { while (!isComplete && !destroyed) yield return null; }
	}
}

/// <summary>The visual editor's component: at Awake it makes the tweens its data describes. Each tween's target is
/// found by path from this object ("" for itself) and by component type name (the first one having the first
/// property, if none is named); an end value is a list of numbers (1 for a number, 2-4 for a vector or colour).</summary>
public class HOTweenComponent : MonoBehaviour
{
	[Serializable]
	public class HOPropData
	{
		public string propName = "";
		public float[] endValue = new float[0];
	}

	[Serializable]
	public class HOTweenData
	{
		public string id = "";
		public string targetPath = "";
		public string targetType = "";
		public float duration = 1f;
		public float delay;
		public int loops = 1;
		public Holoville.HOTween.LoopType loopType;
		public EaseType easeType = EaseType.EaseOutQuad;
		public bool autoPlay = true;
		public bool autoKill;
		public bool isFrom;
		public List<HOPropData> propDatas = new List<HOPropData>();
	}

	public List<HOTweenData> tweenDatas = new List<HOTweenData>();
	public bool destroyAfterSetup;
	[NonSerialized] public List<Tweener> generatedTweeners;

	void Awake()
	{
		generatedTweeners = new List<Tweener>();
		foreach (HOTweenData data in tweenDatas)
		{
			Transform holder = data.targetPath == "" ? transform : transform.Find(data.targetPath);
			if (holder == null || data.propDatas.Count == 0) { Debug.LogWarning("HOTweenComponent " + name + ": no target for tween " + data.id); continue; }
			string first = data.propDatas[0].propName;
			object target = data.targetType != "" ? holder.GetComponent(data.targetType)
				: holder.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetProperty(first) != null || c.GetType().GetField(first) != null);
			if (target == null) { Debug.LogWarning("HOTweenComponent " + name + ": no target for tween " + data.id); continue; }
			var parms = new TweenParms().Id(data.id).Delay(data.delay).Loops(data.loops, data.loopType).Ease(data.easeType).AutoKill(data.autoKill).Pause(!data.autoPlay);
			foreach (HOPropData prop in data.propDatas) parms.Prop(prop.propName, prop.endValue);
			generatedTweeners.Add(data.isFrom ? HOTween.From(target, data.duration, parms) : HOTween.To(target, data.duration, parms));
		}
		if (destroyAfterSetup) Destroy(this);
	}
}
