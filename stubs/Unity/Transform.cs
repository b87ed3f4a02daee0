// Stand-in for Unity's Transform and RectTransform: the hierarchy and positions, without any layout or rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		internal Quaternion rotation
		{
			get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = parentTransform == null ? value : parentTransform.rotation.inverse * value; }
		}

		internal Vector3 lossyScale { get { return parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale); } }

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 inParent = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
			Vector3 p = m_LocalRotation.inverse * (inParent - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>With worldPositionStays the world position, rotation and scale are kept; else the local ones.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Runtime.Refresh(gameObject);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A child by name, or a descendant by a path of names ("a/b"); inactive ones included.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>Unity 5's older name of <see cref="Find"/>.</summary>
		public Transform FindChild(string name) { return Find(name); }

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			// A root object has no sibling list here, so the call leaves its order unchanged.
			// Unity, by contrast, reorders root objects within the scene.
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		/// <summary>The children, as Unity's Transform enumerates them.</summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public enum Axis { Horizontal, Vertical }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		Rect parentRect { get { return parentTransform is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

		/// <summary>The pivot's offset from the anchors' reference point, kept in localPosition as Unity does.</summary>
		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference(); }
			set {
				Vector2 p = value + AnchorReference();
				localPosition = new Vector3(p.x, p.y, localPosition.z);
			}
		}

		Vector2 AnchorReference()
		{
			Rect pr = parentRect;
			return new Vector2(
				pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}

		public Rect rect
		{
			get {
				Rect pr = parentRect;
				float w = m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		/// <summary>Bottom-left, top-left, top-right, bottom-right, in local space.</summary>
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool vertical = edge == Edge.Top || edge == Edge.Bottom;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 anchored = anchoredPosition;
			if (vertical) {
				m_AnchorMin.y = m_AnchorMax.y = anchor;
				m_SizeDelta.y = size;
				anchored.y = end ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y;
			} else {
				m_AnchorMin.x = m_AnchorMax.x = anchor;
				m_SizeDelta.x = size;
				anchored.x = end ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x;
			}
			anchoredPosition = anchored;
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = parentRect;
			if (axis == Axis.Horizontal) m_SizeDelta.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
			else m_SizeDelta.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
		}
	}
}
