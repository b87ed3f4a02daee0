// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines); the host's frame loop is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;

		[NonSerialized] internal int instanceId = ++lastInstanceId;
		/// <summary>Set by Destroy; from then on the object compares equal to null, as in Unity.</summary>
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public int GetInstanceID() { return instanceId; }

		static bool IsAlive(Object o) { return (object)o != null && !o.destroyed; }

		/// <summary>Unity's comparison: a destroyed object equals null.</summary>
		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null && (object)y == null) return true;
			if ((object)y == null) return !IsAlive(x);
			if ((object)x == null) return !IsAlive(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public override bool Equals(object other) { return other == null ? !IsAlive(this) : ReferenceEquals(this, other); }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>A copy; a GameObject or Component comes with its whole GameObject, components and children.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)Runtime.Clone(original);
		}

		/// <summary>Removed at the end of the current frame (at once when called outside the frame loop).</summary>
		public static void Destroy(Object obj)
		{
			if ((object)obj != null) Runtime.Destroy(obj);
		}

		/// <summary>The first active, loaded object of the type, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Runtime.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed) return t;
			}
			return null;
		}

		/// <summary>Every active, loaded object of the type.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Runtime.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		/// <summary>A copy of a non-GameObject asset (material, sprite…).</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++lastInstanceId;
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool rect)
		{
			this.name = name;
			Runtime.objects.Add(this);
			Component t = rect ? new RectTransform() : new Transform();
			t.gameObject = this;
			components.Add(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get {
				Transform parent = transform.parentTransform;
				return active && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			active = value;
			Runtime.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the type and, first, any [RequireComponent] it names that the object lacks.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				if (componentType == typeof(RectTransform) && !(transform is RectTransform)) Runtime.MakeRectTransform(this);
				return transform;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Runtime.behaviours.Add(mb);
			if (c is Behaviour b) b.RefreshState();
			return c;
		}

		public T GetComponent<T>() { return Runtime.First<T>(components); }
		public Component GetComponent(Type type) { return Runtime.First(components, type); }
		public T GetComponentInChildren<T>() { return Runtime.InChildren<T>(this, false); }

		/// <summary>An active object by name, or by a path of names from a root object.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Runtime.objects.ToArray()) {
				if (go.destroyed || go.name != path[0] || !go.activeInHierarchy) continue;
				if (path.Length == 1) return go;
				if (go.transform.parentTransform != null) continue;
				Transform t = go.transform.Find(path[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } internal set { gameObjectRef = value; } }
		public Transform transform { get { return gameObjectRef.transform; } }

		internal override string GetName() { return gameObjectRef == null ? base.GetName() : gameObjectRef.name; }
		internal override void SetName(string value) { if (gameObjectRef == null) base.SetName(value); else gameObjectRef.name = value; }

		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T GetComponentInChildren<T>() { return Runtime.InChildren<T>(gameObjectRef, false); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Runtime.AllInChildren(gameObjectRef, includeInactive, found);
			return found.ToArray();
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				RefreshState();
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }

		/// <summary>Follows the object's and this behaviour's state: see MonoBehaviour and Animator.</summary>
		internal virtual void RefreshState() { }
	}

	/// <summary>
	/// Receives Awake (when its object is first active), OnEnable/OnDisable (object active and enabled),
	/// Start (before its first Update), Update/LateUpdate/FixedUpdate from <see cref="UnityHost"/>, and OnDestroy,
	/// found by name as Unity does. An exception in one of them is logged and the frame goes on.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool running;
		[NonSerialized] internal bool started;

		/// <summary>Runs the Awake/OnEnable/OnDisable that the object's and this behaviour's state call for.</summary>
		internal override void RefreshState()
		{
			if (destroyed || Runtime.suspended > 0) return;
			bool activeGo = gameObject.activeInHierarchy;
			if (activeGo && !awoken) {
				awoken = true;
				Runtime.Send(this, "Awake");
			}
			bool shouldRun = !destroyed && awoken && enabled && gameObject.activeInHierarchy;
			if (shouldRun && !running) {
				running = true;
				Runtime.Send(this, "OnEnable");
			} else if (!shouldRun && running) {
				running = false;
				Runtime.Send(this, "OnDisable");
			}
			if (!gameObject.activeInHierarchy) StopAllCoroutines();
		}

		/// <summary>Runs the routine at once up to its first yield; fails (null) on an inactive object, as in Unity.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)m.Invoke(this, null), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			Runtime.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Runtime.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Runtime.coroutines)
				if (c.owner == this) c.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: a stack of iterators, the innermost running (a yielded IEnumerator runs nested).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitingFor;
		int waitFrame;
		double resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (waitingFor is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= waitFrame) return false;
			if (waitingFor is WaitForSeconds) return Time.timeNow >= resumeTime;
			if (waitingFor is Coroutine c) return c.done;
			return true;
		}

		internal void Step()
		{
			while (!done && stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return;
				if (!more) {
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				waitingFor = y;
				waitFrame = Time.frameCount;
				if (y is WaitForSeconds w) resumeTime = Time.timeNow + w.seconds;
				return;
			}
			done = true;
		}
	}
}
