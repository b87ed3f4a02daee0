// Stand-in for Unity's rendering, animation and physics components and assets: they hold the values they are given and draw or simulate nothing; the Animator plays its controller's states, clip times and events (no curves).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		Texture2D() : this(0, 0) { }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	/// <summary>A blank sprite by default: no texture pixels, an empty rect, whose four corners (a sprite's mesh is
	/// at least a quad) all have the texture coordinate 0.</summary>
	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public Rect textureRect { get { return rect; } }
		public float pixelsPerUnit { get; internal set; } = 100f;
		public Vector2[] uv { get; internal set; } = new Vector2[4];

		public void OverrideGeometry(Vector2[] vertices, ushort[] triangles) { }
	}

	public class Shader : Object
	{
		public static void SetGlobalTexture(string name, Texture value) { }
		public static void SetGlobalVector(string name, Vector4 value) { }
	}

	/// <summary>Keeps the properties set on it; Instantiate and new Material(source) copy them.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		internal Material() { }

		public Material(Material source)
		{
			foreach (KeyValuePair<string, object> p in source.properties) properties[p.Key] = p.Value;
			name = source.name;
		}

		internal override Object CloneAsset() { return new Material(this); }

		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public void SetVector(string name, Vector4 value) { properties[name] = value; }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetInt(string name, int value) { properties[name] = value; }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public void SetColor(int nameID, Color value) { properties["#" + nameID] = value; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors32 = new Color32[0];
			triangles = new int[0];
		}
	}

	public class PhysicsMaterial2D : Object { }

	[Serializable]
	public class AnimationCurve
	{
		/// <summary>A curve without keys, as a scene without its animation data holds: always 0.</summary>
		public float Evaluate(float time) { return 0f; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		float alpha = 1f;
		public void SetAlpha(float alpha) { this.alpha = alpha; }
	}

	public class ParticleSystem : Component { }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
	}

	public class Collider2D : Behaviour
	{
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Vector2 offset { get; set; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	/// <summary>
	/// An animator controller asset as far as the game relies on it, without curves: the default state, each
	/// state's clip (its length in seconds, its animation events as time and method, the state its end leads
	/// to; without one the state holds its last frame) and the transitions a parameter's value takes. A state
	/// it does not describe plays as a nominal one-second clip without events.
	/// </summary>
	public sealed class RuntimeAnimatorController : Object
	{
		internal sealed class Clip
		{
			internal float length = 1f;
			internal string next;
			internal (float time, string method)[] events = new (float, string)[0];
		}

		internal static readonly Clip nominal = new Clip();
		internal readonly string defaultState;
		internal readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
		internal readonly List<(string from, string to, string parameter, object value)> transitions = new List<(string, string, string, object)>();

		public RuntimeAnimatorController(string defaultState) { this.defaultState = defaultState; }

		public RuntimeAnimatorController State(string name, float length, string next = null, params (float time, string method)[] events)
		{
			clips[name] = new Clip { length = length, next = next, events = events };
			return this;
		}

		/// <summary>From one state to another once the parameter has the value (a bool or int; null for a trigger, which the transition resets).</summary>
		public RuntimeAnimatorController Transition(string from, string to, string parameter, object value = null)
		{
			transitions.Add((from, to, parameter, value));
			return this;
		}
	}

	/// <summary>
	/// Plays its controller's states: once active and enabled it enters the default state; each frame the host
	/// (UnityHost.RunFrame) advances the state's time by deltaTime times speed, sends the clip's events that fall
	/// due to the object's behaviours by name (as SendMessage does), and follows the first transition whose
	/// parameter holds, else at the clip's end its next state. Play(state) enters a state at once. Without a
	/// controller every state is the nominal one-second clip.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		static readonly object trigger = new object();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		RuntimeAnimatorController controller;
		[NonSerialized] string state = "";
		[NonSerialized] float time;
		[NonSerialized] bool playing;

		Animator() { Runtime.animators.Add(this); }

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set {
				controller = value;
				playing = false;
				RefreshState();
			}
		}

		public void Play(string stateName)
		{
			state = stateName;
			time = 0;
		}

		RuntimeAnimatorController.Clip Clip
		{
			get { return controller != null && controller.clips.TryGetValue(state, out var clip) ? clip : RuntimeAnimatorController.nominal; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state, time / Clip.length, Clip.length);
		}

		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = trigger; }

		internal override void RefreshState()
		{
			if (destroyed || Runtime.suspended > 0) return;
			bool on = isActiveAndEnabled;
			if (on && !playing) Play(controller == null ? "" : controller.defaultState);
			playing = on;
		}

		internal void Advance(float deltaTime)
		{
			if (!playing) return;
			RuntimeAnimatorController.Clip clip = Clip;
			string current = state;
			float from = time;
			time += deltaTime * speed;
			foreach (var e in clip.events)
				if (from <= e.time && e.time < time && playing && state == current)
					foreach (Component c in gameObject.components.ToArray())
						if (c is MonoBehaviour b && !b.destroyed) Runtime.Send(b, e.method);
			if (!playing || state != current || controller == null) return;
			foreach (var t in controller.transitions)
				if (t.from == state && parameters.TryGetValue(t.parameter, out object value) && Equals(value, t.value ?? trigger)) {
					if (t.value == null) parameters.Remove(t.parameter);
					Play(t.to);
					return;
				}
			if (clip.next != null && time > clip.length) Play(clip.next);
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo(string state, float normalizedTime, float length)
		{
			this.state = state;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public bool IsName(string name) { return state == name; }
		public float normalizedTime { get; }
		public float length { get; }
	}

	/// <summary>
	/// An orthographic camera looking down z over the whole <see cref="Screen"/>. <see cref="main"/> is the first
	/// active camera; a scene always has one, so where none is loaded a "Main Camera" object is made for it.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get { return FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>(); }
		}

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

		float halfWidth { get { return orthographicSize * pixelWidth / Math.Max(1, pixelHeight); } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				c.x + (position.x / Math.Max(1, pixelWidth) * 2f - 1f) * halfWidth,
				c.y + (position.y / Math.Max(1, pixelHeight) * 2f - 1f) * orthographicSize,
				c.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				((position.x - c.x) / halfWidth + 1f) / 2f,
				((position.y - c.y) / orthographicSize + 1f) / 2f,
				position.z - c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
	}

	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public sealed class RectTransformUtility
	{
		static Vector3 ToWorld(Vector2 screenPoint, Camera cam) { return cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint); }

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(ToWorld(screenPoint, cam));
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.rect.Contains(rect.InverseTransformPoint(ToWorld(screenPoint, cam)));
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint); }
	}
}
