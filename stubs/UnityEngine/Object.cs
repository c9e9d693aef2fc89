// Stand-in for the Unity engine (UnityEngine): the scene objects — Object, GameObject, Component,
// Behaviour, MonoBehaviour — with a real hierarchy, components, active flags, tags and messages
// sent by method name. Frames, coroutines and Invoke are in PlayerLoop.cs, the transform in
// Transform.cs, cloning and blank placeholders in Placeholders.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null and converts to false.
	/// </summary>
	public class Object {
		private string _name = "";
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return c != null && c.go != null ? c.go.name : _name; }
			set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else _name = value; }
		}

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object && this == (Object)other; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return exists != null; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>Destroys the object after t seconds of game time (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t) {
			if ((object)obj != null)
				PlayerLoop.ScheduleDestroy(obj, t);
		}

		/// <summary>Keeps the object's hierarchy when another scene is loaded.</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).go;
			if ((object)go != null)
				go.keep = true;
		}

		/// <summary>The first live component of that type on an active object, or null.</summary>
		public static Object FindObjectOfType(Type type) {
			foreach (Object o in PlayerLoop.FindAll(type))
				return o;
			return null;
		}

		/// <summary>Every live component of that type on active objects, as an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = PlayerLoop.FindAll(type);
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object Instantiate(Object original) {
			return Placeholders.Clone(original, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Placeholders.Clone(original, position, rotation);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>
	/// An object in the world: a transform, components, a tag and an active flag. Objects are kept in
	/// creation order; those loaded as assets (Resources prefabs) are not part of the world.
	/// </summary>
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelf = true;
		internal bool keep;
		/// <summary>A blank placeholder (or a clone or child of one): components are added on demand.</summary>
		internal bool isPlaceholder;
		/// <summary>Made by the host while it built a scene: missing children are handed as placeholders.</summary>
		internal bool isSceneObject;
		internal bool isAsset;
		/// <summary>For a placeholder that fills an inspector reference: the object holding it (kept with it).</summary>
		internal GameObject refOwner;
		private string _tag = "Untagged";

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			isSceneObject = PlayerLoop.buildingScene;
			tr = new Transform();
			tr.go = this;
			tr.awoken = true;
			components.Add(tr);
			if (!asset)
				PlayerLoop.world.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public string tag {
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>Whether the object itself is active (its parents may still be inactive).</summary>
		public bool active {
			get { return activeSelf; }
			set { SetActive(new List<GameObject> { this }, value); }
		}

		internal bool activeInHierarchy {
			get { return !destroyed && !isAsset && activeSelf && (tr.parent == null || tr.parent.go.activeInHierarchy); }
		}

		/// <summary>Sets the active flag of the object and of everything under it.</summary>
		public void SetActiveRecursively(bool state) {
			List<GameObject> all = new List<GameObject>();
			tr.CollectSubtree(all);
			SetActive(all, state);
		}

		private void SetActive(List<GameObject> targets, bool state) {
			List<GameObject> subtree = new List<GameObject>();
			tr.CollectSubtree(subtree);
			List<bool> before = subtree.ConvertAll(g => g.activeInHierarchy);
			foreach (GameObject g in targets)
				g.activeSelf = state;
			for (int i = 0; i < subtree.Count; i++) {
				GameObject g = subtree[i];
				if (before[i] == g.activeInHierarchy)
					continue;
				foreach (Component c in g.components.ToArray()) {
					if (g.activeInHierarchy)
						c.Activated();
					else
						c.Deactivated();
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Adds a component; Awake and OnEnable run at once if the object is active, else when it becomes
		/// so (while the host builds a scene: when the scene is built, as a scene's objects are loaded).
		/// </summary>
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy && !PlayerLoop.buildingScene)
				c.Activated();
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>The first component of that type; a placeholder gets one added on demand.</summary>
		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			// A controller found by its own tag is the scene's to hold: where the scene lacks it, so does the placeholder.
			if (isPlaceholder && !destroyed && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && _tag != type.Name)
				return AddComponent(type);
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			foreach (T c in GetComponentsInChildren<T>())
				return c;
			return isPlaceholder ? GetComponent<T>() : null;
		}

		/// <summary>The components of that type on this active object and its active descendants.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<GameObject> all = new List<GameObject>();
			tr.CollectSubtree(all);
			List<T> found = new List<T>();
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is T && !c.destroyed)
							found.Add((T)c);
			return found.ToArray();
		}

		public static GameObject Find(string name) {
			foreach (GameObject g in PlayerLoop.world.ToArray())
				if (g.activeInHierarchy && (g.name == name || (name.Contains("/") && g.tr.Path() == name.TrimStart('/'))))
					return g;
			return Placeholders.Named(name, null);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject g in PlayerLoop.world.ToArray())
				if (g.activeInHierarchy && g._tag == tag)
					return g;
			return Placeholders.Named(tag, tag);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		/// <summary>Calls the method of that name on every behaviour of this object and its active descendants.</summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			List<GameObject> all = new List<GameObject>();
			tr.CollectSubtree(all);
			bool received = false;
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					received |= Messages.Send(g, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
	}

	/// <summary>A part of a GameObject.</summary>
	public class Component : Object {
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public Renderer renderer { get { return go.renderer; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

		/// <summary>The object became active in the hierarchy (or the component was added to an active one).</summary>
		internal virtual void Activated() { Awaken(); }
		internal virtual void Deactivated() { }

		/// <summary>First activation: a placeholder's or scene object's unset inspector fields are filled, then Awake runs.</summary>
		internal void Awaken() {
			if (awoken)
				return;
			awoken = true;
			if (go.isPlaceholder || go.isSceneObject)
				Placeholders.FillReferences(this, go);
			Messages.Call(this, "Awake", null);
		}
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component {
		private bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value)
					return;
				_enabled = value;
				if (awoken && !destroyed && go.activeInHierarchy)
					Messages.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}

		internal override void Activated() {
			Awaken();
			if (_enabled && !destroyed)
				Messages.Call(this, "OnEnable", null);
		}

		internal override void Deactivated() {
			if (_enabled && awoken)
				Messages.Call(this, "OnDisable", null);
		}
	}

	/// <summary>The base of the game's scripts: messages, Invoke and coroutines.</summary>
	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>Calls the method of that name after time seconds.</summary>
		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>Starts the coroutine method of that name (private too); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName, object value) {
			IEnumerator routine = Messages.Call(this, methodName, value, false) as IEnumerator;
			if (routine == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null); }

		internal override void Deactivated() {
			base.Deactivated();
			PlayerLoop.StopCoroutines(this, null);
		}
	}

	/// <summary>Calls script methods by name, private ones too, as the engine does.</summary>
	internal static class Messages {
		private static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		/// <summary>The method of that name declared on the type or a base type, preferring the given parameter count.</summary>
		internal static MethodInfo Find(Type type, string name, bool withArg) {
			string key = type.AssemblyQualifiedName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int count = m.GetParameters().Length;
					if (count == (withArg ? 1 : 0)) {
						found = m;
						break;
					}
					if (count <= 1 && found == null)
						found = m;
				}
			}
			cache[key] = found;
			return found;
		}

		/// <summary>Calls the method on the script if it has one; an IEnumerator it returns runs as a coroutine.</summary>
		internal static object Call(Component target, string name, object arg, bool startRoutine = true) {
			MethodInfo m = Find(target.GetType(), name, arg != null);
			if (m == null)
				return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			object result = null;
			try {
				result = m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				PlayerLoop.Report(e.InnerException ?? e);
				return null;
			}
			if (startRoutine && result is IEnumerator && target is MonoBehaviour)
				PlayerLoop.StartCoroutine((MonoBehaviour)target, (IEnumerator)result, null);
			return result;
		}

		/// <summary>Sends to every script of the active object, disabled ones too; true if one had the method.</summary>
		internal static bool Send(GameObject go, string name, object arg) {
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed || Find(c.GetType(), name, arg != null) == null)
					continue;
				received = true;
				Call(c, name, arg);
			}
			return received;
		}
	}
}
