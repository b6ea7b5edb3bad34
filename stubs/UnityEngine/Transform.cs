// Stand-in for the Unity engine (UnityEngine): the transform hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this);
			else Engine.RemoveRoot(gameObject);
			_parent = p;
			if (p != null) p._children.Add(this);
			else if (!gameObject._asset) Engine.AddRoot(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool now = gameObject.activeInHierarchy;
			if (was != now) Engine.ActiveChanged(gameObject, now);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => _children.Count;
		public Transform GetChild(int i) => _children[i];
		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
		public void SetSiblingIndex(int i)
		{
			// A root transform keeps its place in this stub, unlike Unity, which reorders it among
			// the scene's root objects.
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(i, 0, _parent._children.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void SetAsFirstSibling() => SetSiblingIndex(0);

		// A child that the unwritten scene or prefab did not give is created blank (the stand-in's rule for missing content).
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform c = t._children.FirstOrDefault(x => !x._destroyed && !x.gameObject._destroyed && x.name == part);
				// A missing part gives a new blank child here, and a later part of the path
				// continues beneath it, unlike Unity, where Find returns null.
				if (c == null)
				{
					GameObject g = new GameObject(part);
					g._transform.SetParent(t, false);
					c = g._transform;
				}
				t = c;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// Here this is just the x and y of localPosition, with anchors and pivot ignored; Unity
		/// measures it from the anchors.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	}
}
