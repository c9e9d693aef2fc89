// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, textures (Texture2D
// keeps real pixels), colliders, audio sources and clips, and Gizmos. Nothing is drawn or heard;
// the state the game reads and writes is kept.
using System;

namespace UnityEngine {

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	/// <summary>An orthographic camera looking along +z; its pixel size is the screen's.</summary>
	public class Camera : Behaviour {
		[SerializeField] private float _orthographicSize = 5f;

		/// <summary>The enabled camera tagged "MainCamera" (a placeholder camera when the scene has none).</summary>
		public static Camera main {
			get {
				foreach (Object o in PlayerLoop.FindAll(typeof(Camera)))
					if (((Camera)o).enabled && ((Camera)o).gameObject.tag == "MainCamera")
						return (Camera)o;
				return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
			}
		}
		public static Camera mainCamera { get { return main; } }

		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		/// <summary>Screen pixels (origin bottom left) to world units; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float unitsPerPixel = 2f * _orthographicSize / pixelHeight;
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - pixelWidth / 2f) * unitsPerPixel, p.y + (position.y - pixelHeight / 2f) * unitsPerPixel, p.z + position.z);
		}

		/// <summary>World units to screen pixels (origin bottom left); z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			float pixelsPerUnit = pixelHeight / (2f * _orthographicSize);
			Vector3 p = transform.position;
			return new Vector3(pixelWidth / 2f + (position.x - p.x) * pixelsPerUnit, pixelHeight / 2f + (position.y - p.y) * pixelsPerUnit, position.z - p.z);
		}
	}

	public class Renderer : Component {
		[SerializeField] private Material _sharedMaterial;
		[SerializeField] private bool _enabled = true;
		private bool instanced;

		public bool enabled { get { return _enabled; } }

		public Material sharedMaterial { get { return _sharedMaterial; } set { _sharedMaterial = value; } }

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material {
			get {
				if (!instanced) {
					_sharedMaterial = _sharedMaterial == null ? new Material() : (Material)Instantiate(_sharedMaterial);
					instanced = true;
				}
				return _sharedMaterial;
			}
			set {
				_sharedMaterial = value;
				instanced = true;
			}
		}
	}

	public class Material : Object {
		[SerializeField] private Texture _mainTexture;
		public Texture mainTexture { get { return _mainTexture; } set { _mainTexture = value; } }
	}

	public class Texture : Object {
		[SerializeField] internal int _width, _height;
		[SerializeField] internal FilterMode _filterMode = FilterMode.Bilinear;
		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }
		public FilterMode filterMode { get { return _filterMode; } }
	}

	/// <summary>A texture with its pixels, row by row from the bottom; coordinates out of range repeat.</summary>
	public class Texture2D : Texture {
		[SerializeField] private Color[] pixels;
		[SerializeField] private TextureFormat _format;

		/// <summary>A blank 1x1 texture (what a texture that no file holds loads as).</summary>
		internal Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			_width = width;
			_height = height;
			_format = format;
			pixels = new Color[width * height];
		}

		public TextureFormat format { get { return _format; } }

		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors) {
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>Uploads to the graphics card; nothing to do here.</summary>
		public void Apply(bool updateMipmaps) { }

		private int Index(int x, int y) {
			x = ((x % _width) + _width) % _width;
			y = ((y % _height) + _height) % _height;
			return y * _width + x;
		}
	}

	public class Collider : Component {
		/// <summary>Whether the ray meets the collider within distance.</summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	/// <summary>A box of the given size centred on the transform.</summary>
	public class BoxCollider : Collider {
		[SerializeField] private Vector3 _size = new Vector3(1f, 1f, 1f);
		public Vector3 size { get { return _size; } set { _size = value; } }

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, half = { _size.x / 2f, _size.y / 2f, _size.z / 2f };
			for (int i = 0; i < 3; i++) {
				if (dd[i] == 0f) {
					if (oo[i] < -half[i] || oo[i] > half[i])
						return false;
					continue;
				}
				float a = (-half[i] - oo[i]) / dd[i], b = (half[i] - oo[i]) / dd[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			float hit = near >= 0f ? near : far;
			if (near > far || hit < 0f || hit > distance)
				return false;
			hitInfo.distance = hit;
			hitInfo.point = ray.origin + ray.direction * hit;
			return true;
		}
	}

	/// <summary>What two colliders touching pass to OnCollisionEnter (no physics runs here).</summary>
	public class Collision { }

	/// <summary>A clip of the given length in seconds (a clip no file holds is silent and 0 s long).</summary>
	public class AudioClip : Object {
		[SerializeField] private float _length;
		public float length { get { return _length; } }
	}

	/// <summary>Plays a clip: isPlaying until the clip's length has passed (for ever when looping) or Stop/Pause.</summary>
	public class AudioSource : Behaviour {
		[SerializeField] private AudioClip _clip;
		[SerializeField] private float _volume = 1f;
		[SerializeField] private bool _loop, _mute;
		private bool playing;
		private float endsAt, left;

		public AudioClip clip { get { return _clip; } set { _clip = value; } }
		public float volume { get { return _volume; } set { _volume = value; } }
		public bool loop { get { return _loop; } set { _loop = value; } }
		public bool mute { get { return _mute; } set { _mute = value; } }
		public bool isPlaying { get { return playing && (_loop || Time.time < endsAt); } }

		/// <summary>Plays from the start, or on from where Pause left it.</summary>
		public void Play() {
			if (_clip == null)
				return;
			endsAt = Time.time + (left > 0f ? left : _clip.length);
			left = 0f;
			playing = true;
		}

		public void Pause() {
			if (isPlaying)
				left = endsAt - Time.time;
			playing = false;
		}

		public void Stop() {
			playing = false;
			left = 0f;
		}
	}

	/// <summary>Editor drawing; a player draws nothing.</summary>
	public sealed class Gizmos {
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
