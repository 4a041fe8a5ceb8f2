// Stand-in for the Unity engine: Animator, AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController,
// the legacy Animation, AnimationClip and AnimationCurve/Keyframe. Nothing is drawn: states, parameters and clip
// times are kept on the simulated clock; a state or clip lasts its clip's length (1 s when there is no clip).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Settable here, defaulting to 1 s; in Unity a clip's length is read-only and comes from
		/// its curves.
		/// </summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>
		/// Settable here; in Unity this list is read-only and comes from the controller asset.
		/// </summary>
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
		internal float LengthOf(string state)
		{
			AnimationClip clip = animationClips.FirstOrDefault(c => c != null && c.name == state);
			return clip != null ? clip.length : 1f;
		}
	}

	public struct AnimatorStateInfo
	{
		internal int full, shortHash;
		internal float time, len;
		public int fullPathHash { get { return full; } }
		public float normalizedTime { get { return time; } }
		public float length { get { return len; } }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == full || h == shortHash; }
	}

	public abstract class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Find(type, "Awake")?.Invoke(so, null);
			Messages.Find(type, "OnEnable")?.Invoke(so, null);
			return so;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	/// <summary>Keeps the played state and the parameters. There is no state graph (controller art): a trigger is
	/// kept until reset, it moves no state. A state finishes after its length: normalizedTime passes 1 and the
	/// state's behaviours get OnStateExit.</summary>
	public class Animator : Behaviour
	{
		static readonly List<Animator> watched = new List<Animator>();
		Animator owner;   // a clone (shallow copy) starts with its own parameters and behaviours
		Dictionary<string, object> parameterValues;
		List<StateMachineBehaviour> behaviourList;
		string state = "";
		float stateStart;
		bool exited;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		Dictionary<string, object> values { get { own(); return parameterValues; } }
		List<StateMachineBehaviour> behaviours { get { own(); return behaviourList; } }
		void own()
		{
			if (owner == this) return;
			owner = this;
			parameterValues = new Dictionary<string, object>();
			behaviourList = new List<StateMachineBehaviour>();
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		/// <summary>
		/// The layer argument is ignored and every behaviour call passes layer 0, whereas Unity
		/// plays the state on the layer asked for.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			// The exit and enter messages go out at once inside Play here; in Unity the new state
			// starts at the animator's next update, and the behaviours are called then.
			if (!exited) notify((b, i) => b.OnStateExit(this, i, 0));
			state = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			stateStart = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime) * length;
			exited = false;
			watch();
			notify((b, i) => b.OnStateEnter(this, i, 0));
		}
		public void StopPlayback() { }

		float length { get { return runtimeAnimatorController != null ? runtimeAnimatorController.LengthOf(state.Substring(state.LastIndexOf('.') + 1)) : 1f; } }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = length;
			return new AnimatorStateInfo
			{
				full = state == "" ? 0 : StringToHash(state),
				shortHash = state == "" ? 0 : StringToHash(state.Substring(state.LastIndexOf('.') + 1)),
				time = (Time.time - stateStart) / len,
				len = len
			};
		}

		public void SetTrigger(string name) { values[name] = true; }
		public void ResetTrigger(string name) { values[name] = false; }
		/// <summary>
		/// A parameter name the animator lacks is simply stored here; Unity logs a warning that the
		/// parameter does not exist and changes nothing.
		/// </summary>
		public void SetBool(string name, bool value) { values[name] = value; }
		public bool GetBool(string name) { return values.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { values[name] = value; }
		public void SetFloat(string name, float value) { values[name] = value; }

		/// <summary>The controller's behaviours are art the stand-in lacks: asked for one it has not, it makes it.</summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T found = behaviours.OfType<T>().FirstOrDefault();
			if (found == null) { found = ScriptableObject.CreateInstance<T>(); behaviours.Add(found); }
			watch();
			return found;
		}

		void notify(Action<StateMachineBehaviour, AnimatorStateInfo> call)
		{
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			foreach (StateMachineBehaviour b in behaviours.ToArray()) call(b, info);
		}

		void watch()
		{
			if (!watched.Contains(this)) watched.Add(this);
			PlayerLoop.BeforeFrame -= tick;
			PlayerLoop.BeforeFrame += tick;
		}

		static void tick()
		{
			foreach (Animator a in watched.ToArray())
			{
				if (a == null) { watched.Remove(a); continue; }
				if (a.exited || !a.isActiveAndEnabled) continue;
				if (a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) { a.exited = true; a.notify((b, i) => b.OnStateExit(a, i, 0)); }
				else a.notify((b, i) => b.OnStateUpdate(a, i, 0));
			}
		}
	}

	/// <summary>The legacy Animation: plays its clips by name for their length (a clip it lacks does not play).</summary>
	public class Animation : Behaviour
	{
		string playing, queued;
		float startedAt;

		public AnimationClip clip { get; set; }
		public AnimationClip[] clips { get; set; } = new AnimationClip[0];
		public WrapMode wrapMode { get; set; }

		AnimationClip find(string name) { return clip != null && clip.name == name ? clip : clips.FirstOrDefault(c => c != null && c.name == name); }

		public bool isPlaying
		{
			get
			{
				if (playing == null) return false;
				AnimationClip c = find(playing);
				if (c == null) return false;
				if (wrapMode == WrapMode.Loop || c.wrapMode == WrapMode.Loop) return true;
				float end = startedAt + c.length;
				if (Time.time < end) return true;
				if (queued == null) return false;
				playing = queued; queued = null; startedAt = end;
				return isPlaying;
			}
		}
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			if (find(animation) == null) return false;
			playing = animation; queued = null; startedAt = Time.time;
			return true;
		}
		public void PlayQueued(string animation)
		{
			if (isPlaying) queued = animation;
			else Play(animation);
		}
		public void Stop() { playing = queued = null; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	/// <summary>A curve of keyframes evaluated as Unity does: cubic Hermite between keys with their tangents,
	/// clamped before the first and after the last key.</summary>
	public class AnimationCurve
	{
		List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get { return list.ToArray(); } set { list = value.OrderBy(k => k.time).ToList(); } }
		public Keyframe this[int index] { get { return list[index]; } }

		public int MoveKey(int index, Keyframe key)
		{
			list.RemoveAt(index);
			int at = list.FindIndex(k => k.time > key.time);
			if (at < 0) at = list.Count;
			list.Insert(at, key);
			return at;
		}

		public float Evaluate(float time)
		{
			if (list.Count == 0) return 0f;
			if (time <= list[0].time) return list[0].value;
			if (time >= list[list.Count - 1].time) return list[list.Count - 1].value;
			int i = list.FindIndex(k => k.time > time) - 1;
			Keyframe a = list[i], b = list[i + 1];
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}
}
