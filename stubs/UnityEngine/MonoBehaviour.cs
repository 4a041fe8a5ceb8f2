// Stand-in for the Unity engine: MonoBehaviour, its messages found by reflection, Invoke, coroutines
// and the player loop on a simulated clock (PlayerLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs behaviours in a host-driven loop: each PlayerLoop.Step advances the simulated clock,
	/// sends Start to newly enabled behaviours, fires due Invoke timers, then sends Update, resumes
	/// ready coroutines, sends LateUpdate, resumes end-of-frame coroutines and runs queued actions,
	/// and finally performs delayed destroys. Messages are found by reflection and cached per type
	/// and name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, startQueued;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<PlayerLoop.Timer> invokes = new List<PlayerLoop.Timer>();
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine, null);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			var co = new Coroutine(this, routine, methodName);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Finish(); coroutines.Remove(routine); } }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.Where(c => c.Runs(routine)).ToArray()) StopCoroutine(c); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToArray()) StopCoroutine(c); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c); }

		public void Invoke(string methodName, float time) { invokes.Add(new PlayerLoop.Timer { method = methodName, due = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new PlayerLoop.Timer { method = methodName, due = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(t => t.method == methodName); }
		public bool IsInvoking() { return invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return invokes.Any(t => t.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress is 0 until completion and then 1, with none of the intermediate values Unity
		/// reports while loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// Not consulted by the scene load here; Unity holds activation at 0.9 progress while this
		/// is false.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Complete() { isDone = true; completed?.Invoke(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}
		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
		internal void Finish() { done = true; stack.Clear(); }
		internal bool WaitsForEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }

		internal bool Ready()
		{
			switch (waitingOn)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= waitUntil;
				case WaitForEndOfFrame _: return false;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				// Anything else, WaitForFixedUpdate included, resumes on the next frame, since
				// there is no physics step here.
				default: return true;
			}
		}

		internal void Step()
		{
			waitingOn = null;
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(); break; }
				if (done) break;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = y;
				if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
			done = true;
			owner.coroutines.Remove(this);
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return cache[(type, name)] = m;
		}

		// Sends a message: runs the method if the behaviour has one. A returned IEnumerator runs as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { withArg || arg != null ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object result = m.Invoke(m.IsStatic ? null : mb, args);
				if (result is IEnumerator routine && mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
	}

	/// <summary>The player loop: frames on a simulated clock, messages, coroutines, timers, destruction, scene loads.</summary>
	public static class PlayerLoop
	{
		internal class Timer { public string method; public float due; public float repeat; }
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> endOfFrame = new List<Action>();
		/// <summary>Work the host runs at the start of each frame (before Start and Update).</summary>
		public static event Action BeforeFrame;

		internal static void ComponentAdded(Component c, bool activate = true)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (activate && c.gameObject.activeInHierarchy) Activate(mb);
			}
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enabled(mb);
		}

		internal static void Enabled(MonoBehaviour mb)
		{
			if (!mb.awoken) { Activate(mb); return; }
			Messages.Send(mb, "OnEnable");
			if (!mb.started) mb.startQueued = true;
		}

		internal static void Disabled(MonoBehaviour mb)
		{
			if (!mb.awoken) return;
			Messages.Send(mb, "OnDisable");
		}

		internal static void Destroyed(MonoBehaviour mb)
		{
			if (mb.awoken) Messages.Send(mb, "OnDestroy");
			mb.StopAllCoroutines();
			mb.invokes.Clear();
			behaviours.Remove(mb);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			// Children first when disabling, parents first when enabling, as Unity does.
			if (active)
			{
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) { if (!mb.awoken) Activate(mb); else if (mb.enabled) Enabled(mb); }
				foreach (Transform child in go.transform.children.ToArray())
					if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, true);
			}
			else
			{
				foreach (Transform child in go.transform.children.ToArray())
					if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, false);
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && mb.enabled) { Disabled(mb); mb.StopAllCoroutines(); }
			}
		}

		internal static void ScheduleDestroy(Object obj, float due) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, due)); }
		internal static void AtEndOfFrame(Action action) { endOfFrame.Add(action); }

		static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			WWW.WaitForPending();
			// No FixedUpdate or OnGUI message is sent in any frame, unlike in Unity's loop.
			Time.Advance();
			BeforeFrame?.Invoke();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.startQueued && !mb.started && Running(mb)) { mb.started = true; mb.startQueued = false; Messages.Send(mb, "Start"); }
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!Running(mb)) continue;
				foreach (Timer t in mb.invokes.Where(t => t.due <= Time.time).ToArray())
				{
					if (t.repeat >= 0) t.due += Math.Max(t.repeat, Time.deltaTime); else mb.invokes.Remove(t);
					Messages.Send(mb, t.method);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Running(mb)) Messages.Send(mb, "Update");
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Running(mb))
					foreach (Coroutine co in mb.coroutines.ToArray()) if (!co.done && !co.WaitsForEndOfFrame && co.Ready()) co.Step();
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Running(mb)) Messages.Send(mb, "LateUpdate");
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Running(mb))
					foreach (Coroutine co in mb.coroutines.ToArray()) if (!co.done && co.WaitsForEndOfFrame) co.Step();
			Action[] actions = endOfFrame.ToArray();
			endOfFrame.Clear();
			foreach (Action a in actions) a();
			foreach (var pair in pendingDestroy.ToArray())
				if (pair.Value <= Time.time) { pendingDestroy.Remove(pair); Object.DestroyImmediate(pair.Key); }
		}

		/// <summary>Sends a message to every live behaviour (e.g. OnApplicationPause, OnApplicationQuit).</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Running(mb)) Messages.Send(mb, message, arg, arg != null);
		}

		/// <summary>Destroys every object and forgets all engine state (for a fresh start in tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.live.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			GameObject.live.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			endOfFrame.Clear();
			BeforeFrame = null;
			Time.ResetClock();
			Input.Reset();
			Application.ResetState();
		}
	}
}
