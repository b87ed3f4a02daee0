// The host's part of the Unity stand-in (no Unity counterpart): the frame loop that drives the life cycle and coroutines, and scene loading without scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class UnityHost
	{
		public const float DefaultDeltaTime = 1f / 60f;

		static double fixedTimeLeft;

		/// <summary>
		/// One frame, as Unity's player runs it: time advances by deltaTime; Start for behaviours not yet started;
		/// FixedUpdate once per whole fixedDeltaTime passed; Update; coroutines waiting for null, WaitForSeconds or
		/// a Coroutine; the animators; LateUpdate; coroutines waiting for WaitForEndOfFrame; then the objects Destroy was called on go.
		/// </summary>
		public static void RunFrame(float deltaTime = DefaultDeltaTime)
		{
			if (Runtime.inFrame) throw new InvalidOperationException("RunFrame was called from inside a frame.");
			Runtime.inFrame = true;
			try {
				Time.frameCount++;
				Time.deltaTime = deltaTime;
				Time.timeNow += deltaTime;
				Time.realtimeNow += deltaTime;
				MonoBehaviour[] list = Runtime.behaviours.ToArray();
				foreach (MonoBehaviour b in list)
					if (b.running && !b.started && !b.destroyed) {
						b.started = true;
						Runtime.Send(b, "Start");
					}
				for (fixedTimeLeft += deltaTime; fixedTimeLeft >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; fixedTimeLeft -= Time.fixedDeltaTime) {
					Time.deltaTime = Time.fixedDeltaTime;
					Send(list, "FixedUpdate");
					Time.deltaTime = deltaTime;
				}
				Send(list, "Update");
				RunCoroutines(false);
				foreach (Animator a in Runtime.animators.ToArray()) a.Advance(deltaTime);
				Send(list, "LateUpdate");
				RunCoroutines(true);
				Runtime.FlushDestroyed();
				Runtime.coroutines.RemoveAll(c => c.done);
				Runtime.animators.RemoveAll(a => a.destroyed);
			} finally {
				Runtime.inFrame = false;
			}
		}

		public static void RunFrames(int count, float deltaTime = DefaultDeltaTime)
		{
			for (int i = 0; i < count; i++) RunFrame(deltaTime);
		}

		/// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = DefaultDeltaTime)
		{
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return true;
				RunFrame(deltaTime);
			}
			return condition();
		}

		/// <summary>Sends OnApplicationPause(bool) to every active behaviour that has it, as Unity does when the app is paused or resumed.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Runtime.behaviours.ToArray()) {
				if (!b.running) continue;
				MethodInfo m = b.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null);
				try {
					if (m != null) m.Invoke(b, new object[] { paused });
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
			}
		}

		static void Send(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour b in list)
				if (b.running && b.started && !b.destroyed) Runtime.Send(b, message);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in Runtime.coroutines.ToArray())
				if (c.Ready(endOfFrame)) c.Step();
		}

		/// <summary>Destroys every object, stops every coroutine and sets the clock to zero (PlayerPrefs are kept, as on a device).</summary>
		public static void Reset()
		{
			foreach (GameObject go in Runtime.objects.ToArray())
				if (go.transform.parent == null) Object.Destroy(go);
			Runtime.FlushDestroyed();
			Runtime.objects.Clear();
			Runtime.behaviours.Clear();
			Runtime.coroutines.Clear();
			Runtime.animators.Clear();
			Time.timeNow = Time.realtimeNow = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			fixedTimeLeft = 0;
			Input.pressedFrame = -1;
		}

		/// <summary>
		/// Creates a root object with a T, as loading a scene would, but without a scene file: every serialized field
		/// (public, or [SerializeField]) left unset gets what a scene without its art would hold — a GameObject for a
		/// GameObject field, for a component field that component on a child object of its own (itself filled the
		/// same way, up to placeholderDepth levels), a blank asset (Sprite, Material…) for an asset field, an empty
		/// array or list, an empty string, a new [Serializable] object. Placeholders are named after their field.
		/// A component whose type is already being filled further up gets no placeholders of its own (so type
		/// cycles end). Then arrange, if given, lays out what a scene file would also hold (named children, further
		/// components, prefabs: objects it creates outside the scene's tree stay unawoken, as prefab assets do).
		/// Then Awake and OnEnable run; Start comes with the first frame.
		/// </summary>
		public static T LoadScene<T>(int placeholderDepth = 8, Action<T> arrange = null) where T : Component
		{
			GameObject go;
			Runtime.suspended++;
			try {
				go = new GameObject(typeof(T).Name, true);
				go.AddComponent(typeof(T));
				FillComponents(go, placeholderDepth, new HashSet<Type>());
				if (arrange != null) arrange(go.GetComponent<T>());
			} finally {
				Runtime.suspended--;
			}
			Runtime.Refresh(go);
			return go.GetComponent<T>();
		}

		static void FillComponents(GameObject go, int depth, HashSet<Type> filling)
		{
			foreach (Component c in go.components.ToArray()) {
				if (c is Transform) continue;
				bool repeated = !filling.Add(c.GetType());
				Fill(c, go, repeated ? 0 : depth, filling, 0);
				if (!repeated) filling.Remove(c.GetType());
			}
		}

		static void Fill(object target, GameObject owner, int depth, HashSet<Type> filling, int nesting)
		{
			foreach (FieldInfo f in Runtime.SerializedFields(target.GetType(), target is Object ? typeof(Object) : typeof(object))) {
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value != null && !(value is Object o && o == null)) {
					if (Runtime.IsSerializableClass(t) && nesting < 10) Fill(value, owner, depth, filling, nesting + 1);
					continue;
				}
				if (t == typeof(string)) {
					f.SetValue(target, "");
				} else if (typeof(Object).IsAssignableFrom(t)) {
					f.SetValue(target, Placeholder(t, owner, f.Name, depth, filling));
				} else if (t.IsArray && Runtime.IsSerializable(t)) {
					f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				} else if (Runtime.IsList(t) && Runtime.IsSerializable(t)) {
					f.SetValue(target, Activator.CreateInstance(t));
				} else if (Runtime.IsSerializableClass(t) && nesting < 10) {
					// Unity's serializer also stops nesting plain objects at 10 levels.
					value = Runtime.New(t);
					f.SetValue(target, value);
					Fill(value, owner, depth, filling, nesting + 1);
				}
			}
		}

		static Object Placeholder(Type t, GameObject owner, string name, int depth, HashSet<Type> filling)
		{
			if (t.IsAbstract) return null;
			if (name.StartsWith("<")) name = name.Substring(1, name.IndexOf('>') - 1);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
				if (depth <= 0) return null;
				var go = new GameObject(name, true);
				go.transform.parentTransform = owner.transform;
				owner.transform.children.Add(go.transform);
				if (t == typeof(GameObject)) return go;
				Component c = go.AddComponent(t);
				FillComponents(go, depth - 1, filling);
				return c;
			}
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var asset = (Object)Activator.CreateInstance(t, true);
			asset.name = name;
			return asset;
		}
	}
}
