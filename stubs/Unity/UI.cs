// Stand-in for UnityEngine.UI: the UI components hold their values (text, sprite, colour, slider value, scroll position…); nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// UI components that hold the values set on them: nothing here lays out, draws, rebuilds or
	/// scrolls anything, and the shadow effect is given no mesh to change.
	/// </summary>
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		static Material defaultMaterial;
		Material m_Material;

		/// <summary>Unity's default UI material while none is set.</summary>
		public virtual Material material
		{
			get { return m_Material ?? (defaultMaterial ?? (defaultMaterial = new Material { name = "Default UI Material" })); }
			set { m_Material = value; }
		}
		public virtual Material materialForRendering { get { return material; } }
		public virtual Texture mainTexture { get { return null; } }
		public bool raycastTarget { get; set; } = true;

		/// <summary>Nothing is rebuilt: there is no renderer.</summary>
		public virtual void SetVerticesDirty() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		/// <summary>
		/// Not clamped in this stub, unlike Unity's Image, which clamps fillAmount to the range 0
		/// to 1.
		/// </summary>
		public float fillAmount { get; set; } = 1f;
		public override Texture mainTexture { get { return sprite == null ? null : sprite.texture; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
		public override Texture mainTexture { get { return texture; } }
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public SpriteState spriteState { get; set; }
		public Graphic targetGraphic { get; set; }
	}

	/// <summary>onClick runs only when invoked (a test or the game calls onClick.Invoke()).</summary>
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		float m_Value;

		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		/// <summary>
		/// Clamped to [minValue, maxValue] as in Unity, but no event is raised, unlike Unity's
		/// Slider, which invokes onValueChanged when the value changes.
		/// </summary>
		public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition { get; set; }
		public float verticalNormalizedPosition
		{
			get { return normalizedPosition.y; }
			// Only the stored value changes in this stub. Unity's ScrollRect moves content to the
			// new position and invokes onValueChanged, but here content stays where it is and
			// onValueChanged is not raised.
			set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
		}
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }

		/// <summary>Nothing moves on its own here: there is no inertia or elasticity.</summary>
		protected virtual void LateUpdate() { }
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredWidth { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public static class LayoutRebuilder
	{
		/// <summary>Nothing is laid out.</summary>
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour { }

	/// <summary>Kept as a triangle list of vertices.</summary>
	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public int currentVertCount { get { return vertices.Count; } }

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices) stream.Add(vertices[i]);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			int start = vertices.Count;
			vertices.AddRange(verts);
			for (int i = 0; i < verts.Count; i++) indices.Add(start + i);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		bool useGraphicAlpha = true;

		/// <summary>No renderer asks for the mesh, so there is nothing to add a shadow to.</summary>
		public override void ModifyMesh(VertexHelper vh) { }

		/// <summary>Unity's: each vertex in [start, end) is copied to the end, and the original moved by (x, y) and coloured.</summary>
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++) {
				UIVertex vt = verts[i];
				verts.Add(vt);
				vt.position = new Vector3(vt.position.x + x, vt.position.y + y, vt.position.z);
				Color32 c = color;
				if (useGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
				vt.color = c;
				verts[i] = vt;
			}
		}
	}
}
