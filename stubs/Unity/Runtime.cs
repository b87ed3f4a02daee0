// Stand-in for the Unity player's internals: the loaded objects, message sending, destruction and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Animator> animators = new List<Animator>();
		/// <summary>While above zero, new components get no messages (the object is still being built).</summary>
		internal static int suspended;
		internal static bool inFrame;
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>A parameterless instance method of any visibility, the most derived one, below MonoBehaviour.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (messages) {
				if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
					found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[(type, name)] = found;
				return found;
			}
		}

		/// <summary>Calls the message if the behaviour has it; an exception is logged, as Unity does.</summary>
		internal static void Send(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null) return;
			try {
				m.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Refresh(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b) b.RefreshState();
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal static T First<T>(List<Component> components)
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		internal static Component First(List<Component> components, Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		internal static T InChildren<T>(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return default(T);
			T found = First<T>(go.components);
			if (found != null) return found;
			foreach (Transform child in go.transform.children) {
				found = InChildren<T>(child.gameObject, includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		internal static void AllInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed) found.Add(t);
			foreach (Transform child in go.transform.children)
				AllInChildren(child.gameObject, includeInactive, found);
		}

		/// <summary>Replaces the object's Transform by a RectTransform, as adding a UI component does in Unity.</summary>
		internal static void MakeRectTransform(GameObject go)
		{
			Transform old = go.transform;
			var rt = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			rt.parentTransform = old.parentTransform;
			if (rt.parentTransform != null) rt.parentTransform.children[rt.parentTransform.children.IndexOf(old)] = rt;
			foreach (Transform child in old.children) {
				child.parentTransform = rt;
				rt.children.Add(child);
			}
			old.children.Clear();
			old.destroyed = true;
			go.components[0] = rt;
		}

		internal static void Destroy(Object obj)
		{
			if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			// Outside a frame (inFrame false) the object is destroyed at once, here in the call.
			// Unity instead always delays destruction until after the current frame's update loop.
			if (inFrame) {
				if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
			} else {
				DestroyNow(obj);
			}
		}

		internal static void FlushDestroyed()
		{
			while (pendingDestroy.Count > 0) {
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				bool wasActive = go.activeInHierarchy;
				go.active = false;
				if (wasActive) Refresh(go);
				DestroyTree(go);
				Transform parent = go.transform.parentTransform;
				if (parent != null) parent.children.Remove(go.transform);
				go.transform.parentTransform = null;
			} else if (obj is Component c) {
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
				DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb) {
				if (mb.running) {
					mb.running = false;
					Send(mb, "OnDisable");
				}
				mb.StopAllCoroutines();
				if (mb.awoken) Send(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// ---- Instantiate ----

		/// <summary>
		/// Copies the object. For a GameObject or Component the whole object tree is copied: every component's
		/// serialized fields (public or [SerializeField]; all fields of the stand-in's own components), with
		/// references into the copied tree pointed at the copies. The copy then gets its Awake/OnEnable.
		/// </summary>
		internal static Object Clone(Object original)
		{
			if (!(original is GameObject) && !(original is Component)) {
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			suspended++;
			try {
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, map, 0);
			} finally {
				suspended--;
			}
			copy.name = source.name + "(Clone)";
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform is RectTransform) { active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) {
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				if (cc is MonoBehaviour mb) {
					mb.enabled = ((MonoBehaviour)c).enabled;
					behaviours.Add(mb);
				}
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.DeclaringType.Assembly == typeof(Runtime).Assembly;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			for (Type t = type; t != null && t != stopAt; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType(), from is Component ? typeof(Object) : typeof(object)))
				if (IsSerializable(f.FieldType))
					f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		/// <summary>What Unity's serializer keeps: values, strings, object references, arrays and lists of them, [Serializable] classes.</summary>
		internal static bool IsSerializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return IsSerializable(t.GetElementType());
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (depth > 8) return null;
			if (value is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list) {
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			object fresh = New(value.GetType());
			CopyFields(value, fresh, map, depth + 1);
			return fresh;
		}
	}
}
