// Stand-in for DOTween (DG.Tweening, outside library): the DO… shortcuts on transforms and UI the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static float Lerp(float a, float b, float p) => a + (b - a) * p;
		static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
		static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
		static Tweener Float(Component target, float duration, Func<float> get, Action<float> set, float end) =>
			Tweener.Setup(new Tweener(), target, duration, get, set, end, Lerp);
		static Tweener Vector(Component target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
			Tweener.Setup(new Tweener(), target, duration, get, set, end, Lerp);

		// ---- Transform ----

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			Vector(target, duration, () => target.position, v => target.position = Snap(v, snapping), endValue);

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			Float(target, duration, () => target.position.y, y => { Vector3 v = target.position; v.y = snapping ? MathF.Round(y) : y; target.position = v; }, endValue);

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			Vector(target, duration, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue);

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			Float(target, duration, () => target.localPosition.y, y => { Vector3 v = target.localPosition; v.y = snapping ? MathF.Round(y) : y; target.localPosition = v; }, endValue);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);

		public static Tweener DOScale(this Transform target, float endValue, float duration) =>
			DOScale(target, new Vector3(endValue, endValue, endValue), duration);

		/// <summary>Fast: to the given euler angles the short way round each axis. LocalAxisAdd: turns by them about the transform's own axes.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			if (mode == RotateMode.LocalAxisAdd)
			{
				Tweener t = new Tweener { target = target, duration = duration };
				Quaternion start = Quaternion.identity;
				t.begin = () => start = target.rotation;
				t.apply = p => target.rotation = start * Quaternion.Euler(endValue * p);
				return t;
			}
			return Tweener.Setup(new Tweener(), target, duration, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue,
				(a, b, p) => a + new Vector3(Short(b.x - a.x), Short(b.y - a.y), Short(b.z - a.z)) * p);
		}
		static float Short(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

		// ---- punches: swing by the punch, back past the start by elasticity, fewer and smaller swings, and rest where it began ----

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
			Punch(target, duration, () => target.localPosition, v => target.localPosition = Snap(v, snapping), punch, vibrato, elasticity);

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
			Punch(target, duration, () => target.localScale, v => target.localScale = v, punch, vibrato, elasticity);

		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
			Punch(target, duration, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), punch, vibrato, elasticity);

		static Tweener Punch(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 punch, int vibrato, float elasticity)
		{
			Tweener t = new Tweener { target = target, duration = duration };
			int swings = Math.Max(1, (int)(vibrato * duration));
			elasticity = Mathf.Clamp01(elasticity);
			Vector3 start = Vector3.zero;
			t.begin = () => start = get();
			t.apply = p =>
			{
				float s = Mathf.Clamp01(p) * swings;
				int i = Math.Min((int)s, swings - 1);
				float size = (float)(swings - i) / swings * (i % 2 == 0 ? 1 : -elasticity);
				set(start + punch * (size * MathF.Sin((s - i) * MathF.PI)));
			};
			return t;
		}

		// ---- path: from where the transform stands through each point, at an even speed along the way ----

		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// gizmoColor is ignored in this stub; in DOTween it only colours the path gizmo drawn
			// in the editor.
			Tweener t = new Tweener { target = target, duration = duration };
			bool curved = pathType == PathType.CatmullRom;
			int res = curved ? Math.Max(1, resolution) * 5 : 1;   // finer than asked: an even speed along the curve
			Vector3[] pts = null;
			List<float> lengths = new List<float>();
			t.begin = () =>
			{
				pts = new Vector3[path.Length + 1];
				pts[0] = target.position;
				path.CopyTo(pts, 1);
				lengths.Clear();
				lengths.Add(0);
				Vector3 last = pts[0];
				for (int k = 1; k <= (pts.Length - 1) * res; k++)
				{
					Vector3 q = PathPoint(pts, curved, (float)k / res);
					lengths.Add(lengths[k - 1] + Vector3.Distance(last, q));
					last = q;
				}
			};
			t.apply = p =>
			{
				if (pts.Length < 2) return;
				float total = lengths[lengths.Count - 1], d = p * total;
				if (total <= 0 || p >= 1) { target.position = pts[pts.Length - 1]; return; }
				if (p <= 0) { target.position = pts[0]; return; }
				int k = lengths.BinarySearch(d);
				if (k < 0) k = ~k - 1;
				k = Math.Min(k, lengths.Count - 2);
				float span = lengths[k + 1] - lengths[k];
				float frac = span > 0 ? (d - lengths[k]) / span : 0;
				target.position = PathPoint(pts, curved, (k + frac) / res);
			};
			return t;
		}

		// The point at g along the path (segment = whole part of g); Catmull-Rom passes through every point.
		static Vector3 PathPoint(Vector3[] pts, bool curved, float g)
		{
			int n = pts.Length - 1;
			int s = Math.Clamp((int)MathF.Floor(g), 0, n - 1);
			float u = Mathf.Clamp01(g - s);
			Vector3 p1 = pts[s], p2 = pts[s + 1];
			if (!curved) return Lerp(p1, p2, u);
			Vector3 p0 = s > 0 ? pts[s - 1] : p1, p3 = s + 2 <= n ? pts[s + 2] : p2;
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u2 + (3 * p1 - p0 - 3 * p2 + p3) * u3);
		}

		// ---- colours, alpha, fill ----

		public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
			Float(target, duration, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue);

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
			Float(target, duration, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue);

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
			Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

		public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
			Float(target, duration, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue));

		// ---- kill ----

		/// <summary>Stops the tweens on this target; with complete, each first jumps to its end and calls its OnComplete.</summary>
		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
	}
}
