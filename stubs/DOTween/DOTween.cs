// Stand-in for DOTween (DG.Tweening, outside library): tweens on the engine clock, their settings and DOTween.To.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>What DOTween.To gives: a tweener on a value reached through a getter and a setter.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		internal TweenerCore() { }
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions { }
	public struct FloatOptions { }
	public struct ColorOptions { }
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	// In, Out, InOut for each family, after Linear: the ease's family and kind follow from its place.
	public enum Ease
	{
		Unset, Linear,
		InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Full3D }
	public enum RotateMode { Fast, LocalAxisAdd }

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, waited, elapsed;
		internal Ease ease = Ease.OutQuad;   // DOTween's default ease
		internal AnimationCurve curve;
		internal bool started, killed, from;
		internal int frame;
		internal TweenCallback onComplete;
		internal Action begin, flip;          // read the start value; make it a From tween
		internal Action<float> apply;         // set the value at an eased position (0 = start, 1 = end)

		internal Tween() { DOTween.Add(this); }

		// One frame of the tween's life: its delay, then its start (start value read), then its course.
		internal void Update(float dt)
		{
			if (target is UnityEngine.Object o && UnityEngine.Object.IsNull(o)) { killed = true; return; }
			if (!started)
			{
				waited += dt;
				if (waited < delay - DOTween.Eps) return;
				dt = Math.Max(0, waited - delay);
				Start();
			}
			elapsed += dt;
			bool done = elapsed >= duration - DOTween.Eps;
			apply(Eased(done ? 1 : elapsed / duration));
			if (done) Finish();
		}

		void Start()
		{
			started = true;
			if (!from) begin?.Invoke();
		}

		internal void Complete()
		{
			if (killed) return;
			if (target is UnityEngine.Object o && UnityEngine.Object.IsNull(o)) { killed = true; return; }
			if (!started) Start();
			apply(Eased(1));
			Finish();
		}

		void Finish()
		{
			killed = true;
			if (onComplete == null) return;
			try { onComplete(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		float Eased(float p)
		{
			if (curve != null) return curve.Evaluate(p * curve[curve.length - 1].time);
			return p >= 1 ? 1 : Eases.Evaluate(ease, p);
		}
	}

	public class Tweener : Tween
	{
		internal Tweener() { }

		// Wires a tweener to a value: start read at its start, end given, lerp between them.
		internal static T Setup<T, V>(T t, object target, float duration, Func<V> get, Action<V> set, V end, Func<V, V, float, V> lerp) where T : Tween
		{
			V start = default;
			t.target = target;
			t.duration = duration;
			t.begin = () => start = get();
			t.apply = p => set(lerp(start, end, p));
			t.flip = () => { start = end; end = get(); set(start); };
			return t;
		}
	}

	static class Eases
	{
		const float Back = 1.70158f, Period = 0.3f;

		internal static float Evaluate(Ease e, float t)
		{
			if (e <= Ease.Linear) return t;
			int family = ((int)e - 2) / 3, kind = ((int)e - 2) % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1 - In(family, 1 - t);
			return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
				case 6: return 1 - MathF.Sqrt(Math.Max(0, 1 - t * t));
				case 7: return t <= 0 || t >= 1 ? t : -MathF.Pow(2, 10 * (t - 1)) * MathF.Sin((t - 1 - Period / 4) * 2 * MathF.PI / Period);
				case 8: return t * t * ((Back + 1) * t - Back);
				default: return 1 - OutBounce(1 - t);
			}
		}

		static float OutBounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
	}

	public static class DOTween
	{
		internal const float Eps = 1e-4f;
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			Engine.tickers.Add(Tick);
			Engine.resets.Add(() => tweens.Clear());
		}

		internal static void Add(Tween t)
		{
			t.frame = Time.frameCount;
			tweens.Add(t);
		}

		// Once a frame. A tween made this frame (here too, by a callback) starts with no time gone, so it ends when due.
		static void Tick()
		{
			float dt = Time.deltaTime;
			int f = Time.frameCount;
			for (int i = 0; i < tweens.Count; i++)
			{
				Tween t = tweens[i];
				if (t.killed) continue;
				try { t.Update(t.frame == f ? 0 : dt); }
				catch (Exception e) { t.killed = true; Debug.LogException(e); }
			}
			tweens.RemoveAll(t => t.killed);
		}

		internal static int Kill(object target, bool complete)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed || !ReferenceEquals(t.target, target)) continue;
				n++;
				if (complete)
				{
					try { t.Complete(); }
					catch (Exception e) { t.killed = true; Debug.LogException(e); }
				}
				else t.killed = true;
			}
			return n;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			Tweener.Setup(new TweenerCore<float, float, FloatOptions>(), null, duration, () => getter(), v => setter(v), endValue, (a, b, p) => a + (b - a) * p);

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
			Tweener.Setup(new TweenerCore<int, int, NoOptions>(), null, duration, () => getter(), v => setter(v), endValue, (a, b, p) => (int)MathF.Round(a + (b - a) * p));

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
			Tweener.Setup(new TweenerCore<Color, Color, ColorOptions>(), null, duration, () => getter(), v => setter(v), endValue, (a, b, p) => a + (b - a) * p);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		// A curve the scene left empty (missing art data) eases linearly.
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			bool empty = animCurve == null || animCurve.keys == null || animCurve.length == 0;
			t.curve = empty ? null : animCurve;
			t.ease = Ease.Linear;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started) t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		/// <summary>Makes it a From tween: the target goes to the given value at once and tweens back to where it was.</summary>
		public static T From<T>(this T t) where T : Tweener
		{
			if (t.started || t.from || t.flip == null) return t;
			if (t.target is UnityEngine.Object o && UnityEngine.Object.IsNull(o)) return t;
			t.from = true;
			t.flip();
			return t;
		}
	}
}
