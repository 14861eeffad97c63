// Stand-in for Unity's Transform and RectTransform: the parent/children tree and the position, rotation
// and scale of an object, local and in the world (the world values follow the parent chain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentXf;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentXf == null ? localPos : parentXf.TransformPoint(localPos); }
			set { localPosition = parentXf == null ? value : parentXf.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentXf == null ? localRot : parentXf.rotation * localRot; }
			set { localRotation = parentXf == null ? value : Quaternion.Inverse(parentXf.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentXf == null ? localScl : Vector3.Scale(parentXf.lossyScale, localScl); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = localPos + localRot * Vector3.Scale(localScl, p);
			return parentXf == null ? w : parentXf.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = parentXf == null ? p : parentXf.InverseTransformPoint(p);
			l = Quaternion.Inverse(localRot) * (l - localPos);
			return new Vector3(Div(l.x, localScl.x), Div(l.y, localScl.y), Div(l.z, localScl.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public void Rotate(Vector3 eulers) { localRotation = localRot * Quaternion.Euler(eulers); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRot * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// ---- hierarchy ----
		public Transform parent { get { return parentXf; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentXf != null) t = t.parentXf; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsChildOf(this))) return;
			if ((object)p != null && p.destroyed) p = null;
			if (p == parentXf) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = owner.activeInHierarchy;
			if (parentXf != null) parentXf.children.Remove(this);
			parentXf = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.ActiveChanged(owner, was);
		}

		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentXf) if (t == p) return true; return false; }
		void SetSiblingIndex(int i)
		{
			if (parentXf == null) return;
			List<Transform> l = parentXf.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(i, 0, l.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// "a/b/c": a path of child names. A blank object (no scene data) gets a blank child for a missing name.
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null && t.owner.blank)
				{
					GameObject child = new GameObject(part) { blank = true };
					child.xf.SetParent(t, false);
					next = child.xf;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		// Copy of the local values when a RectTransform takes a Transform's place.
		internal void CopyLocal(Transform from) { localPos = from.localPos; localRot = from.localRot; localScl = from.localScl; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);
		Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		// the edges relative to the anchors, with the pivot in the middle
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
	}
}
