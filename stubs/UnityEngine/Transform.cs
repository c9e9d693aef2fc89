// Stand-in for the Unity engine (UnityEngine): Transform — parent, children, local and world
// position, rotation and scale, and lookup of children by name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>Position, rotation and scale of a GameObject, and its place in the hierarchy.</summary>
	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		private Transform _parent;
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = new Vector3(1f, 1f, 1f);

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		/// <summary>
		/// localRotation is internal here, though it is public in Unity; the same holds for
		/// rotation, lossyScale, TransformPoint and InverseTransformPoint below.
		/// </summary>
		internal Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		internal Vector3 lossyScale {
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		internal Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		internal Vector3 TransformPoint(Vector3 p) {
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0f ? 0f : local.x / s.x, s.y == 0f ? 0f : local.y / s.y, s.z == 0f ? 0f : local.z / s.z);
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				if (value == this || (value != null && value.IsChildOf(this)))
					return;
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				bool wasActive = go.activeInHierarchy;
				if (_parent != null)
					_parent.children.RemoveAll(t => ReferenceEquals(t, this));
				_parent = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = _parent == null ? new Vector3(1f, 1f, 1f) : _parent.lossyScale;
				_localScale = new Vector3(ps.x == 0f ? s.x : s.x / ps.x, ps.y == 0f ? s.y : s.y / ps.y, ps.z == 0f ? s.z : s.z / ps.z);
				if (wasActive != go.activeInHierarchy) {
					List<GameObject> all = new List<GameObject>();
					CollectSubtree(all);
					foreach (GameObject g in all)
						if (g.activeSelf)
							foreach (Component c in g.components.ToArray())
								if (wasActive) c.Deactivated(); else c.Activated();
				}
			}
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public bool IsChildOf(Transform other) {
			for (Transform t = this; t != null; t = t._parent)
				if (t == other)
					return true;
			return false;
		}

		internal string Path() { return _parent == null ? name : _parent.Path() + "/" + name; }

		internal void CollectSubtree(List<GameObject> into) {
			into.Add(go);
			foreach (Transform c in children.ToArray())
				c.CollectSubtree(into);
		}

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// The child of that name (a path "a/b" goes down the levels); inactive children too. A placeholder
		/// or an object of a host-built scene hands a blank placeholder child for one nothing made.
		/// </summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part && !c.destroyed) {
						next = c;
						break;
					}
				// Under a placeholder or an object of a host-built scene, a name that no child has
				// gives a new blank child here, unlike Unity, whose Find returns null when no
				// child matches.
				if (next == null && (t.go.isPlaceholder || t.go.isSceneObject))
					next = Placeholders.Child(t, part);
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void Rotate(Vector3 eulerAngles) { _localRotation = _localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void Rotate(Vector3 axis, float angle) { _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position = position + rotation * translation; }
	}
}
