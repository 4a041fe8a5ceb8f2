// Stand-in for DOTween (Demigiant): tweens, sequences and the Transform shortcuts the game calls. Tweens move their
// target on the simulated clock, run from UnityEngine.PlayerLoop.BeforeFrame, fire OnComplete and are then killed
// (DOTween's default auto-kill). A tween whose target object is destroyed is killed (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	/// <summary>
	/// This Ease lacks the Flash family and the internal values that DOTween's Ease ends with, so
	/// code naming them won't compile against it.
	/// </summary>
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}
	public enum LoopType { Restart, Yoyo, Incremental }
	public delegate void TweenCallback();

	public abstract class Tween
	{
		static readonly List<Tween> running = new List<Tween>();
		internal object target;
		internal float duration, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool started, completed, killed;
		internal TweenCallback onComplete;
		internal Sequence sequence;

		protected Tween()
		{
			running.Add(this);
			PlayerLoop.BeforeFrame -= tick;
			PlayerLoop.BeforeFrame += tick;
		}

		internal float fullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }
		internal abstract void Startup();
		/// <summary>Applies the tween at a time within one loop (Yoyo already folded in).</summary>
		internal abstract void Apply(float time, int loop);

		int loopOf(float p)
		{
			if (duration <= 0f) return Math.Max(loops, 1) - 1;
			int loop = (int)(p / duration);
			return loops > 0 && loop >= loops ? loops - 1 : loop;
		}

		internal void Goto(float p)
		{
			if (killed) return;
			if (!started) { started = true; Startup(); }
			float total = fullDuration;
			if (p > total) p = total;
			int loop = loopOf(p);
			position = p;
			float local = duration <= 0f ? 0f : p - loop * duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
			Apply(local, loop);
			if (p >= total && !completed)
			{
				completed = true;
				onComplete?.Invoke();
				if (sequence == null) Kill();
			}
		}

		static void tick()
		{
			foreach (Tween t in running.ToArray())
			{
				if (t.killed || t.sequence != null) { running.Remove(t); continue; }
				if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }
				try { t.Goto(t.position + Time.deltaTime); }
				catch (Exception e) { Debug.LogException(e); t.Kill(); }
			}
		}

		internal void Kill()
		{
			killed = true;
			running.Remove(this);
		}
	}

	public abstract class Tweener : Tween { }

	sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly T endValue;
		T startValue;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp;
		}
		internal override void Startup() { startValue = getter(); }
		internal override void Apply(float time, int loop)
		{
			float f = duration > 0f ? EaseManager.Evaluate(ease, time / duration) : 1f;
			if (loopType == LoopType.Incremental) f += loop;
			setter(lerp(startValue, endValue, f));
		}
	}

	/// <summary>Tweens and callbacks on one timeline; nested tweens are driven by the sequence.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> tweens = new List<KeyValuePair<float, Tween>>();
		readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
		float lastAdded, lastTime = -1f;

		internal Sequence() { }

		public Sequence Append(Tween t) { return insert(duration, t); }
		/// <summary>Adds the tween at the start of the last thing added.</summary>
		public Sequence Join(Tween t) { return insert(lastAdded, t); }
		Sequence insert(float atPosition, Tween t)
		{
			t.sequence = this;
			tweens.Add(new KeyValuePair<float, Tween>(atPosition, t));
			lastAdded = atPosition;
			duration = Math.Max(duration, atPosition + (t.loops < 0 ? t.duration : t.fullDuration));
			return this;
		}
		public Sequence AppendCallback(TweenCallback callback)
		{
			callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
			lastAdded = duration;
			return this;
		}
		public Sequence PrependInterval(float interval)
		{
			for (int i = 0; i < tweens.Count; i++) tweens[i] = new KeyValuePair<float, Tween>(tweens[i].Key + interval, tweens[i].Value);
			for (int i = 0; i < callbacks.Count; i++) callbacks[i] = new KeyValuePair<float, TweenCallback>(callbacks[i].Key + interval, callbacks[i].Value);
			duration += interval;
			lastAdded += interval;
			return this;
		}

		internal override void Startup() { }
		internal override void Apply(float time, int loop)
		{
			foreach (var c in callbacks) if (c.Key > lastTime && c.Key <= time) c.Value();
			foreach (var t in tweens)
				if (time >= t.Key && !t.Value.completed) t.Value.Goto(Math.Min(time - t.Key, t.Value.fullDuration));
			lastTime = time;
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() { return new Sequence(); }
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Tweener axis(Transform target, int index, float endValue, float duration, bool snapping)
		{
			Tweener t = DOTween.To(() => target.position[index], v =>
			{
				Vector3 p = target.position;
				p[index] = snapping ? Mathf.Round(v) : v;
				target.position = p;
			}, endValue, duration);
			t.target = target;
			return t;
		}
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return axis(target, 0, endValue, duration, snapping); }
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return axis(target, 1, endValue, duration, snapping); }
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Vector3.LerpUnclamped) { target = target };
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>Robert Penner's easing equations, for DOTween's Ease and HOTween's EaseType.</summary>
	internal static class EaseManager
	{
		internal static float Evaluate(Ease ease, float t)
		{
			// Unset evaluates as Linear here, whereas DOTween's evaluation treats Unset, like any
			// unmatched value, as OutQuad.
			if (ease <= Ease.Linear) return t;
			int family = ((int)ease - 2) / 3, mode = ((int)ease - 2) % 3;
			if (mode == 0) return easeIn(family, t);
			if (mode == 1) return 1f - easeIn(family, 1f - t);
			return t < 0.5f ? easeIn(family, 2f * t) * 0.5f : 1f - easeIn(family, 2f - 2f * t) * 0.5f;
		}

		static float easeIn(int family, float t)
		{
			const float back = 1.70158f, period = 0.3f;
			switch (family)
			{
				case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
				case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				case 7: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - period / 4) * 2 * Math.PI / period));
				case 8: return t * t * ((back + 1) * t - back);
				default: return 1f - bounceOut(1f - t);
			}
		}

		static float bounceOut(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
