// Stand-in for the Unity engine (UnityEngine): Instantiate's cloning, and the blank placeholders
// that stand where a scene, a prefab or an inspector reference would hold an object (scenes and
// prefabs are not written here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Blank placeholders: a GameObject of the looked-up name or tag, made on first lookup and kept;
	/// it (and its clones and children) get components on demand, and those components, like the
	/// ones the host places in a scene, get their unset inspector references filled.
	/// </summary>
	internal static class Placeholders {
		private static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>The placeholder that stands for a scene object of that name (or with that tag).</summary>
		internal static GameObject Named(string name, string tag) {
			string key = (tag == null ? "name:" : "tag:") + name;
			GameObject go;
			if (named.TryGetValue(key, out go) && go != null)
				return go;
			go = new GameObject(name.Substring(name.LastIndexOf('/') + 1)) { isPlaceholder = true };
			if (tag != null)
				go.tag = tag;
			named[key] = go;
			return go;
		}

		internal static Transform Child(Transform parent, string name) {
			GameObject go = new GameObject(name) { isPlaceholder = true };
			go.isSceneObject = parent.go.isSceneObject;
			go.tr.parent = parent;
			go.tr.localPosition = Vector3.zero;
			return go.tr;
		}

		/// <summary>A placeholder asset (not in the world) of the asked type, made once per path.</summary>
		internal static Object Asset(string path, Type type) {
			string key = path + ":" + (type == null ? "" : type.FullName);
			Object obj;
			if (assets.TryGetValue(key, out obj))
				return obj;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject go = new GameObject(name, true) { isPlaceholder = true };
				obj = type != null && typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
			} else {
				obj = (Object)Activator.CreateInstance(type, true);
				obj.name = name;
				FillReferences(obj, null);
			}
			assets[key] = obj;
			return obj;
		}

		/// <summary>
		/// Fills the unset inspector fields (public or [SerializeField]) as a scene or prefab gives them:
		/// a string with "", an array or list with an empty one, an engine object with a placeholder.
		/// </summary>
		internal static void FillReferences(object target, GameObject owner) {
			for (Type t = target.GetType(); !IsCore(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f) || f.GetValue(target) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(string))
						f.SetValue(target, "");
					else if (ft.IsArray)
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(target, Activator.CreateInstance(ft));
					else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract)
						f.SetValue(target, Reference(owner, f.Name, ft));
				}
			}
		}

		/// <summary>
		/// The object an inspector reference holds: for a field named as a prefab, a placeholder asset;
		/// for one of the game's script types, the scene's instance if there is one; else a placeholder
		/// object in the world, named after the field and kept across loads with its holder.
		/// </summary>
		private static Object Reference(GameObject owner, string field, Type type) {
			if (typeof(GameObject) != type && !typeof(Component).IsAssignableFrom(type)) {
				Object obj = (Object)Activator.CreateInstance(type, true);
				obj.name = field;
				return obj;
			}
			if (field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
				return Asset("prefab:" + (owner == null ? "" : owner.name) + "/" + field, type);
			if (type.Assembly != typeof(Object).Assembly)
				foreach (GameObject g in PlayerLoop.world)
					foreach (Component c in g.components)
						if (type.IsInstanceOfType(c) && !c.destroyed)
							return c;
			GameObject go = new GameObject(field) { isPlaceholder = true, refOwner = owner };
			return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
		}

		/// <summary>The engine's own base classes, whose state is not serialized.</summary>
		private static bool IsCore(Type t) {
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		/// <summary>A field the inspector keeps: public or [SerializeField], of a type the engine serializes.</summary>
		private static bool Serialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Kept(f.FieldType);
		}

		private static bool Kept(Type t) {
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Kept(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Kept(t.GetGenericArguments()[0]);
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			return t.IsClass && Attribute.IsDefined(t, typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		// Instantiate

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if ((object)original == null || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
				source = ((Component)original).go;
			if ((object)source == null) {
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			clone.tr.position = position.HasValue ? position.Value : source.tr.position;
			clone.tr.rotation = rotation.HasValue ? rotation.Value : source.tr.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			List<GameObject> all = new List<GameObject>();
			clone.tr.CollectSubtree(all);
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						c.Activated();
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name) { isPlaceholder = source.isPlaceholder, isSceneObject = false };
			go.tag = source.tag;
			go.activeSelf = source.activeSelf;
			map[source] = go;
			map[source.tr] = go.tr;
			if (parent != null)
				go.tr.parent = parent;
			go.tr.localPosition = source.tr.localPosition;
			go.tr.localRotation = source.tr.localRotation;
			go.tr.localScale = source.tr.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) {
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.go = go;
					if (c is Behaviour)
						((Behaviour)copy).enabled = ((Behaviour)c).enabled;
					go.components.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in source.tr.children.ToArray())
				if (!child.destroyed)
					CloneTree(child.go, go.tr, map);
			return go;
		}

		/// <summary>Copies the serialized fields; references to parts of the cloned hierarchy point at the clones.</summary>
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); !IsCore(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null)
				return null;
			Object obj = value as Object;
			if ((object)obj != null) {
				Object mapped;
				return map != null && map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
					dst.SetValue(CopyValue(src.GetValue(i), map), i);
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					dst.Add(CopyValue(item, map));
				return dst;
			}
			if (type.IsClass && type != typeof(string)) {
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}

	/// <summary>Marks a private field that the inspector (and Instantiate) keeps.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>Hides a public field in the inspector; it stays serialized.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
